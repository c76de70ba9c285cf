using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.FacebookUtils
{
    public static class MyFacebookManager
    {
        static MyFacebookManager()
        {
        }
        public static IFacebookManager Instance = null;
    }

    public class MyFacebookManagerAndroid : MonoBehaviour, IFacebookManager
    {
        private const string MyAppUrlLink = "https://fb.me/YOUR_APP_LINK_ID";
        private const string MyAppIconLink = "https://cdn.example/app-icon.jpg";

        public string AccessToken
        {
            get
            {
                return Facebook.Unity.AccessToken.CurrentAccessToken == null ? string.Empty : Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            }
        }

        public string UserId
        {
            get
            {
                return Facebook.Unity.AccessToken.CurrentAccessToken == null ? string.Empty : Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            }
        }

        public void Login(Action onLoginSuccess, Action<string> onError)
        {
            FB.LogInWithReadPermissions(
                new List<string> { "public_profile", "email", "user_friends" },
                result =>
                {
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        onError?.Invoke(result.Error);
                    }
                    else
                    {
                        onLoginSuccess?.Invoke();
                    }
                });
        }

        public bool IsSessionValid()
        {
            return FB.IsInitialized && FB.IsLoggedIn;
        }

        public void GetMe(Action<string, string> onGetMeSuccess, Action<string> onError)
        {
            FB.API("/me", HttpMethod.GET, result =>
            {
                if (result == null)
                {
                    onError?.Invoke("GetMe failed! Null result!");
                }
                else if (!string.IsNullOrEmpty(result.Error))
                {
                    onError?.Invoke(result.Error);
                }
                else
                {
                    string userName = string.Empty;
                    string userId = string.Empty;

                    if (result.ResultDictionary.ContainsKey("name"))
                    {
                        userName = result.ResultDictionary["name"] as string;
                    }

                    if (result.ResultDictionary.ContainsKey("id"))
                    {
                        userId = result.ResultDictionary["id"] as string;
                    }
                    onGetMeSuccess?.Invoke(userName, userId);
                }
            });
        }

        public void GetProfilePhoto(Action<Texture2D> onGetProfilePhotoSuccess, Action<string> onError)
        {
            FB.API("/me/picture", HttpMethod.GET, result =>
            {
                if (result == null)
                {
                    onError?.Invoke("GetProfilePhoto failed! Null result!");
                }
                else if (!string.IsNullOrEmpty(result.Error))
                {
                    onError?.Invoke(result.Error);
                }
                else if (result.Texture == null)
                {
                    onError?.Invoke("GetProfilePhoto failed! Couldn't fetch user protrait!");
                }
                else
                {
                    onGetProfilePhotoSuccess?.Invoke(result.Texture);
                }
            });
        }

        public void Logout()
        {
            FB.LogOut();
        }

        public void Share(string title, string description, string contentUrl, string imageUrl, Action<string> onShareSucceeded, Action<string> onShareFailed)
        {
            FB.ShareLink(new Uri(contentUrl), title, description, new Uri(imageUrl), result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    onShareFailed?.Invoke(result.Error);
                }
                else
                {
                    onShareSucceeded?.Invoke(result.PostId);
                }
            });
        }

        public void ShowAppInvite(Action onInviteSucceeded, Action<string> onInviteFailed)
        {
            FB.Mobile.AppInvite(new Uri(MyAppUrlLink), new Uri(MyAppIconLink), result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    onInviteFailed?.Invoke(result.Error);
                }
                else
                {
                    onInviteSucceeded?.Invoke();
                }
            });
        }

        public void ShowAppRequest(Action<string> onRequestSucceeded, Action<string> onRequestFailed)
        {
            FB.AppRequest(MyAppUrlLink, callback: result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    onRequestFailed?.Invoke(result.Error);
                }
                else
                {
                    onRequestSucceeded?.Invoke(result.RequestId);
                }
            });
        }

        // Use this for initialization
        void Awake()
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            FB.Init(null, null);
            MyFacebookManager.Instance = this;
#endif
        }
    }

    public class MyFacebookManagerEditor : MonoBehaviour
    {

    }
}
