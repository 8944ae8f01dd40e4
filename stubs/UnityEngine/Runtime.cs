/*
 * Stand-in for the Unity engine, not Unity's code: Application, Screen, SystemInfo, Debug and
 * JsonUtility. A player's folders lie under the working folder: dataPath is
 * <working folder>/<program name>_Data, as Unity lays a player out. Debug writes to the console's
 * error stream; JsonUtility reads and writes public fields, as Unity does, through Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Application
    {
        static readonly string programName = (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName().Name;
        internal static volatile bool quitCalled;

        public static string dataPath { get { return Environment.CurrentDirectory + "/" + programName + "_Data"; } }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        /// <summary>
        /// The folder here is PersistentData under the working folder and is created on each read,
        /// unlike Unity, which gives a per-user folder outside the game's own folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.CurrentDirectory + "/PersistentData";
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool runInBackground { get; set; }

        /// <summary>
        /// Quit only sets quitCalled here and the process keeps running, unlike Unity's player,
        /// where Quit closes the application.
        /// </summary>
        public static void Quit()
        {
            quitCalled = true;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        // A hash of this machine's name and, where there is one, its machine id.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : string.Empty;
                using (SHA1 sha1 = SHA1.Create())
                {
                    byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + machineId));
                    return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
                }
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new PublicFieldsResolver() };

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        class PublicFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Only public instance fields are written and read here, so a private field marked
                // SerializeField is skipped, which Unity's JsonUtility would include.
                return new List<MemberInfo>(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
            }
        }
    }
}
