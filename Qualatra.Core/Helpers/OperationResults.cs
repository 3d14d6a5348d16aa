/*
 * Collects the outcome of an operation as a Success flag, which starts true, and a list of
 * messages. AddMessage never changes the flag, so callers set Success and add messages
 * independently. The messages are read back as one newline-separated string or searched for a
 * substring.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Qualatra.Core.Helpers
{
    public class OperationResults
    {
        #region Properties and c'tors

        private bool _success;
        public bool Success { get => _success; set => _success = value; }

        private readonly List<string> _messages;

        public OperationResults()
        {
            _messages = new List<string>();
            Success = true;
        }

        #endregion

        /// <summary>
        /// Add a message to the operation result
        /// </summary>
        public void AddMessage(string message)
        {
            _messages.Add(message);
        }

        /// <summary>
        /// Returns all messages in a format suitable to display
        /// </summary>
        public string GetAllMessagesFormatted()
        {
            // With no messages the formatted text is empty. Otherwise every message, including the
            // last, is followed by a line break.
            if (_messages == null || _messages.Count <= 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            _messages.ForEach(a => sb.AppendLine(a));
            return sb.ToString();
        }

        /// <summary>
        /// Returns true if the messages contains a sub string
        /// </summary>
        /// <returns><c>true</c>, if contains was messaged, <c>false</c> otherwise.</returns>
        /// <param name="msg">Message.</param>
        public bool MessagesContains(string msg)
        {
            // The substring search is case-sensitive and ordinal, and returns true at the first
            // message that contains msg.
            if (HasMsg() == false)
                return false;

            foreach (var message in _messages)
                if (message.Contains(msg))
                    return true;

            return false;
        }

        public bool HasMsg() => _messages != null && _messages.Any();
    }
}
