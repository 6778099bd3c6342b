// Stand-in for the Unity engine (UnityEngine): base Object with Unity's destroyed-object null semantics,
// Destroy/Instantiate/Find and DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        HideAndDontSave = 61
    }

    public class Object
    {
        static int nextId;
        internal int instanceId = NewId();
        internal bool destroyed;
        string objectName = "";

        public string name
        {
            get
            {
                Component c = this as Component;
                return (object)c != null && (object)c.owner != null ? c.owner.name : objectName;
            }
            set
            {
                Component c = this as Component;
                if ((object)c != null && (object)c.owner != null)
                {
                    c.owner.name = value;
                }
                else
                {
                    objectName = value ?? "";
                }
            }
        }

        public HideFlags hideFlags { get; set; }

        internal static int NewId()
        {
            return ++nextId;
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        /// <summary>True while the object exists (not destroyed).</summary>
        internal static bool Alive(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = Alive(a), aliveB = Alive(b);
            if (!aliveA || !aliveB)
            {
                return aliveA == aliveB;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return !Alive(this);
            }
            Object o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj))
            {
                PlayerLoop.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here. Unity refuses to destroy an asset unless it is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (Alive(obj))
            {
                PlayerLoop.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (Alive(go))
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, position, rotation);
        }

        /// <summary>First active object of the type in the scene, else null.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in PlayerLoop.FindAll(type))
            {
                return o;
            }
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(PlayerLoop.FindAll(type)).ToArray();
        }
    }
}
