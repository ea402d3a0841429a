using System;

namespace ZalroRo.SystemCommon
{
    /// <summary>
    /// 拡張Exceptionクラス。
    /// 例外時処理に非依存な情報を含む。
    /// </summary>
    public class ZalroRoException : Exception
    {
        /// <summary>
        /// メッセージのキー。
        /// メッセージリソースで使用する情報。
        /// </summary>
        public string MessageKey { get; private set; }

        /// <summary>
        /// メッセージの引数。
        /// 文言の"{0}"部分に反映する。
        /// </summary>
        public object[] MessageArgs { get; private set; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="messageKey">メッセージのキー。</param>
        /// <param name="messageArgs">メッセージの引数。</param>
        public ZalroRoException(string messageKey, params object[] messageArgs)
            : base(messageKey)
        {
            // Exception.Message is set to the raw key, not to finished text; catchers must look
            // the key up in the message resource. MessageArgs fill the "{0}", "{1}" placeholders
            // in order, so key "E001" with args ("x") gives the resource text with "x" in place of
            // "{0}".
            this.MessageKey = messageKey;
            this.MessageArgs = messageArgs;
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="innerException">InnerException</param>
        /// <param name="messageKey">メッセージのキー。</param>
        /// <param name="messageArgs">メッセージの引数。</param>
        public ZalroRoException(Exception innerException, string messageKey, params object[] messageArgs)
            : base(messageKey, innerException)
        {
            // Same key-and-arguments rule as the other constructor; innerException is kept as the
            // cause through the base constructor.
            this.MessageKey = messageKey;
            this.MessageArgs = messageArgs;
        }
    }
}
