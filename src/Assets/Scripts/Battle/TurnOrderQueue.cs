/*
 * Keeps a battle's turn order as two battler lists, the current round and a projected next round,
 * and keeps a row of sprite icons in step with each, matched by index. Callers ask for visual
 * changes through QueueAnimation. UpdateAnimationQueue decides which pending requests may start,
 * and RunAnimation turns each one into TurnIconAnimator instances. The callbacks of those
 * animators change the battler lists and then rebuild the icon rows. Initialize must run after
 * construction before the queue holds any turns, Update must run every frame to advance animations
 * and the floating head icon, and Dispose releases the sprites that were created.
 */
namespace Assets.Scripts.Battle
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Assets.Scripts.Config;
    using Assets.Scripts.Graphics;
    using Assets.Scripts.UI.Controls.Battle;

    /// <summary>
    /// Icon positions are worked out in pixels and divided by 16 to get world units, so 216 pixels
    /// becomes the 13.5 baseline row that both rebuild methods use.
    /// </summary>
    public class TurnOrderQueue
    {
        private const float NEXT_ROUND_ICON_MOVE_TIME = 0.3f;

        private const float CURRENT_ROUND_ICON_SLIDE_DURATION = 0.2f;
        private const float CURRENT_ROUND_ICON_REPOSITION_SLIDE_DURATION = 0.3f;
        private const float NEXT_ROUND_ICON_SLIDE_DURATION = 0.2f;
        private const float NEXT_ROUND_ICON_REPOSITION_SLIDE_DURATION = 0.3f;
        private const float DEAD_ICON_FADE_TIME = 1f;

        /// <summary>
        /// The head icon moves one pixel (1/16 unit) each time the interval elapses, and it
        /// reverses after TURN_ICON_FLOAT_DISTANCE steps: with 3 steps at 0.2 of GameTime.DeltaTime
        /// each, it rises 3 pixels, falls 3, and repeats every 1.2.
        /// </summary>
        private bool _turnIconMovingUp;
        private float _turnIconRemainingDistance;
        private const int TURN_ICON_FLOAT_DISTANCE = 3;
        private float _turnIconTimeUntilNextMovement;
        private float TURN_ICON_FLOAT_MOVEMENT_INTERVAL = 0.2f;

        private const int TURN_QUEUE_MAX_LENGTH = 9;
        private const int TURN_ICON_WIDTH = 18;
        private const int TURN_ICON_HEIGHT = 18;

        private GameObject _background;
        private GameObject _turnOrderBar;

        /// <summary>
        /// Both rounds are recomputed from this pool, which is a private copy of the constructor's
        /// list that only AddBattler extends.
        /// </summary>
        private List<Battler> _allBattlers;
        private List<Battler> _currentRoundTurnOrder;
        /// <summary>
        /// Each icon list must match its battler list index for index, because the gap-filling
        /// slides look up icon i for battler i.
        /// </summary>
        private List<TurnOrderIcon> _currentRoundTurnOrderIcons;
        private List<Battler> _nextRoundTurnOrder;
        private List<TurnOrderIcon> _nextRoundTurnOrderIcons;

        private List<TurnIconAnimator> _activeAnimations;
        /// <summary>
        /// Pending requests hold at most one entry per battler and are kept sorted ascending by
        /// TurnAnimationType, so lower enum values are offered a start first.
        /// </summary>
        private List<PendingTurnQueueAnimation> _queuedAnimations;
        /// <summary>
        /// Gap-filling follow-ups that RunAnimation creates go here instead of straight into
        /// _queuedAnimations, because UpdateAnimationQueue is enumerating that list with foreach
        /// when RunAnimation runs, and adding to it then would throw.
        /// </summary>
        private List<PendingTurnQueueAnimation> _deferredPendingAnimations;
        /// <summary>
        /// Battler and type pairs that the next SlideLeftToFillGapsCurrentRound pass must not
        /// slide; each matching entry is removed when it is used.
        /// </summary>
        private List<PendingTurnQueueAnimation> _animationsToSkip;

        private bool _visible;

        #region Public Properties

        /// <summary>
        /// Returns null once the current round is empty, for example between the last turn and
        /// EndRound's swap.
        /// </summary>
        public Battler CurrentTurn
        {
            get
            {
                if (_currentRoundTurnOrder.Count > 0)
                    return _currentRoundTurnOrder[0];
                else
                    return null;
            }
        }

        public int TurnsLeftInRound { get { return _currentRoundTurnOrder.Count; } }

        public bool IsCurrentRoundOver { get { return _currentRoundTurnOrder.Count == 0; } }

        /// <summary>
        /// Gates UpdateFloatingIcon; Initialize turns it on.
        /// </summary>
        public bool EnableCurrentTurnFloatingAnimation { get; set; }

        /// <summary>
        /// Counts only started animators; a request that is still queued does not make this true.
        /// </summary>
        public bool IsAnimating { get { return _activeAnimations.Count > 0; } }

        public bool Visible
        {
            get
            {
                return _visible;
            }

            // The rebuild methods read _visible when they activate icons, so icons created later
            // take the same state.
            set
            {
                _visible = value;
                _background.SetActive(value);
                _turnOrderBar.SetActive(value);
                
                foreach (TurnOrderIcon turnOrderIcon in _currentRoundTurnOrderIcons)
                {
                    turnOrderIcon.GameObject.SetActive(value);
                }

                foreach (TurnOrderIcon turnOrderIcon in _nextRoundTurnOrderIcons)
                {
                    turnOrderIcon.GameObject.SetActive(value);
                }
            }
        }

        #endregion

        /// <summary>
        /// Initializes the turn order queue.
        /// </summary>
        public TurnOrderQueue(IList<Battler> allBattlers)
        {
            _visible = true;

            // The bar's sorting order of 30101 puts it above the 30100 background, and both icon
            // rows take their sorting orders from the bar's.
            _turnOrderBar = SpriteUtility.CreateSprite(GameScreen.MinScreenX, 0,
                ResourceUtility.LoadTexture("Picture", "Turn Order Bar"),
                null,
                30101,
                "Turn Order Icons");

            _background = SpriteUtility.CreateSprite(GameScreen.MinScreenX, 0,
                ResourceUtility.LoadTexture("Menus", "TurnQueueBackground"),
                null,
                30100,
                "Turn Order Background");

            _currentRoundTurnOrderIcons = new List<TurnOrderIcon>();
            _nextRoundTurnOrderIcons = new List<TurnOrderIcon>();

            _activeAnimations = new List<TurnIconAnimator>();
            _queuedAnimations = new List<PendingTurnQueueAnimation>();
            _deferredPendingAnimations = new List<PendingTurnQueueAnimation>();
            _animationsToSkip = new List<PendingTurnQueueAnimation>();

            _turnIconMovingUp = true;
            _turnIconRemainingDistance = TURN_ICON_FLOAT_DISTANCE;
            _turnIconTimeUntilNextMovement = TURN_ICON_FLOAT_MOVEMENT_INTERVAL;

            // Both rounds start empty; Initialize fills them.
            _allBattlers = new List<Battler>(allBattlers);

            _currentRoundTurnOrder = new List<Battler>();
            _nextRoundTurnOrder = new List<Battler>();
        }

        public void Initialize()
        {
            // The current round ignores ExcludeTurnNextRound; only the projected next round
            // applies it.
            _currentRoundTurnOrder.AddRange(GetBattlersInSpeedOrder(false));
            // The current round must be built before RepopulateNextRound, because the lacks-turn
            // flag for the next round checks whether the battler is in _currentRoundTurnOrder.
            UpdateCurrentRoundQueueDisplay();

            RepopulateNextRound();

            EnableCurrentTurnFloatingAnimation = true;
        }

        /// <summary>
        /// Positions come from GameScreen.MinScreenX and, for the next round,
        /// CustomSettings.CurrentAspectRatio, so both must already hold the new ratio's values when
        /// this runs.
        /// </summary>
        public void SetAspectRatio(AspectRatio aspectRatio)
        {
            // MinScreenX * 16 / 256 equals MinScreenX / 16, so the bar's pixel x turns into world
            // units; for example, -32 pixels becomes -2.
            _turnOrderBar.transform.position = new Vector3(((float)GameScreen.MinScreenX) * 16f / 256f, _turnOrderBar.transform.position.y, 1f);

            for (int i = 0; i < _currentRoundTurnOrderIcons.Count; i++)
            {
                _currentRoundTurnOrderIcons[i].GameObject.transform.position = new Vector3(GetCurrentRoundIconPositionX(i) / 16f, 13.5f);
            }

            for (int i = 0; i < _nextRoundTurnOrderIcons.Count; i++)
            {
                _nextRoundTurnOrderIcons[i].GameObject.transform.position = new Vector3(GetNextRoundIconPositionX(i) / 16f, 13.5f);
            }
        }

        /// <summary>
        /// A null battler is ignored. A second request for a battler that is already queued keeps
        /// whichever type has the lower enum value and does not re-run the queue.
        /// </summary>
        public void QueueAnimation(TurnAnimationType turnAnimationType, Battler battler)
        {
            if (battler == null)
                return;

            PendingTurnQueueAnimation pendingTurnQueueAnimation = _queuedAnimations.FirstOrDefault(x => ReferenceEquals(x.Battler, battler));
            if (pendingTurnQueueAnimation != null)
            {
                if (turnAnimationType < pendingTurnQueueAnimation.TurnAnimationType)
                {
                    pendingTurnQueueAnimation.TurnAnimationType = turnAnimationType;
                }
            }
            else
            {
                _queuedAnimations.Add(new PendingTurnQueueAnimation(turnAnimationType, battler));

                // OrderBy is a stable sort, so requests of the same type keep the order in which
                // they were made.
                _queuedAnimations = _queuedAnimations.OrderBy(x => x.TurnAnimationType).ToList();

                UpdateAnimationQueue(); 
            }
        }

        /// <summary>
        /// Finds the battler's icon in each row by Owner, creates animators for the requested type,
        /// and queues gap-filling follow-ups for any row the battler's icon is leaving.
        /// </summary>
        private void RunAnimation(PendingTurnQueueAnimation animation)
        {
            bool addDeletionQueueAnimationsForCurrentRound = false;
            bool addDeletionQueueAnimationsForNextRound = false;

            TurnOrderIcon currentRoundTurnOrderIconDeath = GetCurrentRoundIconForBattler(animation.Battler);
            TurnOrderIcon nextRoundTurnOrderIconDeath = GetNextRoundIconForBattler(animation.Battler);

            // The icon fades to alpha 0 while sinking from the 13.5 row to 13.125, which is 6
            // pixels down, in both rows where the battler has an icon.
            if (animation.TurnAnimationType == TurnAnimationType.SlideDownAndFadeOut)
            {
                if (currentRoundTurnOrderIconDeath != null)
                {
                    float currentX = currentRoundTurnOrderIconDeath.GameObject.transform.position.x;
                    float currentY = 13.125f;
                    _activeAnimations.Add(new TurnIconAnimator(currentRoundTurnOrderIconDeath, new Vector2(currentX, currentY), new Color(1f, 1f, 1f, 0f), DEAD_ICON_FADE_TIME, animation.TurnAnimationType, animation.Battler, delegate()
                    {
                        // If another battler's fade is still running, the rebuild is skipped so
                        // that icon is not snapped back into place mid-fade; a later fade's
                        // callback does the rebuild instead.
                        _currentRoundTurnOrder.Remove(animation.Battler);
                        if (_activeAnimations.Any(x => !ReferenceEquals(x.Battler, animation.Battler) && x.TurnAnimationType == TurnAnimationType.SlideDownAndFadeOut))
                        {
                            //Currently animating another battler's death
                            return;
                        }
                        UpdateCurrentRoundQueueDisplay();
                    }));
                }

                if (nextRoundTurnOrderIconDeath != null)
                {
                    float currentX = nextRoundTurnOrderIconDeath.GameObject.transform.position.x;
                    float currentY = 13.125f;
                    _activeAnimations.Add(new TurnIconAnimator(nextRoundTurnOrderIconDeath, new Vector2(currentX, currentY), new Color(1f, 1f, 1f, 0f), DEAD_ICON_FADE_TIME, animation.TurnAnimationType, animation.Battler, delegate()
                    {
                        // The battler is removed first, so if another fade is still running, the
                        // RepopulateNextRound that later runs sees both removals.
                        _nextRoundTurnOrder.Remove(animation.Battler);

                        if (_activeAnimations.Any(x => !ReferenceEquals(x.Battler, animation.Battler) && x.TurnAnimationType == TurnAnimationType.SlideDownAndFadeOut))
                        {
                            //Currently animating another battler's death
                            return;
                        }
                        RepopulateNextRound();
                    }));
                }

                // Gap filling is queued only for the rows that actually had an icon for this
                // battler.
                addDeletionQueueAnimationsForCurrentRound = currentRoundTurnOrderIconDeath != null;
                addDeletionQueueAnimationsForNextRound = nextRoundTurnOrderIconDeath != null;
            }
            else if (animation.TurnAnimationType == TurnAnimationType.MoveToEndOfCurrentRound)
            {
                if (currentRoundTurnOrderIconDeath != null)
                {
                    //Fixes a bug where the next round icon for an animating battler would
                    //By off by a couple of pixels
                    float currentY = 216f / 16f + 0.3125f;
                    currentRoundTurnOrderIconDeath.GameObject.transform.position = new Vector3(currentRoundTurnOrderIconDeath.GameObject.transform.position.x, currentY);
                    _activeAnimations.Add(new TurnIconAnimator(currentRoundTurnOrderIconDeath, new Vector3(GetCurrentRoundIconPositionX(_currentRoundTurnOrderIcons.Count - 1) / 16f, currentY), NEXT_ROUND_ICON_MOVE_TIME, animation.TurnAnimationType, animation.Battler, delegate()
                    {
                        // Removing the battler and adding it again moves it to the end of the
                        // list, matching where its icon has just arrived.
                        _currentRoundTurnOrder.Remove(animation.Battler);
                        _currentRoundTurnOrder.Add(animation.Battler);

                        // While gap-filling slides are still running, the rebuild is left to the
                        // last of them, so their icons are not repositioned underneath them.
                        if (_activeAnimations.Any(x => x.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsCurrentRound))
                        {
                            return;
                        }

                        UpdateCurrentRoundQueueDisplay();
                    }));

                    addDeletionQueueAnimationsForCurrentRound = true;
                    // The gap-filling pass starts at this battler's own index, and this battler is
                    // not dead, so without this entry it would also slide the icon that is already
                    // travelling to the end.
                    _animationsToSkip.Add(new PendingTurnQueueAnimation(TurnAnimationType.SlideLeftToFillGapsCurrentRound, animation.Battler));
                }
            }
            else if (animation.TurnAnimationType == TurnAnimationType.SlideLeftAndRemove)
            {
                if (currentRoundTurnOrderIconDeath != null)
                {
                    // MinScreenX - 18 - 1 puts the icon one pixel beyond its own 18-pixel width to
                    // the left of the screen edge, so it slides fully out of view.
                    float currentX = GameScreen.MinScreenX - 18 - 1;
                    float currentY = currentRoundTurnOrderIconDeath.GameObject.transform.position.y;

                    _activeAnimations.Add(new TurnIconAnimator(currentRoundTurnOrderIconDeath, new Vector2(currentX/16f, currentY), CURRENT_ROUND_ICON_SLIDE_DURATION, animation.TurnAnimationType, animation.Battler, delegate()
                    {
                        _currentRoundTurnOrder.Remove(animation.Battler);

                        if (_activeAnimations.Any(x => x.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsCurrentRound))
                        {
                            return;
                        }

                        UpdateCurrentRoundQueueDisplay();
                    }));

                    addDeletionQueueAnimationsForCurrentRound = currentRoundTurnOrderIconDeath != null;
                }
            }
            else if (animation.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsCurrentRound)
            {
                // Starting at the request's battler, every later battler that is not dead and not
                // listed in _animationsToSkip slides its icon into slot i - 1. For example, with
                // [A, B, C, D] and B dead, C moves to slot 1 and D to slot 2. If the battler is no
                // longer in the list, nothing moves.
                bool pastDyingBattler = false;
                for (int i = 0; i < _currentRoundTurnOrder.Count; i++)
                {
                    if (_currentRoundTurnOrder[i] != null && ReferenceEquals(_currentRoundTurnOrder[i], animation.Battler))
                    {
                        pastDyingBattler = true;
                    }
                    if (pastDyingBattler && !_currentRoundTurnOrder[i].IsDead)
                    {
                        bool skip = false;
                        for (int j = 0; j < _animationsToSkip.Count; j++)
                        {
                            // Only one matching skip entry is used per battler, so a second
                            // request for the same battler is not suppressed by it.
                            if (ReferenceEquals(_animationsToSkip[j].Battler, _currentRoundTurnOrder[i]) && _animationsToSkip[j].TurnAnimationType == animation.TurnAnimationType)
                            {
                                skip = true;
                                _animationsToSkip.RemoveAt(j);
                                break;
                            }
                        }

                        if (!skip)
                        {
                            int newX = GetCurrentRoundIconPositionX(i - 1);
                            float currentY = _currentRoundTurnOrderIcons[i].GameObject.transform.position.y;

                            Battler battler = _currentRoundTurnOrder[i];
                            _activeAnimations.Add(new TurnIconAnimator(_currentRoundTurnOrderIcons[i], new Vector2(newX / 16f, currentY), CURRENT_ROUND_ICON_SLIDE_DURATION, animation.TurnAnimationType, battler, delegate()
                            {
                                // The rebuild waits while any removal slide or another battler's
                                // gap-filling slide is running, so that only the last one to
                                // finish snaps the row into place.
                                if (_activeAnimations.Any(x => x.TurnAnimationType == TurnAnimationType.SlideLeftAndRemove || (!ReferenceEquals(x.Battler, battler) && x.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsCurrentRound)))
                                {
                                    return;
                                }

                                UpdateCurrentRoundQueueDisplay();
                            }));
                        }
                    }
                }
            }
            else if (animation.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsNextRound)
            {
                // No dead or skip checks are made here: from the battler's index onward, every
                // icon moves one 10-pixel slot left, including that battler's own faded icon.
                bool pastDyingBattler = false;
                for (int i = 0; i < _nextRoundTurnOrder.Count; i++)
                {
                    if (_nextRoundTurnOrder[i] != null && ReferenceEquals(_nextRoundTurnOrder[i], animation.Battler))
                    {
                        pastDyingBattler = true;
                    }
                    if (pastDyingBattler)
                    {
                        int newX = GetNextRoundIconPositionX(i - 1);
                        float currentY = _nextRoundTurnOrderIcons[i].GameObject.transform.position.y;

                        Battler battler = _nextRoundTurnOrder[i];
                        _activeAnimations.Add(new TurnIconAnimator(_nextRoundTurnOrderIcons[i], new Vector2(newX / 16f, currentY), NEXT_ROUND_ICON_SLIDE_DURATION, animation.TurnAnimationType, _nextRoundTurnOrder[i], delegate()
                        {
                            // As with the fades, only the last of these slides, when no other
                            // battler's slide is still running, rebuilds the next round.
                            if (_activeAnimations.Any(x => !ReferenceEquals(x.Battler, battler) && x.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsNextRound))
                            {
                                return;
                            }

                            RepopulateNextRound();
                        }));
                    }
                }
            }

            if (addDeletionQueueAnimationsForCurrentRound)
            {
                // The Owner of the icon is the request's battler, because the icon was found by
                // that reference.
                _deferredPendingAnimations.Add(new PendingTurnQueueAnimation(TurnAnimationType.SlideLeftToFillGapsCurrentRound, currentRoundTurnOrderIconDeath.Owner));
            }

            if (addDeletionQueueAnimationsForNextRound)
            {
                _deferredPendingAnimations.Add(new PendingTurnQueueAnimation(TurnAnimationType.SlideLeftToFillGapsNextRound, nextRoundTurnOrderIconDeath.Owner));
            }
        }

        /// <summary>
        /// First-strike battlers come first (descending sort puts true before false), then battlers
        /// that are not dazed, then higher speed, then name. For example, B at speed 5 and not
        /// dazed comes before A at speed 10 and dazed.
        /// </summary>
        private IEnumerable<Battler> GetBattlersInSpeedOrder(bool forNextRound)
        {
            return _allBattlers.Where(x => !x.IsDead && (x.Visible || x.IncludeInTurnOrderWhenInvisible) && (!forNextRound || !x.ExcludeTurnNextRound))
                .OrderByDescending(x => x.FirstStrike)
                .ThenBy(x => x.Dazed)
                .ThenByDescending(x => x.BattlerStats.Speed)
                .ThenBy(x => x.Name);
        }

        private TurnOrderIcon GetCurrentRoundIconForBattler(Battler battler)
        {
            for (int i = 0; i < _currentRoundTurnOrderIcons.Count; i++)
            {
                if (ReferenceEquals(_currentRoundTurnOrderIcons[i].Owner, battler))
                    return _currentRoundTurnOrderIcons[i];
            }
            return null;
        }

        private TurnOrderIcon GetNextRoundIconForBattler(Battler battler)
        {
            for (int i = 0; i < _nextRoundTurnOrderIcons.Count; i++)
            {
                if (ReferenceEquals(_nextRoundTurnOrderIcons[i].Owner, battler))
                    return _nextRoundTurnOrderIcons[i];
            }
            return null;
        }

        /// <summary>
        /// Slot 0 sits 11 pixels in from the left edge and slots are 21 pixels apart, so slot 2 is
        /// at MinScreenX + 53 and slot -1 is at MinScreenX - 10.
        /// </summary>
        private int GetCurrentRoundIconPositionX(int iconPositionInCurrentRoundQueue)
        {
            return GameScreen.MinScreenX + 11 + iconPositionInCurrentRoundQueue * 21;
        }

        /// <summary>
        /// Next-round slots are only 10 pixels apart, so 18-pixel icons overlap. For example, at
        /// 16:9, slot 3 is at MinScreenX + 230 + 30 = MinScreenX + 260.
        /// </summary>
        private int GetNextRoundIconPositionX(int iconPositionInNextRoundQueue)
        {
            int xStart = 220;
            if (CustomSettings.CurrentAspectRatio == AspectRatio.Ratio16x9)
            {
                xStart = 230;
            }
            else if (CustomSettings.CurrentAspectRatio == AspectRatio.Ratio16x10)
            {
                xStart = 225;
            }

            return GameScreen.MinScreenX + xStart + iconPositionInNextRoundQueue * 10;
        }

        /// <summary>
        /// The match is by reference, not by Equals.
        /// </summary>
        public bool CurrentRoundContainsBattler(Battler battler)
        {
            for (int i = 0; i < _currentRoundTurnOrder.Count; i++)
            {
                if (ReferenceEquals(_currentRoundTurnOrder[i], battler))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The current round list is left as it is; the battler shows up only in the projected next
        /// round.
        /// </summary>
        public void AddBattler(Battler battler)
        {
            if (!_allBattlers.Contains(battler))
                _allBattlers.Add(battler);

            RepopulateNextRound();
        }

        public void AddBattlerToNextRound(Battler battler)
        {
            if (!_nextRoundTurnOrder.Contains(battler))
                _nextRoundTurnOrder.Add(battler);

            RepopulateNextRound();
        }

        public void EndRound()
        {
            // Every next-round icon slides to the matching current-round slot at the height of the
            // first icon. When there are no next-round icons, no animator is created, so the lists
            // are left unchanged.
            float currentY = _nextRoundTurnOrderIcons.Count == 0 ? 0f : _nextRoundTurnOrderIcons[0].GameObject.transform.position.y;
            for (int i = 0; i < _nextRoundTurnOrderIcons.Count; i++)
            {
                _activeAnimations.Add(new TurnIconAnimator(_nextRoundTurnOrderIcons[i], new Vector2(GetCurrentRoundIconPositionX(i) / 16f, currentY), NEXT_ROUND_ICON_REPOSITION_SLIDE_DURATION, TurnAnimationType.None, null, delegate()
                {
                    // The callback swaps the rounds only when at most one animator remains in
                    // _activeAnimations, so the next round becomes current just once, after the
                    // slides have finished.
                    if (_activeAnimations.Count <= 1)
                    {
                        _currentRoundTurnOrder.Clear();
                        _currentRoundTurnOrder.AddRange(_nextRoundTurnOrder);
                        UpdateCurrentRoundQueueDisplay();

                        RepopulateNextRound();
                    }
                }));
            }

            // The float resets so that the new head icon starts rising from the baseline.
            _turnIconTimeUntilNextMovement = TURN_ICON_FLOAT_MOVEMENT_INTERVAL;
            _turnIconRemainingDistance = TURN_ICON_FLOAT_DISTANCE;
            _turnIconMovingUp = true;
        }

        /// <summary>
        /// Reuses icons by index, creates any that are missing, and disposes extras from the end,
        /// so the icon count always matches the battler count. It resets the color to undo fades
        /// and puts every icon back on the 216-pixel row.
        /// </summary>
        private void UpdateCurrentRoundQueueDisplay()
        {
            int currentSortingOrder = _turnOrderBar.GetComponent<SpriteRenderer>().sortingOrder + 1;

            for (int i = 0; i < _currentRoundTurnOrder.Count; i++)
            {
                if (i >= _currentRoundTurnOrderIcons.Count)
                {
                    _currentRoundTurnOrderIcons.Add(new TurnOrderIcon(0, 0, currentSortingOrder,
                            _currentRoundTurnOrder[i],
                            _currentRoundTurnOrder[i].TurnIcon,
                            _currentRoundTurnOrder[i].TurnIconRect,
                            _currentRoundTurnOrder[i].TurnIconColor,
                            _turnOrderBar));
                }

                _currentRoundTurnOrderIcons[i].GameObject.GetComponent<SpriteRenderer>().color = Color.white;
                // A dead battler's icon is hidden instead of removed, which keeps the icon and
                // battler indices aligned.
                _currentRoundTurnOrderIcons[i].GameObject.SetActive(_visible && _currentRoundTurnOrder[i] != null && !_currentRoundTurnOrder[i].IsDead);

                bool canAct = true;
                // The lacks-turn marker appears only when CanAct is false because of a status that
                // has CannotAct set.
                if (!_currentRoundTurnOrder[i].CanAct)
                {
                    //Search all statuses to see if we need to show the lacks turn icon
                    for (int j = 0; j < _currentRoundTurnOrder[i].StatusEffects.Count; j++)
                    {
                        if (_currentRoundTurnOrder[i].StatusEffects[j].CannotAct)
                        {
                            canAct = false;
                            break;
                        }
                    }
                }

                _currentRoundTurnOrderIcons[i].SetBattlerAndSprite(_currentRoundTurnOrder[i],
                    _currentRoundTurnOrder[i].TurnIcon,
                    _currentRoundTurnOrder[i].TurnIconRect,
                    _currentRoundTurnOrder[i].TurnIconColor,
                    !canAct);

                float currentX = GetCurrentRoundIconPositionX(i) / 16f;
                float currentY = 216f / 16f;

                _currentRoundTurnOrderIcons[i].GameObject.transform.position = new Vector3(currentX, currentY);
            }

            while (_currentRoundTurnOrderIcons.Count > _currentRoundTurnOrder.Count)
            {
                _currentRoundTurnOrderIcons[_currentRoundTurnOrderIcons.Count - 1].Dispose();
                _currentRoundTurnOrderIcons.RemoveAt(_currentRoundTurnOrderIcons.Count - 1);
            }
        }

        /// <summary>
        /// The next round is rebuilt from the pool each time, so any earlier contents of
        /// _nextRoundTurnOrder are thrown away.
        /// </summary>
        private void RepopulateNextRound()
        {
            _nextRoundTurnOrder.Clear();
            _nextRoundTurnOrder.AddRange(GetBattlersInSpeedOrder(true));

            // Sorting orders start at the bar's order plus 18 and drop by 2 per slot, so earlier
            // icons draw over later overlapping ones; with the bar at 30101, slot 0 gets 30119 and
            // slot 1 gets 30117.
            int initialSortingOrder = _turnOrderBar.GetComponent<SpriteRenderer>().sortingOrder + 18;

            for (int i = 0; i < _nextRoundTurnOrder.Count; i++)
            {
                if (i >= _nextRoundTurnOrderIcons.Count)
                {
                    _nextRoundTurnOrderIcons.Add(new TurnOrderIcon(0, 0, initialSortingOrder - i * 2,
                        _nextRoundTurnOrder[i],
                        _nextRoundTurnOrder[i].TurnIcon,
                        _nextRoundTurnOrder[i].TurnIconRect,
                        _nextRoundTurnOrder[i].TurnIconColor,
                        _turnOrderBar));
                }

                _nextRoundTurnOrderIcons[i].GameObject.GetComponent<SpriteRenderer>().color = Color.white;
                _nextRoundTurnOrderIcons[i].GameObject.SetActive(_visible);

                bool canAct = true;
                if (!_nextRoundTurnOrder[i].CanAct)
                {
                    //Search for a status that lasts long enough to show a lacks-turn icon
                    int longestActionClearingStatusCurrentTurn = 0;
                    for (int j = 0; j < _nextRoundTurnOrder[i].StatusEffects.Count; j++)
                    {
                        if (_nextRoundTurnOrder[i].StatusEffects[j].CannotAct && _nextRoundTurnOrder[i].StatusEffects[j].Duration - _nextRoundTurnOrder[i].StatusEffects[j].TurnsActive > longestActionClearingStatusCurrentTurn)
                        {
                            longestActionClearingStatusCurrentTurn = _nextRoundTurnOrder[i].StatusEffects[j].Duration - _nextRoundTurnOrder[i].StatusEffects[j].TurnsActive;
                        }
                    }
                    // A battler is flagged if it has no turn left in the current round or if a
                    // blocking status has more than one turn remaining. For example, Duration 3
                    // with TurnsActive 1 leaves 2 and is flagged, while Duration 2 with
                    // TurnsActive 1 leaves 1 and is not flagged if the battler is still in the
                    // current round.
                    canAct = _currentRoundTurnOrder.Contains(_nextRoundTurnOrder[i]) && longestActionClearingStatusCurrentTurn <= 1;
                }

                _nextRoundTurnOrderIcons[i].SetBattlerAndSprite(_nextRoundTurnOrder[i],
                    _nextRoundTurnOrder[i].TurnIcon,
                    _nextRoundTurnOrder[i].TurnIconRect,
                    _nextRoundTurnOrder[i].TurnIconColor,
                    !canAct);

                float currentX = GetNextRoundIconPositionX(i) / 16f;
                float currentY = 216f / 16f;

                _nextRoundTurnOrderIcons[i].GameObject.transform.position = new Vector3(currentX, currentY);
            }

            while (_nextRoundTurnOrderIcons.Count > _nextRoundTurnOrder.Count)
            {
                _nextRoundTurnOrderIcons[_nextRoundTurnOrderIcons.Count - 1].Dispose();
                _nextRoundTurnOrderIcons.RemoveAt(_nextRoundTurnOrderIcons.Count - 1);
            }
        }

        /// <summary>
        /// Repositioning is done by a full rebuild, which also recomputes the next round's
        /// membership and order.
        /// </summary>
        public void RecalculateAllNextRoundPositions()
        {
            RepopulateNextRound();
        }

        /// <summary>
        /// Updates the display to reflect the current actual round.
        /// </summary>
        public void RefreshDisplay()
        {
            // The current round is rebuilt first because the next round's lacks-turn check reads
            // it.
            UpdateCurrentRoundQueueDisplay();
            RepopulateNextRound();
        }

        /// <summary>
        /// Highlights are added without clearing earlier ones, so call UnhighlightAll first to have
        /// only one highlighted battler.
        /// </summary>
        public void HighlightBattler(Battler battler)
        {
            for (int i = 0; i < _currentRoundTurnOrderIcons.Count; i++)
            {
                if (ReferenceEquals(_currentRoundTurnOrderIcons[i].Owner, battler))
                    _currentRoundTurnOrderIcons[i].Highlighted = true;
            }

            for (int i = 0; i < _nextRoundTurnOrderIcons.Count; i++)
            {
                if (ReferenceEquals(_nextRoundTurnOrderIcons[i].Owner, battler))
                    _nextRoundTurnOrderIcons[i].Highlighted = true;
            }
        }

        public void UnhighlightAll()
        {
            for (int i = 0; i < _currentRoundTurnOrderIcons.Count; i++)
            {
                _currentRoundTurnOrderIcons[i].Highlighted = false;
            }

            for (int i = 0; i < _nextRoundTurnOrderIcons.Count; i++)
            {
                _nextRoundTurnOrderIcons[i].Highlighted = false;
            }
        }

        public void Update()
        {
            // Animations advance before the float, so the float moves the head icon from where
            // this frame's rebuild placed it.
            UpdateAnimations();
            UpdateFloatingIcon();
        }

        public void UpdateAnimations()
        {
            bool animationFinished = false;

            for (int i = 0; i < _activeAnimations.Count; i++)
            {
                _activeAnimations[i].Update();

                if (_activeAnimations[i].IsDone)
                {
                    animationFinished = true;
                    // Stepping i back after RemoveAt stops the next animator from being skipped.
                    _activeAnimations.RemoveAt(i);
                    i--;
                }
            }

            if (animationFinished)
            {
                // The queue is re-checked only when something has finished, because a finished
                // animator is what can free a waiting request.
                UpdateAnimationQueue();
            }
        }

        private void UpdateAnimationQueue()
        {
            // Removal slides and gap-filling slides are grouped together: while any of them runs,
            // queued requests of those same types may start alongside it.
            bool iconChangesInProgress = _activeAnimations.Any(x => x.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsCurrentRound || x.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsNextRound || x.TurnAnimationType == TurnAnimationType.SlideLeftAndRemove);

            var unqueuedAnimations = new List<PendingTurnQueueAnimation>();

            foreach (var queuedAnimation in _queuedAnimations)
            {
                bool waitingForDeleteAnimationsToFinish = iconChangesInProgress && (queuedAnimation.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsCurrentRound || queuedAnimation.TurnAnimationType == TurnAnimationType.SlideLeftToFillGapsNextRound || queuedAnimation.TurnAnimationType == TurnAnimationType.SlideLeftAndRemove);
                // A request starts when nothing is animating, when it is a fade, or when it joins
                // running slides of its own group. For example, a death's fade starts at once, but
                // its gap-filling follow-ups then wait until the fades finish, because fades are
                // not in the slide group.
                if ((_activeAnimations.Count == 0 || queuedAnimation.TurnAnimationType == TurnAnimationType.SlideDownAndFadeOut) || waitingForDeleteAnimationsToFinish)
                {
                    unqueuedAnimations.Add(queuedAnimation);
                    RunAnimation(queuedAnimation);
                }
            }

            // Started requests are removed after the loop, because removing them during the
            // foreach would throw.
            _queuedAnimations.RemoveAll(x => unqueuedAnimations.Contains(x));

            if(_deferredPendingAnimations.Count > 0)
            {
                _queuedAnimations.AddRange(_deferredPendingAnimations);
                _deferredPendingAnimations.Clear();
                // The recursion lets follow-ups start in the same frame, and it stops once a pass
                // creates no new deferred entries.
                UpdateAnimationQueue();
            }
        }

        private void UpdateFloatingIcon()
        {
            if (_currentRoundTurnOrderIcons.Count == 0 || !EnableCurrentTurnFloatingAnimation)
                return;
            
            // Because the rebuild methods reset y to the 13.5 row, the float is always relative to
            // the baseline after any rebuild.
            _turnIconTimeUntilNextMovement -= GameTime.DeltaTime;
            if (_turnIconTimeUntilNextMovement <= 0f)
            {
                _turnIconTimeUntilNextMovement = TURN_ICON_FLOAT_MOVEMENT_INTERVAL;

                var icon = _currentRoundTurnOrderIcons.First();
                // Z is set to 1 here, while the rebuild methods place icons with a z of 0.
                icon.GameObject.transform.position = new Vector3(icon.GameObject.transform.position.x, icon.GameObject.transform.position.y + (_turnIconMovingUp ? 1f / 16f : -1f / 16f), 1f);

                _turnIconRemainingDistance--;
                if (_turnIconRemainingDistance <= 0f)
                {
                    _turnIconRemainingDistance = TURN_ICON_FLOAT_DISTANCE;
                    _turnIconMovingUp = !_turnIconMovingUp;
                }
            }
        }

        public void Dispose()
        {
            // The icons dispose their own sprites, and the bar and background are destroyed
            // directly because this class created them.
            _currentRoundTurnOrderIcons.ForEach(x => x.Dispose());
            _nextRoundTurnOrderIcons.ForEach(x => x.Dispose());
            UnityEngine.Object.Destroy(_turnOrderBar);
            UnityEngine.Object.Destroy(_background);
        }
    }
}
