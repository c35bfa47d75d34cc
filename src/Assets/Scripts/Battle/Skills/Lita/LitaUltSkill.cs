/*
 * Damages every target and can stun them, then walks the whole party. Fallen members are revived
 * with a share of their max HP. Under Valkyrie with the right augmentation, living members receive
 * a Re-raise effect. The base handler runs last.
 */
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.Skills.Lita
{
    public class LitaUltSkill : BattleSkill
    {
        public override DamageType DamageType
        {
            get
            {
                var baseType = base.DamageType;
                return Caster.BattlerStats.SpecializationClass != CharacterSpecializationClass.Valkyrie
                    ? baseType
                    : DamageType.Unaspected;
            }
        }

        public LitaUltSkill(Battler owner, CharacterSkill skill) : base(owner, skill, 0, 0, 0)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                // DamageTarget is called here without an explicit potency, unlike Lita's other
                // skills.
                DamageTarget(Targets[i]);
                // The stun is applied whether or not the hit killed the target.
                if (SpecializationClass == CharacterSpecializationClass.Ranger && HasRightAugmentation)
                {
                    Targets[i].ApplyStatusEffect(new StatusEffect("Stun", "Cannot act",
                        StatusIcons.StatusEffectIcon_Stun, 1)
                    {
                        CannotAct = true,
                        StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                    });
                }
            }

            var players = BattleScene.Instance.Players;
            foreach (var player in players)
            {
                if (player.IsDead)
                {
                    // The cast truncates: MaxHp 401 gives 100 at 25%, or 300 at 75% under Valkyrie
                    // left.
                    int healAmount = (int)(player.BattlerStats.MaxHp *
                                           (SpecializationClass == CharacterSpecializationClass.Valkyrie &&
                                            HasLeftAugmentation
                                               ? .75f
                                               : .25f));
                    player.Heal(healAmount, false, true);
                    player.ApplyEffectAnimation(110);
                }
                else if (SpecializationClass == CharacterSpecializationClass.Valkyrie && HasRightAugmentation)
                {
                    ReplaceEffect(player, new StatusEffect("Re-raise", "Will immediately be revived with 25% HP upon injury",
                        StatusIcons.StatusEffectIcon_DorenReviveReraise, 999)
                    {
                        Reraise = true,
                        IsBeneficial = true
                    });
                    player.ApplyEffectAnimation(110);
                }
            }

            base.HandlePerTargetPayloadFrame();
        }
    }
}
