// Stand-in for Unity's GameObject: components, activity, layer/tag and Find by name or path.
// Leaves out messages (SendMessage), scenes and static tag search.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each new component is created by reflection and gets no RequireComponent companions. Unity's
    /// AddComponent adds every required component, such as the CanvasRenderer a Graphic needs, but
    /// here only a RectTransform is put in, for RectTransform, Graphic and Canvas types.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> Components = new List<Component>();
        [NonSerialized] internal bool ActiveSelf = true;
        [NonSerialized] internal bool IsAsset;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            IsAsset = StandIn.BuildingAssets > 0;
            Attach(new Transform());
            if (!IsAsset)
            {
                StandIn.Objects.Add(this);
            }
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)Components[0];

        public GameObject gameObject => this;

        public bool activeSelf => ActiveSelf;

        public bool activeInHierarchy => ActiveSelf && !IsAsset && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (ActiveSelf != value)
            {
                ActiveSelf = value;
                StandIn.ActivationChanged(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var needsRect = type == typeof(RectTransform) || typeof(UI.Graphic).IsAssignableFrom(type) || type == typeof(Canvas);
            if (needsRect && !(transform is RectTransform))
            {
                var rect = new RectTransform();
                transform.MoveTo(rect);
                Components[0] = rect;
                rect.Owner = this;
            }
            if (type == typeof(RectTransform))
            {
                return transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            StandIn.ActivationChanged(this);
            return component;
        }

        internal void Attach(Component component)
        {
            component.Owner = this;
            Components.Add(component);
            if (component is MonoBehaviour behaviour && !IsAsset)
            {
                StandIn.Behaviours.Add(behaviour);
            }
            if (component is Animator animator && !IsAsset)
            {
                StandIn.Animators.Add(animator);
            }
        }

        public T GetComponent<T>()
        {
            foreach (var component in Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in Components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var component in Components)
            {
                if (component is T found)
                {
                    list.Add(found);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        public static GameObject Find(string name)
        {
            var path = name.TrimStart('/');
            var slash = path.IndexOf('/');
            var first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in StandIn.Objects)
            {
                if (go.name != first || !go.activeInHierarchy || name.StartsWith("/") && go.transform.parent != null)
                {
                    continue;
                }
                if (slash < 0)
                {
                    return go;
                }
                var found = go.transform.Find(path.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (Destroyed)
            {
                return;
            }
            foreach (var child in transform.ChildList())
            {
                child.gameObject.DestroyNow();
            }
            foreach (var component in Components.ToArray())
            {
                component.DestroyNow();
            }
            transform.SetParentInternal(null);
            StandIn.Objects.Remove(this);
            Destroyed = true;
        }
    }
}
