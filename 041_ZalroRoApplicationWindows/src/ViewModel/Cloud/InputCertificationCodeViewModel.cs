/*
 * Holds the certification-code window's title and the entered code, plus a static close delegate
 * shared by all instances; none of these raise change notifications.
 */
using System;

namespace ZalroRo.Application.Windows.ViewModel.Cloud
{
    /// <summary>
    /// InputCertificationCodeViewModel（認証コード入力）を表します。
    /// </summary>
    internal class InputCertificationCodeViewModel : ViewModelBase
    {
        /// <summary>
        /// ウィンドウを閉じるアクション
        /// </summary>
        public static Action CloseWindowAction
        {
            get;
            set;
        }

        public string WindowTitle { get; set; }

        public string CertCodeValue { get; set; }
    }
}
