// Stands in for the Unity engine: input handed in by the host, the application, the device, PlayerPrefs kept in a
// file, logging, JSON, scene loading and the yield instructions of coroutines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Escape, Space, Return, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum TouchPhase
    {
        Began, Moved, Stationary, Ended, Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public float pressure;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static TouchPhase phase;

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get; internal set; }

        public static bool touchPressureSupported
        {
            // Always false in this stub; Unity gives true on devices whose touch screen reports
            // pressure.
            get { return false; }
        }

        public static Touch GetTouch(int index)
        {
            // The index is ignored and pressure stays 0, so every call gives the same touch
            // carrying the host's phase, while Unity gives the touch at that index.
            return new Touch { phase = phase };
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            // Always 0 in this stub, whatever the axis; Unity reads the axis set up in its input
            // manager.
            return 0f;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            phase = TouchPhase.Stationary;
        }

        internal static void Reset()
        {
            EndFrame();
            touchCount = 0;
            mousePosition = Vector3.zero;
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer, Android
    }

    public static class Application
    {
        static string dataPath;

        public static int targetFrameRate;

        // The data folder comes from GAME_DATA_DIR unless the host names one.
        public static string persistentDataPath
        {
            get { return dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "data"; }
            internal set { dataPath = value; }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsMacOS())
                    return RuntimePlatform.OSXPlayer;
                // Only desktop values come out here; Unity gives IPhonePlayer or Android when the
                // player runs on those devices.
                return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        // The scene is loaded at the end of the frame.
        public static AsyncOperation LoadLevelAsync(int index)
        {
            Host.pendingScene = index;
            Host.pendingLoad = new AsyncOperation();
            return Host.pendingLoad;
        }
    }

    public static class SystemInfo
    {
        // The host's machine, unless DEVICE_MODEL names another.
        public static string deviceModel
        {
            get { return Environment.GetEnvironmentVariable("DEVICE_MODEL") ?? Environment.MachineName; }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> prefs = new Dictionary<string, JsonElement>();

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        internal static void Load()
        {
            prefs = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
        }

        public static bool HasKey(string key) { return prefs.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return prefs.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return prefs.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return prefs.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        // Written at once, so the values last even when the program is simply ended.
        static void Set<T>(string key, T value)
        {
            // Unity keeps set values in memory and writes them to disk on Save or when the
            // application quits.
            prefs[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }
    }

    public static class Debug
    {
        internal static readonly List<Exception> exceptions = new List<Exception>();

        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }

        public static void LogException(Exception exception)
        {
            exceptions.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }
    }

    // Public fields only, handed on to System.Text.Json.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            // System.Text.Json also writes the object's public properties, which Unity's
            // JsonUtility leaves out.
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single, Additive
    }

    public static class SceneManager
    {
        public static Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings
        {
            get { return Host.scenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = Host.Scene };
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
