/*
 * Short-lived battle text that floats, bounces, sinks or fades on an IconTextBlock. Each Update
 * advances one phase at a time: first the position tween (plus a return tween for Bounce), then
 * any colour fade, then a hold timer. It is marked Expired and hidden once all three are finished.
 * Every instance joins a shared static list so DisposeAll can release any that remain; Dispose
 * frees the text and leaves the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI;
using System.Linq;
using Assets.Scripts.Text;

namespace Assets.Scripts.Battle
{
    public class FloatingNumber
    {
        /// <summary>
        /// Shared by all instances and created by the first constructor call; DisposeAll walks a
        /// copy because Dispose removes entries from it.
        /// </summary>
        private static List<FloatingNumber> _instances;
        
        /// <summary>
        /// Bounce timing: 0.1 s up, 0.1 s back down, then a 0.7 s hold.
        /// </summary>
        private const float UPWARD_TIME = 0.1f;
        private const float DOWNWARD_TIME = 0.1f;
        private const float IDLE_TIME = 0.7f;

        /// <summary>
        /// StaticWithFade timing: a 0.2 s fade-in, a 1 s hold, then a 0.5 s fade-out, about 1.7 s
        /// in total.
        /// </summary>
        private const float STATIC_TEXT_TIME = 1f;
        private const float STATIC_TEXT_FADE_IN_TIME = 0.2f;
        private const float STATIC_TEXT_FADE_OUT_TIME = 0.5f;

        private IconTextBlock _textBlock;
        private ColorAdjuster _colorAdjuster;
        private PositionAdjuster _positionAdjuster;
        private float _haltTimeRemaining;
        /// <summary>
        /// Bounce only: the point the text returns to after the first tween, cleared once that
        /// second tween starts.
        /// </summary>
        private Vector2? _secondPosition;

        private float _secondPositionAdjustmentDuration;
        private const float UPWARD_DISTANCE = 5;
        private FloatingTextAnimation _animation;

        public bool Expired { get; private set; }
        public string Text { get; private set; }

        public float Y { get; private set; }

        public int NumberSetStartingY { get; private set; }

        public FloatingNumber(int x, int y, int numberSetStartingY, Graphics.SystemColor color, string text, Sprite icon = null, FloatingTextAnimation animation = FloatingTextAnimation.Bounce, bool noTextShadow = false, bool doNotLocalize = false, GameFontType fontType = GameFontType.BattleText)
        {
            NumberSetStartingY = numberSetStartingY;
            Text = text;
            _positionAdjuster = new PositionAdjuster();
            _colorAdjuster = new ColorAdjuster();

            // The text is raised 9 pixels, and Rise adds another 7, so y 100 becomes 91, or 84 for
            // Rise.
            y -= 9;
            _animation = animation;

            // Note: some of the animation types need a difference in y, 
            // so that they don't end up overlapping with another FloatingNumber
            if (animation == FloatingTextAnimation.Rise)
            {
                y -= 7;
            }

            _textBlock = new IconTextBlock(x, y, 32700, string.Empty, GameFont.GetColor(color), fontType, icon, noTextShadow, 0.5f);
            _textBlock.DoNotLocalize = doNotLocalize;
            _textBlock.SetText(text);

            Y = y;

            if (animation == FloatingTextAnimation.Rise)
            {
                // Rise and Sink drift 4 pixels up or down over 1.5 s; Bounce climbs 5 pixels
                // quickly, returns, then holds.
                _positionAdjuster.Begin(new Vector2(x, y), new Vector2(x, y - 4), 1.5f);
            }
            else if (animation == FloatingTextAnimation.Sink)
            {
                _positionAdjuster.Begin(new Vector2(x, y), new Vector2(x, y + 4), 1.5f);
            }
            else if (animation == FloatingTextAnimation.Bounce)
            {
                _positionAdjuster.Begin(new Vector2(x, y), new Vector2(x, y - UPWARD_DISTANCE), UPWARD_TIME);
                _haltTimeRemaining = IDLE_TIME;
                _secondPosition = new Vector2(x, y);
                _secondPositionAdjustmentDuration = UPWARD_TIME;
            }
            else if (animation == FloatingTextAnimation.Static)
            {
                _haltTimeRemaining = STATIC_TEXT_TIME;
            }
            else if (animation == FloatingTextAnimation.StaticWithFade)
            {
                // Starts fully transparent and fades in; opacity is copied from the adjuster at
                // once so the first frame matches the fade.
                _colorAdjuster.SetColor(new Color(0, 0, 0, 0), 0f);
                _colorAdjuster.SetColor(new Color(0, 0, 0, 1), STATIC_TEXT_FADE_IN_TIME);
				_textBlock.Opacity = (int)(255 * _colorAdjuster.CurrentColor.a);
                _haltTimeRemaining = STATIC_TEXT_TIME;
            }

            if (_instances == null)
            {
                _instances = new List<FloatingNumber>();
            }
            _instances.Add(this);
        }

        /// <summary>
        /// The phases run in strict order through the else-if chain, so the hold timer does not run
        /// until the position and colour changes have finished.
        /// </summary>
        public void Update()
        {
            if (Expired)
                return;

            // First position
            if (!_positionAdjuster.IsDone)
            {
                _positionAdjuster.Update();

                _textBlock.Y = _positionAdjuster.CurrentPosition.y;

                if (_positionAdjuster.IsDone && _secondPosition != null)
                {
                    _positionAdjuster.Begin(_positionAdjuster.CurrentPosition, _secondPosition.Value, _secondPositionAdjustmentDuration);
                    _secondPosition = null;
                }
            }
            else if (_colorAdjuster.IsChangingColor)
            {
                _colorAdjuster.Update();
				_textBlock.Opacity = (int)(255 * _colorAdjuster.CurrentColor.a);
            }
            else if (_haltTimeRemaining > 0)
            {
                _haltTimeRemaining -= GameTime.DeltaTime;

                // When the hold ends for StaticWithFade, a fade-out starts; IsChangingColor then
                // delays expiry until the fade completes.
                if (_haltTimeRemaining <= 0 && _animation == FloatingTextAnimation.StaticWithFade)
                {
                    _colorAdjuster.SetColor(new Color(0, 0, 0, 0), STATIC_TEXT_FADE_OUT_TIME);
                }
            }

            // An expired number is only hidden; Dispose must still be called to free the text
            // block and remove it from the shared list.
            if (_positionAdjuster.IsDone && !_colorAdjuster.IsChangingColor && _haltTimeRemaining <= 0)
            {
                _textBlock.Visible = false;
                Expired = true;
            }
        }

        public virtual void Dispose()
        {
            _textBlock.Dispose();
            _instances.Remove(this);
        }

        /// <summary>
        /// Disposes every tracked number, logging any exception instead of throwing it.
        /// </summary>
        public static void DisposeAll()
        {
            try
            {
                var numbersToDestroy = _instances.ToList();

                foreach (var number in numbersToDestroy)
                {
                    number.Dispose();
                }

            }
            catch (Exception ex)
            {
                Logging.LogError("Error when disposing floating numbers: " + ex.ToString());
            }
        }

        
    }
}
