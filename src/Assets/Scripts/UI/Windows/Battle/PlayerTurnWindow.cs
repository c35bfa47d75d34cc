/*
 * Abstract base for the battle window shown on a player's turn. It draws a framed background, the
 * player's icon and first name, and a divider line, and it gives subclasses the content area below
 * them through the Content* properties. SetPlayer fills in the icon and the name. Visible and
 * Dispose handle only these shared parts and are virtual, so subclasses can extend them.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.UI.Controls;
using UnityEngine;
using System;
using Assets.Scripts.Graphics;

namespace Assets.Scripts.UI.Windows.Battle
{
	public abstract class PlayerTurnWindow
	{
		private GameObject _icon;
		private TextBlock _name;
		private Window _background;
		private DividerLine _dividerLine;

		protected int ContentStartX { get; private set; }
		protected int ContentStartY { get; private set; }
		protected int ContentWidth { get; private set; }
		protected int ContentHeight { get; private set; }

		public virtual bool Visible
		{
			get { return this._icon.activeSelf; }
			set
			{
				this._icon.SetActive(value);
				this._name.Visible = value;
				this._dividerLine.Visible = value;
				this._background.Visible = value;
			}
		}

		public PlayerTurnWindow(int x, int y, int z, int width, int height)
		{
			var turnWindowOriginX = x;

			this.ContentStartX = x + 9;
			this.ContentStartY = y + 27;
			this.ContentWidth = width - 8;	// starts at x + 8
			this.ContentHeight = height - 3 - 26; // starts at y + 26

			// Offsetting z by -32501 puts the background behind the icon, name and divider, which
			// are drawn at z + 1.
			var backgroundZ = z - 32501;
			this._background = new Window(string.Empty, backgroundZ, WindowCorner.Plain,
				WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
			this._background.ShowFrameAndBackground = true;
			this._background.UpdatePositionAndBounds(x, y, width, height);

			// Load up the icon for Lita
			var iconTex = ResourceUtility.LoadTexture("Icons", "Battle Window Icon - Lita");

			const int PADDING = 6;
			x += PADDING;
			y += PADDING + 1;

			const int PADDING_MINOR = 3;

			// Player icon
			this._icon = SpriteUtility.CreateSprite(x, y - 2, z + 1, iconTex, parent: null);

			// Label
			y += 6;
			x += iconTex.width + PADDING_MINOR;
			this._name = new TextBlock(x, y, z + 1, string.Empty, GameFont.GetColor(SystemColor.ColorCritical));

			y += 6;
			this._dividerLine = new DividerLine(turnWindowOriginX + PADDING, y, z + 1, width - (2 * PADDING));
		}

		public virtual void SetPlayer(PlayerBattler player)
		{
			// Only the first space-separated word of the name is shown.
			this._name.SetText(player.Name.Split(' ')[0]);
			// The sprite's pivot is its bottom-left corner, at 16 pixels per unit.
			this._icon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(player.PlayerTurnWindowIcon,
				new Rect(0, 0, player.PlayerTurnWindowIcon.width, player.PlayerTurnWindowIcon.height), Vector2.zero, 16f);
		}

		public virtual void Dispose()
		{
			UnityEngine.Object.Destroy(this._icon);
			this._name.Dispose();
			this._background.Dispose();
			this._dividerLine.Dispose();
		}
	}
}
