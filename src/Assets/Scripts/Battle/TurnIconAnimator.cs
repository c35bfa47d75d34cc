/*
 * Animates one turn-order icon from its current position to a destination while fading its
 * opacity, then runs an optional callback once. Callers must keep calling Update, for example once
 * per frame, until IsDone turns true; the movement and fade come from a PositionAdjuster and a
 * ColorAdjuster that the constructor starts.
 */
using System;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Controls.Battle;
using UnityEngine;

namespace Assets.Scripts.Battle
{
    public class TurnIconAnimator
    {
        private readonly TurnOrderIcon _icon;

        public bool IsDone { get; private set; }
        public TurnAnimationType TurnAnimationType { get; private set; }
        public Battler Battler { get; private set; }

        private readonly PositionAdjuster _positionAdjuster;
        private readonly ColorAdjuster _colorAdjuster;

        private Action _postAnimationAction;

        /// <summary>
        /// Targets white, whose alpha is 1, so the icon stays fully opaque and only its position
        /// changes.
        /// </summary>
        public TurnIconAnimator(TurnOrderIcon icon, Vector2 destination, float durationInSeconds, TurnAnimationType turnAnimationType, Battler battler, Action postAnimationAction = null)
            : this(icon, destination, Color.white, durationInSeconds, turnAnimationType, battler, postAnimationAction)
        {
            
        }

        public TurnIconAnimator(TurnOrderIcon icon, Vector2 destination, Color targetColor, float durationInSeconds, TurnAnimationType turnAnimationType, Battler battler, Action postAnimationAction = null)
        {
            _icon = icon;
            TurnAnimationType = turnAnimationType;
            Battler = battler;
            _positionAdjuster = new PositionAdjuster();
            _positionAdjuster.Begin(icon.GameObject.transform.position, destination, durationInSeconds);
            _colorAdjuster = new ColorAdjuster();
            // Snaps to white with zero duration first, so the fade always starts from full
            // opacity.
            _colorAdjuster.SetColor(Color.white, 0);
            _colorAdjuster.SetColor(targetColor, durationInSeconds);

            _postAnimationAction = postAnimationAction;
        }

        public void Update()
        {
            // Once done, Update does nothing, which keeps the callback from running more than
            // once.
            if (IsDone) return;

            _positionAdjuster.Update();

            // A disposed icon ends the animation without touching its transform, but the callback
            // below still runs.
            if (_icon.Disposed)
            {
                IsDone = true;
            }
            else
            {
                _icon.GameObject.transform.position = _positionAdjuster.CurrentPosition;
                _colorAdjuster.Update();
                // Only the alpha channel of the interpolated colour reaches the icon.
                _icon.SetOpacity(_colorAdjuster.CurrentColor.a);

                IsDone = _positionAdjuster.IsDone && !_colorAdjuster.IsChangingColor;
            }

            if (IsDone && _postAnimationAction != null)
            {
                _postAnimationAction();
            }
        }
    }
}
