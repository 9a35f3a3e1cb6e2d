// Stand-in for the Unity engine's built-in components and assets: camera, colliders, renderers, audio, particles, animation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // An orthographic camera: the view is 2 x orthographicSize world units high, centred on the camera.
    public class Camera : Behaviour
    {
        /// <summary>
        /// A new camera here starts with an orthographic size of 320. A new camera in Unity starts
        /// with 5.
        /// </summary>
        public float orthographicSize = 320f;
        public bool orthographic = true;
        public float near = 0.3f, far = 1000f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                var go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.camera : null;
            }
        }

        public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * rect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * rect.height); } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        float UnitsPerPixel { get { return 2f * orthographicSize / pixelHeight; } }

        /// <summary>
        /// This always projects orthographically, whatever the orthographic field holds. Unity uses
        /// a perspective projection when that field is false.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / UnitsPerPixel + pixelWidth * 0.5f, local.y / UnitsPerPixel + pixelHeight * 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 local = new Vector3((p.x - pixelWidth * 0.5f) * UnitsPerPixel, (p.y - pixelHeight * 0.5f) * UnitsPerPixel, p.z);
            return transform.rotation * local + transform.position;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, near));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// This takes size times the lossy scale and ignores rotation, so a rotated box keeps its
        /// unrotated extents. Unity's bounds is the axis-aligned box that encloses the rotated
        /// collider.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }
    }

    public static class Physics
    {
        // Tests the ray against the world bounds of enabled colliders on active objects in the mask's layers.
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var go in PlayerLoop.AllGameObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0))
            {
                foreach (var c in go.GetComponents<Collider>().Where(c => c.enabled))
                {
                    if (Intersect(ray, c.bounds, out float d) && d <= distance)
                        hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
                }
            }
            // Hits come back nearest first here, while Unity's RaycastAll gives them in no
            // guaranteed order.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool Intersect(Ray ray, Bounds b, out float distance)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) { distance = 0; return false; }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            // A ray that starts inside a box gets a hit at distance 0 here. Unity reports no hit
            // for a collider that contains the ray's origin.
            distance = Math.Max(tmin, 0f);
            return tmax >= tmin && tmax >= 0f;
        }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Pickups" };
        public static int NameToLayer(string name) { return Array.IndexOf(layers, name); }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width, height;
        public TextureWrapMode wrapMode;
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// The copy takes only shader, mainTexture and color, and none of the values stored by
        /// SetColor or SetFloat. Unity copies every property of the source material.
        /// </summary>
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; }
        /// <summary>
        /// The stored values are never read, so setting "_Color" leaves color unchanged here. In
        /// Unity, color and the "_Color" property are the same value.
        /// </summary>
        public void SetColor(string property, Color value) { properties[property] = value; }
        public void SetFloat(string property, float value) { properties[property] = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material ownMaterial;

        // Each renderer gets its own copy of the shared material the first time it is asked for.
        public Material material
        {
            get
            {
                if (ownMaterial == null && sharedMaterial != null) ownMaterial = new Material(sharedMaterial);
                return ownMaterial;
            }
            set { ownMaterial = value; }
        }
        public Vector3 size = Vector3.one;
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 1f;
    }

    public class TextAsset : Object
    {
        public string text = "";
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    // Plays for the clip's length scaled by pitch, unless it loops.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake;
        float startedAt = -1f, pausedAt = -1f;

        public bool isPlaying
        {
            get
            {
                if (startedAt < 0f || pausedAt >= 0f || clip == null) return false;
                return loop || Time.time - startedAt < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
            }
        }

        public void Play()
        {
            if (pausedAt >= 0f && startedAt >= 0f) startedAt += Time.time - pausedAt;
            else startedAt = Time.time;
            pausedAt = -1f;
        }
        public void Stop() { startedAt = -1f; pausedAt = -1f; }
        public void Pause() { if (isPlaying) pausedAt = Time.time; }
    }

    // Emits while playing; particles live for startLifetime, and a non-looping system stops emitting after duration.
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public float startLifetime = 1f;
        public Color startColor = Color.white;
        public bool enableEmission = true;
        public float emissionRate = 10f;
        public bool playOnAwake = true;
        float playedAt = -1f, stoppedAt = -1f;

        float EmitEnd
        {
            get
            {
                float end = stoppedAt >= 0f ? stoppedAt : float.PositiveInfinity;
                if (!loop && playedAt >= 0f) end = Math.Min(end, playedAt + duration);
                return end;
            }
        }

        public bool isPlaying { get { return playedAt >= 0f && Time.time < EmitEnd; } }

        public int particleCount
        {
            get
            {
                if (playedAt < 0f || !enableEmission) return 0;
                float from = Math.Max(playedAt, Time.time - startLifetime), to = Math.Min(Time.time, EmitEnd);
                return Math.Max(0, (int)((to - from) * emissionRate) + (to > from ? 1 : 0));
            }
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            playedAt = Time.time;
            stoppedAt = -1f;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            if (isPlaying) stoppedAt = Time.time;
            if (withChildren) foreach (var c in Children()) c.Stop(false);
        }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            // This does nothing while the system is playing, so the current particles stay
            // counted. Unity's Clear removes the particles even while the system plays.
            if (!isPlaying) playedAt = -1f;
            if (withChildren) foreach (var c in Children()) c.Clear(false);
        }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            bool alive = playedAt >= 0f && Time.time < EmitEnd + startLifetime;
            return alive || (withChildren && Children().Any(c => c.IsAlive(false)));
        }

        IEnumerable<ParticleSystem> Children()
        {
            return gameObject.GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
        }
    }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public float length = 1f;
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode = WrapMode.Once;
        internal bool playing;

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 1f; }
            set { time = value * length; }
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Once;
    }

    // Legacy animation: clips of a length that play in game time.
    public class Animation : Behaviour
    {
        [SerializeField] List<AnimationState> states = new List<AnimationState>();
        float lastAdvance;
        public AnimationClip clip;
        public bool playAutomatically;

        public void AddClip(AnimationClip c, string name)
        {
            states.RemoveAll(s => s.name == name);
            states.Add(new AnimationState { name = name, length = c.length, wrapMode = c.wrapMode });
            if (clip == null) clip = c;
        }

        public AnimationState this[string name] { get { Advance(); return states.FirstOrDefault(s => s.name == name); } }

        void Advance()
        {
            float dt = Time.time - lastAdvance;
            lastAdvance = Time.time;
            if (!enabled) return;
            foreach (var s in states.Where(s => s.playing))
            {
                s.time += dt * s.speed;
                if (s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.PingPong && s.time >= s.length)
                {
                    s.playing = false;
                    s.time = s.wrapMode == WrapMode.ClampForever ? s.length : 0f;
                }
            }
        }

        public bool isPlaying { get { Advance(); return states.Any(s => s.playing); } }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string name)
        {
            Advance();
            var state = states.FirstOrDefault(s => s.name == name);
            if (state == null) return false;
            foreach (var s in states) s.playing = false;
            state.time = 0f;
            state.playing = true;
            return true;
        }

        public bool IsPlaying(string name) { Advance(); var s = states.FirstOrDefault(x => x.name == name); return s != null && s.playing; }
        public void Stop() { Advance(); foreach (var s in states) { s.playing = false; s.time = 0f; } }
    }
}
