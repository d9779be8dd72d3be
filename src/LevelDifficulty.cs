/// <summary>
/// Difficulty choices, stored in AppState and in each LevelStatistics record.
/// </summary>
public enum LevelDifficulty
{
    CASUAL,
    NORMAL,
    HARDCORE,
    INFINITE
}
