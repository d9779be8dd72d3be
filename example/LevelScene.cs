/*
 * Builds a whole playable level in code: the UI root and its panels, the game holders, the spawn
 * pools, the enemy spawner and the buildings, setting each component's fields directly. Build
 * calls the builders in a fixed order because later ones read fields set by earlier ones: the
 * holders take the UI's result screen and production panels, the pools fill the unit lists on the
 * popup holder, the spawner takes the wave labels and the skip button, and the buildings set the
 * hive's player base. Templates made by Prefab are never parented or activated. Child and Text let
 * callers read the built UI by slash-separated path.
 */
using System.Collections.Generic;
using System.Reflection;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// The level's objects built in code, as a saved scene would hold them; sprites and materials are blank
/// placeholders. Everything is built inactive and switched on at the end, so every field is set before Awake.
/// </summary>
public class LevelScene
{
    /// <summary>
    /// Static level metadata that Program stores in AppState.Instance.currentLevel before building.
    /// Its image is an empty placeholder sprite and bioPointsToUnlock is 0.
    /// </summary>
    public static readonly AllLevelsHolder.LevelMeta Level = new AllLevelsHolder.LevelMeta { name = "First Night", sceneName = "Level1", image = new Sprite(), bioPointsToUnlock = 0 };

    /// <summary>
    /// Handles to built UI objects, kept so callers such as Program can click and read them without
    /// searching the hierarchy.
    /// </summary>
    public GameObject uiRoot;
    public GameObject unexploredPanel;
    public GameObject exploredPanel;
    public GameObject underAttackLabel;
    public GameObject skipWaveButton;
    public UILabel timeBeforeNextWave;
    public UILabel waveAnnonce;
    public UILabel waveCounter;
    public GameObject productionInfantry;
    public GameObject productionVehicle;
    public GameObject resultScreen;
    public FastSelectionListPopulator fastSelection;
    public UnitSelector selector;

    /// <summary>
    /// Game-side components and pools, set by BuildHolders, BuildPools and BuildSpawner.
    /// </summary>
    public GameObject game;
    public ResourcesManager resources;
    public HiveMind hive;
    public WinLostScript winLost;
    public BuildingMaterialHolder materials;
    public PopupUiHolder popups;
    public EnemyWavesGenerator generator;
    public Transform spawnPoint;
    public SpawnPool units;
    public SpawnPool enemies;

    /// <summary>
    /// Building root objects, one per call to Building in BuildBuildings.
    /// </summary>
    public GameObject mainBase;
    public GameObject warehouse;
    public GameObject living;
    public GameObject factory;
    public GameObject barracks;
    public GameObject depot;
    public GameObject plain;

    /// <summary>
    /// Only objects made through Root are listed here. Children made with Make follow their root's
    /// activation, and those made with active false stay hidden even after Build switches the roots
    /// on.
    /// </summary>
    private readonly List<GameObject> roots = new List<GameObject>();

    public static LevelScene Build()
    {
        var scene = new LevelScene();
        // BuildUi must run first, because BuildHolders hands resultScreen and both production
        // panels to WinLostScript and PopupUiHolder.
        scene.BuildUi();
        scene.BuildHolders();
        // BuildPools needs popups from BuildHolders to store the infantry and vehicle lists.
        scene.BuildPools();
        // BuildSpawner reads timeBeforeNextWave, waveAnnonce, waveCounter and skipWaveButton,
        // which BuildUi set.
        scene.BuildSpawner();
        // BuildBuildings writes hive.playerBase, so hive must already exist.
        scene.BuildBuildings();
        // Roots are activated in creation order: UI, holders, pools, spawner, buildings.
        scene.roots.ForEach(x => x.SetActive(true));
        return scene;
    }

    // Puts a unit inside a building, as its arrival would.
    public GameObject Garrison(GameObject building, string unitName)
    {
        // unitName must be one of the keys registered in BuildPools (Civilian, Soldier or Jeep).
        // The unit appears at the building's position and BuildingState is told directly, with no
        // travel.
        var unit = units.Spawn(unitName, building.transform.position, Quaternion.identity).gameObject;
        building.GetComponent<BuildingState>().OnUnitEnter(unit);
        return unit;
    }

    /// <summary>
    /// Walks the path one segment at a time. For example, "ResourcesInfo/HumanResourcesLabel" first
    /// finds ResourcesInfo under parent and then HumanResourcesLabel under it, so every segment
    /// must name an existing direct child.
    /// </summary>
    public static GameObject Child(GameObject parent, string path)
    {
        var found = parent.transform;
        foreach (var name in path.Split('/'))
        {
            found = found.FindChild(name);
        }
        return found.gameObject;
    }

    /// <summary>
    /// The object at path must carry a UILabel.
    /// </summary>
    public static string Text(GameObject parent, string path)
    {
        return Child(parent, path).GetComponent<UILabel>().text;
    }

    private GameObject Root(string name)
    {
        var root = new GameObject(name);
        // Deactivated before it is listed, so nothing on it runs until Build switches all roots on
        // together.
        root.SetActive(false);
        roots.Add(root);
        return root;
    }

    private static GameObject Make(string name, GameObject parent, bool active = true)
    {
        var made = new GameObject(name);
        // Parented first, so a child made with active true is still inactive in the hierarchy
        // while its root is off.
        made.transform.parent = parent.transform;
        made.SetActive(active);
        return made;
    }

    private static T Make<T>(string name, GameObject parent, bool active = true) where T : Component
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// Not parented and not added to roots, so Build never activates it. It serves only as a
    /// template for Instantiate or for pool spawning.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    private void BuildUi()
    {
        uiRoot = Root(Consts.NAME_UI_HOLDER);
        selector = uiRoot.AddComponent<UnitSelector>();
        var holder = Make("UIHolder", uiRoot);

        // Both selection panels start hidden. Their child names are what Child and Text paths
        // refer to.
        unexploredPanel = Make(Consts.NAME_BUILDING_UNEXPLORED_SELECTION_UI_HOLDER, holder, false);
        Make<UILabel>("ObjectName", unexploredPanel);
        var info = Make("ResourcesInfo", unexploredPanel);
        Make<UILabel>("HumanResourcesLabel", info);
        Make<UILabel>("MaterialResourcesLabel", info);
        Make("DangerIcon", info);
        Make<UILabel>("DangerlResourcesLabel", info);

        exploredPanel = Make(Consts.NAME_BUILDING_EXPLORED_SELECTION_UI_HOLDER, holder, false);
        Make<UILabel>("ObjectName", exploredPanel);
        Make<UILabel>("DefenceLabel", exploredPanel);
        Make<UI2DSprite>("ResourceIconMaterial", exploredPanel);
        Make<UI2DSprite>("ResourceIconPeople", exploredPanel);
        Make<UILabel>("ResourceLabelIncome", exploredPanel);
        Make<UILabel>("ResourceLabelLeft", exploredPanel);

        // The under-attack label and skip button start hidden, while the wave timer and counter
        // labels start visible.
        underAttackLabel = Make<UILabel>("BaseUnderAttackLabel", holder, false).gameObject;
        skipWaveButton = Make<UIButton>("SkipWaveTimeoutButton", holder, false).gameObject;
        timeBeforeNextWave = Make<UILabel>("TimeBeforeNextWave", holder);
        waveAnnonce = Make<UILabel>("WaveAnnonce", holder, false);
        waveCounter = Make<UILabel>("WaveCounter", holder);

        productionInfantry = ProductionPanel("ProductionInfantry", holder);
        productionVehicle = ProductionPanel("ProductionVehicle", holder);

        var fastSelectionObject = Make(Consts.NAME_UI_BUILDING_FAST_SELECTION, holder);
        fastSelection = fastSelectionObject.AddComponent<FastSelectionListPopulator>();
        fastSelection.grid = fastSelectionObject.AddComponent<UIGrid>();
        // The item template must carry BuildingTitleSelector and a child named "Label", because
        // FastSelectionListPopulator.Populate looks up both on every copy.
        fastSelection.itemPrefab = Prefab("BuildingTitle");
        fastSelection.itemPrefab.AddComponent<BuildingTitleSelector>();
        Make<UILabel>("Label", fastSelection.itemPrefab);

        resultScreen = Make("ResultScreen", holder, false);
        var result = resultScreen.AddComponent<ResultScreenPopulator>();
        // Named placeholder sprites for the win and loss backgrounds.
        result.winBackground = new Sprite { name = "Win" };
        result.lostBackground = new Sprite { name = "Lost" };
        // The result screen's child names ("Status", "Name", "Score" and so on) are the paths
        // Program reads when the level ends.
        result.background = Make<UI2DSprite>("Background", resultScreen);
        result.levelStatus = Make<UILabel>("Status", resultScreen);
        result.levelName = Make<UILabel>("Name", resultScreen);
        result.levelScore = Make<UILabel>("Score", resultScreen);
        result.levelSaved = Make<UILabel>("Saved", resultScreen);
        result.levelKilled = Make<UILabel>("Killed", resultScreen);
        result.levelTime = Make<UILabel>("Time", resultScreen);
        result.leveResearchPointsGained = Make<UILabel>("ResearchPoints", resultScreen);
    }

    /// <summary>
    /// Creates a hidden panel whose item template has a ProductionUnitButton and a "Label" child,
    /// matching what ProductionListInfoPopulator.Populate fills on each copy.
    /// </summary>
    private static GameObject ProductionPanel(string name, GameObject parent)
    {
        var panel = Make(name, parent, false);
        var list = panel.AddComponent<ProductionListInfoPopulator>();
        list.grid = panel.AddComponent<UIGrid>();
        list.itemPrefab = Prefab("ProductionItem");
        list.itemPrefab.AddComponent<ProductionUnitButton>();
        Make<UILabel>("Label", list.itemPrefab);
        return panel;
    }

    private void BuildHolders()
    {
        game = Root(Consts.NAME_GAME);
        resources = game.AddComponent<ResourcesManager>();
        // Starting stock: 100 materials and 10 people.
        resources.materials = 100;
        resources.people = 10;
        hive = game.AddComponent<HiveMind>();
        winLost = game.AddComponent<WinLostScript>();
        // Result screen from BuildUi, which is why BuildUi must run before this method.
        winLost.resultScreen = resultScreen;
        game.AddComponent<LevelTimeStatisticsUpdater>();

        // One root carries the material holder, the popup holder and AllUnitsHolder.
        var holder = Root(Consts.NAME_MATERIAL_HOLDER);
        materials = holder.AddComponent<BuildingMaterialHolder>();
        materials.selected = new Material { name = "Selected" };
        materials.exploredAllied = new Material { name = "ExploredAllied" };
        materials.unexplored = new Material { name = "Unexplored" };
        materials.exploredEmpty = new Material { name = "ExploredEmpty" };
        materials.exploredEnemy = new Material { name = "ExploredEnemy" };

        popups = holder.AddComponent<PopupUiHolder>();
        popups.buildingWarehouse = new Sprite { name = "Warehouse" };
        popups.buildingLiving = new Sprite { name = "Living" };
        popups.buildingFactory = new Sprite { name = "Factory" };
        popups.buildingMainBase = new Sprite { name = "MainBase" };
        popups.buildingBarracks = new Sprite { name = "Barracks" };
        popups.buildingDepo = new Sprite { name = "Depot" };
        // Building icon template with a UIFollowTarget and a Container child holding the
        // BuildingType sprite and the Name label.
        popups.buildingSpecialInfoPrefab = Prefab("BuildingIcon");
        popups.buildingSpecialInfoPrefab.AddComponent<UIFollowTarget>();
        var container = Make("Container", popups.buildingSpecialInfoPrefab);
        Make<UI2DSprite>("BuildingType", container);
        Make<UILabel>("Name", container);
        popups.actionProgressPrefab = ProgressPrefab("ActionProgress");
        popups.actionCaptureProgressPrefab = ProgressPrefab("CaptureProgress");
        popups.productionInfantryUi = productionInfantry;
        popups.productionVehicleUi = productionVehicle;
        popups.allUnitsHolder = holder.AddComponent<AllUnitsHolder>();
    }

    /// <summary>
    /// The child names come from PopupUiHolder constants, so code that looks them up by those
    /// constants finds them.
    /// </summary>
    private static GameObject ProgressPrefab(string name)
    {
        var prefab = Prefab(name);
        prefab.AddComponent<UIFollowTarget>();
        Make<UILabel>(PopupUiHolder.CHILD_LABEL_NAME, prefab);
        Make<UISlider>(PopupUiHolder.CHILD_PROGRESS_NAME, prefab);
        return prefab;
    }

    private void BuildPools()
    {
        var particles = Pool("Particles");
        // Particle templates keyed by name, each an inactive object with a ParticleSystem.
        particles.prefabs["ResourceVulcanMaterial"] = Prefab("ResourceVulcanMaterial").AddComponent<ParticleSystem>().transform;
        particles.prefabs["ResourceVulcanPeople"] = Prefab("ResourceVulcanPeople").AddComponent<ParticleSystem>().transform;

        units = Pool(Consts.POOL_UNITS);
        // Civilian: power 10, so health 100, armor 1 and killScore 10.
        var civilian = Unit("Civilian", 20, 3, UnitStats.ArmorType.NONE, 10);
        civilian.GetComponent<UnitStats>().fastCapturer = true;
        var soldier = Unit("Soldier", 50, 5, UnitStats.ArmorType.MEDIUM, 20);
        soldier.GetComponent<UnitStats>().buildingBonusToDistance = true;
        var jeep = Unit("Jeep", 120, 12, UnitStats.ArmorType.HEAVY, 40);
        // The same prefab objects go into both the AllUnitsHolder lists and the units pool.
        popups.allUnitsHolder.infantry = new List<GameObject> { civilian, soldier };
        popups.allUnitsHolder.vehicle = new List<GameObject> { jeep };
        // Keyed by prefab name, which is the string that Garrison and
        // ProductionUnitButton.unitName pass to the pool.
        new[] { civilian, soldier, jeep }.ForEach(x => units.prefabs[x.name] = x.transform);

        // The enemies pool is created with no prefabs registered.
        enemies = Pool(Consts.POOL_ENEMIES);
    }

    private SpawnPool Pool(string name)
    {
        var pool = Root(name).AddComponent<SpawnPool>();
        // The pool name matches the root object's name.
        pool.poolName = name;
        return pool;
    }

    private static GameObject Unit(string name, int mineralsConsumed, float speed, UnitStats.ArmorType armorType, float power)
    {
        var unit = Prefab(name);
        var stats = unit.AddComponent<UnitStats>();
        stats.description = name;
        stats.mineralsConsumed = mineralsConsumed;
        // Integer division: 50 gives 25, and 20 gives 10.
        stats.killScore = mineralsConsumed / 2;
        stats.speed = speed;
        stats.armorType = armorType;
        // Derived from power. Soldier, power 20: health 200, armor 2, gun damage 20, 10 and 5
        // against no, medium and heavy armor. Jeep, power 40: health 400, armor 4, damage 40, 20
        // and 10.
        stats.health = stats.maxHealth = 10 * power;
        stats.armor = power / 10;
        stats.affectedByBoosts = true;
        stats.weapon = new GunStats { name = name + " gun", time = 1.5f, distance = 10, powerArmorNone = power, powerArmorMedium = power / 2, powerArmorHeavy = power / 4 };
        unit.AddComponent<NavMeshAgent>();
        unit.AddComponent<Collider>();
        unit.AddComponent<Rigidbody>();
        return unit;
    }

    private void BuildSpawner()
    {
        var spawner = Root(Consts.NAME_SPWANER);
        generator = spawner.AddComponent<EnemyWavesGenerator>();
        generator.timeBeforeNextWave = timeBeforeNextWave;
        generator.waveAnnonceLabel = waveAnnonce;
        generator.waveCounterLabel = waveCounter;
        generator.maxWaves = 3;
        // Fixed seed and three waves.
        generator.seed = 7;
        generator.levelPointsAdd = 10;
        generator.minRoamersRank = 0;
        // Crawler is available from day 0 and appears in buildings. Brute becomes available from
        // day 1.
        generator.units = new[]
        {
            new EnemyWavesGenerator.UnitDescription { unit = Enemy("Crawler", 10), dayStarts = 0, appearsInBuilding = true },
            new EnemyWavesGenerator.UnitDescription { unit = Enemy("Brute", 30), dayStarts = 1 }
        };
        spawnPoint = Make("SpawnPoint", spawner).transform;
        // One spawner point, 150 units along x from the main base at the origin.
        spawnPoint.position = new Vector3(150, 0, 0);
        generator.descriptors = new[] { new EnemyWavesGenerator.WaveSpawnerDescription { spawner = spawnPoint } };
        // Waves are generated once here, after units and descriptors are set.
        GenerateWaves(generator);
        // EventDelegate resolves the method by its name string, so it must match a method on
        // EnemyWavesGenerator exactly.
        skipWaveButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(generator, "LaunchWaveImmediatly"));
    }

    // Runs the generator's "Generate waves" context menu, as the editor would.
    public static void GenerateWaves(EnemyWavesGenerator generator)
    {
        // Only non-public instance methods are searched. Every one marked with ContextMenu is
        // invoked with no arguments, so each must take no parameters, and if there are several,
        // all of them run.
        foreach (var method in typeof(EnemyWavesGenerator).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (method.IsDefined(typeof(ContextMenu), false))
            {
                method.Invoke(generator, null);
            }
        }
    }

    private static GameObject Enemy(string name, int killScore)
    {
        var enemy = Prefab(name);
        // The tag is the shared enemy tag constant.
        enemy.tag = Consts.TAG_ENEMY_UNIT;
        var stats = enemy.AddComponent<UnitStats>();
        stats.killScore = killScore;
        // Speed is killScore / 5: Crawler (10) moves at 2, Brute (30) at 6. Claw damage equals
        // killScore at a reach of 2.
        stats.speed = killScore / 5f;
        stats.creepLevelUp = true;
        stats.weapon = new GunStats { name = name + " claws", time = 1, distance = 2, powerArmorNone = killScore };
        enemy.AddComponent<HiveUnit>().roamRadius = 10;
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<Collider>();
        enemy.AddComponent<Rigidbody>();
        return enemy;
    }

    private void BuildBuildings()
    {
        // Argument order is size, resources, recruits, defence, enemyCount.
        mainBase = Building("MainBase", BuildingSpecialType.Type.ALLY_MAIN, new Vector3(0, 0, 0), 3, 0, 0, 12, 0);
        // The main base starts captured and explored, and it is the hive's target.
        mainBase.GetComponent<BuildingState>().alwaysCaptured = true;
        mainBase.GetComponent<BuildingState>().explored = true;
        mainBase.GetComponent<BuildingSpecialType>().materialsGainPm = 12;
        hive.playerBase = mainBase;

        // Warehouse: size 1, 60 resources, 5 recruits, defence 5, no enemies, and a capture
        // multiplier of 2.
        warehouse = Building("Warehouse", BuildingSpecialType.Type.CIV_WAREHOUSE, new Vector3(40, 0, 10), 1, 60, 5, 5, 0);
        warehouse.GetComponent<BuildingState>().captureMultiplier = 2;
        living = Building("Living", BuildingSpecialType.Type.CIV_LIVING, new Vector3(-40, 0, 20), 2, 0, 20, 8, 10);
        living.GetComponent<BuildingSpecialType>().peopleGainPm = 6;
        living.GetComponent<BuildingSpecialType>().resourceLimit = 30;
        factory = Building("Factory", BuildingSpecialType.Type.CIV_FACTORY, new Vector3(30, 0, -40), 2, 200, 0, 10, 20);
        factory.GetComponent<BuildingSpecialType>().materialsGainPm = 24;
        barracks = Building("Barracks", BuildingSpecialType.Type.ALLY_BARRACKS, new Vector3(-20, 0, -30), 2, 0, 0, 16, 0);
        depot = Building("Depot", BuildingSpecialType.Type.ALLY_DEPO, new Vector3(20, 0, 30), 2, 0, 0, 6, 0);
        // A plain building of type NONE holding 3 enemies.
        plain = Building("House", BuildingSpecialType.Type.NONE, new Vector3(-60, 0, -10), 1, 10, 2, 0, 3);
    }

    private GameObject Building(string name, BuildingSpecialType.Type type, Vector3 position, int size, int resources, int recruits, int defence, int enemyCount)
    {
        // Each building is a root, so it stays inactive until Build finishes and is moved into
        // place before it activates.
        var building = Root(name);
        building.transform.position = position;
        var state = building.AddComponent<BuildingState>();
        state.size = size;
        state.resources = resources;
        state.recruits = recruits;
        state.defence = defence;
        state.enemyCount = enemyCount;
        building.AddComponent<BuildingSpecialType>().type = type;
        building.AddComponent<BuildingInfoDisplayer>();
        building.AddComponent<Renderer>();
        return building;
    }
}
