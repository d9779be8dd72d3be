/*
 * Builds one list entry per distinct scene in the saved stats, skipping "The Demo Fight", or shows
 * the no-stats label when there are no stats. Each entry is a prefab instance parented to the
 * grid. It gets its scene id and the level holder and is then populated, and the grid is
 * repositioned at the end.
 */
using System.Linq;
using UnityEngine;

public class LevelStatisticsListPopulator : MonoBehaviour {

    public GameObject listElementPrefab;
    public AllLevelsHolder allLevelsHolder;
    public UIGrid grid;
    public GameObject noStatsLabel;

    // Use this for initialization
    void Start () {
        if(!AppState.Instance.settings.allStats.Any()) {
            noStatsLabel.SetActive(true);
        } else {
            AppState.Instance.settings.allStats.Where(x => x.sceneName != "The Demo Fight").Select(x=>x.sceneName).Distinct().ForEach(x =>
            {
                var newLevelListElement = (GameObject)Instantiate(listElementPrefab);
                newLevelListElement.transform.parent = grid.transform;
                newLevelListElement.transform.localScale=grid.transform.localScale;
                var populator = newLevelListElement.GetComponent<LevelStatisticsPopulator>();
                populator.levelSceneId = x;
                populator.allLevelsHolder = allLevelsHolder;
                populator.Populate();
            });
        }
        grid.Reposition();
    }

}
