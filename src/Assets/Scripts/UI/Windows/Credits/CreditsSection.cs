/*
 * Creates the text blocks for one credits section, an optional header followed by one line per
 * entry, and places them by alignment: centered within the given span when alignment is None, or
 * pinned near the upper-left or lower-right screen corner. Height records the vertical extent that
 * the page uses to center columns. Setting Y restacks the header and lines from a new top with the
 * same spacing as the constructor, and setting Opacity passes the value to every block.
 */
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.ViewModels.Credits;
using System.Collections.Generic;

namespace Assets.Scripts.UI.Windows.Credits
{
	public class CreditsSection
	{
		TextBlock _header;
		List<TextBlock> _lines;

		int _opacity;
		int _rowHeight;
		int _y;

		public int Height { get; private set; }

		public int Opacity
		{
			get
			{
				return _opacity;
			}
			set
			{
				_opacity = value;

				if (_header != null)
					_header.Opacity = value;

				for (int i = 0; i < _lines.Count; i++)
				{
					_lines[i].Opacity = value;
				}
			}
		}

		public CreditsAlignment Alignment { get; private set; }

		public int Y
		{
			get
			{
				return _y;
			}
			// Moves blocks only vertically; the X positions chosen in the constructor are kept.
			set
			{
				_y = value;

				var y = _y;

				if (_header != null)
				{
					_header.Y = y;
					y += _rowHeight;
					y += CreditsPage.SpacingAfterHeader;
				}

				for (int i = 0; i < _lines.Count; i++)
				{
					_lines[i].Y = y;
					y += _rowHeight;
				}
			}
		}

		public CreditsSection(
			int x,
			int y,
			int z,
			int width,
			string[] lines,
			string header,
			int rowHeight,
			CreditsAlignment alignment)
		{
			_rowHeight = rowHeight;

			Alignment = alignment;

			var margin = 4;

			// Corner alignments ignore the y argument and sit 4 pixels from the screen edge.
			if (alignment == CreditsAlignment.UpperLeft)
				y = margin;
			else if (alignment == CreditsAlignment.BottomRight)
			{
				// With a screen height of 240 and 3 lines of 16: y = 240 - 48 - 4 = 188.
				y = GameScreen.IntendedScreenHeight - lines.Length * rowHeight - margin;
			}

			var originalY = y;

			if (!string.IsNullOrEmpty(header))
			{
				// Corner alignments use the screen bounds rather than the given x and width; text
				// widths are measured in the font each block is drawn with.
				var x2 =
					alignment == CreditsAlignment.UpperLeft ? GameScreen.MinScreenX + margin :
					alignment == CreditsAlignment.None ? x + width / 2 - GameFont.MeasureStringWidth(header, GameFontType.MenuHeader, true) / 2 :
					GameScreen.MaxScreenX - GameFont.MeasureStringWidth(header, GameFontType.MenuHeader, true) - margin;

				_header = new TextBlock(
					x2,
					y,
					z,
					header,
					CreditsPage.HeaderColor,
					CreditsPage.HeaderFont);

				y += _rowHeight;
				y += CreditsPage.SpacingAfterHeader;
			}

			_lines = new List<TextBlock>();

			for (int i = 0; i < lines.Length; i++)
			{
				var x3 =
					alignment == CreditsAlignment.UpperLeft ? GameScreen.MinScreenX + margin :
					alignment == CreditsAlignment.None ? x + width / 2 - GameFont.MeasureStringWidth(lines[i], GameFontType.ChatText, true) / 2 :
					GameScreen.MaxScreenX - GameFont.MeasureStringWidth(lines[i], GameFontType.ChatText, true) - margin;

				_lines.Add(new TextBlock(
					x3,
					y,
					z,
					lines[i],
					CreditsPage.NameColor,
					CreditsPage.NameFont));

				y += _rowHeight;
			}

			// A header and 3 lines at row height 16 give 16 + 2 + 48 = 66.
			Height = y - originalY;
		}

		public void Dispose()
		{
			if (_header != null)
				_header.Dispose();

			_lines.ForEach(x => x.Dispose());
		}
	}
}
