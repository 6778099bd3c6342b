// Stand-in for the Unity engine (UnityEngine): what Unity's serializer does for a script's serialized fields
// (public or [SerializeField], non-static, not [NonSerialized]): defaults for unassigned fields when a component
// is created, and the field copy (with references into the cloned tree remapped) done by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Unity's serializer stops descending after 10 nested levels, but this stub stops at 7.
        /// Past this limit, FillDefaults leaves a null field unset. CopyValue also hands back the
        /// original object rather than a copy, at depths where Unity would still handle the field.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineType(Type t)
        {
            return t.Assembly == engine;
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Unity serializes primitives, enums, strings, object references, [Serializable] plain classes and
        /// structs, engine value types, and one-level arrays/List&lt;T&gt; of those.</summary>
        internal static bool IsSerializable(Type t, bool allowCollection = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            }
            if (IsList(t))
            {
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            }
            if (t.IsInterface || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer)
            {
                return false;
            }
            if (IsEngineType(t))
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        /// <summary>The serialized fields of a script type (fields declared in engine types are not included).</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (fieldCache.TryGetValue(type, out result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly
                        && !f.IsLiteral && IsSerializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        /// <summary>All state fields of an engine (holder) type, except the runtime bookkeeping of the base classes.</summary>
        static IEnumerable<FieldInfo> EngineFields(Type type)
        {
            for (Type t = type; t != null && IsEngineType(t); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Transform)
                    || t == typeof(GameObject) || t == typeof(ScriptableObject))
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!f.IsInitOnly && !f.IsLiteral)
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>Runs the parameterless constructor if there is one; else an uninitialized instance.</summary>
        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(Declared, null, Type.EmptyTypes, null) == null)
            {
                object o = RuntimeHelpers.GetUninitializedObject(t);
                if (o is Object)
                {
                    ((Object)o).instanceId = Object.NewId();
                }
                return o;
            }
            return Activator.CreateInstance(t, true);
        }

        /// <summary>Gives unassigned (null) serialized fields what Unity gives them: "" for strings, empty arrays and
        /// lists, new instances of [Serializable] classes; object references stay null.</summary>
        internal static void FillDefaults(object target)
        {
            FillDefaults(target, 0);
        }

        static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum)
                {
                    continue;
                }
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string))
                    {
                        value = "";
                    }
                    else if (t.IsArray)
                    {
                        value = Array.CreateInstance(t.GetElementType(), 0);
                    }
                    else if (IsList(t))
                    {
                        value = Activator.CreateInstance(t);
                    }
                    else if (depth < MaxDepth)
                    {
                        value = NewInstance(t);
                        if (!IsEngineType(t))
                        {
                            FillDefaults(value, depth + 1);
                        }
                    }
                    f.SetValue(target, value);
                }
                else if (!IsEngineType(t) && !(value is string) && !(value is IEnumerable) && depth < MaxDepth)
                {
                    FillDefaults(value, depth + 1);
                    if (t.IsValueType)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>Copies the serialized state of src into dst (all fields for engine types), remapping references.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            IEnumerable<FieldInfo> fields = IsEngineType(src.GetType()) ? EngineFields(src.GetType()) : Fields(src.GetType());
            foreach (FieldInfo f in fields)
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate)
            {
                return v;
            }
            Object o = v as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (depth >= MaxDepth)
            {
                return v;
            }
            Type t = v.GetType();
            Array array = v as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (IsList(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (!IsSerializable(t) || (t.IsValueType && IsEngineType(t)))
            {
                return v;
            }
            object clone = NewInstance(t);
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }
    }

    internal static class Cloner
    {
        /// <summary>Object.Instantiate: clones a GameObject tree (or a component's tree, or an asset).</summary>
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcRoot = original as GameObject;
            if ((object)srcRoot == null && original is Component)
            {
                srcRoot = ((Component)original).gameObject;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            if ((object)srcRoot == null)
            {
                Object copy = (Object)Serialization.NewInstance(original.GetType());
                if (copy is ScriptableObject && !PlayerLoop.assets.Contains(copy))
                {
                    PlayerLoop.assets.Add(copy);
                }
                map[original] = copy;
                Serialization.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            PlayerLoop.building = true;
            try
            {
                root = CloneTree(srcRoot, null, map, pairs);
            }
            finally
            {
                PlayerLoop.building = false;
            }
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                Serialization.CopyFields(p.Key, p.Value, map);
                Behaviour b = p.Key as Behaviour;
                if ((object)b != null)
                {
                    ((Behaviour)p.Value).enabledFlag = b.enabledFlag;
                }
            }
            root.name = srcRoot.name + "(Clone)";
            root.transform.localPosition = position ?? srcRoot.transform.position;
            root.transform.localRotation = rotation ?? srcRoot.transform.rotation;
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.inScene = true;
            }
            PlayerLoop.Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name);
            go.activeFlag = src.activeFlag;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            Transform st = src.transform, t = go.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if ((object)parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Serialization.NewInstance(c.GetType());
                go.Attach(copy);
                if (copy is MonoBehaviour)
                {
                    PlayerLoop.behaviours.Add((MonoBehaviour)copy);
                }
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.children)
            {
                CloneTree(child.gameObject, t, map, pairs);
            }
            return go;
        }
    }
}
