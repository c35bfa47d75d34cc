// Stand-in for Unity UI's graphics: Text, Image, the Outline and Shadow effects and LayoutUtility. They keep their
// state; a text's preferred size is an estimate (half the font size per character, one font size per line).
// Leaves out drawing, rich text, layout groups and raycasting.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }
    }

    public class Text : Graphic
    {
        private string _text = "";

        public string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; }

        public float preferredWidth
        {
            get
            {
                var longest = 0;
                foreach (var line in _text.Split('\n'))
                {
                    longest = Math.Max(longest, line.Length);
                }
                return longest * fontSize * 0.5f;
            }
        }

        public float preferredHeight => _text.Split('\n').Length * fontSize;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Shadow : Behaviour
    {
    }

    public class Outline : Shadow
    {
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect)
        {
            var text = rect.GetComponent<Text>();
            return text != null ? text.preferredWidth : rect.sizeDelta.x;
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            var text = rect.GetComponent<Text>();
            return text != null ? text.preferredHeight : rect.sizeDelta.y;
        }
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }
}
