/*
 * Base class for every screen, plus a static stack of scenes whose last element is the current
 * one. Init must create the stack before any push. GameLoop-style code calls UpdateCurrentScene,
 * and only the top scene's DoUpdate runs. DoUpdate waits while assets load, calls Start once, and
 * then calls Update every frame, adding frame time to the save's play time unless the scene pauses
 * the timer. Push hides and pauses the old top, and Pop disposes the top and reveals and resumes
 * the one beneath. The public helpers wrap these stack edits in TransitionManager.Transition when
 * a fade is wanted.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts
{
    public abstract class GameScene
    {
        public const float DEFAULT_MENU_TRANSITION_IN_TIME = 0.2f; // Fade IN time
        public const float DEFAULT_MENU_TRANSITION_OUT_TIME = 0.15f; // Fade OUT time

        private bool _initialized;
        /// <summary>
        /// Null until Init runs. CurrentScene treats null and empty alike and returns null, but
        /// Push and Pop index this list directly.
        /// </summary>
        private static List<GameScene> _instances;

        protected bool IsLoading;
        protected bool CanStart;

        protected virtual string[] RequiredAssetPacks => new string[0];
        public virtual GameSceneType GameSceneType => GameSceneType.None;
        protected virtual bool PauseTimerWhileActive => false;
        public virtual bool PauseWhileTransitioning => true;

        public static List<GameScene> Scenes => _instances;
        /// <summary>
        /// The top of the stack: the last element, or null when there is no scene.
        /// </summary>
        private static GameScene CurrentScene
        {
            get
            {
                if (_instances != null && _instances.Count > 0)
                    return _instances[_instances.Count - 1];

                return null;
            }
        }

        public static GameSceneType CurrentSceneType
        {
            get
            {
                if (CurrentScene != null)
                    return CurrentScene.GameSceneType;

                return GameSceneType.None;
            }
        }

        public static bool CurrentScenePauseWhileTransitioning
        {
            get
            {
                return CurrentScene != null && CurrentScene.PauseWhileTransitioning;
            }
        }

        protected GameObject AlphaLayer { get; private set; }
        protected virtual bool ShowAlphaLayer => false;

        /// <summary>
        /// Load is virtual and runs here, before any derived constructor body, so an override must
        /// not rely on fields that a derived constructor sets.
        /// </summary>
        protected GameScene()
        {
            Load();
        }

        public static void Init()
        {
            _instances = new List<GameScene>();
        }

        /// <summary>
        /// The default marks the scene ready at once. An override that sets IsLoading makes
        /// DoUpdate poll asset loading before calling Start.
        /// </summary>
        protected virtual void Load()
        {
            CanStart = true;
            IsLoading = false;
        }

        public virtual void ToggleVisibility(bool visible)
        {
            if (AlphaLayer != null)
                AlphaLayer.SetActive(visible);
        }

        public virtual void Start()
        {
            if (!CanStart)
                return;

            // Reached only when CanStart is true. Derived Start methods call this first and then
            // check CanStart themselves to skip their own setup.
            _initialized = true;

            if (ShowAlphaLayer)
            {
                // A full-height (240) black layer at 85% alpha, spanning the widest possible
                // screen, drawn behind the scene's own content.
                AlphaLayer = TransitionManager.CreateAlphaWindow(GameScreen.MinPossibleScreenX, 0, GameScreen.MaxPossibleWidth, 240, new Color(0f, 0, 0, 0.85f));
                AlphaLayer.GetComponent<SpriteRenderer>().sortingOrder = 32491;
            }
        }

        public virtual void Dispose()
        {
            if (AlphaLayer != null)
                UnityEngine.Object.Destroy(AlphaLayer);
        }

        public virtual void Pause()
        {
        }

        public virtual void Resume()
        {
        }

        public void DoUpdate()
        {
            if (IsLoading)
            {
                // Polls the loader each frame. When loading finishes, CanStart becomes true and
                // the next call goes on to Start.
                IsLoading = ResourceUtility.IsLoadingAssets;
                CanStart = !IsLoading;
            }
            else if (!_initialized)
                Start();
            else
            {
                Update();
                // Play time grows only while a scene that does not pause the timer is on top and
                // save data exists.
                if (!PauseTimerWhileActive && MainData.SaveData != null)
                    MainData.SaveData.SecondsElapsed += GameTime.DeltaTime;
            }
        }

        protected virtual void Update() { }

        public static void ReturnToScene(Type sceneType)
        {
            TransitionManager.Transition(() =>
            {
                // Pops until the top's exact runtime type equals sceneType, so a subclass does not
                // match. If no scene matches, the stack ends up empty.
                PopUntil(sceneType);
            }, DEFAULT_MENU_TRANSITION_IN_TIME, DEFAULT_MENU_TRANSITION_OUT_TIME);
        }

        public static void RemoveCurrentScene(
            float transitionOutTime = DEFAULT_MENU_TRANSITION_OUT_TIME,
            float transitionInTime = DEFAULT_MENU_TRANSITION_OUT_TIME,
            Action actionToRunAfterFadingOut = null)
        {
            // The synchronous path is taken only when both times are zero or less. Otherwise the
            // fade uses the default constant and transitionOutTime, and transitionInTime has no
            // further effect.
            if (transitionOutTime <= 0 && transitionInTime <= 0)
            {
                if (actionToRunAfterFadingOut != null)
                    actionToRunAfterFadingOut();
                Pop();
            }
            else
            {
                TransitionManager.Transition(() =>
                {
                    if (actionToRunAfterFadingOut != null)
                        actionToRunAfterFadingOut();
                    Pop();
                }, DEFAULT_MENU_TRANSITION_OUT_TIME, transitionOutTime);
            }
        }

        public static void TransitionToScene(GameScene newScene, float transitionTime = DEFAULT_MENU_TRANSITION_OUT_TIME, bool dontHideCurrentScenes = false)
        {
            if (transitionTime <= 0)
            {
                // The new scene is pushed and started straight away, so DoUpdate goes directly to
                // Update on later frames.
                Push(newScene, false, dontHideCurrentScenes);
                newScene.Start();
            }
            else
            {
                TransitionManager.Transition(() =>
                {
                    Push(newScene, false, dontHideCurrentScenes);
                    newScene.Start();
                }, transitionTime, transitionTime);
            }
        }

        public static void ReplaceScene(GameScene newScene, bool skipTransition = false, bool dontHideVisibleScenes = false)
        {
            if (skipTransition)
            {
                // Pop throws on an empty stack because it indexes Count-1. Between the Pop and the
                // Push, the scene beneath is briefly shown and resumed, and then hidden and paused
                // again.
                Pop();
                Push(newScene, false, dontHideVisibleScenes);
                newScene.Start();
            }
            else
            {
                TransitionManager.Transition(() =>
                {
                    Pop();
                    Push(newScene, false, dontHideVisibleScenes);
                    newScene.Start();
                }, 0.65f, 0.65f);
            }
        }

        public static void ClearAllScenes()
        {
            // Disposes scenes from bottom to top without calling Pause or changing visibility,
            // then empties the list.
            _instances.ForEach(x => x.Dispose());
            _instances.Clear();
        }

        public static void ReplaceAllScenes(GameScene newScene, bool skipTransition = false, float fadeOutTime = 0.65f, float fadeInTime = 0.65f, float pauseTimeBetweenFades = 0f)
        {
            if (skipTransition)
            {
                ClearAllScenes();
                Push(newScene);
                newScene.Start();
            }
            else
            {
                TransitionManager.Transition(() =>
                {
                    ClearAllScenes();
                    Push(newScene);
                    newScene.Start();
                }, fadeInTime, fadeOutTime, pauseTimeBetweenFades);
            }
        }

        public static void AddScene(GameScene scene)
        {
            // Unlike the other helpers, this does not call Start. DoUpdate calls Start later, once
            // the scene is on top.
            Push(scene);
        }

        private static void Push(GameScene new_scene, bool pop_stack_top = false, bool dontHideCurrentScenes = false)
        {
            if (_instances.Count > 0)
            {
                // Covered scenes stay visible only when dontHideCurrentScenes is set, but they are
                // paused either way.
                if (!dontHideCurrentScenes)
                    _instances[_instances.Count - 1].ToggleVisibility(false);
                _instances[_instances.Count - 1].Pause();
            }

            // When set, the old top is hidden and paused first and then removed and disposed, so
            // the new scene takes its place rather than stacking on it.
            if (pop_stack_top)
            {
                GameScene pop_scene = _instances[_instances.Count - 1];
                _instances.Remove(pop_scene);
                pop_scene.Dispose();
            }

            _instances.Add(new_scene);
        }

        private static void Pop(bool showNewScene = true)
        {
            // Precondition: at least one scene. Dispose runs after removal, so CurrentScene
            // already points to the scene beneath during disposal.
            GameScene pop_scene = _instances[_instances.Count - 1];
            _instances.Remove(pop_scene);
            pop_scene.Dispose();

            if (_instances.Count > 0)
            {
                _instances[_instances.Count - 1].ToggleVisibility(true);
                _instances[_instances.Count - 1].Resume();
            }
        }

        private static void PopUntil(Type type)
        {
            while (_instances.Count > 0 && _instances[_instances.Count - 1].GetType() != type)
                Pop(false);

            if (_instances.Count > 0)
                _instances[_instances.Count - 1].ToggleVisibility(true);
        }

        public static void UpdateCurrentScene()
        {
            // Only the top scene is updated; covered scenes do not advance until they are on top
            // again.
            if (CurrentScene == null)
                return;
            CurrentScene.DoUpdate();
        }
    }
}
