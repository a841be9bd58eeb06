// Stand-in for Unity's UnityEngine services and simple components: Time, Application, Screen, Input, Camera, Debug, JsonUtility, WWW, Sprite, AudioSource, ParticleSystem, Canvas.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text.Json;

namespace UnityEngine {
    // Simulated time, advanced only by Host.Frame().
    public static class Time {
        internal static double now, sinceLoad, dt;
        internal static int frames;
        public static float time => (float)now;
        public static float deltaTime => (float)dt;
        public static float timeSinceLevelLoad => (float)sinceLoad;
        public static int frameCount => frames;
    }

    public static class Application {
        static string dataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
        static NetworkReachability? reachability;

        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => Host.QuitRequested = true;

        // Unity's folder always exists, so the getter makes it.
        public static string persistentDataPath {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set => dataPath = value;
        }

        // Default: reachable when any non-loopback interface is up.
        public static NetworkReachability internetReachability {
            get => reachability ??= Probe();
            set => reachability = value;
        }

        static NetworkReachability Probe() {
            try {
                foreach (var n in NetworkInterface.GetAllNetworkInterfaces())
                    if (n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        return NetworkReachability.ReachableViaLocalAreaNetwork;
            } catch (NetworkInformationException) { }
            return NetworkReachability.NotReachable;
        }
    }

    public static class Screen {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    // The host sets these before the frame they count in; Host.Frame() clears them at its end.
    public static class Input {
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static bool anyKey { get; set; }
        public static int touchCount { get; set; }
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static void SetKeyUp(KeyCode key) => keysUp.Add(key);
        internal static void Clear() { keysUp.Clear(); anyKey = false; touchCount = 0; }
    }

    public static class QualitySettings {
        public static int asyncUploadTimeSlice { get; set; } = 2;
    }

    public static class Debug {
        public static void Log(object message) => Console.Out.WriteLine(message);
    }

    // Public fields, as Unity's serializer sees them.
    public static class JsonUtility {
        static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Plain);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Plain);
    }

    // Fetches at once (blocking, short timeout); a yield on it resumes the next frame.
    public sealed class WWW : IDisposable {
        public WWW(string url) {
            try {
                // No proxy: only the time server on this machine is meant to be reached.
                using var handler = new HttpClientHandler { UseProxy = false };
                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(3) };
                text = client.GetStringAsync(url).GetAwaiter().GetResult();
            } catch (Exception) {
                text = ""; // any failure reads as an empty body
            }
        }
        public string text { get; }
        public void Dispose() { } // the client is released once the body is read
    }

    // A blank placeholder: the game's art is missing.
    public sealed class Sprite : Object { }

    // No sound device: it only keeps its state.
    public sealed class AudioSource : Behaviour {
        public bool isPlaying { get; private set; }
        public bool mute { get; set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class ParticleSystem : Component {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class Camera : Behaviour {
        public Camera() { if (main is null) main = this; } // the first one made
        public static Camera main { get; internal set; }
        public float aspect => (float)Screen.width / Screen.height;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
    }

    // In Unity the Canvas lives in UnityEngine, not UnityEngine.UI.
    public sealed class Canvas : Behaviour {
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }
}
