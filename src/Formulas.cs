/*
 * Scales game values by skill level and turns shooter and target stats into a hit chance and a
 * damage value. Three shared quadratic curves handle work, combat and efficiency scaling. An older
 * fixed curve scales by a skill of 0 to 100. The combat helpers multiply together the cover,
 * movement and status-effect factors.
 */
using UnityEngine;

public static class Formulas
{
    /// <summary>
    /// Work is halved at skill 0, left unchanged at skill 3 and tripled at the maximum level.
    /// </summary>
    private static SkillModifyFormula workModify = new SkillModifyFormula(0.5f, 3.0f, 3.0f);
    private static SkillModifyFormula combatModify = new SkillModifyFormula(0.6f, 3.0f, 2.5f);
    private static SkillModifyFormula efficiencyModify = new SkillModifyFormula(0.75f, 2.0f, 2.2f);

    /// <summary>
    /// The multiplier is A·L² + B·L + C, fitted through three points: C at level 0, 1 at the
    /// identity level, and maxMultiplier at SurvivorSkill.maxLevel.
    /// </summary>
    public class SkillModifyFormula
    {
        private float A;
        private float B;
        private float C;

        public SkillModifyFormula(float zeroMultiplier, float identitySkillLevel, float maxMultiplier)
        {
            float maxLevel = SurvivorSkill.maxLevel;
            C = zeroMultiplier;
            // Solving for the two remaining points gives B and then A; the denominator is zero if
            // identitySkillLevel is 0 or equals maxLevel.
            B = (identitySkillLevel * identitySkillLevel * (maxMultiplier - C) + (C - 1.0f) * maxLevel * maxLevel) / (identitySkillLevel * maxLevel * (identitySkillLevel - maxLevel));
            A = (maxMultiplier - C - maxLevel * B) / (maxLevel * maxLevel);
        }

        public float Modify(float value, float skillLevel)
        {
            float multiplier = skillLevel * skillLevel * A + skillLevel * B + C;
            return value * multiplier;
        }
    }

    public static float ModifyBySkill(float value, float skill)
    {
        // constant value to allow for dynamic modifying of value by skill level
        float adjuster1 = skill / 100.0f;
        // The multiplier is a² + 0.5a + 0.5 with a = skill/100, so skill 0 gives 0.5, skill 50
        // gives 1.0 and skill 100 gives 2.0.
        float adjuster2 = (adjuster1 * adjuster1 + (adjuster1 * 0.5f) + 0.5f);
        return adjuster2 * value;
    }

    public static float ModifyWorkBySkill(float work, float skillLevel)
    {
        return workModify.Modify(work, skillLevel);
    }

    public static float ModifyCombatValueBySkill(float value, float skillLevel)
    {
        return combatModify.Modify(value, skillLevel);
    }

    public static float ModifyEfficiencyValueBySkill(float value, float skillLevel)
    {
        return efficiencyModify.Modify(value, skillLevel);
    }

    public static float GetHitChance(CombatUnit shooter, CombatUnit target, float targetCover, float shooterCover, bool targetMoving, CombatStatusEffects specialStatusEffects)
    {
        float skillAccuracy = shooter.Accuracy / 100.0f;
        float environmentAccuracy = (1.0f - targetCover * ConfigUtils.CoverEvadeEffect) * (1.0f + shooterCover * ConfigUtils.CoverAimEffect);
        float targetMoveModify = 1.0f + (targetMoving ? ConfigUtils.MoveMultiplierEvade : 0.0f);
        // A moving target's evasion is scaled up by the move factor before it is subtracted from
        // 1.
        float targetSkillAccuracy = 1.0f - target.Evasion * specialStatusEffects.GetMultiplier(ConfigConstants.PropertyEvade) / 100.0f * targetMoveModify;

        float accuracy = skillAccuracy * environmentAccuracy * targetSkillAccuracy * specialStatusEffects.GetMultiplier(ConfigConstants.PropertyAccuracy);
        
        return accuracy;
    }

    public static float GetDamage(CombatUnit shooter, CombatUnit target)
    {
        float shooterDamage = shooter.Damage;
        float targetDefense = target.Defense;
        // The status multiplier scales the difference, not the raw damage: damage 10, defense 4
        // and multiplier 1.5 give 9.
        float environmentDamage = (shooterDamage - targetDefense) * shooter.GetSpecialStatusEffects(target).GetMultiplier(ConfigConstants.PropertyDamage);

        // damage is at least 1
        return Mathf.Max(1.0f, environmentDamage);
    }
}
