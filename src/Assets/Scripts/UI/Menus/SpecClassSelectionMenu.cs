/*
 * Runs a class-specialization choice screen for one actor. Start fades in a dimming layer and a
 * character portrait, and after a pause Update builds two SpecClassSelectionWindow panels offering
 * the two specializations tied to the actor's base class. Left and Right move the highlight
 * between the panels, and each panel animates its own dark overlay through a ColorAdjuster. Action
 * opens a shared confirmation window, and a yes answer assigns the class, applies Berserker
 * equipment changes, checks an achievement and removes the scene. Update works in phases
 * (confirmation, fade, delay, input), and each active phase returns early, so only one phase
 * advances per frame.
 */
using System;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.UI.Menus
{
    /// <summary>
    /// One selectable panel: a framed window, a tinted overlay sprite drawn inside the frame, and
    /// up to seven description lines and five bonus lines for one specialization class. The owner
    /// must call Update each frame for highlight changes to show, and Dispose to release every
    /// part.
    /// </summary>
    public class SpecClassSelectionWindow
    {
        private Window _background;

        /// <summary>
        /// Drives the overlay's tint over time; Update copies its CurrentColor onto the _alphaLayer
        /// sprite.
        /// </summary>
        private ColorAdjuster _colorAdjuster;
        /// <summary>
        /// Overlay sprite inset 2 pixels on every side so the window frame stays uncovered.
        /// </summary>
        private GameObject _alphaLayer;

        private TextBlock _title;
        private TextBlock _descriptionLine1;
        private TextBlock _descriptionLine2;
        private TextBlock _descriptionLine3;
        private TextBlock _descriptionLine4;
        private TextBlock _descriptionLine5;
        private TextBlock _descriptionLine6;
        private TextBlock _descriptionLine7;
        private TextBlock _statsTitle;
        private TextBlock _statsLine1;
        private TextBlock _statsLine2;
        private TextBlock _statsLine3;
        private TextBlock _statsLine4;
        private TextBlock _statsLine5;

        /// <summary>
        /// Overlay alpha before any highlight is chosen, so both panels start lightly dimmed and
        /// equal.
        /// </summary>
        private const float STARTING_OPACITY = 0.15f;
        private const float DARKENED_OPACITY = 0.70f;
        /// <summary>
        /// Total duration of a highlight fade, used to compute how much of it is left when the
        /// highlight flips mid-fade.
        /// </summary>
        private const float COLOR_CHANGE_TIME = 0.3f;
        private bool _highlighted;
        public CharacterSpecializationClass SpecClass { get; private set; }
        public bool Highlighted
        {
            get { return _highlighted; }
            set
            {
                _highlighted = value;

                // A highlighted panel fades its overlay to fully clear; an unhighlighted one
                // darkens to 0.70 alpha.
                var opacity = _highlighted ? 0f : DARKENED_OPACITY;
                // Passes the time already spent in the current change as the second argument, so a
                // flip during a fade is shortened. For example, if 0.1 remains, 0.3 - 0.1 gives
                // 0.2. When nothing is changing, the result depends on what TimeRemaining reports.
                var startingTime = COLOR_CHANGE_TIME - _colorAdjuster.TimeRemaining;
                _colorAdjuster.SetColor(new Color(0f, 0f, 0f, opacity), startingTime);
            }
        }

        /// <summary>
        /// Builds the whole panel at once; every text position is derived from x, y and a fixed
        /// line height. With y = 38, text starts at 46, the first description line sits at 65 and
        /// "Bonuses:" sits at 151.
        /// </summary>
        public SpecClassSelectionWindow(int x, int y, int z, int width, int height, CharacterSpecializationClass specClass)
        {
            // With the menu's z of 32501 this places the frame at 0, while the overlay goes to z +
            // 5 and the text to z + 2.
            _background = new Window("Spec Class Window", z - 32501, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain, WindowCorner.Plain);
            _background.UpdatePositionAndBounds(x, y, width, height);
            _background.ShowFrameAndBackground = true;
            _background.Visible = true;

            var startingColor = new Color(0f, 0f, 0f, STARTING_OPACITY);
            _alphaLayer = TransitionManager.CreateAlphaWindow(x + 2, y + 2, width - 4, height - 4, startingColor, z + 5);

            _colorAdjuster = new ColorAdjuster();
            // Seeds the adjuster with the starting tint so later highlight changes begin from 0.15
            // alpha.
            _colorAdjuster.SetColor(startingColor, 0f);

            SpecClass = specClass;
            // The header text comes from GetDescription on the enum value, not from the
            // description arrays below.
            var title = specClass.GetDescription();

            string[] description = null;
            string[] statRate = null;
            // Picks six description lines and a bonus-line array per class; description and
            // statRate stay null for any class without a case.
            switch (specClass)
            {
                case CharacterSpecializationClass.BattleMage:
                    description = new[]
                    {
                        "BattleMageLine1Placeholder",
                        "BattleMageLine2Placeholder",
                        "BattleMageLine3Placeholder",
                        "BattleMageLine4Placeholder",
                        "BattleMageLine5Placeholder",
                        "BattleMageLine6Placeholder"
                    };
                    statRate = SpecializationClassText.BattleMageBonuses;
                    break;
                case CharacterSpecializationClass.Elementalist:
                    description = new[]
                    {
                        "ElementalistLine1Placeholder",
                        "ElementalistLine2Placeholder",
                        "ElementalistLine3Placeholder",
                        "ElementalistLine4Placeholder",
                        "ElementalistLine5Placeholder",
                        "ElementalistLine6Placeholder"
                    };
                    statRate = SpecializationClassText.ElementalistBonuses;
                    break;
                case CharacterSpecializationClass.Valkyrie:
                    description = new[]
                    {
                        "ValkyrieLine1Placeholder",
                        "ValkyrieLine2Placeholder",
                        "ValkyrieLine3Placeholder",
                        "ValkyrieLine4Placeholder",
                        "ValkyrieLine5Placeholder",
                        "ValkyrieLine6Placeholder"
                    };
                    statRate = SpecializationClassText.ValkyrieBonuses;
                    break;
                case CharacterSpecializationClass.Ranger:
                    description = new[]
                    {
                        "RangerLine1Placeholder",
                        "RangerLine2Placeholder",
                        "RangerLine3Placeholder",
                        "RangerLine4Placeholder",
                        "RangerLine5Placeholder",
                        "RangerLine6Placeholder"
                    };
                    statRate = SpecializationClassText.RangerBonuses;
                    break;
                case CharacterSpecializationClass.Paladin:
                    description = new[]
                    {
                        "PaladinLine1Placeholder",
                        "PaladinLine2Placeholder",
                        "PaladinLine3Placeholder",
                        "PaladinLine4Placeholder",
                        "PaladinLine5Placeholder",
                        "PaladinLine6Placeholder"
                    };
                    statRate = SpecializationClassText.PaladinBonuses;
                    break;
                case CharacterSpecializationClass.Berserker:
                    description = new[]
                    {
                        "BerserkerLine1Placeholder",
                        "BerserkerLine2Placeholder",
                        "BerserkerLine3Placeholder",
                        "BerserkerLine4Placeholder",
                        "BerserkerLine5Placeholder",
                        "BerserkerLine6Placeholder"
                    };
                    statRate = SpecializationClassText.BerserkerBonuses;
                    break;
                case CharacterSpecializationClass.Healer:
                    description = new[]
                    {
                        "ClericLine1Placeholder",
                        "ClericLine2Placeholder",
                        "ClericLine3Placeholder",
                        "ClericLine4Placeholder",
                        "ClericLine5Placeholder",
                        "ClericLine6Placeholder"
                    };
                    statRate = SpecializationClassText.HealerBonuses;
                    break;
                case CharacterSpecializationClass.Occultist:
                    description = new[]
                    {
                        "OccultistLine1Placeholder",
                        "OccultistLine2Placeholder",
                        "OccultistLine3Placeholder",
                        "OccultistLine4Placeholder",
                        "OccultistLine5Placeholder",
                        "OccultistLine6Placeholder"
                    };
                    statRate = SpecializationClassText.OccultistBonuses;
                    break;
            }

            // Text is inset 8 pixels from the window corner and raised 2 on z above the passed
            // depth.
            x += 8;
            y += 8;
            z += 2;

            var lineHeight = 11;

            _title = new TextBlock(x, y, z, title, GameFont.GetColor(SystemColor.ColorCritical), GameFontType.MenuHeader);
            // The header advances y by the line height plus 8 extra pixels of spacing below it.
            y += lineHeight + 8;

            // Each slot advances y whether or not its line exists, so the bonus block sits at a
            // fixed offset. Seven slots always take 77 pixels, even though each array here has six
            // lines.
            if (description.Length > 0)
                _descriptionLine1 = new TextBlock(x, y, z, description[0]);
            y += lineHeight;

            if (description.Length > 1)
                _descriptionLine2 = new TextBlock(x, y, z, description[1]);
            y += lineHeight;

            if (description.Length > 2)
                _descriptionLine3 = new TextBlock(x, y, z, description[2]);
            y += lineHeight;

            if (description.Length > 3)
                _descriptionLine4 = new TextBlock(x, y, z, description[3]);
            y += lineHeight;

            if (description.Length > 4)
                _descriptionLine5 = new TextBlock(x, y, z, description[4]);
            y += lineHeight;

            if (description.Length > 5)
                _descriptionLine6 = new TextBlock(x, y, z, description[5]);
            y += lineHeight;

            if (description.Length > 6)
                _descriptionLine7 = new TextBlock(x, y, z, description[6]);
            y += lineHeight;

            // Adds a 9-pixel gap (11 - 2) between the description block and the bonus header.
            y += lineHeight - 2;
            _statsTitle = new TextBlock(x, y, z, "Bonuses:", GameFont.GetColor(SystemColor.ColorCritical));
            y += lineHeight;

            // Only the first five entries of statRate are shown; any further entries are ignored.
            if (statRate.Length > 0)
                _statsLine1 = new TextBlock(x, y, z, statRate[0]);
            y += lineHeight;

            if (statRate.Length > 1)
                _statsLine2 = new TextBlock(x, y, z, statRate[1]);
            y += lineHeight;

            if (statRate.Length > 2)
                _statsLine3 = new TextBlock(x, y, z, statRate[2]);
            y += lineHeight;

            if (statRate.Length > 3)
                _statsLine4 = new TextBlock(x, y, z, statRate[3]);
            y += lineHeight;

            if (statRate.Length > 4)
                _statsLine5 = new TextBlock(x, y, z, statRate[4]);
            y += lineHeight;
        }

        /// <summary>
        /// Skips the sprite write when no fade is running, so the overlay keeps its last color.
        /// </summary>
        public void Update()
        {
            if (!_colorAdjuster.IsChangingColor)
                return;
            
            _colorAdjuster.Update();
            _alphaLayer.GetComponent<SpriteRenderer>().color = _colorAdjuster.CurrentColor;
        }

        /// <summary>
        /// Header texts are always created; the numbered lines exist only when their array had
        /// enough entries, hence the null checks.
        /// </summary>
        public void Dispose()
        {
            _background.Dispose();
            UnityEngine.Object.Destroy(_alphaLayer);
            _title.Dispose();
            _statsTitle.Dispose();
            if (_descriptionLine1 != null)
                _descriptionLine1.Dispose();
            if (_descriptionLine2 != null)
                _descriptionLine2.Dispose();
            if (_descriptionLine3 != null)
                _descriptionLine3.Dispose();
            if (_descriptionLine4 != null)
                _descriptionLine4.Dispose();
            if (_descriptionLine5 != null)
                _descriptionLine5.Dispose();
            if (_descriptionLine6 != null)
                _descriptionLine6.Dispose();
            if (_descriptionLine7 != null)
                _descriptionLine7.Dispose();
            if (_statsLine1 != null)
                _statsLine1.Dispose();
            if (_statsLine2 != null)
                _statsLine2.Dispose();
            if (_statsLine3 != null)
                _statsLine3.Dispose();
            if (_statsLine4 != null)
                _statsLine4.Dispose();
            if (_statsLine5 != null)
                _statsLine5.Dispose();
        }
    }

    /// <summary>
    /// Scene that asks the player to pick one of two specializations for the given actor and stores
    /// the choice on that actor.
    /// </summary>
    public class SpecClassSelectionMenu : MenuScene
    {
        public override GameSceneType GameSceneType { get { return GameSceneType.SpecClassSelection; } }
        protected override bool ShowAlphaLayer { get { return true; } }

        private ButtonTooltip _okButtonTooltip;
        private ButtonTooltip _leftButtonTooltip;
        private ButtonTooltip _rightButtonTooltip;
        
        private GameActor _actor;
        private SpecClassSelectionWindow _leftWindow;
        private SpecClassSelectionWindow _rightWindow;
        private TextBlock _levelUpInitialHeader;
        private GameObject _characterSprite;

        /// <summary>
        /// Ceiling for the scene-wide alpha layer: the fade's 0 to 1 alpha is scaled by this, so
        /// the layer ends at 0.75.
        /// </summary>
        private const float _maxAlphaOpacity = 0.75f;
        private ColorAdjuster _opacityColorAdjuster;
        private bool _fadingInAlpha;
        private bool _fadingInText;
        private bool _fadingInSpecWindows;
        /// <summary>
        /// Pause after the fade-in, counted down by GameTime.DeltaTime, before the selection panels
        /// appear.
        /// </summary>
        private float _waitDelay;

        public SpecClassSelectionMenu(GameActor actor)
        {
            _actor = actor;
        }

        /// <summary>
        /// Sets up only the intro: the centred header, the portrait and a fade adjuster. The
        /// selection panels are built later by CreateSelectionUI. Nothing is created when the base
        /// class reports CanStart false.
        /// </summary>
        public override void Start()
        {
            base.Start();

            if (!CanStart)
                return;

            var windowHeight = 164;
            // Assumes a 320 by 240 screen: (240 - 164) / 2 = 38 centres a 164-pixel-high block
            // vertically.
            var windowY = (240 - windowHeight) / 2;
            var windowZ = 32501;

            var clickyLine = 29;

            var titleText = "CLASS SELECTION";
            // The x position is computed from the rendered string width, centring the header on x
            // = 160.
            _levelUpInitialHeader = new TextBlock(s => 160 - GameFont.MeasureStringWidth(s, GameFontType.MenuHeader) / 2, windowY, windowZ, titleText, Color.white, GameFontType.MenuHeader);

            // The portrait texture name is "LvlUp-" followed by the first space-separated word of
            // the actor's name.
            var tex = ResourceUtility.LoadTexture("Menus", string.Format("LvlUp-{0}", _actor.Name.Split(' ')[0]));
            _characterSprite = SpriteUtility.CreateSprite(160 - tex.width / 2, clickyLine + 34, windowZ, tex);
            
            _opacityColorAdjuster = new ColorAdjuster();
            // The first call sets alpha 0 at time 0, and the second sets a change to alpha 1 with
            // argument 1, so the adjuster fades from transparent to opaque.
            _opacityColorAdjuster.SetColor(new Color(0.5f, 0.5f, 0.5f, 0), 0f);
            _opacityColorAdjuster.SetColor(new Color(0.5f, 0.5f, 0.5f, 1), 1);
            _fadingInAlpha = true;

            // The alpha layer and the portrait are made fully transparent here so the first Update
            // frames fade them in from nothing.
            var alphaSprite = AlphaLayer.GetComponent<SpriteRenderer>();
            var color = alphaSprite.color;
            alphaSprite.color = new Color(color.r, color.g, color.b, 0f);

            var characterSprite = _characterSprite.GetComponent<SpriteRenderer>();
            var characterColor = characterSprite.color;
            characterSprite.color = new Color(characterColor.r, characterColor.g, characterColor.b, 0f);

            // Created now but shown only when Action is pressed with a panel highlighted.
            _confirmationWindow = new ConfirmationWindow(new[] {"Are you sure?"}, null, 32581);

            AudioInterface.PlaySound("Flash2");
        }

        /// <summary>
        /// Builds the two panels and three button tooltips once the intro delay expires. Windows
        /// are 150 wide, so windowX = (320 - 300) / 2 = 10, and boxOffset is the same 10, used to
        /// pull the tooltips in from the screen edges.
        /// </summary>
        private void CreateSelectionUI()
        {
            var windowWidth = 150;
            var windowHeight = 164;
            var windowX = (320 - windowWidth * 2) / 2;
            var windowY = (240 - windowHeight) / 2;
            var windowZ = 32501;
            var boxOffset = (320 - windowWidth*2)/2;

            // Archer maps to Ranger and Valkyrie, Warrior to Healer and Paladin, Bard to
            // Elementalist and Berserker, and any other base class to Occultist and BattleMage.
            var leftClass = _actor.BaseClass == CharacterBaseClass.Archer
                ? CharacterSpecializationClass.Ranger
                : (_actor.BaseClass == CharacterBaseClass.Warrior
                    ? CharacterSpecializationClass.Healer
                    : (_actor.BaseClass == CharacterBaseClass.Bard
                        ? CharacterSpecializationClass.Elementalist
                        : CharacterSpecializationClass.Occultist));

            var rightClass = _actor.BaseClass == CharacterBaseClass.Archer
                ? CharacterSpecializationClass.Valkyrie
                : (_actor.BaseClass == CharacterBaseClass.Warrior
                    ? CharacterSpecializationClass.Paladin
                    : (_actor.BaseClass == CharacterBaseClass.Bard
                        ? CharacterSpecializationClass.Berserker
                        : CharacterSpecializationClass.BattleMage));

            _leftWindow = new SpecClassSelectionWindow(windowX, windowY, windowZ, windowWidth, windowHeight, leftClass);
            // The right panel starts at 10 + 150 - 1 = 159, so the two frames share one pixel
            // column.
            _rightWindow = new SpecClassSelectionWindow(windowX + windowWidth - 1, windowY, windowZ, windowWidth, windowHeight, rightClass);

            _okButtonTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, windowZ, GameButton.Action, "Confirm");
            _okButtonTooltip.X -= boxOffset;
            // Placed 2 pixels below the panels (38 + 164 + 2 = 204) and hidden until a panel is
            // highlighted, since Action does nothing before then.
            _okButtonTooltip.Y = windowY + windowHeight + 2;
            _okButtonTooltip.Visible = false;

            _leftButtonTooltip = new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Top, windowZ, GameButton.Left, "Select");
            _leftButtonTooltip.X += boxOffset;
            // The Left and Right hints sit 13 pixels above the panels, at y = 25.
            _leftButtonTooltip.Y = windowY - 13;

            _rightButtonTooltip = new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Top, windowZ, GameButton.Right, "Select");
            _rightButtonTooltip.X -= boxOffset;
            _rightButtonTooltip.Y = windowY - 13;
        }

        /// <summary>
        /// Called only after a yes in the confirmation window. Action opens that window only when a
        /// panel is highlighted, so falling back to the right panel means the right one was chosen.
        /// </summary>
        private void ConfirmSelection()
        {
            _actor.SpecializationClass = _leftWindow.Highlighted ? _leftWindow.SpecClass : _rightWindow.SpecClass;

            if (_actor.SpecializationClass == CharacterSpecializationClass.Berserker)
            {
                // A Berserker choice sets a switch and swaps the actor's shield for a bonus item
                // from ids 1270 to 1273 whose tier matches the current shield. With no shield,
                // tier 1 is used, and tiers below 1 are raised to 1.
                MainData.SetSwitch(4899, true);

                var shieldTier = _actor.Shield == null ? 1 : Mathf.Max(1, _actor.Shield.Tier);
                var bonus = Database.Items.FirstOrDefault(x => x.Id >= 1270 && x.Id <= 1273 && x.Tier == shieldTier);
                // The bonus is added to the inventory before equipping it, and the old shield is
                // captured beforehand so it can be removed from the inventory afterwards.
                MainData.PlayerData.AddItem(bonus.Id, 1, true);
                var refund = _actor.Shield;
                _actor.EquipItem(ItemType.Offhand, bonus);
                if (refund != null)
                    MainData.PlayerData.RemoveItem(refund.Id, 1);
            }

            // Counts party slots holding a member who already has a specialization, including the
            // actor just assigned; four or more unlock the achievement.
            var count = 0;
            for (var i = 0; i < MainData.PlayerData.Party.Length; i++)
            {
                if (MainData.PlayerData.Party[i] != null && MainData.PlayerData.Party[i].SpecializationClass != CharacterSpecializationClass.None)
                    ++count;
            }

            if (count >= 4)
                AchievementHandler.UnlockAchievement(Achievements.UnlockAllSpecClasses);

            // Removing the scene is the last step, after the class and any item changes are
            // applied.
            GameScene.RemoveCurrentScene(MenuScene.DEFAULT_MENU_TRANSITION_OUT_TIME, MenuScene.DEFAULT_MENU_TRANSITION_OUT_TIME);
        }

        private bool _awaitingConfirmation;
        private ConfirmationWindow _confirmationWindow;

        /// <summary>
        /// Phases run in priority order, and each active phase returns before the later ones. An
        /// open confirmation blocks everything else, then the fade-in, then the delay, and only
        /// then panel updates and input.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            GameScreen.UpdateNotifications();

            if (_awaitingConfirmation)
            {
                _confirmationWindow.Update();

                if (_confirmationWindow.HasResult)
                {
                    // The flag is cleared on either answer, so a no returns the player to panel
                    // selection with the highlight unchanged.
                    _awaitingConfirmation = false;

                    if (_confirmationWindow.Result)
                        ConfirmSelection();
                }

                return;
            }

            if (_fadingInAlpha)
            {
                _opacityColorAdjuster.Update();

                var alphaSprite = AlphaLayer.GetComponent<SpriteRenderer>();
                var color = alphaSprite.color;
                alphaSprite.color = new Color(color.r, color.g, color.b, _opacityColorAdjuster.CurrentColor.a * _maxAlphaOpacity);

                var characterSprite = _characterSprite.GetComponent<SpriteRenderer>();
                var characterColor = characterSprite.color;
                characterSprite.color = new Color(characterColor.r, characterColor.g, characterColor.b, _opacityColorAdjuster.CurrentColor.a);

                // When the fade finishes, a 2-second wait is armed and the fade phase ends.
                if (!_opacityColorAdjuster.IsChangingColor)
                {
                    _waitDelay = 2f;
                    _fadingInAlpha = false;
                }

                return;
            }

            if (_waitDelay > 0f)
            {
                _waitDelay -= GameTime.DeltaTime;
                // Runs once, on the frame the delay crosses zero: the panels replace the portrait
                // and the intro header.
                if (_waitDelay <= 0f)
                {
                    CreateSelectionUI();
                    _characterSprite.SetActive(false);
                    _levelUpInitialHeader.Visible = false;
                }

                return;
            }

            _leftWindow.Update();
            _rightWindow.Update();

            // Action is checked first, so on a frame where Action and a direction are both
            // triggered, the direction is ignored.
            if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                if (_leftWindow.Highlighted || _rightWindow.Highlighted)
                {
                    SoundEffects.PlayDecision();

                    _awaitingConfirmation = true;
                    _confirmationWindow.Show();
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left))
            {
                // Pressing toward the panel that is already highlighted returns early, with no
                // sound and no restarted fade.
                if (_leftWindow.Highlighted)
                    return;
                
                SoundEffects.PlayCursor();
                _leftWindow.Highlighted = true;
                _rightWindow.Highlighted = false;
                // The confirm hint becomes visible on the first highlight and stays visible after
                // that.
                _okButtonTooltip.Visible = true;
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right))
            {
                if (_rightWindow.Highlighted)
                    return;
                
                SoundEffects.PlayCursor();
                _leftWindow.Highlighted = false;
                _rightWindow.Highlighted = true;
                _okButtonTooltip.Visible = true;
            }
        }

        /// <summary>
        /// Disposes the panels and tooltips as well as the intro parts, because all of them exist
        /// once the selection UI has been created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            _confirmationWindow.Dispose();
            _okButtonTooltip.Dispose();
            _leftButtonTooltip.Dispose();
            _rightButtonTooltip.Dispose();
            _leftWindow.Dispose();
            _rightWindow.Dispose();
            _levelUpInitialHeader.Dispose();
            UnityEngine.Object.Destroy(_characterSprite);
        }
    }
}
