/*
 * Holds a unit's tunable stats and the bonuses added on top of them, and turns its weapon and rank
 * into a damage holder for attacks.
 */
using UnityEngine;

public class UnitStats : MonoBehaviour
{
    public enum ArmorType
    {
        NONE,
        MEDIUM,
        HEAVY
    }

    public string description;
    public Sprite photoImage;
    public Sprite mapIcon;
    public Sprite bigMainIcon;

    public float health;
    public float maxHealth;
    public ArmorType armorType;
    public float armor;
    public float additionalArmor;
    public float speed;
    public GunStats weapon = new GunStats();

    public int rank;
    public int killScore;
    public int mineralsConsumed;

    public bool fastCapturer;
    public bool buildingDoubleProductionSpeed;
    public bool buildingNoBonuses;
    public bool buildingBonusUnexplored;
    public bool buildingBonusToDistance;
    public bool affectedByBoosts;
    public bool creepLevelUp;

    public float getHealth()
    {
        return health;
    }

    public float getMaxHealth()
    {
        return maxHealth;
    }

    /// <summary>
    /// Total armor is the base plus the bonus held in additionalArmor, e.g. a base of 10 with a
    /// bonus of 10 gives 20.
    /// </summary>
    public float getArmor()
    {
        return armor + additionalArmor;
    }

    public float getSpeed()
    {
        return speed;
    }

    public float getTime()
    {
        return weapon.time;
    }

    /// <summary>
    /// Range likewise adds the weapon's bonus distance to its base distance.
    /// </summary>
    public float getDistance()
    {
        return weapon.distance + weapon.additionalDistance;
    }

    /// <summary>
    /// The last argument compounds STAT_RANK_MULT once per rank: rank 0 gives 1, rank 2 gives the
    /// multiplier squared.
    /// </summary>
    public GunStats.DamageHolder generateDamageHolder()
    {
        return new GunStats.DamageHolder(weapon, transform, rank, 0, Mathf.Pow(Consts.STAT_RANK_MULT, rank));
    }
}
