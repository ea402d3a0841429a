/*
 * Drives the first cloud-connect window. InitialCloudConnectProc opens the mail certification
 * window at this window's stored position and then closes this window through a static close
 * delegate that the view assigns. If no delegate is set, closing does nothing.
 */
using System;

namespace ZalroRo.Application.Windows.ViewModel.Cloud
{
    /// <summary>
    /// InitialCloudConnectViewModel（クラウド初回接続）を表します。
    /// サインインサービスが無いため、未認証としてメール認証画面へ進みます。
    /// </summary>
    internal class InitialCloudConnectViewModel : ViewModelBase
    {
        /// <summary>
        /// ウィンドウを閉じるアクション
        /// </summary>
        public static Action CloseWindowAction
        {
            // Static, so one delegate is shared by every instance, and the last assignment wins.
            get;
            set;
        }

        /// <summary>
        /// ウィンドウ表示位置（上）
        /// </summary>
        public double WindowTop { get; set; }

        /// <summary>
        /// ウィンドウ表示位置（左）
        /// </summary>
        public double WindowLeft { get; set; }

        /// <summary>
        /// クラウド接続処理：未認証のためメール認証画面を表示し、本画面を閉じます。
        /// </summary>
        public void InitialCloudConnectProc()
        {
            // The stored top and left are passed on, so the mail window opens where this window
            // is.
            View.Cloud.MailCertificationWindow.ShowForm(WindowTop, WindowLeft);
            CloseForm();
        }

        /// <summary>
        /// ウィンドウ終了を行います。
        /// </summary>
        public void CloseForm()
        {
            if (CloseWindowAction != null)
            {
                CloseWindowAction.Invoke();
            }
        }
    }
}
