// Stand-in for Unity's Animator and RuntimeAnimatorController. A controller is a plain JSON description (a .controller
// file under Resources/) instead of Unity's state machine asset:
//   { "states": [ { "name": "Mine", "when": "Mine", "length": 1.0,
//                   "events": [ { "time": 0.7, "function": "GatheringAnimationPayload" } ] } ] }
// From the empty default state, a state starts when its "when" bool is set or that trigger is set (the trigger is used
// up); it goes back to the default state when that bool is cleared or after its length in seconds. When the state's
// time passes an event's time, the event calls that method on the object's MonoBehaviours as an animation clip's events
// do. Deactivating the object puts the Animator back in the default state.
// Leaves out layers, blend trees, integer and float conditions, transition times, curves and event parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RuntimeAnimatorController : Object
    {
        internal AnimatorState[] States = new AnimatorState[0];

        internal static RuntimeAnimatorController Read(string json)
        {
            return new RuntimeAnimatorController { States = JsonUtility.FromJson<Description>(json).states };
        }

        [Serializable]
        private class Description
        {
            public AnimatorState[] states = new AnimatorState[0];
        }
    }

#pragma warning disable CS0649 // filled from the description by JsonUtility
    [Serializable]
    internal class AnimatorState
    {
        public string name;
        public string when;
        public float length = 1f;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    [Serializable]
    internal class AnimationEvent
    {
        public float time;
        public string function;
    }
#pragma warning restore CS0649

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }

        public float length { get; internal set; }
    }

    public sealed class Animator : Behaviour
    {
        private const float DefaultStateLength = 1f;
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized] private AnimatorState _state;
        [NonSerialized] private float _time;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetInteger(string name, int value) => _parameters[name] = value;

        public void SetBool(string name, bool value) => _parameters[name] = value;

        public void SetTrigger(string name) => _triggers.Add(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var length = _state?.length ?? DefaultStateLength;
            return new AnimatorStateInfo { normalizedTime = _time / length, length = length };
        }

        public bool IsInTransition(int layerIndex) => false;

        // One frame of the state machine, run by the frame loop after Update, as Unity does.
        internal void Advance()
        {
            if (!isActiveAndEnabled)
            {
                _state = null;
                _time = 0f;
                return;
            }
            if (_state != null && _parameters.TryGetValue(_state.when, out var value) && value is false)
            {
                _state = null;
                _time = 0f;
            }
            if (_state == null)
            {
                foreach (var state in runtimeAnimatorController?.States ?? new AnimatorState[0])
                {
                    if (_triggers.Remove(state.when) || _parameters.TryGetValue(state.when, out var set) && set is true)
                    {
                        _state = state;
                        _time = 0f;
                        break;
                    }
                }
            }
            var playing = _state;
            var previous = _time;
            _time += Time.deltaTime;
            if (playing == null)
            {
                return;
            }
            foreach (var animationEvent in playing.events)
            {
                if (animationEvent.time >= previous && animationEvent.time < _time)
                {
                    Send(playing, animationEvent.function);
                    if (_state != playing || !isActiveAndEnabled)
                    {
                        return;
                    }
                }
            }
            if (_time > playing.length)
            {
                _state = null;
                _time = 0f;
            }
        }

        private void Send(AnimatorState state, string function)
        {
            var received = false;
            foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                received |= behaviour.Call(function);
            }
            if (!received)
            {
                Debug.LogError($"'{name}' AnimationEvent '{function}' on animation '{state.name}' has no receiver! Are you missing a component?");
            }
        }
    }
}
