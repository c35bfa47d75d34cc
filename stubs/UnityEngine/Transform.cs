// Stand-in for Unity's Transform and RectTransform: parent and children, local and world position and scale,
// Euler angles as plain state. Leaves out rotation in world maths (positions ignore rotation), sibling order,
// anchors and layout (a RectTransform's sizes are plain state).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform Parent;
        [NonSerialized] internal readonly List<Transform> Children = new List<Transform>();
        private Vector3 _localPosition;
        private Vector3 _localScale = Vector3.one;
        private Vector3 _localEulerAngles;

        public Transform parent
        {
            get => Parent;
            set => SetParent(value);
        }

        public int childCount => Children.Count;

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Vector3 position
        {
            get => Parent == null ? _localPosition : Parent.position + Vector3.Scale(Parent.lossyScale, _localPosition);
            set => _localPosition = Parent == null ? value : Divide(value - Parent.position, Parent.lossyScale);
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 lossyScale => Parent == null ? _localScale : Vector3.Scale(Parent.lossyScale, _localScale);

        public Vector3 localEulerAngles
        {
            get => _localEulerAngles;
            set => _localEulerAngles = value;
        }

        public Vector3 eulerAngles
        {
            get => Parent == null ? _localEulerAngles : Parent.eulerAngles + _localEulerAngles;
            set => _localEulerAngles = Parent == null ? value : value - Parent.eulerAngles;
        }

        /// <summary>
        /// Adds the angles component by component; Unity composes rotations, which gives other
        /// angles once more than one axis turns.
        /// </summary>
        public void Rotate(Vector3 eulers) => _localEulerAngles += eulers;

        /// <summary>
        /// The position moves by a true rotation about the axis, but the local Euler angles only
        /// gain the axis times the angle; Unity composes the turn with the current rotation.
        /// </summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var k = axis.normalized;
            var v = position - point;
            var rad = angle * Mathf.Deg2Rad;
            var cos = MathF.Cos(rad);
            var rotated = v * cos + Vector3.Cross(k, v) * MathF.Sin(rad) + k * (Vector3.Dot(k, v) * (1f - cos));
            position = point + rotated;
            _localEulerAngles += k * angle;
        }

        public Transform GetChild(int index) => Children[index];

        public Transform Find(string n)
        {
            var current = this;
            foreach (var part in n.Split('/'))
            {
                current = current.Children.Find(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public IEnumerator GetEnumerator() => Children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var worldPosition = position;
            var worldScale = lossyScale;
            var worldAngles = eulerAngles;
            SetParentInternal(p);
            if (worldPositionStays)
            {
                position = worldPosition;
                _localScale = Parent == null ? worldScale : Divide(worldScale, Parent.lossyScale);
                eulerAngles = worldAngles;
            }
            StandIn.ActivationChanged(gameObject);
        }

        internal void SetParentInternal(Transform p)
        {
            for (var t = p; t != null; t = t.Parent)
            {
                if (t == this)
                {
                    return;
                }
            }
            Parent?.Children.Remove(this);
            Parent = p;
            p?.Children.Add(this);
        }

        internal List<Transform> ChildList() => new List<Transform>(Children);

        internal void MoveTo(Transform other)
        {
            other._localPosition = _localPosition;
            other._localScale = _localScale;
            other._localEulerAngles = _localEulerAngles;
            other.Parent = Parent;
            if (Parent != null)
            {
                Parent.Children[Parent.Children.IndexOf(this)] = other;
            }
            foreach (var child in Children)
            {
                child.Parent = other;
                other.Children.Add(child);
            }
            Children.Clear();
            Parent = null;
            Destroyed = true;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 offsetMin { get; set; }

        public Vector2 offsetMax { get; set; }
    }
}
