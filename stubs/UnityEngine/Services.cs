// Stand-in for UnityEngine's services: Time, Input, Screen, PlayerPrefs, Application, Debug,
// Resources, JsonUtility, TextAsset, and the rendering state (GUI, sprites, lines, particles, camera).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1;

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = 0;
            timeScale = 1;
        }
    }

    public static class Input
    {
        static bool held, wasHeld, down, up;

        /// <summary>Set by the host: whether mouse button 0 is held from the next frame on.</summary>
        public static void SetMouseButton(bool isHeld) => held = isHeld;

        internal static void NextFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
        }

        internal static void Reset() => held = wasHeld = down = up = false;

        /// <summary>
        /// Only button 0 is tracked; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && wasHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// Always the screen centre; Unity returns the pointer's real position in pixels.
        /// </summary>
        public static Vector3 mousePosition => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes; Unity reports the size of the actual window or display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class PlayerPrefs
    {
        static JsonObject values = new JsonObject();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            values = File.Exists(FilePath) ? (JsonObject)JsonNode.Parse(File.ReadAllText(FilePath)) : new JsonObject();
        }

        /// <summary>
        /// Every set rewrites the file at once; Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        static void Write(string key, JsonNode value)
        {
            values[key] = value;
            File.WriteAllText(FilePath, values.ToJsonString());
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void SetInt(string key, int value) => Write(key, JsonValue.Create(value));
        public static void SetString(string key, string value) => Write(key, JsonValue.Create(value));

        public static int GetInt(string key, int defaultValue = 0) =>
            values[key] is JsonValue v && v.TryGetValue(out int i) ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            values[key] is JsonValue v && v.TryGetValue(out string s) ? s : defaultValue;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate = -1;

        /// <summary>The checkout's src/ folder, found by walking up from the program's folder.</summary>
        public static string dataPath
        {
            get
            {
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) return Path.Combine(dir.FullName, "src");
                return Path.Combine(Directory.GetCurrentDirectory(), "src");
            }
        }

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The stack trace is always empty in this stub; Unity passes one along with the message.
        /// </summary>
        internal static void Notify(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);
    }

    public static class Debug
    {
        static readonly object gate = new object();

        static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            lock (gate) Console.WriteLine(text);
            Application.Notify(text, type);
        }

        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogError(object message) => Write(message, LogType.Error);
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public byte[] bytes => data;
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>An asset the host registered under the path, else src/Resources/PATH.txt or .mp3.</summary>
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var found)) return found;
            if (!Engine.assets.TryGetValue(path, out found))
            {
                var file = Path.Combine(Application.dataPath, "Resources", path);
                var name = Path.GetFileName(path);
                if (File.Exists(file + ".txt")) found = new TextAsset(name, File.ReadAllBytes(file + ".txt"));
                else if (File.Exists(file + ".mp3")) found = AudioClip.FromMpeg(name, File.ReadAllBytes(file + ".mp3"));
            }
            cache[path] = found;
            return found;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Unlike Unity's JsonUtility, System.Text.Json with these options also writes public
        /// properties and skips private fields marked SerializeField.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The labels drawn in the last frame's OnGUI, for the host to print.</summary>
        public static readonly List<string> labels = new List<string>();

        /// <summary>
        /// Keeps only the text; the position and style are ignored and nothing is drawn.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>Editor drawing; there is no scene view here.</summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1);
    }

    public class Sprite : Object
    {
        /// <summary>A blank sprite: no art ships, only its name matters to the scripts.</summary>
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> points = new List<Vector3>();

        public int positionCount
        {
            get => points.Count;
            set
            {
                while (points.Count < value) points.Add(Vector3.zero);
                if (points.Count > value) points.RemoveRange(value, points.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;

        /// <summary>
        /// Replaces the list, so positionCount becomes the array's length; Unity keeps
        /// positionCount and sets only that many points.
        /// </summary>
        public void SetPositions(Vector3[] positions) => points = positions.ToList();
    }

    public class ParticleSystemRenderer : Renderer { }

    /// <summary>
    /// Holds only the start settings; no particles are emitted or drawn.
    /// </summary>
    public class ParticleSystem : Component
    {
        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        MinMaxCurve startSize = new MinMaxCurve(1), startLifetime = new MinMaxCurve(5);

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
            public MinMaxCurve startSize { get => system.startSize; set => system.startSize = value; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
