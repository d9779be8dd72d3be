/*
 * Tracks allied and enemy units inside one building and drives two timed processes from them:
 * exploration by allies, and capture of a held base by enemies. Trigger code elsewhere calls the
 * enter and exit methods. These update the unit sets, notify the special-type component and the
 * hive, and reapply stat bonuses to allied occupants. Each frame Update recolours the building,
 * refreshes the counts and starts a coroutine when its conditions hold. Both coroutines share
 * progressNow and progressTotal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Keeps track of how many units are inside a building

public class BuildingState : MonoBehaviour
{
    /// <summary>
    /// Copies of the two set sizes, refreshed every frame in Update.
    /// </summary>
    [HideInInspector]
    public int unitsInsideBuildingCount;
    [HideInInspector]
    public int enemyInsideBuildingCount;

    /// <summary>
    /// Sets, so a unit reported as entering twice is counted once, and removing a unit that is not
    /// present does nothing.
    /// </summary>
    [HideInInspector]
    public HashSet<GameObject> unitsInsideBuilding = new HashSet<GameObject>();
    [HideInInspector]
    public HashSet<GameObject> enemyUnitsInsideBuilding = new HashSet<GameObject>();


    public int resources;
    public int recruits;
    public int defence;
    /// <summary>
    /// Scales both the progress needed to finish (PROGRESS_MULT times size) and the range bonus
    /// given to occupants.
    /// </summary>
    public int size;
    /// <summary>
    /// Roamers released the first time an ally enters while the building is unexplored; set to zero
    /// once they are released.
    /// </summary>
    public int enemyCount;
    public float captureMultiplier = 1.0f;

    public bool explored;
    /// <summary>
    /// A building held by the player from the start. If enemies capture it the game is lost, and
    /// the flag is cleared.
    /// </summary>
    public bool alwaysCaptured;
    public bool selected;

    /// <summary>
    /// Set true by the running coroutine itself before its first yield, which keeps Update from
    /// starting a second copy on the next frame.
    /// </summary>
    [HideInInspector]
    public bool stateExploring;
    [HideInInspector]
    public bool stateCapturing;

    private WinLostScript winLost;
    private BuildingMaterialHolder materialHolder;
    private PopupUiHolder popupUiHolder;
    private BuildingSpecialType buildingSpecialType;
    private HiveMind hiveMind;

    private GameObject uiRoot;
    private GameObject progressBar;
    private GameObject captureProgressBar;
    /// <summary>
    /// Progress points needed to finish, computed once in Awake.
    /// </summary>
    private float progressTotal;
    private float progressNow;
    public static readonly int PROGRESS_MULT = 50;

    private EnemyWavesGenerator enemyGenerator;

    private GameObject underAttackLabel;
    private void Awake()
    {
        enemyGenerator = GameObject.Find(Consts.NAME_SPWANER).GetComponent<EnemyWavesGenerator>();
        materialHolder = GameObject.Find(Consts.NAME_MATERIAL_HOLDER).GetComponent<BuildingMaterialHolder>();
        popupUiHolder = GameObject.Find(Consts.NAME_MATERIAL_HOLDER).GetComponent<PopupUiHolder>();
        hiveMind = GameObject.Find(Consts.NAME_GAME).GetComponent<HiveMind>();
        winLost = GameObject.Find(Consts.NAME_GAME).GetComponent<WinLostScript>();

        underAttackLabel = GameObject.Find(Consts.NAME_UI_HOLDER).transform.FindChild("UIHolder").FindChild("BaseUnderAttackLabel").gameObject;

        buildingSpecialType = GetComponent<BuildingSpecialType>();

        uiRoot = GameObject.Find(Consts.NAME_UI_HOLDER);

        // Size is read only here, so changing it later does not change the target. With size 3 the
        // target is 150 points.
        progressTotal = PROGRESS_MULT * size;

    }

    void Start()
    {
        if (alwaysCaptured)
        {
            buildingSpecialType.StartGaining();
            buildingSpecialType.OnBeginHoldingByAlly();
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Called every frame, so the material follows occupants and selection without any event
        // wiring.
        updateMaterial();


        unitsInsideBuildingCount = unitsInsideBuilding.Count;
        enemyInsideBuildingCount = enemyUnitsInsideBuilding.Count;

        CheckCapturing();
        CheckExploring();
    }

    private void CheckCapturing()
    {
        // start capturing when only enemy is inside
        if (alwaysCaptured && !stateCapturing && unitsInsideBuilding.Count == 0 && enemyUnitsInsideBuilding.Count > 0)
        {
            // The bar follows the building and is destroyed by the coroutine when capture is
            // aborted or completed.
            captureProgressBar = (GameObject)Instantiate(popupUiHolder.actionCaptureProgressPrefab);
            captureProgressBar.GetComponent<UIFollowTarget>().target = transform;
            GameObject progressLabel = captureProgressBar.transform.FindChild(PopupUiHolder.CHILD_LABEL_NAME).gameObject;
            GameObject slider = captureProgressBar.transform.FindChild(PopupUiHolder.CHILD_PROGRESS_NAME).gameObject;
            var label = progressLabel.GetComponent<UILabel>();
            label.text = ConstText.BUILDING_STATUS_CAPTURING;
            label.depth = -9;
            // Started by name with the slider as its argument; stateCapturing becomes true inside
            // the coroutine, so this block runs once per attempt.
            StartCoroutine("updateCaptureProgress", slider.GetComponent<UIProgressBar>()); 
        }
	}

    private void CheckExploring()
    {
        // Starts only for an unexplored building that holds allies and no enemies.
        if (!stateExploring && !explored && unitsInsideBuilding.Count > 0 && enemyUnitsInsideBuilding.Count == 0)
        {
            progressBar = (GameObject)Instantiate(popupUiHolder.actionProgressPrefab);
            progressBar.GetComponent<UIFollowTarget>().target = transform;
            GameObject progressLabel = progressBar.transform.FindChild(PopupUiHolder.CHILD_LABEL_NAME).gameObject;
            GameObject slider = progressBar.transform.FindChild(PopupUiHolder.CHILD_PROGRESS_NAME).gameObject;
            var label = progressLabel.GetComponent<UILabel>();
            label.depth = -9;
            StartCoroutine(updateExploreProgress(slider.GetComponent<UIProgressBar>(), label));
        }
	}

    private void OnSelect()
    {
        selected = true;
    }

    private void OnDeselect()
    {
        selected = false;
    }

    public void OnUnitEnter(GameObject unit)
    {
        // The first ally to enter an unexplored building with no partial progress releases its
        // roamers. Zeroing enemyCount makes sure this happens only once.
        if (!explored && progressNow == 0 && unitsInsideBuilding.Count == 0)
        {
            enemyGenerator.SpawnRoamers(transform.position, enemyCount);
            enemyCount = 0;
        }
        unitsInsideBuilding.Add(unit);
        updateBuildingSpecialUnits();
        updateHive();
        // A count of one means this unit has just made the building occupied. Held bases are
        // skipped because Start already began holding them.
        if (explored && unitsInsideBuilding.Count == 1 && !alwaysCaptured)
        {
            buildingSpecialType.OnBeginHoldingByAlly();
        }
        // Every occupant is reapplied because the armour bonus shrinks as more units share the
        // building.
        applyStatesToInsideUnits();
    }

    public void OnUnitExit(GameObject unit)
    {
        // Bonuses are cleared before removal so the leaving unit keeps no building stats. The
        // remaining units are then recalculated for the smaller count.
        removeStatesFromLeavingUnit(unit);
        unitsInsideBuilding.Remove(unit);
        updateBuildingSpecialUnits();
        updateHive();
        if (explored && unitsInsideBuilding.Count == 0 && !alwaysCaptured)
        {
            buildingSpecialType.OnFinishHoldingByAlly();
        }
        applyStatesToInsideUnits();
    }

    public void OnEnemyUnitEnter(GameObject unit)
    {
        enemyUnitsInsideBuilding.Add(unit);
        updateBuildingSpecialUnits();
        updateHive();
    }
    
    public void OnEnemyUnitExit(GameObject unit)
    {
        enemyUnitsInsideBuilding.Remove(unit);
        updateBuildingSpecialUnits();
        updateHive();
    }

    private IEnumerator updateExploreProgress(UIProgressBar slider, UILabel label) {
        stateExploring = true;
        slider.value = 0f;
        while (stateExploring && progressNow < progressTotal)
        {
            // No allies, or any enemy inside, aborts the run. progressNow is not reset here, so a
            // later attempt resumes from the same progress.
            if (unitsInsideBuilding.Count == 0 || enemyUnitsInsideBuilding.Count > 0)
            {
                Destroy(progressBar);
                stateExploring = false;
            }
            else
            {
                // Is there a unit with fast exploration
                bool hasFastCapturer = unitsInsideBuilding.Where(x => x.GetComponent<UnitStats>().fastCapturer).Any();
                // Roughly a cube root: 8 units give about 1.99, so eight explorers are about twice
                // as fast as one.
                float unitsInBuildingMult = Mathf.Pow(unitsInsideBuilding.Count, 0.33f);

                // With one unit, multiplier 1 and no fast capturer, progress grows by one point
                // per second of waiting. A size 2 building (100 points) then takes about 100
                // seconds.
                float step = Consts.DISCRETE_STEP_LENGTH * captureMultiplier * (hasFastCapturer ? 2.0f : 1.0f) * unitsInBuildingMult;

                progressNow += step;
                slider.value = progressNow / progressTotal;
                // Remaining points divided by the current step give the steps left; multiplying by
                // the step length gives seconds, assuming the occupants stay the same.
                float secondsLeft = (progressTotal - progressNow) / step * Consts.DISCRETE_STEP_LENGTH;
                label.text = secondsLeft.ToTimeString();
                yield return new WaitForSeconds(Consts.DISCRETE_STEP_LENGTH);
            }
        }
        // Still true only when the loop ended by reaching the target rather than by an abort.
        if (stateExploring)
        {
            explored = true;
            updateMaterial();
            progressNow = 0;
            Destroy(progressBar);
            stateExploring = false;

            applyStatesToInsideUnits();
            updateBuildingSpecialExplored();
            buildingSpecialType.OnBeginHoldingByAlly();

            // Counted once per building, because explored stays true afterwards and CheckExploring
            // then never starts another run.
            AppState.Instance.levelStatistics.buildingsExplored++;
        }
    }

    private IEnumerator updateCaptureProgress(UISlider slider)   
    {
        stateCapturing = true;
        underAttackLabel.SetActive(true);
        slider.value = 0f;
        while (progressNow < progressTotal && stateCapturing)
        {

            // Capture runs only while enemies are alone inside. An ally entering, or all enemies
            // leaving, aborts it.
            if (enemyUnitsInsideBuilding.Count == 0 || unitsInsideBuilding.Count > 0)
            {
                Destroy(captureProgressBar);
                stateCapturing = false;
            } else
            {
                // Unlike exploring, this rate ignores how many enemies are inside.
                progressNow += Consts.DISCRETE_STEP_LENGTH * captureMultiplier;
                slider.value = progressNow / progressTotal;
                yield return new WaitForSeconds(Consts.DISCRETE_STEP_LENGTH);
            }
        }
        underAttackLabel.SetActive(false);
        // Reset on both abort and completion, so capture progress never carries over to the next
        // attempt.
        progressNow = 0;
        if (stateCapturing) {
            updateMaterial();
            Destroy(captureProgressBar);
            stateCapturing = false;
            // Clearing alwaysCaptured stops CheckCapturing from starting another capture.
            alwaysCaptured = false;

            updateBuildingSpecialCaptured();
            buildingSpecialType.OnFinishHoldingByAlly();

            winLost.DoLost();
        }
    }

    private void applyStatesToInsideUnits()
    {
        foreach (GameObject unitInBuilding in unitsInsideBuilding)
        {
            applyStatesToInsideUnit(unitInBuilding);
        }
    }

    private void applyStatesToInsideUnit(GameObject unit)
    {
        // Units flagged buildingNoBonuses never get bonuses. In an unexplored building, only units
        // flagged buildingBonusUnexplored get them.
        UnitStats stats = unit.GetComponent<UnitStats>();
        if (!stats.buildingNoBonuses)
        {
            if (explored || (!explored && stats.buildingBonusUnexplored))
            {
                addBonusesToStats(stats);
            }
        }
    }

    private void addBonusesToStats(UnitStats stats)
    {
        // Armour is divided by 1.2 for each extra occupant: defence 10 with 3 units gives 10 /
        // 1.44, about 6.94. Distance adds size, or four times size for units with
        // buildingBonusToDistance, so size 2 gives 2 or 8.
        stats.additionalArmor = defence / Mathf.Pow(1.2f, unitsInsideBuilding.Count() - 1);
        stats.weapon.additionalDistance = size + (stats.buildingBonusToDistance ? size * 3 : 0);
    }

    private void removeStatesFromLeavingUnit(GameObject unit)
    {
        UnitStats stats = unit.GetComponent<UnitStats>();
        stats.additionalArmor = 0f;
        stats.weapon.additionalDistance = 0f;
    }



    /// <summary>
    /// Branches are checked in order, so selection overrides everything and a held base shows as
    /// allied whatever is inside it.
    /// </summary>
    public void updateMaterial()
    {
        if (selected)
        {
            gameObject.renderer.material = materialHolder.selected;
        } else if (alwaysCaptured)
        {
            gameObject.renderer.material = materialHolder.exploredAllied;
        } else if (!explored && enemyUnitsInsideBuilding.Count == 0 && enemyCount == 0)
        {
            gameObject.renderer.material = materialHolder.unexplored;
        } else if (explored && enemyUnitsInsideBuilding.Count == 0 && unitsInsideBuilding.Count == 0)
        {
            gameObject.renderer.material = materialHolder.exploredEmpty;
        }
        else if (enemyUnitsInsideBuilding.Count > 0 || (!explored && enemyCount > 0))
        {
            gameObject.renderer.material = materialHolder.exploredEnemy;
        }
        else if (unitsInsideBuilding.Count > 0)
        {
            gameObject.renderer.material = materialHolder.exploredAllied;
        }
    }

    /// <summary>
    /// These helpers forward events only when the building has a special-type component.
    /// </summary>
    private void updateBuildingSpecialUnits()
    {
        if (buildingSpecialType != null)
        {
            buildingSpecialType.OnUnitsChanged();
        }
    }

    private void updateBuildingSpecialExplored()
    {
        if (buildingSpecialType != null)
        {
            buildingSpecialType.OnExplored();
        }
    }

    private void updateBuildingSpecialCaptured()
    {
        if (buildingSpecialType != null)
        {
            buildingSpecialType.OnCapturedByEnemy();
        }
    }

    private void updateHive()
    {
        // The hive is told about the building while allies occupy it and told to drop it once they
        // are gone. This runs after every entry or exit of either side.
        if (unitsInsideBuilding.Count == 0)
        {
            hiveMind.unreportPointToHive(gameObject);
        }
        else if (unitsInsideBuilding.Count > 0)
        {
            hiveMind.reportPointToHive(gameObject);
        }
    }

}
