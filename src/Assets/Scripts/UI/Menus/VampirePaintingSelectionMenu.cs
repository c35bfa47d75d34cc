/*
 * Lets the player pick one of eight painting items to hang on one of three easels, and records the
 * choice in game switches. Start lays out a row of eight PaintingSlot sprites, with a two-line
 * description above them and button hints below, then highlights the first slot. Update moves the
 * highlight left and right with wrap-around. On Action it places the highlighted painting through
 * PlacePaintingOnEasel and closes the scene. Each easel owns a block of eight consecutive
 * switches, one per painting, and exactly one switch of that block is set after a placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using UnityEngine;

namespace Assets.Scripts.UI.Menus
{
    public class VampirePaintingSelectionMenu : MenuScene
    {
        /// <summary>
        /// Turned off here; Start creates its own translucent black band from y 144 downward
        /// instead.
        /// </summary>
        protected override bool ShowAlphaLayer
        {
            get { return false; }
        }

        #region IDs

        /// <summary>
        /// Item IDs of the eight paintings run consecutively from 19 to 26 in slot order, which
        /// Update depends on when it turns the highlighted index into an item ID.
        /// </summary>
        private const int PAINTING_FOUR_LIGHTS_ID = 19;
        private const int PAINTING_REFRACT_ID = 20;
        private const int PAINTING_NIGHT_ID = 21;
        private const int PAINTING_GODLIKE_ID = 22;
        private const int PAINTING_ARTIFACTS_ID = 23;
        private const int PAINTING_CANDLES_ID = 24;
        private const int PAINTING_PROPHECY_ID = 25;
        private const int PAINTING_WITHERED_ID = 26;

        #endregion

        /// <summary>
        /// Picks the switch block: 1 uses 501, 2 uses 509, and any other value uses 517.
        /// </summary>
        public VampirePaintingSelectionMenu(int paintingEaselNumber)
        {
            _paintingEaselNumber = paintingEaselNumber;
        }

        public override void Start()
        {
            base.Start();

            if (!CanStart)
                return;

            // Only the empty texture's width drives the spacing, so every slot is spaced as if it
            // had that width.
            var empty = ResourceUtility.LoadTexture("Menus", "VampirePainting_Empty");
            const int z = 32501;

            // Painting positions >
            int y1 = 144;
            // Splits the spare width of a 320-pixel row into nine integer gaps, one before each
            // slot and one after the last. For a 30-pixel texture, (320 - 240) / 9 = 8, so
            // slotSize is 38 and slots start at x 8, 46, 84 and so on up to 274.
            int spriteGap = (320 - empty.width * 8) / 9; // Should actually be 320/9 if all sprites were 0 width
            int slotSize = spriteGap + empty.width;
            int x = spriteGap;

            // Backgrounds >
            _alphaBackground = TransitionManager.CreateAlphaWindow(GameScreen.MinPossibleScreenX, y1, GameScreen.MaxPossibleWidth, 240, new Color(0f, 0f, 0f, 0.85f));
            // Two below the z used by the text and sprites, so the dark band sorts behind them.
            _alphaBackground.GetComponent<SpriteRenderer>().sortingOrder = z - 2;

            // Texts >
            y1 += 8;
            // Centres each string on the visible screen by subtracting half the measured text
            // width from half the screen width, then offsetting by MinScreenX.
            _paintingDescriptionLine1 = new TextBlock(s => GameScreen.Width / 2 - GameFont.MeasureStringWidth(s) / 2 + GameScreen.MinScreenX, y1, z, string.Empty);
            y1 += 10;
            // Uses the first line's current X instead of centring itself, so the second line
            // starts at the same left edge as the first.
            _paintingDescriptionLine2 = new TextBlock(s => _paintingDescriptionLine1.X, y1, z, string.Empty);
            y1 += 12;

            // Sprites >
            _paintingSprites = new List<PaintingSlot>();
            _paintingSprites.Add(new PaintingSlot(x, y1, z, PAINTING_FOUR_LIGHTS_ID));
            x += slotSize;
            _paintingSprites.Add(new PaintingSlot(x, y1, z, PAINTING_REFRACT_ID));
            x += slotSize;
            _paintingSprites.Add(new PaintingSlot(x, y1, z, PAINTING_NIGHT_ID));
            x += slotSize;
            _paintingSprites.Add(new PaintingSlot(x, y1, z, PAINTING_GODLIKE_ID));
            x += slotSize;
            _paintingSprites.Add(new PaintingSlot(x, y1, z, PAINTING_ARTIFACTS_ID));
            x += slotSize;
            _paintingSprites.Add(new PaintingSlot(x, y1, z, PAINTING_CANDLES_ID));
            x += slotSize;
            _paintingSprites.Add(new PaintingSlot(x, y1, z, PAINTING_PROPHECY_ID));
            x += slotSize;
            _paintingSprites.Add(new PaintingSlot(x, y1, z, PAINTING_WITHERED_ID));
            // With the steps above, the description lines land at y 152 and 162, the sprites at
            // 174 and these tooltips at 214.
            y1 += 40;

            // Help
            _okButtonTooltip = new ButtonTooltip(12, y1, z, GameButton.Action, "Select Painting");
            _cancelButtonTooltip = new ButtonTooltip(264, y1, z, GameButton.Cancel, "Cancel");

            // Highlight one >
            UpdateSelection();
        }

        /// <summary>
        /// Only turns the new slot's highlight on and refreshes the text, so callers must clear the
        /// old slot's Highlighted before changing _highlightedIndex. A slot the player doesn't own
        /// has no description lines, so both text blocks are cleared.
        /// </summary>
        private void UpdateSelection()
        {
            var p = _paintingSprites[_highlightedIndex];
            p.Highlighted = true;
            _paintingDescriptionLine1.SetText(p.DescriptionLines.Length >= 1 ? p.DescriptionLines[0] : string.Empty);
            _paintingDescriptionLine2.SetText(p.DescriptionLines.Length > 1 ? p.DescriptionLines[1] : string.Empty);
        }

        /// <summary>
        /// Swaps the painting on this easel. It returns the painting currently hung to the
        /// inventory, clears the easel's eight switches, sets the switch for the new painting and
        /// removes that painting from the inventory. Only the first set switch in offset order 0 to
        /// 7 is returned, so at most one painting comes back.
        /// </summary>
        private void PlacePaintingOnEasel(int paintingItemId)
        {
            // Example: easel 2 gives 509, so offsets 0 to 7 are switches 509 to 516.
            int easelSwitchId = _paintingEaselNumber == 1 ? PAINTING_EASEL_1_SWITCH_ID : (_paintingEaselNumber == 2 ? PAINTING_EASEL_2_SWITCH_ID : PAINTING_EASEL_3_SWITCH_ID);
            if (MainData.GetSwitch(easelSwitchId))
                MainData.PlayerData.AddItem(PAINTING_GODLIKE_ID, 1, true, false); // IDs can't be switched to and from depending on which easel. Instead we give back here, based on the easel
            else if (MainData.GetSwitch(easelSwitchId + 1))
                MainData.PlayerData.AddItem(PAINTING_PROPHECY_ID, 1, true, false);
            else if (MainData.GetSwitch(easelSwitchId + 2))
                MainData.PlayerData.AddItem(PAINTING_WITHERED_ID, 1, true, false);
            else if (MainData.GetSwitch(easelSwitchId + 3))
                MainData.PlayerData.AddItem(PAINTING_CANDLES_ID, 1, true, false);
            else if (MainData.GetSwitch(easelSwitchId + 4))
                MainData.PlayerData.AddItem(PAINTING_ARTIFACTS_ID, 1, true, false);
            else if (MainData.GetSwitch(easelSwitchId + 5))
                MainData.PlayerData.AddItem(PAINTING_NIGHT_ID, 1, true, false);
            else if (MainData.GetSwitch(easelSwitchId + 6))
                MainData.PlayerData.AddItem(PAINTING_REFRACT_ID, 1, true, false);
            else if (MainData.GetSwitch(easelSwitchId + 7))
                MainData.PlayerData.AddItem(PAINTING_FOUR_LIGHTS_ID, 1, true, false);
            // All eight are cleared so that only the newly placed painting's switch is set
            // afterwards.
            MainData.SetSwitch(easelSwitchId + 0, false);
            MainData.SetSwitch(easelSwitchId + 1, false);
            MainData.SetSwitch(easelSwitchId + 2, false);
            MainData.SetSwitch(easelSwitchId + 3, false);
            MainData.SetSwitch(easelSwitchId + 4, false);
            MainData.SetSwitch(easelSwitchId + 5, false);
            MainData.SetSwitch(easelSwitchId + 6, false);
            MainData.SetSwitch(easelSwitchId + 7, false);

            // Offsets match the give-back order above, so a placed painting maps back to itself.
            // Placing Withered (26) on easel 2 sets 509 + 2 = 511, and the next placement on that
            // easel returns Withered from that switch.
            int switchOffset;
            switch (paintingItemId)
            {
                case PAINTING_GODLIKE_ID:
                    switchOffset = 0;
                    break;
                case PAINTING_PROPHECY_ID:
                    switchOffset = 1;
                    break;
                case PAINTING_WITHERED_ID:
                    switchOffset = 2;
                    break;
                case PAINTING_CANDLES_ID:
                    switchOffset = 3;
                    break;
                case PAINTING_ARTIFACTS_ID:
                    switchOffset = 4;
                    break;
                case PAINTING_NIGHT_ID:
                    switchOffset = 5;
                    break;
                case PAINTING_REFRACT_ID:
                    switchOffset = 6;
                    break;
                case PAINTING_FOUR_LIGHTS_ID:
                    switchOffset = 7;
                    break;
                // Any other ID shares offset 0 with the Godlike painting.
                default:
                    switchOffset = 0;
                    break;
            }
            MainData.SetSwitch(easelSwitchId + switchOffset, true);
            MainData.PlayerData.RemoveItem(paintingItemId, 1); // In certain circumstances this function isn't called so we can't remove the painting there. Therefore we remove it here as well.
        }

        /// <summary>
        /// Checks input in priority order Cancel, Action, Left, Right and acts on at most one per
        /// frame. Slots are updated first so their colour fades advance even on the frame the scene
        /// closes.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            foreach (var sprite in _paintingSprites)
                sprite.Update();

            if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                GameScene.RemoveCurrentScene(0f, 0f);
                return;
            }

            if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                // Slots for paintings the player doesn't hold are not selectable and only play the
                // buzzer.
                if (_paintingSprites[_highlightedIndex].CanBeSelected)
                {
                    SoundEffects.PlayDecision();
                    // Index 0 to 7 maps to item IDs 19 to 26 because the slots were added in ID
                    // order; for example, index 3 gives 22, the Godlike painting.
                    PlacePaintingOnEasel(PAINTING_FOUR_LIGHTS_ID + _highlightedIndex);
                    GameScene.RemoveCurrentScene(0f, 0f);
                    return;
                }

                SoundEffects.PlayBuzzer();
                return;
            }

            // Both a fresh press and a held repeat move the cursor, but wrapping from the first
            // slot to the last needs a fresh press, so holding Left stops at slot 0.
            if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left))
            {
                if (_highlightedIndex > 0)
                {
                    SoundEffects.PlayCursor();
                    _paintingSprites[_highlightedIndex].Highlighted = false;
                    --_highlightedIndex;
                }
                else if (!GameInput.Instance.IsRepeated(GameButton.Left))
                {
                    SoundEffects.PlayCursor();
                    _paintingSprites[_highlightedIndex].Highlighted = false;
                    _highlightedIndex = _paintingSprites.Count - 1;
                }
                // Also runs when a held repeat stops at the edge, which just reapplies the current
                // highlight and text.
                UpdateSelection();
                return;
            }

            if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right))
            {
                // Mirror of the Left case: holding Right stops at the last slot, and a fresh press
                // wraps to slot 0.
                if (_highlightedIndex + 1 < _paintingSprites.Count)
                {
                    SoundEffects.PlayCursor();
                    _paintingSprites[_highlightedIndex].Highlighted = false;
                    ++_highlightedIndex;
                }
                else if (!GameInput.Instance.IsRepeated(GameButton.Right))
                {
                    SoundEffects.PlayCursor();
                    _paintingSprites[_highlightedIndex].Highlighted = false;
                    _highlightedIndex = 0;
                }
                UpdateSelection();
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            _paintingDescriptionLine1.Dispose();
            _paintingDescriptionLine2.Dispose();
            UnityEngine.Object.Destroy(_alphaBackground);
            _okButtonTooltip.Dispose();
            _cancelButtonTooltip.Dispose();

            foreach (var sprite in _paintingSprites)
                sprite.Dispose();
        }

        #region PaintingSlot class

        /// <summary>
        /// One painting position in the row. Its sprite shows the painting only if the player holds
        /// at least one of that item and otherwise shows the empty texture, and its tint eases
        /// between a dark default gray and a lighter highlight gray.
        /// </summary>
        private sealed class PaintingSlot
        {
            private readonly Color _defaultColor = new Color(0.35f, 0.35f, 0.35f);
            private GameObject _sprite;
            private SpriteRenderer _spriteRenderer;
            private MaterialPropertyBlock _spriteMaterialPropertyBlock;
            private ColorAdjuster _colorAdjuster;
            public string[] DescriptionLines { get; private set; }
            public bool CanBeSelected { get; set; }
            private bool _highlighted;

            /// <summary>
            /// Setting this starts a 0.15 second transition to 0.65 gray when true, or back to 0.35
            /// gray when false. The sprite only changes as Update pushes the adjuster's current
            /// colour.
            /// </summary>
            public bool Highlighted
            {
                get { return _highlighted; }
                set
                {
                    _highlighted = value;
                    const float transitionTime = 0.15f;
                    if (_highlighted)
                        _colorAdjuster.SetColor(new Color(0.65f, 0.65f, 0.65f, 1f), transitionTime);
                    else
                        _colorAdjuster.SetColor(_defaultColor, transitionTime);
                }
            }

            public PaintingSlot(int x, int y, int z, int itemId)
            {
                _colorAdjuster = new ColorAdjuster();
                _colorAdjuster.SetColor(_defaultColor, 0f);
                // Ownership is checked once, at construction, so the selectable state and
                // description stay fixed while the menu is open.
                var idleItem = MainData.PlayerData.TotalOfItem(itemId) == 0 ? null : Database.Items.First(i => i.Id == itemId);
                DescriptionLines = idleItem == null ? new string[0] : idleItem.ItemMenuDescriptionLines;
                CanBeSelected = idleItem != null;
                string spriteFilename = string.Empty;
                switch (itemId)
                {
                    case PAINTING_FOUR_LIGHTS_ID:
                        spriteFilename = "VampirePainting_4Lights";
                        break;
                    case PAINTING_REFRACT_ID:
                        spriteFilename = "VampirePainting_Refract";
                        break;
                    case PAINTING_NIGHT_ID:
                        spriteFilename = "VampirePainting_Night";
                        break;
                    case PAINTING_GODLIKE_ID:
                        spriteFilename = "VampirePainting_Godlike";
                        break;
                    case PAINTING_ARTIFACTS_ID:
                        spriteFilename = "VampirePainting_Artifacts";
                        break;
                    case PAINTING_CANDLES_ID:
                        spriteFilename = "VampirePainting_Candles";
                        break;
                    case PAINTING_PROPHECY_ID:
                        spriteFilename = "VampirePainting_Prophecy";
                        break;
                    case PAINTING_WITHERED_ID:
                        spriteFilename = "VampirePainting_Withered";
                        break;
                }
                // Unowned slots load the empty texture whatever their ID.
                var texture = idleItem == null ? ResourceUtility.LoadTexture("Menus", "VampirePainting_Empty") : ResourceUtility.LoadTexture("Menus", spriteFilename);
                _sprite = SpriteUtility.CreateSprite(x, y, z, texture, null, string.Empty);
                _spriteRenderer = _sprite.GetComponent<SpriteRenderer>();
                _spriteRenderer.material = GameScreen.Instance.AlphaBlendMaterial;
                // Each slot keeps its own property block for its tint, used by SetSpriteColor here
                // and in every Update.
                _spriteMaterialPropertyBlock = new MaterialPropertyBlock();
                SpriteUtility.SetSpriteColor(_spriteRenderer, _spriteMaterialPropertyBlock, _defaultColor.r, _defaultColor.g, _defaultColor.b, _defaultColor.a, 1f);
            }

            /// <summary>
            /// Advances the colour transition and writes the current colour to the sprite every
            /// frame, even when no transition is running.
            /// </summary>
            public void Update()
            {
                _colorAdjuster.Update();
                SpriteUtility.SetSpriteColor(_spriteRenderer, _spriteMaterialPropertyBlock, _colorAdjuster.CurrentColor.r, _colorAdjuster.CurrentColor.g, _colorAdjuster.CurrentColor.b, _colorAdjuster.CurrentColor.a, 1f);
            }

            public void Dispose()
            {
                UnityEngine.Object.Destroy(_sprite);
            }
        }

        #endregion

        /// <summary>
        /// Eight slots in ID order. _highlightedIndex starts at 0, so the first slot is highlighted
        /// when Start finishes.
        /// </summary>
        private List<PaintingSlot> _paintingSprites;
        private GameObject _alphaBackground;
        private TextBlock _paintingDescriptionLine1;
        private TextBlock _paintingDescriptionLine2;
        private int _highlightedIndex;
        /// <summary>
        /// Each easel's block is eight switches wide, one per painting offset, so the blocks 501 to
        /// 508, 509 to 516 and 517 to 524 follow each other without overlap.
        /// </summary>
        private const int PAINTING_EASEL_1_SWITCH_ID = 501;
        private const int PAINTING_EASEL_2_SWITCH_ID = 509;
        private const int PAINTING_EASEL_3_SWITCH_ID = 517;
        private readonly int _paintingEaselNumber;
        private ButtonTooltip _okButtonTooltip;
        private ButtonTooltip _cancelButtonTooltip;
    }
}
