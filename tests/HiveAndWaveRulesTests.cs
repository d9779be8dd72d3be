/*
 * Tests enemy wave generation, the hive that steers spawned enemies, and the damage and
 * special-state number rules that weapons use. Waves flattens the generated wave names of every
 * spawner, in order. Enemy places a pooled enemy at a given x and registers it with the hive,
 * optionally while inactive, so a test can read the behaviour and destination the hive gave it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using B = HiveUnit.HiveBehaviour;

public class HiveAndWaveRulesTests : SceneFixture
{
    /// <summary>
    /// Regenerates from the generator's current fields, so two calls on one generator show whether
    /// generation repeats.
    /// </summary>
    private static string[] Waves(EnemyWavesGenerator g)
    {
        LevelScene.GenerateWaves(g);
        return g.descriptors.SelectMany(d => d.waves).Select(w => w.name).ToArray();
    }

    private static HiveUnit Enemy(LevelScene s, float x, bool active = true)
    {
        var e = s.enemies.Spawn(s.generator.units[0].unit.transform, new Vector3(x, 0, 0), Quaternion.identity).GetComponent<HiveUnit>();
        e.gameObject.SetActive(active);
        e.RegisterInWaveTargets();
        return e;
    }

    [Fact]
    public void GenerateWavesRepeatsForASeedFillsEverySpawnerAndMakesEverySeventhAndTheLastWaveStrongest()
    {
        var g = LevelScene.Build().generator;
        g.descriptors = new[] { g.descriptors[0], new EnemyWavesGenerator.WaveSpawnerDescription { spawner = new GameObject().transform } };
        var waves = Waves(g);
        Assert.Equal(waves, Waves(g));
        // The added descriptor has only a bare spawner. The 18 names split into nine per spawner,
        // and the prefix i % 9 + " " expects each spawner to number its waves from 0 to 8.
        Assert.Equal(18, waves.Length);
        Assert.All(waves, (w, i) => Assert.StartsWith(i % 9 + " ", w));
        // Indices 2, 6, 11 and 15 are positions 2 and 6 within each spawner's nine waves, so both
        // spawners flag the same slots.
        Assert.Equal(new[] { 2, 6, 11, 15 }, Enumerable.Range(0, 18).Where(i => waves[i].EndsWith("ST: True")));
        Assert.Contains("TP:294", waves[2]);
        Assert.Contains("TP:280", waves[3]);
        Assert.Contains("TP:770", waves[15]);
    }

    [Fact]
    public void WavesUnlockUnitsByDaySpendTheBudgetDownToTheCheapestUnitAndFollowTheSeed()
    {
        var g = LevelScene.Build().generator;
        var waves = Waves(g);
        Assert.DoesNotContain("Brute", waves[0]);
        // For wave index i the bound is 10 + 10 * i / 14f, with 10 * i computed as an integer
        // first; for i = 14 that gives 10 + 140 / 14 = 20.
        Assert.All(waves, (w, i) => Assert.InRange(int.Parse(Regex.Match(w, @"PL: (\d+)").Groups[1].Value), 0, 10 + 10 * i / 14f));
        g.seed = 8;
        Assert.NotEqual(waves, Waves(g));
    }

    [Fact]
    public void HiveSendsEnemiesNearTheBaseRoamingAndOthersToTheBaseOrTheBestWeightedPoint()
    {
        var s = StartLevel();
        s.Garrison(s.warehouse, "Civilian");
        s.Garrison(s.warehouse, "Civilian");
        // With the main-base share at 0, the near enemy at x 10 should roam and the far one at x
        // -100 should head for the warehouse. The warehouse is the weighted point that holds two
        // civilians. With the share at 1, the next far enemy heads for Vector3.zero instead.
        s.hive.percentToSendToMainBase = 0;
        var near = Enemy(s, 10);
        var far = Enemy(s, -100);
        s.hive.percentToSendToMainBase = 1;
        var sent = Enemy(s, -100);
        Assert.Equal(new[] { s.mainBase, s.warehouse }, s.hive.pointsOfInterest);
        Assert.Equal(B.ROAMING_TERRITORY, near.behaviour);
        Assert.Equal(Vector3.zero, near.destination);
        Assert.Equal(20, near.roamRadius);
        Assert.Equal(B.MOVES_TO_PLACE, far.behaviour);
        Assert.Equal(s.warehouse.transform.position, far.GetComponent<NavMeshAgent>().destination);
        Assert.Equal(Vector3.zero, sent.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void RoamersReleasedOnALaterDayStillTakeTheUnitsUnlockedByThen()
    {
        var s = StartLevel();
        s.generator.currentWave = 2;
        s.Garrison(s.factory, "Civilian");
        Run(0.3f);
        Assert.Equal(2, Children(s.enemies.gameObject).Length);
    }

    [Fact]
    public void HiveKeepsTheBaseDropsEmptiedPointsAndOrdersNoUnitOutsideThePoolOrInactive()
    {
        var s = StartLevel();
        var civilian = s.Garrison(s.depot, "Civilian");
        // Unreporting the main base leaves it in the list. The depot is dropped once its only
        // civilian exits, and its weight goes with it.
        s.hive.unreportPointToHive(s.mainBase);
        Assert.Equal(new[] { s.mainBase, s.depot }, s.hive.pointsOfInterest);
        s.depot.GetComponent<BuildingState>().OnUnitExit(civilian);
        Assert.Equal(new[] { s.mainBase }, s.hive.pointsOfInterest);
        Assert.Single(s.hive.pointsWeights);
        // This unit is instantiated directly, not through the enemies pool, and must get no
        // behaviour. The inactive pooled enemy below must get none either.
        var stray = ((Transform)Object.Instantiate(s.generator.units[0].unit.transform)).GetComponent<HiveUnit>();
        stray.RegisterInWaveTargets();
        Assert.Equal(B.NONE, stray.behaviour);
        Assert.Equal(B.NONE, Enemy(s, 10, false).behaviour);
        Assert.Empty(s.hive.slavesNeedCommand);
    }

    [Fact]
    public void DamageStaysAboveItsMinimumWithAClampedHeightBonusRareCritsAndArmorClassPower()
    {
        Assert.Equal(2, GunStats.calculateDamage(100, 10, 0));
        Assert.Equal(10, GunStats.calculateDamage(100, 10, 50));
        Assert.Equal(2, GunStats.calculateDamage(4, 10, -50));
        // With the first and third arguments at 0, the lowest of 300 rolls must fall between 6 and
        // 7 and the highest between 10.1 and 14.
        var rolls = Enumerable.Range(0, 300).Select(i => GunStats.calculateDamage(0, 10, 0)).ToList();
        Assert.InRange(rolls.Min(), 6, 7);
        Assert.InRange(rolls.Max(), 10.1f, 14);
        var gun = new GunStats { powerArmorNone = 40, powerArmorMedium = 20, powerArmorHeavy = 10 };
        // The expected values match power × (1 − second argument) × third argument: 40 × 0.75 ×
        // 1.2 = 36, 20 × 0.5 × 1 = 10 and 10 × 1 × 0.5 = 5. An armor type outside the enum must
        // throw.
        Assert.Equal(36, gun.GetDamage(UnitStats.ArmorType.NONE, 0.25f, 1.2f), 4);
        Assert.Equal(10, gun.GetDamage(UnitStats.ArmorType.MEDIUM, 0.5f, 1));
        Assert.Equal(5, gun.GetDamage(UnitStats.ArmorType.HEAVY, 0, 0.5f));
        Assert.Throws<System.ArgumentOutOfRangeException>(() => gun.GetDamage((UnitStats.ArmorType)9, 0, 1));
    }

    [Fact]
    public void SpecialStateModifiersGrowByRankAndNeverFallBelowMinusNinetyPercent()
    {
        var state = new SpecialStateStats { speedModifier = 0.5f, armorModifier = -0.5f, weaponPowerModifier = -2, weaponDistanceModifier = 0.1f };
        // The expected values match a factor of 1.2 per rank: 0.5 × 1.44 = 0.72 at rank 2, −0.5 ×
        // 1.2 = −0.6 at rank 1, and 0.1 × 1.2 = 0.12. Armor at rank 5 and a power of −2 at rank 0
        // both stop at −0.9.
        Assert.Equal(0.72, state.GetSpeedModifier(2), 4);
        Assert.Equal(-0.6, state.GetArmorModifier(1), 4);
        Assert.Equal(-0.9f, state.GetArmorModifier(5));
        Assert.Equal(-0.9f, state.GetPowerModifier(0));
        Assert.Equal(0.12, state.GetDistanceModifier(1), 4);
    }
}
