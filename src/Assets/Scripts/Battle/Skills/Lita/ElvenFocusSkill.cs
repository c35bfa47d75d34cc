/*
 * Grants the caster one Elven Focus buff that raises power and defence by an amount scaled from
 * the caster's Power. The buff carries augmentation-specific riders, and the caster's HP rises by
 * the same amount. CanUse blocks the skill while the buff is present. The payload also removes any
 * existing copy before applying the new one.
 */
using System.Linq;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;

namespace Assets.Scripts.Battle.Skills.Lita
{
    public class ElvenFocusSkill : BattleSkill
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

        public override bool CanUse
        {
            get
            {
                // The match is on the Name string, so renaming the buff in
                // HandlePerTargetPayloadFrame would stop this check and the removal from finding
                // it.
                for (int i = 0; i < Caster.StatusEffects.Count; i++)
                {
                    if (Caster.StatusEffects[i].Name == "Elven Focus")
                        return false;
                }

                return true;
            }
        }

        public ElvenFocusSkill(Battler owner, CharacterSkill skill) : base(owner, skill, 0, 0, 0)
        {
        }

        protected override void HandlePerTargetPayloadFrame()
        {
            // The cast truncates before the flat 10 is added. Power 120 gives 18 + 10 = 28, or 24
            // + 10 = 34 when upgraded.
            var amount = (int)(Caster.BattlerStats.Power * (IsUpgraded ? .2f : .15f));
            amount += 10;
            // The cap applies after the flat bonus, so Power 250 upgraded gives 50 + 10 = 60,
            // which is clamped to 50.
            if (amount > 50)
                amount = 50;

            var currentElvenFocus = Caster.StatusEffects.FirstOrDefault(x => x.Name == "Elven Focus");
            if (currentElvenFocus != null)
                Caster.RemoveStatusEffect(currentElvenFocus, true, true);

            // Builds without the matching augmentation get 0f, 0 or null for each rider field. The
            // Valkyrie left rider is a stackable Damage Up effect, with 5 set as
            // MaxNumberOfStackingStatModifiersToApplyOnHit.
            Caster.ApplyStatusEffect(new StatusEffect("Elven Focus", "Increased PWR and DEF",
                StatusIcons.StatusEffectIcon_LitaElvenFocus, 999)
            {
                StatusEffectType = StatusEffectType.ElvenFocus,
                BasePowerChange = amount,
                BaseDefenseChange = amount,
                ActualPhysicalDamageMultiplier =
                    SpecializationClass == CharacterSpecializationClass.Ranger && HasRightAugmentation ? 1.1f : 0f,
                ActualMagicalDamageMultiplier =
                    SpecializationClass == CharacterSpecializationClass.Ranger && HasRightAugmentation ? 1.1f : 0f,
                UltBarFillPerTurn =
                    SpecializationClass == CharacterSpecializationClass.Valkyrie && HasRightAugmentation ? 2 : 0,
                ActualSpeedMultiplier =
                    SpecializationClass == CharacterSpecializationClass.Ranger && HasLeftAugmentation ? 1.5f : 0f,
                MaxNumberOfStackingStatModifiersToApplyOnHit =
                    SpecializationClass == CharacterSpecializationClass.Valkyrie && HasLeftAugmentation ? 5 : 0,
                StatModifierToApplyOnHit = SpecializationClass == CharacterSpecializationClass.Valkyrie &&
                                           HasLeftAugmentation
                    ? new StatusEffect("Damage Up", "Damage is increased",
                        StatusIcons.StatusEffectIcon_LitaElvenFocusStackingIntBuffOnHit, 999)
                    {
                        ActualPhysicalDamageMultiplier = 1.1f,
                        ActualMagicalDamageMultiplier = 1.1f,
                        IsStackable = true,
                        IsBeneficial = true
                    }
                    : null,
                IsBeneficial = true
            });

            // The amount is added straight to BattlerStats.Hp rather than through a heal call.
            Caster.BattlerStats.Hp += amount;

            base.HandlePerTargetPayloadFrame();
        }
    }
}
