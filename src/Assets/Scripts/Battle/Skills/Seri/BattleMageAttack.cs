/*
 * Implements a magic basic attack. For a BattleMage it reads the elemental marks that the four
 * elemental skills leave on its first target, and it consumes those marks for extra effects chosen
 * by each skill's left or right augmentation. The light, fire and ice follow-ups are decided from
 * the target's state before the hit, and potency is raised before a single forced critical hit.
 * The remaining follow-ups are decided only if the target survives. Every branch then resolves in
 * a fixed order, and each removes its mark before acting. Other specializations get the plain hit
 * at base potency.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;
using System.Linq;

namespace Assets.Scripts.Battle.Skills.Seri
{
    public class BattleMageAttack : PlayerAttack
    {
        /// <summary>
        /// Base potency is 15, or 16 when the player holds the relic talon.
        /// HandlePerTargetPayloadFrame adds to a local copy of this value and leaves the property
        /// unchanged.
        /// </summary>
        public override int Potency => 15 + (MainData.PlayerData.HasRelicTalon ? 1 : 0);
        public BattleMageAttack(PlayerBattler player)
            : base(546, 542, 37, player, DamageType.Magic)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            // Only the first entry of Targets is hit and checked for marks; any further targets
            // are ignored by this handler.
            var target = Targets[0];
            // These three flags are read before the damage is dealt, so they reflect the marks the
            // target carried into the hit. Because of short-circuiting, First is reached only for
            // a BattleMage, and it throws if the actor lacks the named skill.
            var hasFireMark = Player.Actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                && Player.Actor.Skills.First(x => x.SkillId == SkillIds.SeriFire).HasRightAugmentation
                && target.StatusEffects.Any(x => x.Name == "Mark of Fire");
            var hasIceMark = Player.Actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                && Player.Actor.Skills.First(x => x.SkillId == SkillIds.SeriIce).HasRightAugmentation
                && target.StatusEffects.Any(x => x.Name == "Mark of Ice");
            var hasLightMark = Player.Actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                && Player.Actor.Skills.First(x => x.SkillId == SkillIds.SeriLightning).HasLeftAugmentation
                && target.StatusEffects.Any(x => x.Name == "Mark of Light");

            // Worked example: 15 plus 1 for the relic talon gives 16. Any one of the four marks
            // adds 20, for 36. A Mark of Light with the lightning skill's left augmentation then
            // doubles that to 72.
            var potency = Potency;
            if (Player.Actor.SpecializationClass == CharacterSpecializationClass.BattleMage)
            {
                // Any mark grants the flat +20 even without the matching augmentation; the
                // doubling below needs both the mark and the augmentation.
                if (target.StatusEffects.Any(x => x.Name == "Mark of Light" || x.Name == "Mark of Fire" || x.Name == "Mark of Ice" || x.Name == "Mark of Earth"))
                {
                    potency += 20;
                }
            }

            if (hasLightMark)
                potency *= 2;

            SoundEffects.PlayEnemyAttack();
            DamageTarget(target, potency, forceCrit: true);

            // These five flags are read after the hit and are false when the hit killed the
            // target. On a killing blow, only the fire and ice area bursts decided above still
            // run.
            var hasDazeMark = !target.IsDead && Player.Actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                && Player.Actor.Skills.First(x => x.SkillId == SkillIds.SeriFire).HasLeftAugmentation
                && target.StatusEffects.Any(x => x.Name == "Mark of Fire");
            var hasBurnMark = !target.IsDead && Player.Actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                && Player.Actor.Skills.First(x => x.SkillId == SkillIds.SeriIce).HasLeftAugmentation
                && target.StatusEffects.Any(x => x.Name == "Mark of Ice");
            var hasSilenceMark = !target.IsDead && Player.Actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                && Player.Actor.Skills.First(x => x.SkillId == SkillIds.SeriLightning).HasRightAugmentation
                && target.StatusEffects.Any(x => x.Name == "Mark of Light");
            var hasDebuffMark = !target.IsDead && Player.Actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                && Player.Actor.Skills.First(x => x.SkillId == SkillIds.SeriEarth).HasLeftAugmentation
                && target.StatusEffects.Any(x => x.Name == "Mark of Earth");
            var hasDamageDownMark = !target.IsDead && Player.Actor.SpecializationClass == CharacterSpecializationClass.BattleMage
                && Player.Actor.Skills.First(x => x.SkillId == SkillIds.SeriEarth).HasRightAugmentation
                && target.StatusEffects.Any(x => x.Name == "Mark of Earth");

            // Consumes the Mark of Light that doubled the hit, unless the target died.
            if (hasLightMark && !target.IsDead)
            {
                var existingLightMark = target.StatusEffects.FirstOrDefault(x => x.Name == "Mark of Light");
                target.RemoveStatusEffect(existingLightMark, false, false);
            }

            if (hasSilenceMark)
            {
                var existingLightMark = target.StatusEffects.FirstOrDefault(x => x.Name == "Mark of Light");
                target.RemoveStatusEffect(existingLightMark, false, false);

                // Silence sets CannotUseSkills and expires on the end-of-turn schedule. The
                // channel interrupt that follows requires the target to be an EnemyBattler,
                // because the cast throws for any other battler type.
                var silence = new StatusEffect("Silence", "Cannot use skills", StatusIcons.StatusEffectIcon_Silence, 3, false, null)
                {
                    CannotUseSkills = true,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                };
                target.ApplyStatusEffect(silence, true);
                ((EnemyBattler)target).AI.InterruptChanneling();
            }

            // Fire burst: once the mark is consumed, every living enemy in ValidEnemies, the
            // target included, takes a separate potency-5 magic hit calculated per enemy.
            if (hasFireMark)
            {
                var existingFireMark = target.StatusEffects.FirstOrDefault(x => x.Name == "Mark of Fire");
                target.RemoveStatusEffect(existingFireMark, false, false);
                var enemies = BattleScene.Instance.ValidEnemies;
                for (int i = 0; i < enemies.Count; i++)
                {
                    if (enemies[i].IsDead)
                        continue;
                    enemies[i].ApplyEffectAnimation(625);
                    var damage = DamageCalculator.CalculateDamage(Caster, enemies[i], DamageType.Magic, 5, false, true, true);
                    enemies[i].Damage(damage, false, false, true, false, false);
                }
            }

            // If the target is Burning, the burn is removed and replaced by a single immediate
            // potency-15 magic hit. Without Burning, only the mark is consumed.
            if (hasDazeMark && !target.IsDead)
            {
                var existingFireMark = target.StatusEffects.FirstOrDefault(x => x.Name == "Mark of Fire");
                target.RemoveStatusEffect(existingFireMark, false, false);
                var burning = target.StatusEffects.FirstOrDefault(x => x.Name == "Burning");
                if (burning != null)
                {
                    target.RemoveStatusEffect(burning, false, false);
                    target.ApplyEffectAnimation(625);
                    var damage = DamageCalculator.CalculateDamage(Caster, target, DamageType.Magic, 15, false, true, true);
                    target.Damage(damage, false, false, true, false, false);
                }
            }

            // Ice burst: like the fire burst, every living enemy takes a potency-5 magic hit. The
            // primary target also gets an extra animation first, and its per-enemy animation id
            // differs from the one the others get.
            if (hasIceMark)
            {
                var existingIceMark = target.StatusEffects.FirstOrDefault(x => x.Name == "Mark of Ice");
                target.RemoveStatusEffect(existingIceMark, false, false);
                var enemies = BattleScene.Instance.ValidEnemies;
                target.ApplyEffectAnimation(625);
                for (int i = 0; i < enemies.Count; i++)
                {
                    if (enemies[i].IsDead)
                        continue;
                    var animationId = enemies[i] == target ? 626 : 627;
                    enemies[i].ApplyEffectAnimation(animationId);
                    var damage = DamageCalculator.CalculateDamage(Caster, enemies[i], DamageType.Magic, 5, false, true, true);
                    enemies[i].Damage(damage, false, false, true, false, false);
                }
            }

            if (hasBurnMark)
            {
                var existingIceMark = target.StatusEffects.FirstOrDefault(x => x.Name == "Mark of Ice");
                target.RemoveStatusEffect(existingIceMark, false, false);
                target.ApplyEffectAnimation(626);

                // Multiplies physical and magical damage by 0.85, a 15% reduction, expiring on the
                // end-of-turn schedule.
                var damageDown = new StatusEffect("Damage Down", "Damage and healing are reduced", StatusIcons.StatusEffectIcon_SeriIceMarkDamageDown, 2, false, null)
                {
                    ActualPhysicalDamageMultiplier = 0.85f,
                    ActualMagicalDamageMultiplier = 0.85f,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                };
                target.ApplyStatusEffect(damageDown, true);
            }

            if (hasDebuffMark)
            {
                var existingEarthMark = target.StatusEffects.FirstOrDefault(x => x.Name == "Mark of Earth");
                target.RemoveStatusEffect(existingEarthMark, false, false);

                DazeTarget(target);
            }

            if (hasDamageDownMark)
            {
                var existingEarthMark = target.StatusEffects.FirstOrDefault(x => x.Name == "Mark of Earth");
                target.RemoveStatusEffect(existingEarthMark, false, false);
                
                // Same shape as the ice-mark reduction but milder: 0.9 multipliers give a 10%
                // reduction, shown with its own icon.
                var damageDown = new StatusEffect("Damage Down", "Damage and healing are reduced", StatusIcons.StatusEffectIcon_SeriMarkOfEarthDamageDown, 2, false, null)
                {
                    ActualPhysicalDamageMultiplier = 0.9f,
                    ActualMagicalDamageMultiplier = 0.9f,
                    StatusEffectExpirationTime = StatusEffectExpirationTime.EndOfTurn
                };
                target.ApplyStatusEffect(damageDown, true);
            }
        }
    }
}
