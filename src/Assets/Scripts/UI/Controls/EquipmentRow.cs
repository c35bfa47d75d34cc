/*
 * Shows one equipment slot as a stat name followed by the equipped item's icon and name. The
 * constructor builds the name label and an IconTextBlock with a placeholder icon cut from the
 * ItemIcons sheet. UpdateValue reads the item from a GameActor through the accessor and cuts its
 * icon out of the same sheet using the item's SpriteRect. It shows either the item name or the
 * text from the optional display-name function.
 */
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using System;
using UnityEngine;

namespace Assets.Scripts.UI.Controls
{
    public class EquipmentRow : IColorableText
    {
        protected int X { get; private set; }
        protected int Y { get; private set; }
        protected int Z { get; private set; }

        private TextBlock _label;
        private IconTextBlock _valueLabel;
        private Func<GameActor, EquippableItem> _valueAccessor;
        private Func<GameActor, string> _itemDisplayName;
        private Texture2D _itemIconTexture;
        
        public virtual bool Visible
        {
            get
            {
                return _label.Visible;
            }
            set
            {
                _label.Visible = value;
                _valueLabel.Visible = value;
            }
        }

        public EquipmentRow(int x, int y, int z, string statName, Func<GameActor, EquippableItem> valueAccessor, SystemColor valueColor = SystemColor.ColorDefault, Func<GameActor, string> itemDisplayName = null)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            _valueAccessor = valueAccessor;
            _itemDisplayName = itemDisplayName;

            int labelWidth = 42;
            // The label's x is computed from its own text so that it ends at X + 42, which
            // right-aligns stat names of any length. For example, a name 30 pixels wide starts at
            // X + 12.
            _label = new TextBlock(
                (s) => this.X + labelWidth - GameFont.MeasureStringWidth(s),
                y,
                z,
                statName,
                GameFont.GetColor(SystemColor.ColorCritical),
                GameFontType.MenuText);
            // The value label starts 2 pixels past the 42-pixel label column.
            x += labelWidth + 2; // pixel padding

            _itemIconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");
            // The placeholder icon is the 16x11 region at the sheet's origin, at 16 pixels per
            // world unit.
            Sprite icon = Sprite.Create(_itemIconTexture, new UnityEngine.Rect(0, 0, 16, 11), Vector2.zero, 16f);

            string text = string.Empty;
            _valueLabel = new IconTextBlock(x, y, this.Z, text, GameFont.GetColor(valueColor), GameFontType.MenuText, icon);
        }

        public void SetColor(Color color)
        {
            _label.SetColor(color);
        }

        public void SetValueColor(Color color)
        {
            _valueLabel.SetColor(color);
        }

        public virtual void UpdateValue(GameActor battler, bool obfuscateValue = false)
        {
            EquippableItem item = _valueAccessor(battler);
            // An empty slot gets no icon and empty text. Otherwise a new Sprite is cut from the
            // sheet at the item's SpriteRect on every call.
            Sprite icon = item == null ? null : Sprite.Create(_itemIconTexture, item.SpriteRect, Vector2.zero, 16f);
            string text = item == null ? string.Empty : item.Name;
            // When a display-name function is supplied, its text replaces the item name, including
            // for an empty slot.
            if (_itemDisplayName != null)
            {
                text = _itemDisplayName(battler);
            }         

            _valueLabel.SetText(text);
            _valueLabel.SetIcon(icon);
        }

        public virtual void Dispose()
        {
            _label.Dispose();
            _valueLabel.Dispose();
        }
    }
}
