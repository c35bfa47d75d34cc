/*
 * Builds and drives one stat column on the level-up screen. It shows a stat's short name, icon,
 * up/down arrows and current value, with a details panel of secondary stats beneath it. Reset
 * binds an actor and records its stat as the baseline. IncreaseStat and DecreaseStat move
 * CurrentValue from that baseline and recompute the preview rows, each from the actor's current
 * value plus the point delta. ApplyChanges writes the chosen value back through the supplied
 * setter. Highlighted and Opacity decide whether the details panel is visible; for the WIS column,
 * the actor's specialization also decides whether MP or Rage rows are shown.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
	/// <summary>
	/// Owns its sprites and text blocks, so Dispose must be called when the screen is torn down.
	/// </summary>
	public class LevelUpStatDisplay
	{
		private TextBlock _statName;
		private TextBlock _statValueDisplay;
		private GameObject _upArrow;
		private GameObject _downArrow;
		private GameObject _icon;
		private TextBlock _fullStatName;
		private TextBlock _description;
		private LabeledTextBlock _statInfo;
		private GameActor _currentActor;
		/// <summary>
		/// The value the actor had when Reset was last called; DecreaseStat never goes below it,
		/// and every preview formula scales by CurrentValue minus this.
		/// </summary>
		private int _startingValue;
		private bool _highlighted;
		private Color _color;
		private bool _disabled;
		private Color _defaultColor;
		private Color _highlightedColor;
		/// <summary>
		/// Horizontal center of the icon column, used to center the name and value text above and
		/// below the icon.
		/// </summary>
		private int _centerX;
		/// <summary>
		/// Stat accessors supplied by the caller, so one class can serve any stat.
		/// </summary>
		private Func<GameActor, int> _getStatValue;
		private Action<GameActor, int> _setStatValue;
		private Func<GameActor, bool> _disableStat;
		/// <summary>
		/// These four rows are only created for the WIS column, so they are null on every other
		/// column and the null checks on _mpRegenRow stand for "this is the WIS column".
		/// </summary>
		private ChangeTrackingLabeledTextBlock<GameActor> _mpRow;
		private ChangeTrackingLabeledTextBlock<GameActor> _rageRow;
		private ChangeTrackingLabeledTextBlock<GameActor> _mpRegenRow;
		private ChangeTrackingLabeledTextBlock<GameActor> _rageRegenRow;
		/// <summary>
		/// Preview rows shown in the details panel; for WIS it also holds the four MP and Rage
		/// rows.
		/// </summary>
		private List<ChangeTrackingLabeledTextBlock<GameActor>> _secondaryStatChanges;

		public int CurrentValue { get; private set; }

		public bool Highlighted
		{
			get
			{
				return _highlighted;
			}
			set
			{
				_highlighted = value;
				// Only the RGB channels switch between the default and highlighted grays; alpha is
				// carried over so a fade set through Opacity survives a change in highlight.
				_color = _highlighted ? new Color(_highlightedColor.r, _highlightedColor.g, _highlightedColor.b, _color.a) : new Color(_defaultColor.r, _defaultColor.g, _defaultColor.b, _color.a);
				UpdateColor();

				// These lines run after UpdateColor and set the panel's visibility from the
				// highlight alone, so a highlight shows the panel even while the column is faded;
				// the next Opacity change applies the opacity rule again.
				_fullStatName.Visible = value;
				_description.Visible = value;
				_statInfo.Visible = value;

				_secondaryStatChanges.ForEach(x => x.Visible = value);

				// The MP and Rage rows share positions, so exactly one of each pair is shown,
				// chosen by whether the actor is a Berserker. The check on _currentActor skips
				// this during construction, before Reset has bound an actor.
				if (_mpRegenRow != null && _currentActor != null)
				{
					_statInfo.SetValue(_currentActor.SpecializationClass == CharacterSpecializationClass.Berserker ?
						"+0.1 rage regen, +1% critical damage" :
						"+0.5 MP, +0.1 MP regen, +1% critical damage", "");
					_mpRegenRow.Visible = value && _currentActor.SpecializationClass != CharacterSpecializationClass.Berserker;
					_rageRegenRow.Visible = value && _currentActor.SpecializationClass == CharacterSpecializationClass.Berserker;
					_mpRow.Visible = value && _currentActor.SpecializationClass != CharacterSpecializationClass.Berserker;
					_rageRow.Visible = value && _currentActor.SpecializationClass == CharacterSpecializationClass.Berserker;
				}
			}
		}

		public float Opacity
		{
			get
			{
				return _color.a;
			}
			set
			{
				_color = new Color(_color.r, _color.g, _color.b, value);
				UpdateColor();
			}
		}

		public bool Disabled
		{
			get
			{
				return _disabled;
			}
			set
			{
				_disabled = value;
				// The grayscale material is swapped in for the icon and both arrows, so a disabled
				// stat reads as inactive without changing its colors.
				_icon.GetComponent<SpriteRenderer>().material = value ? GameScreen.Instance.GrayscaleMaterial : GameScreen.Instance.AlphaBlendMaterial;
				_upArrow.GetComponent<SpriteRenderer>().material = value ? GameScreen.Instance.GrayscaleMaterial : GameScreen.Instance.AlphaBlendMaterial;
				_downArrow.GetComponent<SpriteRenderer>().material = value ? GameScreen.Instance.GrayscaleMaterial : GameScreen.Instance.AlphaBlendMaterial;
				_statName.Disabled = value;
				_statValueDisplay.Disabled = value;
			}
		}

		public LevelUpStatDisplay(
			int x, 
			int y, 
			int z, 
			string statName,
			string iconTextureName, 
			string fullStatName, 
			string description, 
			string statsAddedDescription, 
			Func<GameActor, int> getStatValue, 
			Action<GameActor, int> setStatValue, 
			Func<GameActor, bool> disableStat)
		{
			_disableStat = disableStat;
			_setStatValue = setStatValue;
			_getStatValue = getStatValue;
			// Gray values matching the hard-coded 0.5 and 0.7 used for the icon in UpdateColor.
			_defaultColor = new Color(0.5f, 0.5f, 0.5f, 1);
			_highlightedColor = new Color(0.7f, 0.7f, 0.7f, 1);
			_color = _defaultColor;

			var labelHeight = 11;

			var upArrow = ResourceUtility.LoadTexture("Menus", "LvlUp-ArrowUp");
			var downArrow = ResourceUtility.LoadTexture("Menus", "LvlUp-ArrowDown");
			var iconTexture = ResourceUtility.LoadTexture("Menus", iconTextureName);

			// For example, x = 100 with a 24-pixel-wide icon gives _centerX = 112. GetStatNameX
			// and GetStatValueX recenter the text on it whenever the text changes.
			_centerX = x + iconTexture.width / 2;
			_statName = new TextBlock(GetStatNameX, y, z, statName, Color.white, Text.GameFontType.LevelUpScreenText);
			y += labelHeight;
			_icon = SpriteUtility.CreateSprite(x, y, z, iconTexture);
			// The column is laid out downward: name, icon, up arrow, value, down arrow, with small
			// gaps between them.
			y += iconTexture.height + 2;
			var upArrowX = x + iconTexture.width / 2 - upArrow.width / 2;
			_upArrow = SpriteUtility.CreateSprite(upArrowX, y, z, upArrow);
			y += upArrow.height + 2;
			_statValueDisplay = new TextBlock(GetStatValueX, y + 1, z, CurrentValue.ToString(), Color.white, Text.GameFontType.LevelUpScreenText);
			y += labelHeight + 1;
			_downArrow = SpriteUtility.CreateSprite(upArrowX, y, z, downArrow);

			// The details panel starts at a fixed left edge below the column, not under the icon.
			x = 8;
			y += 12;
			_fullStatName = new TextBlock(x, y, z, fullStatName, GameFont.GetColor(SystemColor.ColorCritical), Text.GameFontType.MenuHeader);
			y += labelHeight + 2;
			_description = new TextBlock(x, y, z, description, GameFont.GetColor(SystemColor.ColorDefault), Text.GameFontType.MenuText);
			y += labelHeight + 8;
			labelHeight = 10;
			_statInfo = new LabeledTextBlock(x, y, z, "Each point grants:", statsAddedDescription, SystemColor.ColorCritical, SystemColor.ColorDefault);

			y += labelHeight;
			_secondaryStatChanges = new List<ChangeTrackingLabeledTextBlock<GameActor>>();

			// The preview rows are chosen by the short stat name, so a name outside these four
			// gets an empty details panel.
			if (statName == "DEF")
			{
				_secondaryStatChanges.Add(new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "HP:", a => a.MaxHp, GetNewMaxHp, false, SystemColor.ColorCritical, SystemColor.ColorDefault));
				y += labelHeight;
				_secondaryStatChanges.Add(new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Physical Defense:", a => a.PhysicalDefense, GetNewPhysicalDefense, false, SystemColor.ColorCritical, SystemColor.ColorDefault));
				y += labelHeight;
				_secondaryStatChanges.Add(new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Magical Defense:", a => a.MagicalDefense, GetNewMagicalDefense, false, SystemColor.ColorCritical, SystemColor.ColorDefault));
				y += labelHeight;
			}
			else if (statName == "PWR")
			{
				_secondaryStatChanges.Add(new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Physical Damage:", a => a.PhysicalDamage, GetNewPhysicalDamage, false, SystemColor.ColorCritical, SystemColor.ColorDefault));
				y += labelHeight;
				_secondaryStatChanges.Add(new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Magical Damage:", a => a.MagicalDamage, GetNewMagicalDamage, false, SystemColor.ColorCritical, SystemColor.ColorDefault));
			}
			else if (statName == "AGI")
			{
				_secondaryStatChanges.Add(new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Speed:", a => a.Speed, GetNewSpeed, false, SystemColor.ColorCritical, SystemColor.ColorDefault));
				y += labelHeight;
				_secondaryStatChanges.Add(new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Critical Hit Rate:", a => a.CriticalHitRate, GetNewCriticalHitRate, true, SystemColor.ColorCritical, SystemColor.ColorDefault));
				y += labelHeight;
				_secondaryStatChanges.Add(new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Dodge Rate:", a => a.DodgeRate, GetNewDodgeRate, true, SystemColor.ColorCritical, SystemColor.ColorDefault));
				y += labelHeight;
			}
			else if (statName == "WIS")
			{
				_mpRow = new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "MP:", a => a.MaxMp, GetNewMaxMp, false, SystemColor.ColorCritical, SystemColor.ColorDefault);
				// Both getters of the Rage row read MaxMp, so the row always shows the current
				// value with no change as points are added.
				_rageRow = new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Rage:", a => a.MaxMp, a => a.MaxMp, false, SystemColor.ColorCritical, SystemColor.ColorDefault);
				y += labelHeight;
				_mpRegenRow = new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "MP Regen:", a => a.MpRegen, GetNewMpRegen, false, SystemColor.ColorCritical, SystemColor.ColorDefault);
				_rageRegenRow = new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Rage Regen:", a => a.MpRegen, GetNewRageRegen, false, SystemColor.ColorCritical, SystemColor.ColorDefault);
				y += labelHeight;
				_secondaryStatChanges.Add(new ChangeTrackingLabeledTextBlock<GameActor>(x, y, z, "Critical Hit Power:", a => a.CriticalHitMultiplier, GetNewCriticalHitMultiplier, true, SystemColor.ColorCritical, SystemColor.ColorDefault));
				y += labelHeight;
				_secondaryStatChanges.Add(_mpRow);
				_secondaryStatChanges.Add(_rageRow);
				_secondaryStatChanges.Add(_mpRegenRow);
				_secondaryStatChanges.Add(_rageRegenRow);
			}

			// Setting both properties here runs their setters, which apply the initial colors,
			// materials and hidden panel before any actor is bound.
			Highlighted = false;
			Disabled = false;

			// Set initial colors.
			SpriteUtility.SetSpriteColor(_icon, _defaultColor.r, _defaultColor.g, _defaultColor.b, _defaultColor.a, 1);
			SpriteUtility.SetSpriteColor(_upArrow, _defaultColor.r, _defaultColor.g, _defaultColor.b, _defaultColor.a, 1);
			SpriteUtility.SetSpriteColor(_downArrow, _defaultColor.r, _defaultColor.g, _defaultColor.b, _defaultColor.a, 1);
			_secondaryStatChanges.ForEach(s => s.Visible = false);
		}

		public void SetDescription(string description)
		{
			_description.SetText(description);
		}

		/// <summary>
		/// Has no upper bound; the caller must limit how many points can be spent. Needs Reset to
		/// have been called first, because UpdateSecondaryStats passes _currentActor to every row.
		/// </summary>
		public void IncreaseStat()
		{
			CurrentValue += 1;

			_statValueDisplay.SetText(CurrentValue.ToString());
			_statValueDisplay.SetColor(GameFont.GetColor(SystemColor.ColorHeal));

			UpdateSecondaryStats();
		}

		/// <summary>
		/// Returns false without changing anything once the value is back at the baseline, so the
		/// caller can tell whether a point was refunded.
		/// </summary>
		public bool DecreaseStat()
		{
			if (CurrentValue <= _startingValue)
			{
				return false;
			}

			CurrentValue -= 1;
			_statValueDisplay.SetText(CurrentValue.ToString());
			// The value turns white again only when it equals the baseline, marking that no points
			// are spent on this stat.
			_statValueDisplay.SetColor((CurrentValue == _startingValue) ? Color.white : GameFont.GetColor(SystemColor.ColorHeal));

			UpdateSecondaryStats();
			return true;
		}

		private void UpdateSecondaryStats()
		{
			foreach (var lbl in _secondaryStatChanges)
			{
				lbl.UpdateValue(_currentActor);
			}
		}

		/// <summary>
		/// Does not move _startingValue; the column keeps its old baseline until Reset is called
		/// again.
		/// </summary>
		public void ApplyChanges(GameActor actor)
		{
			_setStatValue(actor, CurrentValue);
		}

		/// <summary>
		/// The actor and baseline are set first because UpdateSecondaryStats, the preview formulas
		/// and the Berserker check in Highlighted all read them.
		/// </summary>
		public void Reset(GameActor newActor)
		{
			_currentActor = newActor;
			_startingValue = _getStatValue(newActor);
			CurrentValue = _startingValue;
			Disabled = _disableStat(newActor);
			_statValueDisplay.SetText(_startingValue.ToString());
			_statValueDisplay.SetColor(Color.white);
			UpdateSecondaryStats();
			Highlighted = false;
		}

		private void UpdateColor()
		{
			// The icon's gray is picked from Highlighted directly rather than from _color's RGB;
			// the values match the default and highlighted colors set in the constructor.
			SpriteUtility.SetSpriteColor(_icon, Highlighted ? 0.7f : 0.5f, Highlighted ? 0.7f : 0.5f, Highlighted ? 0.7f : 0.5f, _color.a);
			SpriteUtility.SetSpriteColor(_upArrow, _color.r, _color.g, _color.b, _color.a);
			SpriteUtility.SetSpriteColor(_downArrow, _color.r, _color.g, _color.b, _color.a);
			_fullStatName.SetColor(new Color(_fullStatName.Color.r, _fullStatName.Color.g, _fullStatName.Color.b, _color.a));
			_description.SetColor(new Color(_description.Color.r, _description.Color.g, _description.Color.b, _color.a));
			_statName.SetColor(new Color(_statName.Color.r, _statName.Color.g, _statName.Color.b, _color.a));
			_statValueDisplay.SetColor(new Color(_statValueDisplay.Color.r, _statValueDisplay.Color.g, _statValueDisplay.Color.b, _color.a));
			// The details panel is shown only while highlighted and fully opaque, so it stays
			// hidden during a fade.
			_statInfo.Visible = Highlighted && _color.a >= 1;
			for (var i = 0; i < _secondaryStatChanges.Count; i++)
			{
				_secondaryStatChanges[i].Visible = Highlighted && _color.a >= 1;
			}
			if (_mpRegenRow != null && _currentActor != null)
			{
				var show = Highlighted && _color.a >= 1;
				var berserker = _currentActor.SpecializationClass == CharacterSpecializationClass.Berserker;
				_mpRegenRow.Visible = show && !berserker;
				_rageRegenRow.Visible = show && berserker;
				_mpRow.Visible = show && !berserker;
				_rageRow.Visible = show && berserker;
			}
		}

		public void Update()
		{
		}

		public void Dispose()
		{
			UnityEngine.Object.Destroy(_upArrow);
			UnityEngine.Object.Destroy(_downArrow);
			UnityEngine.Object.Destroy(_icon);
			_secondaryStatChanges.ForEach(x => x.Dispose());
			_statName.Dispose();
			_statValueDisplay.Dispose();
			_fullStatName.Dispose();
			_description.Dispose();
			_statInfo.Dispose();
		}

		private int GetStatNameX(string s)
		{
			// Centers the string on _centerX; with _centerX = 112 and a 14-pixel-wide string, the
			// result is 112 - 7 + 1 = 106.
			return _centerX - GameFont.MeasureStringWidth(s, Text.GameFontType.LevelUpScreenText) / 2 + 1;
		}

		private int GetStatValueX(string s)
		{
			return _centerX - GameFont.MeasureStringWidth(s, Text.GameFontType.LevelUpScreenText) / 2 + 1;
		}

		/// <summary>
		/// Each preview adds a per-point rate to the actor's current value. For example, with a
		/// baseline of 10 and CurrentValue 13, HP shows MaxHp + 3, and each defense shows its value
		/// + 1.5.
		/// </summary>
		private double GetNewMaxHp(GameActor a)
		{
			return a.MaxHp + (CurrentValue - _startingValue);
		}

		private double GetNewPhysicalDefense(GameActor a)
		{
			return a.PhysicalDefense + (CurrentValue - _startingValue) * 0.5f;
		}

		private double GetNewMagicalDefense(GameActor a)
		{
			return a.MagicalDefense + (CurrentValue - _startingValue) * 0.5f;
		}

		private double GetNewPhysicalDamage(GameActor a)
		{
			// The cast truncates delta times 1, so damage rises by one whole point per stat point.
			return a.PhysicalDamage + (int)((CurrentValue - _startingValue) * 1f);
		}

		private double GetNewMagicalDamage(GameActor a)
		{
			return a.MagicalDamage + (int)((CurrentValue - _startingValue) * 1f);
		}

		private double GetNewSpeed(GameActor a)
		{
			return a.Speed + (CurrentValue - _startingValue) * 0.5f;
		}

		private double GetNewCriticalHitRate(GameActor a)
		{
			// Five points spent add 5 × 0.3 = 1.5 to the displayed critical hit rate.
			return a.CriticalHitRate + (CurrentValue - _startingValue) * 0.3f;
		}

		private double GetNewDodgeRate(GameActor a)
		{
			return a.DodgeRate + (CurrentValue - _startingValue) * 0.1f;
		}

		private double GetNewMaxMp(GameActor a)
		{
			return a.MaxMp + (CurrentValue - _startingValue) * 0.5f;
		}

		private double GetNewMpRegen(GameActor a)
		{
			return a.MpRegen + (CurrentValue - _startingValue) * 0.1f;
		}

		private double GetNewRageRegen(GameActor a)
		{
			// Built from MpRegen, the same base as the MP Regen row; only the label differs.
			return a.MpRegen + (CurrentValue - _startingValue) * 0.1f;
		}

		private double GetNewCriticalHitMultiplier(GameActor a)
		{
			return a.CriticalHitMultiplier + (int)((CurrentValue - _startingValue) * 1f);
		}
	}
}
