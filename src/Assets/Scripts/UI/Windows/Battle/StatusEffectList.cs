/*
 * Lists a player's status effects in up to eight rows, each with an icon, the effect name and the
 * turns left, and moves a highlight cursor over those rows. SetEffects rebuilds the rows, keeping
 * its existing text blocks and adding more when the list grows. Setting Active to true puts the
 * cursor on the first row, and Update moves it on Up or Down while Active is true. SelectedValue
 * returns the primary effect under the cursor, or null when the list is empty.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Battle;
using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.UI.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.UI.Windows.Battle
{
	public class StatusEffectList
	{
		public const int MAX_EFFECTS_TO_DISPLAY = 8;

		private List<StatusEffectDisplay> _effects;

		private List<StatusEffectIcon> _icons;
		private List<TextBlock> _names;
		private List<TextBlock> _turns;
		private int _index;

		public int Count
		{
			// This counts every effect passed in, including any beyond the eight rows shown.
			get { return this._effects.Count; }
		}

		public StatusEffect SelectedValue
		{
			get
			{
				return this._effects.Count == 0 ? null : this._effects[this._index].PrimaryEffect;
			}
		}

		private int _x;
		private int _y;
		private int _z;

		private bool _visible;
		public bool Visible
		{
			get { return this._visible; }
			set
			{
				this._visible = value;
				this._icons.ForEach(x => x.Visible = this._visible);
				for (int i = 0; i < this._names.Count; i++)
				{
					// Text blocks left over from a longer earlier list stay hidden past the
					// current effect count.
					this._names[i].Visible = this._visible && i < this._effects.Count;
				}
				for (int i = 0; i < this._turns.Count; i++)
				{
					this._turns[i].Visible = this._visible && i < this._effects.Count;
				}
			}
		}

		public StatusEffectList(int x, int y, int z)
		{
			this._x = x;
			this._y = y;
			this._z = z;

			this._effects = new List<StatusEffectDisplay>();

			this._icons = new List<StatusEffectIcon>();
			this._names = new List<TextBlock>();
			this._turns = new List<TextBlock>();
		}

		public void SetEffects(List<StatusEffectDisplay> effects)
		{
			// Copying the list stops later changes to the caller's list from shifting the rows.
			this._effects = new List<StatusEffectDisplay>(effects);

			// Clear until it's populated again
			this._icons.ForEach(x => x.Visible = false);
			// Icons belong to the effect displays, so their list is rebuilt on each call, while
			// the text blocks are kept and reused.
			this._icons.Clear();
			this._names.ForEach(x => x.Visible = false);
			this._turns.ForEach(x => x.Visible = false);
			var rowY = _y;
			const int itemHeight = 12;
			// Rows are 12 pixels apart. Starting at y = 100, three effects sit at 100, 112 and
			// 124, with their icons at 107, 119 and 131.
			for (int i = 0; i < this._effects.Count && i < MAX_EFFECTS_TO_DISPLAY; ++i)
            {
				this._icons.Add(this._effects[i].ExpandedTargetWindowIcon);
				this._icons[i].SetPosition(this._x, rowY + 7);
				this._icons[i].Visible = true;
				if (i >= this._names.Count)
				{
					this._names.Add(new TextBlock(s => this._x + 11, rowY - 2, this._z,
						this._effects[i].PrimaryEffect.Name, GameFont.GetColor(SystemColor.ColorDefault), Text.GameFontType.ListText));
				}
				else
				{
					this._names[i].SetText(this._effects[i].PrimaryEffect.Name);
				}
				// New and reused blocks both end up on the row's y.
				this._names[i].Y = rowY;
				this._names[i].Visible = true;


				// A count of 10 or more shows no number.
				string turnText = this._effects[i].TurnsRemaining >= 10 ? string.Empty : effects[i].TurnsRemaining.ToString();				
				if (i >= this._turns.Count)
				{
					this._turns.Add(new TextBlock(s => this._x + 72, rowY - 2, this._z,
						turnText, GameFont.GetColor(SystemColor.ColorCritical), Text.GameFontType.ListText));
				}
				else
				{
					this._turns[i].SetText(turnText, GameFont.GetColor(SystemColor.ColorCritical));
				}
				this._turns[i].Y = rowY;
				this._turns[i].Visible = true;				
				
				rowY += itemHeight;
            }
		}

		private bool _active;
		public bool Active
		{
			get { return this._active; }
			set
			{
				this._active = value;
				// Set the cursor to the top item
				if (this._active)
				{
					this._index = 0;
					if (this._effects.Count > 0)
						this._names[this._index].SetColor(GameFont.GetColor(SystemColor.Highlight));
				}
				else
				{
					if (this._effects.Count > 0)
						this._names[this._index].SetColor(GameFont.GetColor(SystemColor.ColorDefault));
					// The current row loses its highlight before the index resets, so no
					// highlighted row is left behind.
					this._index = 0;
				}
			}
		}

		public void Update()
		{
			if (!this.Active)
				return;

			var index = 0;

			if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
			{
				// Down stops at the last effect or at the eighth row, whichever comes first. Down
				// is checked before Up, so Down wins when both are pressed.
				if (this._index + 1 < this._effects.Count && this._index + 1 < MAX_EFFECTS_TO_DISPLAY)
					index = 1;
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
			{
				if (this._index > 0)
					index = -1;
			}

			// When the cursor doesn't move, no sound plays and no colors change.
			if (index == 0)
				return;

			SoundEffects.PlayCursor();
			this._names[this._index].SetColor(GameFont.GetColor(SystemColor.ColorDefault));
			this._index += index;
			this._names[this._index].SetColor(GameFont.GetColor(SystemColor.Highlight));
		}

		public void Dispose()
		{
			this._icons.ForEach(x => x.Dispose());
			this._names.ForEach(x => x.Dispose());
			this._turns.ForEach(x => x.Dispose());
		}
	}
}
