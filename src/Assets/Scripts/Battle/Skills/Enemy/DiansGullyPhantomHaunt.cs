/*
 * Enemy skill that gives every target a stackable three-turn DefenseDown status that lowers
 * physical and magical defense and expires at end of turn.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class DiansGullyPhantomHaunt : EnemySkill
    {
        public DiansGullyPhantomHaunt(EnemyBattler owner)
            : base(owner, SkillIds.DiansGullyPhantomHaunt)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (var target in Targets)
            {
                // Both defense multipliers are 0.85, so a defense of 120 would read as 102.
                target.ApplyStatusEffect(new StatusEffect("Haunted", "Defense is reduced", StatusIcons.StatusEffectIcon_DiansGullyHauntDefenseDown, 3, false, null)
                {
                    ActualPhysicalDefenseMultiplier = 0.85f,
                    ActualMagicalDefenseMultiplier = 0.85f,
                    StatusEffectType = StatusEffectType.DefenseDown,
                    IsStackable = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
