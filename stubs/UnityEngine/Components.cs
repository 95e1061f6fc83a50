// Stand-in for the game engine's API (not the engine): Camera, renderers, Animator, ParticleSystem,
// AudioSource. They hold what is set on them and report it; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    /// <summary>A plain perspective projection onto the screen (Screen.width x Screen.height, or the target texture).</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane => 0.3f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }

        int W => targetTexture != null ? targetTexture.width : Screen.width;
        int H => targetTexture != null ? targetTexture.height : Screen.height;
        float Aspect => H == 0 ? 1 : W / (float)H;

        float HalfHeight(float z) => z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        /// <summary>x, y in 0..1 across the view; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hy = HalfHeight(l.z), hx = hy * Aspect;
            return new Vector3(0.5f + l.x / (2 * hx), 0.5f + l.y / (2 * hy), l.z);
        }
        Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hy = HalfHeight(position.z), hx = hy * Aspect;
            var l = new Vector3((position.x - 0.5f) * 2 * hx, (position.y - 0.5f) * 2 * hy, position.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * W, v.y * H, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(new Vector3(position.x / W, position.y / H, position.z));
        public Ray ViewportPointToRay(Vector3 position)
        {
            var o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(o, o - transform.position);
        }
    }

    public class Renderer : Component
    {
        Material own;
        int ownerId;
        public bool enabled { get; set; } = true;
        /// <summary>The renderer's own copy of its material, made on first use (and again in a copy
        /// made by Instantiate).</summary>
        public Material material
        {
            get
            {
                if (own == null || ownerId != id)
                {
                    own = own == null ? new Material() : new Material(own);
                    ownerId = id;
                }
                return own;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh m;
        public Mesh mesh { get => m ??= new Mesh(); set => m = value; }
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public int particleCount { get; private set; }
        public void Emit(int count) { particleCount += count; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool playOnAwake { get; set; } = true;
        /// <summary>From Play until Stop (clips have no length here).</summary>
        public bool isPlaying => playing && clip != null;
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public struct AnimatorStateInfo
    {
        internal int shortHash, fullHash;
        internal float time;
        public int shortNameHash => shortHash;
        public int fullPathHash => fullHash;
        /// <summary>Every state is a one-second clip: the integer part counts the loops.</summary>
        public float normalizedTime => time;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == shortHash || h == fullHash; }
    }

    /// <summary>Records the playing state per layer (state names are numbers as strings here);
    /// CrossFade switches at once; parameters are kept by name.</summary>
    public class Animator : Behaviour
    {
        Dictionary<int, AnimatorStateInfo> layers = new Dictionary<int, AnimatorStateInfo>();
        static readonly Dictionary<int, (int, int)> states = new Dictionary<int, (int, int)>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1;
        internal Vector3? rootPos;
        internal Quaternion? rootRot;
        /// <summary>Where this frame's root motion puts the object: where it is, unless set (as a clip
        /// would) before the frame's OnAnimatorMove, after which it is cleared.</summary>
        public Vector3 rootPosition { get => rootPos ?? transform.position; set => rootPos = value; }
        public Quaternion rootRotation { get => rootRot ?? transform.rotation; set => rootRot = value; }

        /// <summary>CRC-32 of the UTF-8 name, as an int.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        int Learn(string stateName, int layer)
        {
            int s = StringToHash(stateName), f = StringToHash((layer <= 0 ? "Base Layer" : "Layer " + layer) + "." + stateName);
            lock (states) states[s] = states[f] = (s, f);
            return s;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(Learn(stateName, layer), layer, normalizedTime);
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            (int, int) k;
            bool known;
            lock (states) known = states.TryGetValue(stateNameHash, out k);
            var (s, f) = known ? k : (stateNameHash, stateNameHash);
            layers.TryGetValue(layer, out var cur);
            if (float.IsNegativeInfinity(normalizedTime) && cur.shortHash == s && cur.fullHash != 0) return;
            layers[layer] = new AnimatorStateInfo { shortHash = s, fullHash = f, time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime };
        }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) =>
            Play(stateName, layer, normalizedTime);
        public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime) =>
            Play(stateNameHash, layer, normalizedTime);

        public bool IsInTransition(int layerIndex) => false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => layers.TryGetValue(layerIndex, out var i) ? i : default(AnimatorStateInfo);
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default(AnimatorStateInfo);
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;

        /// <summary>Advances the states by deltaTime * speed (the engine does it every frame too).</summary>
        public void Update(float deltaTime)
        {
            foreach (var l in new List<int>(layers.Keys))
            {
                var i = layers[l];
                i.time += deltaTime * speed;
                layers[l] = i;
            }
        }
    }
}
