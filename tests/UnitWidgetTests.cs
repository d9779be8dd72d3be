/*
 * Builds single UI widgets by hand around a UnitStats, a ResourcesManager or a running level. Each
 * widget is activated and run briefly, then checked for what it shows or changes after clicks. The
 * stat panel and the rank button share one sample unit, a 20-mineral "Crawler" with a fixed gun,
 * so their expected numbers follow from its values.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class UnitWidgetTests : SceneFixture
{
    private static T Active<T>(T widget) where T : Component
    {
        widget.gameObject.SetActive(true);
        // The 0.1 s run lets the newly activated widget refresh before it is read.
        Run(0.1f);
        return widget;
    }

    private static UnitStatShower Panel(UnitStats stats)
    {
        var panel = Widget<UnitStatShower>();
        panel.stats = stats;
        // Skips the first public field, since stats is set directly above. Every other field gets
        // a child named after it: labels and sprites as themselves, anything else as a UIWidget's
        // game object.
        foreach (var f in typeof(UnitStatShower).GetFields().Skip(1))
        {
            var t = f.FieldType;
            f.SetValue(panel, t == typeof(UILabel) ? Part<UILabel>(panel, f.Name) : t == typeof(UI2DSprite) ? (object)Part<UI2DSprite>(panel, f.Name) : Part<UIWidget>(panel, f.Name).gameObject);
        }
        return Active(panel);
    }

    private static UnitStats Unit()
    {
        var stats = new GameObject("Crawler").AddComponent<UnitStats>();
        stats.mineralsConsumed = 20;
        stats.weapon = new GunStats { time = 1.5f, distance = 10, additionalDistance = 2.5f, powerArmorNone = 40, powerArmorMedium = 20, powerArmorHeavy = 10 };
        return stats;
    }

    [Fact]
    public void UnitPanelShowsTheUnitsStatsWithPowerBoostedByRank()
    {
        var stats = Unit();
        stats.health = 99.6f;
        stats.maxHealth = 120;
        stats.armor = 4.9f;
        stats.speed = 3.7f;
        stats.rank = 1;
        var p = Panel(stats);
        // Health 99.6 reads 100, armor 4.9 reads 4 and speed 3.7 reads "3 km/h". At rank 1 the
        // powers 40, 20 and 10 show as 48, 24 and 12, each multiplied by 1.2.
        Assert.Equal(new[] { "Crawler", "100/120", "4", "3 km/h", "40", "12", "48", "24", "12" },
            new[] { p.name.text, p.health.text, p.armor.text, p.speed.text, p.time.text, p.distance.text, p.powerArmorNone.text, p.powerArmorMedium.text, p.powerArmorHeavy.text });
    }

    [Fact]
    public void UnitPanelShowsSplashEnemyLevelAndSpecialStateOnlyWhileTheUnitHasThem()
    {
        var stats = Unit();
        stats.creepLevelUp = true;
        var p = Panel(stats);
        // With no splash and no special state, every optional part stays hidden even though
        // creepLevelUp is set. The state name falls back to ConstText.DEFENCE_NONE.
        Assert.False(p.splash.activeSelf || p.splashSize.gameObject.activeSelf || p.enemyLevelTitle.activeSelf || p.enemyLevel.gameObject.activeSelf || p.statHolder.activeSelf);
        Assert.Equal(ConstText.DEFENCE_NONE, p.statName.text);
        stats.rank = 2;
        stats.weapon.splash = true;
        stats.weapon.splashRadius = 5;
        stats.weapon.specialStateStats = new SpecialStateStats { name = "Slow", speedModifier = -0.5f, armorModifier = 0.1f, weaponPowerModifier = -1, weaponDistanceModifier = 0.25f };
        Run(0.1f);
        Assert.True(p.splash.activeSelf && p.splashSize.gameObject.activeSelf && p.enemyLevelTitle.activeSelf && p.enemyLevel.gameObject.activeSelf && p.statHolder.activeSelf);
        // At rank 2 the modifiers are multiplied by 1.44: −0.5 gives −72%, 0.1 gives 14% and 0.25
        // gives 36%, while −1 is floored at −90%. The panel picks up these changes just by
        // running.
        Assert.Equal(new[] { "5", "2", "Slow", "-72%", "14%", "-90%", "36%" },
            new[] { p.splashSize.text, p.enemyLevel.text, p.statName.text, p.speedModifier.text, p.armorModifier.text, p.weaponPowerModifier.text, p.weaponDistanceModifier.text });
        stats.creepLevelUp = false;
        stats.weapon.specialStateStats.name = "";
        Run(0.1f);
        Assert.False(p.enemyLevel.gameObject.activeSelf || p.statHolder.activeSelf);
    }

    /// <summary>
    /// Set by Ranker so the rank tests can read the materials and the price label.
    /// </summary>
    private ResourcesManager resources;
    private UILabel price;

    private RankElementResourceBlocker Ranker()
    {
        resources = new GameObject(Consts.NAME_GAME).AddComponent<ResourcesManager>();
        resources.materials = 100;
        var ranker = Widget<RankElementResourceBlocker>();
        ranker.gameObject.AddComponent<UIButton>();
        price = Part<UILabel>(ranker, "Label");
        ranker.sprite = Part<UI2DSprite>(ranker, "Icon");
        ranker.rank2 = new Sprite();
        ranker.rank3 = new Sprite();
        ranker.rank5 = new Sprite();
        ranker.stats = Unit();
        return Active(ranker);
    }

    [Fact]
    public void RankButtonShowsThePriceAndRaisesTheRankForItsMaterials()
    {
        var ranker = Ranker();
        // Going from rank 0 to 1 costs 30, leaving 70. The icon shows rank2 at rank 1, and the
        // next price is 50.
        Assert.Equal("30", price.text);
        UICamera.Click(ranker.gameObject);
        Assert.Equal(70, resources.materials);
        Assert.Equal(1, ranker.stats.rank);
        Assert.Same(ranker.rank2, ranker.sprite.sprite2D);
        Run(0.1f);
        Assert.Equal("50", price.text);
    }

    [Fact]
    public void RankButtonNeedsThePriceAndStopsAtTheMaximumRank()
    {
        var ranker = Ranker();
        ranker.stats.rank = 2;
        // At rank 2 the price is 90, so 89 is one short and the click changes nothing.
        resources.materials = 89;
        Run(0.1f);
        UICamera.Click(ranker.gameObject);
        Assert.Equal("90", price.text);
        Assert.Same(ranker.rank3, ranker.sprite.sprite2D);
        Assert.Equal(2, ranker.stats.rank);
        resources.materials = 1000;
        Run(0.1f);
        UICamera.Click(ranker.gameObject);
        Run(0.1f);
        UICamera.Click(ranker.gameObject);
        Run(0.1f);
        // Starting from 1000, ranks 2 to 3 and 3 to 4 cost 90 and 170, leaving 740. At rank 4 the
        // label shows RANK_MAX, the button is disabled, and even a direct OnClick leaves the rank
        // at 4.
        Assert.Equal(740, resources.materials);
        Assert.Equal(ConstText.RANK_MAX, price.text);
        Assert.False(ranker.GetComponent<UIButton>().isEnabled);
        Assert.Same(ranker.rank5, ranker.sprite.sprite2D);
        ranker.SendMessage("OnClick");
        Assert.Equal(4, ranker.stats.rank);
    }

    [Fact]
    public void TimeButtonSpeedsUpTheLevelsGameTimeButNotItsRealTime()
    {
        StartLevel();
        var button = Widget<TimeFastener>();
        button.gameObject.AddComponent<UIButton>();
        Active(button);
        UICamera.Click(button.gameObject);
        // Game time ends 2 s ahead of real time, 3.2 against 1.2. That fits the one second run
        // after the click counting three times, and the button is then disabled.
        Run(1);
        Assert.False(button.button.isEnabled);
        Assert.Equal(3.2f, AppState.Instance.levelStatistics.timePlayed, 3);
        Assert.Equal(1.2f, AppState.Instance.levelStatistics.realTimePlayed, 3);
    }

    [Fact]
    public void MuteButtonTogglesSoundItsIconSettingsAndTheSoundControls()
    {
        var mute = Widget<SoundMute>();
        mute.mutedIcon = Part<UIWidget>(mute, "Icon").gameObject;
        mute.muteDependents = new[] { Part<UIButton>(mute, "Music") };
        Active(mute);
        // Works from whatever mute state is current, toggling twice so the icon returns to its
        // start.
        var was = SoundManager.IsMuted();
        UICamera.Click(mute.gameObject);
        Run(0.1f);
        Assert.Equal(!was, SoundManager.IsMuted());
        Assert.Equal(!was, mute.mutedIcon.activeSelf);
        Assert.Equal(!was, AppState.Instance.settings.mute);
        Assert.Equal(was, mute.muteDependents[0].isEnabled);
        // Muted means listener volume 0 and the dependent buttons disabled; unmuted means volume
        // 1.
        Assert.Equal(was ? 1 : 0, AudioListener.volume);
        UICamera.Click(mute.gameObject);
        Run(0.1f);
        Assert.Equal(was, mute.mutedIcon.activeSelf);
    }

    [Fact]
    public void DeselectButtonDeselectsTheBuildingAndHidesItself()
    {
        var s = StartLevel();
        s.selector.SelectGameObject(s.warehouse);
        var button = Widget<DeselectObjectOnClick>();
        button.selector = s.selector;
        Active(button);
        UICamera.Click(button.gameObject);
        Assert.False(s.unexploredPanel.activeSelf);
        Assert.False(button.gameObject.activeSelf);
    }

    [Fact]
    public void ClickedWidgetsHideOrDestroyThemselvesWithTheirChildren()
    {
        var hidden = Active(Widget<ClickWidgetDeactivator>("Hidden"));
        var gone = Active(Widget<ClickWidgetDestroyer>("Gone"));
        Part<UILabel>(gone, "Child");
        UICamera.Click(hidden.gameObject);
        UICamera.Click(gone.gameObject);
        Assert.False(hidden.gameObject.activeSelf);
        // The destroyed widget can still be found right after the click, and it is gone, child
        // included, after the next run.
        Assert.NotNull(GameObject.Find("Gone"));
        Run(0.1f);
        Assert.Null(GameObject.Find("Gone"));
        Assert.Null(GameObject.Find("Child"));
    }
}
