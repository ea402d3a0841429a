using System.Windows;

using ZalroRo.SystemCommon;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// ShowMessageのインターフェース
    /// </summary>
    public interface IShowMessage
    {
        /// <summary>
        /// メッセージ表示
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="button">ボタン</param>
        /// <param name="icon">アイコン</param>
        /// <returns>処理結果</returns>
        MessageBoxResult ShowMessage(string message, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// メッセージ表示
        /// </summary>
        /// <param name="button">ボタン</param>
        /// <param name="icon">アイコン</param>
        /// <param name="messageKey">メッセージKey</param>
        /// <param name="messageArgs">メッセージ引数</param>
        /// <returns>処理結果</returns>
        MessageBoxResult ShowMessage(MessageBoxButton button, MessageBoxImage icon, string messageKey, params object[] messageArgs);
        
        /// <summary>
        /// エラーメッセージ表示(キー指定)
        /// </summary>
        /// <param name="messageKey">メッセージKey</param>
        /// <param name="messageArgs">メッセージ引数</param>
        void ShowErrorMessage(string messageKey, params object[] messageArgs);

        /// <summary>
        /// エラーメッセージ表示
        /// </summary>
        /// <param name="message">メッセージ</param>
        void ShowErrorMessageText(string message);
    }
}
