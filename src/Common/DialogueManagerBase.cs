using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>
    /// Drives VIDE: BeginDialogue starts a dialogue by name and NextStep goes to its next line. The
    /// subclass shows them through DialogueStarted, ProceedToDialogueNode and DialogueFinished.
    /// A dialogue that does not exist finishes at once.
    /// </summary>
    public abstract class DialogueManagerBase : MonoBehaviour
    {
        public event Action DialogueFinishedHandler;

        public void BeginDialogue(string dialogueName)
        {
            var node = VIDE_Data.BeginDialogue(dialogueName);
            if (node == null)
            {
                DialogueFinished();
                return;
            }
            DialogueStarted(dialogueName);
            ProceedToDialogueNode(node);
        }

        public void NextStep()
        {
            if (!VIDE_Data.isLoaded)
            {
                return;
            }
            var node = VIDE_Data.Next();
            if (node == null)
            {
                VIDE_Data.EndDialogue();
                DialogueFinished();
            }
            else
            {
                ProceedToDialogueNode(node);
            }
        }

        protected virtual void DialogueStarted(string dialogueName)
        {
        }

        protected virtual void ProceedToDialogueNode(VIDE_Data.NodeData nodeData)
        {
        }

        protected virtual void DialogueFinished()
        {
            DialogueFinishedHandler?.Invoke();
        }
    }
}
