using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public static class IPhoneXUtility
    {
        /// <summary>An iPhone whose screen is as tall as the iPhone X's 1125x2436 (about 2.16 to 1).</summary>
        public static bool IsIPhoneX()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer && (float)Screen.height / Screen.width > 2.1f;
        }
    }
}
