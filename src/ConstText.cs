/// <summary>
/// Player-facing text. Constants with {n} placeholders are composite format strings for
/// string.Format, so callers must pass at least as many arguments as there are placeholders. The
/// others are fixed labels for result status, ranks, building types, defence and resource levels,
/// and building states; RESULTS_DAY and RANK_MAX have no placeholders.
/// </summary>
public static class ConstText
{
    /// <summary>
    /// With 2 and 3 this gives "Day 2 of 3".
    /// </summary>
    public const string DISPLAY_DAY = "Day {0} of {1}";
    public const string NOTIFICATION_DAY = "Day {0}";

    public const string RESULTS_POINTS = "{0} points";
    /// <summary>
    /// The dead count comes first and the saved count second.
    /// </summary>
    public const string RESULTS_DEAD_SAVED = "{0} dead, {1} saved";
    public const string RESULTS_ENEMIES_KILLED = "{0} enemies killed";
    public const string RESULTS_DAYS = "{0} days";
    public const string RESULTS_DAY = "1 day";
    public const string RESULTS_STATUS_WIN = "Level won";
    public const string RESULTS_STATUS_LOST = "Level lost";

    public const string RANK_MAX = "MAX";

    public const string BUILDING_TYPE_SIMPLE = "Building";
    public const string BUILDING_TYPE_WAREHOUSE = "Warehouse";
    public const string BUILDING_TYPE_LIVING = "Living block";
    public const string BUILDING_TYPE_FACTORY = "Factory";
    public const string BUILDING_TYPE_MAIN = "Main base";
    public const string BUILDING_TYPE_BARRACKS = "Barracks";
    public const string BUILDING_TYPE_DEPOT = "Depot";

    public const string DEFENCE_NONE = "None";
    public const string DEFENCE_POOR = "Poor";
    public const string DEFENCE_NORMAL = "Normal";
    public const string DEFENCE_GOOD = "Good";
    public const string DEFENCE_VERY_GOOD = "Very good";

    public const string RESOURCES_NONE = "None";
    public const string RESOURCES_TINY = "Tiny";
    public const string RESOURCES_SOME = "Some";
    public const string RESOURCES_LOTS = "Lots";
    public const string RESOURCES_HUGE = "Huge";

    public const string BUILDING_STATUS_CAPTURING = "Capturing";
    public const string BUILDING_DEPLETED = "Building depleted";
    public const string DAY_LIMIT_BUILDING_DEPLETED = "Daily limit reached";
}
