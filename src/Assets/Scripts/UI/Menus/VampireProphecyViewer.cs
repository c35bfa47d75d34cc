/*
 * Shows the six parts of a prophecy in the RageBarRed system colour over a stone slab background,
 * and closes on either Cancel or Action. Each part's game switch decides how it appears. When the
 * switch is set, the part's localized lines are shown in the readable prophecy font; otherwise a
 * fixed filler string is split into lines and drawn in the garbled font without localization.
 * Start lays every line out from top to bottom, and Update only eases the background tint and
 * watches for the close buttons.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Assets.Scripts.Text.Localization;

namespace Assets.Scripts.UI.Menus
{
    public class VampireProphecyViewer : MenuScene
    {
        #region Constants

        /// <summary>
        /// Filler shown for a part whose switch is not set; these strings are drawn as they are and
        /// never looked up as localization keys.
        /// </summary>
        private const string GarbledProphecyPart1 = "Sed viverra, eros sit amet laoreet auctor, risus turpis ruto.";

        private const string GarbledProphecyPart2 = "Vestibulum imperdiet ligula eu egestas auctor. Phasellus blandit suscipit ligula, vitae lacinia erat blandit non. Fusce ac lobortis lectus. Phasellus vel sem dapibus aet.";
        private const string GarbledProphecyPart3 = "Nulla commodo risus ut nisl efficitur, in ultricies turpis congue. Curabitur mollis felis id semasd.";

        private const string GarbledProphecyPart4 = "Praesent quis sagittis ex. Vestibulum semper porttitor nunc ac blandit. Integer semper rhoncus felis, nec ultricies lorem aliquam non. Integer convallis lectus nonat neque.";
        private const string GarbledProphecyPart5 = "Ortor lobortis venenatis. Donec odio metus, tristique eu eleifend ut.";
        private const string GarbledProphecyPart6 = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Vestibulum ditum.";

        /// <summary>
        /// Switches 146 to 151 unlock parts 1 to 6 in order, matching index i of the lists built in
        /// Start.
        /// </summary>
        private const int ProphecyPart1SwitchId = 146;
        private const int ProphecyPart2SwitchId = 147;
        private const int ProphecyPart3SwitchId = 148;
        private const int ProphecyPart4SwitchId = 149;
        private const int ProphecyPart5SwitchId = 150;
        private const int ProphecyPart6SwitchId = 151;

        #endregion

        public VampireProphecyViewer() : base()
        {

        }

        #region Overrides of MenuScene

        public override void Start()
        {
            base.Start();

            if (!CanStart)
                return;

            const int z = 32501;
            _background = SpriteUtility.CreateSprite(GameScreen.MinPossibleScreenX, 0, z, ResourceUtility.LoadTexture("Menus", "Stone Slab"));
            _spriteRenderer = _background.GetComponent<SpriteRenderer>();
            _colorAdjuster = new ColorAdjuster();
            // Starts a 1.5 second transition of the slab's tint; Update copies the adjuster's
            // colour into the renderer only while it is changing.
            _colorAdjuster.SetColor(new Color(DEFAULT_MENU_TRANSITION_OUT_TIME, DEFAULT_MENU_TRANSITION_OUT_TIME, DEFAULT_MENU_TRANSITION_OUT_TIME), 1.5f);
            _textLines = new List<TextBlock>();

            _garbledTextBlocks = new string[6];
            _garbledTextBlocks[0] = GarbledProphecyPart1;
            _garbledTextBlocks[1] = GarbledProphecyPart2;
            _garbledTextBlocks[2] = GarbledProphecyPart3;
            _garbledTextBlocks[3] = GarbledProphecyPart4;
            _garbledTextBlocks[4] = GarbledProphecyPart5;
            _garbledTextBlocks[5] = GarbledProphecyPart6;

            var prophecyTextKeys = new List<string[]>();
            prophecyTextKeys.Add(new string[] { "VampProphecyPart1Line1", "VampProphecyPart1Line2", "VampProphecyPart1Line3" });
            prophecyTextKeys.Add(new string[] { "VampProphecyPart2Line1", "VampProphecyPart2Line2", "VampProphecyPart2Line3" });
            prophecyTextKeys.Add(new string[] { "VampProphecyPart3Line1", "VampProphecyPart3Line2", "VampProphecyPart3Line3" });
            prophecyTextKeys.Add(new string[] { "VampProphecyPart4Line1", "VampProphecyPart4Line2", "VampProphecyPart4Line3" });
            prophecyTextKeys.Add(new string[] { "VampProphecyPart5Line1", "VampProphecyPart5Line2", "VampProphecyPart5Line3" });
            prophecyTextKeys.Add(new string[] { "VampProphecyPart6Line1", "VampProphecyPart6Line2", "VampProphecyPart6Line3" });
            
            // The font chosen per part doubles as the unlock flag: the loop below treats the
            // garbled font as meaning the part's switch is off.
            var fonts = new List<GameFontType>();
            fonts.Add(MainData.GetSwitch(ProphecyPart1SwitchId) ? GameFontType.VampireProphecy : GameFontType.VampireProphecyGarbledText);
            fonts.Add(MainData.GetSwitch(ProphecyPart2SwitchId) ? GameFontType.VampireProphecy : GameFontType.VampireProphecyGarbledText);
            fonts.Add(MainData.GetSwitch(ProphecyPart3SwitchId) ? GameFontType.VampireProphecy : GameFontType.VampireProphecyGarbledText);
            fonts.Add(MainData.GetSwitch(ProphecyPart4SwitchId) ? GameFontType.VampireProphecy : GameFontType.VampireProphecyGarbledText);
            fonts.Add(MainData.GetSwitch(ProphecyPart5SwitchId) ? GameFontType.VampireProphecy : GameFontType.VampireProphecyGarbledText);
            fonts.Add(MainData.GetSwitch(ProphecyPart6SwitchId) ? GameFontType.VampireProphecy : GameFontType.VampireProphecyGarbledText);

            int x = 26;
            int y = 24;
            // Rows are 11 pixels apart and parts a further 13. A three-line first part uses y 24,
            // 35 and 46, then y becomes 57 + 13 = 70 for the next part.
            const int lineGap = 11;
            Color col = GameFont.GetColor(SystemColor.RageBarRed);

            // Part >
            for (int i = 0; i != prophecyTextKeys.Count; ++i)
            {
                bool garbledText = fonts[i] == GameFontType.VampireProphecyGarbledText;
                // Unlocked parts use their three localization keys as the lines. Locked parts get
                // their filler string split by WindowUtility.SplitStringIntoLines with the garbled
                // font and the arguments 296 and 3, so their line count comes from that split.
                string[] lines = garbledText ? WindowUtility.SplitStringIntoLines(_garbledTextBlocks[i], fonts[i], 296, 3) : prophecyTextKeys[i];

                // Lines >
                foreach (var l in lines)
                {
                    if (garbledText)
                    {
                        _textLines.Add(new TextBlock(x, y, z, l, col, GameFontType.VampireProphecyGarbledText) { DoNotLocalize = true });
                        y += lineGap;
                        continue;
                    }

                    // Unlocked lines whose localized text is blank are skipped without advancing
                    // y, so a part can take fewer than three rows.
                    if (String.IsNullOrWhiteSpace(l.Localize()))
                        continue;
                    // The key is passed instead of its localized text, unlike the garbled lines,
                    // which are marked DoNotLocalize.
                    _textLines.Add(new TextBlock(x, y, z, l, col, fonts[i]));
                    y += lineGap;
                }                
                y += 13; // Next part moves further down
            }            
        }

        protected override void Update()
        {
            base.Update();
            if (_colorAdjuster.IsChangingColor)
            {
                _colorAdjuster.Update();
                _spriteRenderer.color = _colorAdjuster.CurrentColor;
            }

            // Both buttons close the viewer, using the default menu transition time for both
            // fades.
            if (GameInput.Instance.IsTriggered(GameButton.Cancel) || GameInput.Instance.IsTriggered(GameButton.Action))
            {
                SoundEffects.PlayCancel();
                GameScene.RemoveCurrentScene(DEFAULT_MENU_TRANSITION_OUT_TIME, DEFAULT_MENU_TRANSITION_OUT_TIME);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy(_background);
            // Disposes every line created in Start, garbled or localized.
            _textLines.ForEach(x => { x.Dispose(); });
        }

        #endregion

        private GameObject _background;
        private SpriteRenderer _spriteRenderer;
        private ColorAdjuster _colorAdjuster;
        private string[] _garbledTextBlocks;
        private List<TextBlock> _textLines;
    }
}
