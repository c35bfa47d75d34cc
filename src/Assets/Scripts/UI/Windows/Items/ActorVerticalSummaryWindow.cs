/*
 * Builds a compact vertical summary card for one actor: a face sprite cut from a faceset texture,
 * the first word of the name, the level, HP and MP rows, and up to five status-modifier entries
 * with icons. The constructor computes the whole layout once by stepping a running y coordinate,
 * so each control's position depends on the order in which the controls are created. Later, only
 * the HP and MP rows refresh, through UpdateValues reading the stored actor. The name, level and
 * modifier entries keep the values they had at construction.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Scripts.Battle.StatusEffects;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.UI.Windows.Items {
	public class ActorVerticalSummaryWindow {
		private GameObject _face;
		private TextBlock _name;
		private LabeledTextBlock _level;

		private DoubleStatRow<GameActor, int> _hpLabel;
		private DoubleStatRow<GameActor, int> _mpLabel;

		private GameActor _character;

		private List<IconTextBlock> _statModifiers;

		public bool Visible {
			get {
				// Visibility is read from the face sprite alone, because the setter keeps every
				// part in step with it.
				return this._face.activeSelf;
			}

			set {
				this._face.SetActive(value);
				this._name.Visible = value;
				this._level.Visible = value;
				this._hpLabel.Visible = value;
				this._mpLabel.Visible = value;
				this._statModifiers.ForEach(x => x.Visible = value);
			}
		}

		public ActorVerticalSummaryWindow(GameActor character, int x, int y, int zOffset) {
			this._character = character;
			int yStep = 10;
			int z = 32501 + zOffset;

			y += 8;
			// Faces sit four per row in 48-pixel cells, and the row is flipped because Unity rect
			// origins are at the bottom; for FaceIndex 5, x = 1*48 = 48 and y = 192 - 48 - 48 =
			// 96.
			Rect faceRect = new Rect(character.FaceIndex % 4 * 48, 192 - (character.FaceIndex / 4 * 48) - 48, 48, 48);
			this._face = SpriteUtility.CreateSprite(x + 2, y - 3, ResourceUtility.Faceset(character.FaceTextureName), faceRect, 32501 + zOffset + 2);

			x += 8;
			y -= 2;

			int indentation = 32;

			// Only the text before the first space is shown; a name with no space is shown whole.
			this._name = new TextBlock(x + indentation, y, z, character.Name.Split(' ')[0], GameFont.GetColor(SystemColor.ColorDefault));
			y += yStep;

			this._level = new LabeledTextBlock(x + indentation, y, z, "Lv.", character.Level.ToString(), SystemColor.ColorCritical, SystemColor.ColorDefault);
			y += yStep;

			y += 31;

			int labelWidth = 12;

			this._hpLabel = new DoubleStatRow<GameActor, int>(x, y, "HP:", a => a.Hp, a => a.MaxHp, labelWidth, 0, HorizontalAlignment.Right, HorizontalAlignment.Left, false, SystemColor.ColorDefault, zOffset);
			y += yStep;

			this._mpLabel = new DoubleStatRow<GameActor, int>(x, y, "MP:", a => (int)a.Mp, a => (int)a.MaxMp, labelWidth, 0, HorizontalAlignment.Right, HorizontalAlignment.Left, false, SystemColor.ColorDefault, zOffset);
			y += yStep;

			yStep = 10;
			this._statModifiers = new List<IconTextBlock>();
			x--;
			y += 1;
			// At most five modifiers are listed, and any beyond the fifth are not shown at all.
			for(int i = 0; i < character.StatModifiers.Count && i < 5; i++) {
				Sprite iconSprite = StatusEffectIconFactory.CreateIconSprite(character.StatModifiers[i].IconRect);
				this._statModifiers.Add(new IconTextBlock(x, y, z, character.StatModifiers[i].Name, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuText, iconSprite));

				y += yStep;
			}
		}

		public void UpdateValues() {
			// Only these two rows track later changes; a changed level or modifier set is not
			// reflected until a new window is built.
			this._hpLabel.UpdateValue(this._character);
			this._mpLabel.UpdateValue(this._character);
		}

		public void Dispose() {
			Object.Destroy(this._face);
			this._name.Dispose();
			this._level.Dispose();
			this._hpLabel.Dispose();
			this._mpLabel.Dispose();
			this._statModifiers.ForEach(x => x.Dispose());
		}
	}
}
