/*
 * Runs the difficulty menu: four centred options, a four-line description of the highlighted
 * option, and Continue/Back button tooltips. Start builds the text and overlay, and Update reads
 * input each frame. Confirming stores the difficulty and a new playthrough id, starts a screen
 * tint, and after a 1.25-second countdown BeginGame loads the opening map and swaps this scene for
 * the map scene. Cancel fades a white overlay in and then replaces every scene with the title
 * screen. The selection index is shared by the option list and the description list, so the two
 * must stay in the same order.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Game;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    public class DifficultySelectionScreen : GameScene
    {
        private TextBlock _instructions;
        private TextBlock _descriptionLine1;
        private TextBlock _descriptionLine2;
        private TextBlock _descriptionLine3;
        private TextBlock _descriptionLine4;
        /// <summary>
        /// Countdown in seconds that starts after confirming. While it is positive, menu input is
        /// ignored, and BeginGame runs on the frame it drops to zero or below.
        /// </summary>
        private float _waitTime = 0f;

        private ButtonTooltip _okButtonTooltip;
        private ButtonTooltip _cancelButtonTooltip;

        private GameObject _whiteOverlay;
        /// <summary>
        /// Set by Cancel. While true, Update only advances the white fade and reads no menu input.
        /// </summary>
        private bool _fadingToWhiteBeforeReturningToTitleScreen;
        private ColorAdjuster _whiteOverlayFadeInAdjuster;

        /// <summary>
        /// Index into both _difficultyOptions and _difficultyDescriptions, where 0 is Story and 3
        /// is Expert. Update keeps it within 0 to Count-1 with no wrap-around.
        /// </summary>
        private int _currentSelectedIndex;
        private List<string[]> _difficultyDescriptions;
        private List<TextBlock> _difficultyOptions;

        protected override string[] RequiredAssetPacks => new string[] {
            "Menus",
            "Menus/GamepadButtons",
            "Icons",
            "Icons/Buttons",
            "Icons/Twitch",
            "Icons/Skills"
        };

        public override void Start()
        {
            base.Start();
            if (!CanStart)
                return;

            // The centred blocks get a function that turns their string into a left x of 160 minus
            // half the string's width, so a 60-pixel-wide string starts at 130. The value v is
            // passed unchanged to every text block and tooltip here.
            int center_x = 160;
            int y = 50;
            int v = 28890;
            _instructions = new TextBlock(str => center_x - GameFont.MeasureStringWidth(str, GameFontType.MenuText) / 2, y, v, "Select a difficulty:");

            // Options are stacked 14 pixels apart, at y 90, 104, 118 and 132.
            y = 90;
            _difficultyOptions = new List<TextBlock>();
            _difficultyOptions.Add(new TextBlock(str => center_x - GameFont.MeasureStringWidth(str) / 2, y, v, "Story"));
            y += 14;
            _difficultyOptions.Add(new TextBlock(str => center_x - GameFont.MeasureStringWidth(str) / 2, y, v, "Normal"));
            y += 14;
            _difficultyOptions.Add(new TextBlock(str => center_x - GameFont.MeasureStringWidth(str) / 2, y, v, "Hard"));
            y += 14;
            _difficultyOptions.Add(new TextBlock(str => center_x - GameFont.MeasureStringWidth(str) / 2, y, v, "Expert"));
            y = 180;

            // Description lines sit at x 8 and 12 pixels apart, at y 180, 192, 204 and 216. They
            // start empty and are filled by UpdateSelection.
            int x = 8;
            int lineSpacing = 12;
            _descriptionLine1 = new TextBlock(x, y, v, string.Empty);
            y += lineSpacing;
            _descriptionLine2 = new TextBlock(x, y, v, string.Empty);
            y += lineSpacing;
            _descriptionLine3 = new TextBlock(x, y, v, string.Empty);
            y += lineSpacing;
            _descriptionLine4 = new TextBlock(x, y, v, string.Empty);

            // Each entry matches the option at the same index and holds three strings, so the
            // fourth description line is always set empty.
            _difficultyDescriptions = new List<string[]>();
            _difficultyDescriptions.Add(new string[] { "StoryDifficultyDescriptionLine1", "StoryDifficultyDescriptionLine2", "StoryDifficultyDescriptionLine3" });
            _difficultyDescriptions.Add(new string[] { "NormalDifficultyDescriptionLine1", "NormalDifficultyDescriptionLine2", "NormalDifficultyDescriptionLine3" });
            _difficultyDescriptions.Add(new string[] { "HardDifficultyDescriptionLine1", "HardDifficultyDescriptionLine2", "HardDifficultyDescriptionLine3" });
            _difficultyDescriptions.Add(new string[] { "ExpertDifficultyDescriptionLine1", "ExpertDifficultyDescriptionLine2", "ExpertDifficultyDescriptionLine3" });

            _cancelButtonTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, v, GameButton.Cancel, "Back");
            // Places Continue to the left of Back on the same row: Back's X minus 48 pixels minus
            // the widths of both labels.
            int x2 = _cancelButtonTooltip.X - 32 - 16 - GameFont.MeasureStringWidth("Continue", true) - GameFont.MeasureStringWidth("Back", true);
            _okButtonTooltip = new ButtonTooltip(x2, _cancelButtonTooltip.Y, v, GameButton.Action, "Continue");

            // The overlay and its adjuster both start as transparent white, so nothing shows until
            // Cancel raises the alpha.
            _whiteOverlay = TransitionManager.CreateTransition("Whiteout", new Color(1f, 1f, 1f, 0f));
            _whiteOverlayFadeInAdjuster = new ColorAdjuster();
            _whiteOverlayFadeInAdjuster.SetColor(new Color(1f, 1f, 1f, 0f), 0f);

            // Normal is preselected. UpdateSelection runs now so the description and the option
            // colours are right before the first Update.
            _currentSelectedIndex = 1;
            UpdateSelection();
        }

        private void UpdateSelection()
        {
            // Fills each description line from the selected entry, or with an empty string when
            // the entry has fewer strings than that line's position.
            string[] lines = _difficultyDescriptions[_currentSelectedIndex];
            _descriptionLine1.SetText(lines.Length > 0 ? lines[0] : "");
            _descriptionLine2.SetText(lines.Length > 1 ? lines[1] : "");
            _descriptionLine3.SetText(lines.Length > 2 ? lines[2] : "");
            _descriptionLine4.SetText(lines.Length > 3 ? lines[3] : "");

            // Recolours every option, so exactly one option, the one at _currentSelectedIndex,
            // gets the selected colour.
            for (int i = 0; i < _difficultyOptions.Count; i++)
                _difficultyOptions[i].SetColor(GameFont.GetColor(_currentSelectedIndex == i ? SystemColor.c_selectedOption : SystemColor.c_option));
        }

        protected override void Update()
        {
            base.Update();

            if (_waitTime > 0)
            {
                // During the countdown the game screen's notifications and update are driven by
                // hand each frame, next to the tint started on confirm.
                GameScreen.Instance.UpdateNotifications();
                GameScreen.Instance.Update();
                _waitTime -= GameTime.DeltaTime;
                if (_waitTime <= 0)
                    BeginGame();
            }
            else
            {
                if (_fadingToWhiteBeforeReturningToTitleScreen)
                {
                    _whiteOverlayFadeInAdjuster.Update();
                    _whiteOverlay.GetComponent<SpriteRenderer>().color = _whiteOverlayFadeInAdjuster.CurrentColor;

                    // Once the adjuster stops changing colour, the title screen replaces all
                    // scenes. Because skipTransition is true, ReplaceAllScenes ignores the fade
                    // times passed here.
                    if (!_whiteOverlayFadeInAdjuster.IsChangingColor)
                        ReplaceAllScenes(new TitleScreen(GameScreen.Instance, false), true, 0.65f, 0.65f, 0f);
                }
                else
                {
                    // IsRepeated lets a held direction keep moving the cursor. Up is checked
                    // first, so Up wins if both directions register in the same frame.
                    if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
                    {
                        if (_currentSelectedIndex > 0)
                        {
                            SoundEffects.PlayCursor();
                            _currentSelectedIndex -= 1;
                            UpdateSelection();
                        }
                    }
                    else if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
                    {
                        // There is no wrap: at Expert, Down does nothing and plays no sound.
                        if (_currentSelectedIndex + 1 < _difficultyOptions.Count)
                        {
                            SoundEffects.PlayCursor();
                            _currentSelectedIndex += 1;
                            UpdateSelection();
                        }
                    }
                    else if (GameInput.Instance.IsTriggered(GameButton.Action))
                    {
                        // Each confirmed run gets a fresh GUID as its playthrough id.
                        // SceneGameOver later uses this id to load the last save.
                        MainData.PlaythroughId = Guid.NewGuid().ToString();
                        // Maps index 0 to Story, 1 to Normal and 2 to Hard. Any other index falls
                        // through to Expert.
                        MainData.PlayerData.DifficultyMode = _currentSelectedIndex == 0 ? DifficultyMode.Story :
                                                             _currentSelectedIndex == 1 ? DifficultyMode.Normal :
                                                             _currentSelectedIndex == 2 ? DifficultyMode.Hard : DifficultyMode.Expert;

                        SoundEffects.PlayDecision();
                        GameScreen.Instance.TintScreen(0, 0, 0, 0, 10);
                        // Setting the countdown moves Update into the wait branch from the next
                        // frame on, which blocks further menu input.
                        _waitTime = 1.25f;
                    }
                    else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
                    {
                        SoundEffects.PlayCancel();
                        _fadingToWhiteBeforeReturningToTitleScreen = true;
                        // The adjuster is aimed at opaque white with 0.35 as its second argument,
                        // where Start used 0. Update then copies its current colour to the overlay
                        // every frame.
                        _whiteOverlayFadeInAdjuster.SetColor(new Color(1f, 1f, 1f, 1f), 0.35f);
                    }
                }
            }
        }

        private void BeginGame()
        {
            // The map setup runs inside a 0.65/0.65 transition, which is why ReplaceScene below is
            // told to skip its own transition.
            TransitionManager.Transition(() =>
            {
                // Clears the tint that was applied on confirm.
                GameScreen.Instance.TintScreen(0, 0, 0, 0, 0);

                // Music
                AudioInterface.PlayMusic("Ma's Theme Part 1", 100, 100, 50);
                AudioInterface.DoNotLoopCurrentSong();

                int mapID = 219;
                int x = 15;
                int y = 8;
                // Loads map 219 into the shared GameMap and places the player at tile (15, 8).
                // Refresh is called after MoveTo.
                GameMap.Instance.Setup(PlayerSettings.LoadMap(mapID));
                MainData.GamePlayer.MoveTo(x, y);
                MainData.GamePlayer.Refresh();
                // With skipTransition set, ReplaceScene pops this scene at once, which calls this
                // Dispose, then pushes and starts the map scene.
                ReplaceScene(new SceneMap(false, GameMap.Instance, GameScreen.Instance), true);
            }, 0.65f, 0.65f);
        }

        public override void Dispose()
        {
            base.Dispose();

            _okButtonTooltip.Dispose();
            _cancelButtonTooltip.Dispose();
            _difficultyOptions.ForEach(x => x.Dispose());
            _instructions.Dispose();
            // Resets GameMessage.Transparent so the setting does not carry past this menu.
            GameMessage.Transparent = false;
            _descriptionLine1.Dispose();
            _descriptionLine2.Dispose();
            _descriptionLine3.Dispose();
            _descriptionLine4.Dispose();

            // The overlay is a separate GameObject and is not destroyed with the text blocks, so
            // it is destroyed explicitly.
            UnityEngine.Object.Destroy(_whiteOverlay);
        }
    }
}
