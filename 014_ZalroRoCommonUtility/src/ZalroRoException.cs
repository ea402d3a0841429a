/*
 * Exception that carries an ExceptionTypes category and a message key in addition to the usual
 * message and inner exception; both values can also be set after construction.
 */
using System;

namespace ZalroRo.Common.Utility
{
    /// <summary>
    /// メインアプリケーション用ExceptionClass
    /// 
    /// Class.   ZalroRoException.cs
    /// </summary>
    public class ZalroRoException : Exception
    {
        private ExceptionTypes exType_;
        private string messageKey_;

        public ExceptionTypes ExType
        {
            set
            {
                exType_ = value;
            }
            get
            {
                return exType_;
            }
        }
        public string MessageKey
        {
            set
            {
                messageKey_ = value;
            }
            get
            {
                return messageKey_;
            }
        }

        /// <summary>
        /// Leaves MessageKey null and ExType at the default value of ExceptionTypes.
        /// StringManipulations.ToIntValueAllowOverFlow throws this form.
        /// </summary>
        public ZalroRoException()
            : base()
        {
        }

        public ZalroRoException(string messageKey, ExceptionTypes exc)
            : base()
        {
            exType_ = exc;
            messageKey_ = messageKey;
        }

        public ZalroRoException(string messageKey, string message, ExceptionTypes exc)
            : base(message)
        {
            exType_ = exc;
            messageKey_ = messageKey;
        }

        /// <summary>
        /// Wraps e as the inner exception and uses exceptionMessage as Message.
        /// </summary>
        public ZalroRoException(string messageKey, ExceptionTypes exceptionType, Exception e, string exceptionMessage = "")
            : base(exceptionMessage, e)
        {
            this.messageKey_ = messageKey;
            this.exType_ = exceptionType;
        }
    }
}
