/*
 * Drives the ultimate charge bar. The charge percentage lives in the shared player data, and the
 * HUD bar reads it through a lambda. Per-player cost markers turn gray until the charge reaches
 * their ultimate's cost. IncreaseCharge and SpendUlt change the charge and refresh the markers.
 * Update advances the bar and a color adjuster that pulses the bar between two purples once it is
 * full. SetAspectRatio rebuilds the bar and markers, and Dispose destroys them.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Controls.HudBars;
using UnityEngine;

namespace Assets.Scripts.Battle
{
    public class UltManager
    {
        private List<UltCostDisplay> _ultCostDisplays; 
        private IHudBar _bar;
        private bool _brightening;
        private ColorAdjuster _colorAdjuster;
        private GameScreen _screen;

        /// <summary>
        /// The charge is stored in player data rather than a field, so it carries over between
        /// manager instances.
        /// </summary>
        public double CurrentChargePercentage
        {
            get { return MainData.PlayerData.UltBarChargePercentage; }
            private set { MainData.PlayerData.UltBarChargePercentage = value; }
        }

        public bool IsUltMaxed
        {
            get { return CurrentChargePercentage >= 100; }
        }

        public bool Visible
        {
            get { return _bar.Visible; }
            set
            {
                if (_bar.Visible == value)
                {
                    return;
                }

                _bar.Visible = value;
                _ultCostDisplays.ForEach(x => x.Visible = value);
            }
        }

        public UltManager(GameScreen screen)
        {
            _screen = screen;
            var ultColor = new Color(0.57f, 0.308f, 0.746f, 1);
            _colorAdjuster = new ColorAdjuster();
            _colorAdjuster.SetColor(ultColor, 0);
            _ultCostDisplays = new List<UltCostDisplay>();
            SetAspectRatio(CustomSettings.CurrentAspectRatio);
        }

        public void SetAspectRatio(AspectRatio aspectRatio)
        {
            // The old bar and markers are destroyed before rebuilding, so repeated calls leave no
            // stray objects.
            if (_bar != null)
            {
                _bar.Dispose();
                _bar = null;
                _ultCostDisplays.ForEach(u => u.Dispose());
                _ultCostDisplays.Clear();
            }

            // 16:10 uses offset 4 and width 370, 16:9 uses 10 and 403, and any other ratio uses -1
            // and 312.
            var xOffset = aspectRatio == AspectRatio.Ratio16x10 ? 4 : aspectRatio == AspectRatio.Ratio16x9 ? 10 : -1;
            var width = aspectRatio == AspectRatio.Ratio16x10 ? 370 : aspectRatio == AspectRatio.Ratio16x9 ? 403 : 312;
            var x = GameScreen.MinScreenX + xOffset;
            var y = 233;
            var z = 32499;
            _bar = new ShortHudBar<UltManager>(this, x, y, z, width,
                b => (int) b.CurrentChargePercentage, b => 100,
                _colorAdjuster.CurrentColor, false, "UltBar");
            _bar.BarFillAnimationDuration = 0.5f;

            foreach (var player in BattleScene.Instance.Players)
            {
                // Only players with an ultimate skill get a cost marker.
                if (player.Skills.Any(s => s.IsUltimate))
                {
                    _ultCostDisplays.Add(new UltCostDisplay(_screen, x, y, z, width, player.Actor));
                }
            }

            // Markers are colored right away from the stored charge, which may already be nonzero.
            _ultCostDisplays.ForEach(u => u.UpdateDisplay(CurrentChargePercentage));
        }

        /// <summary>
        /// Increases the current charge.
        /// </summary>
        /// <param name="percentage">The percentage of the ult bar that should be charged.</param>
        public void IncreaseCharge(double percentage)
        {
            // The thunder sound and pulse reset fire only when this call crosses 100 from below
            // while the bar is shown. For example, 90 plus 15 crosses, but 100 plus 5 does not.
            if (CurrentChargePercentage < 100 && CurrentChargePercentage + percentage >= 100 && Visible)
            {
                AudioInterface.PlaySound("Thunder4");
                _colorAdjuster.SetColor(new Color(0.57f, 0.308f, 0.746f, 1), 0);
                _bar.Color = _colorAdjuster.CurrentColor;
                _brightening = true;
            }

            CurrentChargePercentage += percentage;
            // Charge is capped, so 90 plus 15 is stored as 100.
            if (CurrentChargePercentage >= 100)
            {
                CurrentChargePercentage = 100;
            }

            _ultCostDisplays.ForEach(u => u.UpdateDisplay(CurrentChargePercentage));
        }

        /// <summary>
        /// Set the ult bar to empty.
        /// </summary>
        public void SpendUlt()
        {
            CurrentChargePercentage = 0;
            // A near-instant color change lets the next Update push the base color to the bar.
            // Since the charge is now 0, no new pulse starts.
            _colorAdjuster.SetColor(new Color(0.57f, 0.308f, 0.746f, 1), 0.001f);
            _ultCostDisplays.ForEach(u => u.UpdateDisplay(CurrentChargePercentage));
        }

        public void Update()
        {
            _bar.Update();
            // The bar only picks up new colors while a transition is running.
            if (_colorAdjuster.IsChangingColor)
            {
                _colorAdjuster.Update();
                _bar.Color = _colorAdjuster.CurrentColor;
            }

            // When the bar is full and idle, each finished transition starts the next half-second
            // one toward the other purple, flipping _brightening so the bar pulses.
            if (CurrentChargePercentage >= 100 && !_colorAdjuster.IsChangingColor)
            {
                _brightening = !_brightening;
                _colorAdjuster.SetColor(_brightening
                    ? new Color(0.57f, 0.308f, 0.746f, 1)
                    : new Color(0.77f, 0.508f, 0.996f, 1), 0.5f);
            }
        }

        public void Dispose()
        {
            _bar.Dispose();
            _ultCostDisplays.ForEach(x => x.Dispose());
        }

        /// <summary>
        /// Marker showing where one player's ultimate cost falls on the bar.
        /// </summary>
        private sealed class UltCostDisplay
        {
            private GameScreen _screen;
            private GameObject _icon;
            private SpriteRenderer _iconRenderer;
            private int _ultCost;

            public bool Visible
            {
                get { return _icon.activeSelf; }
                set
                {
                    if (_icon.activeSelf == value)
                    {
                        return;
                    }

                    _icon.SetActive(value);
                }
            }

            public UltCostDisplay(GameScreen screen, int x, int y, int z, int width, GameActor player)
            {
                _screen = screen;
                _ultCost = player.Skills.First(s => s.IsUltimate).UltCost;
                var iconTextureName = player.BaseClass == CharacterBaseClass.Archer
                    ? "UltBarIcon - Lita"
                    : player.BaseClass == CharacterBaseClass.Warrior
                        ? "UltBarIcon - Adrian"
                        : player.BaseClass == CharacterBaseClass.Bard ? "UltBarIcon - Doren" : "UltBarIcon - Seri";
                var iconTexture = ResourceUtility.LoadTexture("Icons", iconTextureName);
                // The marker is centered at the cost's fraction of the bar width. For example, x
                // 10, cost 50, width 312 and a 16-pixel icon give 10 + 156 - 8 = 158.
                var iconX = x + _ultCost / 100f * width - iconTexture.width / 2;
                // Drawn two layers above the bar, centered on its y and offset by 2 pixels.
                _icon = SpriteUtility.CreateSprite((int)iconX, y - iconTexture.height / 2 + 2, z + 2, iconTexture);
                _iconRenderer = _icon.GetComponent<SpriteRenderer>();
            }

            public void UpdateDisplay(double currentCharge)
            {
                // Gray while the charge is below the cost and normal once it reaches it. For
                // example, cost 50 is gray at 49.9 and colored at 50.
                _iconRenderer.material = currentCharge < _ultCost ? _screen.GrayscaleMaterial : _screen.DefaultSpriteMaterial;
            }

            public void Dispose()
            {
                Object.Destroy(_icon);
            }
        }
    }
}
