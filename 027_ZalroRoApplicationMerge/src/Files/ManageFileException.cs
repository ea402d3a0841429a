using System;
using System.Windows;

namespace ZalroRo.Application.Merge.Files
{
    /// <summary>
    /// Exception for Merge Manage
    /// </summary>
    class ManageFileException : ApplicationException
    {
        /// <summary>
        /// message image for exception
        /// </summary>
        private MessageBoxImage messageIcon_;

        /// <summary>
        /// Icon for the message box shown when this exception is reported.
        /// </summary>
        public MessageBoxImage MessageIcon
        {
            get { return messageIcon_; }
            set { messageIcon_ = value; }
        }

        /// <summary>
        /// message buttons for exception
        /// </summary>
        private MessageBoxButton messageButton_;

        /// <summary>
        /// Buttons for the message box; every throw in the manage file uses OK only.
        /// </summary>
        public MessageBoxButton MessageButton
        {
            get { return messageButton_; }
            set { messageButton_ = value; }
        }

        /// <summary>
        /// key of message for exception
        /// </summary>
        private string messageKey_;

        public string MessageKey
        {
            get { return messageKey_; }
            set { messageKey_ = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="icon">Icon of message</param>
        /// <param name="button">Button of message</param>
        /// <param name="message">Message key</param>
        public ManageFileException(MessageBoxImage icon, MessageBoxButton button, string message)
        {
            // The message key names a localized text rather than holding the text itself; the
            // caller shows it with the icon and buttons carried here.
            messageIcon_ = icon;
            messageButton_ = button;
            messageKey_ = message;
        }
    }
}
