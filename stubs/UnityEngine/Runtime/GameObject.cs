// Stand-in for the Unity engine (UnityEngine): GameObject with components, active state, tags and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        /// <summary>False for prefabs/assets (and clones under construction): no messages, not found.</summary>
        internal bool inScene;
        internal bool keepOnLoad;
        readonly Transform transformComponent;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            inScene = !PlayerLoop.building;
            transformComponent = new Transform();
            Attach(transformComponent);
            PlayerLoop.gameObjects.Add(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        // Unity 4 component shortcuts (GetComponent lookups).
        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        /// <summary>
        /// Any int is kept here. Unity accepts only layers 0 to 31 and logs an error for any other
        /// value.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return tagName; }
            // Any string is accepted here. Unity throws a UnityException for a tag that is not
            // defined in the tag manager.
            set { tagName = value; }
        }

        public bool activeSelf
        {
            get { return activeFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transformComponent.parent;
                return inScene && activeFlag && !destroyed && ((object)p == null || p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>Sends OnEnable (and Awake the first time) / OnDisable down the tree as the state changes.</summary>
        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            Transform p = transformComponent.parent;
            bool parentActive = inScene && ((object)p == null || p.gameObject.activeInHierarchy);
            if (!value && parentActive)
            {
                PlayerLoop.Deactivate(this);
            }
            activeFlag = value;
            if (value && parentActive)
            {
                PlayerLoop.Activate(this);
            }
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the [RequireComponent] types first; Awake/OnEnable run now if the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            // Only the first type of each RequireComponent is added here. Unity's attribute can
            // name up to three types, and Unity adds all of them.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && (object)GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Serialization.FillDefaults(c);
            Attach(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                PlayerLoop.behaviours.Add(mb);
                if (activeInHierarchy)
                {
                    PlayerLoop.Activate(mb);
                }
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            Collect(type, false, false, list);
            return list.ToArray();
        }

        public T[] GetComponents<T>()
        {
            return Cast<T>(GetComponents(typeof(T)));
        }

        public Component GetComponentInChildren(Type type)
        {
            List<Component> list = new List<Component>();
            Collect(type, true, false, list);
            return list.Count > 0 ? list[0] : null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            Collect(type, true, includeInactive, list);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transformComponent; (object)t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if ((object)c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        void Collect(Type type, bool children, bool includeInactive, List<Component> list)
        {
            if (children && !includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            if (children)
            {
                foreach (Transform child in transformComponent.children.ToArray())
                {
                    child.gameObject.Collect(type, true, includeInactive, list);
                }
            }
        }

        static T[] Cast<T>(Component[] found)
        {
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++)
            {
                result[i] = (T)(object)found[i];
            }
            return result;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Messages.Send(new[] { this }, methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }
    }
}
