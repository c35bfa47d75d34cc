/*
 * Enemy skill that hits each target and, on a successful hit that leaves the target alive, adds a
 * stackable three-turn debuff to PWR and AGI that expires at end of turn.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DeepKoboldMaim : EnemySkill
    {
        public DeepKoboldMaim(EnemyBattler owner)
            : base(owner, SkillIds.DeepKoboldMaim)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // Both conditions must hold. DamageTarget must return true, and IsDead is read
                // after the damage has been applied, so a killing blow adds no debuff.
                if (DamageTarget(Targets[i]) && !Targets[i].IsDead)
                {
                    // The 0.85 multipliers match the 15% drop named in the description: a PWR of
                    // 200 would read as 170.
                    Targets[i].ApplyStatusEffect(new StatusEffect("Maimed", "PWR and AGI reduced by 15%", StatusIcons.StatusEffectIcon_KoboldMaimDamageAndAgiDown, 3, false, null)
                    {
                        ActualAgilityMultiplier = 0.85f,
                        ActualPowerMultiplier = 0.85f,
                        IsStackable = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    }, true);
                }
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
