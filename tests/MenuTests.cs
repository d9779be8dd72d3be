/*
 * Drives the menu widgets through clicks and short runs against the shared application state, and
 * checks what they show and what they store. Match records are appended to the live settings. Each
 * widget is assembled with only the children it reads, then activated and run briefly so it can
 * populate. Settings.Load reads back what was written, which lets persistence be checked apart
 * from the live settings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Meta = AllLevelsHolder.LevelMeta;

public class MenuTests : SceneFixture
{
    /// <summary>
    /// xUnit creates a new instance of the test class for each test, so this is read as each test
    /// starts, and every test writes into what AppState.Instance returns.
    /// </summary>
    private readonly AppState app = AppState.Instance;

    [Fact]
    public void LevelChoiceShowsStarsOrLockAndAnOpenLevelClickShowsTheNextScreen()
    {
        // Won matches worth 1, 2 and 3 points on A, B and C add up to 6 bio points, which is why
        // level D, needing 7, shows "6 / 7".
        Add(Match("A", 1), Match("B", 2), Match("C", 3));
        var list = Labelled<LevelInfoListPopulator>();
        var open = new Meta { sceneName = "A", bioPointsToUnlock = 6 };
        list.levelsHolder = list.gameObject.AddComponent<AllLevelsHolder>();
        list.levelsHolder.levels = new List<Meta> { open, new Meta { sceneName = "B" }, new Meta { sceneName = "C" }, new Meta { sceneName = "D", bioPointsToUnlock = 7 } };
        list.grid = Part<UIGrid>(list, "Grid").gameObject;
        var item = Labelled<LevelInfoPopulator>();
        item.background = Part<UI2DSprite>(item, "Image");
        list.uiElement = item.gameObject;
        list.nextScreen.SetActive(false);
        list.gameObject.SetActive(true);
        Run(0.2f);
        var items = Children(list.grid).Select(x => x.GetComponent<LevelInfoPopulator>()).ToArray();
        // Each string holds star one, star two, star three, the unlock star, the blocked
        // background and the unlock label, with 1 meaning active. A to C show as many stars as
        // their match points, and D shows only its locked parts.
        Assert.Equal(new[] { "100000", "110000", "111000", "000111" }, items.Select(x => string.Concat(
            new[] { x.starOne, x.starTwo, x.starThree, x.starUnlock, x.blockedBackground, x.labelUnlock.gameObject }.Select(s => s.activeSelf ? 1 : 0))));
        Assert.Equal("6 / 7", items[3].labelUnlock.text);
        // Clicking the locked level must not open the next screen. Clicking A makes it the current
        // level and swaps the selection objects for the next screen.
        UICamera.Click(items[3].gameObject);
        Assert.False(list.nextScreen.activeSelf);
        UICamera.Click(items[0].gameObject);
        Assert.Same(open, app.currentLevel);
        Assert.True(list.nextScreen.activeSelf && !list.levelSelectionObjects.activeSelf);
    }

    [Fact]
    public void StatisticsShowNoStatsLabelOrAnItemPerLevelWithBestScoresAndTotals()
    {
        Assert.True(Statistics().noStatsLabel.activeSelf);
        // The two default-difficulty A records give a best casual score of 80, and the NORMAL one
        // gives the master score of 30. Times of 3000 + 661 = 3661 s read 1:01:01, days 2 + 1 = 3,
        // kills 7 + 3 = 10, and 1 of 3 matches was won.
        Add(new LevelStatistics { sceneName = "A", matchWon = true, earnedScore = 50, realTimePlayed = 3000, daysPassed = 2, killedEnemies = 7 },
            new LevelStatistics { sceneName = "A", earnedScore = 80, realTimePlayed = 661, daysPassed = 1, killedEnemies = 3 },
            new LevelStatistics { sceneName = "A", difficulty = LevelDifficulty.NORMAL, earnedScore = 30 }, Match("The Demo Fight", 0), Match("B", 0));
        var list = Statistics();
        Assert.False(list.noStatsLabel.activeSelf);
        var items = Children(list.grid.gameObject).Select(x => x.GetComponent<LevelStatisticsPopulator>()).ToArray();
        // Only the holder's two levels, A and B, get items, so the "The Demo Fight" record adds
        // none.
        Assert.Equal(2, items.Length);
        var a = items[0];
        Assert.Equal(new[] { "Alpha", "80", "30", "0", "0", "Time played:\n1:01:01", "Days passed:\n3", "Enemies killed:\n10", "Matches won: \n 1/3" },
            new[] { a.title, a.casualScore, a.masterScore, a.hardcoreScore, a.infinityScore, a.timePlayed, a.daysPassed, a.enemiesKilled, a.matchesWonLabel }.Select(x => x.text));
    }

    [Fact]
    public void WonLevelShowsResultsAndSavesTheMatchAndPointsOnce()
    {
        var scene = StartLevel();
        var stats = app.levelStatistics;
        stats.earnedScore = 120;
        stats.peopleDied = 2;
        stats.peopleSaved = 5;
        stats.killedEnemies = 9;
        stats.daysPassed = 1;
        // Setting the wave counter to the last wave is enough for the level to end as won within
        // 0.3 s.
        scene.generator.currentWave = scene.generator.maxWaves;
        Run(0.3f);
        // Results joins the background sprite name and seven labels with "|". The final 2 is the
        // research-point label, and it matches the points saved below.
        Assert.Equal("Win|Level won|First Night|120 points|2 dead, 5 saved|9 enemies killed|1 day|2", Results(scene));
        var saved = Settings.Load();
        Assert.True(saved.points == 2 && saved.allStats.Single().matchWon);
    }

    [Fact]
    public void LostOrInfiniteMatchEarnsNoPointsAndLostResultsCountDays()
    {
        var scene = StartLevel();
        app.levelStatistics.daysPassed = 3;
        scene.winLost.DoLost();
        Run(0.1f);
        Assert.Equal("Lost|Level lost|First Night|0 points|0 dead, 0 saved|0 enemies killed|3 days|0", Results(scene));
        // The infinite run uses a separate WinLostScript with a bare result screen. Its win is
        // recorded as won but adds no points.
        app.currentLevelDifficulty = LevelDifficulty.INFINITE;
        var winLost = Widget<WinLostScript>();
        winLost.resultScreen = new GameObject();
        winLost.gameObject.SetActive(true);
        winLost.DoWin();
        Assert.Equal(0, app.settings.points);
        Assert.Equal(new[] { false, true }, app.settings.allStats.Select(x => x.matchWon));
    }

    [Fact]
    public void HardcoreButtonMakesTheLevelsWavesRankFaster()
    {
        var button = Widget<DifficultySetter>();
        button.difficultyToSet = LevelDifficulty.HARDCORE;
        button.gameObject.SetActive(true);
        UICamera.Click(button.gameObject);
        // The argument is evaluated before Wave runs, so it captures the difficulty the button set
        // before the engine is reset.
        Assert.Equal(3, Wave(15, app.currentLevelDifficulty).rank);
    }

    [Fact]
    public void WaveRankFollowsDifficultyAndInfiniteWavesGoOnPastTheLast()
    {
        // At wave 15, casual ranks 1 and both normal and infinite rank 2, while hardcore reaches 3
        // in the test above.
        Assert.Equal(new[] { 1, 2, 2 }, new[] { LevelDifficulty.CASUAL, LevelDifficulty.NORMAL, LevelDifficulty.INFINITE }.Select(x => Wave(15, x).rank));
        Assert.Equal(20, Wave(20, LevelDifficulty.INFINITE).wave);
        Assert.Null(GameObject.Find("ResultScreen"));
        // With 20 waves, launching wave 20 on normal creates no point manager and brings up the
        // result screen instead, while infinite carries on.
        Assert.Null(Wave(20, LevelDifficulty.NORMAL));
        Assert.NotNull(GameObject.Find("ResultScreen"));
    }

    [Fact]
    public void BoosterClicksReserveOrGiveBackPointsOrOpenTheShownShopAndRevertDrops()
    {
        // Three points cover the first button's cost of 3. The copy, which costs 1, must stay
        // unselected after that click has reserved all 3.
        app.settings.points = 3;
        var button = Widget<PowerUpButton>();
        button.id = Consts.POWER_UP_RANK;
        button.value = 3;
        button.selectedBackground = L(button).gameObject;
        var shop = Widget<Shop>();
        button.shopButton = shop.gameObject;
        button.gameObject.SetActive(true);
        var other = ((GameObject)Object.Instantiate(button.gameObject)).GetComponent<PowerUpButton>();
        other.value = 1;
        Run(0.1f);
        UICamera.Click(button.gameObject);
        UICamera.Click(other.gameObject);
        Assert.False(other.selected);
        Assert.True(button.selected && button.selectedBackground.activeSelf);
        Assert.Equal(3, app.reservedPoints);
        Assert.Equal(new[] { Consts.POWER_UP_RANK }, app.appliedBoosters);
        // A second click returns the reserved points and removes the booster. Revert likewise
        // leaves a selected button unselected, with no booster applied.
        UICamera.Click(button.gameObject);
        Assert.False(button.selected || button.selectedBackground.activeSelf);
        Assert.Equal(0, app.reservedPoints);
        Assert.Empty(app.appliedBoosters);
        UICamera.Click(button.gameObject);
        button.Revert();
        Assert.False(button.selected || button.selectedBackground.activeSelf);
        Assert.Empty(app.appliedBoosters);
        // With 2 points the cost of 3 cannot be reserved. The shop must count exactly one click,
        // the one made after the shop was shown.
        app.settings.points = 2;
        UICamera.Click(button.gameObject);
        shop.gameObject.SetActive(true);
        UICamera.Click(button.gameObject);
        Assert.Equal(1, shop.clicks);
    }

    [Fact]
    public void SlotsShowTheSelectedInfantryOrVehicleIconsAndHideTheRest()
    {
        app.settings.selectedUnitsNames.Add("Soldier");
        app.settings.selectedVehicleUnitsNames.AddRange(new[] { "Tank", "Jeep" });
        var holder = Widget<AllUnitsHolder>();
        holder.infantry = new[] { "Civilian", "Soldier" }.Select(Unit).ToList();
        holder.vehicle = new[] { "Jeep", "Tank" }.Select(Unit).ToList();
        // Only one infantry unit is selected, so two of the three slots are hidden. Vehicles
        // appear in selection order, Tank before Jeep, not in the holder's order.
        Assert.Equal(new[] { "Soldier", "-", "-" }, Slots(holder, false));
        Assert.Equal(new[] { "Tank", "Jeep", "-" }, Slots(holder, true));
    }

    [Fact]
    public void ApplyClickWritesSettingsThatAFreshLoadReadsBack()
    {
        var settings = app.settings;
        settings.points = 7;
        settings.mute = true;
        settings.selectedUnitsNames.Add("Soldier");
        settings.selectedVehicleUnitsNames.Add("Jeep");
        Add(Match("A", 3));
        var apply = Widget<ClickSettingsApplier>();
        apply.gameObject.SetActive(true);
        Assert.Empty(Settings.Load().allStats);
        UICamera.Click(apply.gameObject);
        var loaded = Settings.Load();
        Assert.True(loaded.points == 7 && loaded.mute);
        Assert.Equal(new[] { "Soldier", "Jeep" }, loaded.selectedUnitsNames.Concat(loaded.selectedVehicleUnitsNames));
        // The single won A match, worth 3 points, is read back as 3 bio points.
        Assert.Equal(3, loaded.GetBioPoints());
    }

    [Fact]
    public void BioPointsCountOnlyWonMatchesBestPerLevelSummedOverLevels()
    {
        // A's best won match is worth 3, because the 5-point match was lost. C's only match was
        // lost, so it gives 0. The total is 3 + 2 from B = 5.
        Add(Match("A", 1), Match("A", 3), Match("A", 5, false), Match("B", 2), Match("C", 4, false));
        Assert.Equal(3, app.settings.GetMaxBioPointsForLevel("A"));
        Assert.Equal(0, app.settings.GetMaxBioPointsForLevel("C"));
        Assert.Equal(5, app.settings.GetBioPoints());
    }

    /// <summary>
    /// Counts the OnClick messages it receives, so a test can tell whether a booster click reached
    /// the shop.
    /// </summary>
    private class Shop : MonoBehaviour
    {
        public int clicks;

        private void OnClick()
        {
            clicks++;
        }
    }

    private static LevelStatistics Match(string scene, int points, bool won = true)
    {
        return new LevelStatistics { sceneName = scene, earnedResearchPoints = points, matchWon = won };
    }

    private void Add(params LevelStatistics[] stats)
    {
        app.settings.allStats.AddRange(stats);
    }

    private static UILabel L(Component owner)
    {
        return Part<UILabel>(owner, "Label");
    }

    // A widget with a child for each label and object field.
    private static T Labelled<T>() where T : Component
    {
        var widget = Widget<T>();
        foreach (var field in typeof(T).GetFields().Where(x => x.FieldType == typeof(UILabel) || x.FieldType == typeof(GameObject)))
        {
            var label = L(widget);
            // Each field gets the result of its own Part call; GameObject fields take the label's
            // game object.
            field.SetValue(widget, field.FieldType == typeof(UILabel) ? label : label.gameObject);
        }
        return widget;
    }

    private static LevelStatisticsListPopulator Statistics()
    {
        var list = Labelled<LevelStatisticsListPopulator>();
        list.allLevelsHolder = list.gameObject.AddComponent<AllLevelsHolder>();
        list.allLevelsHolder.levels = new List<Meta> { new Meta { name = "Alpha", sceneName = "A" }, new Meta { sceneName = "B" } };
        list.grid = Part<UIGrid>(list, "Grid");
        // The label starts hidden, so finding it active shows that the list turned it on.
        list.noStatsLabel.SetActive(false);
        var item = Labelled<LevelStatisticsPopulator>();
        item.levelImage = Part<UI2DSprite>(item, "Image");
        list.listElementPrefab = item.gameObject;
        list.gameObject.SetActive(true);
        Run(0.1f);
        return list;
    }

    private static string Results(LevelScene scene)
    {
        var labels = new[] { "Status", "Name", "Score", "Saved", "Killed", "Time", "ResearchPoints" }.Select(x => LevelScene.Text(scene.resultScreen, x));
        return string.Join("|", labels.Prepend(scene.resultScreen.GetComponent<ResultScreenPopulator>().background.sprite2D.name));
    }

    // The example's level with 20 waves, the given wave launched: its point manager, if any.
    private WavePointManager Wave(int wave, LevelDifficulty difficulty)
    {
        // Resets first, because a single test calls this several times in a row and each call
        // starts its own level.
        EngineHost.Reset();
        app.currentLevelDifficulty = difficulty;
        var scene = StartLevel();
        scene.generator.maxWaves = 20;
        scene.generator.currentWave = wave;
        scene.generator.LaunchWaveImmediatly();
        Run(0.1f);
        // A launched wave shows up as an object with Unity's default name "New Game Object" that
        // holds the WavePointManager; when none exists the result is null.
        return GameObject.Find("New Game Object")?.GetComponent<WavePointManager>();
    }

    private static GameObject Unit(string name)
    {
        var unit = Widget<UnitStats>(name);
        // The sprite carries the unit's name so that Slots can report which unit's icon a slot
        // shows.
        unit.bigMainIcon = new Sprite { name = name };
        return unit.gameObject;
    }

    private static string[] Slots(AllUnitsHolder holder, bool vehicles)
    {
        var slots = Widget<SlotsPopulator>();
        slots.maxUnits = 3;
        slots.vehicles = vehicles;
        slots.allUnitsHolder = holder;
        slots.slots = new[] { 1, 2, 3 }.Select(x => Part<UI2DSprite>(slots, "Slot")).ToArray();
        slots.gameObject.SetActive(true);
        Run(0.1f);
        return slots.slots.Select(x => x.gameObject.activeSelf ? x.sprite2D.name : "-").ToArray();
    }
}
