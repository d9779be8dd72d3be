/*
 * Process-wide state created lazily on first access to Instance. It carries settings, the current
 * level and difficulty, statistics, applied boosters and reserved points.
 */
using System.Collections.Generic;

public class AppState
{
    private static AppState instance;

    public static AppState Instance
    {
        get
        {
            if (instance == null)
            {
                // The first access loads settings from disk through Settings.Load.
                instance = new AppState { settings = Settings.Load() };
            }
            return instance;
        }
    }

    public Settings settings;
    public LevelStatistics levelStatistics;
    public AllLevelsHolder.LevelMeta currentLevel;
    public LevelDifficulty currentLevelDifficulty;
    public List<string> appliedBoosters = new List<string>();
    public int reservedPoints;
}
