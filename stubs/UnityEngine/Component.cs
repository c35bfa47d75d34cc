// Stand-in for Unity's Component and Behaviour: the owning GameObject, its transform and component look-ups, enabled.
// Leaves out messages (SendMessage, BroadcastMessage).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject Owner;

        public GameObject gameObject => Owner;

        public Transform transform => Owner?.transform;

        public override string name
        {
            get => Owner != null ? Owner.name : base.name;
            set
            {
                if (Owner != null)
                {
                    Owner.name = value;
                }
            }
        }

        public T GetComponent<T>() => Owner.GetComponent<T>();

        public Component GetComponent(Type type) => Owner.GetComponent(type);

        public T[] GetComponents<T>() => Owner.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => Owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Owner.GetComponentsInChildren<T>(includeInactive);

        internal override void DestroyNow()
        {
            // A Transform stays in its object's component list yet is still marked destroyed,
            // whereas Unity refuses to destroy a Transform, logs an error and leaves it working.
            if (!(this is Transform))
            {
                Owner?.Components.Remove(this);
            }
            Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    if (Owner != null)
                    {
                        StandIn.ActivationChanged(Owner);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && Owner != null && Owner.activeInHierarchy;
    }
}
