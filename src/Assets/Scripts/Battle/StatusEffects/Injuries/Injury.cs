using UnityEngine;

namespace Assets.Scripts.Battle.StatusEffects.Injuries
{
    /// <summary>
    /// Injuries are never beneficial and always stack.
    /// </summary>
    public abstract class Injury : StatusEffect
    {
        public override bool IsBeneficial
        {
            get { return false; }
            // Writes are ignored, so an injury always reports itself as harmful.
            set { }
        }

        protected Injury(string name, string description, Rect iconRect) 
            : base(name, description, iconRect, 999, true, null)
        {
            // Set here so that every subclass stacks without having to opt in.
            IsStackable = true;
        }
    }

    /// <summary>
    /// This injury decreases the characters power and agility by 5% per stack.
    /// </summary>
    public class ReducedStats : Injury
    {
        public ReducedStats()
            : base("Injury", "PWR and AGI lowered by 5%",
                  StatusIcons.StatusEffectIcon_Injury)
        {
            // Each instance carries a 0.95 multiplier. How stacked multipliers combine is decided
            // where they are applied.
            ActualAgilityMultiplier = 1 - (0.05f);
            ActualPowerMultiplier = 1 - (0.05f);
            IsStackable = true;
        }
    }
}
