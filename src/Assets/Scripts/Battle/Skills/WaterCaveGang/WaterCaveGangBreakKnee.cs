/*
 * Enemy skill that damages each target and, when DamageTarget returns true, adds a stackable
 * eight-turn status that lowers physical and magical damage and expires at end of turn.
 */
namespace Assets.Scripts.Battle.Skills.WaterCaveGang
{
    public class WaterCaveGangBreakKnee : EnemySkill
    {
        public WaterCaveGangBreakKnee(EnemyBattler owner)
            : base(owner, SkillIds.WaterCaveGangBreakKnee)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                if (DamageTarget(Targets[i]))
                {
                    // This reuses the Dians Gully roar icon. Multipliers of 0.85 would turn a
                    // 100-damage hit into 85, and the eight-turn duration is longer than the other
                    // debuffs in this set.
                    Targets[i].ApplyStatusEffect(new StatusEffect("Damage Down", "Damage and healing are reduced", StatusIcons.StatusEffectIcon_DiansGullyRoarAttackDown, 8, false, null)
                    {
                        ActualPhysicalDamageMultiplier = 0.85f,
                        ActualMagicalDamageMultiplier = 0.85f,
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, true);
                }
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
