// The control surface of the Unity stand-in for the host and tests (not part of Unity): the frame loop, input,
// settings (resource folders, data paths, host addresses) and a view of the scene.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> Animators = new List<Animator>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(Object Target, float Time)> PendingDestroys = new List<(Object, float)>();
        internal static readonly List<AudioSource> PlayingAudio = new List<AudioSource>();
        internal static int Quiet;
        internal static int BuildingAssets;

        public static List<string> ResourceFolders { get; } = new List<string>();
        public static string DataPath { get; set; }
        public static string PersistentDataPath { get; set; }
        public static Dictionary<string, string> HostAddresses { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static bool QuitRequested { get; set; }
        public static List<string> Log { get; } = new List<string>();
        public static bool LogToStandardError { get; set; } = true;

        public static IReadOnlyList<GameObject> AllObjects => Objects.ToArray();

        public static IReadOnlyList<GameObject> RootObjects => Objects.FindAll(o => o.transform.parent == null);

        static StandIn()
        {
            Reset();
        }

        /// <summary>
        /// Only Start, Update and LateUpdate are sent, along with the coroutine, animator,
        /// delayed-destroy and audio steps. Unity's frame also runs FixedUpdate, OnGUI and
        /// rendering callbacks, which this loop never sends.
        /// </summary>
        public static void RunFrame()
        {
            foreach (var behaviour in Behaviours.ToArray())
            {
                if (!behaviour.Destroyed && behaviour.Awoken && !behaviour.Started && behaviour.isActiveAndEnabled)
                {
                    behaviour.Started = true;
                    behaviour.Call("Start");
                }
            }
            CallAll("Update");
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.Owner.Destroyed || !coroutine.Owner.gameObject.activeInHierarchy)
                {
                    coroutine.Finished = true;
                }
                if (!coroutine.Finished && coroutine.SteppedFrame != Time.frameCount && coroutine.Ready)
                {
                    coroutine.Step();
                }
            }
            Coroutines.RemoveAll(c => c.Finished);
            Animators.RemoveAll(a => a.Destroyed);
            foreach (var animator in Animators.ToArray())
            {
                animator.Advance();
            }
            CallAll("LateUpdate");
            foreach (var pending in PendingDestroys.ToArray())
            {
                if (pending.Time <= Time.time)
                {
                    PendingDestroys.Remove(pending);
                    Object.DestroyImmediate(pending.Target);
                }
            }
            foreach (var source in PlayingAudio.ToArray())
            {
                source.Advance(Time.deltaTime);
            }
            Time.frameCount++;
        }

        public static void RunFrames(int count)
        {
            for (var i = 0; i < count && !QuitRequested; i++)
            {
                RunFrame();
            }
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && Input.Held.Add(key))
            {
                Input.DownFrame[key] = Time.frameCount;
                if (key == KeyCode.Backspace)
                {
                    // as Unity, Backspace puts a '\b' in the frame's inputString
                    TypeText("\b");
                }
            }
            else if (!down && Input.Held.Remove(key))
            {
                Input.UpFrame[key] = Time.frameCount;
            }
        }

        public static void TypeText(string text)
        {
            Input.TypedText = Input.TypedFrame == Time.frameCount ? Input.TypedText + text : text;
            Input.TypedFrame = Time.frameCount;
        }

        public static void SetTouches(params Touch[] touches) => Input.CurrentTouches = touches;

        public static void SetButton(string buttonName, bool down) => Input.Buttons[buttonName] = down;

        public static void SetAxis(string axisName, float value) => Input.Axes[axisName] = value;

        public static List<string> Joysticks => Input.Joysticks;

        public static void Seed(int seed) => Random.InitState(seed);

        public static void Reset()
        {
            foreach (var go in Objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    go.DestroyNow();
                }
            }
            Objects.Clear();
            Behaviours.Clear();
            Animators.Clear();
            Coroutines.Clear();
            PendingDestroys.Clear();
            PlayingAudio.Clear();
            Quiet = 0;
            BuildingAssets = 0;
            Input.Clear();
            // Unity never rewinds its frame count during a run, but this stub sets it back to zero
            // on every Reset.
            Time.frameCount = 0;
            Screen.Reset();
            Cursor.visible = true;
            // Unity seeds its Random differently on each run, while seeding with zero here gives
            // every reset the same random sequence.
            Seed(0);
            QuitRequested = false;
            Log.Clear();
            HostAddresses.Clear();
            ResourceFolders.Clear();
            var root = FindRepositoryRoot();
            if (root != null)
            {
                ResourceFolders.Add(Path.Combine(root, "Resources"));
            }
            DataPath = root ?? AppContext.BaseDirectory;
            PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "PersistentData");
            Resources.ClearCache();
            UnityEngine.EventSystems.EventSystem.current = null;
        }

        internal static void ActivationChanged(GameObject go)
        {
            if (Quiet > 0 || go.IsAsset)
            {
                return;
            }
            var active = go.activeInHierarchy;
            foreach (var component in go.Components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.Destroyed)
                {
                    if (active && !behaviour.Awoken)
                    {
                        behaviour.Awoken = true;
                        behaviour.Call("Awake");
                    }
                    var shouldBeEnabled = active && behaviour.enabled && !behaviour.Destroyed;
                    if (shouldBeEnabled != behaviour.EnableCalled)
                    {
                        behaviour.EnableCalled = shouldBeEnabled;
                        behaviour.Call(shouldBeEnabled ? "OnEnable" : "OnDisable");
                    }
                }
            }
            foreach (var child in go.transform.ChildList())
            {
                ActivationChanged(child.gameObject);
            }
        }

        private static void CallAll(string message)
        {
            foreach (var behaviour in Behaviours.ToArray())
            {
                if (!behaviour.Destroyed && behaviour.Started && behaviour.isActiveAndEnabled)
                {
                    behaviour.Call(message);
                }
            }
        }

        private static string FindRepositoryRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Resources")))
                {
                    return dir.FullName;
                }
            }
            return null;
        }
    }
}
