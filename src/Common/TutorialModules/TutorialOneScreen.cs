/*
 * Base for single-page tutorial steps. Run returns a pending action whose coroutine may hide the
 * page for DelaySeconds and then waits until the touch area is tapped or ForceFinish is called. It
 * then runs the OnUserFinished hook, which subclasses override to drive the UI and chain the next
 * step, and destroys the object.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialOneScreen : TutorialModule
    {
        public bool Escapable;
        public Button TouchArea;

        bool _finished;
        /// <summary>
        /// False during the optional delay, true while waiting for a tap, and false again after
        /// ForceFinish.
        /// </summary>
        public bool CanEscape
        {
            get;
            private set;
        }

        private void Awake()
        {
            CanEscape = false;
        }

        public override PendingAction Run()
        {
            return PendingAction.CreateNew("Tutorial One Screen", DoThings);
        }

        protected virtual void Start()
        {
            _finished = false;
            TouchArea.onClick.AddListener(() => _finished = true);
        }

        private IEnumerator DoThings()
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            // The page is hidden and blocked only when there is both a positive delay and a
            // CanvasGroup; otherwise it shows at once.
            if (DelaySeconds > 0 && canvasGroup != null)
            {
                canvasGroup.interactable = false;
                canvasGroup.alpha = 0;
                yield return new WaitForSeconds(DelaySeconds);
                canvasGroup.interactable = true;
                canvasGroup.alpha = 1;
            }


            CanEscape = true;
            while (!_finished)
            {
                yield return null;
            }

            OnUserFinished();
            Destroy(gameObject);
        }

        protected virtual void OnUserFinished()
        {
        }

        /// <summary>
        /// The running coroutine sees the flag on its next frame and still calls OnUserFinished, so
        /// the subclass UI actions happen as if the player had tapped.
        /// </summary>
        public void ForceFinish()
        {
            _finished = true;
            CanEscape = false;
        }
    }
}
