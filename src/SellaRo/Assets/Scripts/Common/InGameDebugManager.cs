/*
 * Keeps one shared log text and raises events when a line is added or the log is cleared, so a
 * panel can fill itself from GetMessages and then follow the events.
 */
using System;
using System.Text;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// The in-game log that the debug panel shows.
    /// </summary>
    public class InGameDebugManager
    {
        public static InGameDebugManager Instance { get; } = new InGameDebugManager();

        private readonly StringBuilder _messages = new StringBuilder();

        public event Action MessagesCleared;
        public event Action<string> NewMessageAppended;

        public string GetMessages()
        {
            return _messages.ToString();
        }

        public void Append(string message)
        {
            // The stored text gets a trailing newline, but the event passes the message without
            // it.
            _messages.AppendLine(message);
            NewMessageAppended?.Invoke(message);
        }

        public void ReportError(string message, string stackTrace, LogType type = LogType.Error)
        {
            // Produces the type and message, then the stack trace on the next line, e.g. "Error:
            // msg" followed by the trace.
            Append(string.Format("{0}: {1}\n{2}", type, message, stackTrace));
        }

        public void ClearAll()
        {
            // Setting Length to 0 empties the builder and keeps its buffer.
            _messages.Length = 0;
            MessagesCleared?.Invoke();
        }
    }
}
