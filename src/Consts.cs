/// <summary>
/// Shared tuning numbers and the names of objects, pools and tags. The NAME_ strings are matched
/// against object names by GameObject.Find in HiveUnit and HudTextProvider, and LevelScene uses
/// them when naming roots. A name therefore stays consistent only where both sides use the
/// constant.
/// </summary>
public static class Consts
{
    public const float DEFAULT_SPECIAL_BUILDING_GAIN_SPEED = 5f;
    public const float RANK_PRICE_BASE_MULT = 0.5f;
    public const float RANK_PRICE_MULT = 2f;
    public const int MAX_RANK = 4;
    public const float STAT_RANK_MULT = 1.2f;
    public const float DISCRETE_STEP_LENGTH = 0.5f;

    public const int BUILDING_PER_SIZE_SCORE = 10;
    public const int BUILDING_SPECIAL_SCORE = 50;
    public const float WAVE_PER_SECOND_SCORE = 2f;

    public const float CREEP_SPAWN_RANK_POINTS_MULT = 0.5f;
    public const float SPAWNER_RANK_PER_WAVE_CASUAL = 10f;
    public const float SPAWNER_RANK_PER_WAVE_MASTER = 7f;
    public const float SPAWNER_RANK_PER_WAVE_HARD = 5f;
    public const float SPAWNER_RANK_PER_WAVE_INFINITE = 7f;

    public const float DEFAULT_CIRCLE_RADIUS = 5f;
    public const float DEFAULT_SPAWN_RADIUS = 20f;
    public const float DEFAULT_DAY_NOTIFICATION_DELAY = 3f;
    public const float DEFAULT_HEIGHT_DELTA_MULT = 0.1f;
    public const float DEFAULT_MIN_DAMAGE = 0.2f;
    public const float DEFAULT_UNIT_HEIGHT_OFFSET = 0.5f;

    public const int DEFAULT_RESOURCE_PEOPLE_TINY = 10;
    public const int DEFAULT_RESOURCE_PEOPLE_SOME = 30;
    public const int DEFAULT_RESOURCE_PEOPLE_LOTS = 60;
    public const int DEFAULT_RESOURCE_MATERIAL_TINY = 50;
    public const int DEFAULT_RESOURCE_MATERIAL_SOME = 150;
    public const int DEFAULT_RESOURCE_MATERIAL_LOTS = 300;
    public const int DEFAULT_RESOURCE_ENEMY_TINY = 5;
    public const int DEFAULT_RESOURCE_ENEMY_SOME = 15;
    public const int DEFAULT_RESOURCE_ENEMY_LOTS = 30;

    public const float HIVE_UNITS_WEIGHT = 1f;
    public const float HIVE_TYPE_WEIGHT = 2f;
    public const float HIVE_DISTANCE_WEIGHT = 3f;
    public const int HIVE_UNIS_AT_ONCE = 5;

    /// <summary>
    /// Layer bit masks: 1 &lt;&lt; 3 is 8, 1 &lt;&lt; 8 is 256, and 1 is layer 0.
    /// </summary>
    public const int NAV_MESH_ROAD_LAYER_MASK = 1 << 3;
    public const int NAV_MESH_GROUND_LAYER_MASK = 1;
    public const int ENV_DATA_COLLIDER_MASK = 1 << 8;

    public const string NAME_UI_HOLDER = "UI Root";
    public const string NAME_GAME = "Game";
    public const string NAME_MATERIAL_HOLDER = "MaterialHolder";
    /// <summary>
    /// Name of the spawner root created in LevelScene.BuildSpawner.
    /// </summary>
    public const string NAME_SPWANER = "Spawner";
    public const string NAME_UI_BUILDING_FAST_SELECTION = "BuildingFastSelection";
    public const string NAME_BUILDING_UNEXPLORED_SELECTION_UI_HOLDER = "UnexploredBuildingSelection";
    public const string NAME_BUILDING_EXPLORED_SELECTION_UI_HOLDER = "ExploredBuildingSelection";

    /// <summary>
    /// Pool names, also written to SpawnPool.poolName by LevelScene.Pool.
    /// </summary>
    public const string POOL_UNITS = "Units";
    public const string POOL_ENEMIES = "Enemies";
    /// <summary>
    /// Tag given to enemy prefabs in LevelScene.Enemy.
    /// </summary>
    public const string TAG_ENEMY_UNIT = "EnemyUnit";

    public const string POWER_UP_RANK = "PowerUpRank";
    public const int POWER_UP_RANK_BEGIN = 1;
}
