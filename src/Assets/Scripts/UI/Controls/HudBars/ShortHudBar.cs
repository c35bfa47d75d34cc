/*
 * HudBar preset that shifts the bar 3 px right and defaults to the ShortBar textures, which
 * callers may override.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.HudBars {

    public class ShortHudBar<T> : HudBar<T> {
        public ShortHudBar(T owner, int x, int y, int z, int width, Func<T, int> stat, Func<T, int> maxStat, Color fillColor, bool showNumber = false, string barTextureName = "ShortBar")
            : base(owner, x + 3, y, z, width, stat, maxStat, barTextureName, fillColor, showNumber) {
        }
    }
}
