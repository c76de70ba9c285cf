using System;
using UnityEngine;

namespace Assets.Scripts.Client.Common
{
    /// <summary>
    /// Tweens run by a component on the target: it advances each frame and removes itself at the
    /// end, so a tween stops when its object is disabled or destroyed.
    /// </summary>
    public static class ITweenHelper
    {
        public static void ValueTo(this GameObject target, float from, float to, float time, iTween.LoopType loopType, iTween.EaseType easeType, Action<float> onUpdate)
        {
            StartTween(target, time, 0f, easeType, t => onUpdate(from + (to - from) * t));
        }

        /// <summary>
        /// Moves the target's local position through the path points, in equal parts of the time.
        /// </summary>
        public static void MoveAlongPath(GameObject target, Vector3[] path, iTween.EaseType easeType, iTween.LoopType loopType, float time, float delay = 0f)
        {
            StartTween(target, time, delay, easeType, t =>
            {
                float along = t * (path.Length - 1);
                int from = Math.Min((int)along, path.Length - 2);
                target.transform.localPosition = Vector3.Lerp(path[from], path[from + 1], along - from);
            });
        }

        private static void StartTween(GameObject target, float time, float delay, iTween.EaseType easeType, Action<float> apply)
        {
            var tween = target.AddComponent<Tween>();
            tween.Duration = time;
            tween.Delay = delay;
            tween.EaseType = easeType;
            tween.Apply = apply;
        }

        private static float Ease(iTween.EaseType easeType, float t)
        {
            switch (easeType)
            {
                case iTween.EaseType.easeOutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                default:
                    return t;
            }
        }

        private class Tween : MonoBehaviour
        {
            public float Duration;
            public float Delay;
            public iTween.EaseType EaseType;
            public Action<float> Apply;
            private float _elapsed;

            private void Update()
            {
                _elapsed += Time.deltaTime;
                if (_elapsed < Delay)
                {
                    return;
                }

                float t = Duration <= 0 ? 1 : Mathf.Clamp01((_elapsed - Delay) / Duration);
                Apply(Ease(EaseType, t));
                if (t >= 1)
                {
                    Destroy(this);
                }
            }
        }
    }
}
