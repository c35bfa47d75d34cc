using Assets.Scripts.Graphics;

namespace Assets.Scripts.UI.Controls.HudBars
{
    /// <summary>
    /// A bar that shows a value against its maximum, filling towards a new value over BarFillAnimationDuration.
    /// </summary>
    public interface IHudBar : IColorable
    {
        bool Visible { get; set; }
        float BarFillAnimationDuration { get; set; }

        void Update();
        void UpdateInstantly();
        void Dispose();
    }
}
