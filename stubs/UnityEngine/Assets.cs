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
        }
        public int renderQueue { get; set; } = 2000;
        /// <summary>True for the standard "_Color", and for anything set before.</summary>
        public bool HasProperty(string name) => name == "_Color" || colors.ContainsKey(name) || floats.ContainsKey(name);
        public void SetColor(string name, Color color) { colors[name] = color; }
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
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
        public int width { get; set; }
        public int height { get; set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped, while Unity's RenderTexture keeps it as the depth
        /// buffer's bit count.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
    }

    public class AudioClip : Object { }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Plain: bundles are not used here (the settings turn them off).</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
        /// <summary>
        /// This always gives null and no names, while Unity loads the named asset from the bundle.
        /// </summary>
        public Object LoadAsset(string name) => null;
        public string[] GetAllAssetNames() => new string[0];
    }
    public class AssetBundleManifest : Object
    {
        /// <summary>
        /// No dependencies are ever listed, while Unity reports those stored in the manifest.
        /// </summary>
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }

    /// <summary>Loads from the folder "Resources" beside the program: path segments match without
    /// regard to case, any extension. Views give prefabs (not scene objects).</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void Reset() { cache.Clear(); }

        /// <summary>The file for a resource path, or null.</summary>
        internal static string Locate(string path)
        {
            var segs = path.Split('/');
            IEnumerable<string> dirs = new[] { Path.Combine(AppContext.BaseDirectory, "Resources") };
            for (int i = 0; i < segs.Length - 1; i++)
            {
                var seg = segs[i];
                dirs = dirs.SelectMany(Directory.EnumerateDirectories)
                    .Where(d => string.Equals(Path.GetFileName(d), seg, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            var last = segs[segs.Length - 1];
            return dirs.SelectMany(Directory.EnumerateFiles)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase));
        }

        public static Object Load(string path)
        {
            var file = Locate(path);
            if (file == null) return null;
            if (cache.TryGetValue(file, out var hit)) return hit;
            Object o;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".view": o = ViewFile.BuildPrefab(file); break;
                // Images load as 0 by 0 with no pixels, and clips and controllers are empty, while
                // Unity decodes the file's data.
                case ".png": o = new Texture2D(0, 0); break;
                case ".wav": o = new AudioClip(); break;
                case ".controller": o = new RuntimeAnimatorController(); break;
                default: o = new TextAsset(File.ReadAllBytes(file)); break;
            }
            if (!(o is GameObject)) o.name = Path.GetFileNameWithoutExtension(file);
            return cache[file] = o;
        }
    }
}
