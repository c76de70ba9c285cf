/*
 * On start, registers the dev key and Android package name with AppsFlyer, then initializes it,
 * naming the object that receives tracker callbacks.
 */
using UnityEngine;


namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    public class AppsFlyerObject : MonoBehaviour {

        private const string DevKey = "YOUR_APPSFLYER_DEV_KEY";
        private const string AndroidPackageName = "YOUR_ANDROID_PACKAGE_NAME";   

        void Start () {
            AppsFlyer.setAppsFlyerKey (DevKey);
            AppsFlyer.setAppID (AndroidPackageName);
            AppsFlyer.init (DevKey, "AppsFlyerTrackerCallbacks");
        }
    }
}
