/*
 * Player settings and the full results history, saved as settings.xml under the persistent data
 * path with XmlSerializer. Load returns fresh defaults when the file is absent. Bio points are
 * computed from the history: the best winning result per scene, summed over scenes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class Settings
{
    public int points;
    public bool mute;
    public List<string> selectedUnitsNames = new List<string>();
    public List<string> selectedVehicleUnitsNames = new List<string>();
    public List<LevelStatistics> allStats = new List<LevelStatistics>();

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "settings.xml"); }
    }

    public void DoSave()
    {
        // File.Create overwrites any existing file.
        using (var stream = File.Create(FilePath))
        {
            new XmlSerializer(typeof(Settings)).Serialize(stream, this);
        }
    }

    public static Settings Load()
    {
        if (!File.Exists(FilePath))
        {
            return new Settings();
        }
        using (var stream = File.OpenRead(FilePath))
        {
            return (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
        }
    }

    public int GetMaxBioPointsForLevel(string sceneName)
    {
        // Only won plays count. Wins of 5 and 8 give 8, and no wins give 0 through DefaultIfEmpty.
        return allStats.Where(x => x.sceneName == sceneName && x.matchWon).Select(x => x.earnedResearchPoints).DefaultIfEmpty(0).Max();
    }

    public int GetBioPoints()
    {
        // Each scene counts once, at its best win. A scene with only losses adds 0.
        return allStats.Select(x => x.sceneName).Distinct().Sum(x => GetMaxBioPointsForLevel(x));
    }
}
