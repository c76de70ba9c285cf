using UnityEngine;

namespace Assets.Scripts.Client.Common.Helpers
{
    /// <summary>
    /// Scene-surviving holder of the debug cheats, created once at startup.
    /// </summary>
    public class CheatManager : MonoBehaviour
    {
        public static CheatManager Instance { get; private set; }

        public static void Initialize()
        {
            if (Instance != null)
                return;
            var go = new GameObject("CheatManager");
            DontDestroyOnLoad(go);
            Instance = go.AddComponent<CheatManager>();
        }
    }
}
