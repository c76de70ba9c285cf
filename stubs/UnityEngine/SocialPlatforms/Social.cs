// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the local user signs in as the
// test account given by Social.TestUserId / Social.TestUserName (with no id set, sign-in fails).
using System;

namespace UnityEngine
{
    public static partial class Social
    {
        /// <summary>Setting: the local test account that sign-in uses (null id: sign-in fails).</summary>
        public static string TestUserId = "local-test-user";
        public static string TestUserName = "Local Test User";

        public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.Local();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, Offline }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        UserState state { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public class Local : ISocialPlatform
    {
        readonly LocalUser _user = new LocalUser();
        public ILocalUser localUser => _user;
        internal void SignOutUser() => _user.SignOut();
    }

    sealed class LocalUser : ILocalUser
    {
        public string userName { get; private set; } = "";
        public string id { get; private set; } = "";
        public UserState state { get; private set; } = UserState.Offline;
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            // Unity's Local platform always signs in a fixed built-in user; this stub uses the
            // test account, and a null id keeps any earlier sign-in, so the callback may still get
            // true.
            if (Social.TestUserId != null)
            {
                id = Social.TestUserId;
                userName = Social.TestUserName;
                state = UserState.Online;
                authenticated = true;
            }
            callback?.Invoke(authenticated);
        }

        internal void SignOut()
        {
            id = userName = "";
            state = UserState.Offline;
            authenticated = false;
        }
    }
}
