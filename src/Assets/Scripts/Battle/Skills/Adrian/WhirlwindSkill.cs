/*
 * Spinning attack that damages every target at the skill's potency and may bleed each target it
 * hits. For Paladins it then grants a party-wide heal or MP restore. The per-target loop runs
 * first, and the Paladin bonus is applied once per cast, not once per target.
 */
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Data;
using Assets.Scripts.Battle;

namespace Assets.Scripts.Battle.Skills.Adrian
{
    public class WhirlwindSkill : BattleSkill
    {
        public WhirlwindSkill(Battler owner, CharacterSkill skill) : base(owner, skill,
            skill.SpecializationClass == CharacterSpecializationClass.Berserker ? Spine.AnimationId.SwingWeapon : Spine.AnimationId.None,
            skill.SpecializationClass == CharacterSpecializationClass.Berserker ? Spine.AnimationId.Attack4 : Spine.AnimationId.None,
            Spine.AnimationId.None)
        {
        }

        protected override void HandleMainPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];
                var wasHit = DamageTarget(target, Potency);
                
                // Bleed is added only on a hit, and only for Berserkers with the left
                // augmentation. It is applied without removing any existing Bleeding.
                if (wasHit && SpecializationClass == CharacterSpecializationClass.Berserker && HasLeftAugmentation)
                {
                    // DamagePerTurn is computed once here from caster and target stats at potency
                    // 5, so later stat changes do not alter the stored value.
                    var bleedDamageEffect = new StatusEffect("Bleeding", "Deals damage each turn", 
                        StatusIcons.StatusEffectIcon_AdrianWhirlwindBleed, 3, false, null)
                        {
                            DamagePerTurn = DamageCalculator.CalculateDamage(Caster, target, DamageType.Physical, 5, false, true),
                            StatusEffectExpirationTime = StatusEffectExpirationTime.StartOfTurn
                        };

                    target.ApplyStatusEffect(bleedDamageEffect);
                }
            }

            if (SpecializationClass == CharacterSpecializationClass.Paladin)
            {
                if (HasLeftAugmentation)
                {
                    var healing = 5;
                    // Healing and MP go to every entry in Players, not to ValidPlayers as
                    // ShieldBashSkill uses.
                    for (int i = 0; i < BattleScene.Instance.Players.Count; i++)
                    {
                        HealTarget(BattleScene.Instance.Players[i], false, healing);
                    }
                }
                else if (HasRightAugmentation)
                {
                    var mpToRestore = 2;
                    for (int i = 0; i < BattleScene.Instance.Players.Count; i++)
                    {
                        RestoreMp(BattleScene.Instance.Players[i], mpToRestore);
                    }
                }
            }

            base.HandlePerTargetPayloadFrame();
        }
    }
}
