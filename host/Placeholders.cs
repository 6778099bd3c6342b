// The start: blank placeholders for the references Unity would fill from the scenes and prefabs (there are none
// here). Missing art and layout are a blank object holding the component the field asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Placeholders
    {
        /// <summary>How deep placeholders are filled with placeholders of their own.</summary>
        private const int MaxDepth = 4;

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Assembly GameAssembly = typeof(GameController).Assembly;

        /// <summary>NGUI's classes (compiled into the game's assembly); NGUI looks after its own references.</summary>
        private static readonly HashSet<string> NguiTypes = new HashSet<string>(
            typeof(Placeholders).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "NguiTypes").Value.Split(';'));

        /// <summary>The game's concrete scripts by lower-case name.</summary>
        private static readonly Dictionary<string, Type> Scripts = GameAssembly.GetTypes()
            .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && IsScript(t))
            .GroupBy(t => t.Name.ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First());

        /// <summary>A new object that gets no messages while it is built: inactive, or under an inactive parent.</summary>
        public static GameObject NewObject(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            if (parent == null)
            {
                go.SetActive(false);
            }
            else
            {
                go.transform.parent = parent.transform;
            }

            return go;
        }

        /// <summary>A prefab holding the given scripts, their references filled.</summary>
        public static GameObject Prefab(string name, params Type[] scripts)
        {
            return Prefab(name, 0, scripts);
        }

        private static GameObject Prefab(string name, int depth, params Type[] scripts)
        {
            GameObject go = NewObject(name);
            foreach (Type script in scripts)
            {
                Add(go, script, depth);
            }

            return PlayerLoop.MakePrefab(go);
        }

        /// <summary>
        /// Adds a script to an object under construction (or a prefab) and fills its references. A
        /// panel (NGPanel) is drawn by a UIPanel on its object, as NGUI panels are.
        /// </summary>
        public static Component Add(GameObject go, Type script, int depth = 0)
        {
            if (typeof(NGPanel).IsAssignableFrom(script) && go.GetComponent<UIPanel>() == null)
            {
                go.AddComponent<UIPanel>();
            }

            Component c = go.GetComponent(script) ?? go.AddComponent(script);
            Fill(c, depth);
            return c;
        }

        /// <summary>
        /// Gives each serialized reference of a game script that is still null a blank placeholder: a
        /// child object holding the component (a game script's filled in turn), or, for a field named
        /// as a prefab, a blank prefab holding the component (or the script the field is named after).
        /// NGUIManager's object fields are all its panel prefabs.
        /// </summary>
        public static void Fill(Component component, int depth = 0)
        {
            if (depth > MaxDepth)
            {
                return;
            }

            for (Type t = component.GetType(); t != null && IsScript(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!IsSerializedReference(f) || (Object)f.GetValue(component) != null)
                    {
                        continue;
                    }

                    bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || component is NGUIManager;
                    object value = Make(f.FieldType, f.Name, prefab, component.gameObject, depth + 1);
                    if (value != null)
                    {
                        f.SetValue(component, value);
                    }
                }
            }
        }

        private static object Make(Type type, string name, bool prefab, GameObject owner, int depth)
        {
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                Type script = prefab ? ScriptNamed(name) : null;
                GameObject go = prefab ? Prefab(name, depth, script != null ? new[] { script } : Type.EmptyTypes) : NewObject(name, owner);
                return type == typeof(Transform) ? (object)go.transform : go;
            }

            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }

                if (prefab)
                {
                    return Prefab(name, depth, type).GetComponent(type);
                }

                return Add(NewObject(name, owner), type, depth);
            }

            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            }

            // Art (textures, clips, materials): a blank one where it can be made without values.
            return !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        }

        private static bool IsScript(Type t)
        {
            return t.Assembly == GameAssembly && !NguiTypes.Contains(t.Name);
        }

        private static bool IsSerializedReference(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false)
                   && !f.IsInitOnly && typeof(Object).IsAssignableFrom(f.FieldType);
        }

        /// <summary>The game script a prefab or object field is named after ("ngIconFactoryPrefab": IconFactory).</summary>
        private static Type ScriptNamed(string fieldName)
        {
            string name = fieldName;
            if (name.StartsWith("ng", StringComparison.Ordinal) && name.Length > 2 && char.IsUpper(name[2]))
            {
                name = name.Substring(2);
            }

            int prefab = name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase);
            if (prefab > 0)
            {
                name = name.Substring(0, prefab);
            }

            name = name.ToLowerInvariant();
            Type script;
            if (Scripts.TryGetValue(name, out script) || Scripts.TryGetValue(name + "panel", out script))
            {
                return script;
            }

            return name.EndsWith("panel", StringComparison.Ordinal) && Scripts.TryGetValue(name.Substring(0, name.Length - 5), out script) ? script : null;
        }
    }
}
