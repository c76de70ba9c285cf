using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>The game's settings read from Unity Remote Settings.</summary>
    public static class MyRemoteSettings
    {
        /// <summary>True once settings have come from the server in this session.</summary>
        public static bool Updated
        {
            get { return RemoteSettings.WasLastUpdatedFromServer(); }
        }

        public static string ServerUrl
        {
            get { return RemoteSettings.GetString("ServerUrl"); }
        }

        public static string AssetBundlesUrl
        {
            get { return RemoteSettings.GetString("AssetBundlesUrl"); }
        }

        public static string AppUrl_GooglePlayStore
        {
            get { return RemoteSettings.GetString("AppUrl_GooglePlayStore"); }
        }

        public static string Url_EULA
        {
            get { return RemoteSettings.GetString("Url_EULA"); }
        }

        public static string Url_CyteTecPrivacyPolicy
        {
            get { return RemoteSettings.GetString("Url_CyteTecPrivacyPolicy"); }
        }

        /// <summary>Seconds between two showings of the system message bar.</summary>
        public static int SystemMessageBarShowInterval
        {
            get { return RemoteSettings.GetInt("SystemMessageBarShowInterval", 300); }
        }

        /// <summary>The system message by language code.</summary>
        public static Dictionary<string, string> SystemMessageMap
        {
            get { return JsonConvert.DeserializeObject<Dictionary<string, string>>(RemoteSettings.GetString("SystemMessageMap", "{}")); }
        }
    }
}
