namespace ZalroRo.Service.Parameter
{
    /// <summary>ワードステータス送信イベントハンドラを表します。</summary>
    /// <param name="sender">イベント発信者。</param>
    /// <param name="e">1ワードステータス送信イベント引数。</param>
    public delegate void WordStatusSendEventHandler(object sender, WordStatusSendEventArgs e);
}
