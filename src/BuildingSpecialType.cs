/*
 * Runs a building's special role: its floating type icon, timed resource production, one-off loot
 * on exploration, the production list for allied buildings and spawning of units bought there.
 * Awake caches scene objects found by name and sibling components; Start adds the icon and tries
 * to begin production. CalculateResourcesGain runs as a coroutine while buildingCanGain holds. It
 * turns per-minute rates into whole payouts, caps each enemy wave's output and makes a capped
 * building plain once it reaches its limit. The gaining flag keeps to one loop at a time, and
 * selection events show or hide the production list that calls CreateUnit or CreateVehicle by
 * name.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using PathologicalGames;

public class BuildingSpecialType : MonoBehaviour
{
	/// <summary>
	/// Seconds of production allowed per wave; GetMaxGainPerDay turns this into an amount.
	/// </summary>
	public static readonly float DAY_LIMIT_TIME = 120;

	EnemyWavesGenerator wavesGenerator;
	UnitSelector unitSelector;
	ResourcesManager resourcesManager;
	BuildingState buildingState;
	BuildingInfoDisplayer buildingInfoDisplayer;
	HudTextProvider hudTextProvider;
	PopupUiHolder popupUiHolder;
	FastSelectionListPopulator fastSelectionPopulator;

	GameObject icon;
	/// <summary>
	/// True while CalculateResourcesGain is running. It stops StartGaining, OnExplored and the
	/// coroutine's own guard from starting a second production loop.
	/// </summary>
	bool gaining;
	bool gainedThisDay;

	public Sprite currentIcon;
	public Type type;
	/// <summary>
	/// Counts only what the production loop pays out. The one-off amounts granted on exploration
	/// are not added here.
	/// </summary>
	public float resourcesGained;
	/// <summary>
	/// A negative limit means no cap; buildingCanGain and the depletion check both test for this.
	/// </summary>
	public float resourceLimit = -1f;
	/// <summary>
	/// Rates are per minute: each tick of DEFAULT_SPECIAL_BUILDING_GAIN_SPEED seconds adds rate
	/// times tick/60 to the matching accumulator.
	/// </summary>
	public float materialsGainPm;
	public float peopleGainPm;
	/// <summary>
	/// Fractional amounts held until they reach 1, then paid out whole together with their
	/// fraction.
	/// </summary>
	private float materialsGainBefore;
	private float peopleGainBefore;
	/// <summary>
	/// A day here is one enemy wave. producedToday resets when the waves generator reports a wave
	/// different from currentWave, which starts at -1.
	/// </summary>
	private float producedToday;
	private int currentWave = -1;

	/// <summary>
	/// Starts false, so nothing is paid until the loop first sees a new wave. It is cleared again
	/// when the per-wave cap is reached.
	/// </summary>
	private bool canProduceToday = false;

	void Awake()
	{
		wavesGenerator = GameObject.Find(Consts.NAME_SPWANER).GetComponent<EnemyWavesGenerator>();
		unitSelector = GameObject.Find(Consts.NAME_UI_HOLDER).GetComponent<UnitSelector>();
		resourcesManager = GameObject.Find(Consts.NAME_GAME).GetComponent<ResourcesManager>();
		popupUiHolder = GameObject.Find(Consts.NAME_MATERIAL_HOLDER).GetComponent<PopupUiHolder>();
		fastSelectionPopulator = GameObject.Find(Consts.NAME_UI_BUILDING_FAST_SELECTION).GetComponent<FastSelectionListPopulator>();

		buildingState = GetComponent<BuildingState>();
		buildingInfoDisplayer = GetComponent<BuildingInfoDisplayer>();
		hudTextProvider = GetComponent<HudTextProvider>();
		// Added if absent because the production loop and depletion both post messages through it.
		if (hudTextProvider == null)
		{
			hudTextProvider = gameObject.AddComponent<HudTextProvider>();
		}
	}

	public void Start()
	{
		// Every type except NONE gets a floating icon, and a value outside the enum throws.
		switch(type)
		{
			case Type.NONE:
				break;
			case Type.CIV_WAREHOUSE:
				CreateIcon(popupUiHolder.buildingWarehouse);
				break;
			case Type.CIV_LIVING:
				CreateIcon(popupUiHolder.buildingLiving);
				break;
			case Type.CIV_FACTORY:
				CreateIcon(popupUiHolder.buildingFactory);
				break;
			case Type.ALLY_MAIN:
				CreateIcon(popupUiHolder.buildingMainBase);
				break;
			case Type.ALLY_BARRACKS:
				CreateIcon(popupUiHolder.buildingBarracks);
				break;
			case Type.ALLY_DEPO:
				CreateIcon(popupUiHolder.buildingDepo);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		StartGaining();
	}

	public void OnExplored()
	{
		// Score is added before a warehouse turns into NONE, so warehouses still earn the special
		// bonus. Example: size 3 adds three times BUILDING_PER_SIZE_SCORE plus
		// BUILDING_SPECIAL_SCORE.
		AppState.Instance.levelStatistics.earnedScore += (Consts.BUILDING_PER_SIZE_SCORE * buildingState.size + (type != Type.NONE ? Consts.BUILDING_SPECIAL_SCORE : 0));
		updateExtraBuildingUI(false);
		// With extractFromResources false, recruits and resources are paid in full at once. This
		// skips the accumulators and resourcesGained, so the loot never counts toward
		// resourceLimit.
		GainPeople(buildingState.recruits, false);
		GainMaterials(buildingState.resources, false);

		// Exploration empties a warehouse, which then becomes a plain building without an icon.
		if (type == Type.CIV_WAREHOUSE)
		{
			type = Type.NONE;
			Destroy(icon);
			currentIcon = null;
		}

		if (buildingState.selected)
		{
			buildingInfoDisplayer.OnExplored();
		}

		// Started by name. If a loop is already running, the gaining check inside returns at once.
		StartCoroutine("CalculateResourcesGain");
	}

	public void OnBeginHoldingByAlly()
	{
		switch(type)
		{
			case Type.ALLY_MAIN:
			case Type.ALLY_BARRACKS:
			case Type.ALLY_DEPO:
				// The Contains check keeps the fast selection list free of duplicates when holding
				// begins more than once.
				if (!fastSelectionPopulator.buildingsHolded.Contains(gameObject))
				{
					fastSelectionPopulator.buildingsHolded.Add(gameObject);
					fastSelectionPopulator.Populate();
				}
				break;
		}
	}

	public void OnFinishHoldingByAlly()
	{
		switch(type)
		{
			case Type.ALLY_MAIN:
			case Type.ALLY_BARRACKS:
			case Type.ALLY_DEPO:
				// Remove does nothing if the building was not listed, but the list is still
				// repopulated.
				fastSelectionPopulator.buildingsHolded.Remove(gameObject);
				fastSelectionPopulator.Populate();
				break;
		}
	}

	public void OnCapturedByEnemy()
	{
	
	}

	public void OnUnitsChanged()
	{
		StartGaining();
	}

	public void StartGaining()
	{
		if (!gaining && buildingCanGain())
		{
			StartCoroutine(CalculateResourcesGain());
		}
	}

	/// <summary>
	/// Ticks once every DEFAULT_SPECIAL_BUILDING_GAIN_SPEED seconds and checks buildingCanGain
	/// again after each wait.
	/// </summary>
	private IEnumerator CalculateResourcesGain()
	{
		if (!gaining)
		{
			gaining = true;
			// Fixed when the loop starts. With both rates zero, the wave branch never opens a new
			// day.
			var hasProduction = peopleGainPm + materialsGainPm > 0;
			while(buildingCanGain())
			{
				if (currentWave != wavesGenerator.currentWave && hasProduction)
				{
					currentWave = wavesGenerator.currentWave;
					producedToday = 0;
					canProduceToday = true;
				}
				else if (producedToday >= GetMaxGainPerDay() && canProduceToday && hasProduction)
				{
					hudTextProvider.Add(ConstText.DAY_LIMIT_BUILDING_DEPLETED, Color.red, 1);
					canProduceToday = false;
				}

				if (canProduceToday)
				{
					// A single unit inside with the double-speed flag doubles both rates for this
					// tick.
					var hasDoubleProduction = buildingState.unitsInsideBuilding.Where(x => x.GetComponent<UnitStats>().buildingDoubleProductionSpeed).Any();
					var peopleIncome = peopleGainPm * (hasDoubleProduction ? 2 : 1);
					var materialIncome = materialsGainPm * (hasDoubleProduction ? 2 : 1);
					// The income totals hold this tick's rates only during the wait and are
					// reduced again after it, so they reflect the buildings producing at that
					// moment.
					resourcesManager.peopleIncome += peopleIncome;
					resourcesManager.materialsIncome += materialIncome;
					GainPeople(peopleIncome, true);
					GainMaterials(materialIncome, true);
					// The cap counts undoubled rates per tick, so doubling raises output without
					// using up the wave allowance any faster.
					producedToday += peopleGainPm + materialsGainPm;
					yield return new WaitForSeconds(Consts.DEFAULT_SPECIAL_BUILDING_GAIN_SPEED);
					resourcesManager.peopleIncome -= peopleIncome;
					resourcesManager.materialsIncome -= materialIncome;
				}
				else
				{
					yield return new WaitForSeconds(Consts.DEFAULT_SPECIAL_BUILDING_GAIN_SPEED);
				}
			}
			// Depletion applies only to a capped building that has reached its limit. A loop that
			// ended because units left or enemies entered just stops.
			if (resourcesGained >= resourceLimit && resourceLimit >= 0)
			{
				OnBuildingDepleted();
			}
			gaining = false;
		}
	}

	/// <summary>
	/// Per-tick increment times ticks per day. With a 2-second tick and rates of 3 and 0, the cap
	/// is 3 * 60 = 180, reached after 60 ticks, which is the full 120 seconds.
	/// </summary>
	private float GetMaxGainPerDay()
	{
		return (peopleGainPm + materialsGainPm) * (DAY_LIMIT_TIME / Consts.DEFAULT_SPECIAL_BUILDING_GAIN_SPEED);
	}

	/// <summary>
	/// There are two ways to produce. One is an always-captured building with no enemies inside,
	/// regardless of exploration, units or limit. The other is an explored building that holds its
	/// own units, has no enemies, and is either under its limit or uncapped.
	/// </summary>
	private bool buildingCanGain()
	{
		return (buildingState.alwaysCaptured && buildingState.enemyUnitsInsideBuilding.Count == 0) ||
		(buildingState.explored
			&& buildingState.unitsInsideBuilding.Count > 0
			&& buildingState.enemyUnitsInsideBuilding.Count == 0
			&& (resourcesGained < resourceLimit || resourceLimit < 0));
	}

	private void CreateIcon(Sprite sprite)
	{
		icon = (GameObject)Instantiate(popupUiHolder.buildingSpecialInfoPrefab);
		icon.GetComponent<UIFollowTarget>().target = gameObject.transform;

		var iconSprite = icon.transform.FindChild("Container").FindChild("BuildingType").GetComponent<UI2DSprite>();
		iconSprite.sprite2D = sprite;

		var nameLabel = icon.transform.FindChild("Container").FindChild("Name").GetComponent<UILabel>();
		nameLabel.text = buildingInfoDisplayer.GetBuildingName(type);

		// Setting the parent keeps world scale, which alters local scale, so local scale is reset
		// to 1 afterwards.
		icon.transform.parent = GameObject.Find(Consts.NAME_UI_HOLDER).transform;
		icon.transform.localScale = new Vector3(1, 1, 1);

		// A negative depth keeps the icon widgets drawn beneath the other UI widgets.
		iconSprite.depth = -10;
		nameLabel.depth = -10;
		currentIcon = sprite;
	}

	private void GainMaterials(float value, bool extractFromResources)
	{
		if (value > 0)
		{
			if (extractFromResources)
			{
				// Example: 30 per minute with a 1-second tick adds 0.5 per tick, so every second
				// tick pays out 1 material and spawns a particle.
				materialsGainBefore += value * (Consts.DEFAULT_SPECIAL_BUILDING_GAIN_SPEED / 60);
				if (materialsGainBefore >= 1)
				{
					resourcesManager.materials += materialsGainBefore;
					resourcesGained += materialsGainBefore;
					PoolManager.Pools["Particles"].Spawn(PoolManager.Pools["Particles"].prefabs["ResourceVulcanMaterial"].particleSystem, transform.position, transform.localRotation);
					materialsGainBefore = 0;
				}
			}
			else
			{
				resourcesManager.materials += value;
				PoolManager.Pools["Particles"].Spawn(PoolManager.Pools["Particles"].prefabs["ResourceVulcanMaterial"].particleSystem, transform.position, transform.localRotation);
			}
		}
	}

	private void GainPeople(float value, bool extractFromResources)
	{
		if (value > 0)
		{
			if (extractFromResources)
			{
				peopleGainBefore += value * (Consts.DEFAULT_SPECIAL_BUILDING_GAIN_SPEED / 60);
				if (peopleGainBefore >= 1)
				{
					resourcesManager.people += peopleGainBefore;
					resourcesGained += peopleGainBefore;
					PoolManager.Pools["Particles"].Spawn(PoolManager.Pools["Particles"].prefabs["ResourceVulcanPeople"].particleSystem, transform.position, transform.localRotation);
					peopleGainBefore = 0;
				}
			}
			else
			{
				resourcesManager.people += value;
				PoolManager.Pools["Particles"].Spawn(PoolManager.Pools["Particles"].prefabs["ResourceVulcanPeople"].particleSystem, transform.position, transform.localRotation);
			}
		}
	}

	private void OnBuildingDepleted()
	{
		// Setting the limit to 0 with nothing gained makes the explored path of buildingCanGain
		// fail, since 0 is neither below 0 nor negative.
		type = Type.NONE;
		hudTextProvider.Add(ConstText.BUILDING_DEPLETED, Color.red, 1);
		materialsGainPm = 0;
		peopleGainPm = 0;
		resourceLimit = 0;
		resourcesGained = 0;
		Destroy(icon);
		currentIcon = null;
	}

	private void OnSelect()
	{
		updateExtraBuildingUI(false);
	}

	private void OnDeselect()
	{
		updateExtraBuildingUI(true);
	}

	/// <summary>
	/// Shows the production list only when the building is selected, explored, holds its own units
	/// and has no enemies inside. Otherwise the list is hidden only when forceHide is set, so
	/// OnExplored and OnSelect never hide it.
	/// </summary>
	private void updateExtraBuildingUI(bool forceHide)
	{
		if (buildingState.selected && buildingState.explored && buildingState.unitsInsideBuilding.Count > 0 && buildingState.enemyUnitsInsideBuilding.Count == 0)
		{
			switch(type)
			{
				case Type.ALLY_MAIN:
					popupUiHolder.productionInfantryUi.SetActive(true);
					var infantryList = popupUiHolder.productionInfantryUi.GetComponent<ProductionListInfoPopulator>();
					infantryList.target = gameObject;
					infantryList.action = "CreateUnit";
					// The main base offers only the infantry entry named Civilian.
					infantryList.units = popupUiHolder.allUnitsHolder.infantry.Where(x2 => x2.name == "Civilian").Select(x => x.transform).ToList();
					infantryList.Populate();
					break;
				case Type.ALLY_BARRACKS:
					popupUiHolder.productionInfantryUi.SetActive(true);
					var selectedInfantryList = popupUiHolder.productionInfantryUi.GetComponent<ProductionListInfoPopulator>();
					selectedInfantryList.target = gameObject;
					selectedInfantryList.action = "CreateUnit";
					// Each selected name must match an infantry entry, because First throws
					// otherwise. The list order follows the settings.
					selectedInfantryList.units = AppState.Instance.settings.selectedUnitsNames.Select(x => popupUiHolder.allUnitsHolder.infantry.Where(x2 => x2.name == x).First().transform).ToList();
					selectedInfantryList.Populate();
					break;
				case Type.ALLY_DEPO:
					popupUiHolder.productionVehicleUi.SetActive(true);
					var vehicleList = popupUiHolder.productionVehicleUi.GetComponent<ProductionListInfoPopulator>();
					vehicleList.target = gameObject;
					vehicleList.action = "CreateVehicle";
					vehicleList.units = AppState.Instance.settings.selectedVehicleUnitsNames.Select(x => popupUiHolder.allUnitsHolder.vehicle.Where(x2 => x2.name == x).First().transform).ToList();
					vehicleList.Populate();
					break;
			}
		}
		else if (forceHide)
		{
			switch(type)
			{
				case Type.ALLY_MAIN:
				case Type.ALLY_BARRACKS:
					popupUiHolder.productionInfantryUi.SetActive(false);
					break;
				case Type.ALLY_DEPO:
					popupUiHolder.productionVehicleUi.SetActive(false);
					break;
			}
		}
	}

	/// <summary>
	/// Called by name through the list action; spawns within the spawn radius and charges its material cost
	/// even if that goes below zero.
	/// </summary>
	private void CreateUnit(string id)
	{
		// Spawned 2 units above a nav mesh point near the building; vehicles use 5.
		var unit = PoolManager.Pools[Consts.POOL_UNITS].Spawn(id, FindPositionAround(Consts.DEFAULT_SPAWN_RADIUS) + Vector3.up * 2, Quaternion.identity);
		if (AppState.Instance.appliedBoosters.Contains(Consts.POWER_UP_RANK))
		{
			var stats = unit.GetComponent<UnitStats>();
			if (stats.affectedByBoosts)
			{
				stats.rank = Consts.POWER_UP_RANK_BEGIN;
			}
		}
		resourcesManager.materials -= unit.GetComponent<UnitStats>().mineralsConsumed;
		// The new unit becomes the current selection.
		unitSelector.SelectGameObject(unit.gameObject);
	}

	private void CreateVehicle(string id)
	{
		var unit = PoolManager.Pools[Consts.POOL_UNITS].Spawn(id, FindPositionAround(Consts.DEFAULT_SPAWN_RADIUS) + Vector3.up * 5, Quaternion.identity);
		if (AppState.Instance.appliedBoosters.Contains(Consts.POWER_UP_RANK))
		{
			var stats = unit.GetComponent<UnitStats>();
			if (stats.affectedByBoosts)
			{
				stats.rank = Consts.POWER_UP_RANK_BEGIN;
			}
		}
		resourcesManager.materials -= unit.GetComponent<UnitStats>().mineralsConsumed;
		unitSelector.SelectGameObject(unit.gameObject);
	}

	private Vector3 FindPositionAround(float radius)
	{
		NavMeshHit navMeshHit;
		// A random point in a sphere of this radius is flattened to the building's height and
		// snapped to the nearest road or ground nav mesh point within the radius. If none is
		// found, the unit appears at the building itself.
		if (NavMesh.SamplePosition(transform.position + EnumerableExtensions.ZeroCoordinateY(UnityEngine.Random.insideUnitSphere * radius), out navMeshHit, radius, Consts.NAV_MESH_ROAD_LAYER_MASK | Consts.NAV_MESH_GROUND_LAYER_MASK))
		{
			return navMeshHit.position;
		}

		return this.transform.position;
	}

	public enum Type
	{
		/// <summary>
		/// NONE is 0, the default for a new component, so an unconfigured building is plain.
		/// </summary>
		NONE = 0,
		CIV_WAREHOUSE,
		CIV_LIVING,
		CIV_FACTORY,
		ALLY_MAIN,
		ALLY_BARRACKS,
		ALLY_DEPO,
	}
}
