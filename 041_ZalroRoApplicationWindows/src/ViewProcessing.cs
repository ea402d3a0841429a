using System.Windows;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// UIコントロールの表示・非表示を変更する
    /// </summary>
    public class ViewProcessing
    {
        /// <summary>
        /// UIコントロールの表示・非表示を変更する
        /// </summary>
        private CommonMethods cm;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ViewProcessing()
        {
            // All visibility work is delegated to this shared helper.
            this.cm = new CommonMethods();
        }

        /// <summary>
        /// 画面上のUIコントロールの表示・非表示を設定
        /// </summary>
        /// <param name="win">対象のウィンドウ</param>
        /// <param name="visibilityFilePath">UIコントロールの表示・非表示情報のファイルパス</param>
        /// <returns>true:成功</returns>
        public bool SetUIVisibility(Window win, string visibilityFilePath)
        {
            return this.cm.SetUIVisibility(win, visibilityFilePath);
        }
    }
}
