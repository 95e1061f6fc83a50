// Stand-in for the game engine's API (not the engine): assets (material, mesh, textures, text,
// audio clip, animator controller, asset bundles) and Resources.Load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            renderQueue = source.renderQueue;
            mainTexture = source.mainTexture;
        }
        public int renderQueue { get; set; } = 2000;
        public Texture mainTexture { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        /// <summary>True for the standard "_Color" and "_MainTex", and for anything set before.</summary>
        public bool HasProperty(string name) => name == "_Color" || name == "_MainTex" || colors.ContainsKey(name) || floats.ContainsKey(name);
        public void SetColor(string name, Color color) { colors[name] = color; }
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        internal override Object CloneAsset() => new Material(this);
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
        /// <summary>Per-vertex normals: the sum of the adjacent faces' normals, normalised.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var f = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data ?? new byte[0]; }
        public byte[] bytes => (byte[])data.Clone();
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Plain: bundles are not used here (the settings turn them off).</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
        public Object LoadAsset(string name) => null;
        public string[] GetAllAssetNames() => new string[0];
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }
    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }

    /// <summary>Loads from the folder "Resources" beside the program: path segments match without
    /// regard to case, any extension. Views give prefabs (not scene objects).</summary>
    public static class Resources
    {
        internal static string root;
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] order = { ".view", ".xml", ".txt", ".json", ".bytes", ".controller", ".mat", ".png", ".jpg", ".wav", ".ogg", ".mp3" };

        internal static string Root => root ?? Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void Reset() { cache.Clear(); }

        /// <summary>The file for a resource path, or null.</summary>
        internal static string Locate(string path, params string[] exts)
        {
            var segs = path.Replace('\\', '/').Trim('/').Split('/').Where(s => s.Length > 0).ToArray();
            if (segs.Length == 0 || !Directory.Exists(Root)) return null;
            IEnumerable<string> dirs = new[] { Root };
            for (int i = 0; i < segs.Length - 1; i++)
            {
                var seg = segs[i];
                dirs = dirs.SelectMany(Directory.EnumerateDirectories)
                    .Where(d => string.Equals(Path.GetFileName(d), seg, StringComparison.OrdinalIgnoreCase)).OrderBy(d => d, StringComparer.Ordinal).ToList();
            }
            var last = segs[segs.Length - 1];
            var files = dirs.SelectMany(Directory.EnumerateFiles)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase))
                .Where(f => exts.Length == 0 || exts.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => { int i = Array.IndexOf(order, Path.GetExtension(f).ToLowerInvariant()); return i < 0 ? 99 : i; })
                .ThenBy(f => f, StringComparer.Ordinal);
            return files.FirstOrDefault();
        }

        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var file = Locate(path);
            if (file == null) return null;
            if (cache.TryGetValue(file, out var hit) && hit != null) return hit;
            var name = Path.GetFileNameWithoutExtension(file);
            Object o;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".view": o = ViewFile.BuildPrefab(file); break;
                case ".png": case ".jpg": o = new Texture2D(0, 0); break;
                case ".wav": case ".ogg": case ".mp3": o = new AudioClip(); break;
                case ".controller": o = new RuntimeAnimatorController(); break;
                case ".mat": o = new Material(); break;
                default: o = new TextAsset(File.ReadAllBytes(file)); break;
            }
            if (!(o is GameObject)) o.name = name;
            return cache[file] = o;
        }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var o = Load(path);
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
