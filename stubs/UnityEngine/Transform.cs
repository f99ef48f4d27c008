// Stand-in for the Unity engine: the Transform hierarchy (parent, children, lookup by name).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
            InitPose();
        }

        // Setting the parent keeps the world pose, as in Unity.
        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentValue))
                return;
            for (Transform t = parent; t != null; t = t.parentValue)
            {
                if (ReferenceEquals(t, this))
                    throw new InvalidOperationException("A transform cannot be parented to itself or a child.");
            }
            if (worldPositionStays)
                KeepWorldPose();
            Engine.World.ChangeHierarchy(gameObject, () =>
            {
                if (parentValue != null)
                    parentValue.children.Remove(this);
                parentValue = parent;
                if (parent != null)
                    parent.children.Add(this);
            });
            if (worldPositionStays)
                RestoreWorldPose();
        }

        // Unlinks the transform from its parent without messages (used when it is destroyed).
        internal void Unlink()
        {
            if (parentValue != null)
                parentValue.children.Remove(this);
            parentValue = null;
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentValue != null)
                    t = t.parentValue;
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Finds a child by name, or by a path of names ("A/B"), inactive ones included; a
        // placeholder lacking one gets a blank child of that name.
        public Transform FindChild(string name)
        {
            return FindChild(name, true);
        }

        internal Transform FindChild(string name, bool blank)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null && blank && current.gameObject.placeholder)
                    next = Placeholders.AddChild(current, part);
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        // This transform and everything under it, depth first.
        internal IEnumerable<Transform> Descendants(bool includeSelf)
        {
            if (includeSelf)
                yield return this;
            foreach (Transform child in children.ToArray())
            {
                foreach (Transform t in child.Descendants(true))
                    yield return t;
            }
        }

        // The pose is added with the vector math: set up, kept across a parent change, copied.
        partial void InitPose();
        partial void KeepWorldPose();
        partial void RestoreWorldPose();
        partial void CopyPoseFrom(Transform source, bool world);

        internal void CopyPose(Transform source, bool world)
        {
            CopyPoseFrom(source, world);
        }
    }
}
