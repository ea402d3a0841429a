namespace ZalroRo.DataEditingSoftware.ViewModels.MainToolbar
{
    /// <summary>
    /// プロパティ定義・データ管理共通のツールバーのViewModelのインターフェイス定義
    /// </summary>
    public interface IMainToolbarViewModel
    {
        /// <summary>
        /// ファイルを開く
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        void OpenFile(string filePath);
    }
}
