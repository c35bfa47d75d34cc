/*
 * Groups the UI elements of one menu row with per-column cursor bounds and help text. Update marks
 * every element active or inactive according to the row's selection before updating them, so each
 * element sees its new state in the same frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class ControlMenuRow
    {
        public List<IUIElement> Content { get; set; }
        public List<ListColumn> Columns { get; set; }

        public ControlMenuRow()
        {
            Content = new List<IUIElement>();
            Columns = new List<ListColumn>();
        }

        public string GetHelpText(int currentColumnIndex)
        {
            // A column index past the last column returns empty help text instead of throwing.
            if (Columns.Count <= currentColumnIndex)
            {
                return string.Empty;
            }

            return Columns[currentColumnIndex].HelpText;
        }

        public Rect? GetCursorBounds(int currentColumnIndex)
        {
            // A column index past the last column returns null, meaning no cursor rectangle.
            if (Columns.Count <= currentColumnIndex)
            {
                return null;
            }

            return Columns[currentColumnIndex].CursorBounds;
        }

        public void Update(bool isSelected)
        {
            Content.ForEach((x) => x.Active = isSelected);
            Content.ForEach((x) => x.Update());
        }
    }
}
