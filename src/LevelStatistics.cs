/// <summary>
/// One play's results. Settings keeps a list of these and saves it with XmlSerializer, which writes
/// only public fields.
/// </summary>
public class LevelStatistics
{
    public string sceneName;
    public LevelDifficulty difficulty;
    public int earnedScore;
    public int buildingsExplored;
    public int daysPassed;
    public int killedEnemies;
    public int peopleDied;
    public int peopleSaved;
    public int earnedResearchPoints;
    public float timePlayed;
    public float realTimePlayed;
    public bool matchWon;
}
