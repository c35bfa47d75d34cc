/*
 * Shield strike that damages each target and, on a hit, forces it to focus the caster.
 * HandlePerTargetPayloadFrame works through the targets in order: damage, then a refreshed taunt
 * pointing at the caster. Next, passable effects the target had placed on players move to the
 * caster, and an upgraded skill also dazes the target. The specialization and augmentation then
 * add a caster buff, MP or a damage-amplifying debuff before the base payload handling runs.
 */
using Assets.Scripts.Data.Classes;
using System.Linq;
using Assets.Scripts.Data;

namespace Assets.Scripts.Battle.Skills.Adrian
{
    public class ShieldBashSkill : BattleSkill
    {
        /// <summary>
        /// Specializations other than Berserker pass AnimationId.None for every animation argument.
        /// </summary>
        public ShieldBashSkill(Battler owner, CharacterSkill skill) : base(owner, skill,
            skill.SpecializationClass == CharacterSpecializationClass.Berserker ? Spine.AnimationId.SwingWeapon : Spine.AnimationId.None,
            Spine.AnimationId.None,
            skill.SpecializationClass == CharacterSpecializationClass.Berserker ? Spine.AnimationId.Attack1 : Spine.AnimationId.None)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                var target = Targets[i];

                var wasHit = DamageTarget(target);

                if (wasHit)
                {
                    // Any existing Taunted effect is removed first, so the target holds a single
                    // taunt whose 3-turn duration restarts with this caster as its source.
                    var existingTaunt = target.StatusEffects.FirstOrDefault(x => x.Name == "Taunted");
                    if (existingTaunt != null)
                    {
                        target.RemoveStatusEffect(existingTaunt, true, true);
                    }
                    target.ApplyStatusEffect(new StatusEffect("Taunted", "Most single-target attacks must be directed at Adrian", StatusIcons.StatusEffectIcon_AdrianTaunt, 3, false, null)
                        {
                            IsTaunt = true,
                            TauntSource = Caster,
                            StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                        });

                    foreach (var player in BattleScene.Instance.ValidPlayers)
                    {
                        var statusEffectsToPass = new System.Collections.Generic.List<StatusEffect>();
                        // Matches are gathered first and removed afterwards, so
                        // player.StatusEffects is not changed while it is being enumerated.
                        foreach (StatusEffect status in player.StatusEffects)
                        {
                            // Only passable effects whose Source is the hit target move; each is
                            // taken off the player and put on the caster.
                            if (status.CanBePassedOnTaunt && target == status.Source)
                            {
                                statusEffectsToPass.Add(status);
                            }
                        }

                        foreach (var status in statusEffectsToPass)
                        {
                            player.RemoveStatusEffect(status, false, false);
                            Caster.ApplyStatusEffect(status);
                        }
                    }

                    if (IsUpgraded)
                    {
                        DazeTarget(target);
                    }
                }

                // This block runs for every target whether or not it was hit, so on multi-target
                // casts it repeats once per target.
                if (SpecializationClass == CharacterSpecializationClass.Paladin)
                {
                    // The left augmentation takes precedence when both are set. The old Block Up
                    // is removed first, so the caster holds one guaranteed block, set to expire
                    // when a block consumes it.
                    if (HasLeftAugmentation)
                    {
                        var existingBlockRateBuff = Caster.StatusEffects.FirstOrDefault(x => x.Name == "Block Up");
                        if (existingBlockRateBuff != null)
                        {
                            Caster.RemoveStatusEffect(existingBlockRateBuff, true, true);
                        }
                        Caster.ApplyStatusEffect(new StatusEffect("Block Up", "Guaranteed to block next attack", StatusIcons.StatusEffectIcon_AdrianGuaranteedBlock, 999, false, null)
                            {
                                BaseBlockRateChange = 100,
                                ExpireOnBlock = true,
                                IsBeneficial = true
                            });
                    }
                    else if (HasRightAugmentation)
                    {
                        // This version is stackable and is not removed first, so each application
                        // adds another 50 block rate for 2 turns.
                        Caster.ApplyStatusEffect(new StatusEffect("Block Up", "Increased block rate", StatusIcons.StatusEffectIcon_AdrianIncreasedBlockRate, 2, false, null)
                            {
                                BaseBlockRateChange = 50,
                                IsStackable = true,
                                IsBeneficial = true,
                                StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn,
                                SkipTickingThisTurn = true
                            });
                    }
                }
                else if (SpecializationClass == CharacterSpecializationClass.Berserker)
                {
                    if (HasLeftAugmentation)
                    {
                        // Restored for every target, hit or miss, so striking three targets
                        // restores 45 MP.
                        Caster.RestoreMp(15);
                    }
                    else if (HasRightAugmentation && wasHit)
                    {
                        // Stagger is replaced rather than stacked: the next single hit on the
                        // target deals 1.25 times damage, and then the effect expires.
                        var existingStaggerDebuff = target.StatusEffects.FirstOrDefault(x => x.Name == "Stagger");
                        if (existingStaggerDebuff != null)
                        {
                            target.RemoveStatusEffect(existingStaggerDebuff, true, true);
                        }

                        target.ApplyStatusEffect(new StatusEffect("Stagger", "Next damage taken is amplified", 
                            StatusIcons.StatusEffectIcon_AdrianAmplifyDamage, 999, false, null)
                            {
                                ExpireOnHitCount = 1,
                                IncomingDamageMultiplier = 1.25f,
                            });
                    }
                }
            }

            // The base payload handling runs only after all per-target effects have been applied.
            base.HandlePerTargetPayloadFrame();
        }
    }
}
