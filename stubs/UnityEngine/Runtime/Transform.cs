// Stand-in for the Unity engine (UnityEngine): Transform hierarchy with local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp = Vector3.zero;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        internal Transform()
        {
        }

        public bool hasChanged { get; set; }

        public Vector3 localPosition
        {
            get { return lp; }
            set { lp = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return lr; }
            set { lr = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return ls; }
            set { ls = value; hasChanged = true; }
        }

        public Vector3 position
        {
            get { return (object)parentT == null ? lp : parentT.TransformPoint(lp); }
            set { localPosition = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)parentT == null ? lr : parentT.rotation * lr; }
            set { localRotation = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // Unity derives lossyScale from the world rotation-and-scale matrix, so rotations
            // change which axis gets which scale. This stub multiplies the scales axis by axis and
            // ignores rotation. Example: a child with unit scale, rotated 90 degrees about z,
            // under a parent scaled (2,1,1). Unity reports about (1,2,1); this stub gives (2,1,1).
            get { return (object)parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return lr.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
                return (object)parentT == null ? m : parentT.localToWorldMatrix * m;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, point);
            return (object)parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = (object)parentT == null ? point : parentT.InverseTransformPoint(point);
            v = Quaternion.Inverse(lr) * (v - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
        {
            Apply(Quaternion.Euler(eulerAngles), relativeTo);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            Apply(Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle)), relativeTo);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Apply(Quaternion.AngleAxis(angle, axis), relativeTo);
        }

        void Apply(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = lr * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        /// <summary>Setting the parent keeps the world position, rotation and scale (as Unity does).</summary>
        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if ((object)newParent == (object)parentT)
            {
                return;
            }
            for (Transform t = newParent; (object)t != null; t = t.parentT)
            {
                if (t == this)
                {
                    return;
                }
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = owner.activeInHierarchy;
            if ((object)parentT != null)
            {
                parentT.children.Remove(this);
            }
            parentT = newParent;
            if ((object)newParent != null)
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = (object)parentT == null ? Vector3.one : parentT.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = owner.activeInHierarchy;
            if (wasActive && !isActive)
            {
                PlayerLoop.Deactivate(owner);
            }
            else if (!wasActive && isActive)
            {
                PlayerLoop.Activate(owner);
            }
            hasChanged = true;
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.parentT != null)
                {
                    t = t.parentT;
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
            // An index out of range throws ArgumentOutOfRangeException from the list here; Unity
            // throws UnityException "Transform child out of bounds".
            return children[index];
        }

        /// <summary>Finds a child by name or by path "a/b/c" (inactive children included).</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public void DetachChildren()
        {
            foreach (Transform c in children.ToArray())
            {
                c.parent = null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            // The enumerator walks a copy taken when it is created, so reparenting children inside
            // a foreach still visits each one once. Unity's enumerator reads the live child list
            // by index instead.
            return children.ToArray().GetEnumerator();
        }
    }
}
