/*
 * Shows a paged tutorial: a list of screen objects of which only one is active at a time, with
 * next and previous buttons to move between them and a close button that ends it. Run hands out a
 * pending action whose coroutine waits for the close, calls the OnUserFinished hook and destroys
 * the object. Start must have run for anything to end it, since only the close listener it wires
 * sets the finish flag.
 */
using System.Collections;
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.Common.TutorialModules
{
    public class TutorialMultipleScreens : TutorialModule
    {
        public List<GameObject> Screens = new List<GameObject>();

        public Button ButtonNext;
        public Button ButtonPrevious;
        public Button ButtonClose;
        public TMP_Text PageIndexText;

        /// <summary>
        /// Stays between 0 and Screens.Count - 1 only because MoveToScreen disables the button that
        /// would step past either end.
        /// </summary>
        int _currentScreenIndex;
        bool _finished;

        public override PendingAction Run()
        {
            return PendingAction.CreateNew("Tutorial Multiple Screens", DoThings);
        }

        private void Start()
        {
            MoveToScreen(0);
            ButtonNext.onClick.AddListener(() => MoveToScreen(_currentScreenIndex + 1));
            ButtonPrevious.onClick.AddListener(() => MoveToScreen(_currentScreenIndex - 1));
            ButtonClose.onClick.AddListener(() => _finished = true);
        }

        private IEnumerator DoThings()
        {
            // Polled once per frame, and only the close button's listener ends the wait; unlike
            // the one-screen steps, no delay is applied first.
            while (!_finished)
            {
                yield return null;
            }

            OnUserFinished();
            Destroy(gameObject);
        }

        private void MoveToScreen(int index)
        {
            _currentScreenIndex = index;

            if (ButtonNext is MyButton)
                (ButtonNext as MyButton).interactable = _currentScreenIndex < Screens.Count - 1;
            else
                ButtonNext.interactable = _currentScreenIndex < Screens.Count - 1;

            if (ButtonPrevious is MyButton)
                (ButtonPrevious as MyButton).interactable = _currentScreenIndex > 0;
            else
                ButtonPrevious.interactable = _currentScreenIndex > 0;


            for (int i = 0; i < Screens.Count; i++)
            {
                Screens[i].SetActive(i == index);
            }

            // For example, index 2 of three screens shows "Page 3/3", with Next disabled and
            // Previous enabled.
            PageIndexText.text = string.Format("Page {0}/{1}", _currentScreenIndex + 1, Screens.Count);
        }

        protected virtual void OnUserFinished()
        {
        }
    }
}
