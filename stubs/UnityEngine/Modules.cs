// Stand-in for UnityEngine's services and plain component holders: time, logging, screen,
// input, cursor, player prefs, layers, the camera, renderers, particles, animator state, canvas
// groups, audio, scenes and video. Nothing is drawn or heard: these hold the state the scripts set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Plain settable fields, unlike Unity, where these are read-only and the engine advances
        /// them each frame.
        /// </summary>
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime, fixedTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
        /// <summary>
        /// An empty body, so nothing is drawn, unlike Unity, which shows the line in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        public static string persistentDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "headless-arena");
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Gives the machine name, unlike Unity, which gives an identifier derived from the device.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, settable fields, unlike Unity, where these are read-only and follow the window's
        /// size.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Headless.SimInput.MousePosition;
        public static Vector2 mouseScrollDelta => Headless.SimInput.MouseScrollDelta;
    }

    /// <summary>
    /// Has no Locked member, unlike Unity's enum.
    /// </summary>
    public enum CursorLockMode { None, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    /// <summary>A renderer stand-in has nothing to capture, so no file is written.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename, int superSize = 1) { }
    }

    /// <summary>Kept in memory; Save writes a file that the next run reads.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        /// <summary>
        /// Entries persist as one key, tab, value line each in a text file, unlike Unity, which
        /// uses the platform's own storage such as the registry on Windows.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return values;
            }
        }

        internal static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Each user layer name gets its own number from 8 up when first asked.</summary>
        public static int NameToLayer(string layerName)
        {
            // A name not yet known is added instead of giving -1 as Unity does, and the list grows
            // past Unity's limit of 32 layers.
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// Gives any camera found, tagged or not, unlike Unity, which looks for an enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        /// <summary>A perspective camera: z is the distance in front of it along its forward axis.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = position.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth, (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(Material source) { color = source.color; name = source.name; }
        public Material() { }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material();
        bool ownMaterial;
        /// <summary>Reading it gives this renderer its own copy, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
    }

    public class ParticleSystemRenderer : Renderer { }

    /// <summary>Comes with its renderer, as Unity adds one.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only Play sets isPlaying and nothing sets it back to false, unlike Unity, where a system
        /// that does not loop stops after its duration.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) => stateName == name;
    }

    /// <summary>Keeps the state last played; the layers and clips of a controller are not modelled.</summary>
    public class Animator : Behaviour
    {
        public string state = "Normal";
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = state };
        public void Play(string stateName) => state = stateName;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays in real time for its clip's length unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        float startedAt, offset;

        float Elapsed => offset + (playing ? Time.unscaledTime - startedAt : 0f);
        public float time
        {
            get => clip == null ? 0f : (loop ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length));
            set { offset = value; startedAt = Time.unscaledTime; }
        }
        public bool isPlaying => playing && clip != null && (loop || Elapsed < clip.length);

        public void Play()
        {
            if (!isPlaying && clip != null && !loop && Elapsed >= clip.length) offset = 0f;
            if (!playing) startedAt = Time.unscaledTime;
            playing = true;
        }
        public void Pause()
        {
            offset = Elapsed;
            playing = false;
        }
        public void Stop()
        {
            playing = false;
            offset = 0f;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The build holds one scene, the one the host's builder makes.</summary>
    public struct Scene
    {
        public int buildIndex => 0;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
        public static bool SetActiveScene(Scene scene) => true;
        /// <summary>At the end of the frame the scene's objects go and the scene is built again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Headless.Host.loadPending = true;
    }
}

namespace UnityEngine.Video
{
    /// <summary>A blank clip of a given size.</summary>
    public class VideoClip : Object
    {
        public uint width { get; }
        public uint height { get; }
        public VideoClip(uint width, uint height) { this.width = width; this.height = height; }
    }

    /// <summary>Prepares its clip into a texture of the clip's size on the next frame, then plays.</summary>
    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        int preparedOnFrame = int.MaxValue;
        public Texture texture { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isPrepared => Time.frameCount > preparedOnFrame;

        public void Prepare()
        {
            preparedOnFrame = Time.frameCount;
            texture = new RenderTexture((int)clip.width, (int)clip.height, 0);
        }
        public void Play()
        {
            if (!isPrepared) Prepare();
            isPlaying = true;
        }
    }
}
