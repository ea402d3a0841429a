namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    /// <summary>
    /// 別画面に表示するNotification
    /// </summary>
    public class OpenNewWindowNotification : InteractionRequestNotification
    {
        /// <summary>
        /// モーダルレス/モーダル での表示
        /// true  = モーダルレス
        /// false = モーダル
        /// </summary>
        public bool? IsModeless { get; set; }

        /// <summary>
        /// 複数画面表示
        /// true  = 複数表示可能
        /// false = 1つのみ
        /// </summary>
        public bool? IsMultiWindow { get; set; }

        /// <summary>
        /// Window.ShowDialogの戻り値 for applicationmodal msgbox
        /// </summary>
        public bool? Result { get; set; }

        /// <summary>
        /// 幅
        /// </summary>
        public double? Width { get; set; }
        
        /// <summary>
        /// 高さ
        /// </summary>
        public double? Height { get; set; }
        
        /// <summary>
        /// 上位置
        /// </summary>
        public double? Top { get; set; }
        
        /// <summary>
        /// 左位置
        /// </summary>
        public double? Left { get; set; }
        
        /// <summary>
        /// 画面透明度
        /// </summary>
        public double? Opacity { get; set; }
        
        /// <summary>
        /// Windowを表示する時のVisibility状態
        /// </summary>
        public System.Windows.Visibility? Visibility { get; set; }
        
        /// <summary>
        /// WindowのTag
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// WindowのDataContext
        /// </summary>
        public object DataContext { get; set; }
    }
}
