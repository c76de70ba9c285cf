/*
 * Facebook operations the game needs, with one implementation per platform. Each asynchronous call
 * reports through a success callback and an error callback that receives a string.
 */
using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.FacebookUtils
{
    /// <summary>The platform's Facebook manager, published as MyFacebookManager.Instance.</summary>
    public interface IFacebookManager
    {
        string AccessToken { get; }
        string UserId { get; }
        void Login(Action onLoginSuccess, Action<string> onError);
        bool IsSessionValid();
        void GetMe(Action<string, string> onGetMeSuccess, Action<string> onError);
        void GetProfilePhoto(Action<Texture2D> onGetProfilePhotoSuccess, Action<string> onError);
        void Logout();
        /// <summary>
        /// Share reports its outcome through either callback, each receiving a string.
        /// </summary>
        void Share(string title, string description, string contentUrl, string imageUrl, Action<string> onShareSucceeded, Action<string> onShareFailed);
        void ShowAppInvite(Action onInviteSucceeded, Action<string> onInviteFailed);
        void ShowAppRequest(Action<string> onRequestSucceeded, Action<string> onRequestFailed);
    }
}
