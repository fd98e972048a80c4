// Stand-in for Unity's Application and SystemInfo (UnityEngine): data folders from GAME_DATA_PATH, platform Android
// unless a test sets another.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        Android = 11
    }

    public enum SystemLanguage
    {
        Dutch = 9,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Korean = 23,
        Polish = 27,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Swedish = 35
    }

    public static class Application
    {
        private static string _dataPath;

        // The device's language; a test may set another before the game starts.
        public static SystemLanguage StubSystemLanguage = SystemLanguage.English;

        // The platform the game runs on; a test may set another before the game starts.
        public static RuntimePlatform StubPlatform = RuntimePlatform.Android;

        internal static void Reset()
        {
            _dataPath = null;
            StubSystemLanguage = SystemLanguage.English;
            StubPlatform = RuntimePlatform.Android;
            Directory.CreateDirectory(temporaryCachePath);
        }

        public static string persistentDataPath
        {
            get
            {
                if (_dataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    // Unity gives a fixed folder for each platform; here the path comes from
                    // GAME_DATA_PATH, or a game-data folder under the temp path when that is unset
                    // or empty.
                    _dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "game-data") : env;
                }
                Directory.CreateDirectory(_dataPath);
                return _dataPath;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string cache = Path.Combine(persistentDataPath, "cache");
                Directory.CreateDirectory(cache);
                return cache;
            }
        }

        public static RuntimePlatform platform
        {
            get { return StubPlatform; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return StubSystemLanguage; }
        }

        public static string identifier
        {
            get { return "com.example.fightinggame"; }
        }

        public static string unityVersion
        {
            get { return "stand-in"; }
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened in this stub, unlike Unity; the URL is only printed and recorded.
            Console.Out.WriteLine("OpenURL: " + url);
            UnityStub.Engine.OpenedUrls.Add(url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "stand-in device"; }
        }

        public static string deviceName
        {
            get { return "stand-in"; }
        }

        public static string operatingSystem
        {
            get { return "Android OS (stand-in)"; }
        }
    }
}
