/*
 * Holds a map character's tile position, facing, sprite frame and scripted movement, and advances
 * them one frame at a time. Update runs UpdateLogic, which steps an overriding move route or self
 * movement once the wait and stop counters allow, and then recomputes ZWeight for draw ordering.
 * UpdateSprite, which Update does not call, drains RemainingStep and cycles the walk pattern. A
 * move sets X and Y to the destination at once and RemainingStep to 256, so RealX, RealY and the
 * screen coordinates draw the character sliding in from the previous tile until the counter
 * reaches zero. Appearance setters push each change to the attached GameSprite when there is one,
 * and subclasses supply CheckEventTriggerTouch.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Events;
using Assets.Scripts.Graphics;
using System.Linq;
using UnityEngine;
using EventLayer = Assets.Scripts.Data.EventLayer;

namespace Assets.Scripts
{
    /// <summary>
    /// A game character (such as a player or event)
    /// </summary>
    public abstract class GameCharacter : IColorable
    {
        #region Public variables

        public int Id;                              // id (this is how they can be referenced in commands)

        /// <summary>
        /// Grows by GameTime.DeltaTime each update in which a non-skippable command of an
        /// overriding route fails, and goes back to 0 on any success; once it reaches 1.0
        /// UpdateMoveRoute runs that route's moves with MoveOption.ForceThrough.
        /// </summary>
        private float _moveRouteStuckTime;          // the duration for which the move route has been unable to proceed

        public bool CanMoveOutsideMapBounds;        // can move outside map bounds without wrap-around

        #region Appearance

        private Color _color;                       // sprite color
        private string _spriteName;                 // sprite name

        private int _spriteIndex;                   // sprite index
        private int _direction;                     // direction (1: up, 2: low, 3: left, 4: right)
        private int _spriteDirection;               // sprite direction (1: up, 2: low, 3: left, 4: right, 5: upleft, 6: upright, 7: downleft, 8: downright)
        private int _tileId;                        // tile ID (may replace sprite graphic)
        private int _spritePattern;                 // sprite pattern
        /// <summary>
        /// Holds 0 or 2 and records which side frame came before the middle frame 1, so the pattern
        /// goes 1, 2, 1, 0 instead of bouncing between two frames.
        /// </summary>
        public int PreviousSpritePattern;
        private int _moveFrequency;                 // move frequency

        #endregion

        #region Position

        public int X;                               // map X coordinate
        public int Y;                               // map Y coordinate
        public int MapId;
        public bool DirectionFix;                   // direction fix flag
        public EventLayer EventLayer;               // layer (0: lower, 1: same, 2: upper)
        public bool IsOverlapForbidden;             // can't overlap onto events with IsLandable flag, such as other characters

        #endregion
        #region Move command

        public int MoveSpeed;                       // movement speed
        protected MoveRoute DefaultMoveRoute;       // move route for current page (cannot ever be set to null though)
        public int DefaultMoveRouteIndex;
        /// <summary>
        /// -1 means no default frequency recorded yet; the MoveFrequency setter fills it on the
        /// first assignment, and CancelMoveRoute restores MoveFrequency from it.
        /// </summary>
        public int DefaultMoveRouteMoveFrequency;
        public MoveRoute MoveRoute;                 // move route, usually takes priority over the default one unless cleared
        public int MoveRouteIndex;
        public bool MoveRouteOverridden;            // move route has been overriden flag
        public bool MoveRouteRepeated;              // flag signaling that it repeated
        private bool _through;                      // through flag
        public int AnimationId;                     // animation ID

        public int AnimationType;                   // 0: fixed, 1: cont, 2: dir, 3: fix_cont, 4: none, 5: spin clock, 6: spin ctr clock

        /// <summary>
        /// One tile is 256 units. Move and BeginJump set it to 256, and UpdateSprite or UpdateJump
        /// lowers it each frame; RealX and RealY use it to place the sprite between tiles.
        /// </summary>
        public int RemainingStep;                   // remaining step from [256] to [0]

        public bool IsMoving;                       // moving flag (set when a move or jump update is done, useful for checking if a move has completed)

        public bool LastMoveFailed;
        public bool MoveFailed;                     // last movement failed
        public MoveType MoveType;                   // 0: fixed, 1: random, 2: approach

        public int WaitCount;                       // remaining wait time for the current move route command (when 0, execute the next one which sets this)

        public int MoveCount;
        public int AnimeCount;                      // internal counter for animations
        public int StopCount;                       // counts the frames since no move occurred
        public int MaxStopCount;                    // maximum number of frames with no movement before a move occurs (based on movement frequency)

        public bool WalkAnimation;                  // shouldn't the character use constant animation cycle?

        public float LastFrameCount; // for main character for continuity moving

        #endregion
        #region Jump

        public bool IsJumping;                                                  // jumping flag
        /// <summary>
        /// Stacking rank among objects on the same tile. SetPosition renumbers it and UpdateZValue
        /// adds it into ZWeight, so a higher rank draws later on that tile.
        /// </summary>
        public int ZPositionWithinTile;
        /// <summary>
        /// Sort key built by UpdateZValue: rows dominate (Y times the map width in units), then the
        /// X position in units, then the tile rank and the subclass offset.
        /// </summary>
        public long ZWeight;
        public int jump_x;                                                      // x coordinate where the jump started
        public int jump_y;                                                      // y coordinate where the jump started
        /// <summary>
        /// Sum of the dx/dy of the moves run during a jump, because Move only accumulates into
        /// these while IsJumping is true; BeginJump adds them to jump_x/jump_y to get the landing
        /// tile.
        /// </summary>
        protected int jump_plus_x;                                              // temp x coordinate which will be the destination at the end of a jump
        protected int jump_plus_y;                                              // temp y coordinate which will be the destination at the end of a jump

        #endregion

        #endregion

        #region Private properties
        protected GameMap GameMap { get; private set; }
        protected GameScreen GameScreen { get; private set; }
        #endregion

        #region Public properties

        /// <summary>
        /// The value is kept even without a sprite, but it is only copied to the sprite when one is
        /// attached at assignment time.
        /// </summary>
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;

                if (Sprite != null)
                {
                    Sprite.Color = _color;
                }
            }
        }

        public GameSprite Sprite { get; set; }

        /// <summary>
        /// This and the other appearance setters below each call RefreshSprite, so changing several
        /// of them in a row updates the sprite once per assignment.
        /// </summary>
        public virtual string SpriteName
        {
            get
            {
                return _spriteName;
            }
            set
            {
                _spriteName = value;
                RefreshSprite();
            }
        }

        public virtual int SpriteIndex
        {
            get
            {
                return _spriteIndex;
            }
            set
            {
                _spriteIndex = value;
                RefreshSprite();
            }
        }

        public virtual int Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
                RefreshSprite();
            }
        }

        public virtual int SpriteDirection
        {
            get
            {
                return _spriteDirection;
            }
            set
            {
                _spriteDirection = value;
                RefreshSprite();
            }
        }

        public virtual int TileId
        {
            get
            {
                return _tileId;
            }
            set
            {
                _tileId = value;
                RefreshSprite();
            }
        }

        public virtual int SpritePattern
        {
            get
            {
                return _spritePattern;
            }
            set
            {
                _spritePattern = value;
                RefreshSprite();
            }
        }

        public virtual int MoveFrequency
        {
            get
            {
                return _moveFrequency;
            }
            // The first assignment after construction also becomes the default frequency, because
            // the constructor leaves DefaultMoveRouteMoveFrequency at -1; after that, only
            // SetMoveRouteOverride and LoadSaveData change the default.
            set
            {
                if (DefaultMoveRouteMoveFrequency == -1)
                    DefaultMoveRouteMoveFrequency = value;

                _moveFrequency = value;
            }
        }

        public virtual bool Through
        {
            get
            {
                return _through;
            }
            set
            {
                _through = value;
            }
        }

        /// <summary>
        /// True only when no step is in progress and no jump is running; UpdateMoveRoute runs
        /// commands only while this holds.
        /// </summary>
        public virtual bool IsStopping
        {
            get
            {
                return !IsMoving && !IsJumping;
            }
        }

        /// <summary>
        /// AnimationType 4 turns the walk cycle off even when WalkAnimation is set.
        /// </summary>
        public virtual bool IsAnimated
        {
            get
            {
                return WalkAnimation && AnimationType != 4;
            }
        }

        protected virtual int ZWeightOffset { get { return 0; } }
        public int Z { get; set; }
        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;

                if (Sprite != null)
                    Sprite.UpdateVisibility();
            }
        }
        /// <summary>
        /// The raw value is stored as given, but the sprite gets it clamped to 0..255; for example,
        /// 300 is kept here while the sprite shows 255.
        /// </summary>
        public virtual int Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;

                if (Sprite != null)
                    Sprite.Opacity = Mathf.Clamp(value, 0, 255);
            }
        }
        public bool JumpingInPlace { get; protected set; }

        /// <summary>
        /// Divides the 256-per-tile position by 16, which gives 16 pixels per tile, and subtracts
        /// the screen scroll at the same scale. For example, X = 5 standing still with ScreenX 0
        /// gives 1280 / 16 = 80, then 88.
        /// </summary>
        public virtual int ScreenX
        {
            get
            {
                int x = RealX;
                x /= 16;
                x -= GameScreen.ScreenX / 16;
                x += 8;

                return x;
            }
        }
        public virtual int ScreenY
        {
            get
            {
                int y = RealY;
                y /= 16;
                y -= GameScreen.ScreenY / 16;
                y += 16;
                // Lifts the sprite along an arc that peaks halfway through the jump. n mirrors
                // RemainingStep around 128 and is divided by 8. RemainingStep 128 gives n = 16 and
                // a lift of 16; 200 gives 56 / 8 = 7 and a lift of 11; 32 gives 4 and a lift of 8.
                if (IsJumping)
                {
                    int deltaZ = 256;
                    int n = (RemainingStep > deltaZ / 2) ? deltaZ - RemainingStep : RemainingStep;
                    n /= 8;
                    y -= (n < 5) ? n * 2 : (n < 13) ? n + 4 : 16;
                }

                return y;
            }
        }
        /// <summary>
        /// X is already the destination tile, so while moving the sprite is drawn RemainingStep
        /// units back toward the tile it came from. In MakeWay's codes 1 steps right and 3 steps
        /// left; the diagonal codes are grouped with them here by their horizontal part.
        /// </summary>
        public virtual int RealX
        {
            get
            {
                int x = X * 256;
                if (IsMoving)
                {
                    switch (Direction)
                    {
                        case 1:
                        case 4:
                        case 5:
                            // Adds the remainder modulo 16 after offsetting. For example, X = 3
                            // and RemainingStep = 100 give 768 - 100 = 668, whose remainder 12
                            // makes 680.
                            x -= RemainingStep;
                            x += x % 16;
                            break;
                        case 3:
                        case 7:
                        case 6:
                            x += RemainingStep;
                            x -= x % 16;
                            break;
                        default:
                            break;
                    }
                }
                // While jumping, the horizontal tile distance from the start, shortened by one
                // toward zero, is scaled by RemainingStep. For example, landing 3 tiles right with
                // RemainingStep 256 gives d_x = 2 and subtracts 512.
                if (IsJumping)
                {
                    int d_x = X - jump_x;
                    d_x -= d_x > 0 ? 1 : (d_x < 0 ? -1 : 0);

                    int deltaX = d_x * RemainingStep;
                    x -= deltaX;
                }
                return x;
            }
        }
        /// <summary>
        /// The vertical counterpart of RealX: codes 2, 5 and 6 subtract RemainingStep and codes 0,
        /// 4 and 7 add it, with the same modulo-16 adjustment and jump scaling.
        /// </summary>
        public virtual int RealY
        {
            get
            {
                int y = Y * 256;
                if (IsMoving)
                {
                    switch (Direction)
                    {
                        case 2:
                        case 5:
                        case 6:
                            y -= RemainingStep;
                            y += y % 16;
                            break;
                        case 0:
                        case 4:
                        case 7:
                            y += RemainingStep;
                            y -= y % 16;
                            break;
                        default:
                            break;
                    }
                }
                if (IsJumping)
                {
                    int d_y = Y - jump_y;
                    d_y -= d_y > 0 ? 1 : (d_y < 0 ? -1 : 0);

                    int deltaY = d_y * RemainingStep;
                    y -= deltaY;
                }
                return y;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Values are set through the property setters. Sprite is not assigned yet at this point,
        /// so their sprite refreshes do nothing.
        /// </summary>
        protected GameCharacter(GameMap gameMap, GameScreen screen)
        {
            GameScreen = screen;
            GameMap = gameMap;

            SpritePattern = 1;
            SpriteDirection = 2;
            AnimationType = 0;
            DefaultMoveRouteMoveFrequency = -1;
            MoveType = MoveType.Stationary;
            WalkAnimation = true;

            Color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            Opacity = 255;
            Visible = true;

            Direction = 2;
            // Makes the first UpdateSprite call advance the animation frame once, unless
            // AnimationType is 4.
            _initialUpdate = true;
        }

        #endregion

        #region Save / Load

        private bool _visible;
        private int _opacity;

        /// <summary>
        /// Copies the tile position, appearance, route and counter state into the save record.
        /// IsMoving is not stored; LoadSaveData rebuilds it from RemainingStep.
        /// </summary>
        protected void PopulateSaveData(GameCharacterData data)
        {
            // Appearance
            data.SpriteName = SpriteName;
            data.SpriteIndex = SpriteIndex;
            data.Direction = Direction;
            data.SpriteDirection = SpriteDirection;
            data.TileId = TileId;
            data.Pattern = SpritePattern;
            data.LastPattern = PreviousSpritePattern;
            data.MoveFrequency = MoveFrequency;

            // Position
            data.TileX = X;
            data.TileY = Y;
            data.MapId = MapId;
            data.DirectionFix = DirectionFix;
            data.EventLayer = EventLayer;
            data.CannotOverlapEvents = IsOverlapForbidden;

            // Move Route
            data.MoveSpeed = MoveSpeed;
            data.MoveRoute = MoveRoute;
            data.DefaultMoveRouteIndex = DefaultMoveRouteIndex;
            data.MoveRouteIndex = MoveRouteIndex;
            data.MoveRouteOverridden = MoveRouteOverridden;
            data.MoveRouteRepeated = MoveRouteRepeated;
            data.Through = _through;
            data.AnimationId = AnimationId;
            data.AnimationType = AnimationType;
            data.MoveDistanceRemaining = RemainingStep;
            data.LastMoveFailed = LastMoveFailed;
            data.MoveFailed = MoveFailed;
            data.MoveType = MoveType;
            data.OriginalMoveFrequency = DefaultMoveRouteMoveFrequency;
            data.WaitCount = WaitCount;
            data.MoveCount = MoveCount;
            data.FramesSinceLastAnimationFrameChange = AnimeCount;
            data.FramesUntilStop = StopCount;
            data.MaximumFramesUntilStop = MaxStopCount;
            data.WalkAnimation = WalkAnimation;
            data.ZPositionWithinTile = ZPositionWithinTile;
        }

        /// <summary>
        /// Loads through the setters, so each appearance value triggers a sprite refresh when a
        /// sprite is attached.
        /// </summary>
        protected virtual void LoadSaveData(GameCharacterData data)
        {
            // Appearance
            SpriteName = data.SpriteName;
            SpriteIndex = data.SpriteIndex;
            Direction = data.Direction;
            SpriteDirection = data.SpriteDirection;
            TileId = data.TileId;
            SpritePattern = data.Pattern;
            PreviousSpritePattern = data.LastPattern;
            // Setting MoveFrequency may write DefaultMoveRouteMoveFrequency too, but the saved
            // original frequency is assigned further down and overrides that.
            MoveFrequency = data.MoveFrequency;

            // Position
            X = data.TileX;
            Y = data.TileY;
            MapId = data.MapId;
            DirectionFix = data.DirectionFix;
            EventLayer = data.EventLayer;
            IsOverlapForbidden = data.CannotOverlapEvents;

            // Move Route
            MoveSpeed = data.MoveSpeed;
            MoveRoute = data.MoveRoute;
            DefaultMoveRouteIndex = data.DefaultMoveRouteIndex;
            MoveRouteIndex = data.MoveRouteIndex;
            MoveRouteOverridden = data.MoveRouteOverridden;
            MoveRouteRepeated = data.MoveRouteRepeated;
            Through = data.Through;
            AnimationId = data.AnimationId;
            AnimationType = data.AnimationType;
            RemainingStep = data.MoveDistanceRemaining;
            LastMoveFailed = data.LastMoveFailed;
            MoveFailed = data.MoveFailed;
            MoveType = data.MoveType;
            DefaultMoveRouteMoveFrequency = data.OriginalMoveFrequency;
            WaitCount = data.WaitCount;
            MoveCount = data.MoveCount;
            AnimeCount = data.FramesSinceLastAnimationFrameChange;
            StopCount = data.FramesUntilStop;
            MaxStopCount = data.MaximumFramesUntilStop;
            WalkAnimation = data.WalkAnimation;
            ZPositionWithinTile = data.ZPositionWithinTile;

            // Recomputes IsMoving from RemainingStep, so a save taken partway through a step keeps
            // sliding after load.
            UpdateMovingStatus();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns how many frames UpdateSprite counts before the next pattern change; a lower
        /// number means faster animation. For example, spinning at MoveSpeed 4 gives 24 / 3 = 8,
        /// walking at 3 gives 60 / 7 = 8, walking at 4 gives 30 / 5 = 6, and idle at 2 gives 60 / 5
        /// = 12, while idle at 1 is a fixed 16.
        /// </summary>
        public virtual int GetSteppingSpeed()
        {
            int n = MoveSpeed; // XP2
            if (IsSpinning)
            {
                // Calculation for spin clockwise and spin counterclockwise

                if (n >= 4)
                {
                    // Animation speeds +15 to +21  
                    return 24 / (n - 1);
                }
                else
                {
                    // Animation speeds +0 to +13  
                    return 48 / (n + 1);
                }
            }
            else if (IsMoving)
            {
                // Calculation for when the character is walking / moving  

                if (n >= 4)
                {
                    // Animation speeds +9 to +13  
                    return 30 / (n + 1);
                }
                else
                {
                    // Animation speeds +0 to +8  
                    return 60 / (n + 4);
                }
            }
            else
            {

                // Calculation for when the Idle Animation is turned on  

                if (n >= 2)
                {
                    // Animation speeds +6 to +8  
                    return 60 / (n + 3);
                }
                else
                {
                    // Animation speed +2 to +5  (excluding +4 1/4)
                    return 16;
                }
            }
        }

        /// <summary>
        /// Codes above 3 are diagonals. They are split into a vertical code (dy + 1, so 0 is up and
        /// 2 is down) and a horizontal code (-dx + 2, so 1 is right and 3 is left). Only codes 0 to
        /// 3 reach GameMap.MakeWay.
        /// </summary>
        public virtual bool MakeWay(int x, int y, int d, bool through)
        {
            // Part of Character
            var direction = (Direction)d;
            if (d > 3)
            {
                int dx1 = (direction == Data.Direction.UpRight || direction == Data.Direction.DownRight) ? 1 : 0;
                int dx2 = (direction == Data.Direction.DownLeft || direction == Data.Direction.UpLeft) ? 1 : 0;
                int dx = dx1 - dx2;
                int dy1 = (direction == Data.Direction.DownRight || direction == Data.Direction.DownLeft) ? 1 : 0;
                int dy2 = (direction == Data.Direction.UpRight || direction == Data.Direction.UpLeft) ? 1 : 0;
                int dy = dy1 - dy2;
                // The diagonal passes if either L-shaped route is open: vertical first, then
                // horizontal from the tile it reached, or the reverse. For example, UpRight checks
                // (x,y,0) with (x,y-1,1), or (x,y,1) with (x+1,y,0).
                return (MakeWay(x, y, dy + 1, through) && MakeWay(x, y + dy, -dx + 2, through)
                        || MakeWay(x, y, -dx + 2, through) && MakeWay(x + dx, y, dy + 1, through));
            }
            return GameMap.MakeWay(x, y, d, this, through);
        }

        /// <summary>
        /// Decides whether this character may end a jump on the tile. Bounds are checked first, so
        /// even Through characters cannot land off the map.
        /// </summary>
        public bool IsLandable(int x, int y)
        {
            // Part of Character

            if (!GameMap.IsValid(x, y))
                return false;
            // Through skips both the map's passability check and the player-overlap rule below.
            if (Through)
                return true;
            if (!GameMap.IsLandable(x, y, this))
                return false;
            // A tile holding the player, when the player is not Through, is closed to other
            // characters on the same layer as characters, but only those with a sprite name set;
            // the player itself is exempt.
            if (EventLayer == EventLayer.SameAsCharacters && MainData.GamePlayer.IsInPosition(x, y) && !MainData.GamePlayer.Through)
            {
                // If event isn't through / marked as transparent
                if (!string.IsNullOrEmpty(SpriteName) && this != MainData.GamePlayer)
                {
                    // If event receives overlap prevention
                    // Note: It may be possible that "and Not string.IsNullOrEmpty(me.SpriteName)" isn't needed here
                    // because the squared position can only be landed if they have no graphic.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Places the character without any slide: clearing RemainingStep before UpdateMovingStatus
        /// makes IsMoving false unless a jump is running.
        /// </summary>
        public virtual void MoveTo(int x, int y)
        {
            SetPosition(x, y);
            RemainingStep = 0;

            UpdateMovingStatus();
        }

        /// <summary>
        /// Besides storing the tile, gives this character the top rank among objects already on the
        /// destination tile, and puts the player above it when the player stands there.
        /// </summary>
        protected virtual void SetPosition(int x, int y)
        {
            // X and Y are changed here

            X = x;
            Y = y;

            // Check whether we're on a tile with more than one object. If we are, we
            // need to update the Z position of all objects on the current tile.
            var objects = GameMap.GetEventsAtTile(x, y);
            // Sorts by the current rank so the renumbering below keeps the existing relative
            // order. For example, ranks 5 and 2 become 0 (the former 2) and 1.
            if (objects.Count > 1)
                objects = objects.OrderBy(e => e.ZPositionWithinTile).ToList();

            // Update Z position.
            var z = 0;
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].ZPositionWithinTile = z;
                z++;
            }
            // z now equals the number of objects found. With two events on the tile this character
            // gets 2, and a player standing there gets 3.
            ZPositionWithinTile = z;
            z++;
            if (MainData.GamePlayer != null && MainData.GamePlayer.X == x && MainData.GamePlayer.Y == y)
                MainData.GamePlayer.ZPositionWithinTile = z;

        }


        /// <summary>
        /// Only the constructor sets this true, and UpdateSprite clears it at the end of its first
        /// call.
        /// </summary>
        private bool _initialUpdate = false;

        /// <summary>
        /// Runs once per frame for the visuals. It advances a jump or step, counts animation
        /// frames, and once AnimeCount reaches GetSteppingSpeed switches to the next pattern or
        /// spin direction.
        /// </summary>
        public virtual void UpdateSprite()  // This is like "character_update" or "character_frame_update" or "update_animation".
        {
            // Keeps the forced first frame change only when animation is not switched off by
            // AnimationType 4.
            if (_initialUpdate)
                _initialUpdate = AnimationType != 4;

            if (IsJumping)
            {
                UpdateJump();
                if (IsSpinning)
                    AnimeCount++;
            }
            else if (IsMoving)
            {
                // The shift binds after the addition, so this is 1 << (1 + MoveSpeed), capped at
                // what is left so RemainingStep stops at 0. For example, MoveSpeed 4 gives 32 per
                // frame (8 frames per tile) and MoveSpeed 1 gives 4 (64 frames).
                RemainingStep -= Mathf.Min(1 << 1 + MoveSpeed, RemainingStep);
                UpdateMovingStatus();

                if (IsSpinning || IsAnimated)
                {
                    AnimeCount += 1;
                }
            }
            else
            {
                // Counts idle frames; UpdateMoveRoute and UpdateLogic wait for this to reach
                // MaxStopCount before the next command.
                StopCount++;
                if (IsAnimated)
                {
                    // An idle character keeps animating only if it spins, uses a continuous type,
                    // or is mid-stride (pattern not 1), so a stopped walker settles on frame 1.
                    if (IsSpinning || IsContinuous || SpritePattern != 1)
                    {
                        AnimeCount += 1;
                    }
                }
            }

            // The forced first update changes the frame even when AnimeCount is still below the
            // threshold.
            if (AnimeCount >= GetSteppingSpeed() || _initialUpdate) // Value "LastFrameCount" is obsolete.
            {
                if (IsSpinning)
                {
                    // Spinning cycles the facing through 0, 1, 2, 3 in the same turning direction
                    // each step.
                    SpriteDirection = (SpriteDirection + 1) % 4;
                }
                else if (!IsContinuous && IsStopping)  // This is used for example in the initial logo sequence.
                {
                    // A stopped, non-continuous character returns to the middle frame and flips
                    // PreviousSpritePattern, so the next walk starts on the other foot.
                    SpritePattern = 1;
                    PreviousSpritePattern = (PreviousSpritePattern == 0) ? 2 : 0;
                }
                else if (PreviousSpritePattern == 0)
                {
                    // Starting from pattern 1 with previous 0, the ticks give pattern 2; then 1
                    // with previous 2; then 0; then 1 with previous 0 again, a repeating 1, 2, 1,
                    // 0 cycle.
                    if (SpritePattern == 2)
                    {
                        SpritePattern = 1;
                        PreviousSpritePattern = 2;
                    }
                    else
                    {
                        SpritePattern = 2;
                    }
                }
                else if (SpritePattern == 0)
                {
                    SpritePattern = 1;
                    PreviousSpritePattern = 0;
                }
                else
                {
                    SpritePattern = 0;
                }
                // Resets the frame counter only when a change happened, so frames accumulate
                // across calls until the threshold.
                AnimeCount = 0;
            }
            _initialUpdate = false;
        }

        /// <summary>
        /// Lowers RemainingStep by an amount taken from the table by MoveSpeed; MoveSpeed must be 1
        /// to 6 for the lookup. For example, MoveSpeed 3 takes 16 per frame, so a 256-unit jump
        /// lasts 16 frames.
        /// </summary>
        public void UpdateJump()
        {
            int[] a = { 8, 12, 16, 24, 32, 64 }; // table of moving
            RemainingStep -= Mathf.Min(a[MoveSpeed - 1], RemainingStep);

            // The jump ends when the counter is drained; UpdateMovingStatus then clears IsMoving
            // as well, since RemainingStep is 0.
            if (RemainingStep <= 0)
                IsJumping = false;
            UpdateMovingStatus();
        }

        /// <summary>
        /// Does nothing in this class; UpdateLogic calls it when no move route override is active.
        /// </summary>
        public virtual void UpdateSelfMovement()
        {
            // Random movement, only for events
            // Xp2 -> RM2k3 differences = Players who don't have a path of way and aren't blocked now walk in the opposite direction in RM2k3
        }

        /// <summary>
        /// Runs commands of the active route, the override when MoveRouteOverridden is set and
        /// otherwise DefaultMoveRoute, from its saved index. The index is written back at the end,
        /// so the route resumes where it stopped on the next call.
        /// </summary>
        public void UpdateMoveRoute()
        {
            MoveRoute checked_move_route = MoveRouteOverridden ? MoveRoute : DefaultMoveRoute;
            if (checked_move_route == null) return;

            // Works on a local copy of the index; the last block decides which stored index gets
            // it.
            var currentIndex = MoveRouteOverridden ? MoveRouteIndex : DefaultMoveRouteIndex;
            bool wasOverriden = MoveRouteOverridden;
            // set up MoveOption flags
            var option = (checked_move_route.IsSkippable) ? MoveOption.Skippable :
                                (wasOverriden && _moveRouteStuckTime >= 1.0f) ? MoveOption.ForceThrough : MoveOption.Normal;

            // Commands run only between steps. A move sets RemainingStep to 256 and makes
            // IsStopping false, so at most one move runs per call, while turns, toggles and
            // switches can run several in a row.
            if (IsStopping)
            {
                // Checks if character is not currently moving
                // Note that the opposite is checked as exclusionary mechanism to the succeeding logic.

                MoveFailed = false;
                var initialIndex = currentIndex;
                var checkOnce = false;
                // A Wait command adds to WaitCount and so ends the loop; UpdateLogic counts it
                // back down one per frame.
                while (IsStopping && WaitCount <= 0)
                {
                    // Turn and Move raise MaxStopCount from MoveFrequency and reset StopCount, so
                    // after a turn this holds the next command back for that many idle frames.
                    if (StopCount < MaxStopCount) break; // How many frames has the character been stopped
                    // After a repeat has wrapped to 0, reaching the starting index again ends the
                    // pass, so a route of instant commands cannot loop forever in one frame.
                    if (currentIndex == initialIndex && checkOnce) break;

                    // End of move route
                    if (currentIndex >= checked_move_route.MoveCommands.Length)
                    {
                        // A repeating route with commands wraps to 0. A route that started at 0
                        // stops right after wrapping because it has already been run once this
                        // call. A non-repeating or empty route stops at the end.
                        if (checked_move_route.Repeat && checked_move_route.MoveCommands.Any()) // If "Repeat actions" is enabled in MV or "loop" is enabled in RMXP.
                        {
                            currentIndex = 0;       // check again from beginning
                            checkOnce = true;
                            MoveRouteRepeated = true;
                            if (initialIndex == 0) break;
                        }
                        else break;
                    }

                    var command = checked_move_route.MoveCommands[currentIndex];
                    switch (command.MoveRouteCommand)
                    {
                        // --------
                        // Movement

                        case 0x00:
                        case 0x01:
                        case 0x02:
                        case 0x03:
                        case 0x04:
                        case 0x05:
                        case 0x06:
                        case 0x07:
                            // Codes 0x00 to 0x07 are cast straight to Direction; in Move, values
                            // above 3 are diagonals.
                            Move((Direction)command.MoveRouteCommand, option);
                            break;
                        case 0x08:
                            MoveRandom(option);
                            break;
                        case 0x09:
                            MoveTowardsPlayer();
                            break;
                        case 0x0A:
                            MoveAwayFromPlayer();
                            break;
                        case 0x0B:
                            MoveForward(option);
                            break;
                        // ---------
                        // Direction

                        case 0x0C:
                            Turn(0);
                            break;
                        case 0x0D:
                            Turn(1);
                            break;
                        case 0x0E:
                            Turn(2);
                            break;
                        case 0x0F:
                            Turn(3);
                            break;
                        case 0x10:
                            Turn90DegreesRight();
                            break;
                        case 0x11:
                            Turn90DegreesLeft();
                            break;
                        case 0x12:
                            Turn180Degrees();
                            break;
                        case 0x13:
                            Turn90DegreesLeftOrRight();
                            break;
                        case 0x14:
                            FaceRandomDirection();
                            break;
                        case 0x15:
                            TurnTowardPlayer();
                            break;
                        case 0x16:
                            TurnAwayFromPlayer();
                            break;
                        case 0x17:
                            Wait();
                            break;

                        // ------
                        // Jumps

                        case 0x18:
                            // BeginJump itself runs the commands up to the end-jump code and moves
                            // currentIndex onto it, so they are not run again here.
                            BeginJump(checked_move_route, ref currentIndex);
                            break;
                        case 0x19:
                            EndJump();
                            break;

                        // -------
                        // Toggles

                        case 0x1A:           // fo - Fix Direction On
                            DirectionFix = true;
                            break;
                        case 0x1B:           // fo - Fix Direction Off --'
                            DirectionFix = false;
                            break;
                        case 0x1C:           // ts
                            // Speed and frequency steps are clamped to 1..6 and 1..8; UpdateJump's
                            // table lookup needs MoveSpeed in 1..6.
                            MoveSpeed = Mathf.Min(MoveSpeed + 1, 6);
                            break;
                        case 0x1D:           // ts
                            MoveSpeed = Mathf.Max(MoveSpeed - 1, 1);
                            break;
                        case 0x1E:           // tf
                            MoveFrequency = Mathf.Min(MoveFrequency + 1, 8);
                            break;
                        case 0x1F:           // tf
                            MoveFrequency = Mathf.Max(MoveFrequency - 1, 1);
                            break;

                        // -------
                        // Switches

                        case 0x20:
                            // Map triggers are rechecked right after the switch changes, while the
                            // route is still running.
                            MainData.SetSwitch(command.AdditionalParameter1, true);
                            GameMap.RecheckTriggers();
                            break;
                        case 0x21:
                            MainData.SetSwitch(command.AdditionalParameter1, false);
                            GameMap.RecheckTriggers();
                            break;

                        // ----------
                        // Appearance

                        case 0x22:
                            SetGraphic(command.Parameters, command.AdditionalParameter1, 1);
                            break;
                        case 0x23:
                            // The literal "(OFF)" means no sound; any other name is played with
                            // the command's three extra parameters.
                            if (command.Parameters != "(OFF)")
                            {
                                var sound = new Sound
                                {
                                    name = command.Parameters,
                                    volume = command.AdditionalParameter1,
                                    tempo = command.AdditionalParameter2,
                                    balance = command.AdditionalParameter3
                                };
                                Audio.AudioInterface.PlaySound(sound);
                            }
                            break;
                        // ---------
                        // Extras

                        case 0x24:
                            Through = true;
                            break;
                        case 0x25:
                            Through = false;
                            break;
                        case 0x26:
                            WalkAnimation = false;
                            break;
                        case 0x27:
                            WalkAnimation = true;
                            break;
                        // Transparency goes down by 30 to a floor of 40 (255 to 225, 50 to 40);
                        // the next case raises it by 30 up to 255.
                        case 0x28:
                            // Turn character Transparent 
                            Opacity = Mathf.Max(40, Opacity - 30);
                            break;
                        case 0x29:
                            // Turn character Visible
                            Opacity = Mathf.Min(255, Opacity + 30);
                            break;
                    }

                    // Remembered for MoveTowardsPlayer, which tries moving forward first when the
                    // previous move failed.
                    LastMoveFailed = MoveFailed;
                    if (MoveFailed)
                    {
                        // A skippable route ignores the failure and moves on. Otherwise the loop
                        // stops without advancing currentIndex, so the same command is retried on
                        // a later frame, and the stuck timer grows for overrides until
                        // ForceThrough applies.
                        if (checked_move_route.IsSkippable)
                        {
                            LastMoveFailed = false;
                        }
                        else
                        {
                            if (MoveRouteOverridden)
                            {
                                _moveRouteStuckTime += GameTime.DeltaTime;
                            }
                            break;
                        }
                    }
                    else
                    {
                        _moveRouteStuckTime = 0f;
                    }
                    // A successful or skipped command advances the index. Since a move makes
                    // IsStopping false, the loop then ends with the index already pointing at the
                    // next command.
                    currentIndex++;
                }
                // Reaching the end of a non-repeating override while idle hands control back: the
                // override is cancelled and removed from the map's pending list. Clearing
                // StopCount delays the default route by the idle wait.
                if (currentIndex >= checked_move_route.MoveCommands.Length && IsStopping && WaitCount == 0)       // wait count has something to do with movement too.
                {
                    if (MoveRouteOverridden)
                    {
                        CancelMoveRoute();
                        GameMap.RemovePendingMove(this); // cached for optimization
                        StopCount = 0;
                    }
                }
            }
            // If the override state changed during the call, currentIndex belongs to the route
            // that was being run, which is now the other one. For example, a finished override
            // stores it in MoveRouteIndex even though MoveRouteOverridden is now false.
            if (wasOverriden != MoveRouteOverridden)
            {
                if (MoveRouteOverridden)
                {
                    DefaultMoveRouteIndex = currentIndex;
                }
                else
                {
                    MoveRouteIndex = currentIndex;
                }
            }
            else
            {
                if (MoveRouteOverridden)
                {
                    MoveRouteIndex = currentIndex;
                }
                else
                {
                    DefaultMoveRouteIndex = currentIndex;
                }
            }
        }

        /// <summary>
        /// Turns and steps one tile in dir. With ForceThrough passability is ignored; Skippable and
        /// ForceThrough do not turn the character when the move is blocked; while jumping, only the
        /// jump offset is accumulated.
        /// </summary>
        public void Move(Direction dir, MoveOption option = MoveOption.Normal)
        {
            #region Settings

            // Unit offsets come from the direction names, so diagonals set both dx and dy, for
            // example UpLeft gives (-1, -1).
            var dx = dir == Data.Direction.Right || dir == Data.Direction.UpRight || dir == Data.Direction.DownRight ? 1 : 0;
            dx -= dir == Data.Direction.Left || dir == Data.Direction.DownLeft || dir == Data.Direction.UpLeft ? 1 : 0;
            var dy = dir == Data.Direction.Down || dir == Data.Direction.DownRight || dir == Data.Direction.DownLeft ? 1 : 0;
            dy -= dir == Data.Direction.Up || dir == Data.Direction.UpRight || dir == Data.Direction.UpLeft ? 1 : 0;

            var isDiagonal = (int)dir > 3;

            // Set the "through" attribute if it's currently on forceThrough MoveOption
            var through = Through || option == MoveOption.ForceThrough;

            // While jumping MoveFailed is left as it was, because landing is checked later by
            // BeginJump through IsLandable.
            if (!IsJumping) MoveFailed = !MakeWay(X, Y, (int)dir, through); // Check it if isn't currently jumping

            // Under the Normal option the character faces dir even when blocked, so a failed step
            // still turns it.
            if (!MoveFailed || IsJumping || option == MoveOption.Normal)
            {
                Direction = (int)dir;

                // Direction is updated above regardless of these flags, while the drawn facing is
                // left alone when fixed by flag, animation type or spinning.
                if (!IsDirectionFixed && !DirectionFix && !IsSpinning)
                {
                    if (isDiagonal)
                    {
                        // Diagonal moves show the left (3) or right (1) facing only.
                        SpriteDirection = (dir == Data.Direction.UpLeft || dir == Data.Direction.DownLeft) ? 3 : 1;
                    }
                    else
                    {
                        SpriteDirection = (int)dir;
                    }
                }
            }

            #endregion

            if (IsJumping)
            {
                jump_plus_x += dx;
                jump_plus_y += dy;
                return;
            }

            // See if triggered event is found at position
            var eventAtPosition = CheckEventTriggerTouch(X + dx, Y + dy);

            // CheckEventTriggerTouch is called with the target tile before the failure check, so
            // touch triggers run even when the step is blocked; a true result also stops the step.
            if (MoveFailed || eventAtPosition)
                return;

            // The logical tile changes at once, and RemainingStep 256 drives the drawn slide from
            // the old tile.
            SetPosition(X + dx, Y + dy);
            RemainingStep = 256;

            UpdateMovingStatus();

            StopCount = 0;
            // The idle wait before the next command is 2^(9 - MoveFrequency) frames; for example
            // frequency 3 gives 64 and 7 gives 4, while 8 or more gives 0.
            MaxStopCount = MoveFrequency > 7 ? 0 : (int)Mathf.Pow(2, 9 - MoveFrequency);
        }

        public void MoveForward(MoveOption option = MoveOption.Normal)
        {
            Move((Direction)Direction, option);
        }

        /// <summary>
        /// Random.Range with integers excludes the upper bound, so only codes 0 to 3 are chosen and
        /// random steps are never diagonal.
        /// </summary>
        public void MoveRandom(MoveOption option = MoveOption.Normal)
        {
            Move((Direction)UnityEngine.Random.Range(0, 4), option);
        }

        /// <summary>
        /// dx and dy are this character minus the player, so a positive dx means the player is on
        /// the lower-X side and the step is Left.
        /// </summary>
        public void MoveTowardsPlayer()
        {
            int dx = DistanceXfromPlayer();
            int dy = DistanceYfromPlayer();

            // After a failed move the character first tries its current facing, which can lead it
            // around an obstacle; only if that fails too does it aim at the player.
            if (LastMoveFailed)
            {
                MoveForward();
                if (!MoveFailed) return;
            }

            if (dx == 0 && dy == 0) return;

            // Steps along the larger gap first and tries the other axis only if blocked. Equal
            // gaps go vertical first; for example, dx = 2 and dy = -2 gives Down.
            if (Mathf.Abs(dx) > Mathf.Abs(dy))
            {
                Move(dx > 0 ? Data.Direction.Left : Data.Direction.Right);
                if (MoveFailed && dy != 0)
                {
                    Move(dy > 0 ? Data.Direction.Up : Data.Direction.Down);
                }
            }
            else
            {
                Move(dy > 0 ? Data.Direction.Up : Data.Direction.Down);
                if (MoveFailed && dx != 0)
                {
                    Move(dx > 0 ? Data.Direction.Left : Data.Direction.Right);
                }
            }
        }

        /// <summary>
        /// Mirror of MoveTowardsPlayer without the forward retry: it steps along the larger gap
        /// away from the player and falls back to the other axis when blocked.
        /// </summary>
        public void MoveAwayFromPlayer()
        {
            int dx = DistanceXfromPlayer();
            int dy = DistanceYfromPlayer();
            if (dx == 0 && dy == 0) return;

            if (Mathf.Abs(dx) > Mathf.Abs(dy))
            {
                Move(dx > 0 ? Data.Direction.Right : Data.Direction.Left);
                if (MoveFailed && dy != 0)
                {
                    Move(dy > 0 ? Data.Direction.Down : Data.Direction.Up);
                }
            }
            else
            {
                Move(dy > 0 ? Data.Direction.Down : Data.Direction.Up);
                if (MoveFailed && dx != 0)
                {
                    Move(dx > 0 ? Data.Direction.Right : Data.Direction.Left);
                }
            }
        }

        /// <summary>
        /// Sets both facings, regardless of DirectionFix, and clears MoveFailed. The idle wait is
        /// 2^(8 - MoveFrequency) frames, half that of a step; for example, frequency 3 gives 32.
        /// </summary>
        public void Turn(int dir)
        {
            Direction = dir;
            SpriteDirection = dir;
            MoveFailed = false;

            StopCount = 0;
            MaxStopCount = (int)(MoveFrequency > 7 ? 0f : Mathf.Pow(2, 8 - MoveFrequency));
        }

        /// <summary>
        /// Works from SpriteDirection rather than Direction; for example, 0 turns to 3 and 2 turns
        /// to 1.
        /// </summary>
        public void Turn90DegreesLeft()
        {
            // Rotate without a minus offset so the number rounds around to 3.
            Turn((SpriteDirection + 3) % 4);
        }

        /// <summary>
        /// For example, 3 wraps to 0 and 1 becomes 2.
        /// </summary>
        public void Turn90DegreesRight()
        {
            Turn((SpriteDirection + 1) % 4);
        }

        public void Turn180Degrees()
        {
            Turn((SpriteDirection + 2) % 4);
        }

        public void Turn90DegreesLeftOrRight()
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                Turn90DegreesLeft();
            }
            else
            {
                Turn90DegreesRight();
            }
        }

        /// <summary>
        /// Uses the same sign rules as MoveTowardsPlayer, and ties face vertically; a player on the
        /// same tile gives dy = 0 and Turn(2).
        /// </summary>
        public void TurnTowardPlayer()
        {
            int dx = DistanceXfromPlayer();
            int dy = DistanceYfromPlayer();

            if (Mathf.Abs(dx) > Mathf.Abs(dy))
            {
                Turn(dx > 0 ? 3 : 1);
            }
            else
            {
                Turn(dy > 0 ? 0 : 2);
            }
        }

        protected void TurnAwayFromPlayer()
        {
            int dx = DistanceXfromPlayer();
            int dy = DistanceYfromPlayer();

            if (Mathf.Abs(dx) > Mathf.Abs(dy))
            {
                Turn(dx > 0 ? 1 : 3);
            }
            else
            {
                Turn(dy > 0 ? 2 : 0);
            }
        }

        protected void FaceRandomDirection()
        {
            Turn(UnityEngine.Random.Range(0, 4));
        }

        /// <summary>
        /// Adds 20 frames rather than replacing, so consecutive waits stack and UpdateMoveRoute
        /// stops running commands until they are counted down.
        /// </summary>
        protected void Wait()
        {
            WaitCount += 20;
        }

        /// <summary>
        /// A jump always counts as moving, even after RemainingStep reaches 0, until UpdateJump
        /// clears IsJumping.
        /// </summary>
        protected void UpdateMovingStatus()
        {
            IsMoving = IsJumping || RemainingStep > 0;
        }

        /// <summary>
        /// Entered with current_index on the jump command. It runs the following moves and turns,
        /// which only accumulate jump offsets while IsJumping is set, until the end-jump code. It
        /// then checks the landing tile and starts the 256-unit arc, leaving current_index on the
        /// end code so UpdateMoveRoute's increment passes it.
        /// </summary>
        protected virtual void BeginJump(MoveRoute current_route, ref int current_index)
        {
            jump_x = X;
            jump_y = Y;
            jump_plus_x = 0;
            jump_plus_y = 0;

            IsJumping = true;

            UpdateMovingStatus();

            // Keeps the drawn facing still during the jump while Move still updates Direction; the
            // end-jump code below sets DirectionFix back to false.
            DirectionFix = true;

            var end_jump = false;
            int index;
            // The scan starts at the jump command itself, which has no case here and is passed
            // over.
            for (index = current_index; index < current_route.MoveCommands.Length; index++)
            {
                var command = current_route.MoveCommands[index];
                switch (command.MoveRouteCommand)
                {
                    // Movement
                    case 0x00:
                    case 0x01:
                    case 0x02:
                    case 0x03:
                    case 0x04:
                    case 0x05:
                    case 0x06:
                    case 0x07:
                        Move((Direction)command.MoveRouteCommand, MoveOption.Normal);
                        break;
                    case 0x08:
                        MoveRandom();
                        break;
                    case 0x09:
                        MoveTowardsPlayer();
                        break;
                    case 0x0A:
                        MoveAwayFromPlayer();
                        break;
                    case 0x0B:
                        MoveForward();
                        break;

                    // ---------
                    // Direction
                    case 0x0C:
                        Turn(0);
                        break;
                    case 0x0D:
                        Turn(1);
                        break;
                    case 0x0E:
                        Turn(2);
                        break;
                    case 0x0F:
                        Turn(3);
                        break;
                    case 0x10:
                        Turn90DegreesRight();
                        break;
                    case 0x11:
                        Turn90DegreesLeft();
                        break;
                    case 0x12:
                        Turn180Degrees();
                        break;
                    case 0x13:
                        Turn90DegreesLeftOrRight();
                        break;
                    case 0x14:
                        FaceRandomDirection();
                        break;
                    case 0x15:
                        TurnTowardPlayer();
                        break;
                    case 0x16:
                        TurnAwayFromPlayer();
                        break;
                    case 0x19:
                        EndJump();
                        break;
                }

                // Stops on the end-jump code only after EndJump has run, so JumpingInPlace is
                // recomputed below after EndJump has cleared it.
                if (command.MoveRouteCommand == 0x19)
                {
                    end_jump = true;
                    break;
                }
            }

            // Without an end-jump code the jump is dropped and the index moves to the route's
            // length, so UpdateMoveRoute treats the route as finished.
            if (!end_jump)
            {
                current_index = index;
                IsJumping = false;
                UpdateMovingStatus();
                return;
            }

            var new_x = jump_x + jump_plus_x;
            var new_y = jump_y + jump_plus_y;

            // A jump with no net offset skips the landing check and always succeeds as a jump in
            // place.
            if (jump_plus_x != 0 || jump_plus_y != 0)
            {
                if (!IsLandable(new_x, new_y))
                {
                    MoveFailed = true;

                    IsJumping = false;
                    UpdateMovingStatus();

                    // A blocked landing keeps a non-skippable route on the jump command, so
                    // UpdateMoveRoute stops and retries it; a skippable route is left on the end
                    // code and moves past it.
                    current_index = current_route.IsSkippable ? index : current_index; // Found something to jump into
                    return;
                }
            }

            // Compared before SetPosition moves the character, while X and Y still hold the start
            // tile.
            JumpingInPlace = X == new_x && Y == new_y;

            SetPosition(new_x, new_y);

            current_index = index;

            // ScreenY, RealX and RealY use this countdown to draw the arc and the slide from
            // jump_x/jump_y to the landing tile.
            RemainingStep = 256;
            UpdateMovingStatus();

            StopCount = 0;
            MaxStopCount = MoveFrequency > 7 ? 0 : (int)Mathf.Pow(2, 9 - MoveFrequency);

            MoveFailed = false;
        }

        /// <summary>
        /// Only clears the flags; the landing itself is done by BeginJump and the arc finishes in
        /// UpdateJump.
        /// </summary>
        protected void EndJump()
        {
            JumpingInPlace = false;
            DirectionFix = false;
        }

        /// <summary>
        /// Positive when this character has the larger X; the Y version below works the same way.
        /// </summary>
        public int DistanceXfromPlayer()
        {
            return X - MainData.GamePlayer.X;
        }

        public int DistanceYfromPlayer()
        {
            return Y - MainData.GamePlayer.Y;
        }

        /// <summary>
        /// Replaces any running override with moveRoute from its first command. Removing from the
        /// map's pending list first keeps the character from being added twice.
        /// </summary>
        public void SetMoveRouteOverride(MoveRoute moveRoute, int moveFrequency)
        {
            GameMap.RemovePendingMove(this); // cached for optimization
            // An empty route just cancels, which restores the default frequency and leaves the
            // character off the pending list.
            if (moveRoute.MoveCommands.Length == 0)
            {
                CancelMoveRoute();
                return;
            }

            GameMap.AddPendingMove(this); // cached for optimization
            // Saved before the new frequency is applied so CancelMoveRoute can restore it when the
            // route ends.
            DefaultMoveRouteMoveFrequency = MoveFrequency;
            MoveRoute = moveRoute;
            MoveRouteIndex = 0;
            MoveRouteOverridden = true;
            MoveRouteRepeated = false;
            MoveFrequency = moveFrequency;
            WaitCount = 0;
            // With MaxStopCount 0 and WaitCount 0, UpdateLogic runs the first command on the next
            // update without an idle wait.
            MaxStopCount = 0;
            LastMoveFailed = false;
        }

        /// <summary>
        /// UpdateMoveRoute then uses DefaultMoveRoute from DefaultMoveRouteIndex; MoveRoute and
        /// MoveRouteIndex are kept.
        /// </summary>
        public virtual void CancelMoveRoute()
        {
            MoveRouteOverridden = false;
            MoveFrequency = DefaultMoveRouteMoveFrequency;
        }

        public virtual bool IsInPosition(int x, int y)
        {
            // Part of Character
            return X == x && Y == y;
        }

        #endregion

        /// <summary>
        /// These read AnimationType: 2, 3 and 4 fix the facing, 1 and 3 animate while standing, 5
        /// spins; IsAnimated above turns the cycle off for 4.
        /// </summary>
        public bool IsDirectionFixed { get { return AnimationType == 3 || AnimationType == 4 || AnimationType == 2; } }
        public bool IsContinuous { get { return AnimationType == 1 || AnimationType == 3; } }
        public bool IsSpinning { get { return AnimationType == 5; } }

        /// <summary>
        /// Each setter refreshes the sprite, and one more Update runs at the end. A null pattern or
        /// direction keeps the current value.
        /// </summary>
        public void SetGraphic(string name, int index, int? pattern = null, int? direction = null)
        {
            SpriteName = name;
            SpriteIndex = index;
            if (pattern.HasValue) SpritePattern = pattern.Value;
            if (direction.HasValue) SpriteDirection = direction.Value;
            // Clears the tile graphic so the named sprite sheet is used.
            TileId = 0;

            if (Sprite != null)
                Sprite.Update();
        }

        public void Flash(Color color, int duration)
        {
            if (Sprite == null) return;
            Sprite.Flash(color, duration);
        }

        /// <summary>
        /// Swaps each direction with its opposite; any value outside the eight named cases returns
        /// Down.
        /// </summary>
        public Direction ReverseDirection(Direction direction)
        {
            switch (direction)
            {
                case Data.Direction.Down:
                    return Data.Direction.Up;
                case Data.Direction.Up:
                    return Data.Direction.Down;
                case Data.Direction.Left:
                    return Data.Direction.Right;
                case Data.Direction.Right:
                    return Data.Direction.Left;
                case Data.Direction.DownLeft:
                    return Data.Direction.UpRight;
                case Data.Direction.DownRight:
                    return Data.Direction.UpLeft;
                case Data.Direction.UpLeft:
                    return Data.Direction.DownRight;
                case Data.Direction.UpRight:
                    return Data.Direction.DownLeft;
                default:
                    return Data.Direction.Down;
            }
        }

        private void RefreshSprite()
        {
            if (Sprite == null)
                return;

            Sprite.Update();
        }

        /// <summary>
        /// dX and dY give the remaining offset of the current step so ZWeight moves smoothly
        /// between tiles. With a map width of 20 (mw 5120), X = 3, Y = 4, no step, rank 1 and
        /// offset 0 give 768 + 20481 + 1 = 21250.
        /// </summary>
        protected void UpdateZValue()
        {
            int dX = 0, dY = 0;
            if (RemainingStep > 0)
            {
                dX = Direction == 6 || Direction == 3 || Direction == 7 ?
                    -RemainingStep : (Direction == 5 || Direction == 1 || Direction == 4 ? RemainingStep : 0);

                dY = Direction == 6 || Direction == 2 || Direction == 5 ?
                    -RemainingStep : (Direction == 7 || Direction == 0 || Direction == 4 ? RemainingStep : 0);
            }

            // Uses 27 * 256 when no map is loaded, so the weight can still be computed.
            var mw = GameMap == null || GameMap.Map == null ? 27 * 256 : GameMap.Map.Width * 256;

            int calc_x = X * 256 + dX;
            // The vertical offset is scaled from units to the row weight, so half a tile (128)
            // adds half a row; the + 1 is part of every weight.
            int calc_y = Y * mw + (int)(dY / 256f * mw) + 1;
            ZWeight = calc_x + calc_y + ZPositionWithinTile + ZWeightOffset;
        }

        /// <summary>
        /// A route or self movement step runs only when no wait is pending and the idle count has
        /// reached MaxStopCount. WaitCount is decremented after that check, so a wait of 20 frames
        /// blocks commands for 20 calls.
        /// </summary>
        protected virtual void UpdateLogic()
        {
            if ((WaitCount == 0) && StopCount >= MaxStopCount)   // This may interfere with jump moves, but the overridden moves are ok.
            {
                if (MoveRouteOverridden)
                {
                    UpdateMoveRoute();     // RPG::MoveRoute
                }
                else
                {
                    UpdateSelfMovement();  // RPG::EventPage::MoveType
                }
            }
            if (WaitCount > 0)
            {
                WaitCount--;
            }
        }

        /// <summary>
        /// Logic runs before the Z update, so a step started this frame is already in the new
        /// ZWeight.
        /// </summary>
        public void Update()
        {
            UpdateLogic();
            UpdateZValue();
        }

        /// <summary>
        /// Move calls this with the target tile of each step. Returning true stops the step, even
        /// when the map would let it pass.
        /// </summary>
        public abstract bool CheckEventTriggerTouch(int x, int y);
    }
}
