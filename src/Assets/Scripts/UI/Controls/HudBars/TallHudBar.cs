/*
 * HudBar preset using the TallBar textures, offset 3 px right and 4 px down from the given
 * position.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.HudBars {
    public class TallHudBar<T> : HudBar<T> {
        public TallHudBar(T owner, int x, int y, int z, int width, Func<T, int> stat, Func<T, int> maxStat, Color fillColor, bool showNumber = false)
            : base(owner, x + 3, y + 4, z, width, stat, maxStat, "TallBar", fillColor, showNumber) {
        }
    }
}
