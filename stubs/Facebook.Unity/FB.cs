// Stand-in for the Facebook Unity SDK (Facebook.Unity): login signs in the local test account given by
// FB.TestUserId / FB.TestUserName (with no id set, login fails); the Graph API answers /me and /me/picture from
// that account; shares and app invites report done.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET exists here, whereas the SDK's HttpMethod also has POST and DELETE.
    /// </summary>
    public enum HttpMethod { GET }

    public interface IResult { string Error { get; } }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        Texture2D Texture { get; }
    }
    public interface IShareResult : IResult { string PostId { get; } }
    public interface IAppInviteResult : IResult { }
    public interface IAppRequestResult : IResult { string RequestId { get; } }

    sealed class Result : ILoginResult, IGraphResult, IShareResult, IAppInviteResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public Texture2D Texture { get; set; }
        public string PostId { get; set; }
        public string RequestId { get; set; }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
    }

    public static class FB
    {
        /// <summary>Setting: the local test account that login signs in (null id: login fails).</summary>
        public static string TestUserId = "local-test-user";
        public static string TestUserName = "Local Test User";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // The callback runs at once, inside Init, whereas the SDK's Init finishes
            // asynchronously and calls onInitComplete later.
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new Result();
            if (TestUserId == null) result.Error = "Login failed: no test account";
            else AccessToken.CurrentAccessToken = new AccessToken("token-" + TestUserId, TestUserId);
            callback?.Invoke(result);
        }

        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        /// <summary>Answers "/me" (id, name) and "/me/picture" (a blank texture) for the signed-in test account.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new Result();
            if (!IsLoggedIn) result.Error = "Not logged in";
            else if (query == "/me" || query.StartsWith("/me?"))
            {
                result.ResultDictionary["id"] = AccessToken.CurrentAccessToken.UserId;
                result.ResultDictionary["name"] = TestUserName;
            }
            else if (query.StartsWith("/me/picture")) result.Texture = new Texture2D(50, 50);
            else result.Error = "Unsupported query " + query;
            callback?.Invoke(result);
        }

        /// <summary>
        /// Reports a new post id at once, without a share dialog and whether or not anyone is
        /// logged in, whereas the SDK's ShareLink opens the share dialog for the player.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null) =>
            callback?.Invoke(new Result { PostId = Guid.NewGuid().ToString("N") });

        /// <summary>The request reaches the friends the player picks: it reports sent.</summary>
        public static void AppRequest(string message, string title = "", FacebookDelegate<IAppRequestResult> callback = null) =>
            callback?.Invoke(IsLoggedIn ? new Result { RequestId = Guid.NewGuid().ToString("N") } : new Result { Error = "Not logged in" });

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null) =>
                callback?.Invoke(new Result());
        }
    }
}
