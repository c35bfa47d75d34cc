/*
 * Shows an enemy's channeling progress as a bar that starts hidden and fills as TurnsElapsed + 1
 * over TurnsGoal. BeginChanneling resets the bar and shows it. UpdateChannelingProgress only
 * stores the new count. The bar eases toward that count on later Update calls, which the owner
 * must make each frame.
 */
using Assets.Scripts.Content;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Controls.HudBars;
using UnityEngine;

namespace Assets.Scripts.UI.Controls.Battle {
    public class EnemyBattlerChannelingDisplay  {
        
        private HudBar<EnemyBattlerChannelingDisplay> _progressBar;
        public int TurnsElapsed { get; private set; }
        public int TurnsGoal { get; private set; }

        public EnemyBattlerChannelingDisplay(int x, int y, int z, int width) {
            // The +1 means the first turn already shows some fill. With a goal of 3, elapsed 0
            // shows 1/3.
            _progressBar = new HudBar<EnemyBattlerChannelingDisplay>(this, x, y, z, width, s => s.TurnsElapsed + 1, s => s.TurnsGoal, "ShortBar", GameFont.GetColor(SystemColor.ColorCritical));
            _progressBar.Visible = false;
        }

        public void BeginChanneling(int turnsGoal) {
            // -1 makes the stat 0, so UpdateInstantly snaps the fill to empty against the previous
            // goal. On first use the goal is 0, and HudBar skips a zero max, so nothing is
            // snapped.
            TurnsElapsed = -1;
            _progressBar.UpdateInstantly();
            TurnsElapsed = 0;
            TurnsGoal = turnsGoal;
            _progressBar.Visible = true;
        }

        public void StopChanneling() {
            _progressBar.Visible = false;
        }

        public void UpdateChannelingProgress(int turnsElapsed) {
            // this doesn't update instantly because the animation might be in progress
            if (turnsElapsed > TurnsGoal)
                turnsElapsed = TurnsGoal;
            TurnsElapsed = turnsElapsed;
        }
        
        public void Update() {
            _progressBar.Update();
        }
        
        public void Dispose() {
            _progressBar.Dispose();
        }

    }
}
