using ZalroRo.DeviceCommunication;
using System;

namespace ZalroRo.Usb {
	/// <summary>
	/// USB通信制御の例外を処理するクラス
	/// </summary>
	public class UsbException : DeviceCommunicationException {
		/// <summary>
		/// USB通信制御の例外を処理するクラス
		/// </summary>
		/// <param name="messageKey">エラー発生時のメッセージキー</param>
		/// <param name="messageArgs">メッセージに置き換える文字列</param>
		public UsbException(string messageKey, params object[] messageArgs) : base(messageKey, messageArgs) { }

		/// <summary>
		/// USB通信制御の例外を処理するクラス
		/// </summary>
		/// <param name="innerException">指定された内部原因の例外</param>
		/// <param name="messageKey">エラー発生時のメッセージキー</param>
		/// <param name="messageArgs">メッセージに置き換える文字列</param>
		public UsbException(Exception innerException, string messageKey, params object[] messageArgs) : base(innerException, messageKey, messageArgs) { }
	}
}
