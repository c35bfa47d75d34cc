/*
 * Draws a 135 by 52 panel for the current target: its name, HP label, numbers and bar, up to seven
 * status effect icons, an AI type icon for enemies, and button hints for more info and for
 * choosing one or all targets. One SetTarget overload shows only a colored name, and the other
 * fills every row from a Battler. An enemy whose Id isn't in the scouted list has its stats
 * hidden: the numbers read "??", a full grey bar replaces the HP bar, and the AI icon stays off.
 * Both overloads call SetTargetingOptionButtons, whose flags the Visible setter also reads.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Player;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.HudBars;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Battle
{
	public class TargetInfoWindow
	{
		private Window _background;
		private TextBlock _targetName;
		private List<StatusEffectIcon> _statModifierIcons;
		private GameObject _enemyAIIcon;
		private TextBlock _hpBarLabel;
		private DoubleStatRow<Battler, string> _hpBarNumberLabel;
		private ShortHudBar<CharacterStats> _hpBar;
		private ShortHudBar<CharacterStats> _hpHiddenBar;
		/// <summary>
		/// Only the battler overload of SetTarget sets this flag. The Visible setter and the HP
		/// number lambdas read it later, so hidden stats stay hidden when visibility changes.
		/// </summary>
		private bool _hideStats;

		/// <summary>
		/// Holds one sprite per AI type, all built in the constructor, with AIType.None mapped to
		/// the missing-icon texture.
		/// </summary>
		private Dictionary<AIType, Sprite> _aiIconSprites;

		public bool Visible
		{
			get { return this._background.Visible; }
			set
			{
				this._background.Visible = value;
				this._targetName.Visible = value;
				this._enemyAIIcon.SetActive(value);

				for (var i = 0; i < this._statModifierIcons.Count; i++)
				{
					this._statModifierIcons[i].Visible = value;
				}

				this._hpBarLabel.Visible = value;
				this._hpBarNumberLabel.Visible = value;
				this._hpBar.Visible = value && !this._hideStats;
				this._hpHiddenBar.Visible = value && this._hideStats;
				this._moreInfoButton.Visible = value;
				// The option hints follow the flags from SetTargetingOptionButtons instead of
				// always turning on.
				this._targetOneOptionButton.Visible = value && this.ShowOneTargetOptionButton;
				this._targetAllOptionButton.Visible = value && this.ShowAllTargetOptionButton;
			}
		}

		private ButtonTooltip _moreInfoButton;
		private ButtonTooltip _targetOneOptionButton;
		private ButtonTooltip _targetAllOptionButton;

		public bool ShowAllTargetOptionButton { get; set; }

		public bool ShowOneTargetOptionButton { get; set; }

		public TargetInfoWindow(int x, int y, int z)
		{
			const int WINDOW_WIDTH = 135;
			const int WINDOW_HEIGHT = 52;

			// Subtracting 32501, and one more for the window, keeps the background behind the
			// parts drawn at z.
			var backgroundZ = z - 32501;
			this._background = new Window(string.Empty, backgroundZ - 1, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
			this._background.BackgroundOpacity = 225;
			this._background.ShowFrameAndBackground = true;
			this._background.UpdatePositionAndBounds(x, y, WINDOW_WIDTH, WINDOW_HEIGHT);

			// The hints sit 15 pixels above the bottom edge. More takes the right slot at x + 127,
			// and One and All share a left slot placed the width of More plus 6 pixels to its
			// left.
			var buttonTooltipY = y + WINDOW_HEIGHT - 15;

			_rightButtonTooltipX = x + WINDOW_WIDTH - 8;
			this._moreInfoButton = new ButtonTooltip(_rightButtonTooltipX, buttonTooltipY, z, GameButton.MoreInfo, "More", true);

			_leftButtonTooltipX = _rightButtonTooltipX - this._moreInfoButton.Width - 6;
			this._targetOneOptionButton = new ButtonTooltip(_leftButtonTooltipX, buttonTooltipY, z, GameButton.Right, "One", true);
			this._targetAllOptionButton = new ButtonTooltip(_leftButtonTooltipX, buttonTooltipY, z, GameButton.Left, "All", true);
			this._targetAllOptionButton.Visible = false;

			x += 8;
			y += 8;

			this._aiIconSprites = new Dictionary<AIType, Sprite>();
			var aiTexture = ResourceUtility.LoadTexture("Icons", "MissingIcon");
			this._aiIconSprites[AIType.None] = Sprite.Create(aiTexture,
				new Rect(0, 0, aiTexture.width, aiTexture.height), Vector2.zero, 16f);

			aiTexture = ResourceUtility.LoadTexture("Icons", "AI_Assassin");
			this._aiIconSprites[AIType.Assassin] = Sprite.Create(aiTexture,
				new Rect(0, 0, aiTexture.width, aiTexture.height), Vector2.zero, 16f);

			aiTexture = ResourceUtility.LoadTexture("Icons", "AI_Disabler");
			this._aiIconSprites[AIType.Disabler] = Sprite.Create(aiTexture,
				new Rect(0, 0, aiTexture.width, aiTexture.height), Vector2.zero, 16f);

			aiTexture = ResourceUtility.LoadTexture("Icons", "AI_Boss");
			this._aiIconSprites[AIType.Boss] = Sprite.Create(aiTexture,
				new Rect(0, 0, aiTexture.width, aiTexture.height), Vector2.zero, 16f);

			aiTexture = ResourceUtility.LoadTexture("Icons", "AI_Support");
			this._aiIconSprites[AIType.Support] = Sprite.Create(aiTexture,
				new Rect(0, 0, aiTexture.width, aiTexture.height), Vector2.zero, 16f);

			aiTexture = ResourceUtility.LoadTexture("Icons", "AI_Random");
			this._aiIconSprites[AIType.Random] = Sprite.Create(aiTexture,
				new Rect(0, 0, aiTexture.width, aiTexture.height), Vector2.zero, 16f);

			// With the window at x = 0, the inner x is 8, so the AI icon goes at 8 + 135 + 2 - 16
			// - w = 129 - w for a texture w pixels wide.
			this._enemyAIIcon = SpriteUtility.CreateSprite(x + WINDOW_WIDTH + 2 - 16 - this._aiIconSprites[AIType.None].texture.width,
				y - 2, z, this._aiIconSprites[AIType.None], "");

			this._targetName = new TextBlock(x, y, z, string.Empty, GameFont.GetColor(SystemColor.ColorKnockout));

			y += 17;
			const int BAR_WIDTH = 95;
			this._hpBarLabel = new TextBlock(x, y, z, "HP:", GameFont.GetColor(SystemColor.ColorCritical));
			// These lambdas read _hideStats whenever the row updates, so _hideStats must be set
			// before UpdateValue is called.
			this._hpBarNumberLabel = new DoubleStatRow<Battler, string>(x - 3, y - 6, string.Empty, a => this._hideStats ? "??" : a.BattlerStats.Hp.ToString(), a => this._hideStats ? "??" : a.BattlerStats.MaxHp.ToString(), 53, 53, HorizontalAlignment.Right, HorizontalAlignment.Right, zOffset: backgroundZ);
			// Neither bar has an owner yet, and SetTarget later supplies one through SetOwner.
			this._hpBar = new ShortHudBar<CharacterStats>(null, x + 11, y, z, BAR_WIDTH,
				a => a.Hp, a => a.MaxHp, new Color(0f, 0.84f, 0f, 1f));
			// Current and maximum are both 1, so this bar is always drawn full, in grey.
			this._hpHiddenBar = new ShortHudBar<CharacterStats>(null, x + 10, y, z, BAR_WIDTH, a => 1, a => 1,
				new Color(0.7f, 0.7f, 0.7f, 1f));

			this._statModifierIcons = new List<StatusEffectIcon>();
			this._statusEffectIconStartingX = x;
			// Status icons sit 19 pixels below the HP row, 11 pixels apart.
			this._statusEffectIconStartingY = y + 19;
			this._statusEffectIconSpacing = 11;
		}

		public void SetTarget(string name, SystemColor color, bool showTargetOptionButton, bool isAoeTargeting, bool isTargetingEnemies)
		{
			// For a name-only target, only the background and the name are shown, and every stat
			// row, icon and bar is hidden. Visible isn't set here, so nothing outside this method
			// and SetTargetingOptionButtons changes.
			this.SetTargetingOptionButtons(showTargetOptionButton, isAoeTargeting, isTargetingEnemies);

			this._background.Visible = true;
			this._targetName.Visible = true;
			this._targetName.SetText(name, color);
			this._enemyAIIcon.SetActive(false);
			this._statModifierIcons.ForEach(x => x.Visible = false);
			this._statModifierIcons.Clear();
			this._hpBarLabel.Visible = false;
			this._hpBarNumberLabel.Visible = false;
			this._hpBar.Visible = false;
			this._hpHiddenBar.Visible = false;
		}

		public void SetTarget(Battler battler, bool showTargetOptionButton, bool isAoeTargeting, bool isTargetingEnemies)
		{
			// Showing everything first uses the previous _hideStats for the bars. The bars are set
			// again below once the new value is known.
			this.Visible = true;
			this.SetTargetingOptionButtons(showTargetOptionButton, isAoeTargeting, isTargetingEnemies);

			// Stats are hidden only for enemies not yet scouted, so players and scouted enemies
			// show real values.
			this._hideStats = (battler as EnemyBattler) != null && !MainData.PlayerData.ScoutedEnemies.Contains(battler.Id);

			this._background.Visible = true;
			this._statModifierIcons.ForEach(x => x.Visible = false);
			this._statModifierIcons.Clear();

			var x = _statusEffectIconStartingX;
			// At most seven icons are shown, so the seventh sits 66 pixels right of the starting
			// x.
			for (var i = 0; i < battler.StatusEffectDisplays.Count && i < 7; ++i)
			{
				this._statModifierIcons.Add(battler.StatusEffectDisplays[i].TargetWindowIcon);
				this._statModifierIcons[this._statModifierIcons.Count - 1].SetPosition(x, this._statusEffectIconStartingY);
				this._statModifierIcons[this._statModifierIcons.Count - 1].Visible = true;
				x += this._statusEffectIconSpacing;
			}
			
			if (battler as EnemyBattler != null && !this._hideStats)
			{
				this._enemyAIIcon.SetActive(true);
				this._enemyAIIcon.GetComponent<SpriteRenderer>().sprite = this._aiIconSprites[((EnemyBattler)battler).AIType];
			}
			else
				this._enemyAIIcon.SetActive(false);
			
			this._hpBar.SetOwner(battler.BattlerStats);
			this._hpHiddenBar.SetOwner(battler.BattlerStats);

			this._hpHiddenBar.Visible = this._hideStats;
			this._hpBar.Visible = !this._hideStats;
			var minHpText = this._hideStats ? "??" : battler.BattlerStats.Hp.ToString();
			var maxHpText = this._hideStats ? "??" : battler.BattlerStats.MaxHp.ToString();
			
			WindowUtility.PadString($"{minHpText}/{maxHpText}", 23, false);
			// The row is filled using the _hideStats value just computed.
			this._hpBarNumberLabel.UpdateValue(battler);
			
			this._targetName.SetText(battler.Name, battler as EnemyBattler != null ? SystemColor.ColorCritical : SystemColor.ColorDefault);
		}

		private void SetTargetingOptionButtons(bool showTargetOptionButton, bool isAoeTargeting, bool isTargetingEnemies)
		{
			// More appears only when a single target is being chosen. All is offered when a choice
			// exists and one target is selected, and One when a choice exists and all are
			// selected, so at most one of the two shows.
			this._moreInfoButton.Visible = !isAoeTargeting;
			this.ShowAllTargetOptionButton =  showTargetOptionButton && !isAoeTargeting;
			this.ShowOneTargetOptionButton = showTargetOptionButton & isAoeTargeting;

			// When More is hidden, the option hint moves into the right slot that More would use.
			this._targetOneOptionButton.X = this._moreInfoButton.Visible ? _leftButtonTooltipX : this._rightButtonTooltipX;
			this._targetAllOptionButton.X = this._moreInfoButton.Visible ? _leftButtonTooltipX : this._rightButtonTooltipX;
			this._targetAllOptionButton.Visible = this.ShowAllTargetOptionButton;
			this._targetOneOptionButton.Visible = this.ShowOneTargetOptionButton;

			// Example: targeting enemies with a single target and a choice allowed shows More on
			// the right and All, bound to Left, in the left slot. Targeting allies swaps the two
			// direction buttons.
			this._targetAllOptionButton.ChangeButton(isTargetingEnemies ? GameButton.Left : GameButton.Right);
			this._targetOneOptionButton.ChangeButton(isTargetingEnemies ? GameButton.Right : GameButton.Left);
		}

		public void Dispose()
		{
			this._background.Dispose();
			this._targetName.Dispose();
			this._hpBarLabel.Dispose();
			this._hpBarNumberLabel.Dispose();
			this._hpBar.Dispose();
			this._hpHiddenBar.Dispose();
			// These are the status icons still listed from the last battler passed to SetTarget.
			this._statModifierIcons.ForEach(x => x.Dispose());
			UnityEngine.Object.Destroy(this._enemyAIIcon);
			this._moreInfoButton.Dispose();
			this._targetAllOptionButton.Dispose();
			this._targetOneOptionButton.Dispose();
		}

		/// <summary>
		/// Layout positions are computed once in the constructor and then reused by SetTarget and
		/// SetTargetingOptionButtons.
		/// </summary>
		private int _statusEffectIconStartingX;
		private int _statusEffectIconStartingY;
		private int _statusEffectIconSpacing;
		private int _leftButtonTooltipX;
		private int _rightButtonTooltipX;
	}
}
