// Stand-in for Unity Remote Settings (UnityEngine.RemoteSettings): the settings are the file at FilePath
// (stubs/RemoteSettings.json); ForceUpdate fetches it and raises Updated on the next frame, as a fetch would.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static partial class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        static bool _fetched;

        public static event UpdatedEventHandler Updated;

        /// <summary>Setting: the remote settings file.</summary>
        public static string FilePath { get; set; } = Path.Combine(Application.dataPath, "..", "..", "stubs", "RemoteSettings.json");

        static JObject Values => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();

        public static void ForceUpdate()
        {
            var go = new GameObject("RemoteSettings fetch");
            Object.DontDestroyOnLoad(go);
            go.AddComponent<Fetch>();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            var v = Values[key];
            return v == null ? defaultValue : v.Type == JTokenType.String ? (string)v : v.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static bool WasLastUpdatedFromServer() => _fetched;

        public static int GetInt(string key, int defaultValue = 0) => Values[key] != null ? (int)Values[key] : defaultValue;

        sealed class Fetch : MonoBehaviour
        {
            void Update()
            {
                Destroy(gameObject);
                _fetched = true;
                Updated?.Invoke();
            }
        }
    }
}
