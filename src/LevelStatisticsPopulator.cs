/*
 * Fills one level's statistics panel from every saved stats entry whose sceneName matches
 * levelSceneId. Populate must run after levelSceneId and allLevelsHolder are set. It takes the
 * name and image from the level metadata and the best score per difficulty from PopulateScore.
 * Time, days and kills are summed over all matching entries.
 */
using System.Linq;
using UnityEngine;

public class LevelStatisticsPopulator : MonoBehaviour
{

    public string levelSceneId;

    public AllLevelsHolder allLevelsHolder;

    public UILabel title;
    public UI2DSprite levelImage;
    public UILabel casualScore;
    public UILabel masterScore;
    public UILabel hardcoreScore;
    public UILabel infinityScore;

    public UILabel timePlayed;
    public UILabel daysPassed;
    public UILabel enemiesKilled;

    public UILabel matchesWonLabel;

    public void Populate()
    {
        // First throws if allLevelsHolder has no level with this scene name, so the id must belong
        // to a known level.
        var meta = allLevelsHolder.levels.Where(x => x.sceneName == levelSceneId).First();
        title.text = meta.name;
        levelImage.sprite2D = meta.image;

        PopulateScore(LevelDifficulty.CASUAL, casualScore);
        PopulateScore(LevelDifficulty.NORMAL, masterScore);
        PopulateScore(LevelDifficulty.HARDCORE, hardcoreScore);
        PopulateScore(LevelDifficulty.INFINITE, infinityScore);

        var time =
            AppState.Instance.settings.allStats.Where(x => x.sceneName == levelSceneId).Sum(x => x.realTimePlayed);
        timePlayed.text = "Time played:\n"+time.ToHourdTimeString();

        var days =
            AppState.Instance.settings.allStats.Where(x => x.sceneName == levelSceneId).Sum(x => x.daysPassed);
        daysPassed.text = "Days passed:\n"+days;

        var enemies =
            AppState.Instance.settings.allStats.Where(x => x.sceneName == levelSceneId).Sum(x => x.killedEnemies);
        enemiesKilled.text = "Enemies killed:\n"+ enemies;

        // Won and played counts use the same scene filter; e.g. 2 wins among 5 entries shows 2/5.
        var matchesWon = AppState.Instance.settings.allStats.Where(x => x.sceneName == levelSceneId && x.matchWon).Count();
        var matchesPlayed = AppState.Instance.settings.allStats.Where(x => x.sceneName == levelSceneId).Count();

        matchesWonLabel.text = "Matches won: \n "+matchesWon + "/" +matchesPlayed;
    }

    void PopulateScore(LevelDifficulty difficulty, UILabel label)
    {
        var stats = AppState.Instance.settings.allStats.Where(x => x.sceneName == levelSceneId && x.difficulty == difficulty);

        // A difficulty that was never played shows 0, since Max on an empty sequence would throw.
        if (stats.Any())
        {
            var maxScore = stats.Max(x => x.earnedScore);
            label.text = string.Empty + maxScore;
        }
        else
        {
            label.text = "0";
        }
    }

    void Update () {
	    
	}
}
