// Stands in for UnityEngine.Transform and RectTransform: hierarchy and TRS math (world = parent world * local).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        protected Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = QMath.Norm(value); }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = QMath.Norm(parentT == null ? value : QMath.Inverse(parentT.rotation) * value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale
        {
            get { var s = ls; for (var p = parentT; p != null; p = p.parentT) s = QMath.Mul(s, p.ls); return s; }
        }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = QMath.LookRotation(value, Vector3.up); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = QMath.FromTo(Vector3.up, value); }
        public Vector3 right { get => rotation * QMath.Right; set => rotation = QMath.FromTo(QMath.Right, value); }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the List's own exception here, where Unity throws a
        /// UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == (object)p) return true; return false; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.dead) p = null;
            if (p == (object)parentT || dead) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a transform cannot be parented under its own child"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool wasActive = go.activeInHierarchy, wasAsset = go.isAsset;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                ls = p == null ? ws : QMath.Div(ws, p.lossyScale);
            }
            World.AfterReparent(go, wasActive, wasAsset);
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform hit = null;
                foreach (var c in t.children) if (c.go.nm == part) { hit = c; break; }
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        List<Transform> Siblings => parentT?.children;
        public void SetAsLastSibling() { var s = Siblings; if (s == null) return; s.Remove(this); s.Add(this); }
        public void SetAsFirstSibling() { var s = Siblings; if (s == null) return; s.Remove(this); s.Insert(0, this); }
        public int GetSiblingIndex()
        {
            if (parentT != null) return parentT.children.IndexOf(this);
            int i = 0;
            foreach (var r in EngineLoop.SceneRoots) { if (r.tr == this) return i; i++; }
            return 0;
        }
        public void SetSiblingIndex(int index)
        {
            var s = Siblings; if (s == null) return;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) =>
            position = position + (relativeTo == Space.World ? translation : TransformDirection(translation));
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
        public void Translate(Vector3 translation, Transform relativeTo) =>
            position = position + (relativeTo != null ? relativeTo.TransformDirection(translation) : translation);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lr * q;
            else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = lr * QMath.AngleAxis(angle, axis);
            else rotation = QMath.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = QMath.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = QMath.LookRotation(d, worldUp);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * QMath.Mul(ls, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = parentT == null ? p : parentT.InverseTransformPoint(p);
            return QMath.Div(QMath.Inverse(lr) * (q - lp), ls);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => QMath.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v)
        {
            var r = lr * QMath.Mul(ls, v);
            return parentT == null ? r : parentT.TransformVector(r);
        }
        public Vector3 InverseTransformVector(Vector3 v)
        {
            var q = parentT == null ? v : parentT.InverseTransformVector(v);
            return QMath.Div(QMath.Inverse(lr) * q, ls);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        Vector2 size = new Vector2(100, 100), piv = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// This is just the local x and y, unlike Unity, where anchoredPosition is measured from
        /// the anchor reference point, so the two agree only when that point sits on the parent's
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        public Vector3 anchoredPosition3D { get => lp; set => lp = value; }
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 pivot { get => piv; set => piv = value; }
        /// <summary>
        /// The size comes from sizeDelta alone and anchorMin and anchorMax are never read, unlike
        /// Unity, where stretched anchors add a share of the parent's rect; nothing here lays
        /// children out again when a parent's size changes.
        /// </summary>
        public Rect rect => new Rect(-piv.x * size.x, -piv.y * size.y, size.x, size.y);
        public Vector2 offsetMin
        {
            get => new Vector2(lp.x - size.x * piv.x, lp.y - size.y * piv.y);
            set
            {
                var o = offsetMin; float dx = value.x - o.x, dy = value.y - o.y;
                size = new Vector2(size.x - dx, size.y - dy);
                anchoredPosition = new Vector2(lp.x + dx * (1 - piv.x), lp.y + dy * (1 - piv.y));
            }
        }
        public Vector2 offsetMax
        {
            get => new Vector2(lp.x + size.x * (1 - piv.x), lp.y + size.y * (1 - piv.y));
            set
            {
                var o = offsetMax; float dx = value.x - o.x, dy = value.y - o.y;
                size = new Vector2(size.x + dx, size.y + dy);
                anchoredPosition = new Vector2(lp.x + dx * piv.x, lp.y + dy * piv.y);
            }
        }
    }

    internal static class QMath
    {
        internal static readonly Vector3 Right = new Vector3(1, 0, 0);
        internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));
        static float D(float a, float b) => b == 0 ? 0 : a / b;
        internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        internal static Quaternion Norm(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-9f ? Quaternion.identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
        internal static Quaternion AngleAxis(float deg, Vector3 axis)
        {
            if (axis.sqrMagnitude < 1e-12f) return Quaternion.identity;
            axis = axis.normalized;
            double h = deg * Math.PI / 360.0; float s = (float)Math.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }
        internal static Quaternion FromTo(Vector3 a, Vector3 b)
        {
            if (a.sqrMagnitude < 1e-12f || b.sqrMagnitude < 1e-12f) return Quaternion.identity;
            a = a.normalized; b = b.normalized;
            float d = Vector3.Dot(a, b);
            if (d > 0.999999f) return Quaternion.identity;
            if (d < -0.999999f)
            {
                var ax = Vector3.Cross(Right, a);
                if (ax.sqrMagnitude < 1e-6f) ax = Vector3.Cross(Vector3.up, a);
                return AngleAxis(180, ax);
            }
            var c = Vector3.Cross(a, b);
            return Norm(new Quaternion(c.x, c.y, c.z, 1 + d));
        }
        internal static Quaternion LookRotation(Vector3 f, Vector3 up)
        {
            if (f.sqrMagnitude < 1e-12f) return Quaternion.identity;
            f = f.normalized;
            var r = Vector3.Cross(up, f);
            if (r.sqrMagnitude < 1e-12f) return FromTo(Vector3.forward, f);
            r = r.normalized;
            var u = Vector3.Cross(f, r);
            float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
            float tr = m00 + m11 + m22; double x, y, z, w;
            if (tr > 0) { double s = Math.Sqrt(tr + 1.0) * 2; w = 0.25 * s; x = (m21 - m12) / s; y = (m02 - m20) / s; z = (m10 - m01) / s; }
            else if (m00 > m11 && m00 > m22) { double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2; w = (m21 - m12) / s; x = 0.25 * s; y = (m01 + m10) / s; z = (m02 + m20) / s; }
            else if (m11 > m22) { double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2; w = (m02 - m20) / s; x = (m01 + m10) / s; y = 0.25 * s; z = (m12 + m21) / s; }
            else { double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2; w = (m10 - m01) / s; x = (m02 + m20) / s; y = (m12 + m21) / s; z = 0.25 * s; }
            return Norm(new Quaternion((float)x, (float)y, (float)z, (float)w));
        }
    }
}
