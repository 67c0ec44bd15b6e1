// Stand-in for the rest of Unity's engine API that the scripts call: time, input, screen, application,
// logging, resources, components (LineRenderer, TextMesh, Camera, colliders, audio), textures, physics,
// the Android Java bridge and WWW. Rendering, audio output, physics and Java calls are plain: nothing is
// drawn, no ray hits, sounds and Java calls are logged. WWW makes real HTTP requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { time += dt; frameCount++; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Escape = 27, A = 97 }

    /// <summary>Input as the host sets it: touches for this frame, keys pressed this frame, the scroll wheel.</summary>
    public static class Input
    {
        static Touch[] current = new Touch[0];
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static float scroll;

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Any other axis name gives 0 here, where Unity throws an ArgumentException for an axis
        /// that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axis) { return axis == "Mouse ScrollWheel" ? scroll : 0f; }

        public static void SetTouches(params Touch[] t) { current = t; }
        public static void PressKey(KeyCode key) { down.Add(key); }
        public static void Scroll(float value) { scroll = value; }
        internal static void EndFrame() { down.Clear(); scroll = 0; }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 × 1080 unless assigned, where Unity reports the real display.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
        public static ScreenOrientation orientation = ScreenOrientation.Unknown;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        static string dataPath = Path.Combine(Path.GetTempPath(), "unity-player-data");
        /// <summary>The app's data folder, which exists whenever it is asked for, as on a device.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }
        public static string version = "1.0.0";
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static bool isQuitting { get; internal set; }
        /// <summary>The first call sends OnApplicationQuit to every live script, as Unity does before it quits.</summary>
        public static void Quit()
        {
            if (!isQuitting) Engine.Broadcast("OnApplicationQuit", null);
            // Nothing exits here: the program keeps running and later calls only log, where
            // Unity's player closes.
            isQuitting = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = "6b1e6a30-5f0e-4c1a-9d3b-7a2f0c4e8d21";
        public static string deviceModel = "Stand-in device";
        public static string operatingSystem = Environment.OSVersion.ToString();
        public static int graphicsMemorySize = 1024;
        public static int processorCount = Environment.ProcessorCount;
        public static int processorFrequency = 2000;
        public static string processorType = "x86_64";
        public static int systemMemorySize = 4096;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e)
        {
            // Keeps only the first stack-trace line, where Unity logs the whole trace.
            string at = e.StackTrace == null ? string.Empty : e.StackTrace.Split('\n')[0].Trim();
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + at);
        }
    }

    /// <summary>Assets under the project's Resources folder, read from Resources.Folder.</summary>
    public static class Resources
    {
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Folder, path);
            if (!Directory.Exists(dir)) return new Object[0];
            // Only .wav files come back, as AudioClips sorted by ordinal path, where Unity's
            // LoadAll returns every asset type under the path.
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => f.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
                .Select(f => (Object)AudioClip.FromWav(f)).ToArray();
        }

        /// <summary>
        /// Reports done at once and frees nothing, where Unity unloads unused assets
        /// asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        internal static AudioClip FromWav(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            int byteRate = BitConverter.ToInt32(b, 28);
            int data = 12, size = 0;
            while (data + 8 <= b.Length)
            {
                size = BitConverter.ToInt32(b, data + 4);
                if (b[data] == 'd' && b[data + 1] == 'a' && b[data + 2] == 't' && b[data + 3] == 'a') break;
                data += 8 + size;
            }
            return new AudioClip { name = Path.GetFileNameWithoutExtension(file), length = byteRate > 0 ? (float)size / byteRate : 0 };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() { Debug.Log("Audio: " + (clip ? clip.name : "(no clip)")); }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// Holds a single material: the getter returns a one-element array and the setter keeps
        /// only the first element, where Unity keeps the whole array.
        /// </summary>
        public Material[] sharedMaterials { get { return new[] { sharedMaterial }; } set { sharedMaterial = value.Length > 0 ? value[0] : null; } }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public float widthMultiplier = 1f;
        public int numCapVertices;
        public Gradient colorGradient;
        public bool useWorldSpace;

        public int numPositions
        {
            get { return points.Length; }
            set { Array.Resize(ref points, value); }
        }
        public void SetPosition(int i, Vector3 p) { points[i] = p; }
        public Vector3 GetPosition(int i) { return points[i]; }
        public void SetPositions(Vector3[] p) { for (int i = 0; i < p.Length && i < points.Length; i++) points[i] = p[i]; }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public int fontSize;
        public float characterSize = 1f;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }

    public static class Physics
    {
        // Nothing is hit: the stand-in has no physics scene.
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        float Aspect()
        {
            return targetTexture ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height;
        }
        Vector2 Size() { return targetTexture ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height); }

        /// <summary>Orthographic mapping: the screen's middle is the camera's axis, its height 2 × orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 s = Size();
            Vector3 local = new Vector3((p.x / s.x - 0.5f) * 2f * orthographicSize * Aspect(), (p.y / s.y - 0.5f) * 2f * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector2 s = Size();
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (2f * orthographicSize * Aspect()) + 0.5f) * s.x, (local.y / (2f * orthographicSize) + 0.5f) * s.y, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward);
        }

        // Nothing is drawn; a target texture stays blank.
        public void Render() { }
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int antiAliasing = 1;
        public int depth;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            // What the blank render target holds: opaque black.
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
                for (int x = 0; x < (int)source.width && x + destX < width; x++)
                    pixels[((y + destY) * width + x + destX) * 4 + 3] = 255;
        }

        public void Apply() { }

        public byte[] EncodeToJPG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, 75);
                return ms.ToArray();
            }
        }

        internal static Texture2D FromBytes(byte[] data)
        {
            Texture2D t = new Texture2D(8, 8);
            // JPEG and PNG carry their size in the header; the pixels stay blank.
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P')
            {
                t.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                t.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            for (int i = 2; data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; )
            {
                if (data[i] != 0xFF) break;
                byte marker = data[i + 1];
                int len = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC2)
                {
                    t.height = (data[i + 5] << 8) | data[i + 6];
                    t.width = (data[i + 7] << 8) | data[i + 8];
                    break;
                }
                i += 2 + len;
            }
            return t;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("Java: new " + className + "(" + string.Join(", ", args) + ")");
        }

        /// <summary>An object a Java call hands back.</summary>
        AndroidJavaObject(string className) { this.className = className; }

        public void Call(string method, params object[] args) { Debug.Log("Java: " + className + "." + method + "(" + string.Join(", ", args) + ")"); }
        public T Call<T>(string method, params object[] args) { Call(method, args); return Default<T>(method); }
        public void CallStatic(string method, params object[] args) { Debug.Log("Java: " + className + "." + method + "(" + string.Join(", ", args) + ")"); }
        public T CallStatic<T>(string method, params object[] args) { CallStatic(method, args); return Default<T>(method); }
        public T GetStatic<T>(string field) { Debug.Log("Java: " + className + "." + field); return Default<T>(field); }

        T Default<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + member);

            // A string result is the member's own name and any other non-object type gets its
            // default (0, false or null), where Unity returns what the Java side gives back.
            if (typeof(T) == typeof(string)) return (T)(object)member;
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? string.Empty)); }
        public void AddField(string name, int value) { AddField(name, value.ToString()); }
    }

    /// <summary>A real HTTP request; hosts named in HostMap are sent to the address given there.</summary>
    public class WWW : IDisposable
    {
        public static Dictionary<string, string> HostMap = new Dictionary<string, string>();
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        Task task;
        volatile float received;
        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : received; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.FromBytes(bytes ?? new byte[0]); } }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            task = Run(Map(url), form);
        }

        /// <summary>
        /// A "host:port" entry is tried before a bare-host entry; the scheme, path and query stay
        /// as they are and only the authority is replaced, so an unmapped host keeps the URL
        /// untouched.
        /// </summary>
        public static string Map(string url)
        {
            Uri u = new Uri(url);
            string to;
            if (HostMap.TryGetValue(u.Host + ":" + u.Port, out to) || HostMap.TryGetValue(u.Host, out to))
                return u.Scheme + "://" + to + u.PathAndQuery;
            return url;
        }

        async Task Run(string target, WWWForm form)
        {
            try
            {
                HttpResponseMessage r = form == null ? await client.GetAsync(target, HttpCompletionOption.ResponseHeadersRead)
                    : await client.PostAsync(target, new FormUrlEncodedContent(form.fields));
                long? total = r.Content.Headers.ContentLength;
                using (Stream s = await r.Content.ReadAsStreamAsync())
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] buffer = new byte[8192];
                    int n;
                    while ((n = await s.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, n);
                        if (total > 0) received = Math.Min(0.99f, (float)ms.Length / total.Value);
                    }
                    bytes = ms.ToArray();
                }
                if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        /// <summary>
        /// Does nothing and leaves the request running, where Unity's Dispose aborts a download
        /// still in progress.
        /// </summary>
        public void Dispose() { }
    }
}
