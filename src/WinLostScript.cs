/*
 * Records the outcome of one level: Awake starts new statistics for the current level and
 * difficulty, and the first DoWin or DoLost completes them, credits research points, saves the
 * settings and shows the result screen.
 */
using UnityEngine;

public class WinLostScript : MonoBehaviour
{
    public GameObject resultScreen;

    private bool finished;

    void Awake()
    {
        AppState.Instance.levelStatistics = new LevelStatistics
        {
            sceneName = AppState.Instance.currentLevel.sceneName,
            difficulty = AppState.Instance.currentLevelDifficulty
        };
    }

    public void DoWin()
    {
        Finish(true);
    }

    public void DoLost()
    {
        Finish(false);
    }

    private void Finish(bool won)
    {
        // Only the first outcome counts, so points are never credited or saved twice.
        if (finished)
        {
            return;
        }
        finished = true;

        var settings = AppState.Instance.settings;
        var stats = AppState.Instance.levelStatistics;
        stats.matchWon = won;
        // A win earns the difficulty's numeric value plus one; a loss, or any INFINITE level,
        // earns none.
        stats.earnedResearchPoints = won && stats.difficulty != LevelDifficulty.INFINITE ? (int)stats.difficulty + 1 : 0;
        settings.points += stats.earnedResearchPoints;
        settings.allStats.Add(stats);
        settings.DoSave();
        resultScreen.SetActive(true);
    }
}
