// Stand-in for the Unity engine's platform services: Application, Debug (a development build when the
// DEVELOPMENT_BUILD environment variable is 1), PlayerPrefs (kept in a file under Application.persistentDataPath,
// which the PERSISTENT_DATA_PATH environment variable sets), Resources (a registry the host fills), Handheld, and
// the inspector attributes. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The folder for saves; the PERSISTENT_DATA_PATH environment variable sets it.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        /// <summary>
        /// Always true here; in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// Fixed at Android whatever the host runs on; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>The build's version; the host sets it as the player settings would.</summary>
        public static string version { get; set; } = "1.0";

        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// Only records the address in OpenedUrls; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); }

        public static void Quit() { Host.Quit(); }

        /// <summary>
        /// Writes nothing, unlike Unity, which saves a PNG of the screen under the given name.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        /// <summary>Plain logs go to standard error only when UNITY_LOG is set; errors always do.</summary>
        private static readonly bool verbose = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_LOG"));

        public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("DEVELOPMENT_BUILD") == "1"; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context argument is ignored here and in the other overloads; in Unity it picks out
        /// that object when the message is selected in the editor's console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        /// <summary>
        /// Draws nothing here or in DrawLine; Unity draws the line in the editor.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Error || type == LogType.Exception)
            {
                Host.Errors.Add(text);
                Console.Error.WriteLine(type + ": " + text);
            }
            else if (verbose) Console.Error.WriteLine(text);
            string trace = message is Exception ex ? ex.StackTrace ?? "" : "";
            Application.RaiseLog(message is Exception e ? e.GetType().Name + ": " + e.Message : text, trace, type);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, string>();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void DeleteAll() { Values.Clear(); }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)), Encoding.UTF8);
        }

        internal static void Forget() { values = null; loadedFrom = null; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();

        /// <summary>Not in the engine: the host registers here what a Resources folder would hold at that path.</summary>
        public static void Register(string path, Object asset)
        {
            if (!assets.TryGetValue(path, out var list)) assets[path] = list = new List<Object>();
            list.Add(asset);
        }

        internal static void Clear() { assets.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            return assets.TryGetValue(path, out var list) ? list.FirstOrDefault(type.IsInstanceOfType) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type type)
        {
            string folder = path.TrimEnd('/');
            return assets.Where(p => p.Key == folder || p.Key.StartsWith(folder + "/"))
                .SelectMany(p => p.Value).Where(type.IsInstanceOfType).ToArray();
        }

        /// <summary>
        /// Frees nothing, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Completes before it is returned; in Unity the operation finishes later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        public static bool ActivityIndicatorShown { get; private set; }

        public static void StartActivityIndicator() { ActivityIndicatorShown = true; }

        public static void StopActivityIndicator() { ActivityIndicatorShown = false; }

        /// <summary>The movie is art the stand-in does not have: it returns at once, as a cancelled movie does.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }

        /// <summary>
        /// Does nothing; Unity vibrates the device.
        /// </summary>
        public static void Vibrate() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyAttribute : Attribute { }

    public sealed class HideInInspector : Attribute { }

    /// <summary>
    /// The argument is dropped here and in the attributes below; Unity's classes keep it in public
    /// fields such as header, tooltip, min and max.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }

    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }

    public sealed class ExecuteInEditMode : Attribute { }
}
