namespace ZalroRo.Common.Windows
{
    public interface ICreateWithNewFile
    {
        /// <summary>
        /// User Interfaceからファイルを取得する。取得したファイルを使ってOpenFileは実行される。
        /// </summary>
        /// <returns>取得：ファイルパス、取得失敗：空文字列</returns>
        string SelectFile();
        /// <summary>
        /// OpenFileで使用するファイルパスをセットする。
        /// </summary>
        /// <param name="filepath"></param>
        void SetFile(string filepath);
        /// <summary>
        /// Uses the path supplied earlier by SelectFile or SetFile.
        /// </summary>
        bool OpenFile();
        void Show();
    }
}
