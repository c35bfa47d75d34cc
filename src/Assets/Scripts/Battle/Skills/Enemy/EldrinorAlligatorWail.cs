/*
 * Enemy skill that, on the main payload frame, gives every target a three-turn Weaken status. The
 * status lowers physical and magical damage output and expires at end of turn.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EldrinorAlligatorWail : EnemySkill
    {
        public EldrinorAlligatorWail(EnemyBattler owner)
            : base(owner, SkillIds.EldrinorAlligatorWail)
        {
        }

        protected override void HandleMainPayloadFrame()
        {
            foreach (var target in Targets)
            {
                // This status is not set as stackable. With multipliers of 0.85, an 80-damage hit
                // would come out as 68.
                target.ApplyStatusEffect(new StatusEffect("Damage Down", "Damage and healing are reduced", StatusIcons.StatusEffectIcon_EldrinorAbyssalAtkDown, 3, false, null)
                {
                    ActualPhysicalDamageMultiplier = 0.85f,
                    ActualMagicalDamageMultiplier = 0.85f,
                    StatusEffectType = StatusEffectType.Weaken,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }

            base.HandleMainPayloadFrame();
        }
    }
}
