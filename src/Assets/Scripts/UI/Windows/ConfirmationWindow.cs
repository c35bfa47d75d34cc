/*
 * Builds a modal dialog centred on (160, 120). It shows up to five localized message lines and
 * either Yes/No or a single OK option, with an optional darkened overlay behind it. The dialog
 * starts hidden. The caller calls Show, then Update every frame until HasResult is true, then
 * reads Result and finally calls Dispose. Up and Down move between Yes and No. Action returns true
 * when the first option is selected, and Cancel always returns false. Once a result exists, the
 * window hides itself and ignores input until Show is called again, which clears the result so the
 * same instance can be reused.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.UI.Controls;
using System;
using Assets.Scripts.Text;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
    public class ConfirmationWindow
    {
        private Window _window;
        private GameObject _backgroundAlpha;
        private TextBlock _textLine1;
        private TextBlock _textLine2;
        private TextBlock _textLine3;
        private TextBlock _textLine4;
        private TextBlock _textLine5;
        private TextBlock _yesOption;
        private TextBlock _noOption;
        private int _selectionIndex;
        private bool _defaultSelectionIsNo;

        public bool HasResult { get; private set; }
        public bool Result { get; private set; }

        public ConfirmationWindow(string[] messageLines, string[][] messageParameters = null, int z = 32581, 
            bool defaultSelectionIsNo = false, bool onlyOkOption = false, bool centerOptions = false, bool showAlpha = true)
        {
            _defaultSelectionIsNo = defaultSelectionIsNo;

            if (showAlpha)
            {
                // The overlay is black at 75% alpha, spans the full possible screen width and is
                // 240 pixels tall. It is drawn at z, and everything else is drawn above it.
                _backgroundAlpha = TransitionManager.CreateAlphaWindow(GameScreen.MinPossibleScreenX, 0, GameScreen.MaxPossibleWidth, 240, new Color(0, 0, 0, 0.75f), z);
            }

            z = z + 1;
            
            int textYInterval = 11;

            // Width depends only on the first message line. An empty messageLines array throws
            // here.
            int messageWidth = GameFont.MeasureStringWidth(messageLines[0], true);

            int padding = 4;

            // For example, a measured width of 150 gives 150 + 32 = 182, which is inside the 120
            // to 240 clamp. That gives x = 160 - 91 = 69.
            int width = Mathf.Clamp(messageWidth + (padding * 8), 120, 240);
            int x = 160 - width/2;

            // Height is 15 plus 11 per message line plus 11 per option row. For example, 2 lines
            // with Yes/No give 11 + 4 + 22 + 22 = 59, so y = 120 - 29 = 91.
            int height = 11 + padding + (textYInterval * messageLines.Length) + (textYInterval * (onlyOkOption ? 1 : 2));
            int y = 120 - (height/2);

            _window = new Window("Confirmation Window", z - 32501, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
            _window.ShowFrameAndBackground = true;
            _window.BackgroundOpacity = 255;
            _window.UpdatePositionAndBounds(x, y, width, height);
            _window.Visible = true;

            int leftEdgeX = x;

            // Content is inset 8 pixels and drawn one layer above the window.
            x += 8;
            y += 8;
            z += 1;

            // Only the first five lines get a TextBlock, but every line still adds to the height.
            if (messageLines.Length > 0)
                _textLine1 = CreateMessageLine(0, messageLines, messageParameters, textYInterval, x, ref y, z);

            if (messageLines.Length > 1)
                _textLine2 = CreateMessageLine(1, messageLines, messageParameters, textYInterval, x, ref y, z);

            if (messageLines.Length > 2)
                _textLine3 = CreateMessageLine(2, messageLines, messageParameters, textYInterval, x, ref y, z);
            
            if (messageLines.Length > 3)
                _textLine4 = CreateMessageLine(3, messageLines, messageParameters, textYInterval, x, ref y, z);

            if (messageLines.Length > 4)
                _textLine5 = CreateMessageLine(4, messageLines, messageParameters, textYInterval, x, ref y, z);

            y += padding;

            if (onlyOkOption)
            {
                // The position function either centres the option on x 160 or right-aligns it 8
                // pixels inside the window. For example, leftEdgeX 69, width 182 and a label width
                // of 18 give 69 + 182 - 8 - 18 = 225. OK is stored as the Yes option, so choosing
                // it gives a true Result.
                _yesOption = new TextBlock(s => centerOptions ? 160 - (GameFont.MeasureStringWidth(s, false) / 2) : leftEdgeX + width - 8 - GameFont.MeasureStringWidth(s, false), y, z, "OK");
                y += textYInterval;
            }
            else
            {
                _yesOption = new TextBlock(s => centerOptions ? 160 - (GameFont.MeasureStringWidth(s, false) / 2) : leftEdgeX + width - 8 - GameFont.MeasureStringWidth(s, false), y, z, "Yes");
                y += textYInterval;
                // No sits one row below Yes, using the same alignment rule.
                _noOption = new TextBlock(s => centerOptions ? 160 - (GameFont.MeasureStringWidth(s, false) / 2) : leftEdgeX + width - 8 - GameFont.MeasureStringWidth(s, false), y, z, "No");
            }

            SetVisible(false);
        }

        private TextBlock CreateMessageLine(int index, string[] messageLines, string[][] messageParameters, int rowHeight, int x, ref int y, int z)
        {
            // When messageParameters is not null, it must have an entry at every index used, but
            // that entry may itself be null.
            string[] parameters = messageParameters != null && messageParameters[index] != null ? messageParameters[index] : null;
            string text = Text.Localization.Localize(messageLines[index], parameters);
            y += rowHeight;
            // y is passed by ref and advanced, so each line lands one row below the last. The text
            // is already localized here, so it is marked DoNotLocalize.
            return new TextBlock(x, y - rowHeight, z, text) { DoNotLocalize = true };
        }

        public void Show()
        {
            HasResult = false;
            // A default of No only applies when a No option exists; with only OK, the selection is
            // always index 0.
            _selectionIndex = _defaultSelectionIsNo && _noOption != null ? 1 : 0;
            _yesOption.SetColor(GameFont.GetColor(_selectionIndex == 0 ? SystemColor.Highlight : SystemColor.ColorDefault));
            
            if (_noOption != null)
                _noOption.SetColor(GameFont.GetColor(_selectionIndex == 1 ? SystemColor.Highlight : SystemColor.ColorDefault));

            SetVisible(true);
        }

        private void SetVisible(bool value)
        {
            if (_backgroundAlpha != null)
                _backgroundAlpha.SetActive(value);

            _yesOption.Visible = value;

            if (_noOption != null)
                _noOption.Visible = value;

            if (_textLine1 != null)
                _textLine1.Visible = value;

            if (_textLine2 != null)
                _textLine2.Visible = value;

            if (_textLine3 != null)
                _textLine3.Visible = value;

            if (_textLine4 != null)
                _textLine4.Visible = value;

            if (_textLine5 != null)
                _textLine5.Visible = value;

            _window.Visible = value;
        }

        public void Update()
        {
            if (HasResult)
                return;

            // Only one input is handled per frame, in the order Up, Down, Cancel, Action. Up and
            // Down only act when they would change the selection, and they do nothing when only OK
            // is shown.
            if (_noOption != null && GameInput.Instance.IsTriggered(GameButton.Up) && _selectionIndex == 1)
            {
                _selectionIndex = 0;
                _yesOption.SetColor(GameFont.GetColor(SystemColor.Highlight));
                _noOption.SetColor(GameFont.GetColor(SystemColor.ColorDefault));
                Audio.SoundEffects.PlayCursor();
            }
            else if (_noOption != null && GameInput.Instance.IsTriggered(GameButton.Down) && _selectionIndex == 0)
            {
                _selectionIndex = 1;
                _yesOption.SetColor(GameFont.GetColor(SystemColor.ColorDefault));
                _noOption.SetColor(GameFont.GetColor(SystemColor.Highlight));
                Audio.SoundEffects.PlayCursor();
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                // Cancel always produces false, even in the OK-only form.
                HasResult = true;
                Result = false;
                Audio.SoundEffects.PlayCancel();
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                HasResult = true;
                Result = _selectionIndex == 0;
                Audio.SoundEffects.PlayDecision();
            }

            // Hiding here, together with the HasResult check at the top, freezes the dialog until
            // the next Show.
            if (HasResult)
                SetVisible(false);
        }

        public void Dispose()
        {
            // Dispose does not hide anything first. It releases the window, the options, the
            // lines, and the overlay if one was created.
            _window.Dispose();

            if (_noOption != null)
                _noOption.Dispose();

            _yesOption.Dispose();

            if (_textLine1 != null)
                _textLine1.Dispose();

            if (_textLine2 != null)
                _textLine2.Dispose();

            if (_textLine3 != null)
                _textLine3.Dispose();

            if (_textLine4 != null)
                _textLine4.Dispose();

            if (_textLine5 != null)
                _textLine5.Dispose();

            if (_backgroundAlpha != null)
                UnityEngine.Object.Destroy(_backgroundAlpha);
        }
    }
}
