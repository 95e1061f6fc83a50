// Stand-in for the game engine's API (not the engine): reads view files (the text descriptions of
// prefabs and scenes under Resources) into objects.
//
//   # comment                       blank lines are skipped; 2 spaces of indentation per level
//   Name: Type Type(member=value; member=value) Full.Name.Type
//   -Name: ...                      '-' : the object starts inactive
//   Transform(localPosition=0,1,0)  sets members of the object's own transform
// Values: strings as written, numbers, true/false, Vector3 as three comma-separated numbers, and
// @Name for an object of the same view (its GameObject, Transform or component of the member's type).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class ViewFile
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly CultureInfo I = CultureInfo.InvariantCulture;

        internal static GameObject BuildPrefab(string file) => Build(file).FirstOrDefault();

        /// <summary>The roots of the view, built as prefab objects (not yet in the scene).</summary>
        internal static List<GameObject> Build(string file)
        {
            var roots = new List<GameObject>();
            var stack = new List<GameObject>();
            var later = new List<Action>();
            int n = 0;
            foreach (var line in File.ReadAllLines(file))
            {
                n++;
                var text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#")) continue;
                try
                {
                    int level = (line.Length - line.TrimStart().Length) / 2;
                    stack.RemoveRange(level, stack.Count - level);
                    bool inactive = text.StartsWith("-");
                    if (inactive) text = text.Substring(1).TrimStart();
                    int colon = text.IndexOf(':');
                    var name = (colon < 0 ? text : text.Substring(0, colon)).Trim();
                    var go = new GameObject(name, false) { activeFlag = !inactive };
                    if (level > 0)
                    {
                        var p = stack[level - 1].transform;
                        go.transform.parentT = p;
                        p.children.Add(go.transform);
                    }
                    else roots.Add(go);
                    stack.Add(go);
                    if (colon >= 0)
                        foreach (var tok in Split(text.Substring(colon + 1), ' '))
                            AddComponent(go, tok, roots, later);
                }
                catch (Exception e) { throw new FormatException(Path.GetFileName(file) + ":" + n + ": " + e.Message, e); }
            }
            foreach (var a in later) a();
            return roots;
        }

        static void AddComponent(GameObject go, string tok, List<GameObject> roots, List<Action> later)
        {
            int paren = tok.IndexOf('(');
            var typeName = paren < 0 ? tok : tok.Substring(0, paren);
            object target = typeName == "Transform" ? go.transform
                : Engine.AddComponent(go, ResolveType(typeName) ?? throw new FormatException("unknown component type " + typeName));
            if (paren < 0) return;
            foreach (var arg in Split(tok.Substring(paren + 1, tok.Length - paren - 2), ';'))
            {
                int eq = arg.IndexOf('=');
                var member = arg.Substring(0, eq).Trim();
                var value = arg.Substring(eq + 1).Trim();
                var (mtype, set) = Member(target, member) ?? throw new FormatException(target.GetType().Name + " has no member " + member);
                if (value.StartsWith("@")) later.Add(() => set(Reference(value.Substring(1), mtype, roots)));
                else set(Parse(value, mtype));
            }
        }

        static (Type, Action<object>)? Member(object target, string name)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, f);
                if (p != null && p.CanWrite) return (p.PropertyType, v => p.SetValue(target, v));
                var fi = t.GetField(name, f);
                if (fi != null) return (fi.FieldType, v => fi.SetValue(target, v));
            }
            return null;
        }

        static object Parse(string v, Type t)
        {
            if (t == typeof(string)) return v;
            if (t == typeof(Vector3))
            {
                var a = v.Split(',').Select(x => float.Parse(x, I)).ToArray();
                return new Vector3(a[0], a[1], a[2]);
            }
            return Convert.ChangeType(v, t, I);
        }

        /// <summary>The object of that name in the view: itself, or its component of type t.</summary>
        static object Reference(string name, Type t, List<GameObject> roots)
        {
            var all = new List<GameObject>();
            foreach (var r in roots) Walk(r, all);
            var go = all.FirstOrDefault(g => g.name == name) ?? throw new FormatException("no object @" + name + " in this view");
            return t == typeof(GameObject) ? go : go.GetComponent(t);
        }
        static void Walk(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var c in g.transform.children) Walk(c.gameObject, into);
        }

        /// <summary>A component type by simple or full name, from the loaded assemblies or, when none
        /// has it, from the DLLs beside the program.</summary>
        internal static Type ResolveType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var hit)) return hit;
                var found = Find(name);
                if (found == null) { LoadBeside(); found = Find(name); }
                if (found != null) types[name] = found;
                return found;
            }
        }
        static Type Find(string name) => AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
            .FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name));
        static void LoadBeside()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (var dll in Directory.EnumerateFiles(AppContext.BaseDirectory, "*.dll"))
                try { var n = AssemblyName.GetAssemblyName(dll); if (seen.Add(n.Name)) Assembly.Load(n); } catch { }
        }

        /// <summary>Splits at sep outside parentheses; drops empty parts.</summary>
        static List<string> Split(string s, char sep)
        {
            var parts = new List<string>();
            var cur = new StringBuilder();
            int depth = 0;
            foreach (char c in s)
            {
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (depth == 0 && c == sep) { parts.Add(cur.ToString()); cur.Clear(); continue; }
                cur.Append(c);
            }
            parts.Add(cur.ToString());
            return parts.Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
        }
    }
}
