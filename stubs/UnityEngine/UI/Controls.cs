// Stand-in for Unity UI's controls: Button (onClick), Toggle, Dropdown and InputField, and UnityEvent.
// They keep their state; a click is done by calling onClick.Invoke(); the selected InputField takes the typed text.
// Leaves out navigation, transitions, pointer handling and caret editing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> _listeners;

        public void AddListener(UnityAction call) => (_listeners ??= new List<UnityAction>()).Add(call);

        public void Invoke()
        {
            foreach (var listener in _listeners?.ToArray() ?? new UnityAction[0])
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public Events.UnityEvent onClick { get; set; } = new Events.UnityEvent();
    }

    public class Toggle : Behaviour
    {
        public bool isOn { get; set; }
    }

    public class Dropdown : Behaviour
    {
        // serialized as Unity's: a prefab's options carry their text
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text) => this.text = text;
        }

        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public int value
        {
            get => _value;
            set => _value = Math.Clamp(value, 0, Math.Max(0, options.Count - 1));
        }
    }

    public class InputField : MonoBehaviour
    {
        private string _text = "";

        public Text textComponent;

        public string text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                if (textComponent)
                {
                    textComponent.text = _text;
                }
            }
        }

        public bool isFocused => EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;

        // Typing into the selected field: the frame's typed characters, a backspace removes the last one.
        private void Update()
        {
            if (!isFocused)
            {
                return;
            }
            foreach (var character in Input.inputString)
            {
                if (character == '\b')
                {
                    text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
                }
                else if (character != '\n' && character != '\r')
                {
                    text += character;
                }
            }
        }
    }
}
