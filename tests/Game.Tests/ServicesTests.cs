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
        public ServicesTests()
        {
            FB.LogOut();
        }

        public override void Dispose()
        {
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
        public void FacebookConnectSignsInTheTestAccountAndLogoutEndsTheSession()
        {
            var facebook = StartFacebook();
            Assert.False(facebook.IsSessionValid());

            bool loggedIn = false;
            facebook.Login(() => loggedIn = true, error => Assert.Fail(error));
            Assert.True(loggedIn);
            Assert.True(facebook.IsSessionValid());
            Assert.Equal("local-test-user", facebook.UserId);
            Assert.NotEmpty(facebook.AccessToken);

            string name = null, id = null;
            facebook.GetMe((n, i) => { name = n; id = i; }, error => Assert.Fail(error));
            Assert.Equal(("Local Test User", "local-test-user"), (name, id));

            bool invited = false;
            facebook.ShowAppInvite(() => invited = true, error => Assert.Fail(error));
            Assert.True(invited);

            facebook.Logout();
            Assert.False(facebook.IsSessionValid());
            Assert.Equal(string.Empty, facebook.UserId);
        }

        [Fact]
        public void FacebookErrorsReachTheErrorCallbacks()
        {
            var facebook = StartFacebook();
            string meError = null;
            facebook.GetMe((n, i) => Assert.Fail("GetMe without a session"), error => meError = error);
            Assert.NotNull(meError);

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
            EngineLoop.Step();
            Assert.Equal("YOUR_APPSFLYER_DEV_KEY", AppsFlyer.DevKey);
            Assert.Equal("YOUR_ANDROID_PACKAGE_NAME", AppsFlyer.AppId);
            Assert.Equal("AppsFlyerTrackerCallbacks", AppsFlyer.CallbackObjectName);
        }
    }
}
