using System.Collections;
using UnityEngine;

namespace Scripts.Client.UI.BasicControls
{
    /// <summary>How a screen comes in and goes out: at once, or as a popup that fades over a short time.</summary>
    public class ScreenFade
    {
        public const float ClassicPopupSeconds = 0.25f;

        public enum FadeinTypes
        {
            None,
            ClassicPopup
        }

        public enum FadeoutTypes
        {
            None,
            ClassicPopup
        }

        internal static IEnumerator Fadein(ScreenLogic screen, FadeinTypes type)
        {
            return Fade(screen, 0, 1, type == FadeinTypes.None ? 0 : ClassicPopupSeconds);
        }

        internal static IEnumerator Fadeout(ScreenLogic screen, FadeoutTypes type)
        {
            return Fade(screen, 1, 0, type == FadeoutTypes.None ? 0 : ClassicPopupSeconds);
        }

        /// <summary>Moves the screen's CanvasGroup alpha from one value to the other; input is blocked meanwhile.</summary>
        private static IEnumerator Fade(ScreenLogic screen, float from, float to, float seconds)
        {
            var group = screen.GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.blocksRaycasts = false;
            }

            for (var t = 0f; t < seconds; t += Time.deltaTime)
            {
                if (group != null)
                {
                    group.alpha = Mathf.Lerp(from, to, t / seconds);
                }

                yield return null;
            }

            if (group != null)
            {
                group.alpha = to;
                group.blocksRaycasts = true;
            }
        }
    }
}
