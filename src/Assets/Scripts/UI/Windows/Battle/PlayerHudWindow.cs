/*
 * Builds one player's battle HUD entry from a face sprite, an HP bar, an MP bar and a row of
 * status effect icons, laid out for the screen aspect ratio. SetAspectRatio runs from the
 * constructor and again on any ratio change: it destroys earlier objects and rebuilds them, and it
 * stores the entry's left edge in _x for UpdateStatusEffectIcons. Update refreshes both bars, and
 * Visible switches every piece together.
 */
using UnityEngine;
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Config;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Player;
using Assets.Scripts.UI.Controls.HudBars;
using System;
using System.Linq;

namespace Assets.Scripts.UI.Windows.Battle
{
	public class PlayerHudWindow
	{
		// Position
		private GameObject _anchor;
		private GameObject _face;
		private IHudBar _hpBar;
		private IHudBar _mpBar;
		private int _x;
		private int _y;
		private int _z;

		// Battler
		private int _playerIndex;

		public PlayerBattler Player { get; private set; }

		public bool Visible
		{
			get { return this._hpBar.Visible; }
			set
			{
				// The HP bar's visibility stands for the whole entry, so assigning the current
				// value again does nothing.
				if (this._hpBar.Visible == value)
					return;
				this._hpBar.Visible = value;
				this._mpBar.Visible = value;
				this._face.SetActive(value);
				this._anchor.SetActive(value);
				this.Player.StatusEffectDisplays.ForEach(x => x.Visible = value);
			}
		}
		public PlayerHudWindow(PlayerBattler battler, int playerIndex, int y, int z)
		{
			this.Player = battler;
			this._playerIndex = playerIndex;
			this._y = y;
			this._z = z;
			this.SetAspectRatio(CustomSettings.CurrentAspectRatio);
		}

		public void SetAspectRatio(AspectRatio aspectRatio)
		{
			if (this._anchor != null)
				this.Dispose();
			int windowWidth = aspectRatio == AspectRatio.Ratio16x10 ? 95 : (aspectRatio == AspectRatio.Ratio16x9 ? 102 : 79);
			int playerWidth = aspectRatio == AspectRatio.Ratio16x10 ? 4 : (aspectRatio == AspectRatio.Ratio16x9 ? 10 : -1);

			// At 16:9 with player index 2, x is MinScreenX + 10 + 2 * 102 = MinScreenX + 214.
			int x = GameScreen.MinScreenX + playerWidth + this._playerIndex * windowWidth;
			int y = this._y;

			this._anchor = new GameObject { name = "Player HUD - " + this.Player.Name };

			// Faces sit four to a row in 48-pixel cells. FaceIndex 5 gives faceX = 48 and faceY =
			// 48, so the rect's y is 192 - 48 - 48 = 96, counted up from the bottom of a sheet
			// taken as 192 pixels tall, as Unity texture rects are.
			var faceX = (this.Player.FaceIndex % 4) * 48;
			var faceY = (this.Player.FaceIndex / 4) * 48;
			var faceRect = new Rect(faceX, 192 - faceY - 48, 48, 48);

			this._face = SpriteUtility.CreateSprite(
				x, y, ResourceUtility.Faceset(this.Player.FaceGraphicName), faceRect,
				this._z, "Battle HUD Face", parent: null);
			// Parenting the face to the anchor places it in the anchor's object tree.
			this._face.transform.parent = this._anchor.transform;

			var barWidth = aspectRatio == AspectRatio.Ratio16x10 ? 33 : (aspectRatio == AspectRatio.Ratio16x9 ? 33 : 32);
			
			// Account for beginning of the bar
			this._x = x;
			x += barWidth;

			// _y is left unchanged. Only this local copy moves down, 17 pixels for the HP bar and
			// 16 more for the MP bar.
			y += 17;

			var barMaxWidth = aspectRatio == AspectRatio.Ratio16x10 ? 52 : (aspectRatio == AspectRatio.Ratio16x9 ? 63 : 46);
			this._hpBar = new TallHudBar<CharacterStats>(this.Player.BattlerStats, x, y, this._z, barMaxWidth, a => a.Hp, a => a.MaxHp, new Color(0f, 0.84f, 0f, 1f));

			y += 16;

			var berserker = this.Player.BattlerStats.SpecializationClass == CharacterSpecializationClass.Berserker;
			this._mpBar = new TallHudBar<CharacterStats>(this.Player.BattlerStats, x, y, this._z, barMaxWidth, a => (int)a.Mp, a => (int)a.MaxMp, berserker ? GameFont.GetColor(SystemColor.RageBarRed) : new Color(0f, 0.65f, 1f, 1f));

			this.UpdateStatusEffectIcons();
		}

		public void UpdateStatusEffectIcons()
		{
			// The icon cap follows the current ratio: 6 at 16:9, 5 at 16:10 and 4 otherwise.
			var playerCount = CustomSettings.CurrentAspectRatio == AspectRatio.Ratio16x9 ? 6 : (CustomSettings.CurrentAspectRatio == AspectRatio.Ratio16x10 ? 5 : 4);

			// Effects that persist beyond battle come first. Harmful effects then come before
			// beneficial ones, because false sorts ahead of true.
			var effects = this.Player.StatusEffectDisplays.OrderByDescending(e => e.PrimaryEffect.PersistsBeyondBattle).ThenBy(e => e.PrimaryEffect.IsBeneficial).ToArray();

			int iconStartingX = this._x + 36;
			int iconStartingY = this._y + 11;
			for (int i = 0; i < effects.Length && i < playerCount; ++i)
			{
				var icon = effects[i].HudIcon;
				icon.SetPosition(iconStartingX, iconStartingY);
				icon.Visible = true;
				// Each next icon starts one pixel past the right edge of the previous one.
				iconStartingX += icon.Width + 1;
			}
		}

		public void Update()
		{
			this._hpBar.Update();
			this._mpBar.Update();
		}

		public void Dispose()
		{
			UnityEngine.Object.Destroy(this._anchor);
			UnityEngine.Object.Destroy(this._face);
			this._hpBar.Dispose();
			this._mpBar.Dispose();
		}
	}
}
