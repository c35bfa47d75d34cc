/*
 * Extends StatModifier with turn-based lifetime data: duration, turn counters, per-turn damage,
 * heal and MP amounts, and per-turn tick flags. The constructor fills the inherited name,
 * description, stacking and icon fields and builds the icon sprite straight away, so every
 * construction goes through the icon factory.
 */
using Assets.Scripts.Battle.StatusEffects;
using UnityEngine;

namespace Assets.Scripts.Battle
{
    public class StatusEffect : StatModifier
    {
        /// <summary>
        /// PersistsBeyondBattle and IconSprite can only be set by the constructor.
        /// </summary>
        public bool PersistsBeyondBattle { get; private set; }
        public Sprite IconSprite { get; private set; }
        public bool DontShowInStatusEffectsList { get; set; }
        public int Duration { get; set; }
        public int TurnsActive { get; set; }
        public int DamagePerTurn { get; set; }
        public int HealPerTurn { get; set; }
        public int MpPerTurn { get; set; }
        /// <summary>
        /// Virtual, so a subclass can compute whether it is beneficial instead of storing a value.
        /// </summary>
        public virtual bool IsBeneficial { get; set; }
        public StatusEffectType StatusEffectType { get; set; }
        public StatusEffectExpirationTime StatusEffectExpirationTime { get; set; }
        public bool SkipTickingThisTurn { get; set; }
        public bool AlreadyTickedThisTurn { get; set; }

        /// <summary>
        /// Duration defaults to 999 when omitted; descriptionParameters may stay null.
        /// </summary>
        public StatusEffect(string name, string description, Rect iconRect, int duration = 999, bool persistsBeyondBattle = false, string[] descriptionParameters = null, bool isStackable = false)
        {
            Name = name;
            Description = description;
            DescriptionParameters = descriptionParameters;
            Duration = duration;
            PersistsBeyondBattle = persistsBeyondBattle;
            IsStackable = isStackable;
            IconRect = iconRect;
            IconSprite = StatusEffectIconFactory.CreateIconSprite(iconRect);
        }
    }
}
