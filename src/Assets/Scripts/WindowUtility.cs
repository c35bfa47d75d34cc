/*
 * Fixed-width string padding for text windows, plus word wrapping by measured font width with
 * optional padding to a fixed number of lines.
 */
using Assets.Scripts.Text;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Assets.Scripts
{
	public class WindowUtility
	{
		public static string PadString(string text, int length, bool leftAlignLabel)
		{
			string spaces = "";
			for (int i = 0; i < length; i++)
			{
				spaces += " ";
			}

			if (leftAlignLabel)
			{
				// Pads with length spaces, then cuts. ("ab", 5, left) gives "ab   ", and ("ab", 5,
				// right) gives "   ab". Longer text keeps its first or last length characters
				// respectively.
				return (leftAlignLabel ? text + spaces : spaces + text).Substring(0, length);
			}
			else
			{
				string rightAlignedText = spaces + text;
				return rightAlignedText.Substring(rightAlignedText.Length - length, length);
			}
		}

		public static string PadCenterOfString(string prefix, string suffix, int length)
		{
			string spaces = "";
			for (int i = 0; i < length; i++)
			{
				spaces += " ";
			}
			string paddedSuffix = "   " + suffix;
			// The suffix takes the last three columns, right-aligned, and the prefix is padded or
			// cut to fill the rest. ("Potion", "12", 10) gives "Potion  12". The length must be at
			// least 3.
			return (prefix + spaces).Substring(0, length - 3) + paddedSuffix.Substring(paddedSuffix.Length - 3, 3);
		}

		public static string[] SplitStringIntoLines(string text, GameFontType font, int width, int fixedLineAmount)
		{
			List<string> lines = new List<string>();
			if (text == null)
			{
				text = string.Empty;
			}
			// Splits on single spaces, so repeated spaces give empty words that still add a
			// space's width.
			List<string> wordList = string.IsNullOrWhiteSpace(text) ? new List<string>() : text.Split(' ').ToList();

			int lineWidth = 0;
			int spaceSize = GameFont.MeasureStringWidth(" ", font);
			StringBuilder lineString = new StringBuilder();
			StringBuilder wordString = new StringBuilder();

			while (wordList.Count > 0)
			{
				wordString.Clear();
				wordString.Append(wordList[0]);
				int wordWidth = GameFont.MeasureStringWidth(wordString.ToString(), font);

				// start a new line when the word would overflow the current one
				if (lineWidth + wordWidth > width)
				{
					lineWidth = 0;
					lines.Add(lineString.ToString());
					lineString.Clear();
				}

				// The width includes a trailing space after each word, so the fit test counts the
				// space after the previous word but not one after the new word.
				lineWidth += wordWidth + spaceSize;
				lineString.Append(wordList[0]);
				wordList.RemoveAt(0);
				if (wordList.Count == 0)
				{
					lines.Add(lineString.ToString());
				}
				else
				{
					lineString.Append(' ');
				}
			}

			// Pads with empty lines up to fixedLineAmount but never cuts longer output.
			for (int i = lines.Count; i < fixedLineAmount; i++)
			{
				lines.Add(string.Empty);
			}


			return lines.ToArray();
		}
	}
}
