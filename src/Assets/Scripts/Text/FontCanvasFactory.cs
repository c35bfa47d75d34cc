/*
 * Pools text-block canvases and scroll-list canvases created from prefabs, so UI text can be shown
 * and hidden without instantiating new objects each time. Callers take an object with
 * GetFontCanvas or GetScrollPanel and must hand that same GameObject back to the matching Release
 * method. Released entries are deactivated, kept in their list and handed out again later. Font
 * entries take their font, size and outline from GameFont.Fonts for the current language, and
 * RefreshFonts re-applies those settings to every entry in use after a language change. The static
 * constructor creates both lists and finds the root UI canvas that unparented and released text is
 * attached to.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Config;

namespace Assets.Scripts.Text
{
    public static class FontCanvasFactory
    {
        /// <summary>
        /// Every scroll panel ever created. Entries are never removed, only marked free.
        /// </summary>
        private static List<InstantiatedScrollPanel> _instantiatedScrollPanels;

        /// <summary>
        /// Every text canvas ever created. Free entries are reused in list order.
        /// </summary>
        private static List<InstantiatedFontCanvas> _instantiatedFonts;

        /// <summary>
        /// Root UI canvas, found by name in the static constructor. Text without a parent, and all
        /// released text, is parented here.
        /// </summary>
        public static GameObject Canvas;

        /// <summary>
        /// Takes the first free entry whatever its previous font type was, or creates a new one. It
        /// then re-applies the settings for the requested type, so a reused canvas never keeps an
        /// old font. Pass null as parent to attach the text to the root canvas.
        /// </summary>
        public static GameObject GetFontCanvas(GameFontType fontType, GameObject parent)
        {
            InstantiatedFontCanvas font = null;

            for (var i = 0; i < _instantiatedFonts.Count; i++)
            {
                //Try to reuse an existing disabled font canvas
                if (!_instantiatedFonts[i].InUse)
                {
                    font = _instantiatedFonts[i];

                    font.InUse = true;
                    font.GameObject.SetActive(true);
                    break;
                }
            }

            if (font == null)
            {
                //Otherwise create a new one
                font = new InstantiatedFontCanvas(fontType);
                _instantiatedFonts.Add(font);
            }


            // worldPositionStays is false, so the prefab's local layout is kept under the new
            // parent instead of being shifted to preserve its world position.
            if (parent == null)
                font.GameObject.transform.SetParent(Canvas.transform, false);
            else
                font.GameObject.transform.SetParent(parent.transform, false);

            font.FontType = fontType;
            // A nested canvas draws with its own sorting order only when overrideSorting is set.
            font.GameObject.GetComponent<Canvas>().overrideSorting = true;

            font.InUse = true;

            // Looks up by current language, then by type. A combination missing from the table
            // throws here, after the entry has already been marked in use.
            var fontSettings = GameFont.Fonts[CustomSettings.Language][font.FontType];
            SetFontSettings(font, fontSettings);

            font.GameObject.SetActive(true);

            font.TextUIElement.enabled = true;

            font.Canvas.enabled = true;

            return font.GameObject;
        }

        private static void SetFontSettings(InstantiatedFontCanvas textElement, FontSettings fontSettings)
        {
            textElement.TextUIElement.font = fontSettings.Font;
            textElement.TextUIElement.fontSize = fontSettings.FontSize;

            textElement.Outline.enabled = fontSettings.Outline;
        }

        /// <summary>
        /// Only in-use canvases are updated. Free ones receive the new language's settings when
        /// GetFontCanvas next hands them out.
        /// </summary>
        public static void RefreshFonts()
        {
            var language = CustomSettings.Language;

            for (var i = 0; i < _instantiatedFonts.Count; i++)
            {
                if (!_instantiatedFonts[i].InUse)
                    continue;

                SetFontSettings(_instantiatedFonts[i], GameFont.Fonts[language][_instantiatedFonts[i].FontType]);
            }
        }

        /// <summary>
        /// Matches by GameObject reference only, so an object that did not come from this pool is
        /// ignored. The entry moves back under the root canvas and stays hidden until it is reused.
        /// </summary>
        public static void ReleaseFontCanvas(GameFontType fontType, GameObject fontGameObject)
        {
            for (var i = 0; i < _instantiatedFonts.Count; i++)
            {
                var font = _instantiatedFonts[i];
                if (font.GameObject == fontGameObject)
                {
                    font.GameObject.transform.SetParent(Canvas.transform);
                    font.GameObject.GetComponent<Canvas>().overrideSorting = true;

                    font.InUse = false;
                    font.GameObject.SetActive(false);
                    break;
                }
            }

        }

        /// <summary>
        /// Works like GetFontCanvas: the first free panel is reused, or a new prefab is
        /// instantiated, and z is applied as the canvas sorting order in both cases. The returned
        /// object is the child named Panel, which is also what ReleaseScrollPanel expects to
        /// receive.
        /// </summary>
        public static GameObject GetScrollPanel(int z)
        {
            InstantiatedScrollPanel panel = null;

            for (var i = 0; i < _instantiatedScrollPanels.Count; i++)
            {
                //Try to reuse an existing disabled scroll panel
                if (!_instantiatedScrollPanels[i].InUse)
                {
                    panel = _instantiatedScrollPanels[i];

                    panel.InUse = true;
                    break;
                }
            }

            if (panel == null)
            {
                //Otherwise create a new one
                panel = new InstantiatedScrollPanel(z);
                _instantiatedScrollPanels.Add(panel);
            }

            panel.Z = z;

            panel.InUse = true;

            panel.Panel.SetActive(true);

            return panel.Panel;
        }

        /// <summary>
        /// Only the Panel child is deactivated. The prefab root above it stays active and keeps its
        /// sorting order until the next GetScrollPanel call.
        /// </summary>
        public static void ReleaseScrollPanel(GameObject panelGameObject)
        {

            for (var i = 0; i < _instantiatedScrollPanels.Count; i++)
            {
                var panel = _instantiatedScrollPanels[i];
                if (panel.Panel == panelGameObject)
                {
                    panel.InUse = false;
                    panel.Panel.SetActive(false);
                    break;
                }
            }

        }

        /// <summary>
        /// Runs on first access to the class. An object named Canvas UI must already be in the
        /// scene by then, or Canvas stays null and parenting to it fails.
        /// </summary>
        static FontCanvasFactory()
        {
            if (_instantiatedFonts == null)
                _instantiatedFonts = new List<InstantiatedFontCanvas>();
            if (_instantiatedScrollPanels == null)
                _instantiatedScrollPanels = new List<InstantiatedScrollPanel>();

            Canvas = GameObject.Find("Canvas UI");
        }

        /// <summary>
        /// Pairs a scroll-list prefab instance with its Panel child and mirrors Z into the root's
        /// Canvas sorting order.
        /// </summary>
        private sealed class InstantiatedScrollPanel
        {
            private GameObject _scrollListParent;

            private int _z;

            public bool InUse { get; set; }

            public GameObject Panel { get; private set; }

            /// <summary>
            /// Setting Z writes straight to the Canvas sortingOrder, so a higher value draws over a
            /// lower one within the same sorting layer.
            /// </summary>
            public int Z
            {
                get { return _z; }

                set
                {
                    _z = value;
                    _scrollListParent.GetComponent<Canvas>().sortingOrder = _z;
                }
            }

            //resources.load the prefab for a scroll list
            //send z down to get created with
            public InstantiatedScrollPanel(int z)
            {
                //spawn the panel from prefab
                _scrollListParent = Object.Instantiate(Resources.Load<GameObject>("UI/ScrollListCanvas"));
                // The prefab must have a child named Panel. Otherwise Find returns null and this
                // line throws.
                Panel = _scrollListParent.transform.Find("Panel").gameObject;

                Z = z;
            }

        }

        //Stores a single instance of a font canvas
        //What type of font it represents
        //How to retrieve text element from it
        //Whether it is in use or available for reuse
        private sealed class InstantiatedFontCanvas
        {
            /// <summary>
            /// The TextBlock prefab must carry Text, Canvas and Outline components on its root.
            /// SetFontSettings and GetFontCanvas read these cached references.
            /// </summary>
            public readonly UnityEngine.UI.Text TextUIElement;

            public readonly Canvas Canvas;

            public readonly GameObject GameObject;

            public readonly Outline Outline;

            /// <summary>
            /// Not readonly, so a pooled canvas can be reassigned to a different font type when it
            /// is reused.
            /// </summary>
            public GameFontType FontType;

            public bool InUse { get; set; }

            public InstantiatedFontCanvas(GameFontType fontType)
            {

                FontType = fontType;

                GameObject = Object.Instantiate(Resources.Load<GameObject>("UI/TextBlock"));
                TextUIElement = GameObject.GetComponent<UnityEngine.UI.Text>();
                Canvas = GameObject.GetComponent<Canvas>();
                Outline = GameObject.GetComponent<Outline>();
            }

        }


    }
}
