// Stand-in for the Unity engine's WWW (local files only: no network), AndroidJavaObject (no Java here: it keeps
// its class and the calls made on it) and Social (a sign-in service where the user is never signed in), written
// from the game's calls.
// Also clears this area's static state (screen size, cameras, sorting layers, shaders) on Host.Reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static partial class Host
    {
        static partial void ResetMedia()
        {
            Screen.Reset();
            Camera.Forget();
            Renderer.ForgetSortingLayers();
            Shader.Forget();
            Social.Reset();
        }
    }

    /// <summary>
    /// Reads "file://PATH", and "jar:file://DATA!/assets/NAME" (a file in the app package's streaming assets) as
    /// DATA/StreamingAssets/NAME. It is done at once; what cannot be read leaves error set, no bytes and "" text.
    /// </summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            bytes = new byte[0];
            string path = LocalPath(url);
            if (path == null) { error = "Cannot reach " + url + ": only local files are read"; return; }
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                error = "Cannot read " + path + ": " + e.Message;
            }
        }

        private static string LocalPath(string url)
        {
            if (url == null) return null;
            if (url.StartsWith("jar:file://", StringComparison.Ordinal))
            {
                string rest = url.Substring("jar:file://".Length);
                int bang = rest.IndexOf("!/assets/", StringComparison.Ordinal);
                if (bang < 0) return null;
                return Path.Combine(rest.Substring(0, bang), "StreamingAssets", rest.Substring(bang + "!/assets/".Length));
            }
            if (url.StartsWith("file://", StringComparison.Ordinal)) return url.Substring("file://".Length);
            return null;
        }

        public string url { get; private set; }

        public bool isDone { get { return true; } }

        public float progress { get { return 1f; } }

        public string error { get; private set; }

        public byte[] bytes { get; private set; }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public void Dispose() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        private readonly List<KeyValuePair<string, object[]>> callsField = new List<KeyValuePair<string, object[]>>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        /// <summary>Not in the engine: the Java class it stands for.</summary>
        public string className { get; private set; }

        /// <summary>Not in the engine: the calls made on it, in order (the method's name and its arguments).</summary>
        public IList<KeyValuePair<string, object[]>> calls { get { return callsField.AsReadOnly(); } }

        public void Call(string methodName, params object[] args) { callsField.Add(new KeyValuePair<string, object[]>(methodName, args)); }

        public void Dispose() { }
    }

    public static class Social
    {
        private static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>Not in the engine: how many times the game asked for the achievements screen.</summary>
        public static int achievementsUIRequests { get; private set; }

        public static void ShowAchievementsUI() { achievementsUIRequests++; }

        internal static void Reset() { achievementsUIRequests = 0; }

        private sealed class LocalUser : ILocalUser
        {
            public string id { get { return ""; } }
            public string userName { get { return ""; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        }
    }
}
