/*
 * Keeps a single shared view model for the position-monitor window. CreateInstance returns the
 * existing Instance or builds one, and its out flag reports which happened. OnInitialize registers
 * the window with the base class's managed-window list. OnUninitialize removes it and clears
 * Instance, so the next CreateInstance builds a fresh object. CloseWindow runs that teardown
 * before closing the view.
 */
using System.Windows;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Usb;
using ZalroRo.Service.IOData;
using ZalroRo.Service;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Command;
using ZalroRo.Common.Data;
using ZalroRo.Common.Mvvm;
using ZalroRo.DataEditingSoftware.WindowSettings;

namespace ZalroRo.DataEditingSoftware.ViewModels.PositionMonitor {
	/// <summary>
	/// PositionMonitorWindowのビュー情報を管理するクラス
	/// </summary>
	public class PositionMonitorViewModel : ViewModelBase {
		/// <summary>
		/// このインスタンスを保持します。
		/// </summary>
		public static PositionMonitorViewModel Instance { get; private set; }

		/// <summary>
		/// この画面のWindowType値を設定するか取得する。
		/// </summary>
		protected override WindowManager.Types WindowType { get { return WindowManager.Types.POSITION_MONITOR; } }

		/// <summary>
		/// コンストラクター
		/// </summary>
		public PositionMonitorViewModel() { }

		/// <summary>
		/// インスタンスを生成して返します。
		/// </summary>
		/// <returns></returns>
		public static PositionMonitorViewModel CreateInstance(out bool existsInstance) {
			// Read before the null check, so the caller learns whether this call reused an earlier
			// instance.
			existsInstance = Instance != null;
			if (Instance == null) {
				Instance = new PositionMonitorViewModel();
			}

			return Instance;
		}

		/// <summary>
		/// インスタンスを破棄します。
		/// </summary>
		public static void DestroyInstance() {
			PositionMonitorViewModel instance = Instance;
			// Does nothing when there is no instance. Otherwise it runs the same teardown as a
			// normal uninitialize, with a null parameter.
			if (instance != null) instance.OnUninitialize(null);
		}

		/// <summary>
		/// 位置モニタ画面を閉じる
		/// MVVM
		/// </summary>
		public void CloseWindow() {
			DestroyInstance();
			base.CloseView();
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override void OnInitialize(object parameter) {
			base.AddManagedWindow();
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		protected override void OnUninitialize(object parameter) {
			base.RemoveManagedWindow();

			Instance = null;
		}
	}
}
