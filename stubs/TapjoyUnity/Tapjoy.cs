// Stand-in for the Tapjoy SDK (TapjoyUnity): connecting and setting the user id succeed; a placement's content is
// ready once requested, and showing it opens the offer wall and closes it again.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure;
        public static event Action OnSetUserIDSuccess;
        public static event Action<string> OnSetUserIDFailure;

        public static bool IsConnected { get; private set; }

        public static void Connect() => Connect(null);

        public static void Connect(string sdkKey)
        {
            IsConnected = true;
            OnConnectSuccess?.Invoke();
        }

        public static void SetUserID(string userId) => OnSetUserIDSuccess?.Invoke();
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement> OnContentReady;
        public static event Action<TJPlacement, string> OnRequestFailure;

        bool _contentReady;

        public static TJPlacement CreatePlacement(string name) => new TJPlacement();

        public void RequestContent()
        {
            _contentReady = true;
            OnContentReady?.Invoke(this);
        }

        public bool IsContentReady() => _contentReady;

        /// <summary>Opens the offer wall, which the player closes at once.</summary>
        public void ShowContent()
        {
            if (!_contentReady) return;
            _contentReady = false;
            OnContentShow?.Invoke(this);
            OnContentDismiss?.Invoke(this);
        }
    }
}
