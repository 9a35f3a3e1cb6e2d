// Stand-in for the Unity engine's Transform: local values, world = parent x local, the child list.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                Vector3 scale = lossyScale;
                bool wasActive = gameObject.activeInHierarchy;
                DetachFromParent();
                parentTransform = value;
                if (value != null) value.Children.Add(this);
                position = pos;
                rotation = rot;
                Vector3 ps = value != null ? value.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                if (!wasActive && gameObject.activeInHierarchy)
                    foreach (var t in SelfAndDescendants().ToList()) t.gameObject.Activated();
                else if (wasActive && !gameObject.activeInHierarchy)
                    foreach (var t in SelfAndDescendants().ToList()) t.gameObject.Deactivated();
            }
        }

        internal void DetachFromParent()
        {
            if (parentTransform != null) parentTransform.Children.Remove(this);
            parentTransform = null;
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return Children.Count; } }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            // Only the x and y of the value count here, and the rotation becomes a turn about the
            // z axis. For example, (0, 1, 5) gives 90 degrees and drops any tilt, whereas Unity
            // turns the right axis onto the full 3D direction.
            set { float angle = Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg; rotation = Quaternion.AngleAxis(angle, Vector3.forward); }
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformPoint(Vector3 p) { return rotation * Vector3.Scale(lossyScale, p) + position; }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        // A slash path of direct children.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.Children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in Children.ToList())
                foreach (var d in c.SelfAndDescendants()) yield return d;
        }
    }
}
