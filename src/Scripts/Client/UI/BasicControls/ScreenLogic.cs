using System;
using UnityEngine;

namespace Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// Base of every screen that ScreenStack shows. It uses no engine messages, so screens are free
    /// to declare their own Awake, Start, Update and OnDestroy.
    /// </summary>
    public class ScreenLogic : MonoBehaviour
    {
        /// <summary>Names the bundle that holds the screen's prefab; screens without it are in "Menu".</summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = true)]
        public class AssetBundleAttribute : Attribute
        {
            public AssetBundleAttribute(string bundleName)
            {
                BundleName = bundleName;
            }

            public string BundleName { get; private set; }
        }

        /// <summary>Runs when the screen is asked to close, before its fade-out.</summary>
        internal Action PreClose;

        protected virtual void OnAfterFadein()
        {
        }

        protected virtual void OnAfterFadeout()
        {
        }

        internal void FadedIn()
        {
            OnAfterFadein();
        }

        internal void FadedOut()
        {
            OnAfterFadeout();
        }
    }
}
