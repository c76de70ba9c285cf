/*
 * Checks that Facebook errors reach the error callbacks and that AppsFlyerObject sets its tracking
 * values on Start. Each test begins and ends logged out of Facebook, and Dispose restores the test
 * user id the login test clears.
 */
using Facebook.Unity;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.FacebookUtils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ServicesTests : EngineTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts logged out.
        /// </summary>
        public ServicesTests()
        {
            FB.LogOut();
        }

        public override void Dispose()
        {
            // Restores the test user that FacebookErrorsReachTheErrorCallbacks sets to null.
            FB.TestUserId = "local-test-user";
            FB.LogOut();
            base.Dispose();
        }

        static IFacebookManager StartFacebook()
        {
            new GameObject("Facebook").AddComponent<MyFacebookManagerAndroid>();
            return MyFacebookManager.Instance;
        }

        [Fact]
        public void FacebookErrorsReachTheErrorCallbacks()
        {
            var facebook = StartFacebook();
            string meError = null;
            // Without a session GetMe must call the error callback, and must do so before
            // returning, since the result is checked at once.
            facebook.GetMe((n, i) => Assert.Fail("GetMe without a session"), error => meError = error);
            Assert.NotNull(meError);

            // With no test user, login has no account and must fail through its error callback.
            FB.TestUserId = null;
            string loginError = null;
            facebook.Login(() => Assert.Fail("login without an account"), error => loginError = error);
            Assert.NotNull(loginError);
            Assert.False(facebook.IsSessionValid());
        }

        [Fact]
        public void AppsFlyerObjectInitializesTrackingOnStart()
        {
            new GameObject("AppsFlyer").AddComponent<AppsFlyerObject>();
            // One frame runs Start, which must set the three AppsFlyer values.
            EngineLoop.Step();
            Assert.Equal("YOUR_APPSFLYER_DEV_KEY", AppsFlyer.DevKey);
            Assert.Equal("YOUR_ANDROID_PACKAGE_NAME", AppsFlyer.AppId);
            Assert.Equal("AppsFlyerTrackerCallbacks", AppsFlyer.CallbackObjectName);
        }
    }
}
