// Stand-in for Unity's EventSystem: only the current selection. Leaves out input modules and raycasts.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem _current;

        private void OnEnable()
        {
            if (current == null)
            {
                _current = this;
            }
        }

        private void OnDisable()
        {
            if (_current == this)
            {
                _current = null;
            }
        }

        public static EventSystem current
        {
            get => _current ? _current : null;
            set => _current = value;
        }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}
