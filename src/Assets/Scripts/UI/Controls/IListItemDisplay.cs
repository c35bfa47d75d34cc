using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// A row of a list window.
    /// </summary>
    public interface IListItemDisplay
    {
        float Y { get; set; }
        int TextHeight { get; }
        bool Visible { get; set; }
        int Opacity { get; set; }
        GameObject TextGameObject { get; }

        /// <summary>
        /// Recolours the whole row, for example when it becomes selected.
        /// </summary>
        void SetColor(Color color);
        void Update();
        void Dispose();
    }
}
