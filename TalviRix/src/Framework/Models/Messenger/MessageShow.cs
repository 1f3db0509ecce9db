/*
 * Immutable request to show content with an optional caption and an optional follow-up action. The
 * constructors chain into the two-argument one, so a caption left out becomes an empty string.
 */
using System;

namespace TalviRix.Framework.Models.Messenger
{
    public class MessageShow : IMessenger
    {
        public MessageShow(string content, string caption)
        {
            this.Caption = caption;
            this.Content = content;
        }

        public MessageShow(string content) : this(content, string.Empty)
        {
        }

        public MessageShow(string content, string caption, Action continueWith) : this(content, caption)
        {
            this.ContinueWith = continueWith;
        }

        public MessageShow(string content, Action continueWith) : this(content, string.Empty, continueWith)
        {
        }

        public string Caption { get; }

        public string Content { get; }

        /// <summary>
        /// Null when the message is built without a continueWith action.
        /// </summary>
        public Action ContinueWith { get; }
    }
}
