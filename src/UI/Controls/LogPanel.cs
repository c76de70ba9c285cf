/*
 * Mirrors the in-game debug log into a text box. Start loads the current messages, subscribes to
 * the manager's cleared and appended events, and wires the clear button to the manager's ClearAll.
 * The two handlers redraw the box. OnDestroy unsubscribes so that the singleton keeps no handlers
 * pointing to this destroyed panel.
 */
namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    using SellaRo.Assets.Scripts.Common;

    using TMPro;

    using UnityEngine;
    using UnityEngine.UI;

    internal class LogPanel : MonoBehaviour
    {
        public Button ButtonClearAllLogs;

        public TMP_Text LogTextBox;

        void Start()
        {
            InGameDebugManager.Instance.MessagesCleared += this.OnMessagesCleared;
            InGameDebugManager.Instance.NewMessageAppended += this.OnNewMessageAppended;
            this.LogTextBox.text = InGameDebugManager.Instance.GetMessages();

            this.ButtonClearAllLogs.onClick.AddListener(this.OnClearAllLogsClicked);
        }

        private void OnDestroy()
        {
            InGameDebugManager.Instance.MessagesCleared -= this.OnMessagesCleared;
            InGameDebugManager.Instance.NewMessageAppended -= this.OnNewMessageAppended;
        }

        private void OnClearAllLogsClicked()
        {
            InGameDebugManager.Instance.ClearAll();
        }

        private void OnNewMessageAppended(string msg)
        {
            // Re-reads the whole log instead of appending msg, which keeps the box in step with
            // the manager's full contents.
            this.LogTextBox.text = InGameDebugManager.Instance.GetMessages();
        }

        private void OnMessagesCleared()
        {
            this.LogTextBox.text = string.Empty;
        }
    }
}
