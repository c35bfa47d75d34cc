/*
 * A message window for battle. SetText clears the window, shows it and sets the text.
 * WaitForPlayerConfirmation then turns on Active and the pause arrow. While Active, pressing
 * Action in Update hides the window and turns both off again.
 */
#region

using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Controls;
using UnityEngine;

#endregion

namespace Assets.Scripts.UI.Windows.Battle
{
    public class BattleTextWindow : Window
    {
        private TextBlock _text;

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                _text.Visible = value;
            }
        }

        public BattleTextWindow(int x, int y, int width, int height, int zOffset) : base("Battle Text Window", zOffset,
            WindowCorner.Bejeweled,
            WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled)
        {
            ShowPauseArrow = false;
            ShowFrameAndBackground = true;

            // The text is inset 12 by 9 and drawn one layer above the window's z of 32501 plus the
            // offset.
            _text = new TextBlock(x + 8 + 4, y + 8 + 1, 32501 + zOffset + 1, string.Empty,
                GameFont.GetColor(SystemColor.ColorDefault), GameFontType.ChatText);

            UpdatePositionAndBounds(x, y, width, height);
        }

        public void WaitForPlayerConfirmation()
        {
            Active = true;
            ShowPauseArrow = true;
        }

        public void SetText(string text, SystemColor color = SystemColor.ColorDefault)
        {
            // The window is cleared first so that earlier content does not stay.
            Clear(false);
            Visible = true;
            _text.SetText(text, color);
        }

        public override void Update()
        {
            base.Update();

            // Without an earlier WaitForPlayerConfirmation, Action is ignored and the text stays
            // shown.
            if (Active && GameInput.Instance.IsTriggered(GameButton.Action))
            {
                Active = false;
                ShowPauseArrow = false;
                Visible = false;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _text.Dispose();
        }
    }
}
