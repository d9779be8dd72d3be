/*
 * Describes a status effect's modifiers and duration. Each getter scales its base modifier by
 * STAT_RANK_MULT raised to the unit's rank.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class SpecialStateStats
{
    public string name;

    public float speedModifier;
    public float armorModifier;
    public float weaponPowerModifier;
    public float weaponDistanceModifier;
    public float duration;

    public float GetSpeedModifier(int rank)
    {
        // Rank 0 returns the base value unchanged. The floor keeps the result at or above -0.9
        // however large the rank grows.
        return Mathf.Max(speedModifier * Mathf.Pow(Consts.STAT_RANK_MULT, rank), -0.9f);
    }

    public float GetArmorModifier(int rank)
    {
        return Mathf.Max(armorModifier * Mathf.Pow(Consts.STAT_RANK_MULT, rank), -0.9f);
    }

    public float GetPowerModifier(int rank)
    {
        return Mathf.Max(weaponPowerModifier * Mathf.Pow(Consts.STAT_RANK_MULT, rank), -0.9f);
    }

    public float GetDistanceModifier(int rank)
    {
        return Mathf.Max(weaponDistanceModifier * Mathf.Pow(Consts.STAT_RANK_MULT, rank), -0.9f);
    }
}
