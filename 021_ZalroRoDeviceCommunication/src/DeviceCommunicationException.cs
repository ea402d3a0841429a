/*
 * Exception type for device communication failures; each constructor passes a message key and
 * format arguments, and optionally a wrapped inner exception, straight to the ZalroRoException
 * base.
 */
using ZalroRo.SystemCommon;
using System;

namespace ZalroRo.DeviceCommunication
{
    public class DeviceCommunicationException : ZalroRoException
    {
        public DeviceCommunicationException(
            string messageKey,
            params object[] messageArgs)
            : base(messageKey, messageArgs)
        {
        }

        public DeviceCommunicationException(
            Exception innerException,
            string messageKey,
            params object[] messageArgs)
            : base(innerException, messageKey, messageArgs)
        {
        }
    }
}
