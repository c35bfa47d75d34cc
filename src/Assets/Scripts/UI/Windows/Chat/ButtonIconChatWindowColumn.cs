/*
 * Shows a controller button icon inline in chat text; the icon is built hidden, its width becomes
 * the column's width, and it appears once the chat's reveal index reaches this column's character
 * position.
 */
using Assets.Scripts.Input;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Chat
{
	public class ButtonIconChatWindowColumn : ChatWindowColumn
	{
		private ButtonTooltip _buttonIcon;
		private readonly int _width;
		public override int Width => _width;

		public ButtonIconChatWindowColumn(int x, int y, int z, int charIndex, GameButton button) :  base (x, y, z, charIndex, charIndex)
		{
			// A Null button is logged and replaced with Action, so an icon is always built.
			if (button == GameButton.Null)
			{
				Logging.LogError("INVALID BUTTON");
				button = GameButton.Action;
			}
			_buttonIcon = new ButtonTooltip(x, (y - 2), z, button, string.Empty);
			_width = _buttonIcon.IconWidth;
			_buttonIcon.Visible = false;
		}

		public override void Update(int currentCharIndex)
		{
			base.Update(currentCharIndex);
			if (currentCharIndex >= CharStartIndex)
			{
				_buttonIcon.Visible = true;
			}
		}

		public override void Dispose()
		{
			_buttonIcon.Dispose();
		}
	}
}
