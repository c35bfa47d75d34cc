/*
 * Runs the title scene: an intro cinematic, a looping day, sunset and night backdrop, and a
 * vertical menu that leads to a new game, the load menu, an epilogue, settings or quitting. The
 * constructor builds up to three parallel sets of scrolling panoramas and sprites, one per time of
 * day, and queues the first fades. Each frame, Update runs the optional language or touch setup
 * view on its own, or else updates the panoramas, then input, then UpdateTransitions.
 * UpdateTransitions owns all timing state: a wait, the name fade-in, the white overlay fade-out
 * and the menu fade-in chain into one another until FinishIntroCinematic ends the cinematic. After
 * that, a clock drives cross-fades between the sets. Input is ignored during scene transitions,
 * and the playthrough warning or an open legacy window takes it over.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Serialization;
using Assets.Scripts.Text;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.TitleScreen;
using Assets.Scripts.UI.Menus;
using Assets.Scripts.UI.Windows;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Assets.Scripts
{
    public class TitleScreen : GameScene
    {
        public override GameSceneType GameSceneType { get { return GameSceneType.TitleScreen; } }

        public override bool PauseWhileTransitioning { get { return false; } }

        /// <summary>
        /// Durations in seconds. Without skipping, the cinematic takes roughly 3 + 3 + 8 + 1 = 15
        /// seconds before the menu can be used.
        /// </summary>
        private const float PRE_NAME_FADE_IN_TIME = 3f;
        private const float NAME_FADE_IN_TIME = 3f;
        private const float WHITE_OVERLAY_FADEOUT_TIME = 8f;
        /// <summary>
        /// Real seconds per hour of the backdrop clock. The clock runs from 0 to 19 and then wraps,
        /// so one full loop lasts about 19 × 4 = 76 seconds.
        /// </summary>
        private const float SECONDS_PER_HOUR = 4f;
        private const float MENU_OPTION_FADE_IN_TIME = 1f;
        private const float NEW_GAME_SCREEN_FADE_OUT_TIME = 3f;
        /// <summary>
        /// FadeMusic takes milliseconds, so this 3.5 s becomes 3500.
        /// </summary>
        private const float NEW_GAME_MUSIC_FADE_OUT_TIME = 3.5f;
        private const float NEW_GAME_BLACK_SCREEN_DURATION = .75f;
        private const float NEW_GAME_DIFFICULTY_SELECTION_FADE_IN_TIME = .5f;
        /// <summary>
        /// Used only by SkipCinematic, when the white overlay still has more than this long left to
        /// fade.
        /// </summary>
        private const float SKIP_CINEMATIC_WHITE_FADEOUT_TIME = .2f;

        /// <summary>
        /// For each time of day there are scrolling layers, static sprites and a separate
        /// background panorama. In low-performance mode some sets stay null. UpdateTransitions
        /// touches them only outside that mode, where all three exist.
        /// </summary>
        private List<Panorama> _dayPanoramas;
        private List<Panorama> _sunsetPanoramas;
        private List<Panorama> _nightPanoramas;
        private List<GameObject> _dayObjects;
        private List<GameObject> _sunsetObjects;
        private List<GameObject> _nightObjects;
        private Panorama _dayBackground;
        private Panorama _sunsetBackground;
        private Panorama _nightBackground;

        /// <summary>
        /// Position on the backdrop clock, from 0 to just over 19. It advances only once the
        /// cinematic has ended.
        /// </summary>
        private float _currentHour;
        /// <summary>
        /// Each adjuster holds the tint for one set. Its alpha is the set's opacity, and rgb stays
        /// at .5 everywhere in this class.
        /// </summary>
        private ColorAdjuster _dayColorAdjuster;
        private ColorAdjuster _sunsetColorAdjuster;
        private ColorAdjuster _nightColorAdjuster;
        /// <summary>
        /// Seconds left in the first wait before the name starts fading in. It counts down only on
        /// non-initial updates while the cinematic is active.
        /// </summary>
        private float _timeRemainingBeforeNameFadeIn;

        /// <summary>
        /// Last tint pushed to each set, so UpdateTransitions repaints a set only in frames where
        /// its adjuster's color actually moved.
        /// </summary>
        private Color _previousSunsetColor;
        private Color _previousNightColor;
        private Color _previousDayColor;

        /// <summary>
        /// Highlight color of the selected menu entry for each time of day.
        /// _menuOptionHighlightColorAdjuster fades between them alongside the backdrop.
        /// </summary>
        private Color _menuHighlightDay = GameFont.GetColor(SystemColor.Highlight);
        private Color _menuHighlightSunset = new Color(1, 1, 1, 1);
        private Color _menuHighlightNight = new Color(205f / 255, 205f / 255, 205f / 255);

        /// <summary>
        /// Legacy launch UI. _showingLegacyInfoWindow marks the window shown at startup, and
        /// _showingConfirmationWindow marks the one opened with the Map button; only the latter can
        /// launch anything. _screenWidth caches the width the tooltip was last placed for.
        /// </summary>
        private ButtonTooltip _launchLegacyButtonTooltip;
        private ConfirmationWindow _launchLegacyConfirmationWindow;
        private bool _showingLegacyInfoWindow;
        private bool _showingConfirmationWindow;
        private int _screenWidth;

        /// <summary>
        /// At most one of these exists, and only when the constructor was asked for language
        /// selection. While either is non-null, Update runs it alone.
        /// </summary>
        private LanguageSelectionView _languageSelectionView;
        private TouchControlSetupView _touchControlSetupView;

        /// <summary>
        /// The standalone name sprite, one layer above the white overlay, and the overlay itself.
        /// Both are faded during the cinematic.
        /// </summary>
        private GameObject _nameFadingIn;
        private ColorAdjuster _nameColorAdjuster;
        private GameObject _whiteOverlay;
        private ColorAdjuster _whiteOverlayColorAdjuster;
        /// <summary>
        /// _cinematicActive stays true until FinishIntroCinematic. _skipCinematic records a skip so
        /// the fade-completion checks stop chaining to the next step.
        /// </summary>
        private bool _cinematicActive;
        private bool _skipCinematic;
        private bool _preselectEpilogue;

        /// <summary>
        /// Index into _menuOptions, whose order is New, Continue, Epilogue if unlocked, Settings,
        /// and Quit if the platform includes it.
        /// </summary>
        private int _selectedMenuIndex;
        /// <summary>
        /// One adjuster fades every entry in during the cinematic. The other carries the
        /// time-of-day highlight applied to the selected entry afterwards.
        /// </summary>
        private ColorAdjuster _menuOptionFadeInColorAdjuster;
        private ColorAdjuster _menuOptionHighlightColorAdjuster;
        private List<ColorChangingText> _menuOptions;
        private Color _unselectedColor;
        
        /// <summary>
        /// Created every time. UpdateInput hands it all input while it is Visible.
        /// </summary>
        private PlaythroughMaxWarningWindow _playthroughMaxWarningWindow;
        private GameScreen _screen;
        private TextBlock _versionText;

        /// <summary>
        /// Builds all visuals up front and starts the cinematic with the screen whited out.
        /// showLanguageSelection forces the sunset start, hides everything and delays the music
        /// until the setup view finishes. preselectEpilogue makes index 2 the first selection,
        /// which is the Epilogue entry only when the epilogue is unlocked.
        /// </summary>
        public TitleScreen(GameScreen screen, bool showLanguageSelection, bool preselectEpilogue = false) : base()
        {
            _screen = screen;
            _preselectEpilogue = preselectEpilogue;
            _cinematicActive = true;
            _unselectedColor = new Color(.1f, .1f, .1f, 1);
            _menuOptionHighlightColorAdjuster = new ColorAdjuster();
            // A normal start selects New. SkipCinematic instead selects Continue, or index 2 with
            // preselectEpilogue.
            _selectedMenuIndex = _preselectEpilogue ? 2 : 0;
            _dayColorAdjuster = new ColorAdjuster();
            _nightColorAdjuster = new ColorAdjuster();
            _sunsetColorAdjuster = new ColorAdjuster();
            _sunsetColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 0), 0);

            // Random.Range with ints excludes the upper bound, so this is a 50/50 choice between
            // starting just before sunset and starting at night.
            bool showSunset = UnityEngine.Random.Range(0, 2) == 0;
            if (showLanguageSelection)
                showSunset = true;

            if (showSunset)
            {
                // 6.75 is a quarter hour before 7. One second after the cinematic ends, the clock
                // crosses 7 and the lit day set starts fading to sunset.
                _currentHour = (6 + (3f / 4)); // so the start of the day will be sunset
                _dayColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 1), 0);
                _nightColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 0), 0);
                _menuOptionHighlightColorAdjuster.SetColor(_menuHighlightDay, 0);
            }
            else
            {
                // 15.5 is half an hour before 16, so two seconds after the cinematic ends, night
                // starts fading to sunset.
                _currentHour = (15 + (1f / 2)); // this will put the start of the day around midnight
                _dayColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 0), 0);
                _nightColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 1), 0);
                _menuOptionHighlightColorAdjuster.SetColor(_menuHighlightNight, 0);
            }

            _playthroughMaxWarningWindow = new PlaythroughMaxWarningWindow();

            // Layer values traced: zo, os and sr are 32501, 32551 and 32601 for the day set, and
            // each rises by 10 for the sunset set and again for the night set.
            // cinematicLayersStart is 32651 and holds the overlay. The name sprite sits one above
            // it, and the version text and menu sit ten below.
            int nameFadeInOffset = 32501;
            int cinematicLayersStart = nameFadeInOffset + 150;

            // Touch platforms get the touch setup view instead of language selection. Without
            // either view, music starts now and touch controls are enabled at once.
            if (showLanguageSelection)
            {
                if (PlatformSettings.EnableTouchInput)
                {
                    _touchControlSetupView = new TouchControlSetupView();
                }
                else
                {
                    _languageSelectionView = new LanguageSelectionView(CustomSettings.Language, cinematicLayersStart + 50);
                }
            }
            else
            {
                AudioInterface.PlayMusic("Ara Fell Theme Music", 100, 100, 500, false);

                if (PlatformSettings.EnableTouchInput)
                    GameInput.Instance.InputManager.EnableTouchControls();
            }

            Color nameOffWhite = new Color(1f, 1f, 1f, .5f);
            int pz = GameScreen.MinPossibleScreenX;
            int zo = nameFadeInOffset;
            int os = nameFadeInOffset + 50;
            int sr = nameFadeInOffset + 100;

            _versionText = new TextBlock(pz + 8, 225, cinematicLayersStart - 10, "v1.01", Color.black, GameFontType.MenuText) { DoNotLocalize = true };

            // This is the sprite the cinematic fades. Each set also has its own name sprite as the
            // last entry of its object list.
            _nameFadingIn = SpriteUtility.CreateSprite(0, -20, cinematicLayersStart + 1, ResourceUtility.LoadTexture("Title", "Day - AraFell"), null, "");
            _nameFadingIn.GetComponent<SpriteRenderer>().material = screen.AlphaBlendMaterial;

            // Values passed to the background and flipped panoramas of every set. All three sets
            // use the same arguments, so their layers line up when they cross-fade.
            const float day3 = 2.0f;
            const float day5 = 6.0f;

            // The day set is built unless low-performance mode is on and the night start was
            // chosen. In that mode only the set for the chosen start is built, and no cross-fades
            // run, so the backdrop stays fixed.
            if ((!PlatformSettings.LowPerformanceMode) || showSunset)
            {
                _dayPanoramas = new List<Panorama>();
                _dayBackground = new Panorama(screen, ResourceUtility.LoadTexture("Title", "Day - Background"), day3, true, zo);
                _dayPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Day - BackgroundFlipped"), day5, true, zo + 1, nameOffWhite));
                _dayPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Day - TopBar"), 0, true, zo + 1, nameOffWhite));
                _dayPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Day - TitleClouds3d"), 32, true, zo + 2, nameOffWhite));
                _dayPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Day - TitleClouds3D2"), 27, true, zo + 3, nameOffWhite));
                _dayPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Day - TitleCloudTape3"), 80, 0, 5f, true, sr + 1, nameOffWhite, 40));
                _dayPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Day - TitleCloudTape2"), 64, 1f, 4f, true, sr + 2, nameOffWhite, 40));

                _dayObjects = new List<GameObject>();
                GameObject dayNameLayer = SpriteUtility.CreateSprite(0, -20, sr, ResourceUtility.LoadTexture("Title", "Day - AraFell"));
                _dayObjects.Add(SpriteUtility.CreateSprite(pz, 0, zo, ResourceUtility.LoadTexture("Title", "Day - TopBar")));
                _dayObjects.Add(SpriteUtility.CreateSprite(0, 0, os, ResourceUtility.LoadTexture("Title", "Day - Island")));
                _dayObjects.Add(SpriteUtility.CreateSprite(0, 0, os, ResourceUtility.LoadTexture("Title", "Day - Island")));
                _dayObjects.Add(dayNameLayer);

                // Applies the starting tint at once. Panoramas get half the set's alpha, so with
                // alpha 1 they draw at .5.
                _dayBackground.SetColor(new Color(_dayColorAdjuster.CurrentColor.r, _dayColorAdjuster.CurrentColor.g, _dayColorAdjuster.CurrentColor.b, _dayColorAdjuster.CurrentColor.a));
                for (int i = 0; i < _dayPanoramas.Count; i++)
                    _dayPanoramas[i].SetColor(new Color(_dayColorAdjuster.CurrentColor.r, _dayColorAdjuster.CurrentColor.g, _dayColorAdjuster.CurrentColor.b, _dayColorAdjuster.CurrentColor.a / 2));
                for (int i = 0; i < _dayObjects.Count; i++)
                {
                    _dayObjects[i].GetComponent<SpriteRenderer>().material = screen.AlphaBlendMaterial;
                    SpriteUtility.SetSpriteColor(_dayObjects[i], _dayColorAdjuster.CurrentColor.r, _dayColorAdjuster.CurrentColor.g, _dayColorAdjuster.CurrentColor.b, _dayColorAdjuster.CurrentColor.a);
                }
            }

            // Shifts the layer values by 10 so the next set gets its own band of layers.
            zo += 10;
            os += 10;
            sr += 10;

            // The sunset set exists only outside low-performance mode and starts transparent. Its
            // first tint comes from the UpdateTransitions(true) call at the end of the
            // constructor.
            if (!PlatformSettings.LowPerformanceMode)
            {
                _sunsetPanoramas = new List<Panorama>();
                _sunsetBackground = new Panorama(screen, ResourceUtility.LoadTexture("Title", "Sunset - Background"), day3, true, zo);
                _sunsetPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Sunset - BackgroundFlipped"), day5, true, zo + 1, nameOffWhite));
                _sunsetPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Sunset - TopBar"), 0, true, zo + 1, nameOffWhite));
                _sunsetPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Sunset - TitleClouds3d"), 32, true, zo + 2, nameOffWhite));
                _sunsetPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Sunset - TitleClouds3D2"), 27, true, zo + 3, nameOffWhite));
                _sunsetPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Sunset - TitleCloudTape3"), 80, 0, 5f, true, sr + 1, nameOffWhite, 40));
                _sunsetPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Sunset - TitleCloudTape2"), 64, 1f, 4f, true, sr + 2, nameOffWhite, 40));

                _sunsetObjects = new List<GameObject>();
                GameObject sunsetNameLayer = SpriteUtility.CreateSprite(0, -20, sr, ResourceUtility.LoadTexture("Title", "Sunset - AraFell"));
                _sunsetObjects.Add(SpriteUtility.CreateSprite(pz, 0, zo, ResourceUtility.LoadTexture("Title", "Sunset - TopBar")));
                _sunsetObjects.Add(SpriteUtility.CreateSprite(0, 0, os, ResourceUtility.LoadTexture("Title", "Sunset - Island")));
                _sunsetObjects.Add(SpriteUtility.CreateSprite(0, 0, os, ResourceUtility.LoadTexture("Title", "Sunset - Island")));
                _sunsetObjects.Add(sunsetNameLayer);

                for (int i = 0; i < _sunsetObjects.Count; i++)
                    _sunsetObjects[i].GetComponent<SpriteRenderer>().material = screen.AlphaBlendMaterial;
            }

            zo += 10;
            os += 10;
            sr += 10;

            // The night set mirrors the day set. It is built unless low-performance mode is on
            // with the sunset start.
            if ((!PlatformSettings.LowPerformanceMode) || (!showSunset))
            {
                _nightPanoramas = new List<Panorama>();
                _nightBackground = new Panorama(screen, ResourceUtility.LoadTexture("Title", "Night - Background"), day3, true, zo);
                _nightPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Night - BackgroundFlipped"), day5, true, zo + 1, nameOffWhite));
                _nightPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Night - TopBar"), 0, true, zo + 1, nameOffWhite));
                _nightPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Night - TitleClouds3d"), 32, true, zo + 2, nameOffWhite));
                _nightPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Night - TitleClouds3D2"), 27, true, zo + 3, nameOffWhite));
                _nightPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Night - TitleCloudTape3"), 80, 0, 5f, true, sr + 1, nameOffWhite, 40));
                _nightPanoramas.Add(new Panorama(screen, ResourceUtility.LoadTexture("Title", "Night - TitleCloudTape2"), 64, 1f, 4f, true, sr + 2, nameOffWhite, 40));

                _nightObjects = new List<GameObject>();
                GameObject nightNameLayer = SpriteUtility.CreateSprite(0, -20, sr, ResourceUtility.LoadTexture("Title", "Night - AraFell"));
                _nightObjects.Add(SpriteUtility.CreateSprite(pz, 0, zo, ResourceUtility.LoadTexture("Title", "Night - TopBar")));
                _nightObjects.Add(SpriteUtility.CreateSprite(0, 0, os, ResourceUtility.LoadTexture("Title", "Night - Island")));
                _nightObjects.Add(SpriteUtility.CreateSprite(0, 0, os, ResourceUtility.LoadTexture("Title", "Night - Island")));
                _nightObjects.Add(nightNameLayer);

                _nightBackground.SetColor(new Color(_nightColorAdjuster.CurrentColor.r, _nightColorAdjuster.CurrentColor.g, _nightColorAdjuster.CurrentColor.b, _nightColorAdjuster.CurrentColor.a));
                for (int i = 0; i < _nightPanoramas.Count; i++)
                    _nightPanoramas[i].SetColor(new Color(_nightColorAdjuster.CurrentColor.r, _nightColorAdjuster.CurrentColor.g, _nightColorAdjuster.CurrentColor.b, _nightColorAdjuster.CurrentColor.a / 2));
                
                for (int i = 0; i < _nightObjects.Count; i++)
                {
                    _nightObjects[i].GetComponent<SpriteRenderer>().material = screen.AlphaBlendMaterial;
                    SpriteUtility.SetSpriteColor(_nightObjects[i], _nightColorAdjuster.CurrentColor.r, _nightColorAdjuster.CurrentColor.g, _nightColorAdjuster.CurrentColor.b, _nightColorAdjuster.CurrentColor.a);
                }
            }

            GameFontType font = GameFontType.TitleScreen;
            // Spacing and the first row depend on how many entries there are. With the epilogue
            // and Quit, rows sit at 176, 189, 202, 215 and 228. Without the epilogue they sit at
            // 178, 192, 206 and 220. Dropping Quit moves the whole column down 10.
            int menuOptionHeight = CustomSettings.EpilogueUnlocked ? 13 : 14;
            // pz is reused as the menu's horizontal center. The lambdas capture the variable, and
            // it does not change again, so each entry is centered on 160 by subtracting half its
            // measured width.
            pz = 160;
            int menuStartHeight = CustomSettings.EpilogueUnlocked ? 176 : 178;
            if (!PlatformSettings.IncludeTitleScreenQuitOption)
                menuStartHeight += 10;

            // nameFadeInOffset is reused as the menu's layer value, 32641, ten below
            // cinematicLayersStart.
            nameFadeInOffset = cinematicLayersStart - 10;
            _menuOptions = new List<ColorChangingText>();
            _menuOptions.Add(new ColorChangingText(s => { return pz - GameFont.MeasureStringWidth(s, font) / 2; }, menuStartHeight, nameFadeInOffset, font, "New", _unselectedColor));
            menuStartHeight += menuOptionHeight;
            _menuOptions.Add(new ColorChangingText(s => { return pz - GameFont.MeasureStringWidth(s, font) / 2; }, menuStartHeight, nameFadeInOffset, font, "Continue", _unselectedColor));
            menuStartHeight += menuOptionHeight;

            if (CustomSettings.EpilogueUnlocked)
            {
                _menuOptions.Add(new ColorChangingText(s => { return pz - GameFont.MeasureStringWidth(s, font) / 2; }, menuStartHeight, nameFadeInOffset, font, "Epilogue", _unselectedColor));
                menuStartHeight += menuOptionHeight;
            }

            _menuOptions.Add(new ColorChangingText(s => { return pz - GameFont.MeasureStringWidth(s, font) / 2; }, menuStartHeight, nameFadeInOffset, font, "Settings", _unselectedColor));
            menuStartHeight += menuOptionHeight;

            if (PlatformSettings.IncludeTitleScreenQuitOption)
            {
                _menuOptions.Add(new ColorChangingText(s => { return pz - GameFont.MeasureStringWidth(s, font) / 2; }, menuStartHeight, nameFadeInOffset, font, "Quit", _unselectedColor));
            }

            // During language or touch setup, the backdrop and menu stay hidden until Update shows
            // them again.
            if (showLanguageSelection)
                ToggleVisibility(false);
            
            // The name starts transparent and is queued to reach full opacity over 3 s. Its
            // adjuster only advances after the 3 s wait has run out.
            _timeRemainingBeforeNameFadeIn = PRE_NAME_FADE_IN_TIME;
            _nameColorAdjuster = new ColorAdjuster();
            _nameColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 0), 0);
            SpriteUtility.SetSpriteColor(_nameFadingIn, _nameColorAdjuster.CurrentColor.r, _nameColorAdjuster.CurrentColor.g, _nameColorAdjuster.CurrentColor.b, _nameColorAdjuster.CurrentColor.a);
            _nameColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 1), NAME_FADE_IN_TIME);

            // The white overlay starts fully opaque and fades out only after the name fade
            // completes.
            _whiteOverlayColorAdjuster = new ColorAdjuster();
            _whiteOverlayColorAdjuster.SetColor(new Color(1, 1, 1, 1), 0);
            _whiteOverlay = TransitionManager.CreateTransition("Whiteout - white overlay", new Color(1, 1, 1, 1));
            _whiteOverlay.GetComponent<SpriteRenderer>().sortingOrder = cinematicLayersStart;
            SpriteUtility.SetSpriteColor(_whiteOverlay, _whiteOverlayColorAdjuster.CurrentColor.r, _whiteOverlayColorAdjuster.CurrentColor.g, _whiteOverlayColorAdjuster.CurrentColor.b, _whiteOverlayColorAdjuster.CurrentColor.a);

            // Menu entries start at the unselected grey with alpha 0.
            _menuOptionFadeInColorAdjuster = new ColorAdjuster();
            _menuOptionFadeInColorAdjuster.SetColor(new Color(_unselectedColor.r, _unselectedColor.g, _unselectedColor.b, 0), 0);
            _menuOptions.ForEach(o => { o.SetColor(_menuOptionFadeInColorAdjuster.CurrentColor); });

            // Pushes the starting tints to every set and to the name sprite without advancing any
            // cinematic timer.
            UpdateTransitions(true);

            if (!PlatformSettings.IncludeLegacyOptionOnTitleScreen)
                return;

            // The startup info window appears only on first launch, and only when at least one
            // .lsd file is in the folder above Application.dataPath.
            int filesCount = IOWrapper.GetFiles(Application.dataPath + "/../", "*.lsd").Length;
            bool launchApplication = CustomSettings.FirstLaunch && filesCount > 0;
            if (!launchApplication)
                return;

            // Unless the screen width is zero, this forces the first Update to right-align the
            // tooltip.
            _screenWidth = 0;
            _launchLegacyButtonTooltip = new ButtonTooltip(0, 225, cinematicLayersStart - 10, GameButton.Map, "Legacy Version", new Color(0, 0, 0, 1), true);

            if (launchApplication)
            {
                // While this startup window is open, UpdateInput handles nothing else, but the
                // cinematic keeps running. Its result never launches anything, because
                // _showingConfirmationWindow is false.
                _launchLegacyConfirmationWindow = new ConfirmationWindow(new string[] { "LegacyVersionNotificationLine1", "LegacyVersionNotificationLine2", "LegacyVersionNotificationLine3", "LegacyVersionNotificationLine4" }, null,
                    32768 - 48, true, true, true);
                _launchLegacyConfirmationWindow.Show();
                _showingLegacyInfoWindow = true;
            }
        }

        /// <summary>
        /// Jumps the intro to its end state: name fully shown, menu entries fully opaque, timers
        /// cleared. _skipCinematic stops the fade-completion checks in UpdateTransitions from
        /// chaining further steps.
        /// </summary>
        private void SkipCinematic()
        {
            _skipCinematic = true;
            _selectedMenuIndex = _preselectEpilogue ? 2 : 1;
            _timeRemainingBeforeNameFadeIn = 0;
            _nameColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 1), 0);
            _menuOptionFadeInColorAdjuster.SetColor(new Color(_unselectedColor.r, _unselectedColor.g, _unselectedColor.b, 1), 0);

            // A short fade is queued only if the overlay is still visible and not already due to
            // finish within 0.2 s. FinishIntroCinematic, called next, then sets the overlay's
            // target to transparent with no duration.
            if (_whiteOverlayColorAdjuster.CurrentColor.a > 0)
            {
                if ((!_whiteOverlayColorAdjuster.IsChangingColor) || (_whiteOverlayColorAdjuster.TimeRemaining > SKIP_CINEMATIC_WHITE_FADEOUT_TIME))
                    _whiteOverlayColorAdjuster.SetColor(new Color(1, 1, 1, 0), SKIP_CINEMATIC_WHITE_FADEOUT_TIME);
            }

            FinishIntroCinematic();
            UpdateTransitions(false);
        }

        /// <summary>
        /// Puts every cinematic adjuster at its final value and clears _cinematicActive, which
        /// starts the clock and menu input, then highlights the current selection. It is called
        /// from SkipCinematic, and from UpdateTransitions when the menu fade completes or, after a
        /// skip, when the overlay fade completes.
        /// </summary>
        private void FinishIntroCinematic()
        {
            _timeRemainingBeforeNameFadeIn = 0;
            _nameColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 1), 0);
            _whiteOverlayColorAdjuster.SetColor(new Color(1, 1, 1, 0), 0);
            _menuOptionFadeInColorAdjuster.SetColor(new Color(_unselectedColor.r, _unselectedColor.g, _unselectedColor.b, 1), 0);
            // _cinematicActive is still true during this call, so UpdateTransitions passes through
            // its cinematic branch once more before the flag is cleared.
            UpdateTransitions(false);
            _cinematicActive = false;
            _menuOptions[_selectedMenuIndex].SetColor(_menuOptionHighlightColorAdjuster.CurrentColor);
        }

        /// <summary>
        /// Each frame: reposition the tooltip if the width changed, and run a setup view alone if
        /// one exists. Otherwise update the menu and panoramas and then, unless a scene transition
        /// is running, input followed by UpdateTransitions.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            
            if ((_screenWidth != GameScreen.Width) && (_launchLegacyButtonTooltip != null))
            {
                // Right-aligns the tooltip by subtracting its text width plus 25 pixels of margin
                // (16 + 1 + 6 + 2) from the right edge.
                _launchLegacyButtonTooltip.X = GameScreen.MaxScreenX - GameFont.MeasureStringWidth("Legacy Version", GameFontType.MenuText, true) - 16 - 1 - 6 - 2;
                _screenWidth = GameScreen.Width;
            }

            // While a setup view is open nothing else updates, so the cinematic timers stay frozen
            // until it closes.
            if (_touchControlSetupView != null)
            {
                _touchControlSetupView.Update();
                if (_touchControlSetupView.IsDone)
                {
                    _touchControlSetupView.Dispose();
                    _touchControlSetupView = null;
                    // When a setup view was shown, the music only starts once setup is done.
                    AudioInterface.PlayMusic("Ara Fell Theme Music", 100, 100, 500, true);
                    GameInput.Instance.InputManager.EnableTouchControls();
                    ToggleVisibility(true);
                }
                return;
            }
            else if (_languageSelectionView != null)
            {
                _languageSelectionView.Update();
                if (_languageSelectionView.IsDone)
                {
                    _languageSelectionView.Dispose();
                    _languageSelectionView = null;
                    AudioInterface.PlayMusic("Ara Fell Theme Music", 100, 100, 500, true);
                    ToggleVisibility(true);
                }
                return;
            }

            for (int i = 0; i < _menuOptions.Count; i++)
                _menuOptions[i].Update();

            // Each set is scrolled only if it was built. The background's null check stands for
            // its whole set.
            if (_dayBackground != null)
            {
                for (int i = 0; i < _dayPanoramas.Count; i++)
                    _dayPanoramas[i].Update(null, _screen);
                _dayBackground.Update(null, _screen);
            }
            if (_sunsetBackground != null)
            {
                for (int i = 0; i < _sunsetPanoramas.Count; i++)
                    _sunsetPanoramas[i].Update(null, _screen);
                _sunsetBackground.Update(null, _screen);
            }
            if (_nightBackground != null)
            {
                for (int i = 0; i < _nightPanoramas.Count; i++)
                    _nightPanoramas[i].Update(null, _screen);
                _nightBackground.Update(null, _screen);
            }

            // During a scene transition the menu and cinematic pause, while the panoramas above
            // keep moving.
            if (TransitionManager.IsTransitioning)
                return;

            UpdateInput();
            UpdateTransitions(false);
        }

        /// <summary>
        /// The playthrough warning takes all input first. First-launch button detection runs next,
        /// then an open legacy window claims the frame. Otherwise Action confirms or skips, Cancel
        /// skips, and Up, Down and Map drive the menu.
        /// </summary>
        private void UpdateInput()
        {
            if (_playthroughMaxWarningWindow.Visible)
            {
                _playthroughMaxWarningWindow.Update();
                return;
            }

            // On first launch, any of these four presses chooses which button glyphs to show:
            // keyboard glyphs if a keyboard key was among the triggered buttons, otherwise the
            // platform default. This repeats on each such press while FirstLaunch stays true.
            bool firstTimePlaying = GameInput.Instance.IsTriggered(GameButton.Action) || GameInput.Instance.IsTriggered(GameButton.Cancel) || GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsTriggered(GameButton.Down);
            if (CustomSettings.FirstLaunch && firstTimePlaying)
            {
                CustomSettings.DisplayButtons = GameInput.Instance.TriggeredButtonsConatinsKeyboardKeys ? GamepadLayoutType.Keyboard : PlatformSettings.DefaultDisplayButtons;
                ButtonTooltip.RefreshAllTooltips();
            }

            if (_launchLegacyConfirmationWindow != null)
            {
                // The window object stays around after it closes. These flags decide whether it
                // still takes input.
                if (_showingConfirmationWindow || _showingLegacyInfoWindow)
                {
                    _launchLegacyConfirmationWindow.Update();
                    if (_launchLegacyConfirmationWindow.HasResult)
                    {
                        // Only the confirmation opened with Map can launch. The startup info
                        // window just closes.
                        if (_showingConfirmationWindow && _launchLegacyConfirmationWindow.Result)
                        {
                            // Starts the legacy executable from the folder above the data folder,
                            // on a separate thread, without a shell or window. The main thread
                            // then sleeps for one second before asking the application to quit.
                            string legacyPath = IOWrapper.CombinePaths(Application.dataPath + "/../", "Legacy.exe");
                            Thread processThread = new Thread(new ThreadStart(() =>
                            {
                                using (System.Diagnostics.Process p = new System.Diagnostics.Process())
                                {
                                    p.StartInfo.UseShellExecute = false;
                                    p.StartInfo.FileName = legacyPath;
                                    p.StartInfo.CreateNoWindow = true;
                                    p.Start();
                                }
                            }));
                            processThread.Start();
                            Thread.Sleep(1000);
                            Application.Quit();
                        }

                        // Both flags are cleared whatever the answer, which hands input back to
                        // the menu.
                        _showingLegacyInfoWindow = false;
                        _showingConfirmationWindow = false;
                    }
                    return;
                }
            }

            if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                // During the cinematic, Action skips it instead of confirming a menu entry.
                if (_cinematicActive)
                {
                    SkipCinematic();
                }
                else
                {
                    // Indices follow the order in which _menuOptions was built. Without the
                    // epilogue, epilogueIndex is -1 and never matches. Without Quit, quitIndex
                    // equals the entry count and likewise never matches.
                    const int newIndex = 0;
                    const int continueIndex = 1;
                    int epilogueIndex = CustomSettings.EpilogueUnlocked ? 2 : -1;
                    int settingsIndex = CustomSettings.EpilogueUnlocked ? 3 : 2;
                    int quitIndex = CustomSettings.EpilogueUnlocked ? 4 : 3;

                    SoundEffects.PlayDecision();
                    if (_selectedMenuIndex == newIndex)
                    {
                        // New and Epilogue both refuse to start once the playthrough count reaches
                        // the platform limit. They show the warning window instead, which then
                        // takes all input in later frames.
                        if (LoadMenu.GetNumberOfPlaythroughs() >= PlatformSettings.PlaythroughLimit)
                        {
                            _playthroughMaxWarningWindow.Visible = true;
                            return;
                        }

                        StartNewGame();
                    }
                    else if (_selectedMenuIndex == continueIndex)
                    {
                        // Continue and Settings transition to their menus over 0.4 s.
                        GameScene.TransitionToScene(new LoadMenu(), 0.4f, false);
                    }
                    else if (_selectedMenuIndex == epilogueIndex)
                    {
                        if (LoadMenu.GetNumberOfPlaythroughs() >= PlatformSettings.PlaythroughLimit)
                        {
                            _playthroughMaxWarningWindow.Visible = true;
                            return;
                        }

                        StartEpilogue();
                    }
                    else if (_selectedMenuIndex == settingsIndex)
                    {
                        GameScene.TransitionToScene(new SettingsMenu(), 0.4f, false);
                    }
                    else if (_selectedMenuIndex == quitIndex)
                    {
                        Application.Quit();
                    }
                }

                return;
            }

            // Cancel skips the cinematic and does nothing on the menu.
            if (_cinematicActive && (GameInput.Instance.IsTriggered(GameButton.Cancel)))
                SkipCinematic();

            if (!_cinematicActive)
            {
                // Down and Up move the highlight with wraparound: Down from the last entry goes to
                // 0, and Up from 0 goes to Count - 1. The old entry goes back to the unselected
                // grey before the new one takes the current highlight color.
                if (GameInput.Instance.IsTriggered(GameButton.Down))
                {
                    _menuOptions[_selectedMenuIndex].SetColor(_unselectedColor);
                    _selectedMenuIndex++;
                    if (_selectedMenuIndex >= _menuOptions.Count)
                        _selectedMenuIndex = 0;
                    SoundEffects.PlayCursor();
                    _menuOptions[_selectedMenuIndex].SetColor(_menuOptionHighlightColorAdjuster.CurrentColor);
                }
                else if (GameInput.Instance.IsTriggered(GameButton.Up))
                {
                    _menuOptions[_selectedMenuIndex].SetColor(_unselectedColor);
                    _selectedMenuIndex--;
                    if (_selectedMenuIndex < 0)
                        _selectedMenuIndex = _menuOptions.Count - 1;
                    SoundEffects.PlayCursor();
                    _menuOptions[_selectedMenuIndex].SetColor(_menuOptionHighlightColorAdjuster.CurrentColor);
                }
                else if (PlatformSettings.IncludeLegacyOptionOnTitleScreen && GameInput.Instance.IsTriggered(GameButton.Map))
                {
                    if (_launchLegacyConfirmationWindow != null)
                        _launchLegacyConfirmationWindow.Dispose();

                    SoundEffects.PlayDecision();
                    _launchLegacyConfirmationWindow = new ConfirmationWindow(new string[] { "LaunchLegacyConfirmationLine1", "LaunchLegacyConfirmationLine2", "LaunchLegacyConfirmationLine3", "LaunchLegacyConfirmationLine4" }, null,
                        32581, true, false, true);
                    _launchLegacyConfirmationWindow.Show();
                    _showingConfirmationWindow = true;
                }
            }
        }

        /// <summary>
        /// Starts the epilogue as its own playthrough. It fades the music over 3.5 s and blanks the
        /// screen at once. In the transition callback it resets game data, loads map 316, places
        /// and shows the player, sets the chapter, and then replaces every scene with the map
        /// scene.
        /// </summary>
        private void StartEpilogue()
        {
            MainData.PlaythroughId = "epilogue";
            AudioInterface.FadeMusic((int)(NEW_GAME_MUSIC_FADE_OUT_TIME * 1000));
            TransitionManager.InstantlyShowErasedScreen();
            TransitionManager.Transition(() =>
            {
                MainData.Reset(_screen, GameMap.Instance);
                GameMap.Instance.Setup(PlayerSettings.LoadMap(316));
                MainData.GamePlayer.MoveTo(7, 8);
                MainData.GamePlayer.Visible = true;
                MainData.GamePlayer.Refresh();
                MainData.PlayerData.Chapter = "Epilogue";

                GameScene.ReplaceAllScenes(new SceneMap(false, GameMap.Instance, _screen), true,
                    0.65f, 0.65f, 0);

            }, .5f, NEW_GAME_SCREEN_FADE_OUT_TIME, NEW_GAME_BLACK_SCREEN_DURATION);
        }

        /// <summary>
        /// Hands off to the difficulty selection screen, replacing all scenes with the new-game
        /// fade-out, fade-in and black-screen durations while the music fades over 3.5 s.
        /// </summary>
        private void StartNewGame()
        {
            AudioInterface.FadeMusic((int)(NEW_GAME_MUSIC_FADE_OUT_TIME * 1000));
            GameScene.ReplaceAllScenes(new DifficultySelectionScreen(), false, NEW_GAME_SCREEN_FADE_OUT_TIME, NEW_GAME_DIFFICULTY_SELECTION_FADE_IN_TIME, NEW_GAME_BLACK_SCREEN_DURATION);
        }

        /// <summary>
        /// Advances all timed color state by one frame. Order matters: the clock moves first,
        /// boundary crossings queue new adjuster targets, and the sets are repainted. Then either
        /// the selected entry is tinted or the cinematic steps advance. initialUpdate is passed
        /// only by the constructor, and it paints the name sprite without touching cinematic
        /// timers.
        /// </summary>
        private void UpdateTransitions(bool initialUpdate)
        {
            _menuOptionHighlightColorAdjuster.Update();

            float secondsPerHour = SECONDS_PER_HOUR;
            Color fullOn = new Color(.5f, .5f, .5f, 1);
            Color off = new Color(.5f, .5f, .5f, 0);
            float previousHour = _currentHour;
            if (!_cinematicActive)
            {
                // The clock is frozen during the cinematic. At 60 fps it advances 1/60 ÷ 4 ≈
                // 0.0042 hour per frame. After passing 19 it is set to exactly 0, which the day
                // check below relies on.
                _currentHour += GameTime.DeltaTime / secondsPerHour;
                if (_currentHour > 19)
                    _currentHour = 0;
            }

            // Low-performance mode skips all cross-fades, so the single set built there keeps its
            // starting tint.
            if (!PlatformSettings.LowPerformanceMode)
            {
                _dayColorAdjuster.Update();
                _sunsetColorAdjuster.Update();
                _nightColorAdjuster.Update();

                // Each phase change is detected by the clock crossing a boundary between frames,
                // so it fires once per loop. Wrapping to 0 swaps sunset for day, 7 swaps day for
                // sunset, 10 swaps sunset for night, and 16 swaps night for sunset. Each
                // cross-fade lasts 3 hours (12 s), and the highlight fades last 2 to 4 hours.
                if ((previousHour > 0) && (_currentHour == 0))
                {
                    _sunsetColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 0), secondsPerHour * 3);
                    _dayColorAdjuster.SetColor(new Color(.5f, .5f, .5f, 1), secondsPerHour * 3);
                    _menuOptionHighlightColorAdjuster.SetColor(_menuHighlightDay, secondsPerHour * 4);
                }
                else if ((previousHour < 7) && (_currentHour >= 7))
                {
                    _dayColorAdjuster.SetColor(off, secondsPerHour * 3);
                    _sunsetColorAdjuster.SetColor(fullOn, secondsPerHour * 3);
                    _menuOptionHighlightColorAdjuster.SetColor(_menuHighlightSunset, secondsPerHour * 2);
                }
                else if ((previousHour < 10) && (_currentHour >= 10))
                {
                    _sunsetColorAdjuster.SetColor(off, secondsPerHour * 3);
                    _nightColorAdjuster.SetColor(fullOn, secondsPerHour * 3);
                    _menuOptionHighlightColorAdjuster.SetColor(_menuHighlightNight, secondsPerHour * 2);
                }
                else if ((previousHour < 16) && (_currentHour >= 16))
                {
                    _nightColorAdjuster.SetColor(off, secondsPerHour * 3);
                    _sunsetColorAdjuster.SetColor(fullOn, secondsPerHour * 3);
                    _menuOptionHighlightColorAdjuster.SetColor(_menuHighlightSunset, secondsPerHour * 3);
                }

                // A set is processed while its background is still visible or its target alpha is
                // above 0. It is repainted only when its adjuster's color changed. Background and
                // objects get the full alpha and panoramas get half, so alpha .6 gives panoramas
                // .3.
                if ((_dayBackground.Alpha > 0) || (_dayColorAdjuster.CurrentColor.a > 0))
                {
                    if (_previousDayColor != _dayColorAdjuster.CurrentColor)
                    {
                        // True only when visibility disagrees with the new alpha, so objects are
                        // switched on or off only on the frame a set crosses zero, not on every
                        // frame of a fade.
                        bool visibilityChange = ((!_dayBackground.Visible) && (_dayColorAdjuster.CurrentColor.a > 0))
                          || ((_dayBackground.Visible) && (_dayColorAdjuster.CurrentColor.a <= 0));
                        
                        _previousDayColor = _dayColorAdjuster.CurrentColor;
                        _dayBackground.SetColor(new Color(_dayColorAdjuster.CurrentColor.r, _dayColorAdjuster.CurrentColor.g, _dayColorAdjuster.CurrentColor.b, _dayColorAdjuster.CurrentColor.a));
                        if (visibilityChange)
                            _dayBackground.Visible = _dayColorAdjuster.CurrentColor.a > 0;
                        for (int i = 0; i < _dayPanoramas.Count; i++)
                        {
                            _dayPanoramas[i].SetColor(new Color(_dayColorAdjuster.CurrentColor.r, _dayColorAdjuster.CurrentColor.g, _dayColorAdjuster.CurrentColor.b, _dayColorAdjuster.CurrentColor.a /2));
                            if (visibilityChange)
                                _dayPanoramas[i].Visible = _dayColorAdjuster.CurrentColor.a > 0;
                        }
                        for (int i = 0; i < _dayObjects.Count; i++)
                        {
                            SpriteUtility.SetSpriteColor(_dayObjects[i], _dayColorAdjuster.CurrentColor.r, _dayColorAdjuster.CurrentColor.g, _dayColorAdjuster.CurrentColor.b, _dayColorAdjuster.CurrentColor.a);
                            if (visibilityChange)
                                _dayObjects[i].SetActive(_dayColorAdjuster.CurrentColor.a > 0);
                        }
                    }
                }

                // The sunset set follows the same repaint and visibility rules as the day set.
                if ((_sunsetBackground.Alpha > 0) || (_sunsetColorAdjuster.CurrentColor.a > 0))
                {
                    if (_previousSunsetColor != _sunsetColorAdjuster.CurrentColor)
                    {
                        bool visibilityChange = ((!_sunsetBackground.Visible) && (_sunsetColorAdjuster.CurrentColor.a > 0))
                          || ((_sunsetBackground.Visible) && (_sunsetColorAdjuster.CurrentColor.a <= 0));

                        _previousSunsetColor = _sunsetColorAdjuster.CurrentColor;
                        _sunsetBackground.SetColor(new Color(_sunsetColorAdjuster.CurrentColor.r, _sunsetColorAdjuster.CurrentColor.g, _sunsetColorAdjuster.CurrentColor.b, _sunsetColorAdjuster.CurrentColor.a));
                        if (visibilityChange)
                            _sunsetBackground.Visible = _sunsetColorAdjuster.CurrentColor.a > 0;
                        for (int i = 0; i < _sunsetPanoramas.Count; i++)
                        {
                            _sunsetPanoramas[i].SetColor(new Color(_sunsetColorAdjuster.CurrentColor.r, _sunsetColorAdjuster.CurrentColor.g, _sunsetColorAdjuster.CurrentColor.b, _sunsetColorAdjuster.CurrentColor.a/2));
                            if (visibilityChange)
                                _sunsetPanoramas[i].Visible = _sunsetColorAdjuster.CurrentColor.a > 0;
                        }
                        for (int i = 0; i < _sunsetObjects.Count; i++)
                        {
                            SpriteUtility.SetSpriteColor(_sunsetObjects[i], _sunsetColorAdjuster.CurrentColor.r, _sunsetColorAdjuster.CurrentColor.g, _sunsetColorAdjuster.CurrentColor.b, _sunsetColorAdjuster.CurrentColor.a);
                            if (visibilityChange)
                                _sunsetObjects[i].SetActive(_sunsetColorAdjuster.CurrentColor.a > 0);
                        }
                    }
                }

                // The night set follows the same repaint and visibility rules as the day set.
                if ((_nightBackground.Alpha > 0) || (_nightColorAdjuster.CurrentColor.a > 0))
                {
                    if (_previousNightColor != _nightColorAdjuster.CurrentColor)
                    {
                        bool visibilityChange = ((!_nightBackground.Visible) && (_nightColorAdjuster.CurrentColor.a > 0))
                          || ((_nightBackground.Visible) && (_nightColorAdjuster.CurrentColor.a <= 0));

                        _previousNightColor = _nightColorAdjuster.CurrentColor;
                        _nightBackground.SetColor(new Color(_nightColorAdjuster.CurrentColor.r, _nightColorAdjuster.CurrentColor.g, _nightColorAdjuster.CurrentColor.b, _nightColorAdjuster.CurrentColor.a));
                        if (visibilityChange)
                            _nightBackground.Visible = _nightColorAdjuster.CurrentColor.a > 0;
                        for (int i = 0; i < _nightPanoramas.Count; i++)
                        {
                            _nightPanoramas[i].SetColor(new Color(_nightColorAdjuster.CurrentColor.r, _nightColorAdjuster.CurrentColor.g, _nightColorAdjuster.CurrentColor.b, _nightColorAdjuster.CurrentColor.a/2));
                            if (visibilityChange)
                                _nightPanoramas[i].Visible = _nightColorAdjuster.CurrentColor.a > 0;
                        }
                        for (int i = 0; i < _nightObjects.Count; i++)
                        {
                            SpriteUtility.SetSpriteColor(_nightObjects[i], _nightColorAdjuster.CurrentColor.r, _nightColorAdjuster.CurrentColor.g, _nightColorAdjuster.CurrentColor.b, _nightColorAdjuster.CurrentColor.a);
                            if (visibilityChange)
                                _nightObjects[i].SetActive(_nightColorAdjuster.CurrentColor.a > 0);
                        }
                    }
                }
            }

            // The first call only paints the name sprite at its transparent start.
            if (initialUpdate)
            {
                SpriteUtility.SetSpriteColor(_nameFadingIn, _nameColorAdjuster.CurrentColor.r, _nameColorAdjuster.CurrentColor.g, _nameColorAdjuster.CurrentColor.b, _nameColorAdjuster.CurrentColor.a);
            }
            else
            {
                if (!_cinematicActive)
                {
                    // After the cinematic, the selected entry takes the highlight adjuster's color
                    // every frame, so it follows the time-of-day fade.
                    _menuOptions[_selectedMenuIndex].SetColor(_menuOptionHighlightColorAdjuster.CurrentColor);
                }
                else
                {
                    // The cinematic waits out the 3 s delay, then starts each fade when the
                    // previous one completes. A fade counts as complete when its adjuster was
                    // changing before Update and is not after. Name done starts the 8 s overlay
                    // fade, overlay done starts the 1 s menu fade, and menu done calls
                    // FinishIntroCinematic.
                    if (_timeRemainingBeforeNameFadeIn > 0)
                    {
                        _timeRemainingBeforeNameFadeIn -= GameTime.DeltaTime;
                    }
                    else
                    {
                        // With _skipCinematic set, this check and the menu check below cannot
                        // queue further fades.
                        bool wasNameFading = _nameColorAdjuster.IsChangingColor && (!_skipCinematic);

                        _nameColorAdjuster.Update();
                        SpriteUtility.SetSpriteColor(_nameFadingIn, _nameColorAdjuster.CurrentColor.r, _nameColorAdjuster.CurrentColor.g, _nameColorAdjuster.CurrentColor.b, _nameColorAdjuster.CurrentColor.a);

                        if (wasNameFading && (!_nameColorAdjuster.IsChangingColor))
                        {
                            _whiteOverlayColorAdjuster.SetColor(new Color(1, 1, 1, 0), WHITE_OVERLAY_FADEOUT_TIME);
                        }

                        bool wasWhiteFading = _whiteOverlayColorAdjuster.IsChangingColor;
                        _whiteOverlayColorAdjuster.Update();
                        SpriteUtility.SetSpriteColor(_whiteOverlay, _whiteOverlayColorAdjuster.CurrentColor.r, _whiteOverlayColorAdjuster.CurrentColor.g, _whiteOverlayColorAdjuster.CurrentColor.b, _whiteOverlayColorAdjuster.CurrentColor.a);

                        if (wasWhiteFading && (!_whiteOverlayColorAdjuster.IsChangingColor))
                        {
                            // After a skip, the overlay's end calls FinishIntroCinematic directly
                            // instead of starting the 1 s menu fade.
                            if (_skipCinematic)
                                FinishIntroCinematic();
                            else
                                _menuOptionFadeInColorAdjuster.SetColor(new Color(_unselectedColor.r, _unselectedColor.g, _unselectedColor.b, 1), MENU_OPTION_FADE_IN_TIME);
                        }

                        // Once the name is fully shown, the standalone name sprite's alpha follows
                        // the overlay's, so they fade out together.
                        if (!_nameColorAdjuster.IsChangingColor)
                            SpriteUtility.SetSpriteColor(_nameFadingIn, .5f, .5f, .5f, _whiteOverlayColorAdjuster.CurrentColor.a);

                        bool wasMenuFadingIn = _menuOptionFadeInColorAdjuster.IsChangingColor && (!_skipCinematic);
                        _menuOptionFadeInColorAdjuster.Update();
                        // Every entry takes the fade-in color, so none is highlighted until
                        // FinishIntroCinematic.
                        _menuOptions.ForEach(o => { o.SetColor(_menuOptionFadeInColorAdjuster.CurrentColor); });
                        if (wasMenuFadingIn && (!_menuOptionFadeInColorAdjuster.IsChangingColor))
                        {
                            FinishIntroCinematic();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the tooltip, every set that was built and all menu entries. Each set is
        /// null-checked because any may be absent in low-performance mode. The cinematic name
        /// sprite, overlay and version text are not touched here.
        /// </summary>
        public override void ToggleVisibility(bool visible)
        {
            base.ToggleVisibility(visible);

            if (_launchLegacyButtonTooltip != null)
                _launchLegacyButtonTooltip.Visible = visible;

            if (_dayPanoramas != null)
            {
                for (int i = 0; i < _dayObjects.Count; i++)
                    _dayObjects[i].SetActive(visible);
                for (int i = 0; i < _dayPanoramas.Count; i++)
                    _dayPanoramas[i].Visible = visible;
                _dayBackground.Visible = visible;
            }

            if (_sunsetPanoramas != null)
            {
                for (int i = 0; i < _sunsetPanoramas.Count; i++)
                    _sunsetPanoramas[i].Visible = visible;
                for (int i = 0; i < _sunsetObjects.Count; i++)
                    _sunsetObjects[i].SetActive(visible);
                _sunsetBackground.Visible = visible;
            }

            if (_nightObjects != null)
            {
                for (int i = 0; i < _nightPanoramas.Count; i++)
                    _nightPanoramas[i].Visible = visible;
                for (int i = 0; i < _nightObjects.Count; i++)
                    _nightObjects[i].SetActive(visible);
                _nightBackground.Visible = visible;
            }

            for (int i = 0; i < _menuOptions.Count; i++)
                _menuOptions[i].Visible = visible;
        }

        /// <summary>
        /// Releases everything the constructor may have created. The null checks match the
        /// conditional creation of the legacy UI, the setup views and the time-of-day sets.
        /// </summary>
        public override void Dispose()
        {
            if (_launchLegacyConfirmationWindow != null)
                _launchLegacyConfirmationWindow.Dispose();
            if (_launchLegacyButtonTooltip != null)
                _launchLegacyButtonTooltip.Dispose();

            UnityEngine.Object.Destroy(_whiteOverlay);
            UnityEngine.Object.Destroy(_nameFadingIn);

            if (_languageSelectionView != null)
                _languageSelectionView.Dispose();
            if (_touchControlSetupView != null)
                _touchControlSetupView.Dispose();

            if (_dayPanoramas != null)
            {
                for (int i = 0; i < _dayPanoramas.Count; i++)
                    _dayPanoramas[i].Dispose();
                for (int i = 0; i < _dayObjects.Count; i++)
                    UnityEngine.Object.Destroy(_dayObjects[i]);
                _dayBackground.Dispose();
            }

            if (_sunsetPanoramas != null)
            {
                for (int i = 0; i < _sunsetPanoramas.Count; i++)
                    _sunsetPanoramas[i].Dispose();
                for (int i = 0; i < _sunsetObjects.Count; i++)
                    UnityEngine.Object.Destroy(_sunsetObjects[i]);
                _sunsetBackground.Dispose();
            }

            if (_nightPanoramas != null)
            {
                for (int i = 0; i < _nightPanoramas.Count; i++)
                    _nightPanoramas[i].Dispose();
                for (int i = 0; i < _nightObjects.Count; i++)
                    UnityEngine.Object.Destroy(_nightObjects[i]);
                _nightBackground.Dispose();
            }

            for (int i = 0; i < _menuOptions.Count; i++)
                _menuOptions[i].Dispose();

            _versionText.Dispose();
            _playthroughMaxWarningWindow.Dispose();
        }
    }
}
