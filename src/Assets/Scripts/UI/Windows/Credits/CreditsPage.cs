/*
 * Builds one full-screen credits page: an optional centered title, one column per view model
 * spread across the intended screen width, and an optional black backing sprite, all faded as one.
 * The constructor creates every section, sums the heights of the sections that follow normal flow
 * to center each column vertically, then starts a fade-in on a ColorAdjuster. Update must be
 * called each frame while a fade runs; it advances the adjuster and pushes its alpha to the title,
 * the columns and the backing. When a fade-out ends at zero alpha the page disposes itself, so
 * callers can watch Disposed.
 */
using System.Collections.Generic;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.ViewModels.Credits;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Credits
{
	public class CreditsPage
	{
		public const GameFontType HeaderFont = GameFontType.MenuHeader;
		public static Color HeaderColor { get { return new Color(255 / 255f, 255 / 255f, 255 / 255f, 1); } }

		public const GameFontType NameFont = GameFontType.ChatText;
		public static Color NameColor { get { return new Color(255 / 255f, 255 / 255f, 255 / 255f, 1); } }

		public const int SpacingAfterHeader = 2;
		public const int SpacingAfterSection = 14;
		public const int RowHeight = 16;

		TextBlock _overallHeader;

		List<CreditsColumn> _columns;

		ColorAdjuster _colorAdjuster;

		public const float DefaultFadeInTime = 3f;
		public const float DefaultFadeOutTime = 2.75f;

		public bool Disposed { get; private set; }

		GameObject _backgroundAlpha;
		SpriteRenderer _backgroundAlphaSpriteRenderer;

		public CreditsPage(CreditsColumnViewModel[] columns, float fadeInTime, bool centerVertically = true, string overallHeader = "", bool showAlphaLayer = true)
		{
			var ModuleDepth = 32500;

			if (!string.IsNullOrWhiteSpace(overallHeader))
			{
				_overallHeader = new TextBlock(
					(s) => GameScreen.IntendedScreenWidth / 2 - GameFont.MeasureStringWidth(s, GameFontType.MenuHeader, false) / 2,
					0,
					ModuleDepth,
					overallHeader,
					HeaderColor,
					GameFontType.MenuHeader);
			}

			// Integer division: a width of 640 split over 3 columns gives 213 each, leaving 1
			// pixel unused; an empty array throws DivideByZeroException.
			int columnWidth = GameScreen.IntendedScreenWidth / columns.Length;
			// Reserves 18 pixels under the title before the first section.
			var top = _overallHeader == null ? 0 : 18;

			if (showAlphaLayer)
			{
				_backgroundAlpha = TransitionManager.CreateAlphaWindow(
					GameScreen.MinPossibleScreenX,
					0,
					GameScreen.MaxPossibleWidth,
					GameScreen.IntendedScreenHeight,
					new Color(0, 0, 0, 1),
					ModuleDepth - 1
					);
				_backgroundAlphaSpriteRenderer = _backgroundAlpha.GetComponent<SpriteRenderer>();
			}

			var x = 0;

			_columns = new List<CreditsColumn>();

			for (int i = 0; i < columns.Length; i++)
			{
				var totalColumnHeight = 0;

				var sections = new List<CreditsSection>();

				for (int j = 0; j < columns[i].Sections.Length; j++)
				{
					var sectionVM = columns[i].Sections[j];

					var section = new CreditsSection(
						x: sectionVM.FullWidth ? 0 : x,
						y: 0,
						z: ModuleDepth,
						width: sectionVM.FullWidth ? GameScreen.IntendedScreenWidth : columnWidth,
						lines: sectionVM.Lines,
						header: sectionVM.Header,
						rowHeight: sectionVM.RowHeight,
						alignment: sectionVM.Alignment);
					sections.Add(section);

					// Only sections with no corner alignment count toward the centering height,
					// because corner-aligned sections place themselves at screen edges; spacing is
					// added only when another section follows.
					if (sectionVM.Alignment == CreditsAlignment.None)
					{
						totalColumnHeight += sections[sections.Count - 1].Height;

						if (j + 1 < columns[i].Sections.Length)
							totalColumnHeight += SpacingAfterSection;
					}
				}

				// With a screen height of 240, top 18 and total 100: y = 120 - 59 = 61, then 79
				// after adding top, and the title sits at 61.
				var y = centerVertically ? (GameScreen.IntendedScreenHeight / 2) - (top + totalColumnHeight) / 2 : 0;

				// reposition
				y += top;

				// Every column overwrites the title's Y, so the last column's height decides where
				// the title sits.
				if (_overallHeader != null && centerVertically)
					_overallHeader.Y = y - top;

				_columns.Add(new CreditsColumn(y, sections));

				x += columnWidth;
			}

			_colorAdjuster = new ColorAdjuster();

			// Snaps to transparent with zero duration so the page starts invisible; only alpha is
			// read from this color.
			_colorAdjuster.SetColor(new Color(0, 0, 0, 0), duration: 0);
			_colorAdjuster.SetColor(new Color(0, 0, 0, 1), duration: fadeInTime);

			// Applies the starting alpha at once so nothing shows fully opaque before the first
			// Update.
			UpdateOpacity();
		}

		public void FadeOut(float duration = DefaultFadeOutTime)
		{
			_colorAdjuster.SetColor(new Color(0, 0, 0, 0), duration: duration);
		}

		void UpdateOpacity()
		{
			// Alpha in 0..1 becomes 0..255, truncated: 0.5 gives 127.
			var opacity = (int)(_colorAdjuster.CurrentColor.a * 255);

			if (_overallHeader != null)
				_overallHeader.Opacity = opacity;

			for (int i = 0; i < _columns.Count; i++)
			{
				_columns[i].Opacity = opacity;
			}

			if (_backgroundAlpha != null)
			{
				_backgroundAlphaSpriteRenderer.color = new Color(0, 0, 0, _colorAdjuster.CurrentColor.a);
			}

			// Requires the adjuster to be idle, so a zero alpha in the middle of a fade does not
			// end the page.
			if (opacity <= 0 && !_colorAdjuster.IsChangingColor)
				Dispose();
		}

		public void Update()
		{
			// Once a fade finishes, opacity is not reapplied until FadeOut starts a new change.
			if (!_colorAdjuster.IsChangingColor)
				return;

			_colorAdjuster.Update();

			UpdateOpacity();
		}

		public void Dispose()
		{
			// UpdateOpacity may already have called this, so later calls return early.
			if (Disposed)
				return;

			Disposed = true;

			_columns.ForEach(x => x.Dispose());

			if (_overallHeader != null)
				_overallHeader.Dispose();

			if (_backgroundAlpha != null)
			{
				_backgroundAlphaSpriteRenderer = null;
				GameObject.Destroy(_backgroundAlpha);					
			}
		}
	}
}
