// The start: blank placeholders for the references Unity would fill from the scenes and prefabs (there are none
// here). Missing art and layout are a blank object holding the component the field asks for and the components the
// game's code asks of that object (read from the code's IL).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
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

        /// <summary>The references of NGUI's own that the game relies on its prefabs setting.</summary>
        private static readonly HashSet<string> NguiReferences = new HashSet<string>
        {
            "UIInput.label", "UISprite.spriteAtlas", "UIScrollView.verticalScrollBar", "UIProgressBar.background"
        };

        /// <summary>The game's concrete scripts by lower-case name.</summary>
        private static readonly Dictionary<string, Type> Scripts = GameAssembly.GetTypes()
            .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && IsScript(t))
            .GroupBy(t => t.Name.ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First());

        private static readonly Dictionary<short, OpCode> OpCodesByValue = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        private static CodeReading reading;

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
            return PlayerLoop.MakePrefab(Build(NewObject(name), scripts.Select(s => new Ask(s, false)), 0));
        }

        /// <summary>
        /// Adds a script to an object under construction (or a prefab) and fills its references. A
        /// panel (NGPanel) is drawn by a UIPanel on its object, as NGUI panels are, and a button by a sprite.
        /// </summary>
        public static Component Add(GameObject go, Type script, int depth = 0)
        {
            if (typeof(NGPanel).IsAssignableFrom(script) && go.GetComponent<UIPanel>() == null)
            {
                go.AddComponent<UIPanel>();
            }

            if (script == typeof(UIButton) && go.GetComponent<UISprite>() == null)
            {
                go.AddComponent<UISprite>();
            }

            Component c = go.GetComponent(script) ?? go.AddComponent(script);
            Fill(c, depth);
            return c;
        }

        /// <summary>
        /// Gives each serialized reference of a game script (and each of NGUI's the game relies on) that
        /// is still null a blank placeholder: the component of that type on the object or a parent, when
        /// one holds it (a prefab's parts point to their panel); else a child object holding the component
        /// and what the code asks of it (a game script's references filled in turn), or, for a field named
        /// as a prefab, a blank prefab holding them (or the script the field is named after). NGUIManager's
        /// object fields are all its panel prefabs. An empty list of game scripts that the code indexes
        /// gets one. A field hidden from the inspector is the code's to set, not the scene's: it is left alone.
        /// Then what the scene sets beyond references (Layout).
        /// </summary>
        public static void Fill(Component component, int depth = 0)
        {
            if (depth > MaxDepth)
            {
                return;
            }

            for (Type t = component.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
            {
                bool script = IsScript(t);
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector), false) || !(script || NguiReferences.Contains(t.Name + "." + f.Name)))
                    {
                        continue;
                    }

                    object value = f.GetValue(component);
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && (Object)value == null)
                    {
                        bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || component is NGUIManager;
                        value = Holder(component, f.FieldType) ?? Make(f, prefab, component.gameObject, depth + 1);
                        if (value != null)
                        {
                            f.SetValue(component, value);
                        }
                    }
                    else if (script && ListOfScripts(f.FieldType) != null && (value == null || ((IList)value).Count == 0) && Code.Indexed.Contains(f.MetadataToken))
                    {
                        Type element = ListOfScripts(f.FieldType);
                        IList list = f.FieldType.IsArray ? Array.CreateInstance(element, 1) : (IList)Activator.CreateInstance(f.FieldType);
                        Component item = Add(NewObject(f.Name + "0", component.gameObject), element, depth + 1);
                        if (f.FieldType.IsArray)
                        {
                            list[0] = item;
                        }
                        else
                        {
                            list.Add(item);
                        }

                        f.SetValue(component, list);
                    }
                }
            }

            Layout.Complete(component, depth);
        }

        private static CodeReading Code
        {
            get { return reading ?? (reading = new CodeReading()); }
        }

        private static object Make(FieldInfo field, bool prefab, GameObject owner, int depth)
        {
            Type type = field.FieldType;
            List<Ask> asked;
            if (!Code.Asked.TryGetValue(field.MetadataToken, out asked))
            {
                asked = new List<Ask>();
            }

            if (type == typeof(GameObject) || type == typeof(Transform) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                Type script = type == typeof(GameObject) || type == typeof(Transform) ? (prefab ? ScriptNamed(field.Name) : null) : type;
                IEnumerable<Ask> asks = script != null ? new[] { new Ask(script, false) }.Concat(asked) : asked;
                GameObject go = Build(NewObject(field.Name, prefab ? null : owner), asks, depth);
                if (prefab)
                {
                    PlayerLoop.MakePrefab(go);
                }

                return type == typeof(GameObject) ? go : type == typeof(Transform) ? (object)go.transform : go.GetComponent(type);
            }

            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            }

            if (type == typeof(Material))
            {
                return new Material(Shader.Find("Unlit/Texture"));
            }

            // Art (textures, clips): a blank one where it can be made without values.
            return !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        }

        /// <summary>Adds the asked components (one asked of the object or its children only if none is there yet).</summary>
        private static GameObject Build(GameObject go, IEnumerable<Ask> asks, int depth)
        {
            foreach (Ask ask in asks.OrderBy(a => a.InChildren))
            {
                if (!ask.InChildren || go.GetComponentsInChildren(ask.Type, true).Length == 0)
                {
                    Add(go, ask.Type, depth);
                }
            }

            return go;
        }

        /// <summary>Another component of a game script's type on the object or a parent of it.</summary>
        private static Component Holder(Component component, Type type)
        {
            if (!IsScript(type) || !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }

            for (Transform t = component.transform; t != null; t = t.parent)
            {
                Component holder = t.GetComponent(type);
                if (holder != null && holder != component)
                {
                    return holder;
                }
            }

            return null;
        }

        /// <summary>The element type of an array or List of a game script (else null).</summary>
        private static Type ListOfScripts(Type type)
        {
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            return element != null && typeof(MonoBehaviour).IsAssignableFrom(element) && !element.IsAbstract && IsScript(element) ? element : null;
        }

        private static bool IsScript(Type t)
        {
            return t.Assembly == GameAssembly && !NguiTypes.Contains(t.Name);
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;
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

        /// <summary>A component the code asks of an object: GetComponent&lt;T&gt;, or GetComponent(s)InChildren&lt;T&gt;.</summary>
        private struct Ask
        {
            public readonly Type Type;
            public readonly bool InChildren;

            public Ask(Type type, bool inChildren)
            {
                this.Type = type;
                this.InChildren = inChildren;
            }
        }

        /// <summary>
        /// What the game's code does with its fields, read once from its IL: the components it takes from a
        /// field's object (field.GetComponent&lt;T&gt;()) or from a copy of it (NGUITools.AddChild(parent, field)
        /// or Instantiate(field), kept in a variable, then variable.GetComponent&lt;T&gt;()); and the lists it
        /// indexes (field[i]). Fields are known by their metadata token in the game's module.
        /// </summary>
        private sealed class CodeReading
        {
            public readonly Dictionary<int, List<Ask>> Asked = new Dictionary<int, List<Ask>>();
            public readonly HashSet<int> Indexed = new HashSet<int>();
            private readonly Dictionary<int, MethodBase> callees = new Dictionary<int, MethodBase>();

            public CodeReading()
            {
                const BindingFlags All = Declared | BindingFlags.Static;
                foreach (Type t in GameAssembly.GetTypes())
                {
                    foreach (MethodBase m in t.GetMethods(All).Cast<MethodBase>().Concat(t.GetConstructors(All)))
                    {
                        this.Read(this.Decode(m));
                    }
                }
            }

            private void Read(List<Instruction> code)
            {
                for (int i = 0; i < code.Count; i++)
                {
                    int field = code[i].Op == OpCodes.Ldfld || code[i].Op == OpCodes.Ldsfld ? code[i].Arg : 0;
                    if (field >> 24 != 0x04)
                    {
                        continue;
                    }

                    // Indexed: a few plain loads (the index), then get_Item or ldelem.
                    int n = i + 1;
                    while (n < code.Count && n < i + 4 && code[n].Callee == null && code[n].Op.Name.StartsWith("ld", StringComparison.Ordinal) && !code[n].Op.Name.StartsWith("ldelem", StringComparison.Ordinal))
                    {
                        n++;
                    }

                    if (n > i + 1 && n < code.Count && (code[n].Op.Name.StartsWith("ldelem", StringComparison.Ordinal) || Named(code[n], "get_Item")))
                    {
                        this.Indexed.Add(field);
                    }

                    int j = Skip(code, i + 1);
                    if (this.Take(code, j, field, false))
                    {
                        continue;
                    }

                    // A copy: AddChild(parent, field) right after, or Instantiate(field, ...) after the loads of its other arguments.
                    int call = j;
                    while (call < code.Count && call < i + 8
                           && (code[call].Callee == null ? !code[call].Op.Name.StartsWith("st", StringComparison.Ordinal) : code[call].Callee.Name.StartsWith("get_", StringComparison.Ordinal)))
                    {
                        call++;
                    }

                    if (call >= code.Count || !(Named(code[call], "AddChild") && call == j || Named(code[call], "Instantiate")))
                    {
                        continue;
                    }

                    j = Skip(code, call + 1);
                    string variable = j < code.Count && !this.Take(code, j, field, true) ? Variable(code[j], "st") : null;
                    for (int k = j + 1; variable != null && k < code.Count; k++)
                    {
                        if (Variable(code[k], "ld") == variable)
                        {
                            this.Take(code, Skip(code, k + 1), field, true);
                        }
                    }
                }
            }

            /// <summary>
            /// Notes a GetComponent-like call at j as asked of the field's object; false if there is none. What
            /// is asked of the children of a field's own object (not a copy) is made at run time.
            /// </summary>
            private bool Take(List<Instruction> code, int j, int field, bool copy)
            {
                var callee = j < code.Count ? code[j].Callee as MethodInfo : null;
                if (callee == null || !callee.IsGenericMethod || !callee.Name.StartsWith("GetComponent", StringComparison.Ordinal) || callee.Name.Contains("Parent"))
                {
                    return false;
                }

                var ask = new Ask(callee.GetGenericArguments()[0], callee.Name.Contains("InChildren"));
                if (!typeof(Component).IsAssignableFrom(ask.Type) || ask.Type.IsAbstract || ask.InChildren && !copy
                    || new[] { typeof(Transform), typeof(MonoBehaviour), typeof(Behaviour), typeof(Component) }.Contains(ask.Type))
                {
                    return true;
                }

                List<Ask> asks;
                if (!this.Asked.TryGetValue(field, out asks))
                {
                    this.Asked[field] = asks = new List<Ask>();
                }

                if (!asks.Contains(ask))
                {
                    asks.Add(ask);
                }

                return true;
            }

            /// <summary>Steps over casts and the gameObject/transform getters.</summary>
            private static int Skip(List<Instruction> code, int j)
            {
                while (j < code.Count && (code[j].Op == OpCodes.Castclass || code[j].Op == OpCodes.Isinst || Named(code[j], "get_gameObject") || Named(code[j], "get_transform")))
                {
                    j++;
                }

                return j;
            }

            private static bool Named(Instruction x, string name)
            {
                return x.Callee != null && x.Callee.Name == name;
            }

            /// <summary>The local ("l" and its index) or field ("f" and its token) that a st/ld instruction uses.</summary>
            private static string Variable(Instruction x, string prefix)
            {
                string name = x.Op.Name;
                if (name == prefix + "fld")
                {
                    return "f" + x.Arg;
                }

                if (name == prefix + "loc" || name == prefix + "loc.s")
                {
                    return "l" + x.Arg;
                }

                return name.StartsWith(prefix + "loc.", StringComparison.Ordinal) ? "l" + name.Substring(prefix.Length + 4) : null;
            }

            /// <summary>The method's instructions, each with its operand (a token or a local's index; 0 for others) and the method it calls.</summary>
            private List<Instruction> Decode(MethodBase m)
            {
                var code = new List<Instruction>();
                MethodBody body = m.GetMethodBody();
                byte[] il = body != null ? body.GetILAsByteArray() : new byte[0];
                for (int i = 0; i < il.Length;)
                {
                    OpCode op = OpCodesByValue[il[i] == 0xFE ? unchecked((short)(0xFE00 | il[i + 1])) : il[i]];
                    i += op.Size;
                    int size;
                    switch (op.OperandType)
                    {
                        case OperandType.InlineNone: size = 0; break;
                        case OperandType.ShortInlineBrTarget:
                        case OperandType.ShortInlineI:
                        case OperandType.ShortInlineVar: size = 1; break;
                        case OperandType.InlineVar: size = 2; break;
                        case OperandType.InlineI8:
                        case OperandType.InlineR: size = 8; break;
                        case OperandType.InlineSwitch: size = 4 + 4 * BitConverter.ToInt32(il, i); break;
                        default: size = 4; break;
                    }

                    var x = new Instruction { Op = op, Arg = size == 1 ? il[i] : size == 2 ? BitConverter.ToUInt16(il, i) : size == 4 ? BitConverter.ToInt32(il, i) : 0 };
                    if ((op == OpCodes.Call || op == OpCodes.Callvirt) && !this.callees.TryGetValue(x.Arg, out x.Callee))
                    {
                        try
                        {
                            x.Callee = m.Module.ResolveMethod(x.Arg);
                        }
                        catch (ArgumentException)
                        {
                        }

                        this.callees[x.Arg] = x.Callee;
                    }

                    code.Add(x);
                    i += size;
                }

                return code;
            }
        }

        private struct Instruction
        {
            public OpCode Op;
            public int Arg;
            public MethodBase Callee;
        }
    }
}
