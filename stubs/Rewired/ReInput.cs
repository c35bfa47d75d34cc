// Stand-in for Rewired, the Unity input plug-in: only what the game calls.
// Leaves out axes, mouse, controller maps for joysticks (a joystick's button n is action n),
// map editing, saving and the Input Manager object; the keyboard map is read from
// Resources/Rewired/KeyboardMap.json, key state comes from UnityEngine.Input and the touch controls press their actions.
// GetButtonDown reads the keys only: the frame a joystick button or a touch control goes down is left out.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.ComponentControls;
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public class PlayerHelper
        {
            // The map is read on every call so that a test's Resources folder applies.
            public Player GetPlayer(int playerId)
            {
                // Any playerId gives a new Player with the same keys, where Rewired keeps one
                // Player object for each id.
                return new Player(KeyboardMapData.Load());
            }
        }

        public class ControllerHelper
        {
            // Connected controllers; empty unless the host or a test adds a Joystick.
            public List<Controller> Controllers { get; } = new List<Controller>();
        }
    }

    public class Player
    {
        private readonly Dictionary<int, List<KeyCode>> _keys = new Dictionary<int, List<KeyCode>>();

        internal Player(KeyboardMapData map)
        {
            foreach (var action in map.actions)
            {
                var keys = new List<KeyCode>();
                foreach (var key in action.keys)
                {
                    keys.Add(Enum.Parse<KeyCode>(key));
                }
                _keys[action.id] = keys;
            }
        }

        public bool GetButton(int actionId)
        {
            if (_keys.TryGetValue(actionId, out var keys))
            {
                foreach (var key in keys)
                {
                    if (UnityEngine.Input.GetKey(key))
                    {
                        return true;
                    }
                }
            }
            foreach (var controller in ReInput.controllers.Controllers)
            {
                if (controller is Joystick joystick && joystick.GetButton(actionId))
                {
                    return true;
                }
            }
            return TouchControl.Touched.Any(c => c.Presses(actionId));
        }

        public bool GetButtonDown(int actionId)
        {
            return _keys.TryGetValue(actionId, out var keys) && keys.Any(UnityEngine.Input.GetKeyDown);
        }
    }

    public abstract class Controller
    {
        public string hardwareName { get; set; }

        public Guid hardwareTypeGuid { get; set; }
    }

    public class Joystick : Controller
    {
        private readonly HashSet<int> _pressed = new HashSet<int>();

        public bool GetButton(int actionId)
        {
            return _pressed.Contains(actionId);
        }

        public void SetButton(int actionId, bool pressed)
        {
            if (pressed)
            {
                _pressed.Add(actionId);
            }
            else
            {
                _pressed.Remove(actionId);
            }
        }
    }
}
