/*
 * Drives a started level through building behaviour: the selection panel's labels, exploring a
 * building and the bonuses its occupants get, enemy capture of the main base, and production up to
 * a resource limit or daily cap. Each test changes building or unit state directly, advances play
 * with Run or RunUntil, and then checks panel text, materials, resources and statistics.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildingTests : SceneFixture
{
    /// <summary>
    /// Reads a label's text under the ResourcesInfo child of the unexplored-building panel.
    /// </summary>
    private static string Info(LevelScene s, string label) => LevelScene.Text(s.unexploredPanel, "ResourcesInfo/" + label);

    /// <summary>
    /// Finds the UI element of that name under uiRoot whose UIFollowTarget tracks the building, or
    /// null while none exists.
    /// </summary>
    private static GameObject Follower(LevelScene s, GameObject target, string name) =>
        Children(s.uiRoot).FirstOrDefault(x => x.name == name && x.GetComponent<UIFollowTarget>().target == target.transform);

    private static string Hud(LevelScene s, GameObject building)
    {
        // The HUD text appears only after play has run on, so the test runs play until it exists
        // before reading its text.
        RunUntil(() => Follower(s, building, "HudText") != null, 1300);
        return Follower(s, building, "HudText").GetComponent<UILabel>().text;
    }

    private static GameObject Enemy(LevelScene s, GameObject building)
    {
        // Spawns the generator's first unit into the enemies pool at the building and reports its
        // entry to the building directly.
        var enemy = s.enemies.Spawn(s.generator.units[0].unit.transform, building.transform.position, Quaternion.identity).gameObject;
        S(building).OnEnemyUnitEnter(enemy);
        return enemy;
    }

    [Fact]
    public void SelectingABuildingFillsTheSelectionPanelForItsState()
    {
        var s = StartLevel();
        s.selector.SelectGameObject(s.warehouse);
        Assert.Equal("Warehouse", LevelScene.Text(s.unexploredPanel, "ObjectName"));
        Assert.Equal("Tiny (5)", Info(s, "HumanResourcesLabel"));
        Assert.Equal("Some (60)", Info(s, "MaterialResourcesLabel"));
        // The unexplored warehouse shows no danger line; the living building selected below does.
        Assert.False(LevelScene.Child(s.unexploredPanel, "ResourcesInfo/DangerIcon").activeSelf);
        Assert.False(LevelScene.Child(s.unexploredPanel, "ResourcesInfo/DangerlResourcesLabel").activeSelf);
        s.selector.SelectGameObject(s.living);
        Assert.True(LevelScene.Child(s.unexploredPanel, "ResourcesInfo/DangerIcon").activeSelf);
        Assert.Equal("Some (10)", Info(s, "DangerlResourcesLabel"));
        s.selector.SelectGameObject(s.mainBase);
        Run(0.1f);
        var e = s.exploredPanel;
        Assert.False(s.unexploredPanel.activeSelf);
        // An explored main base switches to the explored panel, which shows income and the
        // material icon but no amount left.
        Assert.Equal(new[] { "Main base", "Good (12)", "+12" }, new[] { "ObjectName", "DefenceLabel", "ResourceLabelIncome" }.Select(x => LevelScene.Text(e, x)));
        Assert.False(LevelScene.Child(e, "ResourceLabelLeft").activeSelf);
        Assert.True(LevelScene.Child(e, "ResourceIconMaterial").activeSelf);
        Assert.False(LevelScene.Child(e, "ResourceIconPeople").activeSelf);
    }

    [Fact]
    public void PanelValuesAtAThresholdTakeTheNextBandAndIncomeShowsWhatIsLeft()
    {
        var s = StartLevel();
        var h = S(s.plain);
        h.recruits = 60;
        h.resources = 50;
        h.enemyCount = 30;
        s.selector.SelectGameObject(s.plain);
        // Each count sits on a band boundary and reads the higher band.
        Assert.Equal(new[] { "Huge (60)", "Some (50)", "Huge (30)" }, new[] { "HumanResourcesLabel", "MaterialResourcesLabel", "DangerlResourcesLabel" }.Select(x => Info(s, x)));
        s.selector.OnDeselectCurrent();
        // Once the building is explored, the next selection uses the explored panel, where
        // customName replaces the displayed name.
        h.explored = true;
        h.defence = 7;
        s.plain.GetComponent<BuildingInfoDisplayer>().customName = "Shop";
        s.selector.SelectGameObject(s.plain);
        Run(0.1f);
        Assert.Equal("Shop", LevelScene.Text(s.exploredPanel, "ObjectName"));
        Assert.Equal("Normal (7)", LevelScene.Text(s.exploredPanel, "DefenceLabel"));
        Assert.False(LevelScene.Child(s.exploredPanel, "ResourceLabelIncome").activeSelf);
        S(s.living).explored = true;
        s.Garrison(s.living, "Civilian");
        s.selector.SelectGameObject(s.living);
        Run(0.1f);
        Assert.Equal(new[] { "+6", "30" }, new[] { "ResourceLabelIncome", "ResourceLabelLeft" }.Select(x => LevelScene.Text(s.exploredPanel, x)));
        Assert.True(LevelScene.Child(s.exploredPanel, "ResourceIconPeople").activeSelf);
        Assert.False(LevelScene.Child(s.exploredPanel, "ResourceIconMaterial").activeSelf);
    }

    [Fact]
    public void UnitsInsideExploreTheBuildingAndGetItsBonusesOnceExplored()
    {
        var s = StartLevel();
        var f = S(s.factory);
        // The factory's material follows its state: ExploredEnemy at first, Unexplored while
        // occupants explore it, ExploredAllied when done.
        Assert.Equal("ExploredEnemy", s.factory.renderer.material.name);
        var soldier = s.Garrison(s.factory, "Soldier").GetComponent<UnitStats>();
        var civilian = s.Garrison(s.factory, "Civilian").GetComponent<UnitStats>();
        Run(0.2f);
        Assert.Equal(2, Children(s.enemies.gameObject).Length);
        var bar = GameObject.Find("ActionProgress");
        // The countdown reads 0:39 here, so the Run(40) below carries the exploration to its end.
        Assert.Equal("0:39", LevelScene.Text(bar, "Label"));
        Assert.InRange(LevelScene.Child(bar, "Progress").GetComponent<UISlider>().value, 0.01f, 0.02f);
        Assert.Equal("Unexplored", s.factory.renderer.material.name);
        Assert.Equal(0, soldier.additionalArmor);
        Run(40);
        Assert.True(f.explored);
        Assert.Null(GameObject.Find("ActionProgress"));
        Assert.Equal(70, AppState.Instance.levelStatistics.earnedScore);
        Assert.InRange(s.resources.materials, 300, 320);
        Assert.Equal("ExploredAllied", s.factory.renderer.material.name);
        // With both occupants the soldier's armor bonus is 10/1.2; once the civilian leaves, the
        // leaver's bonuses drop to zero and the soldier's bonus becomes the full 10.
        Assert.Equal(10 / 1.2f, soldier.additionalArmor, 3);
        Assert.Equal(8, soldier.weapon.additionalDistance);
        Assert.Equal(2, civilian.weapon.additionalDistance);
        f.OnUnitExit(civilian.gameObject);
        Assert.Equal(0, civilian.additionalArmor + civilian.weapon.additionalDistance);
        Assert.Equal(10, soldier.additionalArmor);
    }

    [Fact]
    public void EnemiesAloneInTheMainBaseCaptureItAndTheMatchIsLost()
    {
        var s = StartLevel();
        Enemy(s, s.mainBase);
        Run(0.1f);
        // One enemy alone in the main base starts a capture at once and raises the under-attack
        // label.
        Assert.Equal("Capturing", LevelScene.Text(GameObject.Find("CaptureProgress"), "Label"));
        Assert.True(s.underAttackLabel.activeSelf);
        // 150 seconds is enough for the capture to finish, ending the match as lost and clearing
        // its progress bar and label.
        Run(150);
        Assert.True(s.resultScreen.activeSelf);
        Assert.False(AppState.Instance.levelStatistics.matchWon);
        Assert.False(s.underAttackLabel.activeSelf);
        Assert.Null(GameObject.Find("CaptureProgress"));
    }

    [Fact]
    public void AnAllyInsideStopsACaptureThatThenRestartsFromZeroAndOnlyPermanentHoldsAreCaptured()
    {
        var s = StartLevel();
        var b = S(s.mainBase);
        Enemy(s, s.mainBase);
        Run(10);
        var ally = s.Garrison(s.mainBase, "Soldier");
        Run(1);
        Assert.Null(GameObject.Find("CaptureProgress"));
        Assert.False(s.underAttackLabel.activeSelf);
        b.OnUnitExit(ally);
        Run(0.1f);
        // Progress is 0.5 of 150 after the restart rather than including the 10 seconds gained
        // before the ally came in, so the capture began again from zero.
        Assert.Equal(0.5f / 150, LevelScene.Child(GameObject.Find("CaptureProgress"), "Progress").GetComponent<UISlider>().value, 4);
        S(s.depot).explored = true;
        Enemy(s, s.depot);
        Run(1);
        // An explored depot with an enemy inside does not start capturing.
        Assert.False(S(s.depot).stateCapturing);
    }

    [Fact]
    public void AHeldBuildingProducesEachTickUntilItsLimitDepletesIt()
    {
        var s = StartLevel();
        var t = s.living.GetComponent<BuildingSpecialType>();
        // With resourceLimit set to 2 the building depletes soon: its HUD reports it, income drops
        // to zero and its special type becomes NONE.
        t.resourceLimit = 2;
        S(s.living).explored = true;
        s.Garrison(s.living, "Civilian");
        Assert.Equal(6, s.resources.peopleIncome);
        Run(5.5f);
        Assert.Equal(11, s.resources.people);
        Assert.NotNull(Follower(s, s.living, "BuildingIcon"));
        Assert.Equal("Building depleted", Hud(s, s.living));
        Assert.Equal(12, s.resources.people);
        Assert.Equal(0, s.resources.peopleIncome);
        Assert.Equal(BuildingSpecialType.Type.NONE, t.type);
        // The building's icon is removed only on a later frame.
        Run(0.1f);
        Assert.Null(Follower(s, s.living, "BuildingIcon"));
    }

    [Fact]
    public void DoubleProductionRunsToTheDailyCapThenWaitsForTheNextWave()
    {
        var s = StartLevel();
        // With the generator off, its own Update and coroutines do not run, and the wave is raised
        // by hand below.
        s.generator.gameObject.SetActive(false);
        // Setting the flag on the prefab makes every civilian garrisoned afterwards double
        // production: income reads 12 instead of 6.
        s.units.prefabs["Civilian"].GetComponent<UnitStats>().buildingDoubleProductionSpeed = true;
        S(s.living).explored = true;
        s.Garrison(s.living, "Civilian");
        Assert.Equal(12, s.resources.peopleIncome);
        Assert.Equal("Daily limit reached", Hud(s, s.living));
        Assert.Equal(34, s.resources.people);
        // Once the daily limit is hit, ten more seconds add nothing; only a new wave lets
        // production resume, here by one person.
        Run(10);
        Assert.Equal(34, s.resources.people);
        s.generator.currentWave++;
        Run(5.5f);
        Assert.Equal(35, s.resources.people);
    }
}
