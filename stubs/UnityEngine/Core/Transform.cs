// Stand-in for Unity's Transform (UnityEngine): hierarchy with local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 localScaleField = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        // ---- local ----
        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return localPositionField;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            localPositionField = value;
        }

        public Quaternion localRotation
        {
            get { return localRotationField; }
            set { localRotationField = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleField; }
            set { localScaleField = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationField.eulerAngles; }
            set { localRotationField = Quaternion.Euler(value); }
        }

        // ---- world ----
        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : CoreMath.Mul(parentField.rotation, localRotationField); }
            set { localRotationField = parentField == null ? value : CoreMath.Mul(CoreMath.Inverse(parentField.rotation), value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Multiplies the scales component by component and ignores every rotation. Unity takes
            // the parents' rotations into account, so the two differ once a rotated parent has
            // non-uniform scale. For example, a parent scaled (2, 1, 1) and turned 90° about z
            // with an unrotated child of scale 1 gives (2, 1, 1) here, where Unity reports about
            // (1, 2, 1).
            get { return parentField == null ? localScaleField : CoreMath.Scale(parentField.lossyScale, localScaleField); }
        }

        public Vector3 right
        {
            get { return CoreMath.Rotate(rotation, new Vector3(1f, 0f, 0f)); }
        }

        public Vector3 up
        {
            get { return CoreMath.Rotate(rotation, new Vector3(0f, 1f, 0f)); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = CoreMath.Rotate(localRotationField, CoreMath.Scale(localScaleField, point));
            v = CoreMath.Add(v, localPosition);
            return parentField == null ? v : parentField.TransformPoint(v);
        }

        /// <summary>
        /// Internal in this stub, so only the stub's own code can call it; Unity's
        /// InverseTransformPoint is public.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = parentField == null ? point : parentField.InverseTransformPoint(point);
            v = CoreMath.Sub(v, localPosition);
            v = CoreMath.Rotate(CoreMath.Inverse(localRotationField), v);
            return CoreMath.Divide(v, localScaleField);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotationField = CoreMath.Mul(localRotationField, Quaternion.Euler(eulers));
        }

        // ---- hierarchy ----
        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentField != null)
                {
                    t = t.parentField;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent != null && parent.destroyed)
            {
                parent = null;
            }
            if (parent == parentField)
            {
                return;
            }
            for (Transform t = parent; t != null; t = t.parentField)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            SceneData scene = gameObject.SceneOfRoot;
            if (parentField != null)
            {
                parentField.children.Remove(this);
            }
            parentField = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                gameObject.sceneField = scene;
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                // Because the scale comes from lossyScale, the rotation-free quotient is kept
                // here. Unity keeps the world scale only as far as rotations allow, so with
                // rotated, non-uniformly scaled parents the resulting localScale can differ from
                // Unity's.
                localScaleField = parent == null ? worldScale : CoreMath.Divide(worldScale, parent.lossyScale);
            }
            PlayerLoop.SyncTree(gameObject);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.gameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }
    }

    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    // Vector and quaternion arithmetic the transform needs, written on the components.
    internal static class CoreMath
    {
        internal static Vector3 Add(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        internal static Vector3 Sub(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        internal static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
        }

        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f)
            {
                return new Quaternion(0f, 0f, 0f, 1f);
            }
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        internal static Vector3 Rotate(Quaternion q, Vector3 p)
        {
            float x = q.x * 2f, y = q.y * 2f, z = q.z * 2f;
            float xx = q.x * x, yy = q.y * y, zz = q.z * z;
            float xy = q.x * y, xz = q.x * z, yz = q.y * z;
            float wx = q.w * x, wy = q.w * y, wz = q.w * z;
            return new Vector3(
                (1f - (yy + zz)) * p.x + (xy - wz) * p.y + (xz + wy) * p.z,
                (xy + wz) * p.x + (1f - (xx + zz)) * p.y + (yz - wx) * p.z,
                (xz - wy) * p.x + (yz + wx) * p.y + (1f - (xx + yy)) * p.z);
        }
    }
}
