/*
 * Runs a 30-second chat vote between two randomly paired options and applies the winner when time
 * runs out. The vote is shown as a HUD strip of icons, vote bars, command hints and a countdown.
 * The base StreamingPoll calls UpdateVotes each frame with new votes from first-time voters, and
 * this class tallies #A and #B there and refreshes the bars and the timer. When the base timer
 * expires, FinishPolling picks and applies an option and hides the UI. Dispose then tears down
 * every sprite and text block made in GenerateUISprites.
 */
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.HudBars;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;
using GameFont = Assets.Scripts.GameFont;
using Random = UnityEngine.Random;
using Text = UnityEngine.UI.Text;

namespace Assets.Libraries.Streaming.Polls
{
	public class BinarySelectionPoll : StreamingPoll
	{
		private GameObject _optionAIcon;
		private GameObject _optionBIcon;
		private IHudBar _optionABar;
		private IHudBar _optionBBar;
		private TextBlock _optionACommand;
		private TextBlock _optionBCommand;
		private TextBlock _optionAText;
		private TextBlock _optionBText;
		private TextBlock _timerText;
		private int _previousSecondsRemaining;
		private int _centerX;

		private BinaryPollOption _optionA;
		private BinaryPollOption _optionB;

		public override string[] Commands { get { return new string[] { "#A", "#B" }; } }

		protected override bool HasPollTimer { get { return true; } }
		protected override int PollDuration { get { return 30; } }

		public int OptionAVotes { get; private set; }
		public int OptionBVotes { get; private set; }
		public int TotalVotes { get { return OptionAVotes + OptionBVotes; } }

		/// <summary>
		/// The base constructor has already run, so _secondsRemaining holds PollDuration before the
		/// countdown text is built from SecondsRemaining.
		/// </summary>
		public BinarySelectionPoll()
		{
			GenerateUISprites();

			UpdateTimerText();
		}

		void GenerateUISprites()
		{
			var commandColor = GameFont.GetColor(SystemColor.Purple);
			var nameColor = GameFont.GetColor(SystemColor.ColorDefault);
			var fontType = GameFontType.OutlinedMenuText;

			const int BAR_WIDTH = 100;
			const int BAR_HEIGHT = 24;
			const int TEXT_BAR_SPACING = 4;
			const int COMMAND_Y_OFFSET = -3;
			const int NAME_Y_OFFSET = 15;
			const int ICON_WIDTH = 16;
			const int ICON_BAR_SPACING = 2;
			const int TIMER_WIDTH = 20;
			const int RENDER_ORDER = 32491;

			// Worked numbers: currentX starts at 160 - 16 - 100 - 10 - 2 = 32 and boxY at 216, so
			// command text sits at y 213 and names at y 231. The A icon is at x 32, the A bar at
			// 48, the timer is centered on 162 and the B bar starts at 168.
			int currentX = 160 - ICON_WIDTH - BAR_WIDTH - (TIMER_WIDTH / 2) - ICON_BAR_SPACING;
			int boxY = 240 - BAR_HEIGHT;
			int commandY = boxY + COMMAND_Y_OFFSET;
			int nameY = boxY + NAME_Y_OFFSET;

			var options = BinaryPollOptionFactory.GetRandomOptionPair();
			_optionA = options[0];
			_optionB = options[1];

			// Option A icon
			_optionAIcon = SpriteUtility.CreateSprite(currentX, boxY, _optionA.IconTexture, _optionA.IconRect, RENDER_ORDER);
			currentX += ICON_WIDTH;

			// Option A bar
			_optionABar = new TallHudBar<BinarySelectionPoll>(this, currentX, boxY, RENDER_ORDER, BAR_WIDTH, o => o.OptionAVotes, o => o.TotalVotes, GameFont.GetColor(SystemColor.Highlight), false);

			_optionACommand = new TextBlock(currentX + TEXT_BAR_SPACING, commandY, RENDER_ORDER, Commands[0], commandColor, fontType);
			_optionAText = new TextBlock(currentX + TEXT_BAR_SPACING, nameY, RENDER_ORDER, _optionA.Name, nameColor, fontType);
			currentX += BAR_WIDTH;
			_centerX = currentX + TIMER_WIDTH / 2 + TEXT_BAR_SPACING;

			_timerText = new TextBlock(s => _centerX - GameFont.MeasureStringWidth(s, GameFontType.FloatingText, false) / 2, boxY + TEXT_BAR_SPACING, RENDER_ORDER, SecondsRemaining.ToString(), GameFont.GetColor(SystemColor.Purple), GameFontType.FloatingText);

			currentX += TIMER_WIDTH;

			// Option B bar
			_optionBBar = new TallHudBar<BinarySelectionPoll>(this, currentX, boxY, RENDER_ORDER, BAR_WIDTH, o => o.OptionBVotes, o => o.TotalVotes, GameFont.GetColor(SystemColor.Highlight), false);
			currentX += BAR_WIDTH + TEXT_BAR_SPACING;
			// These lambdas capture the variable currentX, not its present value, so they
			// right-align against whatever currentX holds when TextBlock evaluates them. The line
			// below then adds ICON_BAR_SPACING to it.
			_optionBCommand = new TextBlock(s => currentX - GameFont.MeasureStringWidth(s, fontType, false), commandY, RENDER_ORDER, Commands[1], commandColor, fontType);
			_optionBText = new TextBlock(s => currentX - GameFont.MeasureStringWidth(s, fontType, false), nameY, RENDER_ORDER, _optionB.Name, nameColor, fontType);
			currentX += ICON_BAR_SPACING;

			// Option B Icon
			_optionBIcon = SpriteUtility.CreateSprite(currentX, boxY, _optionB.IconTexture, _optionB.IconRect, RENDER_ORDER);
		}

		protected override void FinishPolling()
		{
			base.FinishPolling();

			// The higher count wins, and a tie, including zero to zero, is settled by a coin flip;
			// for example, 3 to 3 applies A or B with equal chance.
			var selectedOption = OptionAVotes > OptionBVotes ? _optionA : OptionBVotes > OptionAVotes ? _optionB : Random.Range(0, 2) == 0 ? _optionA : _optionB;
			selectedOption.Apply();

			// Clearing ShowUI makes the manager dispose this poll at once instead of keeping it as
			// an inactive display.
			ShowUI = false;
		}

		void UpdateTimerText()
		{
			_timerText.SetText(SecondsRemaining.ToString());
		}

		protected override void UpdateVotes(List<StreamingPollEntry> newVotes)
		{
			base.UpdateVotes(newVotes);

			for (int i = 0; i < newVotes.Count; i++)
			{
				// Only exact matches count. The base class has already dropped repeat voters, so
				// each viewer adds at most one vote for the whole poll.
				if (newVotes[i].Vote == "#A")
				{
					OptionAVotes++;
				}
				else if (newVotes[i].Vote == "#B")
				{
					OptionBVotes++;
				}
			}

			_timerText.Update();

			// The text is rebuilt only when the whole-second value changes, since SecondsRemaining
			// is a ceiling; for example, 29.9 and 29.1 both show 30.
			if (_previousSecondsRemaining != SecondsRemaining)
			{
				UpdateTimerText();
			}

			_previousSecondsRemaining = SecondsRemaining;

			_optionABar.Update();
			_optionBBar.Update();
		}

		public override void Dispose()
		{
			base.Dispose();

			Object.Destroy(_optionAIcon);
			Object.Destroy(_optionBIcon);
			_optionABar.Dispose();
			_optionBBar.Dispose();
			_optionAText.Dispose();
			_optionBText.Dispose();
			_optionACommand.Dispose();
			_optionBCommand.Dispose();
			_timerText.Dispose();
		}
	}
}
