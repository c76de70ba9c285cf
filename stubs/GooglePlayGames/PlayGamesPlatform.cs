// Stand-in for Google Play Games (GooglePlayGames): the platform signs in the local test account of the social
// stand-in (UnityEngine.Social.TestUserId) and signs out again.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// <summary>Makes this platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut() => SignOutUser();
    }
}
