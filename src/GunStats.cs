/*
 * Holds per-weapon tuning data that Unity serializes, and turns it into damage numbers. GetDamage
 * picks the power value for the target's armor class and scales it by a delta and a boost.
 * calculateDamage rolls a random factor, always grants a fixed share of the damage, subtracts
 * armor from the remainder and adds a clamped distance term. DamageHolder bundles an attacker's
 * stats, transform, rank, delta and boost.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class GunStats
{
    public string name;

    public float time;
    public float distance;
    public float additionalDistance;

    public float powerArmorNone;
    public float powerArmorMedium;
    public float powerArmorHeavy;

    public SpecialStateStats specialStateStats;

    public bool splash;
    public float splashRadius;

    public class DamageHolder
    {
        public GunStats attackerStats;
        public Transform attackerPosition;
        public int rank;
        public float damageDelta;
        public float damageBoost;

        public DamageHolder(GunStats attackerStats, Transform attackerPosition, int rank, float damageDelta, float damageBoost)
        {
            this.attackerStats = attackerStats;
            this.attackerPosition = attackerPosition;
            this.rank = rank;
            this.damageDelta = damageDelta;
            this.damageBoost = damageBoost;
        }
    }

    public static float calculateDamage(float armor, float damage, float distanceDelta)
    {
        // The float roll is in [0.5, 1]. A roll above 0.98 counts as a critical and lifts the
        // factor to between about 1.47 and 1.5.
        var rnd = UnityEngine.Random.Range(0.5f, 1f);
        if (rnd > .98f)
        {
            rnd *= 1.5f;
        }

        // The minimum share is never reduced. Only the remaining part is cut by armor and shifted
        // by distance.
        var minDamage = damage * Consts.DEFAULT_MIN_DAMAGE;
        var rest = damage - minDamage;

        // Armor can cut the random part down to zero but not below it. The distance term is
        // clamped to plus or minus rest. The outer Max keeps the total at or above minDamage.
        return minDamage + Mathf.Max(Mathf.Max(rest * rnd - armor, 0f) + Mathf.Clamp(Consts.DEFAULT_HEIGHT_DELTA_MULT * distanceDelta * rest, -rest, rest), 0f);
    }

    public float GetDamage(UnitStats.ArmorType enemyArmorType, float damageDelta, float damageBoost)
    {
        float powerArmor;
        switch (enemyArmorType)
        {
            case UnitStats.ArmorType.NONE:
                powerArmor = powerArmorNone;
                break;
            case UnitStats.ArmorType.MEDIUM:
                powerArmor = powerArmorMedium;
                break;
            case UnitStats.ArmorType.HEAVY:
                powerArmor = powerArmorHeavy;
                break;
            default:
                // An armor type not listed here throws instead of falling back to a default power.
                throw new ArgumentOutOfRangeException();
        }

        // Example: powerArmorMedium 10, damageDelta 0.2 and damageBoost 1.5 give 10 × 0.8 × 1.5 =
        // 12. A delta of 1 gives 0.
        return powerArmor*(1 - damageDelta)*damageBoost;
    }
}
