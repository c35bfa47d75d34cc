/*
 * Enemy skill that deals no damage. It gives each living target a three-turn Weaken status that
 * lowers both physical and magical damage and expires at end of turn.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class EnemyPiercingGaze : EnemySkill
    {
        public EnemyPiercingGaze(EnemyBattler owner)
            : base(owner, SkillIds.EnemyPiercingGaze)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Dead targets are skipped, so no status is added to a battler that has already
                // fallen.
                if (!Targets[i].IsDead)
                {
                    // The 0.7 multipliers are a steeper cut than the 0.85 used elsewhere: a
                    // 100-damage hit would come out as 70.
                    Targets[i].ApplyStatusEffect(new StatusEffect("Damage Down", "Damage and healing are reduced", StatusIcons.StatusEffectIcon_EyeballPiercingGazeDamageDown, 3, false, null)
                    {
                        StatusEffectType = StatusEffectType.Weaken,
                        ActualMagicalDamageMultiplier = 0.7f,
                        ActualPhysicalDamageMultiplier = 0.7f,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, true);
                }
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
