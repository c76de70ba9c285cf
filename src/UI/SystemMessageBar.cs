/*
 * Periodically fades in a bar that shows a remotely configured system message in the player's
 * language, holds it, then fades it out. Update compares the current time against a static
 * last-show time, so every instance shares one interval. Only one display coroutine runs per bar,
 * because a new display stops the running one first.
 */
using System;
using System.Collections;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    class SystemMessageBar : MonoBehaviour
    {
        [SerializeField] private Text messageBox;

        private TimeSpan showInterval;
        private const float MessageBarFadeDuration = 0.5f;
        private const float MessageBarStayDuration = 10;
        /// <summary>
        /// Being static and starting at MinValue, the first Update of the first bar always shows
        /// the message, and later bars wait for the shared interval.
        /// </summary>
        private static DateTime _lastShowTime = DateTime.MinValue;
        private DateTime _currentTime;
        private CanvasGroup _cavasGroup;
        private Coroutine _showMessageBarCoroutine;

        private void Awake()
        {
            _cavasGroup = GetComponent<CanvasGroup>();
            // The remote setting is read as whole seconds; for example, 300 gives a five-minute
            // interval.
            showInterval = new TimeSpan(0,0,MyRemoteSettings.SystemMessageBarShowInterval);
        }

        private void Update()
        {
            _currentTime = DateTime.Now;

            // Runs every frame and returns early until the interval has passed.
            if (_currentTime - _lastShowTime < showInterval)
            {
                return;
            }

            ShowMessageBar();

            // Updated even when no message was found, so an empty message still waits a full
            // interval before the next check.
            _lastShowTime = _currentTime;
        }

        private void ShowMessageBar()
        {
            string message = GetMessage();

            // Missing text for the language leaves the bar in its current state.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            // Stops the running display first, so two coroutines never drive the same alpha.
            if (_showMessageBarCoroutine != null)
            {
                StopCoroutine(_showMessageBarCoroutine);
            }

            _showMessageBarCoroutine = StartCoroutine(DoShowMessageBar(message));
        }

        private string GetMessage()
        {
            string message = string.Empty;

            // Falls back to "en" when no language is saved; if the map has no entry for that key,
            // the result is an empty string.
            string currentLanguageName = PlayerPrefs.GetString("CurrentLanguage", string.Empty);
            currentLanguageName = !string.IsNullOrEmpty(currentLanguageName) ? currentLanguageName : "en";

            if (MyRemoteSettings.SystemMessageMap.ContainsKey(currentLanguageName))
            {
                message = MyRemoteSettings.SystemMessageMap[currentLanguageName];
            }

            return message;
        }

        private IEnumerator DoShowMessageBar(string message)
        {
            messageBox.text = message;
            _cavasGroup.blocksRaycasts = true;

            // Raycasts are blocked while the bar is visible, and the alpha fades 0 → 1 over 0.5 s.
            ITweenHelper.ValueTo(gameObject, 0, 1, MessageBarFadeDuration, iTween.LoopType.none, iTween.EaseType.linear, (value) =>
            {
                _cavasGroup.alpha = value;
            });

            // The yield waits out the fade-in and then holds for 10 s, so a full cycle lasts 0.5 +
            // 10 + 0.5 = 11 s.
            yield return new WaitForSeconds(MessageBarFadeDuration);
            yield return new WaitForSeconds(MessageBarStayDuration);

            ITweenHelper.ValueTo(gameObject, 1, 0, MessageBarFadeDuration, iTween.LoopType.none, iTween.EaseType.linear, (value) =>
            {
                _cavasGroup.alpha = value;
            });
            yield return new WaitForSeconds(MessageBarFadeDuration);

            // Clearing the handle marks that no display is running, and the bar stops blocking
            // input once it is fully hidden.
            _showMessageBarCoroutine = null;
            _cavasGroup.blocksRaycasts = false;
        }
    }
}
