// Stand-in for UnityEngine's assets and built-in components. Visual and audio parts are plain data
// holders: they record what was asked (the clip an AudioSource plays, a trigger set on an Animator).
// Rigidbody2D integrates velocity and gravity each frame. Camera maps screen to world with one rule.
using System;
using System.Collections.Generic;
using System.Linq;
using StubEngine;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
    }
    public class Texture : Object
    {
        public int width { get; protected set; } = 1;
        public int height { get; protected set; } = 1;
    }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D() : this(1, 1) { }
        public Texture2D(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        public Texture2D(int w, int h, TextureFormat f, bool mipChain) : this(w, h) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>An uncompressed image: width, height (4 bytes each) and RGBA bytes.</summary>
        public byte[] EncodeToPNG()
        {
            var b = new List<byte>();
            b.AddRange(BitConverter.GetBytes(width)); b.AddRange(BitConverter.GetBytes(height));
            foreach (Color32 c in pixels.Select(p => (Color32)p)) b.AddRange(new[] { c.r, c.g, c.b, c.a });
            return b.ToArray();
        }
    }
    public class RenderTexture : Texture
    {
        public RenderTexture(int w, int h, int depth) { width = w; height = h; }
        public static RenderTexture active { get; set; }
    }
    public class Sprite : Object
    {
    }
    public class Material : Object
    {
        // rendering is not stood in for: nothing reads a texture offset back
        public void SetTextureOffset(string n, Vector2 v) { }
    }
    public class Font : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>Every clip asked for, with its volume (PlayOneShot and Play), in order.</summary>
        public readonly List<(string clip, float volume)> played = new List<(string, float)>();
        public void Play() { isPlaying = clip != null; if (clip != null) played.Add((clip.name, volume)); }
        public void PlayOneShot(AudioClip c, float v) { if (c != null) played.Add((c.name, v * volume)); }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
    }

    public class AudioListener : Behaviour { }

    public class Renderer : Component
    {
        Material materialValue = new Material();
        public Material sharedMaterial { get => materialValue; set => materialValue = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    /// <summary>Plays on creation and is alive for its duration (1 s) after Play.</summary>
    public class ParticleSystem : Component
    {
        float playTime = Time.time;
        bool playing = true;
        public void Play() { playing = true; playTime = Time.time; }
        public void Stop() => playing = false;
        public bool IsAlive() => playing && Time.time - playTime < 1f;
    }

    public class Animator : Behaviour
    {
        /// <summary>Every trigger set, in order.</summary>
        public readonly List<string> calls = new List<string>();
        public void SetTrigger(string n) => calls.Add("trigger:" + n);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        /// <summary>Velocity is in world units a second; gravity is 9.81 units a second squared.</summary>
        internal void Simulate(float dt)
        {
            velocity += new Vector2(0, -9.81f * gravityScale * dt);
            transform.position += (Vector3)(velocity * dt);
            transform.Rotate(0, 0, angularVelocity * dt);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceCamera;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }
    /// <summary>
    /// One plain rule for the whole game: the screen is 1920x1080 pixels and the view is 16x9 world
    /// units (120 pixels a unit) centred on the camera's x and y. Canvases are scaled 0.01, so a
    /// canvas spans 1600x900 of its own units.
    /// </summary>
    public class Camera : Behaviour
    {
        public const float PixelsPerUnit = 120f;
        public static Camera main => Player.AllComponents().OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera");
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        Vector3 Origin => new Vector3(transform.position.x, transform.position.y, 0);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ScreenToWorld(p, Origin);
        public Vector3 WorldToScreenPoint(Vector3 p) => WorldToScreen(p, Origin);
        /// <summary>The rule for a camera whose x and y are at origin.</summary>
        internal static Vector3 ScreenToWorld(Vector3 p, Vector3 origin) => new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit, (p.y - Screen.height / 2f) / PixelsPerUnit, p.z) + origin;
        internal static Vector3 WorldToScreen(Vector3 p, Vector3 origin)
        {
            var d = p - origin;
            return new Vector3(d.x * PixelsPerUnit + Screen.width / 2f, d.y * PixelsPerUnit + Screen.height / 2f, p.z);
        }
        public void Render() { }
    }

    public static class ScreenCapture
    {
        /// <summary>A blank image an eighth of the screen's width and height (240x135): rendering is not stood in for.</summary>
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width / 8, Screen.height / 8) { name = "screenshot" };
    }

    [Serializable]
    public class AnimationCurve { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void ClearSceneLoaded() => sceneLoaded = null;
        internal static void RaiseSceneLoaded(string name)
        {
            var h = sceneLoaded;
            if (h != null) Player.Call(() => h(new Scene { name = name }, LoadSceneMode.Single));
        }
        public static Scene GetActiveScene() => new Scene { name = Player.activeScene };
        public static void LoadScene(string name) => Player.pendingScene = name;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        public void Invoke(T0 v) { foreach (var c in calls.ToList()) c(v); }
    }
}
