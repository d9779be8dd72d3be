/*
 * Resets the current level's play timers on start. Each frame it then adds scaled Time.deltaTime
 * to timePlayed and RealTime.deltaTime to realTimePlayed while statistics exist.
 */
using UnityEngine;

public class LevelTimeStatisticsUpdater : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    if(AppState.Instance.levelStatistics != null)
	    {
	        AppState.Instance.levelStatistics.timePlayed = 0;
            AppState.Instance.levelStatistics.realTimePlayed = 0;
	    }
	}
	
	// Update is called once per frame
	void Update () {
        if (AppState.Instance.levelStatistics != null)
        {
            AppState.Instance.levelStatistics.timePlayed += Time.deltaTime;
            AppState.Instance.levelStatistics.realTimePlayed += RealTime.deltaTime;
        }
	}
}
