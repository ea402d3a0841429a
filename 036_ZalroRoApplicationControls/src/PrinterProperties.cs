/*
 * Holds the memo string for the print header's data context; Memo1 reads and writes its backing
 * field directly, which starts as "TEST".
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using ZalroRo.Application.Data;


namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 印刷ヘッダー プロパティクラス
    /// </summary>
    public class PrinterProperties
    {
        private string memo1 = "TEST";
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrinterProperties()
        {
        }

        /// <summary>
        /// メモ
        /// </summary>
        public string Memo1
        {
            get { return memo1; }
            set { memo1 = value; }
        }
    }
}
