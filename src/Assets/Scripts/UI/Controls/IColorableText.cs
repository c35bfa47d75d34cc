using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    /// <summary>
    /// Text that can be recoloured as a whole, e.g. to show it is selected.
    /// </summary>
    public interface IColorableText
    {
        /// <summary>
        /// Implementations may tint attached parts too, as InjuryIcon does with its icon.
        /// </summary>
        void SetColor(Color color);
    }
}
