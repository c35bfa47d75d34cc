/*
 * Represents one map event as a moving character. Refresh chooses the highest-numbered page whose
 * conditions hold, and Setup or SetupFromSave apply that page's graphics, movement, trigger and
 * command list. Action, touch and autorun triggers only mark the event as starting and register it
 * with GameMap; UpdateLogic then hands it to the map's main interpreter when that interpreter is
 * idle. Parallel-process pages own a private interpreter that UpdateParallel restarts whenever it
 * finishes, and UpdateParallel also drives base movement. The autonomous movement types use
 * StopCount and MaxStopCount to pace steps. Save data carries position and any running commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Save;
using UnityEngine;
using Random = UnityEngine.Random;
using Event = Assets.Scripts.Data.Event;

namespace Assets.Scripts
{
    public class GameEvent : GameCharacter
    {
        /// <summary>
        /// Recorded on each parallel update while the trigger is not Autorun. CheckEventTriggers
        /// skips an autorun start while GameTime.Time still equals this value, so a page that
        /// became Autorun within the same frame waits for a later frame.
        /// </summary>
        private float _timeAtLastAutorunCheck = -1;
        
        private Trigger _trigger = Trigger.None;
        /// <summary>
        /// True from Start until ClearStarting. While it is true, GameMap holds this event in its
        /// list of events waiting to start.
        /// </summary>
        private bool _starting;
        /// <summary>
        /// True while the main interpreter runs this event. UpdateSelfMovement does nothing while
        /// it is set, and it stays set until a halting pass in UpdateLogic clears it.
        /// </summary>
        private bool _running;
        /// <summary>
        /// Set by StopTalkToHero. The next UpdateLogic clears it together with _running.
        /// </summary>
        private bool _halting;
        private bool _interpreterDisabled;
        /// <summary>
        /// Lets UpdateParallel run the private interpreter even when _interpreterDisabled is set.
        /// </summary>
        private bool _forceRunInterpreter;
        private bool _interpreterStartedByActionButton;
        
        private GameInterpreter _interpreter;

        /// <summary>
        /// Guards UpdateParallel against re-entry while it is already running for this event.
        /// </summary>
        private bool _currentlyUpdating;
        
        public bool Active = true;
        public bool InterpreterRunning => _interpreter is { IsRunning: true };
        
        private Event _event;
        private EventPage _page;

        public string Name;

        public void SetActive(bool value)
        {
            // Deactivating a starting event also withdraws its GameMap registration, so an
            // inactive event is never handed to the main interpreter.
            if (_starting && !value)
                ClearStarting();
            Active = value;
            Visible = value;
        }

        public override bool Through
        {
            // An event with no active page can always be walked through, whatever the base
            // setting.
            get => _page == null || base.Through;
            set => base.Through = value;
        }

        public Event Event => _event;

        public bool Starting => _starting;

        public bool WasStartedByDecisionKey => _interpreterStartedByActionButton;

        public List<EventCommand> List { get; private set; }

        public bool AutorunInBattle => _trigger == Trigger.ParallelProcess;

        public bool AutorunBeforeBattleFadeIn => _trigger == Trigger.Autorun;
        
        public bool IsTouchTrigger => _trigger is Trigger.PlayerTouch or Trigger.EventTouch;
        
        public float TouchTriggerCooldownSeconds { get; set; }

        /// <summary>
        /// Number of autorun checks to skip. SetAutorunDelay sets it to one, and CheckEventTriggers
        /// counts it down before any autorun start.
        /// </summary>
        private int _autorunDelay;
        
        public GameEvent(GameMap gameMap, GameScreen screen, int mapId, Event ev, bool interpreterDisabled = false, bool immediatelyCalculateZWeight = false)
            : base(gameMap, screen)
        {
            _interpreterDisabled = interpreterDisabled;
            _event = ev;
            Id = ev.Id;
            MapId = mapId;

            // Placed on the map tile given by the event data before Refresh picks a page.
            MoveTo(ev.TileX, ev.TileY);

            Refresh(loadedFromSave: false);
            
            if (immediatelyCalculateZWeight)
                UpdateZValue();
        }

        public GameEvent(GameMap gameMap, GameScreen screen, int mapId, Event ev, EventSaveData data, bool interpreterDisabled = false)
            : base(gameMap, screen)
        {
            _event = ev;
            Id = ev.Id;
            Active = data.Active;
            _interpreterDisabled = interpreterDisabled;

            // Position and character state come from the save, so the MoveTo that follows uses the
            // restored X and Y.
            LoadSaveData(data);

            MoveTo(X, Y);

            // The saved running commands are restored before Refresh, and SetupFromSave only
            // creates an interpreter when none exists, so this restored one survives.
            if (data.RunningEvents is {Length: > 0})
            {
                _interpreter = new GameInterpreter(screen, 0, false);
                _interpreter.SetupFromSave(data.RunningEvents, mapId, listIndex: 0);
            }
            
            Refresh(loadedFromSave: true);
            UpdateZValue();
        }

        public EventSaveData GetSaveData()
        {
            var saveData = new EventSaveData
            {
                Id = Id,
                Active = Active,
                RunningEvents = _interpreter != null ? _interpreter.GetSaveData() : new RunningEventSaveData[0]
            };

            PopulateSaveData(saveData);
            return saveData;
        }

        public bool CanBeTriggeredBy(Trigger trigger)
        {
            if (_interpreterDisabled)
                return false;
            
            // The trigger must match. Touch triggers also need their cooldown to have run out,
            // while every other trigger ignores the cooldown.
            return _trigger == trigger && (TouchTriggerCooldownSeconds <= 0 || (_trigger != Trigger.EventTouch && _trigger != Trigger.PlayerTouch));
        }

        public void ClearStarting()
        {
            _starting = false;
            _interpreterStartedByActionButton = false;
            GameMap.UnregisterEventStarting(this);
        }

        private void Setup(EventPage newPage)
        {
            // Captured before _page is overwritten. They decide below whether the page's sprite
            // direction replaces the current facing.
            var pageIsNull = _page == null;
            var oldPage = _page;
            _page = newPage;

            // Any private interpreter from the previous page is dropped. It is only cleared when a
            // new page exists, and it is recreated below only for parallel pages.
            if (_interpreter != null)
            {
                if (_page != null)
                    _interpreter.Clear();
                _interpreter = null;
            }

            if (_page == null)
            {
                TileId = 0;
                SpriteName = string.Empty;
                SpriteIndex = 0;
                Direction = (int) Data.Direction.Down;
                _trigger = Trigger.None;
                List.Clear();
                return;
            }

            // Only the three Birds sprite sets may leave the map bounds, and even then not with
            // sprite index 5 or 6.
            CanMoveOutsideMapBounds = _page.SpriteIndex != 5 && _page.SpriteIndex != 6 && (_page.SpriteName == "Birds" || _page.SpriteName == "Birds2" || _page.SpriteName == "Birds3");
            
            SpriteName = _page.SpriteName;
            SpriteIndex = _page.SpriteIndex;
            AnimeCount = 0;

            // A page without a sprite name draws a tile, taking the tile id from SpriteIndex.
            // Otherwise TileId is 0.
            TileId = string.IsNullOrEmpty(_page.SpriteName) ? _page.SpriteIndex : 0;
            
            // Animation type 0 forces sprite pattern 1. Other types keep the page's pattern.
            SpritePattern = _page.AnimationType == 0 ? 1 : _page.SpritePattern;
            MoveType = _page.MoveType;
            MoveSpeed = _page.MoveSpeed;
            MoveFrequency = _page.MoveFrequency;
            // A lower frequency gives a longer pause. For example, frequency 3 gives 2^(8-3) = 32,
            // and any frequency above 7 gives 0.
            MaxStopCount = MoveFrequency > 7 ? 0 : (int) Mathf.Pow(2, 8 - MoveFrequency);
            DefaultMoveRouteMoveFrequency = _page.MoveFrequency;
            DefaultMoveRoute = _page.MoveRoute;
            DefaultMoveRouteIndex = 0;
            
            var spriteDirectionIsSame = oldPage != null && oldPage.SpriteDirection == newPage.SpriteDirection;

            AnimationType = _page.AnimationType;

            // Takes the page's facing on the first page, when the direction differs and the event
            // is not moving, or when its direction is fixed. In other cases the current facing is
            // kept.
            if (pageIsNull || !spriteDirectionIsSame && !IsMoving || IsDirectionFixed)
            {
                SpriteDirection = _page.SpriteDirection;
                Direction = _page.SpriteDirection;
            }

            // Transparent pages are drawn at half opacity, 128 of 255.
            Opacity = _page.Transparent ? 128 : 255;

            EventLayer = _page.EventLayer;
            
            IsOverlapForbidden = _page.CannotOverlapEvents;
            
            _trigger = _page.Trigger;
            List = _page.EventCommands.ToList();

            // Only parallel-process pages own an interpreter. Other triggers run on the map's main
            // interpreter via Start and UpdateLogic.
            if (_trigger == Trigger.ParallelProcess)
                _interpreter = new GameInterpreter(GameScreen, 0, false);
        }

        /// <summary>
        /// Unlike Setup, keeps the state restored from the save. -1, or an empty sprite name, marks
        /// a value the save did not supply, which then falls back to the page. Direction and
        /// opacity handling differ: facing is left untouched, and the saved interpreter is kept.
        /// </summary>
        private void SetupFromSave(EventPage newPage)
        {
            _page = newPage;
            if (_page == null)
            {
                TileId = 0;
                _trigger = Trigger.None;
                List = new List<EventCommand>();

                _interpreter = null;
                
                return;
            }
            
            CanMoveOutsideMapBounds = _page.SpriteIndex != 5 && _page.SpriteIndex != 6 && (_page.SpriteName == "Birds" || _page.SpriteName == "Birds2" || _page.SpriteName == "Birds3");

            if (MoveFrequency == -1)
                MoveFrequency = newPage.MoveFrequency;

            if (MoveSpeed == -1)
                MoveSpeed = newPage.MoveSpeed;
            
            if (String.IsNullOrEmpty(SpriteName))
                SpriteName = newPage.SpriteName;

            if (SpriteIndex == -1)
                SpriteIndex = newPage.SpriteIndex;

            TileId = String.IsNullOrEmpty(_page.SpriteName) ? _page.SpriteIndex : 0;
            SpritePattern = _page.SpritePattern;
            MoveType = _page.MoveType;
            DefaultMoveRoute = _page.MoveRoute;
            AnimationType = _page.AnimationType;

            _trigger = _page.Trigger;
            List = _page.EventCommands.ToList();

            Opacity = _page.Transparent ? 128 : 255;

            if (_interpreter == null && _trigger == Trigger.ParallelProcess)
                _interpreter = new GameInterpreter(GameScreen, 0, false);
        }

        public void Refresh(bool loadedFromSave = false)
        {
            if (!Active)
            {
                if (loadedFromSave)
                    Visible = false;
                
                return;
            }
            
            EventPage newPage = null;
            // Scans from the last page down, so the highest-numbered page whose conditions hold
            // wins.
            for (var i = _event.EventPages.Length - 1; i >= 0; i--)
            {
                if(!AreConditionsMet(_event.EventPages[i])) continue;
                
                newPage = _event.EventPages[i];
                break;
            }

            if (newPage == null)
                Visible = false;

            if (loadedFromSave)
            {
                SetupFromSave(newPage);
                return;
            }
            
            // Pages are compared by reference. Setup runs only on an actual page change, which
            // also cancels any pending start for the old page.
            if (newPage != _page)
            {
                ClearStarting();
                Visible = true;
                Setup(newPage);
            }
        }
        
        public void SetAutorunDelay()
        {
            _autorunDelay = 1;
        }

        /// <summary>
        /// Every condition the page uses must hold. The variable test fails the page as follows:
        /// operator 0 needs equality, 1 needs at least the value, 2 at most, 3 strictly greater, 4
        /// strictly less, and 5 inequality. For example, operator 1 with value 5 and variable 4
        /// fails. Item conditions pass if the item is held or equipped.
        /// </summary>
        public bool AreConditionsMet(EventPage page)
        {
            if (page.PageConditions.UsesSwitchOne && !MainData.GetSwitch(page.PageConditions.SwitchOneId))
                return false;

            if (page.PageConditions.UsesSwitchTwo && !MainData.GetSwitch(page.PageConditions.SwitchTwoId))
                return false;

            if (page.PageConditions.UsesVariable)
            {
                switch (page.PageConditions.ComparisonOperator)
                {
                    case 0:
                        if (MainData.GetVariable(page.PageConditions.VariableId) != page.PageConditions.VariableValue)
                            return false;
                        break;
                    case 1:
                        if (MainData.GetVariable(page.PageConditions.VariableId) < page.PageConditions.VariableValue)
                            return false;
                        break;
                    case 2:
                        if (MainData.GetVariable(page.PageConditions.VariableId) > page.PageConditions.VariableValue)
                            return false;
                        break;
                    case 3:
                        if (MainData.GetVariable(page.PageConditions.VariableId) <= page.PageConditions.VariableValue)
                            return false;
                        break;
                    case 4:
                        if (MainData.GetVariable(page.PageConditions.VariableId) >= page.PageConditions.VariableValue)
                            return false;
                        break;
                    case 5:
                        if (MainData.GetVariable(page.PageConditions.VariableId) == page.PageConditions.VariableValue)
                            return false;
                        break;
                }
            }

            if (page.PageConditions.UsesItem && (MainData.PlayerData.TotalOfItem(page.PageConditions.ItemId) == 0 && MainData.PlayerData.TotalOfItemEquipped(page.PageConditions.ItemId) == 0))
                return false;

            if (page.PageConditions.UsesActor && !MainData.PlayerData.IsActorInParty(page.PageConditions.ActorId))
                return false;

            return true;
        }

        /// <summary>
        /// Only marks the event and registers it with GameMap, and only once. UpdateLogic later
        /// hands it to the main interpreter. An empty command list, an inactive event or a disabled
        /// interpreter never starts.
        /// </summary>
        public void Start(Trigger trigger)
        {
            if (_starting)
                return;

            if (List.Count <= 0 || !Active || _interpreterDisabled)
                return;

            _starting = true;
            // Records whether the decision key started it, which WasStartedByDecisionKey reports
            // until ClearStarting.
            _interpreterStartedByActionButton = trigger == Trigger.ActionButton;
            GameMap.RegisterEventStarting(this);
        }

        public void StartTalkToHero()
        {
            if (!IsDirectionFixed && !DirectionFix)
            {
                // Direction is put back after turning, so the logical direction is unchanged while
                // talking. StopTalkToHero later copies Direction back into SpriteDirection.
                var oldDirection = Direction;
                TurnTowardPlayer();
                Direction = oldDirection;
            }
        }

        public void StopTalkToHero()
        {
            if (!IsDirectionFixed && !DirectionFix)
            {
                SpriteDirection = Direction;
                UpdateSelfMovement();
            }

            _halting = true;
        }

        public void CheckEventTriggers()
        {
            if (_interpreterDisabled)
                return;

            // An autorun page keeps trying to start unless the main interpreter is already running
            // this very event.
            if (_trigger == Trigger.Autorun && (!GameMap.Interpreter.IsRunning || GameMap.Interpreter.GameEventRunning != this))
            {
                if (_autorunDelay > 0)
                {
                    _autorunDelay--;
                    return;
                }
                
                if (GameTime.Time == _timeAtLastAutorunCheck)
                    return;
                
                Start(Trigger.Autorun);
            }
            
            if (_trigger == Trigger.EventTouch)
                CheckEventTriggerTouch(X, Y);
        }

        public override bool CheckEventTriggerTouch(int x, int y)
        {
            if (_interpreterDisabled)
                return false;

            if (GameMap.Interpreter.IsRunning)
                return false;

            if (_trigger == Trigger.EventTouch && !IsJumping)
            {
                // A player standing on the event's own tile while the event shares the character
                // layer does not trigger it.
                if (MainData.GamePlayer.IsInPosition(X, Y) && EventLayer == EventLayer.SameAsCharacters)
                    return false;

                if (MainData.GamePlayer.IsInPosition(x, y) && !MainData.GamePlayer.HasActiveMoveRoute)
                {
                    // When the player cannot trigger events, the result reports whether the
                    // player's animation is active, and the event does not start.
                    if (!MainData.GamePlayer.CanTriggerEvents)
                        return MainData.GamePlayer.AnimationActive;
                    
                    Start(Trigger.EventTouch);
                    return true;
                }
            }
            return false;
        }

        public override void UpdateSelfMovement()
        {
            // No self-movement while the main interpreter runs this event or while the previous
            // step is still under way.
            if (_running || !IsStopping)
                return;
            
            // Other events freeze while a message blocks them and the main interpreter is running
            // in a mode that halts events.
            if (GameMessage.AllowOtherEventsToMove == false && GameMap.Interpreter != null && GameMap.Interpreter.IsRunning && !GameMap.Interpreter.DoesNotHaltEvents)
                return;

            switch (MoveType)
            {
                case Data.MoveType.Random:
                    MoveTypeRandom();
                    break;
                case Data.MoveType.Vertical:
                    MoveTypeCycleUpDown();
                    break;
                case Data.MoveType.Horizontal:
                    MoveTypeCycleLeftRight();
                    break;
                case Data.MoveType.ApproachPlayer:
                    MoveTypeTowardsPlayer();
                    break;
                case Data.MoveType.AwayFromPlayer:
                    MoveTypeAwayFromPlayer();
                    break;
                case Data.MoveType.Custom:
                    UpdateMoveRoute();
                    break;
            }
        }

        public void MoveTypeRandom()
        {
            var oldDir = Direction;
            // Random.Range with integers excludes the maximum, so this is 0 to 5. One in six
            // shortens the wait, one in six steps forward, and four in six take a random step.
            switch (Random.Range(0, 6))
            {
                case 0:
                    // Removes a random part of the current wait, from 0 up to all of it, never
                    // going below zero.
                    StopCount -= Random.Range(0, StopCount + 1);
                    if (StopCount < 0)
                        StopCount = 0;
                    return;
                case 1:
                    MoveForward(MoveOption.Normal);
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                    MoveRandom();
                    break;
            }

            // A blocked step restores the previous facing, unless the event is starting, so it
            // does not visibly turn toward a wall.
            if (MoveFailed && !_starting)
            {
                Direction = oldDir;
                if (!IsDirectionFixed && !DirectionFix)
                    SpriteDirection = oldDir;
            }
            else
            {
                // Integer division followed by a factor of 3 to 6. For example, 32 becomes 6, then
                // 18 to 36, so the next pause varies.
                MaxStopCount = (MaxStopCount / 5) * Random.Range(3, 7);
            }
        }

        public void MoveTypeCycle(Data.Direction defaultDir)
        {
            // Uses 2^(9-freq), double the value Setup computes. For example, frequency 3 gives 64,
            // and above 7 it gives 0.
            MaxStopCount = MoveFrequency > 7 ? 0 : 1 << (9 - MoveFrequency);

            if (StopCount < MaxStopCount)
                return;

            var reverseDir = (int)ReverseDirection(defaultDir);
            var curDir = Direction;
            
            // Facing off the cycle's axis snaps back to the default direction. Facing either way
            // along the axis is kept.
            if (curDir != (int)defaultDir && curDir != reverseDir)
                curDir = (int)defaultDir;

            Move((Data.Direction)curDir, MoveOption.IgnoreIfCantMove);

            // Blocked long enough: from MaxStopCount+20 the event tries the reverse direction
            // without forcing it, and from MaxStopCount+60 it moves in reverse normally and resets
            // the wait.
            if (MoveFailed && StopCount >= MaxStopCount + 20)
            {
                if (StopCount >= MaxStopCount + 60)
                {
                    Move(ReverseDirection((Data.Direction)curDir), MoveOption.Normal);
                    StopCount = 0;
                }
                else
                {
                    Move(ReverseDirection((Data.Direction)curDir), MoveOption.IgnoreIfCantMove);
                }
            }
        }

        public void MoveTypeCycleLeftRight()
        {
            MoveTypeCycle(Data.Direction.Right);
        }

        public void MoveTypeCycleUpDown()
        {
            MoveTypeCycle(Data.Direction.Down);
        }

        public void MoveTypeTowardsPlayer()
        {
            var sightX = DistanceXfromPlayer();
            var sightY = DistanceYfromPlayer();
            var oldDir = Direction;

            // The sum of X and Y distances from the player. At 20 or more the event just wanders,
            // and only closer does it chase in four of six cases.
            if (Mathf.Abs(sightX) + Mathf.Abs(sightY) >= 20)
                MoveRandom();
            else
            {
                switch (Random.Range(0, 6))
                {
                    case 0:
                        MoveRandom();
                        break;
                    case 1:
                        MoveForward(MoveOption.Normal);
                        break;
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        MoveTowardsPlayer();
                        break;
                }
            }

            if (MoveFailed && !_starting)
            {
                // After a long enough blocked wait the counter resets and the new facing is kept
                // instead of being restored.
                if (StopCount >= MaxStopCount + 60)
                {
                    StopCount = 0;
                    return;
                }
                Direction = oldDir;

                if (!IsDirectionFixed && !DirectionFix)
                    SpriteDirection = oldDir;
            }
        }

        public void MoveTypeAwayFromPlayer()
        {
            var sightX = DistanceXfromPlayer();
            var sightY = DistanceYfromPlayer();
            var oldDir = Direction;

            // Same rule as MoveTypeTowardsPlayer, fleeing instead of chasing when closer than 20.
            if (Mathf.Abs(sightX) + Mathf.Abs(sightY) >= 20)
                MoveRandom();
            else
            {
                switch (Random.Range(0, 6))
                {
                    case 0:
                        MoveRandom();
                        break;
                    case 1:
                        MoveForward(MoveOption.Normal);
                        break;
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        MoveAwayFromPlayer();
                        break;
                }
            }

            if (MoveFailed && !_starting)
            {
                if (StopCount >= MaxStopCount + 60)
                {
                    StopCount = 0;
                    return;
                }
                Direction = oldDir;

                if (!IsDirectionFixed && !DirectionFix)
                    SpriteDirection = oldDir;
            }
        }
        
        /// <summary>
        /// Empties the command arrays on the event data itself, so later Refresh or Setup calls
        /// also get empty lists, and Start then refuses to run.
        /// </summary>
        public void ClearEventCommands()
        {
            if (_event != null)
            {
                for (var i = 0; i < _event.EventPages.Length; i++)
                    _event.EventPages[i].EventCommands = new EventCommand[0];
            }

            if (_interpreter != null)
                _interpreter.Clear();

            List = new List<EventCommand>();
        }

        /// <summary>
        /// Runs this event's commands immediately on its own interpreter, marked as the main
        /// interpreter. It sets _forceRunInterpreter so UpdateParallel keeps ticking it even when
        /// the interpreter is disabled.
        /// </summary>
        public void ForceRunInterpreter()
        {
            _forceRunInterpreter = true;
            if (_interpreter == null)
                _interpreter = new GameInterpreter(GameScreen, 0, true);
            _interpreter.IsMainInterpreter = true;
            _interpreter.Setup(this, MapId);
            _interpreter.Update();
            _running = true;
        }

        protected override void UpdateLogic()
        {
            if (!Active || _page == null)
                return;

            UpdateSprite();

            // Hands a starting event to the main interpreter only when that interpreter is idle,
            // the world scene is active and no teleport is under way.
            if (_starting && GameMap.Interpreter != null && !GameMap.Interpreter.IsRunning && GameScene.CurrentSceneType == GameSceneType.World && !SceneMap.Instance.PlayerTeleporting)
            {
                GameMap.Interpreter.Setup(this, MapId);
                GameMap.Interpreter.Update();
                _running = true;
            }

            // The halt requested by StopTalkToHero releases _running, so self-movement can resume.
            if (_halting)
            {
                _running = false;
                _halting = false;
            }
        }
        
        public void UpdateParallel(bool parallelUpdate)
        {
            // The cooldown and the autorun timestamp update even for inactive or pageless events,
            // before the guard below.
            if (TouchTriggerCooldownSeconds > 0)
                TouchTriggerCooldownSeconds -= GameTime.DeltaTime;

            if (_trigger != Trigger.Autorun)
                _timeAtLastAutorunCheck = GameTime.Time;
            
            if (!Active || _page == null || _currentlyUpdating)
                return;

            _currentlyUpdating = true;
            if (_interpreter != null)
            {
                if (!_interpreterDisabled || _forceRunInterpreter)
                {
                    // A parallel interpreter that finished is set up again, so the page's commands
                    // loop on every frame it is idle.
                    if (!_interpreter.IsRunning)
                        _interpreter.Setup(this, MapId);
                    _interpreter.Update();
                }
            }

            // Z ordering is recomputed only when the caller asks for it.
            if (parallelUpdate)
                UpdateZValue();

            base.UpdateLogic();
            _currentlyUpdating = false;
        }

        public EventPage GetPage(int page)
        {
            // An index past the last page yields null instead of throwing.
            return page < _event.EventPages.Length ? _event.EventPages[page] : null;
        }

        public EventPage GetActivePage()
        {
            return _page;
        }
    }
}
