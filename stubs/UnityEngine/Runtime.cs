// Stand-in for the Unity engine's runtime services (Unity 4 API): time, input, screen, application,
// logging, player prefs, resources, web requests and the plain components (camera, animation, audio,
// renderer...). No rendering and no clip data: a clip plays and is done at the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        static float s_FrameTime;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>Scaled time; inside a fixed step it is the fixed step's time, as in Unity.</summary>
        public static float time { get { return Host.InFixedStep ? fixedTime : s_FrameTime; } }

        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            s_FrameTime += deltaTime;
        }

        internal static void Reset() { s_FrameTime = fixedTime = deltaTime = 0; timeScale = 1f; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None, Escape }

    public struct Touch
    {
        public Touch(Vector2 position, TouchPhase phase) { this.position = position; this.phase = phase; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    /// <summary>What the host part sets stays until it is changed; a key press lasts one frame.</summary>
    public static class Input
    {
        internal static Touch[] s_Touches = new Touch[0];
        internal static bool s_Mouse, s_MousePrev;
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        public static Touch[] touches { get { return s_Touches; } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only the left button (0) is modelled, so any other button number is always false here.
        /// Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Mouse && !s_MousePrev; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        internal static void EndFrame() { s_KeysDown.Clear(); s_MousePrev = s_Mouse; }
        internal static void Reset() { s_Touches = new Touch[0]; s_Mouse = s_MousePrev = false; s_KeysDown.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
    }

    public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Spanish }

    public static class Application
    {
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static void OpenURL(string url)
        {
            // Nothing is opened here: the address is only recorded on the host and logged. Unity
            // hands it to the system to open.
            Host.OpenedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Log.Add(message + "");
            if (Host.Print) { Console.WriteLine(message); }
        }

        public static void LogWarning(object message) { Log("Warning: " + message); }

        public static void LogError(object message)
        {
            Host.Errors.Add(message + "");
            Log("Error: " + message);
        }

        public static void LogException(Exception e) { LogError(e); }
    }

    /// <summary>Editor drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>A key/value store kept for the process.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { return s_Values.TryGetValue(key, out var v) ? (int)v : defaultValue; }
        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return s_Values.TryGetValue(key, out var v) ? (string)v : defaultValue; }
        public static void SetString(string key, string value) { s_Values[key] = value; }
        public static void DeleteAll() { s_Values.Clear(); }
        /// <summary>
        /// Nothing is written, so values last only as long as the process. Unity stores player
        /// prefs on disk.
        /// </summary>
        public static void Save() { }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    /// <summary>Reads the Resources folder copied beside the binaries. A ScriptableObject asset is a
    /// JSON file (path + ".json") keyed by its serialized field names; missing art or sound is a blank
    /// placeholder.</summary>
    public static class Resources
    {
        /// <summary>
        /// With no type given, this stub loads a GameObject. Unity's one-argument Load accepts an
        /// asset of any type.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        public static Object Load(string path, Type type)
        {
            var name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!File.Exists(file)) { return null; }
                var asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                using (var doc = JsonDocument.Parse(File.ReadAllText(file))) { Fill(asset, doc.RootElement); }
                return asset;
            }
            // An AudioClip or Texture2D comes back for any path, whether or not an asset is behind
            // it. Unity returns null when nothing is at the path.
            if (type == typeof(AudioClip)) { return new AudioClip { name = name }; }
            if (type == typeof(Texture2D)) { return new Texture2D(8, 8) { name = name }; }
            return Host.Prefab(name);
        }

        static void Fill(object target, JsonElement json)
        {
            foreach (var f in Cloner.SerializedFields(target.GetType()))
            {
                if (json.TryGetProperty(f.Name, out var value)) { f.SetValue(target, Read(value, f.FieldType)); }
            }
        }

        static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) { return null; }
            if (type == typeof(string)) { return json.GetString(); }
            if (type.IsEnum) { return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32()); }
            if (type.IsPrimitive) { return Convert.ChangeType(json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False ? json.GetBoolean() : (object)json.GetDouble(), type); }
            if (type.IsArray)
            {
                var items = json.EnumerateArray().Select(e => Read(e, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            var obj = Activator.CreateInstance(type, true);
            Fill(obj, json);
            return obj;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a shader here. Unity returns null for a shader name it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader;
        public Texture mainTexture;
    }

    public class AudioClip : Object { }

    /// <summary>A request made at once over HTTP; done by the time the coroutine looks again.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        byte[] m_Bytes = new byte[0];

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            try
            {
                var request = form == null ? new HttpRequestMessage(HttpMethod.Get, url)
                    : new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.m_Fields) };
                // Send blocks until the reply is read, so the constructor returns a finished
                // request. Unity's WWW starts the download and returns at once.
                using (var response = s_Client.Send(request))
                {
                    m_Bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) { error = (int)response.StatusCode + " " + response.ReasonPhrase; }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                error = e.Message;
            }
        }

        public bool isDone { get { return true; } }
        public string error { get; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }

        /// <summary>Sized from a PNG header; data that is not an image gives the 8x8 texture.</summary>
        public Texture2D texture
        {
            get
            {
                var b = m_Bytes;
                bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                if (!png) { return new Texture2D(8, 8); }
                return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
            }
        }

        public void Dispose() { }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class BoxCollider : Collider { }

    public class TextMesh : Component
    {
        public string text;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public void Stop() { isPlaying = false; }
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
    }

    /// <summary>Legacy animation without clip data: a clip plays and is done at the next frame.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        int m_PlayingUntil;
        public string clip = "Default";

        public AnimationState this[string name]
        {
            get
            {
                // An unknown name makes and keeps a new state here. Unity gives null when the
                // component has no clip of that name.
                if (!m_States.TryGetValue(name, out var state)) { m_States[name] = state = new AnimationState { name = name }; }
                return state;
            }
        }

        public bool isPlaying { get { return Host.FrameCount < m_PlayingUntil; } }
        public bool Play() { return Play(clip); }

        public bool Play(string animation)
        {
            Host.Played.Add(gameObject.name + ":" + animation);
            m_PlayingUntil = Host.FrameCount + 1;
            // This always returns true here. Unity returns false when no clip of that name can be
            // played.
            return true;
        }

        public void Stop() { m_PlayingUntil = 0; }
        public void CrossFade(string animation) { Play(animation); }
        /// <summary>
        /// The animation plays at once here, not after the current one ends as Unity's queued
        /// cross-fade does.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation) { Play(animation); return this[animation]; }
    }

    /// <summary>Plays clips without sound: a looping clip plays until stopped, another is done at the next frame.</summary>
    public class AudioSource : Behaviour
    {
        int m_PlayingUntil;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying { get { return Host.FrameCount < m_PlayingUntil; } }

        public void Play()
        {
            Host.Played.Add("sound:" + clip.name);
            m_PlayingUntil = loop ? int.MaxValue : Host.FrameCount + 1;
        }

        public void Stop() { m_PlayingUntil = 0; }
    }
}
