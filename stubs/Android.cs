// Stands in for the Android app that hosts Unity (its activity com.unity3d.player.UnityPlayer
// .currentActivity), its Java players (music, GIF, video, alpha video) and its camera/tracker
// (com.nortavio.ar.unity.ISARCamera.sISARCamera). Every call is written to standard output as
// "android: <method>(<args>)" and kept, without the prefix, in AndroidHost.Calls (numbers in the
// invariant culture, booleans as true/false, arrays as [a, b], byte arrays as byte[N]). Each
// object keeps a small play or camera state and answers from it; unknown methods answer default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
    // What the host (player, tests) reads and sets about the app and the device.
    public static class AndroidHost
    {
        public static readonly List<string> Calls = new List<string>();
        // The device sees the target (player command "track on|off").
        public static bool TargetInView;
        // The app lets a video play full screen (player command "fullscreen on|off"; it does not
        // while it records the screen).
        public static bool VideoFullScreen = true;
        // The pose the tracker reports while tracking: the camera 400 units above the centre of a
        // 320x213 target (the script subtracts half the theme size), looking down on it.
        public static float[] PosePosition = { 160f, 400f, 106.5f };
        public static float[] PoseOrientation = { 0.70710677f, 0f, 0f, 0.70710677f };

        public static int ScreenWidth { get { return Screen.width > 0 ? Screen.width : 1280; } }
        public static int ScreenHeight { get { return Screen.height > 0 ? Screen.height : 720; } }

        public static void Clear()
        {
            Calls.Clear();
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        const string Activity = "com.unity3d.player.UnityPlayer";
        const string Camera = "com.nortavio.ar.unity.ISARCamera";
        // Play states in the order of MoviePlayHelper/AlphaVideoPlayHelper.MediaPlayState.
        const int NotReady = 0, Ready = 2, Playing = 3, Paused = 4, Stopped = 5;

        // Drawing methods: argument index of the width and the height (-1: a fixed 128x64 icon).
        static readonly Dictionary<string, int[]> Drawings = new Dictionary<string, int[]>
        {
            { "ISARCustomMusicImage", new[] { 0, 1 } },
            { "ISARDrawNoWidgets", new[] { 0, 1 } },
            { "ISARCustomControlImage", new[] { 0, 1 } },
            { "ISARDrawShapeControl", new[] { 0, 1 } },
            { "ISARDrawTextControl", new[] { 2, 3 } },
            { "IARPoiu7283hd39442hdh", new[] { -1, -1 } },
            { "ISARProcessBlurImage", new[] { 1, 2 } },
            { "ISARDrawCustomImage", new[] { 5, 6 } },
        };

        static int count;
        readonly string className;
        readonly int id = ++count;
        int state;            // a player's play state
        float position;       // a player's position, set by seek
        bool cameraOpen, cameraStarted, trackerRunning;

        /// <summary>
        /// The stub keeps only the class name, to pick its answers, and ignores the constructor
        /// arguments. Unity passes them to the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        /// <summary>
        /// An unknown method, or an answer of another type (an int asked for as float), gives
        /// default(T) here. Unity calls the Java method, converts its result, and throws
        /// AndroidJavaException when no method matches.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            object answer = Invoke(methodName, args);
            return answer is T ? (T)answer : default(T);
        }

        /// <summary>
        /// Empty in this stub; Unity's Dispose releases the Java object reference.
        /// </summary>
        public void Dispose()
        {
        }

        public override string ToString()
        {
            return className;
        }

        object Invoke(string method, object[] args)
        {
            args = args ?? new object[0];
            string line = method + "(" + string.Join(", ", args.Select(Format)) + ")";
            Console.WriteLine("android: " + line);
            AndroidHost.Calls.Add(line);
            switch (className)
            {
                case Activity: return ActivityAnswer(method, args);
                case Camera: return CameraAnswer(method, args);
                default: return PlayerAnswer(method, args);
            }
        }

        static string Format(object o)
        {
            if (o == null) return "null";
            if (o is bool) return (bool)o ? "true" : "false";
            if (o is byte[]) return "byte[" + ((byte[])o).Length + "]";
            if (o is Array) return "[" + string.Join(", ", ((Array)o).Cast<object>().Select(Format)) + "]";
            if (o is IFormattable) return ((IFormattable)o).ToString(null, CultureInfo.InvariantCulture);
            return o.ToString();
        }

        static object ActivityAnswer(string method, object[] args)
        {
            switch (method)
            {
                case "ISARHasGyroscope": return "1";
                case "ISARIsOfflineRecognitionType": return false;
                case "ISARIsVideoAllowFullScreen": return AndroidHost.VideoFullScreen;
                case "ISARAndroidVersion": return "28";
            }
            return Drawings.ContainsKey(method) ? Draw(Drawings[method], args) : null;
        }

        // A PNG of the asked size filled with the asked colour: the first float[] argument, else
        // the first three float arguments, else white.
        static byte[] Draw(int[] size, object[] args)
        {
            int width = size[0] < 0 ? 128 : Math.Max(1, Convert.ToInt32(Arg(args, size[0])));
            int height = size[1] < 0 ? 64 : Math.Max(1, Convert.ToInt32(Arg(args, size[1])));
            float[] rgb = args.OfType<float[]>().FirstOrDefault();
            float[] floats = args.OfType<float>().ToArray();
            if (rgb == null || rgb.Length < 3)
            {
                rgb = floats.Length >= 3 ? floats : new[] { 1f, 1f, 1f };
            }
            byte[] pixels = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i += 4)
            {
                for (int c = 0; c < 3; c++)
                {
                    pixels[i + c] = (byte)Math.Round(Math.Clamp(rgb[c], 0f, 1f) * 255f);
                }
                pixels[i + 3] = 255;
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        object CameraAnswer(string method, object[] args)
        {
            bool tracking = trackerRunning && AndroidHost.TargetInView;
            switch (method)
            {
                case "ARCameraInitCamera": cameraOpen = true; return 1;
                case "ARCameraDeinitCamera": cameraOpen = false; cameraStarted = false; return 1;
                case "ARCameraStart": cameraStarted = cameraOpen; return 1;
                case "ARCameraStop": cameraStarted = false; return 1;
                case "ARCameraSetFlashTorchMode":
                case "ARCameraSetFocusMode": return 1;
                case "GetProjectionMatrixForAndroid": return Projection(ToFloat(Arg(args, 0)), ToFloat(Arg(args, 1)));
                case "ISARLoadTempLate": return FileExists(Arg(args, 0));
                case "StartAR": trackerRunning = true; return null;
                case "StopAR": trackerRunning = false; return null;
                case "ISARIsRun": return trackerRunning;
                case "getPoseStatus":
                case "getStatus": return tracking ? 0 : 1;
                case "getPosePosition":
                case "getSlamPosition": return (float[])AndroidHost.PosePosition.Clone();
                case "getPoseOrientation":
                case "getSlamOrientation": return (float[])AndroidHost.PoseOrientation.Clone();
                case "getTempWidth": return 320f;
                case "getTempHeight": return 213f;
                case "getTrackMode": return 2;
            }
            return null;
        }

        // OpenGL-style perspective, column-major: 60 degrees vertical, the screen's aspect.
        static float[] Projection(float near, float far)
        {
            float f = 1f / (float)Math.Tan(Math.PI / 6);
            float aspect = (float)AndroidHost.ScreenWidth / AndroidHost.ScreenHeight;
            float[] m = new float[16];
            m[0] = f / aspect;
            m[5] = f;
            m[10] = -(far + near) / (far - near);
            m[11] = -1f;
            m[14] = -2f * far * near / (far - near);
            return m;
        }

        object PlayerAnswer(string method, object[] args)
        {
            switch (method)
            {
                // music player
                case "MusicPlayerInit": state = true.Equals(Arg(args, 1)) ? Playing : Ready; return true;
                case "LoadMusic": return true;
                case "PlayMusic": state = Playing; return null;
                case "PauseMusic": state = Paused; return null;
                case "DeinitMusic": state = NotReady; return null;
                // GIF player
                case "LoadGifDataWithPath": state = FileExists(Arg(args, 0)) ? Ready : NotReady; return state == Ready;
                case "StartPlay": state = Playing; return true;
                case "StopPlay": state = Stopped; return true;
                case "RewindGIF": position = 0; return null;
                case "GetExternalTexture": return id;
                case "SetGifTextureId":
                case "BundExternalTexture": return true;
                // alpha video player
                case "InitAlphaVideoPlayer": state = NotReady; return 1;
                case "DeinitAlphaVideoPlayer":
                case "UnloadAlphaVideoPlayer": state = NotReady; return true;
                case "LoadAlphaVideoWithURL": state = Ready; return true;
                case "PlayAlphaVideo": state = Playing; return null;
                case "PauseAlphaVideo": state = Paused; return null;
                case "RewindAlphaVideo": state = Playing; position = 0; return null;
                case "GetAlphaVideoPlayStatus":
                case "UpdateAlphaVideoData": return state;
                case "GetExternalTextureRGB": return new IntPtr(2 * id);
                case "GetExternalTextureAlpha": return new IntPtr(2 * id + 1);
                // video player
                case "InitPlayer": state = NotReady; return true;
                case "DeinitPlayer": state = NotReady; return true;
                case "LoadVideo":
                    state = true.Equals(Arg(args, 2)) ? Playing : Ready;
                    position = ToFloat(Arg(args, 3));
                    return true;
                case "GetVideoStatus":
                case "UpdateMyVideoData": return state;
                case "VideoIsPlayableOnTexture": return true;
                case "VideoSeekTo": position = ToFloat(Arg(args, 0)); return null;
                case "PlayVideo":
                    state = Playing;
                    float seek = ToFloat(Arg(args, 1));
                    if (seek >= 0) position = seek;
                    return true;
                case "PauseVideo":
                case "OnPauseVideo": state = Paused; return null;
                case "GetCurrentPlayPosition": return position;
                case "GetVideoTextureWidth": return 640;
                case "GetVideoTextureHeight": return 480;
            }
            return null;
        }

        static object Arg(object[] args, int index)
        {
            return index < args.Length ? args[index] : null;
        }

        static float ToFloat(object o)
        {
            return o == null ? 0f : Convert.ToSingle(o, CultureInfo.InvariantCulture);
        }

        static bool FileExists(object path)
        {
            string p = path as string;
            if (p == null) return false;
            if (p.StartsWith("file://")) p = p.Substring("file://".Length);
            return File.Exists(p);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static AndroidJavaObject activity, camera;
        readonly string name;

        public AndroidJavaClass(string className) : base(className)
        {
            name = className;
        }

        /// <summary>
        /// Only UnityPlayer.currentActivity and ISARCamera.sISARCamera are answered, each by one
        /// object shared by every AndroidJavaClass. Any other field gives default(T), whereas Unity
        /// reads the real static field through JNI.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            object value = null;
            if (name == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                value = activity ?? (activity = new AndroidJavaObject(name));
            }
            else if (name == "com.nortavio.ar.unity.ISARCamera" && fieldName == "sISARCamera")
            {
                value = camera ?? (camera = new AndroidJavaObject(name));
            }
            return value is T ? (T)value : default(T);
        }
    }
}
