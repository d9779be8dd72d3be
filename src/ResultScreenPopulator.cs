/*
 * Fills the end-of-level screen from the current level and its statistics in AppState. The win or
 * loss branch sets the background sprite and status text. The shared labels then show the name,
 * score, deaths and saves, kills, days and research points.
 */
using UnityEngine;

public class ResultScreenPopulator : MonoBehaviour
{
    public Sprite winBackground;
    public Sprite lostBackground;
    public UI2DSprite background;

    public UILabel levelStatus;
    public UILabel levelName;
    public UILabel levelScore;
    public UILabel levelSaved;
    public UILabel levelKilled;
    public UILabel levelTime;
    public UILabel leveResearchPointsGained;

    // Use this for initialization
    void Start()
    {
        // Start expects AppState to hold the finished level and its statistics by the time this
        // screen loads.
        var level = AppState.Instance.currentLevel;
        var stats = AppState.Instance.levelStatistics;
        if (stats.matchWon)
        {
            PopulateWinPart();
            
        }
        else
        {
            PopulateLostPart();
        }
        levelName.text = level.name;
        levelScore.text = string.Format(ConstText.RESULTS_POINTS, stats.earnedScore);
        levelSaved.text = string.Format(ConstText.RESULTS_DEAD_SAVED, stats.peopleDied, stats.peopleSaved);
        levelKilled.text = string.Format(ConstText.RESULTS_ENEMIES_KILLED, stats.killedEnemies);
        // A single day uses the fixed RESULTS_DAY text; any other count, 0 included, is formatted
        // into RESULTS_DAYS.
        levelTime.text = stats.daysPassed == 1 ? ConstText.RESULTS_DAY : string.Format(ConstText.RESULTS_DAYS, stats.daysPassed);
        leveResearchPointsGained.text = string.Empty + stats.earnedResearchPoints;
    }


    void PopulateLostPart()
    {
        background.sprite2D = lostBackground;
        levelStatus.text = ConstText.RESULTS_STATUS_LOST;
    }

    void PopulateWinPart()
    {
        background.sprite2D = winBackground;
        levelStatus.text = ConstText.RESULTS_STATUS_WIN;
    }
}
