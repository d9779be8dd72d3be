using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Shared setup: a fresh engine, app state and save folder for every test.
public abstract class SceneFixture
{
    protected SceneFixture()
    {
        EngineHost.Reset();
        UnityEngine.Random.seed = 1;
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString())).FullName;
        var state = AppState.Instance;
        state.settings = new Settings();
        state.levelStatistics = null;
        state.currentLevel = LevelScene.Level;
        state.currentLevelDifficulty = LevelDifficulty.NORMAL;
        state.appliedBoosters.Clear();
        state.reservedPoints = 0;
    }

    // The example's level, started: Awake, then one frame for the Starts.
    protected static LevelScene StartLevel()
    {
        var scene = LevelScene.Build();
        Run(0.1f);
        return scene;
    }

    protected static void Run(float seconds, float frame = 0.1f)
    {
        for (var time = 0f; time < seconds - 0.001f; time += frame)
        {
            EngineHost.RunFrame(frame);
        }
    }

    // Runs frames until done, or until the frame cap is spent.
    protected static void RunUntil(Func<bool> done, int frames = 3000)
    {
        for (var i = 0; i < frames && !done(); i++)
        {
            Run(0.1f);
        }
    }

    protected static BuildingState S(GameObject building) => building.GetComponent<BuildingState>();

    protected static GameObject[] Children(GameObject parent)
    {
        return parent.transform.Cast<Transform>().Select(x => x.gameObject).ToArray();
    }

    // A widget of its own, outside the level, with the labels and children its fields need.
    protected static T Widget<T>(string name = "Widget") where T : Component
    {
        var widget = new GameObject(name);
        widget.SetActive(false);
        return widget.AddComponent<T>();
    }

    protected static T Part<T>(Component owner, string name) where T : Component
    {
        var part = new GameObject(name);
        part.transform.parent = owner.transform;
        return part.AddComponent<T>();
    }
}
