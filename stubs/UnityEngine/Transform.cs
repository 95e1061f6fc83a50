// Stand-in for the game engine's API (not the engine): Transform, the hierarchy and its maths.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value.normalized; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? lp : parentT.localToWorldMatrix.MultiplyPoint3x4(lp);
            set => lp = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : (parentT.rotation * lr).normalized;
            set => lr = parentT == null ? value.normalized : (Quaternion.Inverse(parentT.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies the scales axis by axis and ignores rotation, so under a rotated parent with
        /// uneven scale this can differ from Unity's lossyScale, which is taken from the world
        /// matrix.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value, Vector3.up); }
        public Vector3 right => rotation * Vector3.right;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(lp, lr, ls);
                return parentT == null ? m : parentT.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);

        /// <summary>About a world axis (Space.World, the only one).</summary>
        public void Rotate(Vector3 axis, float angle, Space relativeTo) => rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        public void LookAt(Transform target)
        {
            var d = target.position - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        /// <summary>Re-parents keeping the world position, rotation and (roughly) scale.</summary>
        public Transform parent
        {
            get => parentT;
            set
            {
                if (ReferenceEquals(value, parentT)) return;
                Vector3 wp = position, wsc = lossyScale;
                Quaternion wr = rotation;
                var go = gameObject;
                if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(go);
                parentT = value;
                if (value != null) value.children.Add(this); else if (go.live) Engine.roots.Add(go);
                position = wp;
                rotation = wr;
                var s = value == null ? Vector3.one : value.lossyScale;
                ls = new Vector3(Div(wsc.x, s.x), Div(wsc.y, s.y), Div(wsc.z, s.z));
                if (go.live) Engine.Refresh(go);
            }
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        /// <summary>A descendant by name or '/' path of names, active or not; null when none.</summary>
        public Transform Find(string name)
        {
            var cur = this;
            foreach (var seg in name.Split('/'))
            {
                Transform next = null;
                foreach (var c in cur.children) if (c.gameObject.name == seg) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }
        public Transform FindChild(string name) => Find(name);
    }
}
