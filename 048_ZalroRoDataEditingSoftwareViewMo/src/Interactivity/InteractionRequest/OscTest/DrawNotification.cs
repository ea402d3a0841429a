using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;

namespace ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OscTest
{
    /// <summary>
    /// グラフ描画通知
    /// </summary>
    public class DrawNotification : InteractionRequestNotification
    {
        /// <summary>
        /// グラフデータ
        /// </summary>
        public GraphDataQueue GraphDataQueue { get; set; }
        /// <summary>
        /// グラフ表示対象入出力
        /// </summary>
        public GraphIODataQueue GraphIODataQueue { get; set; }
        /// <summary>
        /// トリガ中
        /// </summary>
        public bool IsTrigger { get; set; }
        /// <summary>
        /// 終了
        /// </summary>
        public bool IsEnd { get; set; }
        /// <summary>
        /// トリガグラフ表示
        /// </summary>
        public bool ExistsTriggerGraph { get; set; }

        /// <summary>
        /// グラフ表示のコンストラクタ
        /// </summary>
        public DrawNotification()
        {
            //trigger自体がないなら、ずっとfalse
            this.IsTrigger = false;
        }
    }
}
