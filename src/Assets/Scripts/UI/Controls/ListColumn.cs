/*
 * Holds one menu column's disabled flag, selection and input callbacks, cursor rectangle and help
 * text. ControlMenuRow reads the last two.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class ListColumn
    {
        public bool Disabled { get; set; }
        public Action OnSelected { get; set; }
        public Action OnDeselected { get; set; }
        public Rect CursorBounds { get; set; }
        public string HelpText { get; set; }
        public Action InputHandler { get; set; }
    }
}
