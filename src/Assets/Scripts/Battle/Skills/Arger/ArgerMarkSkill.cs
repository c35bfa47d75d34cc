/*
 * Enemy skill that puts a status with CannotAct set and a duration of 999 on every target. When
 * exactly one battler is targeted, it also links that battler's death to interrupting the caster's
 * channeling.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Arger
{
    public class ArgerMarkSkill : EnemySkill
    {
        public ArgerMarkSkill(EnemyBattler owner)
            : base(owner, SkillIds.ArgerMark)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (var target in Targets)
            {
                target.ApplyStatusEffect(new StatusEffect("Sacrificing", "Cannot act", StatusIcons.StatusEffectIcon_ArgerMarkOfSacrifice, 999, false, null)
                {
                    CannotAct = true
                }, true);
                // The death callback is only registered for a single target. With two or more
                // marked targets, no target gets a callback.
                if (Targets.Count == 1)
                {
                    target.OnDieEvents.Add(() =>
                    {
                        // Checking first means InterruptChanneling only runs if the caster's AI is
                        // still channeling when the marked battler dies.
                        if (EnemyCaster.AI.IsChanneling)
                        {
                            EnemyCaster.AI.InterruptChanneling();
                        }
                    });
                }
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
