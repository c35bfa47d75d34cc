/*
 * Draws a selection cursor from eight windowskin tiles, four edge strips and four corners,
 * parented to a given object one sort step above parentZ. SetBounds widens the given rectangle by
 * 24 and passes it to every piece, and their layout functions place the right-hand pieces 28
 * pixels in from that widened edge. Visible and Dispose act on all pieces together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
	public class WindowCursor
	{
		private List<WindowSprite> _sprites;

		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				_sprites.ForEach(x => x.Visible = value);
			}
		}

		private bool _visible;

		public WindowCursor(GameObject parent, int parentZ)
		{
			var windowskin = ResourceUtility.LoadTexture("System", "system3");
			_sprites = new List<WindowSprite>
			{
				new WindowSprite("Cursor 1 border up", parent, windowskin, new Rect(9 * 8, 9 * 8, 16, 8), parentZ + 1, (x, y, width, height) => new Rect(8, 0, width - 8 * 4, 8)),
				new WindowSprite("Cursor 1 border down", parent, windowskin, new Rect(9 * 8, 6 * 8, 16, 8), parentZ + 1, (x, y, width, height) => new Rect(8, height - 8, width - 8 * 4.5f, 8)),
				new WindowSprite("Cursor 1 border left", parent, windowskin, new Rect(8 * 8, 7 * 8, 8, 16), parentZ + 1, (x, y, width, height) => new Rect(0, 1 * 8, 8, height - 16)),
				new WindowSprite("Cursor 1 border right", parent, windowskin, new Rect(11 * 8, 7 * 8, 8, 16), parentZ + 1, (x, y, width, height) => new Rect(width - 3.5f * 8, 1 * 8, 8, height - 16)),
				new WindowSprite("Cursor 1 upper left corner", parent, windowskin, new Rect(8 * 8, 9 * 8, 8, 8), parentZ + 1, (x, y, width, height) => new Rect(0, 0, 8, 8)),
				new WindowSprite("Cursor 1 upper right corner", parent, windowskin, new Rect(11 * 8, 9 * 8, 8, 8), parentZ + 1, (x, y, width, height) => new Rect(width - 3.5f * 8, 0, 8, 8)),
				new WindowSprite("Cursor 1 lower left corner", parent, windowskin, new Rect(8 * 8, 6 * 8, 8, 8), parentZ + 1, (x, y, width, height) => new Rect(0, height - 8, 8, 8)),
				new WindowSprite("Cursor 1 lower right corner", parent, windowskin, new Rect(11 * 8, 6 * 8, 8, 8), parentZ + 1, (x, y, width, height) => new Rect(width - 3.5f * 8, height - 8, 8, 8)),
			};

			// The sprites are created inactive, so this assignment is what shows them.
			Visible = true;
		}

		public void SetBounds(int x, int y, int width, int height)
		{
			// Example: width 100 becomes 124, so the right border and corners sit at x = 96, the
			// top strip runs from x = 8 for 92 pixels, and the bottom strip runs for 88.
			width += 24;
			_sprites.ForEach(s => s.UpdatePositionAndBounds(x, y, width, height));
		}

		public void Dispose()
		{
			_sprites.ForEach(x => x.Destroy());
		}
	}
}
