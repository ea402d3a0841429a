namespace ZalroRo.Service.Parameter
{
    /// <summary>Dワードステータス送信イベントハンドラを表します。</summary>
    /// <param name="sender">イベント発信者。</param>
    /// <param name="e">2ワードステータス送信イベント引数。</param>
    public delegate void LongStatusSendEventHandler(object sender, LongStatusSendEventArgs e);
}
