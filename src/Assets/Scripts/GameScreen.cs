/*
 * Drives the camera and full-screen effects for two screens, the map screen and the battle screen.
 * Update runs each of them once per frame. Camera state such as pan, shake, tint, flash and
 * weather lives in a ScreenSaveData object reached through _data. The map screen's state therefore
 * travels with the save, while the battle screen keeps its own static copy. Each frame, Update
 * advances pan and shake, recomputes the clamped ScreenX/ScreenY, recentres on the player, and
 * shifts particle systems by the camera's movement. It then steps the tint, fade, flash and
 * picture animations. Init must run before Instance or MapScreen return a screen outside battle.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Graphics;
using Assets.Scripts.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    #region My Documentation
    //class that will be used to rapidly flash a game screen by using the sprite renderer color.
    //records information about the screen that is currently being viewed by the player - this information comes from the GameMap class
    //
    #endregion

    public class GameScreen
    {

        #region Private Variables
        private const int MAX_FLASH_OPACITY = 255;
        /// <summary>
        /// Seconds over which a NewFlashOnce flash fades back to transparent once its fade-in has
        /// finished; UpdateNewFlashColor hands this to the flash ColorAdjuster.
        /// </summary>
        private const float FLASH_FADE_OUT_DURATION = 0.3f;

        /// <summary>
        /// Use this for transitions from the map screen to the battle screen
        /// </summary>
        public const int MAX_FLASH_ITENSITY = 4;

        /// <summary>
        /// Backing store for the battle screen's state. It is static and created on first use by
        /// _data, so it outlives a single battle but is never part of MainData.SaveData.
        /// </summary>
        private static ScreenSaveData _battleScreenData;
        /// <summary>
        /// Picks which state object every persisted property reads and writes: the map screen uses
        /// the save file's screen data, any other instance uses the lazily created static battle
        /// data. While the map screen's own constructor runs, _mapScreen is not yet assigned, so
        /// anything written to _data there lands in the battle data object.
        /// </summary>
        private ScreenSaveData _data { get { return this == _mapScreen ? MainData.SaveData.Screen : _battleScreenData ?? (_battleScreenData = new ScreenSaveData()); } }

        /// <summary>
        /// Animates the tint colour; its alpha channel carries saturation rather than opacity, see
        /// UpdateScreenTint.
        /// </summary>
        private ColorAdjuster _tintColorAdjuster;
        /// <summary>
        /// Animates the colour of _newScreenFlash for NewFlashOnce; it starts fully transparent.
        /// </summary>
        private ColorAdjuster _flashColorAdjuster;
        

        
        /// <summary>
        /// Pictures keyed by picture id; ShowPicture disposes an existing entry before replacing
        /// it.
        /// </summary>
        private Dictionary<int, GamePicture> _pictures;
        /// <summary>
        /// Top limit for the camera Y, in the same sixteenth-of-a-pixel units as ScreenY;
        /// UpdateScreenPosition recomputes it on every run.
        /// </summary>
        public int MaxScreenY;
        /// <summary>
        /// Bounds cached by the last UpdateScreenPosition; GetCenteredScreenPosition clamps with
        /// them and UpdatePan uses them to end a pan that hits an edge.
        /// </summary>
        private int _minScreenX;
        private int _minScreenY;
        private int _maxScreenX;
        private int _maxScreenY;
        private WeatherSystem _weather;
        /// <summary>
        /// Set by PauseWeather even when no weather is running, so ResumeWeather knows whether a
        /// pause is pending.
        /// </summary>
        private bool _weatherPaused;
        /// <summary>
        /// Weather systems that were replaced but are still finishing their stop;
        /// UpdateParticleEffects keeps updating them and disposes each once it reports inactive.
        /// </summary>
        private List<WeatherSystem> _inactiveWeather;
        /// <summary>
        /// Particle systems keyed by the id of the map event that created them.
        /// </summary>
        private Dictionary<int, GameParticleSystem> _activeCaveDustParticleSystems;
        private Dictionary<int, GameParticleSystem> _activeGatheringNodeParticleSystems;
        /// <summary>
        /// One-shot flag: when set, the next MoveParticleSystemWithScreen call clears it and leaves
        /// its particles unmoved.
        /// </summary>
        private bool _skipNextGatheringNodeParticlePositionChange;
        /// <summary>
        /// Guards HideNonWeatherParticleEffects and ShowNonWeatherParticleEffects so repeated calls
        /// to either do nothing.
        /// </summary>
        private bool _nonWeatherParticleEffectsHidden;
        private Material _alphaBlendMaterial;
        private Material _defaultSpriteMaterial;
        private Material _additiveMaterial;
        private Material _grayscaleMaterial;
        private Material _gradientMaterial;
        private Assets.Scripts.UI.BannerNotification _bannerNotification;
        private List<Assets.Scripts.UI.FloatingNotification> _floatingNotifications;
        private List<Assets.Scripts.UI.Notification> _cornerNotifications;
        /// <summary>
        /// Flash state kept outside the save data: the 0–31 saturation, the frame count used to
        /// restart a continuous flash, the flash's total frame length used as the fade denominator,
        /// and the peak opacity on a 0–255 scale.
        /// </summary>
        private int _flashSaturation;
        private int _flashFrequency;
        private int _flashFramesRemaining;
        private int _flashMaxOpacity;
        /// <summary>
        /// Camera position in pixels from the previous UpdateParticleEffects call; the difference
        /// to the current position is how far particles get shifted.
        /// </summary>
        private Vector2 _gameScreenPositionLastFrame;

        /// <summary>
        /// Two separate flash overlays: _screenFlash is driven frame by frame through
        /// FlashOnce/FlashBegin, _newScreenFlash by the time-based colour adjuster of NewFlashOnce.
        /// </summary>
        private GameObject _screenFlash;
        private GameObject _newScreenFlash;

        /// <summary>
        /// Full-screen black overlay used instead of a tint when TintScreen is asked for black; its
        /// adjuster animates only its alpha.
        /// </summary>
        private GameObject _blackFadeOutTransition;
        private ColorAdjuster _blackFadeOutColorAdjuster;

        /// <summary>
        /// White counterpart of the black overlay, drawn one sorting step above it.
        /// </summary>
        private GameObject _whiteFadeOutTransition;
        private ColorAdjuster _whiteFadeOutColorAdjuster;


        #endregion
        #region Public Vairables 

        /// <summary>
        /// Gets the max screen X for the camera. This is the edge of the camera only and is modified 
        /// if the camera is on an uneven X tile.
        /// </summary>
        /// <value>The max screen X for the camera.</value>
        public static int MaxScreenX  { get { return 320 + Mathf.CeilToInt((Width - 320) / 2); } }
        /// <summary>
        /// Camera origin in world units, one 16-pixel tile each, hence 0.0625. At 16:9 the width is
        /// 428, so (320 - 428) / 2 = -54 pixels, giving -3.375; at 320 wide the result is 0. The
        /// division is integer division.
        /// </summary>
        public static float CameraStartX { get { return Mathf.CeilToInt((320 - Width) / 2) * 0.0625f; } }
        public static float CameraStartY { get { return 0f; } }

        /// <summary>
        /// Min allowable scene X location for the camera.
        /// </summary>
        /// <value>The minimum x location for the camera to be setup at.</value>
        public static int MinScreenX { get { return Mathf.FloorToInt(0f - (Width - 320) / 2f); } }

        /// <summary>
        /// Based on the widest width, so the value is fixed: (428 - 320) / 2 = 54.
        /// </summary>
        public static int MaxScreenStartingX { get { return Mathf.CeilToInt((MaxPossibleWidth - 320) / 2); } }
        /// <summary>
        /// The coordinate for the max X accounting for uneven pixel locations.
        /// </summary>
        /// <value>The max possible game screen X.</value>
        public static int MaxPossibleScreenX { get { return Mathf.FloorToInt(320f + (MaxPossibleWidth - 320) / 2f); } }
        /// <summary>
        /// With the widest width of 428: 0 - 108 / 2 = -54.
        /// </summary>
        public static int MinPossibleScreenX { get { return Mathf.FloorToInt(0f - (MaxPossibleWidth - 320) / 2f); } }

        /// <summary>
        /// Width at 16:9, the widest ratio Width can return: 16/9 × 240 = 426.67, rounded up to 427
        /// and raised to the even 428.
        /// </summary>
        public static int MaxPossibleWidth
        {
            get
            {
                float currentRatio = 16f / 9f;
                float screenHeight = 240f;
                int screenWidth = Mathf.CeilToInt(currentRatio * screenHeight);

                // Odd results are raised by one so the width is always even; the Width / 2 terms
                // used elsewhere then divide exactly.
                return screenWidth % 2 != 0 ? screenWidth + 1 : screenWidth;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public static int Width
        {
            get
            {
                // Defaults to 4:3, which yields the intended width of 320; any aspect ratio other
                // than the two listed keeps that default.
                float currentRatio = 4f / 3f;
                switch (Config.CustomSettings.CurrentAspectRatio)
                {
                    case AspectRatio.Ratio16x9: currentRatio = 16f / 9f; break;
                    case AspectRatio.Ratio16x10: currentRatio = 16f / 10f; break;
                }

                float screenHeight = 240f;
                // Height is fixed at 240, so 16:9 gives 428 and 16:10 gives 384 after the
                // even-width rule below.
                int screenWidth = Mathf.CeilToInt(currentRatio * screenHeight);

                return screenWidth % 2 != 0 ? screenWidth + 1 : screenWidth;
            }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public static int Height { get { return 240; } }

        /// <summary>
        /// The 320 × 240 layout that the bounds math above measures extra width against.
        /// </summary>
        public const int IntendedScreenWidth = 320;
        public const int IntendedScreenHeight = 240;

        /// <summary>
        /// Gets or sets the _pan position.
        /// </summary>
        /// <value>The _pan position.</value>
        private Vector2 _panPosition
        {
            // Pan offset that UpdateScreenPosition adds to _screenPosition, in sixteenths of a
            // pixel (256 per tile); it lives in _data so it persists with the screen's state.
            get
            {
                return _data.PanPosition;
            }
            set
            {
                _data.PanPosition = value;
            }
        }

        /// <summary>
        /// The screen position without pan and shake
        /// </summary>
        private Vector2 _screenPosition
        {
            // Base camera position set by CenterScreenOnPlayer; pan and shake are layered on top
            // of it in UpdateScreenPosition rather than written into it.
            get
            {
                return _data.ScreenPosition;
            }
            set
            {
                _data.ScreenPosition = value;
            }
        }

        /// <summary>
        /// Gets the shake offset.
        /// </summary>
        /// <value>The shake offset.</value>
        public Vector2 ShakeOffset
        {
            // Horizontal-only offset that UpdateShake writes each frame and UpdateScreenPosition
            // adds after clamping; zero when no shake runs.
            get
            {
                return _data.ShakeOffset;
            }
            private set
            {
                _data.ShakeOffset = value;
            }
        }


        private Vector2? _targetPanPosition
        {
            // Kept in _data as a HasTargetPanPosition flag plus a vector; null means no pan is in
            // progress, and setting null also zeroes the stored vector.
            get
            {
                return _data.HasTargetPanPosition ? new Vector2?(_data.TargetPanPosition) : null;
            }
            set
            {
                if (value.HasValue)
                {
                    _data.HasTargetPanPosition = true;
                    _data.TargetPanPosition = value.Value;
                }
                else
                {
                    _data.HasTargetPanPosition = false;
                    _data.TargetPanPosition = Vector2.zero;
                }
            }
        }

        private Vector2 _panDistancePerFrame
        {
            // Signed step that UpdatePan adds to the pan each frame; PanScreen sets it once per
            // pan.
            get
            {
                return _data.PanDistancePerFrame;
            }
            set
            {
                _data.PanDistancePerFrame = value;
            }
        }

        /// <summary>
        /// Peak absolute shake offset, in sixteenths of a pixel.
        /// </summary>
        private int _shakeMaxDistance
        {
            get
            {
                return _data.ShakeMaxDistance;
            }
            set
            {
                _data.ShakeMaxDistance = value;
            }
        }

        /// <summary>
        /// Seconds left for a timed shake; zero for a continuous one.
        /// </summary>
        private float _shakeTimeRemaining
        {
            get
            {
                return _data.ShakeTimeRemaining;
            }
            set
            {
                _data.ShakeTimeRemaining = value;
            }
        }

        /// <summary>
        /// True while a shake without a duration runs; StopShake and ClearShake turn it off.
        /// </summary>
        private bool _shakingContinuously
        {
            get
            {
                return _data.ShakingContinuously;
            }
            set
            {
                _data.ShakingContinuously = value;
            }
        }

        private bool _waitForShakeToComplete
        {
            get
            {
                return _data.WaitForShakeToComplete;
            }
            set
            {
                _data.WaitForShakeToComplete = value;
            }
        }

        /// <summary>
        /// Signed per-frame change to the shake offset; its sign flips each time the offset reaches
        /// _shakeMaxDistance.
        /// </summary>
        private int _shakeSpeed
        {
            get
            {
                return _data.ShakeSpeed;
            }
            set
            {
                _data.ShakeSpeed = value;
            }
        }

        /// <summary>
        /// Set by StopShake so the shake keeps running until the offset heads back toward zero,
        /// rather than snapping back at once.
        /// </summary>
        private bool _stoppingShake
        {
            get
            {
                return _data.StoppingShake;
            }
            set
            {
                _data.StoppingShake = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Assets.Scripts.GameScreen"/> pan is active.
        /// </summary>
        /// <value><c>true</c> if pan active; otherwise, <c>false</c>.</value>
        public bool PanActive { get { return _targetPanPosition.HasValue; } }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Assets.Scripts.GameScreen"/> waiting for shake.
        /// </summary>
        /// <value><c>true</c> if waiting for shake; otherwise, <c>false</c>.</value>
        public bool WaitingForShake { get { return _shakeTimeRemaining > 0 && _waitForShakeToComplete; } }

        /// <summary>
        /// Gets or sets the screen x.
        /// </summary>
        /// <value>The screen x.</value>
        public int ScreenX { get; private set; }

        /// <summary>
        /// Gets or sets the screen y.
        /// </summary>
        /// <value>The screen Y.</value>
        public int ScreenY { get; private set; }



        /// <summary>
        /// Gets or sets the type of the weather.
        /// </summary>
        /// <value>The type of the weather.</value>
        public WeatherType WeatherType { get { return (WeatherType)_data.WeatherType; } set { _data.WeatherType = (int)value; } }

        /// <summary>
        /// Gets or sets the strength of the weather.
        /// </summary>
        /// <value>The strength of the weather.</value>
        public int WeatherStrength { get { return _data.WeatherStrength; } set { _data.WeatherStrength = value; } }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Assets.Scripts.GameScreen"/> has an active weather.
        /// </summary>
        /// <value><c>true</c> if weather is active; otherwise, <c>false</c>.</value>
        public bool WeatherActive { get { return _weather != null; } }

        /// <summary>
        /// Gets the alpha blend material that is used by the sprite renderer. The material causes tinting and
        /// the flash effect to work on the sprites that use it.
        /// </summary>
        public Material AlphaBlendMaterial { get { return _alphaBlendMaterial; } }

        /// <summary>
        /// Gets the default sprite material.
        /// </summary>
        /// <value>The default sprite material.</value>
        public Material DefaultSpriteMaterial { get { return _defaultSpriteMaterial; } }

        /// <summary>
        /// Gets the additive material that will cause the sprites to draw brighter.
        /// </summary>
        public Material AdditiveMaterial { get { return _additiveMaterial; } }

        /// <summary>
        /// Gets the grayscale material.
        /// </summary>
        /// <value>The grayscale material.</value>
        public Material GrayscaleMaterial { get { return _grayscaleMaterial; } }

        /// <summary>
        /// Gets or sets the gradient material.
        /// </summary>
        /// <value>The gradient material.</value>
        public Material GradientMaterial { get { return _gradientMaterial; } }

        /// <summary>
        /// When true, the next CenterScreenOnPlayer recentres even if DontCenterScreenOnPlayer is
        /// set, then clears this flag.
        /// </summary>
        public bool ForceCenterOnPlayerOnNextFrame { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Assets.Scripts.GameScreen"/> will center on the player.
        /// When true, teh camera won't move to adjust on the player.
        /// </summary>
        /// <value><c>true</c> if don't center screen on player; otherwise, <c>false</c>.</value>
        public bool DontCenterScreenOnPlayer { get; set; }

        #endregion

        #region Public Static Variables
     
        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public static GameScreen MapScreen { get { return _mapScreen; } }
        private static GameScreen _mapScreen;

        public bool IsMapScreen { get { return this == _mapScreen; } }


        /// <summary>
        /// Created on first access with DontCenterScreenOnPlayer set, so the battle camera does not
        /// follow the player unless that flag is cleared.
        /// </summary>
        public static GameScreen BattleScreen
        {
            get
            {               
                //Has not been instantiated
                if (_battleScreen == null)
                {
                    _battleScreen = new GameScreen() { DontCenterScreenOnPlayer = true };
                }

                return _battleScreen;
            }
        }
        private static GameScreen _battleScreen;
        #endregion

        #region Public Instance Variables
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static GameScreen Instance
        {
            get
            {
                // Any scene type other than Battle gets the map screen.
                return GameScene.CurrentSceneType != GameSceneType.Battle ? _mapScreen : BattleScreen;
            }
        }

        /// <summary>
        /// Gets the color of the screen tint.
        /// </summary>
        /// <value>The color of the screen tint.</value>
        public Color TintColor { get; private set; }

        /// <summary>
        /// Gets or sets the screen saturation.
        /// </summary>
        /// <value>The screen saturation.</value>
        public float TintSaturation { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Assets.Scripts.GameScreen"/> class.
        /// </summary>
        public GameScreen()
        {
            // Materials are loaded by resource name; the alpha-blend material is the one
            // UpdateScreenTint writes tint and saturation into.
            _defaultSpriteMaterial = Resources.Load<Material>("Default Sprite Material");
            _additiveMaterial = Resources.Load<Material>("Additive Material");
            _gradientMaterial = Resources.Load<Material>("Gradient");
            _grayscaleMaterial = Resources.Load<Material>("Grayscale");
            _alphaBlendMaterial = Resources.Load<Material>("Alpha Blend Material");
            _activeCaveDustParticleSystems = new Dictionary<int, GameParticleSystem>();
            _activeGatheringNodeParticleSystems = new Dictionary<int, GameParticleSystem>();

            _pictures = new Dictionary<int, GamePicture>();

            // Both flash overlays use the alpha-blend material at sorting order 28998, above the
            // fade overlays at 28900 and 28901; each starts inactive.
            _screenFlash = TransitionManager.CreateTransition("Screen Flash", new Color(1f, 1f, 1f, 1f));
            _screenFlash.GetComponent<SpriteRenderer>().material = AlphaBlendMaterial;
            _screenFlash.GetComponent<SpriteRenderer>().sortingOrder = 28998;
            _screenFlash.SetActive(false);

            _flashColorAdjuster = new ColorAdjuster();
            // Transparent black start, so the first NewFlashOnce fades in from nothing.
            _flashColorAdjuster.SetColor(new Color(0f, 0f, 0f, 0f), 0f);

            _newScreenFlash = TransitionManager.CreateTransition("Screen Flash", new Color(1f, 1f, 1f, 1f));
            _newScreenFlash.GetComponent<SpriteRenderer>().material = AlphaBlendMaterial;
            _newScreenFlash.GetComponent<SpriteRenderer>().sortingOrder = 28998;
            _newScreenFlash.SetActive(false);

            _inactiveWeather = new List<WeatherSystem>();

            _floatingNotifications = new List<Assets.Scripts.UI.FloatingNotification>();
            _cornerNotifications = new List<Assets.Scripts.UI.Notification>();

            // The white fade overlay starts fully transparent and inactive; its sorting order puts
            // it just above the black one.
            _whiteFadeOutTransition = TransitionManager.CreateTransition(WHITE_FADE_OUT_TRANSITION_NAME, new Color(1f, 1f, 1f, 1f));
            _whiteFadeOutTransition.GetComponent<SpriteRenderer>().sortingOrder = 28901;
            _whiteFadeOutColorAdjuster = new ColorAdjuster();
            _whiteFadeOutColorAdjuster.SetColor(new Color(1f, 1f, 1f, 0f), 0f);
            _whiteFadeOutTransition.SetActive(false);

            _blackFadeOutTransition = TransitionManager.CreateTransition(BLACK_FADE_OUT_TRANSITION_NAME, new Color(0f, 0f, 0f, 1f));
            _blackFadeOutTransition.GetComponent<SpriteRenderer>().sortingOrder = 28900;
            _blackFadeOutColorAdjuster = new ColorAdjuster();
            _blackFadeOutColorAdjuster.SetColor(new Color(0f, 0f, 0f, 0f), 0f);
            _blackFadeOutTransition.SetActive(false);

            // Neutral tint: 0.5 per channel matches the TintScreen value 100, and alpha 1 is full
            // saturation.
            _tintColorAdjuster = new ColorAdjuster();
            _tintColorAdjuster.SetColor(new Color(0.5f, 0.5f, 0.5f, 1f), 0f);
            // Applies the neutral tint to the material and draws both fade overlays at their
            // transparent start colours at once, before any Update runs.
            UpdateScreenTint(true);
            UpdateFadeOutColors();
        }


        /// <summary>
        /// Initializes the map screen.
        /// </summary>
        public static void Init()
        {
            //Set up map screen
            if (_mapScreen == null)
                _mapScreen = new GameScreen();
        }

        #endregion

        #region Particle Systems

        #region Methods

        /// <summary>
        /// Effects such as gathering node twinkle, cave dust, and snow/rain/stone/leaves.
        /// </summary>
        public void HideNonWeatherParticleEffects()
        {
            // Gathering-node systems are stopped and deactivated, while cave dust is only paused,
            // so existing dust particles stay where they are until Show plays them again.
            if (_nonWeatherParticleEffectsHidden)
                return;

            _nonWeatherParticleEffectsHidden = true;
            List<int> keys = _activeGatheringNodeParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                _activeGatheringNodeParticleSystems[keys[i]].ParticleSystem.Stop();
                _activeGatheringNodeParticleSystems[keys[i]].GameObject.SetActive(false);
            }

            keys = _activeCaveDustParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                _activeCaveDustParticleSystems[keys[i]].ParticleSystem.Pause();
            }
        }

        /// <summary>
        /// Only acts after HideNonWeatherParticleEffects has set the flag; it reactivates
        /// gathering-node objects before playing them and resumes cave dust from where it was
        /// paused.
        /// </summary>
        public void ShowNonWeatherParticleEffects()
        {
            if (!_nonWeatherParticleEffectsHidden)
                return;

            _nonWeatherParticleEffectsHidden = false;
            List<int> keys = _activeGatheringNodeParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                _activeGatheringNodeParticleSystems[keys[i]].GameObject.SetActive(true);
                _activeGatheringNodeParticleSystems[keys[i]].ParticleSystem.Play();
            }

            keys = _activeCaveDustParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                _activeCaveDustParticleSystems[keys[i]].ParticleSystem.Play();
            }
        }

        /// <summary>
        /// Destroys every event particle system and resets the movement baseline. Zeroing
        /// _gameScreenPositionLastFrame makes the next frame's delta equal the whole camera
        /// position. The skip flag makes the next single MoveParticleSystemWithScreen call leave
        /// its particles alone.
        /// </summary>
        public void ClearNonWeatherParticleSystems()
        {
            _gameScreenPositionLastFrame = Vector2.zero;
            _skipNextGatheringNodeParticlePositionChange = true;

            List<int> keys = _activeGatheringNodeParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                // Removing inside the loop works because iteration runs over the copied key list,
                // not the dictionary itself.
                UnityEngine.Object.Destroy(_activeGatheringNodeParticleSystems[keys[i]].GameObject);
                _activeGatheringNodeParticleSystems.Remove(keys[i]);
            }

            keys = _activeCaveDustParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                UnityEngine.Object.Destroy(_activeCaveDustParticleSystems[keys[i]].GameObject);
                _activeCaveDustParticleSystems.Remove(keys[i]);
            }
        }

        public void AddGatheringNodeParticleSystem(int gatheringNodeEventId, int tileX, int tileY)
        {

            // The prefab is loaded and instantiated anew on every call.
            GameObject particleEffectObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Animations/GatheringNodeParticleEffect"));
            // Converts the tile to world units relative to the camera: ScreenX / 256 is the
            // camera's tile offset, 0.5 centres the system on the tile, and Y is flipped with 15
            // tiles as the top. For tileX 5 with ScreenX 512: 5 - 2 + 0.5 = 3.5.
            particleEffectObject.transform.position = new Vector2(tileX - (this.ScreenX / 256f) + 0.5f, (this.ScreenY / 256f) - tileY + 15f - 0.5f);
            particleEffectObject.GetComponent<ParticleSystem>().Play();
            // Delay 0, so the system plays right away and GameParticleSystem.Update has nothing to
            // count down.
            _activeGatheringNodeParticleSystems[gatheringNodeEventId] = new GameParticleSystem(gatheringNodeEventId, particleEffectObject, 0);
        }

        public void RemoveGatheringNodeParticleSystem(int gatheringNodeEventId)
        {
            // Unknown ids are ignored.
            if (!_activeGatheringNodeParticleSystems.ContainsKey(gatheringNodeEventId))
                return;

            UnityEngine.Object.Destroy(_activeGatheringNodeParticleSystems[gatheringNodeEventId].GameObject);
            _activeGatheringNodeParticleSystems.Remove(gatheringNodeEventId);
        }

        public void AddCaveDustParticleSystem(int caveDustEventId, int tileX, int tileY, string prefabName)
        { 
            // The prefab is looked up under Weather/ by the name the caller passes.
            GameObject particleEffectObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Weather/" + prefabName));
            particleEffectObject.transform.position = new Vector2(tileX - (this.ScreenX / 256f) + 0.5f, (this.ScreenY / 256f) - tileY + 15f - 0.5f);
            // Created with a two-frame delay and stopped at once; GameParticleSystem.Update,
            // called from UpdateParticleEffects, plays it when the delay runs out.
            _activeCaveDustParticleSystems[caveDustEventId] = new GameParticleSystem(caveDustEventId, particleEffectObject, 2);
            _activeCaveDustParticleSystems[caveDustEventId].ParticleSystem.Stop();
            // A zero shift moves no particles, but it does consume the skip flag if
            // ClearNonWeatherParticleSystems set it.
            MoveParticleSystemWithScreen(_activeCaveDustParticleSystems[caveDustEventId].ParticleSystem, 0, 0);
        }

        public void RemoveCaveDustParticleSystem(int caveDustEventId)
        {
            if (!_activeCaveDustParticleSystems.ContainsKey(caveDustEventId))
                return;

            UnityEngine.Object.Destroy(_activeCaveDustParticleSystems[caveDustEventId].GameObject);
            _activeCaveDustParticleSystems.Remove(caveDustEventId);
        }

        /// <summary>
        /// Shifts each live particle by the camera delta, adding X and subtracting Y to match the
        /// flipped vertical axis used for positions. The array is sized to the current particle
        /// count so GetParticles fills it completely.
        /// </summary>
        private void MoveParticleSystemWithScreen(ParticleSystem particleSystem, float xChange, float yChange)
        {
            // This consumes the flag whichever system is passed in, so after a clear only the
            // first system moved is skipped.
            if (_skipNextGatheringNodeParticlePositionChange)
            {
                _skipNextGatheringNodeParticlePositionChange = false;
                return;
            }

            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
            particleSystem.GetParticles(particles);

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].position = new Vector3(
                    particles[i].position.x + xChange,
                    particles[i].position.y - yChange,
                    particles[i].position.z);
            }

            particleSystem.SetParticles(particles, particles.Length);
        }

        /// <summary>
        /// Same effect as HideNonWeatherParticleEffects but without checking or setting the hidden
        /// flag, so it can be called repeatedly and does not block a later Show.
        /// </summary>
        public void PauseNonWeatherParticleEffects()
        {
            List<int> keys = _activeGatheringNodeParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                _activeGatheringNodeParticleSystems[keys[i]].ParticleSystem.Stop();
                _activeGatheringNodeParticleSystems[keys[i]].GameObject.SetActive(false);
            }

            keys = _activeCaveDustParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                _activeCaveDustParticleSystems[keys[i]].ParticleSystem.Pause();
            }
        }

        /// <summary>
        /// Counterpart of ShowNonWeatherParticleEffects that always acts, whatever the hidden flag
        /// says.
        /// </summary>
        public void ResumeNonWeatherParticleEffects()
        {
            List<int> keys = _activeGatheringNodeParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                _activeGatheringNodeParticleSystems[keys[i]].GameObject.SetActive(true);
                _activeGatheringNodeParticleSystems[keys[i]].ParticleSystem.Play();
            }

            keys = _activeCaveDustParticleSystems.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                _activeCaveDustParticleSystems[keys[i]].ParticleSystem.Play();
            }
        }

        public void PauseGatheringNodeParticleEffectsAtPosition(int tileX, int tileY)
        {
            //This is called any time a map event handler is destroyed
            if (tileX < 0 || tileY < 0 || GameMap.Instance == null)
                return;

            // Matches particle systems by the ids of the events standing on that tile, so only
            // gathering nodes whose event is on this tile are stopped and hidden.
            List<GameEvent> gameEvents = GameMap.Instance.GetEventsAtTile(tileX, tileY);
            for (int i = 0; i < gameEvents.Count; i++)
            {
                if (_activeGatheringNodeParticleSystems.ContainsKey(gameEvents[i].Id))
                {
                    _activeGatheringNodeParticleSystems[gameEvents[i].Id].ParticleSystem.Stop();
                    _activeGatheringNodeParticleSystems[gameEvents[i].Id].GameObject.SetActive(false);
                }
            }
        }

        public void ResumeGatheringNodeParticleEffectsAtPosition(int tileX, int tileY)
        {
            // Negative tiles and a missing map are ignored, as in the pause method.
            if (tileX < 0 || tileY < 0 || GameMap.Instance == null)
                return;

            List<GameEvent> gameEvents = GameMap.Instance.GetEventsAtTile(tileX, tileY);
            for (int i = 0; i < gameEvents.Count; i++)
            {
                if (_activeGatheringNodeParticleSystems.ContainsKey(gameEvents[i].Id))
                {
                    _activeGatheringNodeParticleSystems[gameEvents[i].Id].GameObject.SetActive(true);
                    _activeGatheringNodeParticleSystems[gameEvents[i].Id].ParticleSystem.Play();
                }
            }
        }

        #endregion
        #endregion

        #region Screen Pan
        /// <summary>
        /// Returns the screen to the player's location.
        /// </summary>
        /// <param name="speedLevel">Speed level.</param>
        public void ReturnPanToOrigin(int speedLevel)
        {
            // When the camera is not following the player, the offset from the current base
            // position to the centred one becomes the pan target, and UpdatePan takes it back out
            // and recentres when the pan finishes. Otherwise the target is whatever offsets
            // remain, which CenterScreenOnPlayer sets to zero.
            if (DontCenterScreenOnPlayer)
            {
                Vector2 centerScreenPosition = GetCenteredScreenPosition();
                _additionalPanOffsetX = centerScreenPosition.x - _screenPosition.x;
                _additionalPanOffsetY = centerScreenPosition.y - _screenPosition.y;
            }
            PanScreen(new Vector2(_additionalPanOffsetX, _additionalPanOffsetY), speedLevel);
        }

        /// <summary>
        /// Pans the screen a given amount
        /// </summary>
        /// <param name="xTiles">Number of X tiles to pan along the x axis</param>
        /// <param name="yTiles">Number of Y tiles to pan along the y axis</param>
        /// <param name="speedLevel">Speed level, will determine how many pixels the camera moves per frame.</param>
        public void PanScreen(int xTiles, int yTiles, int speedLevel)
        {
            // Measured from an in-progress target if there is one, so chained calls accumulate at
            // 256 units per tile: 2 tiles right from a target of 512 gives 1024.
            float xPanToSet = (_targetPanPosition != null ? _targetPanPosition.Value.x : _panPosition.x) + (xTiles * 256);
            float yPanToSet = (_targetPanPosition != null ? _targetPanPosition.Value.y : _panPosition.y) + (yTiles * 256);
            PanScreen(new Vector2(xPanToSet, yPanToSet), speedLevel);
        }

        /// <summary>
        /// Sets the absolute pan target and a fixed per-frame step toward it; UpdatePan does the
        /// moving.
        /// </summary>
        private void PanScreen(Vector2 targetPosition, int speedLevel)
        {
            _targetPanPosition = targetPosition;

            //Calculate the direction that the camera shoudl pan along
            Vector2 direction = new Vector2(targetPosition.x - _panPosition.x, targetPosition.y - _panPosition.y);
            // A zero-length direction, with the target equal to the current pan, normalises to
            // zero and gives a zero step; UpdatePan then ends the pan on its first frame because
            // the position already equals the target.
            direction.Normalize();
            Vector2 normalizedDirection = direction.normalized;

            //Number of pixels to pan per frame
            float panPixelsPerFrame = Mathf.Pow(2f, speedLevel + 1);
            // The step is 2^(speedLevel + 1) units along the direction: speed 3 gives 16 units,
            // one pixel per frame, and a diagonal splits that into about 11.3 per axis.
            _panDistancePerFrame = new Vector2(panPixelsPerFrame * normalizedDirection.x, panPixelsPerFrame * normalizedDirection.y);
        }

        private void UpdatePan()
        {
            if (!_targetPanPosition.HasValue)
                return;

            // Takes one step, then clamps each axis that passed its target so the pan lands
            // exactly on it.
            float panPositionX = _panPosition.x + _panDistancePerFrame.x;
            float panPositionY = _panPosition.y + _panDistancePerFrame.y;

            //Does pan position need to be adjusted to match map bounds?
            if ((panPositionX < _targetPanPosition.Value.x && _panDistancePerFrame.x < 0) || (panPositionX > _targetPanPosition.Value.x && _panDistancePerFrame.x > 0))
            {
                panPositionX = _targetPanPosition.Value.x;
            }
            if ((panPositionY < _targetPanPosition.Value.y && _panDistancePerFrame.y < 0) || (panPositionY > _targetPanPosition.Value.y && _panDistancePerFrame.y > 0))
            {
                panPositionY = _targetPanPosition.Value.y;
            }

            _panPosition = new Vector2(panPositionX, panPositionY);
            // Recomputes ScreenX/ScreenY and the cached bounds so the completion check below sees
            // this frame's clamped position.
            UpdateScreenPosition();

            //Have we panned the target amount?
            bool successfulPan = false;
            // A pan also counts as finished as soon as each moving axis has pushed the screen
            // against its bound, even if the pan value has not reached the target; an axis with a
            // zero step counts as done.
            if (_panDistancePerFrame.x == 0 || ((_panDistancePerFrame.x > 0 && ScreenX >= _maxScreenX) || (_panDistancePerFrame.x < 0 && ScreenX <= _minScreenX)))
            {
                if (_panDistancePerFrame.y == 0 || ((_panDistancePerFrame.y > 0 && ScreenY >= _maxScreenY) || (_panDistancePerFrame.y < 0 && ScreenY <= _minScreenY)))
                {
                    successfulPan = true;
                }
            }
            // Exact arrival also ends the pan; the overshoot clamp above makes the last step land
            // on the target.
            if (_panPosition.x == _targetPanPosition.Value.x && _panPosition.y == _targetPanPosition.Value.y)
            {
                successfulPan = true;
            }
            if (successfulPan)
            {
                _targetPanPosition = null;

                //Pan was at the player, recenter on player
                if (_additionalPanOffsetX != 0 || _additionalPanOffsetY != 0)
                {
                    // Takes the X offset back out of the pan and leaves the Y pan at zero, then
                    // re-enables following and recentres on the player.
                    _panPosition = new Vector2(_panPosition.x - _additionalPanOffsetX, _additionalPanOffsetY - _additionalPanOffsetY);
                    DontCenterScreenOnPlayer = false;
                    CenterScreenOnPlayer();
                }
            }
        }

        /// <summary>
        /// Clears the pan and returns the camera back to the player.
        /// </summary>
        public void ClearPan()
        {
            // Drops any pan in progress at once; the battle screen goes back to not following the
            // player, the map screen to following.
            _panPosition = Vector2.zero;
            _targetPanPosition = null;
            DontCenterScreenOnPlayer = this == _battleScreen;
        }


        /// <summary>
        /// Moves the camera so that it is centered on the player. This will happen unless DontCenterScreenOnPlayer is set.
        /// </summary>
        private void CenterScreenOnPlayer()
        {
            //Force the screen to center - this is used when entering a map
            if (ForceCenterOnPlayerOnNextFrame)
            {
                // The force flag wins over DontCenterScreenOnPlayer for one call and is consumed
                // here.
                ForceCenterOnPlayerOnNextFrame = false;
            }
            //Event said dont do anything
            else if (DontCenterScreenOnPlayer)
            {
                return;
            }
            // Centring clears any ReturnPanToOrigin offsets, so later return pans aim at zero.
            _additionalPanOffsetX = 0;
            _additionalPanOffsetY = 0;
            _screenPosition = GetCenteredScreenPosition();
        }

        /// <summary>
        /// Works in pixels, then multiplies by 16 into screen units. While the player is mid-step,
        /// RemainingStep, animation and flying offsets (each divided by 16 first) shift the target,
        /// so the camera tracks the player's drawn position rather than the destination tile.
        /// </summary>
        private Vector2 GetCenteredScreenPosition()
        {
            GamePlayer player = MainData.GamePlayer;
            int playerScreenX = 0;
            // Leftward directions give a positive share and rightward ones a negative share; Up
            // and Down leave X at zero.
            switch ((Direction)player.Direction)
            {
                case Direction.Left: //Left
                case Direction.DownLeft:  //BackwardNorth                 
                case Direction.UpLeft:   //BackwardSouth                 
                    playerScreenX = player.RemainingStep;
                    break;
                case Direction.Right:
                case Direction.DownRight:
                case Direction.UpRight:
                    playerScreenX = -player.RemainingStep;
                    break;
            }
            int playerScreenY = 0;
            // Down directions give a negative share, Up directions a positive one; Left and Right
            // leave Y at zero.
            switch ((Direction)player.Direction)
            {
                case Direction.Down:
                case Direction.DownRight:
                case Direction.DownLeft:
                    playerScreenY = -player.RemainingStep;
                    break;
                case Direction.Up:
                case Direction.UpRight:
                case Direction.UpLeft:
                    playerScreenY = player.RemainingStep;
                    break;
            }
            int flyingOffsetX = player.FlyingOffsetX;
            int flyingOffsetY = player.FlyingOffsetY;
            int playerOffsetX = 0;
            switch ((Direction)player.Direction)
            {
                case Direction.Left: //Left
                case Direction.DownLeft:  //BackwardNorth                 
                case Direction.UpLeft:   //BackwardSouth               
                    playerOffsetX = player.AnimationOffset;
                    break;
                case Direction.Right: //Right
                case Direction.DownRight:  //BackwardNorth                 
                case Direction.UpRight:   //BackwardSouth     
                    playerOffsetX = -player.AnimationOffset;
                    break;
            }
            int playerOffsetY = 0;
            switch ((Direction)player.Direction)
            {
                case Direction.Down:  //BackwardNorth                 
                case Direction.DownRight:   //BackwardSouth     
                case Direction.DownLeft:  //BackwardNorth                 
                    playerOffsetY = -player.AnimationOffset;
                    break;
                case Direction.Up:   //BackwardSouth     
                case Direction.UpRight:  //BackwardNorth                 
                case Direction.UpLeft:   //BackwardSouth
                    playerOffsetY = player.AnimationOffset;
                    break;
            }

            int jumpOffsetX = 0;
            int jumpOffsetY = 0;
            // During a jump, X - jump_x is the jump distance in tiles; one tile is taken off
            // toward zero and the rest is scaled by RemainingStep. A jump of 3 tiles right yields
            // 2 × RemainingStep, which is subtracted below.
            if (player.IsJumping)
            {
                int jumpOffset = player.X - player.jump_x;
                jumpOffset -= jumpOffset > 0 ? 1 : (jumpOffset < 0 ? -1 : 0);
                jumpOffsetX = jumpOffset * player.RemainingStep;

                jumpOffset = player.Y - player.jump_y;
                jumpOffset -= jumpOffset > 0 ? 1 : (jumpOffset < 0 ? -1 : 0);
                jumpOffsetY = jumpOffset * player.RemainingStep;
            }

            // Extra pixel nudges applied only away from the map's zero column or row.
            int xMovePositionOffset = player.X > 0 ? 6 : 0;
            int yMovePositionOffset = player.Y > 0 ? 16 : 0;

            // Example at 16:9 (Width 428, MinScreenX -54) with a standing player at X 10: 160 + 6
            // - 214 + 54 + 10 = 16 pixels, or 256 units after the multiply. The same player at Y
            // 10 gives 160 + 16 - 120 - 8 = 48, or 768.
            int xToUse = ((player.X * 16) + xMovePositionOffset + (playerScreenX / 16) + (flyingOffsetX / 16) + (playerOffsetX / 16) - Width / 2 - MinScreenX + 10 - (jumpOffsetX / 16));
            int yToUse = ((player.Y * 16) + yMovePositionOffset + (playerScreenY / 16) + (flyingOffsetY / 16) + (playerOffsetY / 16) - Height / 2 - 8 - (jumpOffsetY / 16));
            xToUse *= 16;
            yToUse *= 16;
            // Clamped with the bounds cached by the previous UpdateScreenPosition, which is why
            // Update refreshes them before centring.
            int xPositionToUseForScreen = Mathf.Clamp(xToUse, _minScreenX, _maxScreenX);

            yToUse = Mathf.Clamp(yToUse, _minScreenY, _maxScreenY);

            return new Vector2(xPositionToUseForScreen, yToUse);
        }

        /// <summary>
        /// Updates the screen position.
        /// </summary>
        private void UpdateScreenPosition()
        {
            //Calculate position
            int xPosition = (int)(_screenPosition.x + _panPosition.x);
            // Pan is added to the base position and truncated to whole units before the bounds are
            // applied.
            int yPosition = (int)(_screenPosition.y + _panPosition.y);

            //Make sure the camera can't get past the lef/right/top/bottom

            //Hardcode battle screen to center
            if (this == _battleScreen)
            {
                // On X the battle screen ignores pan and centring: every aspect ratio maps to 864
                // here.
                xPosition =
                    (Config.CustomSettings.CurrentAspectRatio == AspectRatio.Ratio16x9 ? 864 :
                        (Config.CustomSettings.CurrentAspectRatio == AspectRatio.Ratio16x10 ? 864 : 864));
            }
            // Battle uses a fixed 27 × 16 tile area; the map screen needs GameMap.Instance to
            // exist.
            int mapWidth = this == _battleScreen ? 27 : GameMap.Instance.Width;
            int mapHeight = this == _battleScreen ? 16 : GameMap.Instance.Height;
            // Left bound is -MinScreenX × 16, so 0 at 4:3 and 864 at 16:9. Right bound is map
            // pixel width minus half the screen and minus 160, in units: a 100-tile map at 16:9
            // gives (1600 - 214 - 160) × 16 = 19616.
            int screenMinX = -MinScreenX * 16;
            int screenMaxX = ((mapWidth * 16) - Width / 2 - 160) * 16;
            if ((mapWidth * 16) < Width)             //Battle screen, or a map that's smaller than the screen
            {
                // A narrow map pins both bounds to the same centred value: a 15-tile map gives
                // (240 - 320) / 2 × 16 = -640.
                screenMinX = ((mapWidth * 16) - 320) / 2 * 16;
                screenMaxX = screenMinX;
            }

            // X is snapped down to a multiple of PlayerSettings.WorldPixelSize; Y instead has its
            // remainder added.
            xPosition -= xPosition % PlayerSettings.WorldPixelSize;
            yPosition += yPosition % PlayerSettings.WorldPixelSize;

            // Horizontal clamp. The check after it then replaces the result with the left bound
            // whenever the map is less than one tile wider than the screen, for example a 27-tile
            // battle area (432 pixels) on a 428-pixel screen.
            if (xPosition > screenMaxX)
            {
                xPosition = screenMaxX;
            }
            else if (xPosition < screenMinX)
            {
                xPosition = screenMinX;
            }
            //For maps that are not tiny, but don't quite require panning
            if (((mapWidth * 16) - Width) < 16)
                xPosition = screenMinX;

            //Bottom out
            int screenMinY = 0;
            if (yPosition < screenMinY)
            {
                yPosition = screenMinY;
            }

            //Top out
            MaxScreenY = ((mapHeight * 16) - Height / 2 - 120) * 16;
            // The top bound is the map pixel height minus 240, in units: a 16-tile battle area
            // gives (256 - 120 - 120) × 16 = 256. The bottom bound is always 0.
            if (yPosition > MaxScreenY)
            {
                yPosition = MaxScreenY;
            }

            //Shake
            xPosition += (int)ShakeOffset.x;
            // Shake is added after clamping, so a shaking screen can move past the map edge by up
            // to the shake distance.
            yPosition += (int)ShakeOffset.y;

            ScreenX = xPosition;
            ScreenY = yPosition;

            //Views might change so recalculate these here...
            _minScreenX = screenMinX;
            // Bounds are cached for GetCenteredScreenPosition and UpdatePan; ScreenX and ScreenY
            // above already include the shake offset.
            _minScreenY = screenMinY;
            _maxScreenX = screenMaxX;
            _maxScreenY = MaxScreenY;
        }

        #endregion

        #region Shake Effects

        /// <summary>
        /// Shakes the screen left and right.
        /// </summary>
        /// <param name="power">Power.</param>
        /// <param name="speedLevel">Speed level.</param>
        public void ShakeScreen(int power, int speedLevel, bool waitForShakeToComplete, float? duration)
        {
            // Battle moves half as far per power level: power 2 gives a peak of 32 units (2
            // pixels) in battle and 64 (4 pixels) on the map.
            int pixelMoveMultiple = this == _battleScreen ? 16 : 32;

            _waitForShakeToComplete = waitForShakeToComplete;
            _shakeMaxDistance = power * pixelMoveMultiple;
            // Speed grows with both arguments: power 2 at speed level 1 moves 2 × 2 × 3 = 12 units
            // per frame, starting rightward.
            _shakeSpeed = power * (speedLevel + 1) * 3;
            // A null duration means shaking until StopShake or ClearShake; otherwise the duration
            // is in seconds of GameTime.
            _shakingContinuously = !duration.HasValue;
            _shakeTimeRemaining = duration ?? 0;
        }

        /// <summary>
        /// Stops the shake.
        /// </summary>
        public void StopShake()
        {
            // Ends continuous mode but leaves the shake running until UpdateShake sees the offset
            // heading back toward zero.
            _shakingContinuously = false;
            _stoppingShake = true;
        }

        /// <summary>
        /// Updates the shake.
        /// </summary>
        private void UpdateShake()
        {
            // Nothing to do unless a shake is continuous, stopping, or still has time left.
            if (!_shakingContinuously && !_stoppingShake && _shakeTimeRemaining <= 0)
                return;

            // Example: offset 60 + speed 12 = 72 passes a maximum of 64, so it is pinned to 64 and
            // the speed flips to -12 for the following frames.
            float shakeOffsetWithChange = ShakeOffset.x + _shakeSpeed;
            bool clearShake = false;

            //Check for limit on shake
            if (Mathf.Abs(shakeOffsetWithChange) >= _shakeMaxDistance)
            {
                shakeOffsetWithChange = _shakeMaxDistance * (_shakeSpeed < 0 ? -1 : 1);
                _shakeSpeed = _shakeSpeed * -1;
            }

            //Stopping the shake
            if (_stoppingShake)
            {
                //Positive -> Negative
                if ((_shakeSpeed < 0 && shakeOffsetWithChange >= 0) || (_shakeSpeed > 0 && shakeOffsetWithChange <= 0))
                {
                    // While stopping, the shake clears on the first frame the offset is heading
                    // back toward zero: negative speed with a non-negative offset, or positive
                    // speed with a non-positive offset.
                    clearShake = true;
                }
            }

            if (!_shakingContinuously && _shakeTimeRemaining > 0)
            {
                // Timed shakes count down by the frame's GameTime.DeltaTime; reaching zero clears
                // the shake on this frame.
                _shakeTimeRemaining -= GameTime.DeltaTime;
                if (_shakeTimeRemaining <= 0)
                    clearShake = true;
            }

            if (clearShake)
            {
                // Resetting every field returns the shake to idle, so the early return at the top
                // applies from the next frame.
                _shakeSpeed = 0;
                _stoppingShake = false;
                _waitForShakeToComplete = false;
                _shakeMaxDistance = 0;
                _shakeTimeRemaining = 0;
                ShakeOffset = Vector2.zero;
                _shakingContinuously = false;
                return;
            }
            else
            {
                ShakeOffset = new Vector2(shakeOffsetWithChange, 0f);
            }

        }

        /// <summary>
        /// Clears the shake.
        /// </summary>
        public void ClearShake()
        {
            // Unlike the full reset in UpdateShake, this leaves speed, maximum distance and the
            // stopping flag as they are.
            _shakingContinuously = false;
            _shakeTimeRemaining = 0;
            ShakeOffset = Vector2.zero;
        }
        #endregion

        #region Screen Tint And Flash

        /// <summary>
        /// Copies the map screen's current tint onto this screen, converting back to TintScreen's
        /// scales: a channel of 0.5 becomes 100 and saturation 1 becomes 100. A duration of 0
        /// applies it at once.
        /// </summary>
        public void ReapplyMapScreenTint()
        {
            //The transitions originally belonged to the map screen.
            _blackFadeOutTransition.SetActive(true);
            _whiteFadeOutTransition.SetActive(true);
            TintScreen((int)(_mapScreen.TintColor.r * 200f), (int)(_mapScreen.TintColor.g * 200f), (int)(_mapScreen.TintColor.b * 200f),
                       (int)(_mapScreen.TintSaturation * 100f),
                       0);
        }

        /// <summary>
        /// Tints the screen.
        /// </summary>
        /// <param name="r">Red value (0 - 200).</param>
        /// <param name="g">Green value (0 - 200).</param>
        /// <param name="b">Blue value (0 - 200).</param>
        /// <param name="s">Saturation value (0 - 100).</param>
        /// <param name="tenths">Duration in tenths of a second.</param>
        public void TintScreen(int r, int g, int b, int s, int tenths)
        {
            // Pure black, and white with all channels at 200 or more, are drawn as fade overlays
            // rather than tints; the other overlay, if active, fades out over the same time so the
            // two cross-fade.
            if (r == 0 && g == 0 && b == 0)
            {
                //When tinting the screen to black, instead of tinting, we fade out the screen with a black screen.
                _fadeOutShowing = true;
                _blackFadeOutTransition.SetActive(true);
                _blackFadeOutColorAdjuster.SetColor(new Color(0f, 0f, 0f, 1f), tenths / 10f);

                if (_whiteFadeOutTransition.activeSelf)
                {
                    _whiteFadeOutColorAdjuster.SetColor(new Color(1f, 1f, 1f, 0f), tenths / 10f);
                }

                // Pushes the overlay colours once now; Update keeps calling UpdateFadeOutColors
                // while either adjuster is still changing.
                UpdateFadeOutColors();
            }
            else if (r >= 200 && g >= 200 && b >= 200)
            {
                //When tinting the screen white, instead of tinting, we fade out the screen with a white screen.
                _fadeOutShowing = true;
                _whiteFadeOutTransition.SetActive(true);
                _whiteFadeOutColorAdjuster.SetColor(new Color(1f, 1f, 1f, 1f), tenths / 10f);

                if (_blackFadeOutTransition.activeSelf)
                {
                    _blackFadeOutColorAdjuster.SetColor(new Color(0f, 0f, 0f, 0f), tenths / 10f);
                }

                UpdateFadeOutColors();
            }
            else
            {
                //Clear out flash?
                if (_fadeOutShowing && r > 0 && r < 200)
                {
                    // A normal tint after a fade removes both overlays over the same duration, but
                    // only when red is strictly between 0 and 200.
                    _fadeOutShowing = false;
                    _whiteFadeOutColorAdjuster.SetColor(new Color(1f, 1f, 1f, 0f), tenths / 10f);
                    _blackFadeOutColorAdjuster.SetColor(new Color(0f, 0f, 0f, 0f), tenths / 10f);
                    UpdateFadeOutColors();
                }

                // Channel mapping is value / 100 × 127.5 / 255, so 100 becomes 0.5 (neutral), 200
                // becomes 1.0 and 50 becomes 0.25. Saturation s / 100 is clamped to 0–1 and
                // carried in alpha. The duration in seconds is tenths / 10.
                _tintColorAdjuster.SetColor(new Color((r / 100f * 127.5f) / 255f, (g / 100f * 127.5f) / 255f, (b / 100f * 127.5f) / 255f, Mathf.Clamp01(s / 100f)), tenths / 10f);
                // Forced update so the material changes on this call even for a zero duration.
                UpdateScreenTint(true);
            }
        }

        public void HideTint()
        {
            // Only deactivates the overlays; their adjusters keep their colours, and
            // ReapplyMapScreenTint reactivates both.
            _blackFadeOutTransition.SetActive(false);
            _whiteFadeOutTransition.SetActive(false);
        }

        /// <summary>
        /// Resets the tint on the screen back to the default.
        /// </summary>
        public void ResetTint()
        {
            // Instant return to neutral grey at full saturation.
            _tintColorAdjuster.SetColor(new Color(0.5f, 0.5f, 0.5f, 1f), 0f);
            UpdateScreenTint(true);
        }

        /// <summary>
        /// Updates the tint.
        /// </summary>
        /// <param name="forceUpdate">If set to <c>true</c> force update.</param>
        private void UpdateScreenTint(bool forceUpdate = false)
        {
            // Update calls this without force, so a settled tint costs nothing per frame.
            if (!forceUpdate && !_tintColorAdjuster.IsChangingColor)
                return;

            _tintColorAdjuster.Update();

            //Track desired tint level
            TintColor = new Color(_tintColorAdjuster.CurrentColor.r, _tintColorAdjuster.CurrentColor.g, _tintColorAdjuster.CurrentColor.b, 1f);
            // Alpha is split off as saturation and TintColor is kept opaque. The raw colour and
            // remaining time go to _data, so SetupAfterLoad can resume a tint that was
            // mid-transition.
            TintSaturation = _tintColorAdjuster.CurrentColor.a;
            _data.TintColor = _tintColorAdjuster.CurrentColor;
            _data.TintTimeRemaining = _tintColorAdjuster.TimeRemaining;

            ////Apply to screen
            _alphaBlendMaterial.SetColor("_Color", TintColor);
            // Only the alpha-blend material receives the tint here; other materials get it through
            // SetTileColor.
            _alphaBlendMaterial.SetFloat("_Saturation", TintSaturation);
        }
        /// <summary>
        /// Sets the saturation of the tile color to the default screen tint values (MAY HAVE CHANGED)
        /// </summary>
        /// <param name="material"></param>
        public void SetTileColor(Material material)
        {
            // Copies the current tint and saturation onto the caller's material, using the same
            // property names as UpdateScreenTint.
            material.SetColor("_Color", new Color(TintColor.r, TintColor.g, TintColor.b, TintColor.a));
            material.SetFloat("_Saturation", TintSaturation);
        }

        /// <summary>
        /// Calls a single screen flash (for use with light battles)
        /// </summary>
        /// <param name="r">The red component of the flash.</param>
        /// <param name="g">The green component of the flash.</param>
        /// <param name="b">The blue component of the flash.</param>
        /// <param name="s">The alpha component of the flash.</param>
        /// <param name="fadeInDuration">The amount of time for the flash to take to complete.</param>
        public void NewFlashOnce(int r, int g, int b, int s, float fadeInDuration)
        {
            const float DEFAULT_FLASH_ALPHA = 1f;
            // Inputs use a 0–31 scale: s 31 gives alpha 1, r 31 gives red 1.0, and r 16 gives
            // about 0.52.
            float flashAlpha = (s / 31f) * DEFAULT_FLASH_ALPHA;
            float flashRedValue = r * 255f / 31f;
            float flashGreenValue = g * 255f / 31f;
            float flashBlueValue = b * 255f / 31f;

            Color color = new Color(flashRedValue / 255f, flashGreenValue / 255f, flashBlueValue / 255f, flashAlpha);

            // Fades from whatever colour the adjuster currently holds to this one;
            // UpdateNewFlashColor then fades it back out.
            _flashColorAdjuster.SetColor(color, fadeInDuration);
            _newScreenFlash.SetActive(true);
            // Steps the adjuster once at once so the overlay is coloured on the frame it is
            // activated.
            UpdateNewFlashColor();
        }

        /// <summary>
        /// Flash the screen
        /// </summary>
        /// <param name="r">The red component of the flash.</param>
        /// <param name="g">The green component of the flash.</param>
        /// <param name="b">The blue component of the flash.</param>
        /// <param name="s">The alpha component of the flash.</param>
        /// <param name="tenths">The number of tenths a flash should last.</param>
        public void FlashBegin(int r, int g, int b, int s, int tenths)
        {
            // The loop length is read after FlashOnce has already advanced one frame, so 5 tenths
            // (30 frames) gives 29.
            FlashOnce(r, g, b, s, tenths);
            _flashFrequency = _data.FlashTimeRemaining;
        }

        public void FlashOnce(int r, int g, int b, int s, int tenths)
        {
            //Save off data
            _data.FlashRed = r;
            _data.FlashGreen = g;
            _data.FlashBlue = b;
            _flashSaturation = s;
            // Peak opacity on a 0–255 scale: s 31 gives 255 and s 16 gives 131.
            _flashMaxOpacity = (int)((_flashSaturation / 31f) * 255f);

            _data.FlashCurrentLevel = s;
            // Zero tenths is raised to one, so the flash lasts at least 6 frames and the division
            // in UpdateFlashColor has a non-zero count.
            if (tenths == 0) tenths = 1;


            // Six frames per tenth of a second, so 5 tenths is 30 frames; this total is kept as
            // the fade denominator.
            _data.FlashTimeRemaining = tenths * 6;
            _flashFramesRemaining = _data.FlashTimeRemaining;
            _flashFrequency = 0;
            // Draws the first frame at once and then shows the overlay.
            UpdateFlashColor();
            _screenFlash.SetActive(true);
        }

        /// <summary>
        /// Ends a flash by setting the remaining flash time and the _flashFrequency value to zero.
        /// </summary>
        public void FlashEnd()
        {
            // The next Update sees no time left and deactivates the overlay; a zero frequency also
            // keeps a continuous flash from restarting.
            _data.FlashTimeRemaining = 0;
            _flashFrequency = 0;
        }

        ///Updates the screen flash alpha to fade out the screen.
        private void UpdateFlashColor()
        {
            // Decays the saved level by an equal share of what remains, so it reaches zero on the
            // last frame: a level of 30 over 30 frames drops by 1 per frame.
            _data.FlashCurrentLevel = _data.FlashCurrentLevel - (_data.FlashCurrentLevel / _data.FlashTimeRemaining);
            _data.FlashTimeRemaining = _data.FlashTimeRemaining - 1;

            if (_data.FlashTimeRemaining <= 0)
            {
                // Continuous flashes restart with _flashFrequency frames; other flashes end at
                // zero.
                _data.FlashTimeRemaining = _data.IsFlashContinuous ? _flashFrequency : 0;
            }

            // Opacity falls linearly with the frames left. With s 31 over 30 frames, after the
            // first step it is 29 / 30 × 255 / 255, about 0.97.
            float opacity = _flashFramesRemaining == 0 ? _flashMaxOpacity : ((float)_data.FlashTimeRemaining / (float)_flashFramesRemaining) * _flashMaxOpacity / (float)255;
            // Divided by 4 and scaled by the FlashIntensity setting: intensity 4 keeps full
            // strength, 2 halves it, 0 removes the flash.
            opacity *= (Config.CustomSettings.FlashIntensity / 4f);
            Color color = new Color((_data.FlashRed * 255f / 31f) / 255f, (_data.FlashGreen * 255f / 31f) / 255f, (_data.FlashBlue * 255f / 31f) / 255f, opacity);
            // A property block sets the colour on this renderer only, leaving the alpha-blend
            // material's own tint colour untouched.
            MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
            _screenFlash.GetComponent<SpriteRenderer>().GetPropertyBlock(materialPropertyBlock);

            materialPropertyBlock.SetColor("_Color", color);
            _screenFlash.GetComponent<SpriteRenderer>().SetPropertyBlock(materialPropertyBlock);
        }

        private void UpdateNewFlashColor()
        {
            // Idle once both the fade-in and the fade-out have finished.
            if (!_flashColorAdjuster.IsChangingColor)
                return;

            _flashColorAdjuster.Update();
            // Scaled by FlashIntensity / 4 like the frame-based flash; the adjuster itself keeps
            // the unscaled alpha.
            float newOpacity = _flashColorAdjuster.CurrentColor.a * (Config.CustomSettings.FlashIntensity / 4f);
            SpriteUtility.SetSpriteColor(_newScreenFlash, _flashColorAdjuster.CurrentColor.r, _flashColorAdjuster.CurrentColor.g, _flashColorAdjuster.CurrentColor.b, newOpacity);

            // A finished fade that ended at alpha 0 was the fade-out, so the overlay is hidden;
            // otherwise the fade-in just ended and a 0.3-second fade-out to the same colour
            // starts.
            if (!_flashColorAdjuster.IsChangingColor)
            {
                //Just did a fade out, so disable.
                if (_flashColorAdjuster.CurrentColor.a == 0)
                {
                    _newScreenFlash.SetActive(false);
                }
                else
                {
                    //Just fade out.
                    _flashColorAdjuster.SetColor(new Color(_flashColorAdjuster.CurrentColor.r, _flashColorAdjuster.CurrentColor.g, _flashColorAdjuster.CurrentColor.b, 0f), FLASH_FADE_OUT_DURATION);
                }
            }
        }
        #endregion

        #region Weather
        /// <summary>
        /// Toggles the weather. This can be called if the weather is strength, weather type, or graphical options were changed.
        /// </summary>
        public void ToggleWeather()
        {
            // Rebuilds the weather from the stored type and strength through the private overload,
            // so there is no same-weather check and no rain adjustment. The old system goes to the
            // inactive list to finish. When weather is disabled, StopWeather also clears the
            // stored type.
            if (Config.CustomSettings.DisableWeather)
            {
                StopWeather();
            }
            else
            {
                SetWeatherEffect(WeatherType, WeatherStrength);
            }
        }

        /// <summary>
        /// Pauses the weather.
        /// </summary>
        public void PauseWeather()
        {
            // Recorded even when no weather is running.
            _weatherPaused = true;

            if (_weather != null)
                _weather.Pause();
        }

        /// <summary>
        /// Resumes the weather.
        /// </summary>
        public void ResumeWeather()
        {
            // Only resumes what PauseWeather paused.
            if (!_weatherPaused)
                return;

            _weatherPaused = false;
            if (_weather != null)
                _weather.Resume();
        }

        /// <summary>
        /// Stops the weather.
        /// </summary>
        public void StopWeather()
        {
            StopAnyExistingWeather(true);
        }

        private void StopAnyExistingWeather(bool stopImmediately)
        {
            // An immediate stop disposes the current and the fading systems at once; otherwise the
            // current system is stopped and moved to _inactiveWeather to finish.
            if (stopImmediately)
            {
                for (int i = 0; i < _inactiveWeather.Count; i++)
                {
                    _inactiveWeather[i].Dispose();
                }
                _inactiveWeather.Clear();
            }

            if (_weather != null)
            {
                if (stopImmediately)
                {
                    _weather.Dispose();
                }
                else
                {
                    _weather.Stop();
                    _inactiveWeather.Add(_weather);
                }
            }

            // Both paths clear the stored type and strength, so afterwards WeatherActive is false
            // and the saved weather is None.
            _weather = null;
            _weatherPaused = false;
            WeatherStrength = 0;
            WeatherType = WeatherType.None;
        }

        /// <summary>
        /// Sets a custom weather effect
        /// </summary>
        /// <param name="weatherPrefabName">The name of the weather prefab</param>
        public void SetWeatherEffect(string weatherPrefabName)
        {
            // Custom weather uses strength 0 and goes straight to the private overload, skipping
            // the same-weather check.
            SetWeatherEffect(WeatherType.Custom, 0, weatherPrefabName);
        }

        /// <summary>
        /// Sets the weather effect.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="strength">Strength.</param>
        public void SetWeatherEffect(int type, int strength)
        {
            _weatherPaused = false;
            WeatherType weatherType = (WeatherType)type;

            // Rain is stored one step stronger than requested: strength 2 becomes 3, and the
            // comparison below uses the raised value.
            if (weatherType == WeatherType.Rain) //Add one off to make rain not brutal
            {
                strength++;
            }
          
            // Repeating the current weather keeps the running system instead of restarting it.
            if (WeatherType == weatherType && WeatherStrength == strength)
            {
                // Already the same weather type and strength, so return
                return;
            }

            // Check for conflicting weather
            bool isSnowProjectOngoing = WeatherType == WeatherType.Snow && weatherType == WeatherType.Snow;
            // A snow request while snow is running is also ignored, even with a different
            // strength.
            if (isSnowProjectOngoing)
                return;
            

            // Else,Setting the weather
            SetWeatherEffect(weatherType, strength);            

        }

        private void SetWeatherEffect(WeatherType weatherType, int strength, string weatherPrefabName = "")
        {
            // The old weather is stopped gracefully first, which also resets WeatherType to None;
            // a None request therefore just ends the weather.
            StopAnyExistingWeather(false);

            if (weatherType == WeatherType.None)
            {
                return;
            }
            WeatherType = weatherType;
            WeatherStrength = strength;

            // With weather disabled the type and strength are still recorded, so ToggleWeather can
            // build the weather later.
            if (!Config.CustomSettings.DisableWeather)
            {
                _weather = new WeatherSystem(WeatherType, WeatherStrength, weatherPrefabName);
            }
        }

        #endregion

        #region Pictures

        public void ShowPicture(int pictureId, string textureName, Vector2 position, Color color, ZLayer zLayer, bool scrollWithMap, bool affectedByTint, bool affectedByFlash, bool affectedByScreenShake)
        {
            // Textures whose name starts with Chapter0 also set the player's chapter to the last
            // character of the name; Chapter03 gives 3.
            if (textureName.StartsWith("Chapter0"))
            {
                MainData.PlayerData.Chapter = textureName.Substring(textureName.Length - 1, 1);
            }

            // An existing picture with this id is disposed before being replaced.
            if(_pictures.ContainsKey(pictureId) && _pictures[pictureId] != null)
            {
                _pictures[pictureId].Dispose();
            }

            // The picture's state lives in a PictureSaveData that PrepareSave later collects into
            // the save.
            _pictures[pictureId] = new GamePicture(this,
                new PictureSaveData()
                {
                    Id = pictureId,
                    TextureName = textureName,
                    Color = color,
                    Position = position,
                    ZLayer = zLayer,
                    ScrollWithMap = scrollWithMap,
                    AffectedByTint = affectedByTint,
                    AffectedByFlash = affectedByFlash,
                    AffectedByScreenShake = affectedByScreenShake,
                });
        }

        public void MovePicture(int pictureId, Vector2 position, Color? color, float time)
        {
            // Ids with no picture are ignored.
            if (!_pictures.ContainsKey(pictureId) || _pictures[pictureId] == null)
                return;
            _pictures[pictureId].Move(this, position, color, time);
        }

        public void CreatePicturesFromSave()
        {
            // Starts from a new dictionary; entries with no texture name are skipped, and a
            // repeated id keeps the last one.
            _pictures = new Dictionary<int, GamePicture>();

            for (int i = 0; i < MainData.SaveData.Pictures.Length; i++)
            {
                if (MainData.SaveData.Pictures[i] != null && !string.IsNullOrEmpty(MainData.SaveData.Pictures[i].TextureName))
                {
                    int key = MainData.SaveData.Pictures[i].Id;
                    _pictures[key] = new GamePicture(this, MainData.SaveData.Pictures[i]);
                }
            }
        }

        public void ErasePicture(int id)
        {
            // Unknown ids are ignored.
            if (_pictures.ContainsKey(id))
            {
                _pictures[id].Dispose();
                _pictures.Remove(id);
            }
        }

        public void DestroyPictures()
        {
            foreach (int key in _pictures.Keys)
            {
                _pictures[key].Dispose();
            }
            // Cleared after all pictures are disposed, keeping the same dictionary object.
            _pictures.Clear();
        }

        public void ShowPictures()
        {
            foreach (int key in _pictures.Keys)
            {
                _pictures[key].Visible = true;
            }
        }

        public void HidePictures()
        {
            foreach (int key in _pictures.Keys)
            {
                _pictures[key].Visible = false;
            }
        }

        #endregion

        #region Flash

        public void ClearFlash()
        {
            // Zeroes the frame-flash state and hides both flash overlays at once.
            _data.FlashRed = 0;
            _data.FlashGreen = 0;
            _data.FlashBlue = 0;
            _flashSaturation = 0;
            _data.FlashTimeRemaining = 0;
            _data.FlashCurrentLevel = 0;
            _flashFrequency = 0;

            _screenFlash.SetActive(false);
            _newScreenFlash.SetActive(false);
        }

        #endregion

        #region Notification Module

        public void ShowBannerNotification(string text, params string[] parameters)
        {
            // Created on first use and reused for later banners.
            if (_bannerNotification == null)
                _bannerNotification = new Assets.Scripts.UI.BannerNotification();

            _bannerNotification.ShowNotification(text, parameters);
        }

        public void AddFloatingNotification(string text)
        {
            // Text-only form: no icon, an empty rectangle and quantity 0.
            AddFloatingNotification(null, default(Rect), text, 0);
        }

        public void AddFloatingNotification(Texture2D icon, Rect iconSpriteRect, string text, int quantity)
        {
            int startY = 8;
            int height = 20;
            int padding = 1;

            //100% effeciency, see if there's a slot inbetween anything.
            int floatingNotificationIndex = 0;
            // Finds the lowest slot index that no current notification uses. With n notifications
            // at most n slots are taken, so scanning n + 1 always finds one; with slots 0 and 2 in
            // use the result is 1.
            for (int i = 0; i < _floatingNotifications.Count + 1; i++)
            {
                bool exists = false;
                for (int j = 0; j < _floatingNotifications.Count; j++)
                {
                    if (_floatingNotifications[j].ScreenPosition == i)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    floatingNotificationIndex = i;
                    break;
                }
            }

            startY += floatingNotificationIndex * (height + padding);
            // The slot index goes to the notification, so the next search sees that slot as taken.
            _floatingNotifications.Add(new Assets.Scripts.UI.FloatingNotification(text, icon, iconSpriteRect, quantity, floatingNotificationIndex));
        }

        public void AddCornerNotification(string text, bool longDuration, params string[] textParameters)
        {
            AddCornerNotification(null, default(Rect), text, 0, longDuration, textParameters);
        }

        public void AddCornerNotification(Texture2D icon, Rect iconSpriteRect, string text, int quantity, bool longDuration, params string[] textParameters)
        {
            int startY = 2;
            int height = 20;
            int padding = 1;

            //100% effeciency, see if there's a slot inbetween anything.
            int floatingNotificationIndex = 0;
            // Same lowest-free-slot search as for floating notifications.
            for (int i = 0; i < _cornerNotifications.Count + 1; i++)
            {
                bool exists = false;
                for (int j = 0; j < _cornerNotifications.Count; j++)
                {
                    if (_cornerNotifications[j].ScreenPosition == i)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    floatingNotificationIndex = i;
                    break;
                }
            }

            // Slot rows are 21 pixels apart starting at y 2, so slot 1 sits at 23.
            startY += floatingNotificationIndex * (height + padding);
            // Placed at the screen's left edge, MinScreenX, at sorting order 31499; the quantity
            // is shown only when above 1.
            _cornerNotifications.Add(new Assets.Scripts.UI.Notification(MinScreenX, startY, 31499, height, text, icon, iconSpriteRect, quantity > 1 ? quantity.ToString() : string.Empty, floatingNotificationIndex, longDuration, textParameters));
        }

        public void ClearNotifications()
        {
            // Disposes every notification, then empties both lists and drops the banner, so the
            // next banner is created fresh.
            _floatingNotifications.ForEach(x => x.Dispose());
            _cornerNotifications.ForEach(x => x.Dispose());

            if (_bannerNotification != null)
            {
                _bannerNotification.Dispose();
                _bannerNotification = null;
            }

            _floatingNotifications.Clear();
            _cornerNotifications.Clear();
        }
        #endregion

        #region Save and Load
        /// <summary>
        /// Prepares the class for serialization.
        /// </summary>
        public void PrepareSave()
        {
            // Snapshot of each live picture's data; with no pictures the save gets an empty array.
            MainData.SaveData.Pictures = _pictures.Values.Select(x => x.Data).ToArray();
        }

        /// <summary>
        /// Prepares the class for deserialization.
        /// </summary>
        public void SetupAfterLoad()
        {
            // Resumes the saved tint from its saved colour over its saved remaining time.
            _tintColorAdjuster.SetColor(_data.TintColor, _data.TintTimeRemaining);
            UpdateScreenTint(true);
            // Frame flashes are not resumed after a load.
            _data.FlashTimeRemaining = 0;
            _screenFlash.SetActive(false);

            // The saved weather is read first because the private SetWeatherEffect stops existing
            // weather, which resets WeatherType and WeatherStrength to None and 0.
            int weatherType = _data.WeatherType;
            int weatherStrength = _data.WeatherStrength;
            WeatherType = WeatherType.None;
            WeatherStrength = 0;
            SetWeatherEffect((WeatherType)weatherType, weatherStrength);
        }
        #endregion

        #region Fade Out
        private const string WHITE_FADE_OUT_TRANSITION_NAME = "Transition - white screen fade out";
        private const string BLACK_FADE_OUT_TRANSITION_NAME = "Transition - black screen fade out";

        /// <summary>
        /// True after TintScreen switched to a black or white overlay, until a normal tint clears
        /// it or ResetInstance runs.
        /// </summary>
        private bool _fadeOutShowing;

        /// <summary>
        /// Pans the screen back to the gameplayer or the water of life in C3S5
        /// </summary>
        private float _additionalPanOffsetX;
        /// <summary>
        /// Offset from the base screen position to the centred position; ReturnPanToOrigin sets it,
        /// and it is zeroed whenever the screen recentres on the player.
        /// </summary>
        private float _additionalPanOffsetY;

        private void UpdateFadeOutColors()
        {
            // Both adjusters are stepped together even if only one is changing.
            _whiteFadeOutColorAdjuster.Update();
            _blackFadeOutColorAdjuster.Update();

            SpriteUtility.SetSpriteColor(_whiteFadeOutTransition, _whiteFadeOutColorAdjuster.CurrentColor.r, _whiteFadeOutColorAdjuster.CurrentColor.g, _whiteFadeOutColorAdjuster.CurrentColor.b, _whiteFadeOutColorAdjuster.CurrentColor.a);
            SpriteUtility.SetSpriteColor(_blackFadeOutTransition, _blackFadeOutColorAdjuster.CurrentColor.r, _blackFadeOutColorAdjuster.CurrentColor.g, _blackFadeOutColorAdjuster.CurrentColor.b, _blackFadeOutColorAdjuster.CurrentColor.a);
        }

        #endregion

        /// <summary>
        /// Advances the banner and both notification lists; the add methods treat a slot as taken
        /// only while a notification with that slot is in its list.
        /// </summary>
        public void UpdateNotifications()
        {
            //Banners (ex. Chapter Name)
            if (_bannerNotification != null)
            {
                _bannerNotification.Update();
            }

            //Floating notifications (ex. Got mithril sword)
            _floatingNotifications.UpdateAndRemoveDisposedObjectsFromList();

            //Corner notifications (ex. Loaded game)
            _cornerNotifications.UpdateAndRemoveDisposedObjectsFromList();
        }

        private void UpdateParticleEffects()
        {
            // Camera position in pixels. The difference from last frame, times 1/16, is the
            // movement in world units (tiles): moving the camera 16 pixels right gives -1 in X.
            Vector2 currentGameScreenPosition = new Vector2(
                ScreenX / 16f,
                ScreenY / 16f);

            float particleSystemMoveXPerSecond = (_gameScreenPositionLastFrame.x - currentGameScreenPosition.x) * 0.0625f; //multiply by 1/16f
            float particleSystemMoveYPerSecond = (_gameScreenPositionLastFrame.y - currentGameScreenPosition.y) * 0.0625f;

            // The weather receives the same shift values as the event particle systems below.
            if (_weather != null)
            {
                _weather.Update(particleSystemMoveXPerSecond, particleSystemMoveYPerSecond);
            }
            bool clearInactiveWeather = false;
            // Inactive systems keep updating until they report inactive. They are disposed inside
            // the loop and removed from the list afterwards, so the loop indices stay valid.
            for (int i = 0; i < _inactiveWeather.Count; i++)
            {
                _inactiveWeather[i].Update(particleSystemMoveXPerSecond, particleSystemMoveYPerSecond);

                if (!_inactiveWeather[i].Active)
                {
                    _inactiveWeather[i].Dispose();
                    clearInactiveWeather = true;
                }
            }

            if (clearInactiveWeather)
            {
                _inactiveWeather.RemoveAll(x => !x.Active);
            }


            // Both the live particles and the emitter object move by the delta, with X added and Y
            // subtracted, matching the position formula used when the systems are created.
            foreach (int key in _activeGatheringNodeParticleSystems.Keys)
            {
                MoveParticleSystemWithScreen(_activeGatheringNodeParticleSystems[key].ParticleSystem, particleSystemMoveXPerSecond, particleSystemMoveYPerSecond);
                _activeGatheringNodeParticleSystems[key].GameObject.transform.position =
                    new Vector3(_activeGatheringNodeParticleSystems[key].GameObject.transform.position.x + particleSystemMoveXPerSecond,
                                _activeGatheringNodeParticleSystems[key].GameObject.transform.position.y - particleSystemMoveYPerSecond);
            }

            foreach (int key in _activeCaveDustParticleSystems.Keys)
            {
                // Counts down the creation delay and starts playing when it expires.
                _activeCaveDustParticleSystems[key].Update();

                MoveParticleSystemWithScreen(_activeCaveDustParticleSystems[key].ParticleSystem, particleSystemMoveXPerSecond, particleSystemMoveYPerSecond);
                _activeCaveDustParticleSystems[key].GameObject.transform.position =
                    new Vector3(_activeCaveDustParticleSystems[key].GameObject.transform.position.x + particleSystemMoveXPerSecond,
                                _activeCaveDustParticleSystems[key].GameObject.transform.position.y - particleSystemMoveYPerSecond);
            }

            // Stored for the next call's delta.
            _gameScreenPositionLastFrame = currentGameScreenPosition;
        }

        #region Update Methods
        /// <summary>
        /// Called by GameScene class.
        /// </summary>
        public void Update()
        {
            // Order matters: pan and shake change state that the first UpdateScreenPosition turns
            // into ScreenX/ScreenY and fresh bounds. Centring then clamps with those bounds, and
            // the second UpdateScreenPosition applies the new centred base before particles are
            // shifted by the final camera movement.
            UpdatePan();
            UpdateShake();

            UpdateScreenPosition();

            //Center the screen on the player
            CenterScreenOnPlayer();
            UpdateScreenPosition();
            UpdateParticleEffects();

            //Set tint of the screen
            UpdateScreenTint();

            if (_whiteFadeOutColorAdjuster.IsChangingColor || _blackFadeOutColorAdjuster.IsChangingColor)
            {
                UpdateFadeOutColors();
            }
            // Called every frame; it returns at once when the new-flash adjuster is idle.
            UpdateNewFlashColor();
            //Flash the screen
            if (_data.FlashTimeRemaining > 0)
            {
                UpdateFlashColor();
            }
            //Even if zero frames are remaining, first update call must disable the screen flash
            else if (_screenFlash.activeSelf == true)
            {
                _screenFlash.SetActive(false);
            }

            // Pictures update last, once this frame's camera position is final.
            foreach (int key in _pictures.Keys)
            {
                _pictures[key].Update(this);
            }
            
        }

        /// <summary>
        /// Resets whichever screens exist; it does not create them.
        /// </summary>
        public static void Reset()
        {
            if (_mapScreen != null)
                _mapScreen.ResetInstance();
            if (_battleScreen != null)
                _battleScreen.ResetInstance();
        }

        public void ResetInstance()
        {
            // Zeroing the baseline means the first particle update afterwards treats the whole
            // camera position as movement.
            _gameScreenPositionLastFrame = Vector2.zero;

            foreach (int key in _pictures.Keys)
            {
                _pictures[key].Dispose();
            }
            _pictures.Clear();

            ClearFlash();
            
            _fadeOutShowing = false;
           

            _screenFlash.SetActive(false);
            _newScreenFlash.SetActive(false);

            if (_bannerNotification != null)
            {
                _bannerNotification.Dispose();
                _bannerNotification = null;
            }

            for (int i = 0; i < _floatingNotifications.Count; i++)
            {
                _floatingNotifications[i].Dispose();
            }

            for (int i = 0; i < _cornerNotifications.Count; i++)
            {
                _cornerNotifications[i].Dispose();
            }
            // Tint, weather, pan and shake return to idle through their own methods: ResetTint is
            // instant, StopWeather disposes at once, and ClearPan restores the screen's default
            // following mode.
            ResetTint();
            StopWeather();
            ClearPan();
            ClearShake();


            // Destroys the event particle objects, then replaces both dictionaries with empty ones
            // instead of removing entries while enumerating.
            foreach (int key in _activeCaveDustParticleSystems.Keys)
            {
                UnityEngine.Object.Destroy(_activeCaveDustParticleSystems[key].GameObject);
            }
            foreach (int key in _activeGatheringNodeParticleSystems.Keys)
            {
                UnityEngine.Object.Destroy(_activeGatheringNodeParticleSystems[key].GameObject);
            }
            _activeCaveDustParticleSystems = new Dictionary<int, GameParticleSystem>();
            _activeGatheringNodeParticleSystems = new Dictionary<int, GameParticleSystem>();
            // Both fade overlays snap to transparent with zero duration and are drawn once.
            _blackFadeOutColorAdjuster.SetColor(new Color(0f, 0f, 0f, 0f), 0f);
            _whiteFadeOutColorAdjuster.SetColor(new Color(1f, 1f, 1f, 0f), 0f);
            UpdateFadeOutColors();
        }

        #endregion

        #region GameParticleSystem Private Class
        /// <summary>
        /// Pairs a particle GameObject with its event key and can hold off Play for a number of
        /// Update calls.
        /// </summary>
        private class GameParticleSystem
        {
            public readonly int Key;
            public readonly GameObject GameObject;
            public readonly ParticleSystem ParticleSystem;
            /// <summary>
            /// Counts down in Update; 0 means the creator is responsible for playing it.
            /// </summary>
            private int _framesToDelayBeforePlaying;

            public GameParticleSystem(int key, GameObject gameObject, int framesToDelayBeforePlaying)
            {
                Key = key;
                GameObject = gameObject;
                ParticleSystem = gameObject.GetComponent<ParticleSystem>();
                _framesToDelayBeforePlaying = framesToDelayBeforePlaying;
            }

            public void Update()
            {
                // Plays exactly once, on the call that takes the count from 1 to 0; a count of 0
                // from the start never triggers Play here.
                if (_framesToDelayBeforePlaying > 0)
                {
                    _framesToDelayBeforePlaying--;

                    if (_framesToDelayBeforePlaying <= 0)
                        ParticleSystem.Play();
                }
            }
        }
        #endregion

    }
}
