// Stand-in for the game engine's API (not the engine): reads view files (the text descriptions of
// prefabs and scenes under Resources) into objects.
//
//   # comment                       blank lines are skipped; 2 spaces of indentation per level
//   Name: Type Type(member=value; member=value) Full.Name.Type
//   -Name: ...                      '-' : the object starts inactive
//   Transform(localPosition=0,1,0)  sets members of the object's own transform (GameObject(...) too)
// Values: as written for strings ("..." quotes keep ';' ')' and spaces, with \" \\ \n escapes),
// numbers, true/false, enum names, Vector2/Vector3/Color/Rect as comma-separated numbers (Color
// also #RRGGBB[AA], Quaternion 3 Euler angles or x,y,z,w), arrays and lists as elements joined by
// '|', assets by Resources path, null, and @Name or @Root/Path for an object of the same view
// (its GameObject, Transform or component of the member's type).
using System;
using System.Collections;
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
            foreach (var raw in File.ReadAllLines(file))
            {
                n++;
                var line = raw.Replace("\t", "  ").TrimEnd();
                var text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#")) continue;
                string where = Path.GetFileName(file) + ":" + n + ": ";
                try
                {
                    int indent = line.Length - line.TrimStart().Length;
                    if (indent % 2 != 0 || indent / 2 > stack.Count) throw new FormatException("bad indentation");
                    int level = indent / 2;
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
                            AddComponent(go, tok, roots, later, where);
                }
                catch (Exception e) when (!(e is FormatException f && f.Message.StartsWith(where)))
                {
                    throw new FormatException(where + e.Message, e);
                }
            }
            foreach (var a in later) a();
            return roots;
        }

        static void AddComponent(GameObject go, string tok, List<GameObject> roots, List<Action> later, string where)
        {
            int paren = tok.IndexOf('(');
            var typeName = paren < 0 ? tok : tok.Substring(0, paren);
            if (paren >= 0 && !tok.EndsWith(")")) throw new FormatException("missing ')' after " + typeName);
            object target;
            if (typeName == "GameObject") target = go;
            else if (typeName == "Transform") target = go.transform;
            else
            {
                var t = ResolveType(typeName) ?? throw new FormatException("unknown component type " + typeName);
                var pre = go.components.FirstOrDefault(c => c.autoAdded && c.GetType() == t);
                if (pre != null) pre.autoAdded = false;
                target = pre ?? Engine.AddComponent(go, t);
            }
            if (paren < 0) return;
            foreach (var arg in Split(tok.Substring(paren + 1, tok.Length - paren - 2), ';'))
            {
                int eq = arg.IndexOf('=');
                if (eq < 0) throw new FormatException("expected member=value in " + arg);
                var member = arg.Substring(0, eq).Trim();
                var (value, quoted) = Unquote(arg.Substring(eq + 1).Trim());
                var (mtype, set) = Member(target, member) ?? throw new FormatException(target.GetType().Name + " has no member " + member);
                var elem = Element(mtype);
                if (!quoted && value.StartsWith("@") && typeof(Object).IsAssignableFrom(elem ?? mtype))
                    later.Add(() =>
                    {
                        try { set(Parse(value, mtype, roots)); }
                        catch (Exception e) { throw new FormatException(where + e.Message, e); }
                    });
                else set(Parse(value, mtype, roots, quoted));
            }
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static (Type, Action<object>)? Member(object target, string name)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var ignoreCase in new[] { false, true })
                for (var t = target.GetType(); t != null; t = t.BaseType)
                {
                    var cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                    var p = t.GetProperties(f).FirstOrDefault(x => string.Equals(x.Name, name, cmp) && x.CanWrite && x.GetIndexParameters().Length == 0);
                    if (p != null) return (p.PropertyType, v => p.SetValue(target, v));
                    var fi = t.GetFields(f).FirstOrDefault(x => string.Equals(x.Name, name, cmp) && !x.IsLiteral);
                    if (fi != null) return (fi.FieldType, v => fi.SetValue(target, v));
                }
            return null;
        }

        static object Parse(string v, Type t, List<GameObject> roots, bool quoted = false)
        {
            if (t == typeof(string) || t == typeof(object)) return v;
            if (!quoted && v == "null" && !t.IsValueType) return null;
            var elem = Element(t);
            if (elem != null)
            {
                var items = v.Length == 0 ? new List<string>() : Split(v, '|', false);
                var arr = Array.CreateInstance(elem, items.Count);
                for (int i = 0; i < items.Count; i++) { var (s, q) = Unquote(items[i].Trim()); arr.SetValue(Parse(s, elem, roots, q), i); }
                if (t.IsArray) return arr;
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in arr) list.Add(x);
                return list;
            }
            if (v.StartsWith("@") && typeof(Object).IsAssignableFrom(t)) return Reference(v.Substring(1), t, roots);
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(bool)) return v == "1" || bool.Parse(v);
            if (t == typeof(Vector2)) { var a = Nums(v, 2); return new Vector2(a[0], a[1]); }
            if (t == typeof(Vector3)) { var a = Nums(v, 3); return new Vector3(a[0], a[1], a[2]); }
            if (t == typeof(Rect)) { var a = Nums(v, 4); return new Rect(a[0], a[1], a[2], a[3]); }
            if (t == typeof(Quaternion))
            {
                var a = Nums(v, 3, 4);
                return a.Length == 3 ? Quaternion.Euler(a[0], a[1], a[2]) : new Quaternion(a[0], a[1], a[2], a[3]);
            }
            if (t == typeof(Color))
            {
                if (v.StartsWith("#"))
                {
                    var h = v.Substring(1);
                    Func<int, float> c = i => i + 2 <= h.Length ? int.Parse(h.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1;
                    return new Color(c(0), c(2), c(4), c(6));
                }
                var a = Nums(v, 3, 4);
                return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1);
            }
            if (typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
                return Resources.Load(v, t) ?? throw new FormatException("no " + t.Name + " at Resources path " + v);
            return Convert.ChangeType(v, t, I);
        }

        static float[] Nums(string v, int min, int max = 0)
        {
            var a = v.Split(',').Select(x => float.Parse(x.Trim(), I)).ToArray();
            if (a.Length < min || a.Length > Math.Max(min, max)) throw new FormatException("expected " + min + (max > 0 ? " or " + max : "") + " numbers: " + v);
            return a;
        }

        static object Reference(string path, Type t, List<GameObject> roots)
        {
            GameObject go = null;
            var segs = path.Split(new[] { '/' }, 2);
            var all = new List<GameObject>();
            foreach (var r in roots) Walk(r, all);
            if (segs.Length == 2)
                go = all.Select(g => g.name == segs[0] ? g.transform.Find(segs[1]) : null).FirstOrDefault(x => x != null)?.gameObject;
            else go = all.FirstOrDefault(g => g.name == path);
            if (go == null) throw new FormatException("no object @" + path + " in this view");
            if (t == typeof(GameObject) || t == typeof(Object)) return go;
            return go.GetComponent(t) ?? throw new FormatException("@" + path + " has no " + t.Name);
        }
        static void Walk(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var c in g.transform.children) Walk(c.gameObject, into);
        }

        /// <summary>A component type by simple or full name, from every loaded assembly.</summary>
        internal static Type ResolveType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var hit)) return hit;
                var found = Find(name);
                if (found == null) { LoadReferenced(); found = Find(name); }
                if (found == null) { LoadBeside(); found = Find(name); }
                if (found != null) types[name] = found;
                return found;
            }
        }
        static Type Find(string name)
        {
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == name || t.Name == name)).ToList();
            return all.FirstOrDefault(t => t.FullName == name)
                ?? all.FirstOrDefault(t => string.IsNullOrEmpty(t.Namespace))
                ?? all.FirstOrDefault(t => t.Namespace == "UnityEngine")
                ?? all.OrderBy(t => t.FullName, StringComparer.Ordinal).FirstOrDefault();
        }
        static void LoadBeside()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (var dll in Directory.EnumerateFiles(AppContext.BaseDirectory, "*.dll"))
                try { var n = AssemblyName.GetAssemblyName(dll); if (seen.Add(n.Name)) Assembly.Load(n); } catch { }
        }
        static void LoadReferenced()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var todo = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (todo.Count > 0)
                foreach (var r in todo.Dequeue().GetReferencedAssemblies())
                    if (seen.Add(r.Name))
                        try { todo.Enqueue(Assembly.Load(r)); } catch { }
        }

        /// <summary>Splits at sep outside parentheses and quotes; drops empty parts.</summary>
        static List<string> Split(string s, char sep, bool dropEmpty = true)
        {
            var parts = new List<string>();
            var cur = new StringBuilder();
            int depth = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quote && c == '\\' && i + 1 < s.Length) { cur.Append(c).Append(s[++i]); continue; }
                if (c == '"') quote = !quote;
                else if (!quote && c == '(') depth++;
                else if (!quote && c == ')') depth--;
                else if (!quote && depth == 0 && c == sep) { parts.Add(cur.ToString()); cur.Clear(); continue; }
                cur.Append(c);
            }
            parts.Add(cur.ToString());
            return dropEmpty ? parts.Select(p => p.Trim()).Where(p => p.Length > 0).ToList() : parts;
        }

        static (string, bool) Unquote(string v)
        {
            if (v.Length < 2 || v[0] != '"' || v[v.Length - 1] != '"') return (v, false);
            var sb = new StringBuilder();
            for (int i = 1; i < v.Length - 1; i++)
            {
                char c = v[i];
                if (c == '\\' && i + 1 < v.Length - 1) { c = v[++i]; if (c == 'n') c = '\n'; }
                sb.Append(c);
            }
            return (sb.ToString(), true);
        }
    }
}
