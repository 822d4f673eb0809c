// Stand-in for the Unity engine's runtime services: time, input, screen, device, log, PlayerPrefs, Resources, JsonUtility, rendering and GUI state.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum SystemLanguage { ChineseSimplified, ChineseTraditional, English, French, German, Italian, Japanese, Portuguese, Russian, Spanish, Dutch, Korean, Unknown }
    public enum KeyCode { None, LeftArrow, RightArrow }

    public class Application
    {
        /// <summary>
        /// Unity gives a fixed folder per platform here; this stub uses a "save" folder under the
        /// working directory instead, and creates it each time persistentDataPath is read.
        /// </summary>
        static string dataPath = Path.GetFullPath("save");
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            internal set => dataPath = Path.GetFullPath(value);
        }
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        /// <summary>
        /// This stub starts at 60, whereas in Unity the default is -1, which means the platform's
        /// own rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 60;
    }

    public class SystemInfo
    {
        public static string deviceModel { get; internal set; } = "iPhone10,3";
    }

    public class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public class Time
    {
        internal static float currentTime, frameDelta;
        internal static bool inFixed;
        public static float time => inFixed ? fixedTime : currentTime;
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        /// <summary>
        /// This is read-only and scaled by timeScale in this stub. In Unity, fixedDeltaTime is
        /// settable, defaults to 0.02 and does not change with timeScale.
        /// </summary>
        public static float fixedDeltaTime => 0.02f * timeScale;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public class Input
    {
        internal static bool mouseDown;
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
    }

    public class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// This draws nothing in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public class SerializeField : Attribute { }

    public class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return values;
            }
        }

        internal static void Reset() => values = null;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = (long)value;
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }

    public class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };
        class FieldsOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            /// <summary>
            /// Only public instance fields are written and read. Unity's JsonUtility also takes
            /// private fields marked SerializeField, which this stub ignores.
            /// </summary>
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type t) =>
                new List<System.Reflection.MemberInfo>(t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public));
        }
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object { }
    public class Sprite : Object { }
    public class Font : Object { }

    public class ResourceRequest
    {
        internal Object asset;
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (assets.TryGetValue(path, out var a)) return a;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (Load(path) is T found) return found;
            // A missing asset of any other type gives a blank object named after the path, kept
            // one per type and path, where Unity returns null.
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(TextAsset)) return null;
            string key = typeof(T).Name + ":" + path;
            if (!blanks.TryGetValue(key, out var blank))
            {
                blank = (Object)Activator.CreateInstance(typeof(T), true);
                blank.name = path;
                blanks[key] = blank;
            }
            return (T)blank;
        }

        /// <summary>
        /// This loads at once, within the call, where Unity's LoadAsync loads over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path) };
    }

    public class Material : Object
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal Renderer instanceOwner;

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Color color { get => GetColor("_Color"); set => colors["_Color"] = value; }
        internal Color GetColor(string n) => colors.TryGetValue(n, out var c) ? c : Color.white;
        public Texture mainTexture => GetTexture("_MainTex");
        public void SetTexture(string n, Texture value) => textures[n] = value;
        public Texture GetTexture(string n) => textures.TryGetValue(n, out var t) ? t : null;
        public void SetFloat(string n, float value) => floats[n] = value;
        internal float GetFloat(string n) => floats.TryGetValue(n, out var f) ? f : 0f;
    }

    public class Renderer : Component
    {
        Material shared;
        public bool enabled { get; set; } = true;
        internal Material sharedMaterial { get => shared; set => shared = value; }
        public Material material
        {
            get
            {
                if (shared != null && shared.instanceOwner != this) shared = new Material(shared) { name = shared.name + " (Instance)", instanceOwner = this };
                return shared;
            }
            set => shared = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public Font font { get; set; }
    }

    public class ParticleSystem : Component
    {
        internal int emitted;
        internal float rate;
        public void Emit(int count) => emitted += count;
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value.constant; }
        }

        public struct MinMaxCurve
        {
            internal float constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var g in EngineLoop.allObjects)
                    if (!g.destroyed && g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c) return c;
                return null;
            }
        }
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; } = new Material();
    }

    public class RenderSettings
    {
        public static Material skybox { get; internal set; } = new Material { name = "Skybox" };
    }

    public class Shader
    {
        internal static Dictionary<string, float> globals = new Dictionary<string, float>();
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
    }

    public class GUI
    {
        internal static string tapped;
        internal static List<string> shown = new List<string>();
        public static bool Button(Rect position, string text)
        {
            if (!shown.Contains(text)) shown.Add(text);
            return text == tapped;
        }
    }

    public class Social
    {
        public static void ShowLeaderboardUI() => Debug.Log("Social: leaderboard shown");
    }

    public class Canvas
    {
        public static void ForceUpdateCanvases()
        {
            foreach (var g in EngineLoop.allObjects.ToArray())
                if (!g.destroyed && g.activeInHierarchy && !g.IsAsset && g.GetComponent<UI.HorizontalLayoutGroup>() is UI.HorizontalLayoutGroup h) h.Layout();
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineLoop.activeScene };
        public static void LoadScene(string sceneName) => EngineLoop.pendingScene = sceneName;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// This only writes the event to the console and always answers Ok, whereas Unity's
        /// Analytics sends it and can report other results.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var parts = new List<string>();
            foreach (var kv in eventData) parts.Add(kv.Key + "=" + kv.Value);
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", parts) + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
}

// src/ imports these namespaces and names nothing in them; a namespace exists only with a type in it.
namespace UnityEngine.Purchasing.Security { class Imported { } }
namespace UnityEngine.Video { class Imported { } }
namespace UnityEngine.Events { class Imported { } }
