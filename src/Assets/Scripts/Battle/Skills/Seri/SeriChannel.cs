/*
 * Implements a channel skill that spends the caster's MP in steps of 5, up to 50, and turns each
 * step into ult charge. The cost is captured when the skill is used and read again when the main
 * payload fires. There it also drives either a partial MP refund for an Elementalist or stackable
 * 2% buff stacks for a BattleMage.
 */
using System.Linq;
using UnityEngine;
using Assets.Scripts.Audio;
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.Skills.Seri
{
    public class SeriChannel : BattleSkill
    {
        /// <summary>
        /// Set in Use and read in HandleMainPayloadFrame. It is needed because MpCost is recomputed
        /// from the caster's current MP on every read.
        /// </summary>
        private int _mpSpent;

        /// <summary>
        /// Example: 37 MP floors to 35, 80 MP is capped at 50, and under 5 MP the cost is 0.
        /// </summary>
        public override int MpCost => Mathf.Min(50, Mathf.FloorToInt((int)Caster.BattlerStats.Mp / 5f) * 5);

        public SeriChannel(Battler owner, CharacterSkill skill)
            : base(owner, skill, 0, 0, 0)
        {
        }

        public override void Use(Battler[] targets, int startDelayInFrames)
        {
            _mpSpent = MpCost;
            base.Use(targets, startDelayInFrames);
        }

        protected override void HandleMainPayloadFrame()
        {
            base.HandleMainPayloadFrame();

            var baseValue = 1;
            var upgradeValue = IsUpgraded ? 1 : 0;
            var augmentationValue = SpecializationClass == CharacterSpecializationClass.Elementalist && HasRightAugmentation ? 1 : 0;

            // Example: an upgraded Elementalist with the right augmentation has a charge of 3, so
            // spending 35 MP gives 7 steps and 21 ult charge. Spending 0 MP gives no charge at
            // all.
            var ultCharge = baseValue + upgradeValue + augmentationValue;
            var statusEffectCount = _mpSpent / 5;
            var ultManager = BattleScene.Instance.UltManager;
            var baseUltGain = ultCharge * statusEffectCount;
            if (SpecializationClass == CharacterSpecializationClass.Elementalist && HasLeftAugmentation)
            {
                // Refunds half the spent MP, truncated: 35 spent returns 17.
                Caster.RestoreMp((int)((float)_mpSpent * 0.5f));
            }
            else if (SpecializationClass == CharacterSpecializationClass.BattleMage)
            {
                if (HasLeftAugmentation || HasRightAugmentation)
                {
                    for (int i = 0; i < statusEffectCount; ++i)
                    {
                        // One stack is added per 5 MP step. The left augmentation takes
                        // precedence, so the defense stacks appear only with the right
                        // augmentation alone. Only the first stack passes true as the second
                        // argument.
                        if (HasLeftAugmentation)
                        {
                            var powerUpAugmentationStatusEffect = new StatusEffect("Aetherial", "PWR increased by 2%", StatusIcons.StatusEffectIcon_SeriAetherialBladeAtkUp, 2, false, null)
                            {
                                ActualPowerMultiplier = 1.02f,
                                IsBeneficial = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                                SkipTickingThisTurn = true
                            };
                            Caster.ApplyStatusEffect(powerUpAugmentationStatusEffect, i == 0);
                        }
                        else
                        {
                            var defenseUpAugmentationStatusEffect = new StatusEffect("Aetherial", "Defense increased by 2%", StatusIcons.StatusEffectIcon_SeriAetherialShieldDefenseUp, 2, false, null)
                            {
                                ActualPhysicalDefenseMultiplier = 1.02f,
                                ActualMagicalDefenseMultiplier = 1.02f,
                                IsBeneficial = true,
                                IsStackable = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                                SkipTickingThisTurn = true
                            };
                            Caster.ApplyStatusEffect(defenseUpAugmentationStatusEffect, i == 0);
                        }
                    }
                }
            }
            // Ult charge is added for every specialization, after any refund or buffs.
            ultManager.IncreaseCharge(baseUltGain);
        }
    }
}
