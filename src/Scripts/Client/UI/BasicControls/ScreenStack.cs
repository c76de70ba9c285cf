using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// The screens shown, bottom to top. A pushed screen is made from its prefab, faded in and then
    /// told so; a removed screen leaves the stack at once, fades out, is told so and is destroyed.
    /// </summary>
    public class ScreenStack : MonoBehaviour
    {
        private const string DefaultAssetBundle = "Menu";

        private static ScreenStack _instance;
        private readonly List<ScreenLogic> _screens = new List<ScreenLogic>();

        public static ScreenStack Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("ScreenStack", typeof(FixCanvasSizeOnIPhoneX)).AddComponent<ScreenStack>();
                }

                return _instance;
            }
        }

        public ScreenLogic TopScreen
        {
            get { return _screens.LastOrDefault(); }
        }

        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// The prefab comes from the bundle named by the screen's AssetBundleAttribute. onCreated runs
        /// before the screen's Start; preCloseFunc runs when the screen is removed. The three flags are
        /// kept for the callers: they only change how the screen is drawn, and nothing is drawn here.
        /// </summary>
        public IEnumerator PushScreenNew<T>(string prefabPath, Action<T> onCreated = null, ScreenFade.FadeinTypes fadeinType = ScreenFade.FadeinTypes.ClassicPopup,
            bool modal = true, bool darkenBackground = true, bool closeOnBackgroundTouched = false, Action<T> preCloseFunc = null) where T : ScreenLogic
        {
            var bundle = typeof(T).GetCustomAttribute<ScreenLogic.AssetBundleAttribute>(true);
            var obj = ResourceManager.InstantiatePrefab(bundle != null ? bundle.BundleName : DefaultAssetBundle, prefabPath, gameObject, false);
            var screen = obj.GetOrAddComponent<T>();
            _screens.Add(screen);
            if (preCloseFunc != null)
            {
                screen.PreClose = () => preCloseFunc(screen);
            }

            if (onCreated != null)
            {
                onCreated(screen);
            }

            yield return ScreenFade.Fadein(screen, fadeinType);
            if (screen != null)
            {
                screen.FadedIn();
            }
        }

        public void RemoveScreen(ScreenLogic screen, ScreenFade.FadeoutTypes fadeoutType = ScreenFade.FadeoutTypes.ClassicPopup)
        {
            _screens.Remove(screen);
            if (screen.PreClose != null)
            {
                screen.PreClose();
            }

            StartCoroutine(DoRemoveScreen(screen, fadeoutType));
        }

        private IEnumerator DoRemoveScreen(ScreenLogic screen, ScreenFade.FadeoutTypes fadeoutType)
        {
            yield return ScreenFade.Fadeout(screen, fadeoutType);
            screen.FadedOut();
            Destroy(screen.gameObject);
        }

        /// <summary>The topmost screen of the type, or null when none is shown.</summary>
        public T GetScreen<T>() where T : ScreenLogic
        {
            return _screens.OfType<T>().LastOrDefault();
        }

        public EscapableScreen GetEscapableScreenOnTop()
        {
            return TopScreen as EscapableScreen;
        }

        /// <summary>Shows a popup with one button; the coroutine ends when the popup has closed.</summary>
        public Coroutine PopupNoCloseButton(string contents, string buttonTextKey = "UI.Common.OK", Action onClose = null, Action<Popup> onCreated = null)
        {
            return StartCoroutine(ShowPopup<Popup>("Popup/Screen", contents, buttonTextKey, onClose, onCreated));
        }

        public Coroutine PopupExtraButton(string contents, string closeTextKey, string extraButtonTextKey, Action onClose, Action onExtraButton)
        {
            return StartCoroutine(ShowPopup<PopupOneExtraButton>("PopupOneExtraButton/Screen", contents, closeTextKey, onClose, popup =>
            {
                popup.ExtraButtonText = extraButtonTextKey;
                popup.ExtraButtonClicked += () =>
                {
                    if (onExtraButton != null)
                    {
                        onExtraButton();
                    }
                };
            }));
        }

        private IEnumerator ShowPopup<T>(string prefabPath, string contents, string closeText, Action onClose, Action<T> onCreated) where T : Popup
        {
            T shown = null;
            yield return PushScreenNew<T>(prefabPath, popup =>
            {
                shown = popup;
                popup.Contents = contents;
                popup.CloseText = closeText;
                popup.Close += () =>
                {
                    if (onClose != null)
                    {
                        onClose();
                    }
                };
                if (onCreated != null)
                {
                    onCreated(popup);
                }
            });

            while (shown != null)
            {
                yield return null;
            }
        }
    }
}
