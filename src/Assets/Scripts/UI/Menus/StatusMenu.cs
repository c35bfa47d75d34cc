using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.HudBars;
using Assets.Scripts.UI.Windows;
using UnityEngine;

namespace Assets.Scripts.UI.Menus
{
	public class StatusMenu : MenuScene
	{
		public StatusMenu(GameActor preselectedActor = null)
		{
			this._actors = MainData.PlayerData.Party.ToList<GameActor>();
			this._currentActor = ((preselectedActor != null) ? preselectedActor : this._actors.First<GameActor>());
		}

		public override void Start()
		{
			base.Start();
			if (!this.CanStart)
			{
				return;
			}
			int num = 50;
			int num2 = 210 - num;
			this._statRows = new List<ChangeTrackingStatRow<GameActor>>();
			this._staticLabels = new List<TextBlock>();
			this._headerIcons = new List<GameObject>();
			this._statModifiers = new List<InjuryIcon>();
			this._dividerLines = new List<DividerLine>();
			this._menu = new GameObject
			{
				name = "Menu"
			};
			Window window = new Window("Stats Window", 0, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);
			window.UpdatePositionAndBounds(0, 15, 320, num2 + 1);
			window.WindowGameObject.transform.parent = this._menu.transform;
			window.ShowFrameAndBackground = true;
			int num3 = 78;
			int num4 = 198;
			int num5 = num3;
			int num6 = 23;
			int num7 = 32511;
			int num8 = 12;
			int num9 = 5;
			int num10 = num6;
			int num11 = 18;
			int num12 = 20;
			int num13 = 111;
			this._actorName = new TextBlock(8, 156 - 8, num7, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.ListText);
			this._className = new TextBlock(8, 156 + num8 - 8 - 1, num7, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.ListText);
			this._levelRow = new StatRow<GameActor, int>(num5, num6, "Level:", (GameActor a) => a.Level, GameFont.MeasureStringWidth("Level:", GameFontType.MenuText, true), 0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, 2, null, null, null);
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6 + 1, "HP:", (GameActor a) => a.MaxHp, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.MaxHpWithoutDebuffs <= a.MaxHp) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5 + 64, num6 + 1, "MP:", (GameActor a) => (int)a.MaxMp, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.MaxMpWithoutDebuffs <= (int)a.MaxMp) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			num6 += num8;
			num6 += num9;
			this._headerIcons.Add(SpriteUtility.CreateSprite(num5 - 1, num6 - 3, num7, ResourceUtility.LoadTexture("Icons", "StatusMenu_Stats"), 0.5f, null, ""));
			this._staticLabels.Add(new TextBlock(num5 + 14, num6, num7, "StatsHeaderLabel", GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader));
			num6 += num8 + 2;
			this._dividerLines.Add(new DividerLine(num5 - 1, num6 - 6, num7, num13));
			this._moreInfoGrid = new MoreInfoGrid(174, HorizontalAlignment.Left);
			int num14 = num6;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "PWR:", (GameActor a) => a.Power, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.PowerWithoutStatModifers <= a.Power) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 1, this._statRows[this._statRows.Count - 1], "Power", "Increases physical power, magical attack power, and healing power.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "DEF:", (GameActor a) => a.Defense, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.DefenseWithoutStatModifers <= a.Defense) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 2, this._statRows[this._statRows.Count - 1], "Defense", "Increases hit points and defense.");
			num6 += num8;
			num5 = num3 + 64;
			num6 = num14;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "AGI:", (GameActor a) => a.Agility, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.AgilityWithoutStatModifers <= a.Agility) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(1, 1, this._statRows[this._statRows.Count - 1], "Agility", "Increases speed, chance to land critical strikes, and dodge rate.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "WIS:", (GameActor a) => a.Wisdom, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => (a.WisdomWithoutStatModifers <= a.Wisdom) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(1, 2, this._statRows[this._statRows.Count - 1], "Wisdom", "Increases mana points, mana regeneration, and critical hit damage.");
			num5 = num3;
			num6 = num14 + 3 * num8 + num9;
			this._headerIcons.Add(SpriteUtility.CreateSprite(num5, num6 - 3, num7, ResourceUtility.LoadTexture("Icons", "StatusMenu_Offense"), 0.5f, null, ""));
			this._staticLabels.Add(new TextBlock(num5 + 14, num6, num7, "OffenseHeaderLabel", GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader));
			num6 += num8 + 2;
			this._dividerLines.Add(new DividerLine(num5 - 1, num6 - 6, num7, num13));
			num11 = 72;
			num12 = 30;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Physical Damage:", (GameActor a) => (int)a.PhysicalDamage, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.PhysicalDamageWithoutStatModifers <= (int)a.PhysicalDamage) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 6, this._statRows[this._statRows.Count - 1], "Physical Damage:", "Determines the damage of physical attacks and skills.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Magical Damage:", (GameActor a) => (int)a.MagicalDamage, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.MagicalDamageWithoutStatModifers <= (int)a.MagicalDamage) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 7, this._statRows[this._statRows.Count - 1], "Magical Damage:", "Determines the damage of magic attacks, magic skills, and healing skills.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Critical Hit Rate:", (GameActor a) => (int)a.CriticalHitRate, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.CriticalHitRateWithoutStatModifers <= (int)a.CriticalHitRate) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 8, this._statRows[this._statRows.Count - 1], "Critical Hit Rate:", "The chance that an attack or skill will be a critical hit, dealing bonus damage.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Critical Hit Power:", (GameActor a) => (int)a.CriticalHitMultiplier, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.CriticalHitMultiplierWithoutStatModifers <= (int)a.CriticalHitMultiplier) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(0, 9, this._statRows[this._statRows.Count - 1], "Critical Hit Power:", "The amount damage will be increased by when dealing a critical hit.");
			num5 = num4;
			num6 = num10;
			num6 += num8;
			this._expBarLabel = new TextBlock(num5, num6, num7, "Exp:", GameFont.GetColor(SystemColor.ColorCritical));
			this._expBarNumbersLabel = new DoubleStatRow<GameActor, int>(num5 + 25, num6 - 6, string.Empty, (GameActor a) => a.Experience - a.CurrentLevelStartExperience, (GameActor a) => a.NextLevelExperience - a.CurrentLevelStartExperience, 40, 40, HorizontalAlignment.Right, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, null);
			this._expBar = new ShortHudBar<GameActor>(null, num5 + 23, num6, num7, 80, (GameActor a) => a.Experience - a.CurrentLevelStartExperience, (GameActor a) => a.NextLevelExperience - a.CurrentLevelStartExperience, new Color(0.34f, 0.89f, 1f, 1f), false, "ShortBar");
			num6 += num8 - 1;
			num6 += 5;
			this._headerIcons.Add(SpriteUtility.CreateSprite(num5, num6 - 3, num7, ResourceUtility.LoadTexture("Icons", "StatusMenu_Defense"), 0.5f, null, ""));
			this._staticLabels.Add(new TextBlock(num5 + 14, num6, num7, "DefenseHeaderLabel", GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader));
			num6 += num8 + 2;
			this._dividerLines.Add(new DividerLine(num5 - 1, num6 - 6, num7, num13));
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Physical Defense:", (GameActor a) => (int)a.PhysicalDefense, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.PhysicalDefenseWithoutStatModifers <= (int)a.PhysicalDefense) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 1, this._statRows[this._statRows.Count - 1], "Physical Defense:", "Mitigates incoming damage from physical damage sources.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Magical Defense:", (GameActor a) => (int)a.MagicalDefense, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.MagicalDefenseWithoutStatModifers <= (int)a.MagicalDefense) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 2, this._statRows[this._statRows.Count - 1], "Magical Defense:", "Mitigates incoming damage from magic damage sources.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Block Rate:", (GameActor a) => (int)a.BlockRate, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.BlockRateWithoutStatModifers <= (int)a.BlockRate) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 3, this._statRows[this._statRows.Count - 1], "Block Rate:", "The chance that incoming damage will be blocked, reducing the damage.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Block Strength:", (GameActor a) => (int)a.BlockStrength, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.BlockStrengthWithoutStatModifers <= (int)a.BlockStrength) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 4, this._statRows[this._statRows.Count - 1], "Block Strength:", "The amount that incoming damage will be reduced by when blocked.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Dodge Rate:", (GameActor a) => (int)a.DodgeRate, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, true, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.DodgeRateWithoutStatModifers <= (int)a.DodgeRate) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 5, this._statRows[this._statRows.Count - 1], "Dodge Rate:", "The chance that incoming damage will be dodged, evading all damage.");
			num6 += num8;
			num6 += num9;
			this._headerIcons.Add(SpriteUtility.CreateSprite(num5, num6 - 3, num7, ResourceUtility.LoadTexture("Icons", "StatusMenu_Utility"), 0.5f, null, ""));
			this._staticLabels.Add(new TextBlock(num5 + 14, num6, num7, "UtilityHeaderLabel", GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader));
			num6 += num8 + 2;
			this._dividerLines.Add(new DividerLine(num5 - 1, num6 - 6, num7, num13));
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "Speed:", (GameActor a) => (int)a.Speed, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.SpeedWithoutStatModifers <= (int)a.Speed) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 8, this._statRows[this._statRows.Count - 1], "Speed:", "Increases the position in the turn order.");
			num6 += num8;
			this._statRows.Add(new ChangeTrackingStatRow<GameActor>(num5, num6, "MP Regen:", (GameActor a) => (int)a.MpRegen, num11, num12, HorizontalAlignment.Left, HorizontalAlignment.Right, false, SystemColor.ColorDefault, 2, (GameActor a) => ((int)a.MpRegenWithoutStatModifers <= (int)a.MpRegen) ? SystemColor.ColorDefault : SystemColor.ColorKnockout, true, null, null));
			this._moreInfoGrid.AddElement(2, 9, this._statRows[this._statRows.Count - 1], "MP Regen:", "The amount of MP or rage gained per round.");
			num5 = 9;
			num6 = 15 + num2;
			num8 = 13;
			Window window2 = new Window("Bio Window", 0, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
			window2.UpdatePositionAndBounds(0, num6 - 1, 320, num + 1);
			window2.WindowGameObject.transform.parent = this._menu.transform;
			window2.ShowFrameAndBackground = true;
			num6 += 8;
			int num15 = num6;
			this._equipmentRows = new List<EquipmentRow>();
			this._equipmentRows.Add(new EquipmentRow(num5, num6, num7, "Weapon:", (GameActor a) => a.Weapon, SystemColor.ColorDefault, null));
			num6 += num8;
			this._equipmentRows.Add(new EquipmentRow(num5, num6, num7, "Offhand:", (GameActor a) => a.Shield, SystemColor.ColorDefault, null));
			num6 += num8;
			this._equipmentRows.Add(new EquipmentRow(num5, num6, num7, "Accessory:", (GameActor a) => a.Accessory, SystemColor.ColorDefault, delegate(GameActor a)
			{
				if (a.Accessory == null)
				{
					return string.Empty;
				}
				return a.Accessory.Name;
			}));
			num6 = num15;
			this._equipmentRows.Add(new EquipmentRow(num5 + 146, num6, num7, "Helm:", (GameActor a) => a.Helmet, SystemColor.ColorDefault, null));
			num6 += num8;
			this._equipmentRows.Add(new EquipmentRow(num5 + 146, num6, num7, "Armor:", (GameActor a) => a.Armor, SystemColor.ColorDefault, null));
			this._pageLeftTooltip = new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Top, num7, GameButton.Left, "Previous");
			this._pageRightTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Top, num7, GameButton.Right, "Next");
			this.ChangeActor(this._currentActor, true);
		}

		private void ChangeActor(GameActor newActor, bool resetEquipmentCursor = true)
		{
			this._currentActor = newActor;
			UnityEngine.Object.Destroy(this._actorFaceGraphic);
			this._actorFaceGraphic = SpriteUtility.CreateSprite(8, 23, 32502, ResourceUtility.LoadTexture("Menus", "portrait_" + newActor.Name.Split(new char[]
			{
				' '
			}).First<string>().ToLower(PlayerSettings.CultureInfo)), 0.5f, null, "");
			this._actorName.SetText(this._currentActor.Name, Array.Empty<string>());
			this._className.SetText(this._currentActor.ClassName, Array.Empty<string>());
			this._statRows.ForEach(delegate(ChangeTrackingStatRow<GameActor> s)
			{
				s.UpdateValue(this._currentActor, false);
			});
			this._levelRow.UpdateValue(newActor, false);
			this._expBar.SetOwner(this._currentActor);
			this._expBarNumbersLabel.UpdateValue(newActor, false);
			this._equipmentRows.ForEach(delegate(EquipmentRow e)
			{
				e.UpdateValue(newActor, false);
			});
			this._statModifiers.ForEach(delegate(InjuryIcon s)
			{
				this._moreInfoGrid.RemoveElement(s);
				s.Dispose();
			});
			this._statModifiers.Clear();
			int num = 120;
			int num2 = 23;
			int num3 = 32521;
			for (int i = 0; i < newActor.StatModifiers.Count; i++)
			{
				if (i < 3)
				{
					Sprite sprite = StatusEffectIconFactory.CreateIconSprite(newActor.StatModifiers[i].IconRect);
					InjuryIcon injuryIcon = new InjuryIcon(num, num2, num3, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuText, sprite);
					this._statModifiers.Add(injuryIcon);
					this._moreInfoGrid.AddElement(i, 0, injuryIcon, "Injury", "PWR and AGI lowered by 5%. Injuries can be removed by innkeepers.");
					num += (int)(sprite.rect.width * 0.5f) + 1;
				}
			}
		}

		protected override void Update()
		{
			base.Update();
			if (this._moreInfoGrid.Active)
			{
				this._moreInfoGrid.Update();
				return;
			}
			if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left) || GameInput.Instance.IsTriggered(GameButton.PageLeft) || GameInput.Instance.IsRepeated(GameButton.PageLeft))
			{
				if (this._actors.Count <= 1)
				{
					return;
				}
				SoundEffects.PlayCursor();
				int num = this._actors.IndexOf(this._currentActor) - 1;
				if (num < 0)
				{
					num = this._actors.Count - 1;
				}
				this.ChangeActor(this._actors[num], true);
				return;
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right) || GameInput.Instance.IsTriggered(GameButton.PageRight) || GameInput.Instance.IsRepeated(GameButton.PageRight))
			{
				if (this._actors.Count <= 1)
				{
					return;
				}
				SoundEffects.PlayCursor();
				int num2 = this._actors.IndexOf(this._currentActor) + 1;
				if (num2 >= this._actors.Count)
				{
					num2 = 0;
				}
				this.ChangeActor(this._actors[num2], true);
				return;
			}
			else
			{
				if (GameInput.Instance.IsTriggered(GameButton.MoreInfo))
				{
					this._moreInfoGrid.Activate();
					return;
				}
				if (GameInput.Instance.IsTriggered(GameButton.Cancel))
				{
					SoundEffects.PlayCancel();
					GameScene.RemoveCurrentScene(0.4f, 0.4f, null);
				}
				return;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			UnityEngine.Object.Destroy(this._menu);
			UnityEngine.Object.Destroy(this._actorFaceGraphic);
			this._statModifiers.ForEach(delegate(InjuryIcon x)
			{
				x.Dispose();
			});
			this._moreInfoGrid.Dispose();
			this._actorName.Dispose();
			this._className.Dispose();
			this._equipmentRows.ForEach(delegate(EquipmentRow x)
			{
				x.Dispose();
			});
			this._expBar.Dispose();
			this._expBarLabel.Dispose();
			this._expBarNumbersLabel.Dispose();
			this._staticLabels.ForEach(delegate(TextBlock x)
			{
				x.Dispose();
			});
			this._statRows.ForEach(delegate(ChangeTrackingStatRow<GameActor> x)
			{
				x.Dispose();
			});
			this._pageLeftTooltip.Dispose();
			this._pageRightTooltip.Dispose();
			this._headerIcons.ForEach(delegate(GameObject x)
			{
				UnityEngine.Object.Destroy(x);
			});
			this._dividerLines.ForEach(delegate(DividerLine x)
			{
				x.Dispose();
			});
			this._levelRow.Dispose();
		}

		private MoreInfoGrid _moreInfoGrid;

		private List<GameActor> _actors;

		private GameActor _currentActor;

		private GameObject _menu;

		private GameObject _actorFaceGraphic;

		private TextBlock _actorName;

		private TextBlock _className;

		private List<GameObject> _headerIcons;

		private List<TextBlock> _staticLabels;

		private List<ChangeTrackingStatRow<GameActor>> _statRows;

		private StatRow<GameActor, int> _levelRow;

		private TextBlock _expBarLabel;

		private DoubleStatRow<GameActor, int> _expBarNumbersLabel;

		private ShortHudBar<GameActor> _expBar;

		private List<InjuryIcon> _statModifiers;

		private List<EquipmentRow> _equipmentRows;

		private ButtonTooltip _pageLeftTooltip;

		private ButtonTooltip _pageRightTooltip;

		private List<DividerLine> _dividerLines;
	}
}
