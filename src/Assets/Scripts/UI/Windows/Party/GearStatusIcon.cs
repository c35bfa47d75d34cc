/*
 * Draws one equipment slot for an actor: a background frame, the equipped item's icon centred on
 * it, a plus badge when the slot can be upgraded, and a tier label below. The constructor builds
 * all four pieces and then calls Refresh, which reads the actor's current item and upgrade state.
 * Visible and Refresh both combine that state with the stored visibility, so a hidden slot stays
 * hidden when refreshed.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Party
{
    public class GearStatusIcon
    {
        private GameObject _background;
        private GameObject _icon;
        private TextBlock _tier;
        private GameObject _plusIcon;

        private readonly GameActor _actor;
        private readonly ItemType _itemSlot;

        private int _x;
        private int _y;

        private Texture2D _itemIconTexture;

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                _background.SetActive(value);
                // The icon and badge appear only when the slot holds an item or can be upgraded,
                // even when the whole control is made visible.
                _icon.SetActive(value && _actor.GetEquippedItem(_itemSlot) != null);
                _plusIcon.SetActive(value && _actor.CanUpgrade(_itemSlot));
                _tier.Visible = value;
            }
        }

        public GearStatusIcon(int x, int y, int z, GameActor actor, ItemType slot)
        {
            _x = x;
            _y = y;
            _visible = true;

            _actor = actor;
            _itemSlot = slot;

            var iconBackgroundGraphics = ResourceUtility.LoadTexture("Icons", "ItemSlotBackground");
            _background = SpriteUtility.CreateSprite(x, y, z, iconBackgroundGraphics);

            _itemIconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");
            // Centres a 16 by 11 icon on the background and nudges it down one pixel; with a
            // 20-pixel-wide background the icon starts 2 pixels in.
            _icon = SpriteUtility.CreateSprite(x + (iconBackgroundGraphics.width - 16) / 2, y + (iconBackgroundGraphics.height - 11) / 2 + 1, _itemIconTexture, EquippableItem.EmptyIconRect, z + 1);

            var plusTexture = ResourceUtility.LoadTexture("Icons", "PlusIcon");
            _plusIcon = SpriteUtility.CreateSprite(x + 16 - plusTexture.width / 2 - 2, y - plusTexture.height / 2 + 1, z + 2, plusTexture);

            // The x position is computed from the text, so each SetText re-centres the tier label
            // on the slot's x; an 8-pixel-wide string starts at x - 3.
            _tier = new TextBlock((s) => _x - (GameFont.MeasureStringWidth(s, GameFontType.OutlinedMenuText, true) / 2 - 1)
                                , y + 11 + 1, z + 2, string.Empty, GameFont.GetColor(SystemColor.ColorCritical), GameFontType.OutlinedMenuText);

            Refresh();
        }

        public void Refresh()
        {
            var item = _actor.GetEquippedItem(_itemSlot);

            _tier.SetText(item == null ? string.Empty : item.TierDisplayText);
            _icon.SetActive(_visible && item != null);

            if (item != null)
            {
                // Builds a sprite from the item's rectangle in the shared icon sheet at 16 pixels
                // per unit, replacing the sprite set at construction.
                _icon.GetComponent<SpriteRenderer>().sprite = Sprite.Create(_itemIconTexture, item.SpriteRect, Vector2.zero, 16);
            }

            bool canUpgrade = _actor.CanUpgrade(_itemSlot);
            _plusIcon.SetActive(_visible && canUpgrade);
        }

        public void Dispose()
        {
            GameObject.Destroy(_background);
            GameObject.Destroy(_icon);
            GameObject.Destroy(_plusIcon);

            _tier.Dispose();
        }
    }
}
