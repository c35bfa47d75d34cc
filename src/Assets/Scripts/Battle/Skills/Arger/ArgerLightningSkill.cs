/*
 * Enemy skill tied to SkillIds.ArgerLightning. On the per-target payload frame it damages each
 * battler in Targets, walking the list by index, and then passes control back to the base
 * EnemySkill handler.
 */
using Assets.Scripts.Battle.Skills;

namespace Assets.Scripts.Battle.Skills.Arger
{
    public class ArgerLightningSkill : EnemySkill
    {
        public ArgerLightningSkill(EnemyBattler owner)
            : base(owner, SkillIds.ArgerLightning)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                DamageTarget(Targets[i]);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
