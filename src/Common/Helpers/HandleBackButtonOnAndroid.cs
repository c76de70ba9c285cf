/*
 * Keeps one persistent object that turns the Escape key, which Android reports for its back
 * button, into a back action on Android and in the Windows editor. A press is ignored while a
 * dialogue shows. Otherwise a showing tutorial takes it, and if there is none, the top escapable
 * screen on the screen stack is escaped after any tooltip is closed.
 */
using SellaRo.Assets.Scripts.Client.Common.TutorialModules;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
	public class HandleBackButtonOnAndroid : MonoBehaviour {
	    private static HandleBackButtonOnAndroid _instance;

		
		private void Awake()
		{
			// A second copy, for example from reloading a scene that holds this object, destroys
			// itself, so the first instance alone survives across scenes.
			if (_instance != null)
			{
				Destroy(gameObject);
				return;
			}

			DontDestroyOnLoad(gameObject);
			_instance = this;
		}

		

		private void Update ()
	    {
	        if (Application.platform == RuntimePlatform.Android ||	Application.platform == RuntimePlatform.WindowsEditor)
	        {
	            if (Input.GetKeyDown(KeyCode.Escape))
	            {
	                OnBackButtonPressed();
	            }
	        }
	    }
        void OnBackButtonPressed()
        {
            if(DialogueManager.Instance != null && DialogueManager.Instance.ShowingDialogue)
            {
                return;
            }
            // Any showing tutorial consumes the press, even one that is not a TutorialOneScreen or
            // cannot be escaped right now.
            if(TutorialManager.Instance != null && TutorialManager.Instance.TheShowingTutorial != null)
            {
                if (TutorialManager.Instance.TheShowingTutorial is TutorialOneScreen)
                {
                    var tutorialOneScreen = TutorialManager.Instance.TheShowingTutorial as TutorialOneScreen;
                    if (tutorialOneScreen.Escapable && tutorialOneScreen.CanEscape)
                    {
                        tutorialOneScreen.ForceFinish();
                    }
                }
                return;
            }
            if(ScreenStack.Instance != null)
            {
                var escapable = ScreenStack.Instance.GetEscapableScreenOnTop();
                if(escapable != null && escapable.CanEscape)
                {
					ToolTipPopup.ForceQuit();
                    escapable.Escape();
                }
            }
        }
	}
}
