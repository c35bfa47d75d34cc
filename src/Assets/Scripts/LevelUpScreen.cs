/*
 * Shows the level-up screen for each actor that leveled up, one at a time, and lets the player
 * spread allocations across four stats before committing them. The constructor queues the actors
 * sorted by base class id. Start then builds the shared text, one hidden portrait per queued actor
 * in the same order, and the four stat columns, and NextActor pops the first actor and its
 * portrait. Update runs a staged fade-in (backdrop and portrait, then header, then level details)
 * before it accepts input. Confirming through the window applies the changes and moves to the next
 * actor or closes the scene.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts {
	public class LevelUpScreen : GameScene {
		/// <summary>
		/// Actor being edited; NextActor takes it from the front of _queuedActors.
		/// </summary>
		private GameActor _currentActor;
		/// <summary>
		/// Actors not yet shown, kept parallel with _queuedSprites so that index 0 of each belongs
		/// to the same actor.
		/// </summary>
		private List<GameActor> _queuedActors;
		/// <summary>
		/// Visible portrait; destroyed when the next one replaces it, or on Dispose.
		/// </summary>
		private GameObject _currentSprite;
		private List<GameObject> _queuedSprites;

		/// <summary>
		/// Allocations left for the current actor, ten per StatPointsRemaining point, so 2 points
		/// allow 20 Up presses; Action is refused until this reaches zero.
		/// </summary>
		private int _statPointsRemaining;
		private TextBlock _pointsRemainingText;
		private TextBlock _levelText;

		private TextBlock _levelUpInitialHeader;

		private List<LevelUpStatDisplay> _stats;

		private TextBlock _newSkillLabel;
		private TextBlock _newSkillText;

		/// <summary>
		/// The adjuster's 0 to 1 alpha is scaled by this for the backdrop, so the backdrop ends at
		/// 0.75 while the portrait reaches 1.
		/// </summary>
		private const float _maxAlphaOpacity = 0.75f;
		/// <summary>
		/// One adjuster serves every fade stage; each stage restarts it from alpha 0 toward alpha 1
		/// and reads only CurrentColor.a.
		/// </summary>
		private ColorAdjuster _opacityColorAdjuster;

		private GameFontType _headerFont;

		private List<ButtonTooltip> _buttonTooltips;

		/// <summary>
		/// Stages run alpha, then text, then level, with at most one flag set; when all are false
		/// and no wait is pending, Update handles input.
		/// </summary>
		private bool _fadingInAlpha;
		private bool _fadingInText;
		private bool _fadingInLevel;
		/// <summary>
		/// Seconds to skip before the next stage; set to 1 after the header fade and counted down
		/// by GameTime.DeltaTime.
		/// </summary>
		private float _waitDelay;

		/// <summary>
		/// While true, Update only drives _confirmationWindow and ignores stat input.
		/// </summary>
		private bool _awaitingConfirmation;
		private ConfirmationWindow _confirmationWindow;

		protected override string[] RequiredAssetPacks { get { return new string[] { "Menus", "Menus/GamepadButtons", "Icons", "Icons/Buttons", "Icons/Twitch", "Icons/Skills" }; } }
		protected override bool ShowAlphaLayer { get { return true; } }

		/// <summary>
		/// First column with Highlighted set, or null when none is, as during the fade after
		/// InitializeColor clears them.
		/// </summary>
		protected LevelUpStatDisplay HighlightedStat {
			get {
				for (int i = 0; i < _stats.Count; i++) {
					if (_stats[i].Highlighted)
						return _stats[i];
				}

				return null;
			}
		}

		public LevelUpScreen(List<GameActor> leveledUpActors) {
			// This order also fixes the order of the portraits that Start builds from this list.
			_queuedActors = new List<GameActor>(leveledUpActors.OrderBy(x => x.BaseCharacterClassId));
		}

		public override void Start() {
			base.Start();

			if (!CanStart)
				return;

			// Rows: header at 29, portraits at 63, stat columns at 101.
			int y = 29;
			const int Z = 32501;

			_headerFont = GameFontType.LevelUpScreenText;
			_levelUpInitialHeader = new TextBlock(160 - GameFont.MeasureStringWidth("LEVEL UP!", _headerFont, true) / 2, y, Z,
				"LEVEL UP!", Color.white, _headerFont);

			// Centers a string on x = 160 by subtracting half its width measured in the header
			// font.
			Func<string, int> measureFunc = (s) => { return 160 - GameFont.MeasureStringWidth(s, _headerFont, false) / 2; };

			_pointsRemainingText = new TextBlock(measureFunc, 0, Z, "Allocations Remaining: {0}", Color.white, _headerFont);
			_levelText = new TextBlock(measureFunc, 0, Z, string.Empty, Color.white, _headerFont);

			Func<string, int> newSkillLabelXFunc = (s) => {
				// Centers the label and skill names as one unit: with a 60 wide label and 40 wide
				// names, x = 160 - 100/2 = 110, and the names start at 110 + 60 + 4 = 174. The
				// null check covers calls made before _newSkillText is assigned.
				return 160 - (GameFont.MeasureStringWidth(s, false) + (_newSkillText == null ? 0 : _newSkillText.TextWidth)) / 2;
			};
			_newSkillLabel = new TextBlock(newSkillLabelXFunc, 0, Z, "Learned Skill:", GameFont.GetColor(SystemColor.ColorHeal), GameFontType.MenuText);
			_newSkillText = new TextBlock(x => _newSkillLabel.X + _newSkillLabel.TextWidth + 4, 0, Z, string.Empty, GameFont.GetColor(SystemColor.ColorHeal), GameFontType.MenuText) { DoNotLocalize = true };

			y += 34;

			_queuedSprites = new List<GameObject>();
			// Runs before NextActor removes anything, so the portrait list lines up with the actor
			// list by index.
			foreach (GameActor actor in _queuedActors) {
				// The checks run in order, so Archer and Bard base classes pick their portrait
				// before the specialization checks; any remaining non-Warrior gets the last
				// choice.
				string spriteName = actor.BaseClass == CharacterBaseClass.Archer
					? "Lita"
					: actor.BaseClass == CharacterBaseClass.Bard
					? "Doren"
					: actor.SpecializationClass == CharacterSpecializationClass.Berserker
					? "Berserker"
					: actor.SpecializationClass == CharacterSpecializationClass.BattleMage
					? "BattleMage"
					: actor.BaseClass == CharacterBaseClass.Warrior
					? "Adrian"
					: "Seri";
				Texture2D texture = ResourceUtility.LoadTexture("Menus", string.Format("LvlUp-{0}", spriteName));
				// Centers the portrait on x = 160.
				int x = 160 - texture.width / 2;
				_queuedSprites.Add(SpriteUtility.CreateSprite(x, y, Z, texture, null, ""));
				_queuedSprites[_queuedSprites.Count - 1].SetActive(false);
			}

			// Columns sit 44 apart starting at 83: 83, 127, 171, 215.
			int x2 = 83;

			y += 38;
			const int xOffset = 44;

			_stats = new List<LevelUpStatDisplay>();
			// Each Set adds the gap between the new value and the unmodified value to the base
			// stat: if the getter reads 12 and the new value is 15, BasePower grows by 3.
			_stats.Add(new LevelUpStatDisplay(x2, y, Z, "PWR", "LvlUp-Att", "Power", "Increases physical power, magical attack power, and healing power.", "+1 physical damage, +1 magical damage",
				//Get
				(a) => { return a.PowerWithoutStatModifers; },
				//Set
				(a, newStatValue) => { a.BasePower += (newStatValue - a.PowerWithoutStatModifers); },
				//Up arrow visible
				(a) => { return false; }
			));
			x2 += xOffset;

			_stats.Add(new LevelUpStatDisplay(x2, y, Z, "DEF", "LvlUp-Def", "Defense", "Increases hit points and defense.", "+1 HP, +0.5 physical defense, +0.5 magical defense",
				//Get
				(a) => { return a.DefenseWithoutStatModifers; },
				//Set
				(a, newStatValue) => { a.BaseDefense += (newStatValue - a.DefenseWithoutStatModifers); },
				//Up arrow visible
				(a) => { return false; }
			));
			x2 += xOffset;

			_stats.Add(new LevelUpStatDisplay(x2, y, Z, "AGI", "LvlUp-Agi", "Agility", "Increases speed, chance to land critical strikes, and dodge rate.", "+0.5 speed, +0.3% critical hit chance, +0.1% dodge chance",
				//Get
				(a) => { return a.AgilityWithoutStatModifers; },
				//Set
				(a, newStatValue) => { a.BaseAgility += (newStatValue - a.AgilityWithoutStatModifers); },
				//Up arrow visible
				(a) => { return false; }
			));
			x2 += xOffset;

			// WIS must stay last, because NextActor rewrites the last column's description for
			// Berserkers.
			_stats.Add(new LevelUpStatDisplay(x2, y, Z, "WIS", "LvlUp-Magic", "Wisdom", "Increases mana points, mana regeneration, and critical hit damage.",
				string.Empty,
				//Get
				(a) => { return a.WisdomWithoutStatModifers; },
				//Set
				(a, newStatValue) => { a.BaseWisdom += (newStatValue - a.WisdomWithoutStatModifers); },
				//Up arrow visible
				(a) => { return false; }
			));

			_buttonTooltips = new List<ButtonTooltip>();
			_buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, Z, GameButton.Action, "Confirm"));

			_opacityColorAdjuster = new ColorAdjuster();
			// Alpha is set to 0 first and then aimed at 1 with .25; the later stages reuse this
			// pattern with .3 and 1.
			_opacityColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 0), 0);
			_opacityColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 1), .25f);

			_fadingInAlpha = true;

			// The Confirm hint stays hidden until the level fade ends.
			_buttonTooltips.ForEach(b => { b.Visible = false; });

			_confirmationWindow = new ConfirmationWindow(new string[] { "Are you sure?" }, null, Z + 80);

			// NextActor must run first so the portrait exists for InitializeColor to make
			// transparent. InitializeColor then clears the highlight NextActor set, so no column
			// is selected during the fade.
			NextActor();

			//Set all elements to transparent.
			InitializeColor();
		}

		/// <summary>
		/// Index 0 must exist, so the screen needs at least one actor. The portrait, allocations,
		/// level text, skill line and columns are all set from the new actor.
		/// </summary>
		private void NextActor() {
			_currentActor = _queuedActors[0];
			_queuedActors.RemoveAt(0);
			_stats[_stats.Count - 1].SetDescription(_currentActor.SpecializationClass == CharacterSpecializationClass.Berserker
				? "Increases rage generation and critical hit damage."
				: "Increases mana points, mana regeneration, and critical hit damage.");

			// Removes the previous actor's portrait; on the first call there is none.
			if (_currentSprite != null)
				UnityEngine.Object.Destroy(_currentSprite);

			_currentSprite = _queuedSprites[0];
			_currentSprite.SetActive(true);
			_queuedSprites.RemoveAt(0);
			// For example, 3 remaining points give 30 allocations.
			_statPointsRemaining = _currentActor.StatPointsRemaining * 10;

			UpdateStatPointsRemainingText();

			_levelText.SetText("Level: {0}", _currentActor.Level.ToString());

			// With new skills the rows move up to fit a third line (allocations at 13, level at
			// 27, skills at 47); without them the two rows sit at 23 and 37.
			if (_currentActor.NewSkillsUnlocked.Count > 0) {
				_newSkillText.Visible = true;
				_newSkillLabel.Visible = true;

				string invokeSkillNames = string.Empty;

				foreach (CharacterSkill skill in _currentActor.NewSkillsUnlocked) {
					// The first name gets no separator, so two skills read "A, B".
					invokeSkillNames += (string.IsNullOrEmpty(invokeSkillNames) ? string.Empty : ", ") + Localization.Localize(skill.Name);
				}

				int height = 13;
				int spacing = 14;

				_pointsRemainingText.Y = height;
				height += spacing;
				_levelText.Y = height;
				height += spacing + 6;

				_newSkillText.SetText(invokeSkillNames);
				_newSkillLabel.Y = height;
				_newSkillText.Y = height;
			}
			else {
				int height = 23;
				int spacing = 14;
				_pointsRemainingText.Y = height; height += spacing;
				_levelText.Y = height;

				_newSkillText.Visible = false;
				_newSkillLabel.Visible = false;
			}

			foreach (LevelUpStatDisplay statDisplay in _stats) {
				// Every column gets the new actor through Reset before any input reaches it.
				statDisplay.Reset(_currentActor);
			}

			_stats[0].Highlighted = true;
		}

		private void UpdateStatPointsRemainingText() {
			_pointsRemainingText.SetText("Allocations Remaining: {0}", _statPointsRemaining.ToString());
		}

		/// <summary>
		/// Zeroes the actor's leftover points and new-skill list, then commits every column. Hp and
		/// Mp are refilled last, so MaxHp and MaxMp already reflect the applied stats.
		/// </summary>
		private void ApplyStatChanges() {
			_currentActor.StatPointsRemaining = 0;
			_currentActor.NewSkillsUnlocked = new List<CharacterSkill>();

			foreach (LevelUpStatDisplay statDisplay in _stats) {
				statDisplay.ApplyChanges(_currentActor);
			}

			_currentActor.Hp = _currentActor.MaxHp;
			_currentActor.Mp = _currentActor.MaxMp;
		}

		/// <summary>
		/// Drops every element to alpha 0 while keeping its RGB, so the fade stages can raise alpha
		/// from nothing; also clears all highlights.
		/// </summary>
		private void InitializeColor() {
			//Set Alpha layer 
			Color currentColor = AlphaLayer.GetComponent<SpriteRenderer>().color;
			AlphaLayer.GetComponent<SpriteRenderer>().color = new Color(currentColor.r, currentColor.g, currentColor.b, 0);

			//Set Sprite
			if (_currentSprite != null) {
				Color currentSpriteColor = _currentSprite.GetComponent<SpriteRenderer>().color;
				_currentSprite.GetComponent<SpriteRenderer>().color = new Color(currentSpriteColor.r, currentSpriteColor.g, currentSpriteColor.b, 0);
			}

			_stats.ForEach(x => { x.Opacity = 0; });
			_levelUpInitialHeader.SetColor(new Color(_levelUpInitialHeader.Color.r, _levelUpInitialHeader.Color.g, _levelUpInitialHeader.Color.b, 0));
			_levelText.SetColor(new Color(_levelText.Color.r, _levelText.Color.g, _levelText.Color.b, 0));
			_pointsRemainingText.SetColor(new Color(_pointsRemainingText.Color.r, _pointsRemainingText.Color.g, _pointsRemainingText.Color.b, 0));
			_newSkillLabel.SetColor(new Color(_newSkillLabel.Color.r, _newSkillLabel.Color.g, _newSkillLabel.Color.b, 0));
			_newSkillText.SetColor(new Color(_newSkillText.Color.r, _newSkillText.Color.g, _newSkillText.Color.b, 0));

			_stats.ForEach(x => { x.Highlighted = false; });
		}

		protected override void Update() {
			base.Update();
			// Notifications update every frame, including during confirmation and fades.
			Assets.Scripts.GameScreen.Instance.UpdateNotifications();

			if (_awaitingConfirmation) {
				_confirmationWindow.Update();

				if (_confirmationWindow.HasResult) {
					_awaitingConfirmation = false;

					// Yes applies the stats, then shows the next actor with no fade, since the
					// fade flags are already cleared, or removes the scene. No only ends
					// confirmation and leaves the allocations as they were.
					if (_confirmationWindow.Result) {
						ApplyStatChanges();
						if (_queuedActors.Count > 0)
							NextActor();
						else
							GameScene.RemoveCurrentScene();
					}
				}

				return;
			}

			//Wait
			if (_waitDelay > 0) {
				_waitDelay -= GameTime.DeltaTime;
				return;
			}

			if (_fadingInAlpha) {
				_opacityColorAdjuster.Update();

				Color currentColor = AlphaLayer.GetComponent<SpriteRenderer>().color;
				// The backdrop gets the adjuster alpha times 0.75; the portrait gets the full
				// value.
				AlphaLayer.GetComponent<SpriteRenderer>().color = new Color(currentColor.r, currentColor.g, currentColor.b, _opacityColorAdjuster.CurrentColor.a * _maxAlphaOpacity);

				if (_currentSprite != null) {
					Color currentSpriteColor = _currentSprite.GetComponent<SpriteRenderer>().color;
					_currentSprite.GetComponent<SpriteRenderer>().color = new Color(currentSpriteColor.r, currentSpriteColor.g, currentSpriteColor.b, _opacityColorAdjuster.CurrentColor.a);
				}

				// When the backdrop fade ends, the header stage starts with a flash sound.
				if (!_opacityColorAdjuster.IsChangingColor) {
					//level up text.
					_fadingInAlpha = false;
					_fadingInText = true;

					_opacityColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 0), 0);
					_opacityColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 1), .3f);

					AudioInterface.PlaySound("Flash2", 80, 100, 50);
				}

				return;
			}
			else if (_fadingInText) {
				_opacityColorAdjuster.Update();
				_levelUpInitialHeader.SetColor(new Color(_levelUpInitialHeader.Color.r, _levelUpInitialHeader.Color.g, _levelUpInitialHeader.Color.b, _opacityColorAdjuster.CurrentColor.a));

				// The skill line fades with the header only when NextActor made it visible.
				if (_newSkillText.Visible) {
					_newSkillText.SetColor(new Color(_newSkillText.Color.r, _newSkillText.Color.g, _newSkillText.Color.b, _opacityColorAdjuster.CurrentColor.a));
					_newSkillLabel.SetColor(new Color(_newSkillLabel.Color.r, _newSkillLabel.Color.g, _newSkillLabel.Color.b, _opacityColorAdjuster.CurrentColor.a));
				}

				// After the header fade, a one-second pause runs before the level stage. The
				// header stays on screen through it, because the wait check returns before the
				// level stage hides it.
				if (!_opacityColorAdjuster.IsChangingColor) {
					//Character details
					_waitDelay = 1;

					_fadingInText = false;
					_fadingInLevel = true;

					_opacityColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 0), 0);
					_opacityColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 1), 1);
				}

				return;
			}
			else if (_fadingInLevel) {
				_levelUpInitialHeader.Visible = false;
				_opacityColorAdjuster.Update();

				_levelText.SetColor(new Color(_levelText.Color.r, _levelText.Color.g, _levelText.Color.b, _opacityColorAdjuster.CurrentColor.a));
				_pointsRemainingText.SetColor(new Color(_pointsRemainingText.Color.r, _pointsRemainingText.Color.g, _pointsRemainingText.Color.b, _opacityColorAdjuster.CurrentColor.a));
				_stats.ForEach(x => { x.Opacity = _opacityColorAdjuster.CurrentColor.a; });

				if (!_opacityColorAdjuster.IsChangingColor) {
					_buttonTooltips.ForEach(x => { x.Visible = true; });
					_fadingInLevel = false;
					// Highlighting the first column here is what enables stat selection.
					_stats[0].Highlighted = true;
				}

				return;
			}

			for (int i = 0; i < _stats.Count; i++) {
				_stats[i].Update();
			}

			//A direction can be held to increase/decrease the stat.
			if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up)) {
				LevelUpStatDisplay stat = HighlightedStat;

				// Spends one allocation only while some remain and the column is not disabled.
				if (_statPointsRemaining > 0 && !stat.Disabled) {
					SoundEffects.PlayDecision();
					stat.IncreaseStat();
					_statPointsRemaining--;
					UpdateStatPointsRemainingText();
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down)) {
				LevelUpStatDisplay stat = HighlightedStat;

				// Refunds an allocation only when DecreaseStat reports a change.
				if (stat.DecreaseStat()) {
					SoundEffects.PlayCancel();
					_statPointsRemaining++;
					UpdateStatPointsRemainingText();
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left)) {
				// The guard keeps i - 1 in range while the loop moves the highlight one column
				// left.
				if (HighlightedStat != _stats[0]) {
					SoundEffects.PlayCursor();

					for (int i = _stats.Count - 1; i >= 0; i--) {
						if (_stats[i].Highlighted) {
							_stats[i].Highlighted = false;
							_stats[i - 1].Highlighted = true;
							break;
						}
					}
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right)) {
				// The guard keeps i + 1 in range while the loop moves the highlight one column
				// right.
				if (HighlightedStat != _stats[_stats.Count - 1]) {
					SoundEffects.PlayCursor();

					for (int i = 0; i < _stats.Count; i++) {
						if (_stats[i].Highlighted) {
							_stats[i].Highlighted = false;
							_stats[i + 1].Highlighted = true;
							break;
						}
					}
				}
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Action)) {
				// Confirmation opens only once every allocation is spent; otherwise a buzzer
				// plays.
				if (_statPointsRemaining > 0)
					SoundEffects.PlayBuzzer();
				else {
					SoundEffects.PlayDecision();
					_awaitingConfirmation = true;
					_confirmationWindow.Show();
				}
			}
		}

		/// <summary>
		/// Frees the confirmation window, the shown portrait, any portraits still queued, and all
		/// text and stat elements.
		/// </summary>
		public override void Dispose() {
			base.Dispose();
			_confirmationWindow.Dispose();

			if (_currentSprite != null)
				UnityEngine.Object.Destroy(_currentSprite);

			_queuedSprites.ForEach(x => { UnityEngine.Object.Destroy(x); });
			_buttonTooltips.ForEach(x => { x.Dispose(); });
			_stats.ForEach(x => { x.Dispose(); });

			_levelText.Dispose();
			_pointsRemainingText.Dispose();
			_levelUpInitialHeader.Dispose();
			_newSkillLabel.Dispose();
			_newSkillText.Dispose();
		}
	}
}
