/*
 * Plays the level without an editor: it sets the current level and difficulty in AppState, builds
 * the scene, places a soldier in the main base and then advances time through EngineHost.RunFrame.
 * Input goes through UICamera.Click: it selects the main base from the fast-selection list, trains
 * a civilian, sends it to the warehouse and skips the wave timer. It then runs frames until the
 * result screen shows, printing wave announcements, exploration, floating texts and periodic
 * status. It ends by printing the result labels.
 */
using System;
using System.Linq;
using UnityEngine;

// The start: plays the level as the engine would, one frame of a tenth of a second at a time.
public static class Program
{
    /// <summary>
    /// Seconds per simulated frame, so 100 frames are 10 seconds of game time.
    /// </summary>
    private const float FRAME = 0.1f;

    public static void Main()
    {
        AppState.Instance.currentLevel = LevelScene.Level;
        AppState.Instance.currentLevelDifficulty = LevelDifficulty.NORMAL;
        var scene = LevelScene.Build();
        scene.Garrison(scene.mainBase, "Soldier");
        EngineHost.RunFrame(FRAME);
        EngineHost.RunFrame(FRAME);

        // Clicks the first fast-selection item.
        UICamera.Click(scene.fastSelection.grid.transform.Cast<Transform>().First().gameObject);
        var civilianItem = scene.productionInfantry.transform.Cast<Transform>().First(x => x.GetComponent<ProductionUnitButton>().unitName == "Civilian");
        Console.WriteLine("Main base selected, training: " + LevelScene.Text(civilianItem.gameObject, "Label"));
        UICamera.Click(civilianItem.gameObject);
        // Takes the last child of the units pool's transform as the civilian just trained.
        var civilian = scene.units.transform.Cast<Transform>().Last();
        Console.WriteLine("Civilian trained, materials left: " + scene.resources.materials);
        scene.warehouse.GetComponent<BuildingState>().OnUnitEnter(civilian.gameObject);
        EngineHost.RunFrame(FRAME);
        UICamera.Click(scene.skipWaveButton);

        var stats = AppState.Instance.levelStatistics;
        var frames = 0;
        var warehouse = scene.warehouse.GetComponent<BuildingState>();
        var announced = false;
        var explored = false;
        while (!scene.resultScreen.activeSelf)
        {
            EngineHost.RunFrame(FRAME);
            PrintHudTexts(scene);
            // announced and explored hold last frame's values, so each message prints only on the
            // frame its condition turns true.
            if (scene.waveAnnonce.gameObject.activeSelf && !announced)
            {
                Console.WriteLine("Wave {0} comes from {1}", scene.waveAnnonce.text, scene.spawnPoint.position);
            }
            if (warehouse.explored && !explored)
            {
                Console.WriteLine("Warehouse explored, materials {0:F0}, people {1:F0}", scene.resources.materials, scene.resources.people);
            }
            announced = scene.waveAnnonce.gameObject.activeSelf;
            explored = warehouse.explored;
            // Every 100 frames, which is 10 seconds at FRAME.
            if (++frames % 100 == 0)
            {
                Console.WriteLine("{0} | next wave {1} | materials {2:F0} | people {3:F0} | score {4}",
                    scene.waveCounter.text, scene.timeBeforeNextWave.gameObject.activeSelf ? scene.timeBeforeNextWave.text : "-",
                    scene.resources.materials, scene.resources.people, stats.earnedScore);
            }
        }
        // One more frame after the result screen appears, before its labels are read.
        EngineHost.RunFrame(FRAME);
        foreach (var label in new[] { "Status", "Name", "Score", "Saved", "Killed", "Time", "ResearchPoints" })
        {
            Console.WriteLine("{0}: {1}", label, LevelScene.Text(scene.resultScreen, label));
        }
    }

    private static void PrintHudTexts(LevelScene scene)
    {
        Transform hudText;
        // Each printed label is renamed, so FindChild stops returning it. Without the rename this
        // loop would find the same object forever.
        while ((hudText = scene.uiRoot.transform.FindChild("HudText")) != null)
        {
            Console.WriteLine("{0}: {1}", hudText.GetComponent<UIFollowTarget>().target.name, hudText.GetComponent<UILabel>().text);
            hudText.name = "HudText shown";
        }
    }
}
