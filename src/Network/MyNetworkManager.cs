using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Network
{
    /// <summary>
    /// The host of an online fight. The manager only keeps whether its host runs.
    /// </summary>
    public class MyNetworkManager : MonoBehaviour
    {
        public static MyNetworkManager Instance { get; private set; }

        public bool IsHostRunning { get; set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void StopHost()
        {
            IsHostRunning = false;
        }

        /// <summary>
        /// Drops this manager, so the next online fight starts with a new one.
        /// </summary>
        public void Reset()
        {
            Destroy(gameObject);
        }
    }
}
