/*
 * Plays through a level's production lists, fast selection and wave timeline. Units are garrisoned
 * into buildings, buildings are selected, listed items are clicked and game time is run. Labels
 * reads each child's "Label" text, and Last takes the most recently added unit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrainingAndWavesTests : SceneFixture
{
    private static string[] Labels(GameObject list) => Children(list).Select(x => LevelScene.Text(x, "Label")).ToArray();

    private static Transform Last(LevelScene s) => s.units.transform.Cast<Transform>().Last();

    [Fact]
    public void ClickingAProductionItemTrainsTheUnitNearTheBuilding()
    {
        // The booster is applied before StartLevel, so the trained unit starts at the boosted
        // rank.
        AppState.Instance.appliedBoosters.Add(Consts.POWER_UP_RANK);
        var s = StartLevel();
        s.Garrison(s.mainBase, "Soldier");
        s.selector.SelectGameObject(s.mainBase);
        Assert.Equal(new[] { "Civilian 20" }, Labels(s.productionInfantry));
        UICamera.Click(Children(s.productionInfantry)[0]);
        var unit = Last(s);
        Assert.Equal("Civilian", unit.name);
        // The unit must appear between 2 and 20.2 units from the base. Materials drop by the price
        // of 20, and the base ends deselected with its list hidden.
        Assert.InRange(Vector3.Distance(unit.position, s.mainBase.transform.position), 2, 20.2f);
        Assert.Equal(80, s.resources.materials);
        Assert.Equal(Consts.POWER_UP_RANK_BEGIN, unit.GetComponent<UnitStats>().rank);
        Assert.False(S(s.mainBase).selected);
        Assert.False(s.productionInfantry.activeSelf);
    }

    [Fact]
    public void BarracksListSavedUnitsDepotTrainsVehiclesAndNoListShowsWithoutAUnitInside()
    {
        AppState.Instance.settings.selectedUnitsNames.AddRange(new[] { "Soldier", "Civilian" });
        AppState.Instance.settings.selectedVehicleUnitsNames.Add("Jeep");
        var s = StartLevel();
        s.selector.SelectGameObject(s.mainBase);
        Assert.False(s.productionInfantry.activeSelf);
        S(s.barracks).explored = S(s.depot).explored = true;
        s.Garrison(s.barracks, "Civilian");
        s.Garrison(s.depot, "Civilian");
        s.selector.SelectGameObject(s.barracks);
        // The barracks lists the saved infantry in saved order, with prices. The depot lists only
        // the saved vehicle.
        Assert.Equal(new[] { "Soldier 50", "Civilian 20" }, Labels(s.productionInfantry));
        s.selector.SelectGameObject(s.depot);
        Assert.False(s.productionInfantry.activeSelf);
        Assert.Equal(new[] { "Jeep 120" }, Labels(s.productionVehicle));
        UICamera.Click(Children(s.productionVehicle)[0]);
        Assert.Equal("Jeep", Last(s).name);
        Assert.Equal(5, Last(s).position.y);
        Assert.Equal(0, Last(s).GetComponent<UnitStats>().rank);
        Assert.False(s.productionVehicle.activeSelf);
        // 80 in the test above and −20 here both equal 100 minus the price paid, so a purchase may
        // leave materials below zero.
        Assert.Equal(-20, s.resources.materials);
    }

    [Fact]
    public void HeldBasesAreListedForFastSelectionAndAClickSelectsOne()
    {
        var s = StartLevel();
        S(s.barracks).explored = S(s.depot).explored = true;
        var unit = s.Garrison(s.barracks, "Soldier");
        s.Garrison(s.depot, "Civilian");
        Run(0.1f);
        var grid = s.fastSelection.grid.gameObject;
        // Only explored bases holding a unit are listed, main base first. Clicking the third entry
        // selects the depot, and the barracks drops off once its only unit leaves.
        Assert.Equal(new[] { "Main base", "Barracks", "Depot" }, Labels(grid));
        UICamera.Click(Children(grid)[2]);
        Assert.True(S(s.depot).selected);
        S(s.barracks).OnUnitExit(unit);
        Assert.Equal(new[] { "Main base", "Depot" }, Labels(grid));
    }

    [Fact]
    public void ABaseStaysListedWhileAUnitRemainsOrItIsPermanentAndOnlyOnceExplored()
    {
        var s = StartLevel();
        S(s.barracks).explored = true;
        var soldier = s.Garrison(s.barracks, "Soldier");
        s.Garrison(s.barracks, "Civilian");
        // The barracks stays listed because a civilian remains, and the main base stays even after
        // its only unit leaves. The depot is never marked explored, so it is not listed despite
        // its civilian.
        S(s.barracks).OnUnitExit(soldier);
        S(s.mainBase).OnUnitExit(s.Garrison(s.mainBase, "Civilian"));
        s.Garrison(s.depot, "Civilian");
        Assert.Equal(new[] { "Main base", "Barracks" }, Labels(s.fastSelection.grid.gameObject));
    }

    [Fact]
    public void WavesLaunchAtTheTimeoutFromTheirSpawnPointsUntilTheLastWins()
    {
        var s = StartLevel();
        var stats = AppState.Instance.levelStatistics;
        Run(4.5f);
        Assert.Equal("0:15", s.timeBeforeNextWave.text);
        Assert.Equal("Day 1 of 3", s.waveCounter.text);
        // Announcing wave 1 counts as the first day passed.
        RunUntil(() => s.waveAnnonce.gameObject.activeSelf);
        Assert.Equal("1", s.waveAnnonce.text);
        Assert.Equal(1, stats.daysPassed);
        Run(0.1f);
        Assert.False(s.timeBeforeNextWave.gameObject.activeSelf);
        Assert.InRange(Vector3.Distance(s.enemies.transform.Cast<Transform>().Single().position, s.spawnPoint.position), 0, 20);
        Run(3);
        Assert.False(s.waveAnnonce.gameObject.activeSelf);
        // Waiting for the next timeout moves the counter to day 2. Skipping then adds 40 to the
        // score and launches wave 2 at once.
        RunUntil(() => s.generator.waitingWaveTimeout);
        Assert.Equal("Day 2 of 3", s.waveCounter.text);
        var score = stats.earnedScore;
        Assert.True(s.skipWaveButton.activeSelf);
        UICamera.Click(s.skipWaveButton);
        Assert.Equal(score + 40, stats.earnedScore);
        Run(0.1f);
        Assert.Equal("2", s.waveAnnonce.text);
        RunUntil(() => s.resultScreen.activeSelf);
        Assert.True(stats.matchWon);
        Assert.Equal(3, stats.daysPassed);
    }

    [Fact]
    public void ASpawnPointWaitsWhileMoreThanFiveEnemiesCrowdIt()
    {
        var s = StartLevel();
        var crowd = Enumerable.Range(0, 6).Select(x => s.enemies.Spawn(s.generator.units[0].unit.transform, s.spawnPoint.position, Quaternion.identity)).ToList();
        s.generator.LaunchWaveImmediatly();
        Run(10);
        // After 10 s there are seven enemies, one more than the crowd of six. Once one crowd
        // member is moved to the origin, an eighth appears within 3 s.
        Assert.Equal(7, Children(s.enemies.gameObject).Length);
        crowd[0].position = Vector3.zero;
        Run(3);
        Assert.Equal(8, Children(s.enemies.gameObject).Length);
    }

    [Fact]
    public void InfiniteWavesNeverWinAndWrapAroundTheGeneratedWaves()
    {
        AppState.Instance.currentLevelDifficulty = LevelDifficulty.INFINITE;
        var s = StartLevel();
        // In infinite mode the counter omits the total. Launching from currentWave 4 announces
        // wave 5 without ending the match.
        Assert.Equal("Day 1", s.waveCounter.text);
        s.generator.currentWave = 4;
        s.generator.LaunchWaveImmediatly();
        Run(0.1f);
        Assert.False(s.resultScreen.activeSelf);
        Assert.Equal("5", s.waveAnnonce.text);
        // The fifth launch reuses the second generated wave of the first spawner.
        Assert.Same(s.generator.descriptors[0].waves[1].wave, GameObject.Find("New Game Object").GetComponent<WavePointManager>().creeps);
    }
}
