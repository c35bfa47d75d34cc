/*
 * Groups stacked instances of one status effect behind three icons (HUD, target window and
 * expanded target window), all built from the first effect's sprite and all hidden at first.
 * Adding or removing an effect changes the stack count and pushes it to the icons so their
 * counters redraw. Visible toggles only the HUD icon. Dispose destroys the icons' game objects.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Battle.StatusEffects
{
    public class StatusEffectDisplay 
    {
        private List<StatusEffect> _statusEffects;
        private bool _visible;

        /// <summary>
        /// This is the first effect still in the list, which is the one passed to the constructor
        /// until that one is removed.
        /// </summary>
        public StatusEffect PrimaryEffect 
        {
            get { return _statusEffects[0]; }
        }

        public StatusEffectIcon HudIcon { get; private set; } 
        public StatusEffectIcon TargetWindowIcon { get; private set; }
        public StatusEffectIcon ExpandedTargetWindowIcon { get; private set; }
        public Sprite IconSprite { get; private set; }
        public int Stacks { get; private set; }
        public int TurnsRemaining
        {
            // Reports the longest remaining duration among the stacked instances. For example,
            // stacks with 3 of 5 and 1 of 4 turns used give max(2, 3) = 3.
            get { return _statusEffects.Max(e => e.Duration - e.TurnsActive); }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                HudIcon.Visible = value;
            }
        }

        public StatusEffectDisplay(StatusEffect effect)
        {
            var targetWindowZ = 32516;
            _statusEffects = new List<StatusEffect>();
            _statusEffects.Add(effect);
            HudIcon = new StatusEffectIcon(0, 0, 32500, effect.IconSprite);
            TargetWindowIcon = new StatusEffectIcon(0, 0, targetWindowZ, effect.IconSprite);
            ExpandedTargetWindowIcon = new StatusEffectIcon(0, 0, targetWindowZ, effect.IconSprite);
            IconSprite = effect.IconSprite;

            HudIcon.Visible = false;
            TargetWindowIcon.Visible = false;
            ExpandedTargetWindowIcon.Visible = false;
            // Starts at one because the constructor's effect is the first stack.
            Stacks = 1;
        }

        public void AddStack(StatusEffect effect)
        {
            _statusEffects.Add(effect);
            Stacks++;
            HudIcon.Stacks = Stacks;
            TargetWindowIcon.Stacks = Stacks;
            ExpandedTargetWindowIcon.Stacks = Stacks;
        }

        public void RemoveStack(StatusEffect effect)
        {
            _statusEffects.Remove(effect);
            Stacks--;
            HudIcon.Stacks = Stacks;
            TargetWindowIcon.Stacks = Stacks;
            ExpandedTargetWindowIcon.Stacks = Stacks;
        }

        public void RemoveAllStacks()
        {
            _statusEffects.Clear();
            Stacks = 0;
            HudIcon.Stacks = 0;
            TargetWindowIcon.Stacks = 0;
        }

        public void Update()
        {
        }

        public void Dispose()
        {
            HudIcon.Dispose();
            TargetWindowIcon.Dispose();
            ExpandedTargetWindowIcon.Dispose();
        }
    }
}
