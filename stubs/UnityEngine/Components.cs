// Stand-in for Unity's rendering, camera, audio, animation and particle types: values only, no
// rendering, audio or simulation; Camera converts between world, screen and viewport points.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>
        /// Every name gets a new Shader here, while Unity's Shader.Find returns null when no shader
        /// of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { int id; if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1; return id; }
        /// <summary>
        /// Global shader values are dropped by all four setters here; in Unity they are stored and
        /// seen by every shader that reads them.
        /// </summary>
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalColor(int nameID, Color value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
        public static void SetGlobalTexture(int nameID, Texture value) { }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; properties = new Dictionary<string, object>(source.properties); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { object v; return properties.TryGetValue(name, out v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        /// <summary>
        /// A value set by ID is stored under a key of its own here, so GetFloat with the property's
        /// name does not see it, while in Unity an ID and its name refer to the same property.
        /// </summary>
        public void SetFloat(int nameID, float value) { properties["#" + nameID] = value; }
        public float GetFloat(string name) { object v; return properties.TryGetValue(name, out v) ? (float)v : 0f; }
        public void SetVector(string name, Vector4 value) { properties[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST"] = value; }
        /// <summary>
        /// Nothing is drawn here, and true is returned for any pass; Unity returns false for a pass
        /// the shader does not have.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Texture : Object
    {
        public int width, height;
        public Vector2 texelSize { get { return new Vector2(width == 0 ? 0 : 1f / width, height == 0 ? 0 : 1f / height); } }
    }
    public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }
    public enum RenderTextureFormat { ARGB32, Default, DefaultHDR, Depth }
    public class RenderTexture : Texture
    {
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width; this.height = height; this.format = format;
        }
        /// <summary>
        /// Each call makes a new texture here and ReleaseTemporary does nothing, while Unity reuses
        /// released temporary textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }
        public static void ReleaseTemporary(RenderTexture temp) { }
        public void DiscardContents() { }
        public bool Create() { return true; }
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds();
                var b = new Bounds(vertices[0], Vector3.zero);
                foreach (var v in vertices) b.Encapsulate(v);
                return b;
            }
        }
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        /// <summary>
        /// Only vertices and triangles are combined here: mergeSubMeshes is ignored and the result
        /// has no normals, uv or colors, which Unity carries over from the source meshes.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>(); var tris = new List<int>();
            foreach (var c in combine)
            {
                if (c.mesh == null) continue;
                int offset = verts.Count;
                verts.AddRange(c.mesh.vertices.Select(v => useMatrices ? c.transform.MultiplyPoint3x4(v) : v));
                tris.AddRange(c.mesh.triangles.Select(i => i + offset));
            }
            vertices = verts.ToArray(); triangles = tris.ToArray();
        }
    }
    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }
    public sealed class MeshFilter : Component { public Mesh sharedMesh; public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } } }

    public class Renderer : Component
    {
        public bool enabled = true, receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] bool instanced;
        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                }
                return sharedMaterials;
            }
            set { instanced = true; sharedMaterials = value; }
        }
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { instanced = true; sharedMaterial = value; }
        }
        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                return Physics.WorldBounds(transform, filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds());
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class LineRenderer : Renderer
    {
        public int positionCount;
        public float startWidth, endWidth;
        public Color startColor, endColor;
        public Vector3[] positions = new Vector3[0];
        public void SetPositions(Vector3[] positions) { this.positions = positions.ToArray(); positionCount = positions.Length; }
    }

    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }
    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        public Color backgroundColor;
        public DepthTextureMode depthTextureMode;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        Vector2 Half(float depth)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
            return new Vector2(h * aspect, h);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = Half(local.z);
            return new Vector3((local.x / half.x + 1f) * 0.5f, (local.y / half.y + 1f) * 0.5f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 half = Half(v.z);
            var local = new Vector3((v.x * 2f - 1f) * half.x, (v.y * 2f - 1f) * half.y, v.z);
            return transform.position + transform.rotation * local;
        }
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
    }


    public static class Graphics
    {
        /// <summary>
        /// Blit, SetRenderTarget and DrawMeshNow draw nothing here, so destination textures keep
        /// their contents.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void SetRenderTarget(RenderTexture rt) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
    }
    public static class GL { public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { } }
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class AudioClip : Object { public float length; public int samples, frequency; }
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time;
        public bool loop, mute, playOnAwake = true;
        [NonSerialized] float startedAt = -1f;
        [NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
        public bool isPlaying
        {
            get { return startedAt >= 0 && enabled && clip != null && (loop || Time.unscaledTime - startedAt < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f)); }
        }
        public void Play() { startedAt = Time.unscaledTime; time = 0; }
        public void Stop() { startedAt = -1f; }
        /// <summary>
        /// Pause forgets the playback position just as Stop does here, while Unity's Pause keeps it
        /// so that UnPause resumes from there.
        /// </summary>
        public void Pause() { startedAt = -1f; }
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
        /// <summary>
        /// The volumeScale argument is ignored; the clip is only recorded in oneShots.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }
        void Awake() { if (playOnAwake && clip != null) Play(); }
    }
    public sealed class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;
        public bool IsName(string name) { return hash == Animator.StringToHash(name); }
        /// <summary>
        /// Every state is one second long here, so normalizedTime equals the seconds since Play,
        /// while Unity gives the length of the state's clip.
        /// </summary>
        public float length { get { return 1f; } }
        public float normalizedTime { get { return time / length; } }
    }
    public class Animator : Behaviour
    {
        public float speed = 1f;
        [NonSerialized] public string statePlayed;
        [NonSerialized] public readonly List<string> triggersSet = new List<string>();
        [NonSerialized] float playedAt;
        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        /// <summary>
        /// The layer and normalizedTime arguments are ignored; the state always starts from its
        /// beginning.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime = 0f) { statePlayed = stateName; playedAt = Time.time; }
        public void SetTrigger(string name) { triggersSet.Add(name); }
        public void SetTrigger(int id) { triggersSet.Add("#" + id); }
        /// <summary>
        /// Parameters set here are not stored, so nothing can read them back.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { hash = StringToHash(statePlayed), time = Time.time - playedAt };
        }
    }
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop;
        [NonSerialized] public int emitted;
        [NonSerialized] float playedAt = float.NegativeInfinity;
        public bool enableEmission { get; set; } = true;
        public struct MainModule { internal ParticleSystem system; public float duration { get { return system.duration; } } }
        public MainModule main { get { return new MainModule { system = this }; } }
        public void Simulate(float t) { playedAt = Time.time - t; }
        public bool isPlaying { get { return loop ? playedAt > float.NegativeInfinity : Time.time - playedAt < duration; } }
        public void Emit(int count) { emitted += count; playedAt = Time.time; }
        public void Play() { playedAt = Time.time; }
        public void Stop() { playedAt = float.NegativeInfinity; }
        public bool IsAlive() { return isPlaying; }
    }
}
