/*
 * Enemy skill that gives every target a three-turn DodgeDown status. The status sets a dodge-rate
 * multiplier of 0.001 and expires at end of turn.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Battle.StatusEffects;

namespace Assets.Scripts.Battle.Skills.Enemy
{
    public class HolyLandEarthSpriteAoeDodgeDown : EnemySkill
    {
        public HolyLandEarthSpriteAoeDodgeDown(EnemyBattler owner)
            : base(owner, SkillIds.HolyLandEarthSpriteAoeDodgeDown)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            foreach (var target in Targets)
            {
                // With a multiplier of 0.001, a 10% dodge rate would become 0.01%. This status is
                // not set as stackable.
                target.ApplyStatusEffect(new StatusEffect("Dodge Down", "Dodge rate is reduced", StatusIcons.StatusEffectIcon_HolyLandEarthSpriteDodgeDown, 3, false, null)
                {
                    ActualDodgeRateMultiplier = 0.001f,
                    StatusEffectType = StatusEffectType.DodgeDown,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                }, true);
            }
            base.HandlePerTargetPayloadFrame();
        }
    }
}
