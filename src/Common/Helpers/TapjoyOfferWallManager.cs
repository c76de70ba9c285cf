/*
 * Runs the Tapjoy offer wall from one persistent instance. It waits for login to finish, then
 * either connects to Tapjoy or, if already connected, sets the user id, creates the store
 * offer-wall placement and requests its content. SDK callbacks are attached in OnEnable and
 * removed in OnDisable; they log to the in-game debug manager, set Initialized from the user id
 * result, retry a failed connection, and forward content show and dismiss to this class's events.
 * Callers check IsContentReady or call RequestContent before ShowContent, and each showing
 * requests the next wall.
 */
using System;
using System.Collections;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common;
using TapjoyUnity;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    public class TapjoyOfferWallManager : MonoBehaviour {
	    private TJPlacement _offerWallPlacement;
	    private const string SdkKey = "YOUR_TAPJOY_SDK_KEY";

	    public static TapjoyOfferWallManager Instance { get; private set; }

	    /// <summary>
	    /// A later copy destroys itself, so Instance keeps pointing at the first object, which
	    /// persists across scenes.
	    /// </summary>
	    private void Awake ()
	    {
	        if (Instance == null)
	        {
	            DontDestroyOnLoad(gameObject);
	            Initialized = false;
				Instance = this;
	        }
	        else
	        {
	            Destroy(gameObject);
	        }
	    }

        private void OnEnable ()
        {
			//Set up the callback for connection notifications
			Tapjoy.OnConnectSuccess += HandleTapjoyConnected;
            Tapjoy.OnSetUserIDSuccess += HandleSetUserIdSuccess;
            Tapjoy.OnSetUserIDFailure += HandleSetUserIdFailure;
            Tapjoy.OnConnectFailure += HandleTapjoyConnectFailure;

            TJPlacement.OnContentShow += HandleContentShow;
            TJPlacement.OnContentDismiss += HandleContentDismiss;
            TJPlacement.OnContentReady += HandleContentReady;
            TJPlacement.OnRequestFailure += HandleContentRequestFailure;
        }

        void HandleTapjoyConnectFailure()
        {
            InGameDebugManager.Instance.Append("HandleTapjoyConnectFailure(), retry connect");
            Tapjoy.Connect();
        }

        private void OnDisable ()
		{
            Tapjoy.OnConnectSuccess -= HandleTapjoyConnected;
            Tapjoy.OnSetUserIDSuccess -= HandleSetUserIdSuccess;
            Tapjoy.OnSetUserIDFailure -= HandleSetUserIdFailure;
            Tapjoy.OnConnectFailure -= HandleTapjoyConnectFailure;

            TJPlacement.OnContentShow -= HandleContentShow;
            TJPlacement.OnContentDismiss -= HandleContentDismiss;
            TJPlacement.OnContentReady -= HandleContentReady;
            TJPlacement.OnRequestFailure -= HandleContentRequestFailure;
        }
        /// <summary>
        /// Polls once per frame until login finishes, because the placement setup reads the user's
        /// id from the client user data.
        /// </summary>
        IEnumerator Start()
        {
            while (!OnlineUserDataAdapter.LoginFinished)
            {
                yield return null;
            }
            InGameDebugManager.Instance.Append("In Tapjoy offer wall manager start()" );
            if (!Tapjoy.IsConnected)
            {
                InGameDebugManager.Instance.Append("Tapjoy.Connect()" );
				Tapjoy.Connect (SdkKey);
            }
            else
            {
                InGameDebugManager.Instance.Append("InitializeTapjoyPlacement()" );
                InitializeTapjoyPlacement();
            }
        }

        /// <summary>
        /// A successful connection leads to the same placement setup that Start uses when Tapjoy is
        /// already connected.
        /// </summary>
        void HandleTapjoyConnected()
        {
            InGameDebugManager.Instance.Append("Tapjoy Offer Wall Manager HandleTapjoyConnected()");
            InitializeTapjoyPlacement();
        }

        private void HandleSetUserIdSuccess()
        {
            InGameDebugManager.Instance.Append("Tapjoy set user id success." );
            Initialized = true;
        }

        private void HandleSetUserIdFailure(string errormessage)
        {
            Initialized = false;
            InGameDebugManager.Instance.Append("Tapjoy set user id failure: " + errormessage );
        }

        void HandleContentShow(TJPlacement placement)
        {
            InGameDebugManager.Instance.Append("Tapjoy handle content show." );
            if (ContentShowHandler != null)
            {
                ContentShowHandler();
            }

			//prepare the next offer wall
            _offerWallPlacement.RequestContent();
        }

        /// <summary>
        /// Only notifies subscribers; unlike showing, a dismissal starts no new content request.
        /// </summary>
        void HandleContentDismiss(TJPlacement placement)
        {
            InGameDebugManager.Instance.Append("Tapjoy handle content dismissed." );
            if (ContentDismissedHandler != null)
            {
                ContentDismissedHandler();
            }
        }

        void HandleContentReady(TJPlacement placement)
        {
            InGameDebugManager.Instance.Append("Tapjoy handle content ready." );
        }

        void HandleContentRequestFailure(TJPlacement placement, string error)
        {
            InGameDebugManager.Instance.Append("Tapjoy request content failure: " + error );
        }

		/// <summary>
		/// Becomes true only after Tapjoy confirms the user id and false again on a failure; it
		/// does not reflect whether placement content is loaded.
		/// </summary>
		public bool Initialized { get; private set; }

        private void InitializeTapjoyPlacement()
        {
            // The Tapjoy user id gets the Dev_ prefix only when the remote server URL equals the
            // development handler URL, so user 42 becomes Dev_User_42 there and User_42 everywhere
            // else.
            var userId = string.Format(MyRemoteSettings.ServerUrl == "https://dev.game-server.example/Handlers/" ? "Dev_User_{0}" : "User_{0}", ClientUserDataManager.Instance.UserData.UserId);
            Tapjoy.SetUserID(userId);
            _offerWallPlacement = TJPlacement.CreatePlacement("store_offerwall");

            _offerWallPlacement.RequestContent();
            InGameDebugManager.Instance.Append("InitializeTapjoyPlacement() done" );
        }
        public bool IsContentReady
        {
            // Stays false until InitializeTapjoyPlacement has created the placement.
            get { return _offerWallPlacement != null && _offerWallPlacement.IsContentReady(); }
        }

        public void RequestContent()
        {
            // Skips the request when content is already loaded or the placement has not been
            // created yet.
            if (_offerWallPlacement != null && !_offerWallPlacement.IsContentReady())
            {
                _offerWallPlacement.RequestContent();
            }
        }

        public event Action ContentShowHandler;
        public event Action ContentDismissedHandler;

        //This will show the offer wall onscreen
        public void ShowContent()
        {
            if (_offerWallPlacement.IsContentReady())
            {
                // placement content is ready to be presented
                _offerWallPlacement.ShowContent();
            }
        }
	}
}
