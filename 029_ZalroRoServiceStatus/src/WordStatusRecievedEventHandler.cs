namespace ZalroRo.Service.Status
{
    /// <summary>
    /// 1ワードの状態を受信した場合に発生するイベントで使用するデリゲートです。
    /// </summary>
    /// <param name="sender">イベントソース</param>
    /// <param name="e">イベント引数</param>
    public delegate void WordStatusRecievedEventHandler(object sender, WordStatusRecievedEventArgs e);
}
