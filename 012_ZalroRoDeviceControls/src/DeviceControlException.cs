using System;
using ZalroRo.SystemCommon;

namespace ZalroRo.DeviceControls
{
    /// <summary>
    /// Errors carry a message key and arguments instead of final text, and ZalroRoException turns
    /// them into the message.
    /// </summary>
    public class DeviceControlException : ZalroRoException
    {
        /// <summary>
        /// 指定したメッセージを持つ DeviceControlException クラスのインスタンスを初期化する。
        /// </summary> 
        public DeviceControlException(string messageKey, params object[] messageArgs) :
            base(messageKey, messageArgs)
        {}

        /// <summary>
        /// 指定したメッセージと内部例外を持つ DeviceControlException クラスのインスタンスを初期化する。
        /// </summary> 
        public DeviceControlException(Exception innerException,String messageKey,
            params object[] messageArgs) :
            base(innerException, messageKey, messageArgs)
        { }
    }
}
