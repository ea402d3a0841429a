/*
 * Drives the main toolbar by mirroring the shared MainToolBarModel singleton into bindable
 * properties and exposing toolbar buttons as DelegateCommands. Dialogs and child windows open
 * through Prism interaction requests that the view handles. Every model PropertyChanged is
 * re-raised under the same name, and a few names trigger extra work. OnInitialize loads the
 * setting and motor device files and, after the user confirms, starts USB polling. The isGoBack
 * flag, set by go-back and language change around their close requests, makes OnClosing and
 * OnUninitialize choose a plain close over an application shutdown. Restart, reset and
 * function-mode commands check device state and confirm before calling DeviceOperationFactory
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

using Action = System.Action;
using Application = System.Windows.Application;

using ResourceUtility = ZalroRo.Application.Windows.ResourceUtility;

using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.MainToolBarFile;
using ZalroRo.Application.Data.Files.MotorDeviceFile;
using ZalroRo.Application.DeviceOperation;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.View.Actions.Dialog;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Log;

namespace ZalroRo.Application.Windows.ViewModel
{
	/// <summary>
	/// メインツールバーのViewModelクラスです。
	/// </summary>
	public class MainToolBarViewModel : ViewModelBase
	{
		/// <summary>ログ出力のイベントID</summary>
		private const int LOG_EVENT_ID = 1070306;
		/// <summary>ソフトのEXEまでのパスです</summary>
		private static readonly string EXE_PATH = Assembly.GetExecutingAssembly().Location;
		/// <summary>アイコン画像が存在するディレクトリまでのパスです</summary>
		private static readonly string IMG_DIRECTORY_PATH = Path.Combine(Path.GetDirectoryName(EXE_PATH), GlobalVariableSet.getImageRelativePath());

		/// <summary>「再起動できません。機能モード切替によるモータ疎通中にウィンドウ"{0}"でモータ疎通中です。」メッセージ</summary>
		private static readonly string CANT_SWITCHING_COMMUNICATION_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchCommunicationModeMessage");
		/// <summary>「再起動できません。機能モード切替によるメンテナンスモード切替中です。」メッセージ</summary>
		private static readonly string CANT_SWITCH_MAINTENANCE_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchMaintenanceModeMessage");
		/// <summary>「再起動できません。機能モード切替によるモータ疎通中にMTONをOFFしてください」メッセージ</summary>
		private static readonly string CANT_SWITCHING_COMMUNICATION_MODE_MTON_SIGNAL_ON_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchCommunicationModeMTONSignalOnMessage");
		/// <summary>「機能モード切替ウィンドウを表示できません。」メッセージ</summary>
		private static readonly string CANT_OPEN_FMS_MESSAGE = LanguageXmlSettings.getValue("commonCantOpenFuntionModeSwitchingMessage");
		/// <summary>「「戻る」できません。"{0}"でモータ疎通中です。」メッセージ</summary>
		private static readonly string CANT_GO_BACK_MESSAGE = LanguageXmlSettings.getValue("commonCantGoBackMessage");
		/// <summary>「言語を変更できません。"{0}"でモータ疎通中です。」メッセージ</summary>
		private static readonly string CANT_CHANGE_LANGUAGE_MESSAGE = LanguageXmlSettings.getValue("commonCantChangeLanguageMessage");
		/// <summary>「既に{0}ウィンドウは開かれています。」メッセージ</summary>
		private static readonly string WINDOW_EXCLUSION_MESSAGE = LanguageXmlSettings.getValue("commonWindowExclusionMessage");

        /// <summary>
        /// These pass-through properties have no notification of their own; ModelPropertyChanged
        /// re-raises the model's property names, so the view refreshes only because these names
        /// match the model's.
        /// </summary>
        public bool UsbIsOpen { get { return MainToolBarModel.Instance.UsbIsOpen; } }
        public string UsbStatus { get { return MainToolBarModel.Instance.UsbStatus; } }

		/// <summary>メインツールバーのモデル</summary>
		private MainToolBarModel model_ = MainToolBarModel.Instance;
		/// <summary>現在の機能モード</summary>
		private FunctionModeSwitching.FunctionStatuses FunctionStatus { get { return model_.FunctionStatus; } }
		/// <summary>現在の機能モード情報</summary>
		private Mode FunctionMode { get { return model_.FunctionMode; } }

		/// <summary>機能モード表示領域の可視性</summary>
		private Visibility functionModeVisibility_ = Visibility.Hidden;
		/// <summary>
		/// Starts Hidden and becomes Visible only when SetFunctionModeVisibility sees the Modbus
		/// network type; Hidden keeps the area's layout space, unlike Collapsed.
		/// </summary>
		public Visibility FunctionModeVisibility
		{
			get
			{
				return this.functionModeVisibility_;
			}
			set
			{
				this.functionModeVisibility_ = value;
				this.RaisePropertyChanged(() => this.FunctionModeVisibility);
			}
		}

		/// <summary>機能モード表示領域の画像</summary>
		private BitmapSource functionModeImage_;
		/// <summary>
		/// Set by SetFunctionModeImage whenever the model reports a FunctionMode change; it keeps
		/// its last image when the new mode has no icon.
		/// </summary>
		public BitmapSource FunctionModeImage
		{
			get
			{
				return this.functionModeImage_;
			}
			set
			{
				this.functionModeImage_ = value;
				this.RaisePropertyChanged(() => this.FunctionModeImage);
			}
		}

		/// <summary>機能モード表示領域のツールチップ</summary>
		public string FunctionModeTooltip
		{
			get
			{
				// 機能モードの情報が取得出来ない場合には空
				string ret = string.Empty;
				// FunctionMode can be null before the model has mode information, in which case
				// the tooltip stays empty; the view is told to re-read this property when
				// FunctionMode changes.
				if (FunctionMode != null)
				{
					ret = LanguageXmlSettings.getTranslatedValue(FunctionMode.Tooltip);
				}
				return ret;
			}
		}

		/// <summary>
		/// 絶対位置データ設定オプションです
		/// </summary>
		public string AbsOption
		{
			get
			{
				return MainToolBarModel.Instance.AbsOption;
			}
		}
		/// <summary>
		/// 絶対位置データ設定データです
		/// </summary>
		public string AbsData
		{
			get
			{
				return MainToolBarModel.Instance.AbsData;
			}
		}
		/// <summary>
		/// 選択したパターン用モータ型式です
		/// </summary>
		public string SelectedMotor
		{
			get
			{
				return MainToolBarModel.Instance.SelectedMotor;
			}
		}
		/// <summary>
		/// 選択したパターン用エンコーダ機能です
		/// </summary>
		public string SelectedEncoder
		{
			get
			{
				return MainToolBarModel.Instance.SelectedEncoder;
			}
		}
		/// <summary>
		/// パターン用モータ型式のComboBox選択インデックスを取得または設定します
		/// </summary>
		public int SelectedMotorIndex
		{
			get
			{
				return MainToolBarModel.Instance.SelectedMotorIndex;
			}
			set
			{
				MainToolBarModel.Instance.SelectedMotorIndex = value;
			}
		}
		/// <summary>
		/// パターン用モータ型式のComboBoxインデックスを取得または設定します
		/// </summary>
		public object SelectedMotorItem
		{
			get
			{
				return MainToolBarModel.Instance.SelectedMotorItem;
			}
			set
			{
				MainToolBarModel.Instance.SelectedMotorItem = value;
			}
		}
		/// <summary>
		/// パターン用エンコーダ機能のComboBox選択インデックスを取得または設定します
		/// </summary>
		public int SelectedEncoderIndex
		{
			get
			{
				return MainToolBarModel.Instance.SelectedEncoderIndex;
			}
			set
			{
				MainToolBarModel.Instance.SelectedEncoderIndex = value;
			}
		}
		/// <summary>
		/// パターン用エンコーダ機能のComboBoxインデックスを取得または設定します
		/// </summary>
		public object SelectedEncoderItem
		{
			get
			{
				return MainToolBarModel.Instance.SelectedEncoderItem;
			}
			set
			{
				MainToolBarModel.Instance.SelectedEncoderItem = value;
			}
		}
		/// <summary>
		/// 新規作成コントロールパネルの可視性を取得または設定します
		/// </summary>
		public Visibility NewFileTabItemVisibility
		{
			get
			{
				return MainToolBarModel.Instance.NewFileTabItemVisibility;
			}
			set
			{
				MainToolBarModel.Instance.NewFileTabItemVisibility = value;
			}
		}

		/// <summary>
		/// 言語文化のComboBoxインデックスを取得または設定します
		/// </summary>
		public int LanguageSelectedIndex
		{
			get
			{
				return MainToolBarModel.Instance.LanguageSelectedIndex;
			}
			set
			{
				MainToolBarModel.Instance.LanguageSelectedIndex = value;
			}
		}
		/// <summary>
		/// 可視性ファイルのフルパスを取得します
		/// </summary>
		public string VisibilityFilePath
		{
			get
			{
				return MainToolBarModel.Instance.VisibilityFilePath;
			}
		}
		/// <summary>
		/// ユーザパラメータファイルメニューの可視性を取得または設定します
		/// </summary>
		public Visibility UserParameterFileMenuVisibility
		{
			get
			{
				return MainToolBarModel.Instance.UserParameterFileMenuVisibility;
			}
			set
			{
				MainToolBarModel.Instance.UserParameterFileMenuVisibility = value;
			}
		}
		/// <summary>
		/// オプションメニューの可視性を取得または設定します
		/// </summary>
		public Visibility OptionMenuVisibility
		{
			get
			{
				return MainToolBarModel.Instance.OptionMenuVisibility;
			}
			set
			{
				MainToolBarModel.Instance.OptionMenuVisibility = value;
			}
		}
		/// <summary>
		/// 画面表示文字を取得または設定します
		/// </summary>
		public string WindowTitle
		{
			get
			{
				return MainToolBarModel.Instance.WindowTitle;
			}
			set
			{
				MainToolBarModel.Instance.WindowTitle = value;
			}
		}
		/// <summary>
		/// ソフト名を取得します
		/// </summary>
		public string SoftwareName
		{
			get
			{
				return MainToolBarModel.Instance.SoftwareName;
			}
		}

		/// <summary>
		/// 再起動が必要かどうか
		/// </summary>
		public bool IsNeedRestart
		{
			// Any status other than No, including ForSwitchNormalMode, ForReflectParameter and
			// ForReflectAPCData, counts as needing a restart; ModelPropertyChanged raises this
			// property when RestartStatus changes.
			get { return MainToolBarModel.Instance.RestartStatus != RestartStatus.No; }
		}

		/// <summary>
		/// リセットが必要かどうか
		/// </summary>
		public bool IsNeedReset
		{
			get { return MainToolBarModel.Instance.IsNeedReset; }
		}

		/// <summary>再起動・リセットボタンの説明文字列</summary>
		private string restartToolTip_ = string.Empty;
		/// <summary>
		/// Filled by ReflectToRestartToolTip from the language file; an unmapped RestartStatus
		/// leaves the previous text in place.
		/// </summary>
		public string RestartToolTip
		{
			get
			{
				return this.restartToolTip_;
			}
			set
			{
				this.restartToolTip_ = value;
				this.RaisePropertyChanged(() => this.RestartToolTip);
			}
		}

		/// <summary>
		/// パターン用モータ型式のComboBox項目を取得または設定します
		/// </summary>
		private ObservableCollection<string> selectedMotorComboBoxItems_ = new ObservableCollection<string>();
		/// <summary>
		/// Replaced once by SetSelectMotorEncoderItems from the constructor; the setter raises no
		/// change notification, so assigning a new collection after the view has bound would not
		/// reach the view.
		/// </summary>
		public ObservableCollection<string> SelectedMotorComboBoxItems
		{
			get
			{
				return selectedMotorComboBoxItems_;
			}
			set
			{
				selectedMotorComboBoxItems_ = value;
			}
		}
		/// <summary>
		/// パターン用エンコーダ機能のComboBox項目を取得または設定します
		/// </summary>
		private ObservableCollection<string> selectedEncoderComboBoxItems_ = new ObservableCollection<string>();
		public ObservableCollection<string> SelectedEncoderComboBoxItems
		{
			get
			{
				return selectedEncoderComboBoxItems_;
			}
			set
			{
				selectedEncoderComboBoxItems_ = value;
			}
		}
		/// <summary>
		/// The backing field is static, so every MainToolBarViewModel instance reads and writes the
		/// same window; ReadDeviceAndOpenExecute passes it to
		/// SetFreeCurvePatternWindow.ReadFromDeviceValue.
		/// </summary>
		private static Window _windowInstance;
		public Window WindowInstance
		{
			get { return _windowInstance; }
			set { _windowInstance = value; }
		}

		/// <summary>
		/// 可視性ファイルの反映確認ダイアログのインタラクションリクエストです
		/// </summary>
		InteractionRequest<Confirmation> visibilityFileReflectRequest_;
		/// <summary>
		/// 可視性ファイルの反映確認ダイアログのインタラクションリクエストです
		/// </summary>
		public IInteractionRequest VisibilityFileReflectRequest
		{
			get
			{
				// Each interaction request is created on first read, so the view binding to these
				// properties is what brings the request objects into existence.
				if (this.visibilityFileReflectRequest_ == null)
				{
					this.visibilityFileReflectRequest_ = new InteractionRequest<Confirmation>();
				}
				return this.visibilityFileReflectRequest_;
			}
		}
		/// <summary>
		/// CloseRequestはウィンドウを閉じるインタラクションリクエストです
		/// </summary>
		private InteractionRequest<CloseWindowNotification> closeRequest_;
		public IInteractionRequest CloseRequest
		{
			get
			{
				if (this.closeRequest_ == null)
				{
					this.closeRequest_ = new InteractionRequest<CloseWindowNotification>();
				}
				return this.closeRequest_;
			}
		}

		/// <summary>強制終了確認ダイアログのインタラクションリクエストです</summary>
		InteractionRequest<Confirmation> forcedQuitRequest_;
		public IInteractionRequest ForcedQuitRequest
		{
			get
			{
				if (this.forcedQuitRequest_ == null)
				{
					this.forcedQuitRequest_ = new InteractionRequest<Confirmation>();
				}
				return this.forcedQuitRequest_;
			}
		}
		/// <summary>「戻る」処理時の強制終了確認ダイアログのインタラクションリクエストです</summary>
		InteractionRequest<Confirmation> goBackForcedQuitRequest_;
		public IInteractionRequest GoBackForcedQuitRequest
		{
			get
			{
				if (this.goBackForcedQuitRequest_ == null)
				{
					this.goBackForcedQuitRequest_ = new InteractionRequest<Confirmation>();
				}
				return this.goBackForcedQuitRequest_;
			}
		}
		/// <summary>機能モード切替画面をオープンするインタラクションリクエストです</summary>
		InteractionRequest<OpenNewWindowNotification> openFunctionModeSwitchingWindowRequest_;
		public IInteractionRequest OpenFunctionModeSwitchingWindowRequest
		{
			get
			{
				if (this.openFunctionModeSwitchingWindowRequest_ == null)
				{
					this.openFunctionModeSwitchingWindowRequest_ = new InteractionRequest<OpenNewWindowNotification>();
				}
				return this.openFunctionModeSwitchingWindowRequest_;
			}
		}

		/// <summary>絶対位置データ新規作成ボタンのコマンドです</summary>
		private DelegateCommand newAbsFileCommand_;
		/// <summary>絶対位置データ開くボタンのコマンドです</summary>
		private DelegateCommand openAbsFileCommand_;
		/// <summary>デバイスから読み込むボタンのコマンドです</summary>
		private DelegateCommand readDeviceCommand_;
		/// <summary>言語変更ボタンのコマンドです</summary>
		private DelegateCommand languageSelectionChanged_;
		/// <summary>ユーザパラメータファイルを開くボタンのコマンドです</summary>
		private DelegateCommand openUserParamFileCommand_;
		/// <summary>「戻る」ボタンのコマンドです</summary>
		private DelegateCommand goBackCommand_;
		/// <summary>終了ボタンのコマンドです</summary>
		private DelegateCommand endCommand_;
		/// <summary>オプションボタンのコマンドです</summary>
		private DelegateCommand optionCommand_;
		/// <summary>ファイルダウンロードボタンのコマンドです</summary>
		private DelegateCommand downloadFileCommand_;
		/// <summary>バージョン情報ボタンのコマンドです</summary>
		private DelegateCommand versioninfoCommand_;
		/// <summary>再起動ボタンのコマンドです</summary>
		private DelegateCommand restartCommand_;
		/// <summary>リセットボタンのコマンドです</summary>
		private DelegateCommand resetCommand_;
		/// <summary>機能モード切替えボタンのコマンドです</summary>
		private DelegateCommand functionModeSwitchingCommand_;
		/// <summary>切替え表示ボタンのコマンドです</summary>
		private DelegateCommand switchDisplayModeCommand_;

		/// <summary>絶対位置データ新規作成ウィンドウをオープンするインタラクションリクエストです</summary>
		InteractionRequest<OpenNewWindowNotification> openNewAbsPositionWindowRequest_;
		/// <summary>絶対位置データ開くウィンドウをオープンするインタラクションリクエストです</summary>
		InteractionRequest<SelectOpenFileNotification> openFileRequest_;
		/// <summary>ユーザパラメータファイルを開くウィンドウをオープンするインタラクションリクエストです</summary>
		InteractionRequest<OpenNewWindowNotification> openUserParamWindowRequest_;
		/// <summary>「戻る」ボタンのインタラクションリクエストです</summary>
		InteractionRequest<OpenNewWindowNotification> goBackRequest_;
		/// <summary>オプションウィンドウをオープンするインタラクションリクエストです</summary>
		InteractionRequest<OpenNewWindowNotification> openOptionRequest_;
		/// <summary>ファイルダウンロードウィンドウをオープンするインタラクションリクエストです</summary>
		InteractionRequest<OpenNewWindowNotification> openInitialCloudConnectRequest_;
		/// <summary>バージョン情報ウィンドウをオープンするインタラクションリクエストです</summary>
		InteractionRequest<OpenNewWindowNotification> openVersionInfoRequest_;

		/// <summary>
		/// MainToolBarViewModelのコンストラクタです
		/// </summary>
		public MainToolBarViewModel()
		{
			// Subscribes to the singleton model so every model change is forwarded through
			// ModelPropertyChanged.
			MainToolBarModel.Instance.PropertyChanged += this.ModelPropertyChanged;
			// Aligns the language ComboBox with the culture now in use, which
			// LanguageSelectionChangedExecute later compares against to detect a real change.
			MainToolBarModel.Instance.LanguageSelectedIndex = MainToolBarModel.Instance.CurrentCulture;
			SetSelectMotorEncoderItems();
		}
		/// <summary>
		/// 初期化行います
		/// </summary>
		/// <param name="parameter">初期化のパラメータ</param>
		protected override void OnInitialize(object parameter)
		{
			// The order matters: language and visibility files are checked first, then the setting
			// file and the motor device file, and only then is the user asked to apply the
			// visibility file.
			base.OnInitialize(parameter);
			if (MainToolBarModel.Instance.CheckVisibilityAndLanguageFile())
			{
				// The && short-circuits, so the motor device file is read only when the setting
				// file loads.
				if (MainToolBarModel.Instance.ReadSettingFile() && this.ReadMotorDeviceFile())
				{
					MainToolBarModel.Instance.GetVisibilityFilePath();
					Confirmation cf = new Confirmation();

					// Raised through the field, not the lazy property, so it uses the request
					// object the view already obtained by binding to VisibilityFileReflectRequest.
					this.visibilityFileReflectRequest_.Raise(
						cf,
						(n) =>
						{
							if (n.Confirmed)
							{
								// On confirmation the app config and absolute position data are
								// loaded before the USB check timer starts, and the function-mode
								// area visibility is set from the current network type.
								MainToolBarModel.Instance.LoadAppconfig();
								MainToolBarModel.Instance.InitializeAbsOptData();
								MainToolBarModel.Instance.StartUsbCheckTimer();
                                SetFunctionModeVisibility();
							}
							else
							{
								// Declining the visibility file closes the window, which goes
								// through OnClosing like any other close.
								this.CloseAction();
							}
						});
				}
				else
				{
                    // モータデバイスファイルの読み込み失敗時はソフト共通項目のコントロール設定ファイル読込異常を表示
					string motorAccessError = LanguageXmlSettings.getTranslatedValue("_@_commonControlSettingFileError");
					this.ShowMessage(motorAccessError, COMMON_MESSAGE_TITLE,
						MessageBoxButton.OK, MessageBoxImage.Error, null);
					this.CloseAction();
				}
			}
			else
			{
				this.CloseAction();
			}
			// These run on every path, including the ones that have just requested a close.
			MainToolBarModel.Instance.SetMenuVisibilities();
			MainToolBarModel.Instance.DecideWindowTitle();
		}

		/// <summary>
		/// ウィンドウを閉じるインタラクションリクエストを発行します
		/// </summary>
		private void CloseAction()
		{
            // The callback is empty; closing is left entirely to the view, and the close then
            // passes through OnClosing and OnUninitialize.
            CloseWindowNotification cfwin = new CloseWindowNotification();
            this.closeRequest_.Raise(
                cfwin,
                (CloseWindowNotification CloseWindowConfirmation) =>
                {
                }
            );
        }

		/// <summary>
		/// 終了処理を行います
		/// </summary>
		/// <param name="parameter">終了処理のパラメータ</param>
		protected override void OnUninitialize(object parameter)
		{
			// USB polling stops and the app config is saved before the go-back or shutdown branch
			// runs.
			MainToolBarModel.Instance.StopUsbCheckTimer();
			MainToolBarModel.Instance.SaveAppconfig();
			// isGoBack is true only while GoBackExecute or LanguageSelectionChangedExecute is
			// closing this window; the flag is cleared here so a later close shuts the application
			// down again.
			if (isGoBack)
			{
				// 戻ると言う動作中なら終了しない
				isGoBack = false;
				base.OnUninitialize(parameter);
			}
			else
			{
				// 明示的に終了する時はExitメソッドを呼ぶ
				System.Windows.Application.Current.Shutdown();
			}
		}
		/// <summary>メインウィンドウを閉じるかどうかのフラグです</summary>
		private bool isGoBack;

		/// <summary>
		/// ウィンドウ閉じる時
		/// </summary>
		protected override bool OnClosing()
		{
			// Two global flags can veto closing before any dialog appears; during go-back the quit
			// question is skipped, and otherwise the user must pass an OK/Cancel question and then
			// the forced-quit confirmation.
			bool ret = true;

			// 整合性(絶対位置、ユーザパラメータ)チェック中、応答確認中の場合はウィンドウを閉じない
			if (GlobalVariableSet.IsAllWindowsSafety == false)
			{
				return false;
			}

			// 編集中の場合ウィンドウを閉じない
			if (GlobalVariableSet.IsAllWindowsUnedited == false)
			{
				return false;
			}

			if (!this.isGoBack)
			{
				// 機能モードメインウィンドウが閉じられた時に終了アクション(戻るは除く)
				string returnMessage = LanguageXmlSettings.getTranslatedValue("_@_commonWindowCloseMessage");
				MessageBoxResult result = ShowTaskModalMessage(returnMessage, COMMON_MESSAGE_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Question);
				if (result == MessageBoxResult.Cancel)
				{
					ret = false;
				}
				else
				{
					Confirmation cf = new Confirmation();
					cf.Confirmed = true;
					// Confirmed is preset to true, so if the handler invokes the callback without
					// changing it the close proceeds; ret reflects whatever the callback has set
					// by the time Raise returns.
					this.forcedQuitRequest_.Raise(
						cf,
						(n) =>
						{
							if (n.Confirmed)
							{
								ret = true;
							}
							else
							{
								ret = false;
							}
						});
				}
			}

			return ret;
		}

		/// <summary>
		/// モデルのプロパティが変更された時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			// Every model property name is re-raised unchanged, so any view binding to a
			// same-named property here is refreshed without a case below.
			RaisePropertyChanged(propertyName);

			var model = MainToolBarModel.Instance;
			switch (propertyName)
			{
				case  "UnregisteredFunctionType":
					// A new unregistered function type makes the user pick the network type, which
					// in turn raises NetworkType and reaches the case below.
					this.CheckNetworkType();
					break;
				case "NetworkType":
					this.SetFunctionModeVisibility();
					break;
				case "FunctionMode":
					this.SetFunctionModeImage();
					this.RaisePropertyChanged(() => this.FunctionModeTooltip);
					break;
				default:
					// RestartStatus is matched by the name extracted from the expression rather
					// than a string literal; a match updates the tooltip and raises IsNeedRestart.
					if (propertyName == ZalroRo.Common.Mvvm.ViewModel.ViewModel.GetName<RestartStatus>(() => model.RestartStatus))
					{
						this.ReflectToRestartToolTip(model.RestartStatus);
						this.RaisePropertyChanged(() => this.IsNeedRestart);
					}
					break;
			}
		}

		private void CheckNetworkType()
		{
			string message = LanguageXmlSettings.getValue("mainToolBarUnregisteredDeviceMessage");

			// The dialog defaults to No, so Yes selects Modbus and No or a dismissed dialog
			// selects Analog.
			MessageBoxResult result = this.ShowMessage(message, COMMON_MESSAGE_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
			if (result == MessageBoxResult.Yes)
			{
				this.model_.UnregisteredNetworkType = Function.NetworkTypes.Modbus;
			}
			else
			{
				this.model_.UnregisteredNetworkType = Function.NetworkTypes.Analog;
			}
		}

		/// <summary>
		/// 機能モード表示領域の可視性を設定する
		/// </summary>
		private void SetFunctionModeVisibility()
		{
			// 通信パターンが「モードバス」でない場合は機能モード表示領域を非表示とする
			if (this.model_.NetworkType == Function.NetworkTypes.Modbus)
			{
				FunctionModeVisibility = Visibility.Visible;
			}
			else
			{
				FunctionModeVisibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// 機能モード表示領域の画像を設定する
		/// </summary>
		private void SetFunctionModeImage()
		{
			// Reads FunctionMode without a null check, so it relies on the model having a mode
			// whenever it raises FunctionMode.
			string iconPath = FunctionMode.Icon;
			if (string.IsNullOrEmpty(iconPath))
			{
				// 画像が無い場合は設定しない
				return;
			}

			// Icon is a path relative to IMG_DIRECTORY_PATH, the executable's folder joined with
			// the global image-relative path; the file is read fully into memory before decoding.
			MemoryStream imageStream = new MemoryStream(File.ReadAllBytes(Path.Combine(IMG_DIRECTORY_PATH, iconPath)));
			FunctionModeImage = BitmapFrame.Create(imageStream);
		}

		/// <summary>
		/// 絶対位置ファイルの直列設定画面のComboBox選択項目を設定します
		/// </summary>
		private void SetSelectMotorEncoderItems()
		{
			// The language value is one string with items separated by '|'; for example "A|B|C"
			// gives three ComboBox items, and an empty piece between two bars becomes an empty
			// item.
			ObservableCollection<string> selectMotor = new ObservableCollection<string>(
				LanguageXmlSettings.getValue("selectMotorItems").Split('|'));
			SelectedMotorComboBoxItems = new ObservableCollection<string>(selectMotor);

			ObservableCollection<string> selectEncoder = new ObservableCollection<string>(
				LanguageXmlSettings.getValue("selectEncoderItems").Split('|'));
			SelectedEncoderComboBoxItems = new ObservableCollection<string>(selectEncoder);
		}
		/// <summary>
		/// 強制終了できるかどうか
		/// </summary>
		/// <returns></returns>
		public bool ForcedQuit()
		{
			return MainToolBarModel.Instance.ForcedQuit();
		}
		/// <summary>
		/// エラーメッセージを表示します
		/// </summary>
		/// <param name="message">エラーメッセージ</param>
		private void ShowErrorMessage(string message)
		{
			base.ShowMessage(message, COMMON_MESSAGE_TITLE,
				System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, null);
		}

		/// <summary>
		/// エラーメッセージを表示します
		/// </summary>
		/// <param name="messageKey">エラーメッセージのキー</param>
		/// <param name="args">書式の引数</param>
		private void ShowTaskModalErrorMessage(string messageKey, params object[] args)
		{
			string message = LanguageXmlSettings.getValue(messageKey);
			// string.Format is applied even when no arguments are passed, so keys used without
			// arguments must hold no format placeholders.
			message = string.Format(message, args);

			ShowTaskModalMessage(message, MessageBoxButton.OK, MessageBoxImage.Error, null);
		}

		/// <summary>
		/// USBのエラーメッセージを表示します
		/// </summary>
		private void ShowUsbErrorMessage()
		{
			base.ShowTaskModalMessage(USB_ACCESS_ERROR_MESSAGE, COMMON_MESSAGE_TITLE,
				System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, null);
		}
		/// <summary>
		/// 絶対位置データ新規作成ボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand NewAbsFileCommand
		{
			get
			{
				if (newAbsFileCommand_ == null)
					newAbsFileCommand_ = new DelegateCommand(this.NewAbsFileExecute);
				return newAbsFileCommand_;
			}
		}
		/// <summary>
		/// 絶対位置データ新規作成ボタンの実装です
		/// </summary>
		private void NewAbsFileExecute()
		{
			try
			{
				string absoluteType = "";
				string encoderFunc = "";

				// Fills absoluteType and encoderFunc from the ComboBox selections; false means the
				// selection is not usable and a warning is shown instead of opening a window.
				if (!MainToolBarModel.Instance.SetMotorAndEncoderSettingBySelection(ref absoluteType, ref encoderFunc))
				{
					this.ShowTaskModalMessage(LanguageXmlSettings.getValue("mainToolBarNewFileSelectError"), MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}

				// すでに開かれていたらウィンドウ制御であげる
				SetFreeCurvePatternWindow window = new SetFreeCurvePatternWindow(absoluteType, encoderFunc, SetFreeCurvePatternWindow.ExeModes.Standard);
				if (window.IsClosed)
				{
					return;
				}

				window.InitializeButton(SetFreeCurvePatternWindow.ExeModes.Standard);
				window.Show();
			}
			catch
			{
			}
		}
		/// <summary>
		/// 絶対位置データ開くボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand OpenAbsFileCommand
		{
			get
			{
				if (openAbsFileCommand_ == null)
					openAbsFileCommand_ = new DelegateCommand(this.OpenAbsFileExecute);
				return openAbsFileCommand_;
			}
		}
		/// <summary>
		/// 絶対位置データ開くボタンの実装です
		/// </summary>
		private void OpenAbsFileExecute()
		{
			// File.Exists returns false for a cancelled dialog, an empty path or a missing file,
			// so all of these just end the command.
			string selectedFile = CommonOpenFileDialogAction.SelectFileProc();

			// ファイルが指定されている時
			if (!File.Exists(selectedFile))
			{
				// ファイル指定されていなかったらフォルダ条件でエラー仕様にしているので
				return;
			}

			var extList = new List<ResourceUtility.FileType>();
			extList.Clear();
			extList.Add(ResourceUtility.FileType.DAT_AbsolutePositionCorrectData);
			string productCode = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;

			ResourceUtility.ExtCheckReason extReason;
			// The extension is lower-cased before being checked against the DAT
			// absolute-position-correct-data type for the connected series read from
			// GlobalVariableSet.
			bool ret = ResourceUtility.CheckExtension(Path.GetExtension(selectedFile).ToLower(),
				ResourceUtility.TYPE_DAT, productCode,
				ResourceUtility.FUNCTION_ALL, extList, out extReason);
			if (!ret)
			{
				// Model, function and other mismatches share the non-series message, a wrong file
				// type gets the not-correct-data-file message, and any other failure reason
				// returns with no message.
				if (extReason == ResourceUtility.ExtCheckReason.ERR_ModelType ||
					extReason == ResourceUtility.ExtCheckReason.ERR_Function ||
					extReason == ResourceUtility.ExtCheckReason.ERR_Other)
				{
					string commonNonSeriesFileError = LanguageXmlSettings.getValue("commonNonSeriesFileError");
					MessageBox.Show(commonNonSeriesFileError + selectedFile,
						LanguageXmlSettings.getValue(@"softwareName"),
						MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}
				else if (extReason == ResourceUtility.ExtCheckReason.ERR_FileType)
				{
					string commonNonTextFileError = LanguageXmlSettings.getValue("commonNonAbsoluteCorrectDataFileError");
					MessageBox.Show(commonNonTextFileError + selectedFile,
						LanguageXmlSettings.getValue(@"softwareName"),
						MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}
				return;
			}

			string absoluteType = "";
			string encoderFunc = "";

			// Only the absolute type is derived from the file; encoderFunc stays empty and is
			// passed that way to the window.
			if (!MainToolBarModel.Instance.SetMotorAndEncoderSettingByFile(selectedFile, ref absoluteType))
			{
				return;
			}

			// すでに開かれていたらウィンドウ制御であげる
			SetFreeCurvePatternWindow window = new SetFreeCurvePatternWindow(absoluteType, encoderFunc, SetFreeCurvePatternWindow.ExeModes.Standard);
			if (window.IsClosed)
			{
				return;
			}

			// メインから開いた場合はパスを渡す
			window.SetFile(selectedFile);
            window.InitializeButton(SetFreeCurvePatternWindow.ExeModes.ReadFile);
            window.Show();
        }

       
		/// <summary>
		/// デバイスから読み込むボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand ReadDeviceCommand
		{
			get
			{
				if (readDeviceCommand_ == null)
					readDeviceCommand_ = new DelegateCommand(this.ReadDeviceAndOpenExecute);
				return readDeviceCommand_;
			}
		}
		/// <summary>
		/// デバイスから読み込むボタンの実装です
		/// </summary>
		private void ReadDeviceAndOpenExecute()
		{
			// Reading from the device needs an open USB connection; without one the shared USB
			// error is shown.
			if (!this.UsbIsOpen)
			{
				this.ShowUsbErrorMessage();
				return;
			}

			string absoluteType = "";
			string encoderFunc = "";
			// Unlike the new-file path, a false result ends quietly because any message is left to
			// the model.
			if (!MainToolBarModel.Instance.SetMotorAndEncoderSettingByDevice(ref absoluteType))
			{
				// ここではエラーメッセージは表示しない
				return;
			}

			SetFreeCurvePatternWindow window = new SetFreeCurvePatternWindow(absoluteType, encoderFunc, SetFreeCurvePatternWindow.ExeModes.Standard);
			if (window.IsClosed)
			{
				return;
			}

			// The window reads the device values before being shown; on failure it is never shown.
			if (!window.ReadFromDeviceValue(WindowInstance, false))
			{
				// 失敗したら開かない
				return;
			}

			window.InitializeButton(SetFreeCurvePatternWindow.ExeModes.ReadFile);
			window.Show();
		}
		/// <summary>
		/// 言語変更ボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand LanguageSelectionChanged
		{
			get
			{
				return languageSelectionChanged_ ?? (languageSelectionChanged_ = new DelegateCommand(LanguageSelectionChangedExecute));
			}
		}
		/// <summary>
		/// 言語変更ボタンの実装です
		/// </summary>
		private void LanguageSelectionChangedExecute()
		{
			// 現在の言語と同じなら何もしない
			if (MainToolBarModel.Instance.CurrentCulture == MainToolBarModel.Instance.LanguageSelectedIndex)
			{
				return;
			}

			// 再起動するかどうかへの返事 No のとき
			if (ShowTaskModalMessage(LanguageXmlSettings.getTranslatedValue("_@_selectMotorEncoderRebootSoft"),
				MessageBoxButton.OKCancel, MessageBoxImage.Question).Equals(MessageBoxResult.Cancel))
			{
				// Resetting the index makes the ComboBox show the current language again after the
				// user declines the restart.
				MainToolBarModel.Instance.LanguageSelectedIndex = MainToolBarModel.Instance.CurrentCulture;
				return;
			}
			try
			{
				// A SetFreeCurvePatternWindow in communication or an open function mode switching
				// window blocks the language change, and the selection is put back.
				if (this.IsDuringCommunication(CANT_CHANGE_LANGUAGE_MESSAGE) || this.IsOpenExclusiveWindow())
				{
					this.isGoBack = false;
					MainToolBarModel.Instance.LanguageSelectedIndex = MainToolBarModel.Instance.CurrentCulture;
					return;
				}

				// 強制終了確認
				bool isClosed = true;
				Confirmation raiseMessage = new Confirmation();
				raiseMessage.Confirmed = true;
				// The forced-quit confirmation runs through the same request as OnClosing, and a
				// declined confirmation restores the language selection inside the callback.
				this.forcedQuitRequest_.Raise(
					raiseMessage,
					(n) =>
					{
						if (n.Confirmed)
						{
							isClosed = true;
						}
						else
						{
							isClosed = false;
							MainToolBarModel.Instance.LanguageSelectedIndex = MainToolBarModel.Instance.CurrentCulture;
						}
					});
				if (isClosed)
				{
					// isGoBack is set before closing so OnClosing skips the quit question and
					// OnUninitialize does not shut the application down, letting RebootApplication
					// restart it.
					isGoBack = true;

					CloseAction();
					MainToolBarModel.Instance.RebootApplication();
				}
				// Cleared on every path that reaches here, whether or not the window was closed.
				isGoBack = false;
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// ユーザパラメータファイルを開くボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand OpenUserParamFileCommand
		{
			get
			{
				if (openUserParamFileCommand_ == null)
					openUserParamFileCommand_ = new DelegateCommand(this.OpenUserParamFileExecute);
				return openUserParamFileCommand_;
			}
		}
		/// <summary>
		/// ユーザパラメータファイルを開くボタンの実装です
		/// </summary>
		private void OpenUserParamFileExecute()
		{
			OpenNewWindowNotification cfwin = new OpenNewWindowNotification();

			// The user parameter view model is started in file mode and handed to the new window
			// as its DataContext.
			UserParameterViewModel userParameterViewModel = new UserParameterViewModel();
			userParameterViewModel.StartMode = UserParameterViewModel.START_MODE.FILE_MODE;

			cfwin.DataContext = userParameterViewModel;

			this.openUserParamWindowRequest_.Raise(
				cfwin,
				(n) =>
				{
				});
		}
		/// <summary>
		/// 「戻る」ボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand GoBackCommand
		{
			get
			{
				if (goBackCommand_ == null)
					goBackCommand_ = new DelegateCommand(this.GoBackExecute);
				return goBackCommand_;
			}
		}
		/// <summary>
		/// 「戻る」ボタンの実装です
		/// </summary>
		private void GoBackExecute()
		{
			// Set first so that the close triggered through goBackRequest_ skips the quit question
			// in OnClosing and avoids the shutdown branch of OnUninitialize.
			isGoBack = true;

			// Going back is refused while a SetFreeCurvePatternWindow is communicating or the
			// function mode switching window is open; both checks show their own error.
			if (this.IsDuringCommunication(CANT_GO_BACK_MESSAGE) || this.IsOpenExclusiveWindow())
			{
				this.isGoBack = false;
				return;
			}

			// 強制終了確認
			bool isClosed = true;
			Confirmation raiseMessage = new Confirmation();
			raiseMessage.Confirmed = true;
			// As in the language change, Confirmed starts true and isClosed keeps whatever the
			// callback set by the time Raise returns.
			this.goBackForcedQuitRequest_.Raise(
				raiseMessage,
				(n) =>
				{
					if (n.Confirmed)
					{
						isClosed = true;
					}
					else
					{
						isClosed = false;
					}
				});
			if (isClosed)
			{
				OpenNewWindowNotification cfwin = new OpenNewWindowNotification();

				this.goBackRequest_.Raise(
					cfwin,
					(n) =>
					{
					});
			}
			isGoBack = false;
		}

		/// <summary>
		/// 通信中かどうかを取得します。
		/// </summary>
		/// <param name="errorMessage">エラーメッセージ</param>
		/// <returns>判定します。trueを表示します。</returns>
		private bool IsDuringCommunication(string errorMessage)
		{
			bool result = false;
			// ダイアログ表示比較前のウィンドウ情報を取得
			string whereWindowName = string.Empty;
			// Only SetFreeCurvePatternWindow instances are checked; the returned word names the
			// communicating window and fills the {0} in the caller's message.
			if (WindowManager.Instance.HasDuringCommunicationWindow<SetFreeCurvePatternWindow>())
			{
				whereWindowName = GetDuringCommunicationWord<SetFreeCurvePatternWindow>();
			}

			// ウィンドウ情報が取得できていたらエラーダイアログを表示する
			if (!string.IsNullOrEmpty(whereWindowName))
			{
				// errorMessage is a format string with one placeholder, such as
				// CANT_GO_BACK_MESSAGE or CANT_CHANGE_LANGUAGE_MESSAGE.
				this.ShowErrorMessage(string.Format(errorMessage, whereWindowName));
				result = true;
			}

			return result;
		}

		/// <summary>
		/// 指定された複数のウィンドウのいずれかが開かれているかをチェックする。
		/// </summary>
		/// <returns>いずれかのウィンドウが開かれている場合はtrue、それ以外の場合はfalse</returns>
		private bool IsOpenExclusiveWindow()
		{
			bool result = false;
			// ダイアログ表示比較前のウィンドウ情報を取得
			string whereWindowName = string.Empty;

			// The function mode switching window is the only exclusive window checked; its name
			// fills the placeholder of WINDOW_EXCLUSION_MESSAGE.
			if (WindowManager.Instance.HasManagedWindows<FunctionModeSwitchingViewModel>())
			{
				whereWindowName = GetWindowNameWord<FunctionModeSwitchingViewModel>();
			}

			// ウィンドウ情報が取得できていたらエラーダイアログを表示する
			if (!string.IsNullOrEmpty(whereWindowName))
			{
				this.ShowErrorMessage(string.Format(WINDOW_EXCLUSION_MESSAGE, whereWindowName));
				result = true;
			}

			return result;
		}

		/// <summary>
		/// 終了ボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand EndCommand
		{
			get
			{
				if (endCommand_ == null)
					endCommand_ = new DelegateCommand(this.EndExecute);
				return endCommand_;
			}
		}
		/// <summary>
		/// 終了ボタンの実装です
		/// </summary>
		private void EndExecute()
		{
			// Ending uses the same close request as any other close, so OnClosing's checks and
			// confirmations still apply and, without go-back, the application shuts down.
			CloseAction();
		}
		/// <summary>
		/// オプションボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand OptionCommand
		{
			get
			{
				if (optionCommand_ == null)
					optionCommand_ = new DelegateCommand(this.OptionExecute);
				return optionCommand_;
			}
		}
		/// <summary>
		/// オプションボタンの実装です
		/// </summary>
		private void OptionExecute()
		{
			OpenNewWindowNotification confirmation = new OpenNewWindowNotification();

			this.openOptionRequest_.Raise(
				confirmation,
				(n) =>
				{
				});
		}
		/// <summary>
		/// ファイルダウンロードボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand DownloadFileCommand
		{
			get
			{
				if (downloadFileCommand_ == null)
					downloadFileCommand_ = new DelegateCommand(this.DonwloadFileExecute);
				return downloadFileCommand_;
			}
		}
		/// <summary>
		/// ファイルダウンロードボタンの実装です
		/// </summary>
		private void DonwloadFileExecute()
		{
			OpenNewWindowNotification confirmation = new OpenNewWindowNotification();

			this.openInitialCloudConnectRequest_.Raise(
				confirmation,
				(n) =>
				{
				});
		}
		/// <summary>
		/// バージョン情報ボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand VersioninfoCommand
		{
			get
			{
				if (versioninfoCommand_ == null)
					versioninfoCommand_ = new DelegateCommand(this.VersioninfoExecute);
				return versioninfoCommand_;
			}
		}
		/// <summary>
		/// バージョン情報ボタンの実装です
		/// </summary>
		private void VersioninfoExecute()
		{
			OpenNewWindowNotification confirmation = new OpenNewWindowNotification();

			this.openVersionInfoRequest_.Raise(
				confirmation,
				(n) =>
				{
				});
		}
		/// <summary>
		/// 再起動ボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand RestartCommand
		{
			get
			{
				if (restartCommand_ == null)
					restartCommand_ = new DelegateCommand(this.RestartDevice);
				return restartCommand_;
			}
		}
		/// <summary>
		/// 再起動ボタンの実装です
		/// </summary>
		private void RestartDevice()
		{
			try
			{
				// The mode is read once and reused, so the checks, confirmation and final action
				// all agree on the same branch.
				bool isCommunicationMode = MainToolBarModel.Instance.IsCommunicationMode();
				// Checked before the confirmation and again right after it, because the MTON
				// signal or communication state can change while the dialog is open.
				if (!this.CanRestartDevice(isCommunicationMode))
				{
					return;
				}

				if (!this.CheckRestartDevice())
				{
					return;
				}

				// 再起動直前で最終チェック
				if (!this.CanRestartDevice(isCommunicationMode))
				{
					return;
				}

				// In motor communication mode the restart is done by switching to communication
				// mode; otherwise DeviceRestarter restarts the device.
				if (isCommunicationMode)
				{
					// モータ通信モードへ切り替え
					var fms = DeviceOperationFactory.Instance.GetInstance<FunctionModeSwitching>();
					fms.SwitchToCommunicationMode();
				}
				else
				{
					var deviceRestarter = DeviceOperationFactory.Instance.GetInstance<DeviceRestarter>();
					deviceRestarter.Restart();
				}
			}
			catch (UsbException)
			{
				// Only UsbException is caught here; any other exception leaves the command.
				this.ShowUsbErrorMessage();
			}
		}

		/// <summary>
		/// ユーザーに再起動確認メッセージ表示かつ結果を返します
		/// </summary>
		/// <returns>再起動矯正のダイアログの返信結果から"YesかNo"</returns>
		private bool CheckRestartDevice()
		{
			// The model's current restart reason chooses the confirmation text; any other status,
			// such as No, returns false without asking.
			RestartStatus status = MainToolBarModel.Instance.CheckRestartStatus();
			string messageKey = string.Empty;

			switch (status)
			{
				case RestartStatus.ForSwitchNormalMode:
					messageKey = "mainToolBarConfirmRestartForChangeNormalModeMessage";
					break;
				case RestartStatus.ForReflectParameter:
					messageKey = "mainToolBarConfirmRestartForReflectParameterMessage";
					break;
				case RestartStatus.ForReflectAPCData:
					messageKey = "mainToolBarConfirmRestartForReflectAPCDataMessage";
					break;
				default:
					return false;
			}

			MessageBoxResult result = this.ShowTaskModalMessage(
				LanguageXmlSettings.getValue(messageKey), MessageBoxButton.OKCancel, MessageBoxImage.Warning);
			// Only OK confirms; Cancel or closing the dialog cancels the restart.
			return (result == MessageBoxResult.OK);
		}

		/// <summary>再起動できるかどうか</summary>
		/// <returns>判定結果</returns>
		private bool CanRestartDevice(bool isCommnucationMode)
		{
			string viewKey = string.Empty;
			// In communication mode the restart is allowed when the model says the function mode
			// can switch; otherwise it is allowed only while MTON is off. Each refusal shows its
			// message and returns false.
			if (isCommnucationMode)
			{
				// モータ通信モードの場合
				if (MainToolBarModel.Instance.CanSwitchFunctionMode())
				{
					return true;
				}

				viewKey = "mainToolBarCantRestartBecauseCommunicatingNetworkMessage";
			}
			else
			{
				if (!DeviceOperationFactory.Instance.GetInstance<DeviceMonitoring>().IsMTONSignalOn())
				{
					return true;
				}
				viewKey = "mainToolBarCantRestartBecauseMTONSignalOnMessage";
			}

			this.ShowTaskModalErrorMessage(viewKey);

			return false;
		}

		/// <summary>
		/// リセットボタンのコマンドを所得します。
		/// </summary>
		public DelegateCommand ResetCommand
		{
			get
			{
				if (this.resetCommand_ == null)
				{
					this.resetCommand_ = new DelegateCommand(this.ResetDevice);
				}

				return this.resetCommand_;
			}
		}

		/// <summary>
		/// リセットボタンの実装
		/// </summary>
		private void ResetDevice()
		{
			try
			{
				// When the model reports no reset is needed the command ends quietly, before any
				// dialog.
				if(!MainToolBarModel.Instance.CheckResetStatus())
				{
					return;
				}

				bool isCommunicationMode = MainToolBarModel.Instance.IsCommunicationMode();
				// Same double check as RestartDevice: once before the confirmation and once right
				// after it.
				if (!this.CanResetDevice(isCommunicationMode))
				{
					return;
				}

				if (!this.CheckResetDevice(isCommunicationMode))
				{
					return;
				}

				if (!this.CanResetDevice(isCommunicationMode))
				{
					return;
				}

				var deviceOperationFactory = DeviceOperationFactory.Instance;
				if (isCommunicationMode)
				{
					// モータ通信モードへ切り替え
					var fms = deviceOperationFactory.GetInstance<FunctionModeSwitching>();
					// Communication mode is handled exactly as in RestartDevice; outside it
					// DeviceRestarter.Reset is called instead of Restart.
					fms.SwitchToCommunicationMode();
				}
				else
				{
					var deviceRestarter = deviceOperationFactory.GetInstance<DeviceRestarter>();
					deviceRestarter.Reset();
				}

			}
			catch (UsbException)
			{
				this.ShowUsbErrorMessage();
			}
		}

		/// <summary>
		/// リセットのためのチェック処理
		/// </summary>
		/// <param name="isCommunicationMode">モータ通信モードかどうか</param>
		/// <returns>True:チェックを通過した、False:チェックを通過しなかった</returns>
		private bool CheckResetDevice(bool isCommunicationMode)
		{
			string messageKey = string.Empty;
			// The confirmation text depends on the mode: communication mode uses a
			// restart-for-parameter message, otherwise a reset-for-parameter message.
			if (isCommunicationMode)
			{
				messageKey = "mainToolBarConfirmRestartForComForReflectParameterMessage";
			}
			else
			{
				messageKey = "mainToolBarConfirmResetForReflectParameterMessage";
			}

			var result = this.ShowTaskModalMessage(
				LanguageXmlSettings.getValue(messageKey), MessageBoxButton.OKCancel, MessageBoxImage.Warning);
			return result == MessageBoxResult.OK;
		}

		/// <summary>モータをリセットできるかどうかを取得します。</summary>
		/// <returns>判定結果を返す。true：もーた通信中でない、false：モータ通信中</returns>
		private bool CanResetDevice(bool isCommunicationMode)
		{
			string key = string.Empty;
			// Mirrors CanRestartDevice, but outside communication mode the MTON refusal uses the
			// reset-specific message key.
			if (isCommunicationMode)
			{
				// モータ通信モードの場合
				if (MainToolBarModel.Instance.CanSwitchFunctionMode())
				{
					return true;
				}

				key = "mainToolBarCantRestartBecauseCommunicatingNetworkMessage";
			}
			else
			{
				if (!DeviceOperationFactory.Instance.GetInstance<DeviceMonitoring>().IsMTONSignalOn())
				{
					return true;
				}
				key = "mainToolBarCantResetBecauseMTONSignalOnMessage";
			}

			// Passes an empty argument array, so the message key must carry no format
			// placeholders.
			this.ShowTaskModalErrorMessage(key, new object[] { });

			return false;
		}

		/// <summary>
		/// 機能モード切替えボタンのコマンドを取得します
		/// </summary>
		public DelegateCommand FunctionModeSwitchingCommand
		{
			get
			{
				if (this.functionModeSwitchingCommand_ == null)
				{
					this.functionModeSwitchingCommand_ = new DelegateCommand(this.FunctionModeSwitchingExecute);
				}

				return this.functionModeSwitchingCommand_;
			}
		}

		/// <summary>
		/// 機能モード切替えボタンの実装です
		/// </summary>
		private void FunctionModeSwitchingExecute()
		{
			try
			{
				var fms = DeviceOperationFactory.Instance.GetInstance<FunctionModeSwitching>();

				// デバイスの再接続
				if (!fms.ReopenDevice())
				{
					this.ShowUsbErrorMessage();
					return;
				}

				// モータ通信モード中はウィンドウを起動できない
				switch (this.FunctionStatus)
				{
					case FunctionModeSwitching.FunctionStatuses.Normal:
					case FunctionModeSwitching.FunctionStatuses.MotorMaintenance:
						this.OpenFunctionalModeSwitchingWindow();
						break;
					case FunctionModeSwitching.FunctionStatuses.CommunicationMode:
						this.ShowErrorMessage(CANT_SWITCHING_COMMUNICATION_MODE_MESSAGE);
						break;
					case FunctionModeSwitching.FunctionStatuses.MaintenanceMode:
						this.ShowErrorMessage(CANT_SWITCH_MAINTENANCE_MODE_MESSAGE);
						break;
					case FunctionModeSwitching.FunctionStatuses.MtonSignalIsOn:
						this.ShowErrorMessage(CANT_SWITCHING_COMMUNICATION_MODE_MTON_SIGNAL_ON_MESSAGE);
						break;
				}
			}
			catch (UsbException)
			{
				this.ShowUsbErrorMessage();
			}
		}

		/// <summary>
		/// 指定された複数のウィンドウのいずれかが開かれているかをチェックする。
		/// </summary>
		/// <returns>いずれかのウィンドウが開かれている場合はtrue、それ以外の場合はfalse</returns>
		private bool IsDuringCommunicationForFMS()
		{
			bool result = false;
			// ダイアログ表示比較前のウィンドウ情報を取得
			string whereWindowName = string.Empty;
			if (WindowManager.Instance.HasDuringCommunicationWindow<SetFreeCurvePatternWindow>())
			{
				whereWindowName = GetDuringCommunicationWord<SetFreeCurvePatternWindow>();
			}

			// ウィンドウ情報が取得できていたらエラーダイアログを表示する
			if (!string.IsNullOrEmpty(whereWindowName))
			{
				// Uses the same check as IsDuringCommunication but with the message saying the
				// function mode switching window cannot be shown.
				this.ShowErrorMessage(string.Format(CANT_OPEN_FMS_MESSAGE, whereWindowName));
				result = true;
			}

			return result;
		}

		/// <summary>
		/// 機能モード切替ウィンドウを表示します
		/// </summary>
		private void OpenFunctionalModeSwitchingWindow()
		{
			// 開こうとしているウィンドウが通信中の場合はエラーとする
			if (this.IsDuringCommunicationForFMS())
			{
				return;
			}

			OpenNewWindowNotification confirmation = new OpenNewWindowNotification();
			this.openFunctionModeSwitchingWindowRequest_.Raise(
				confirmation,
				(n) =>
				{
				});
		}

		/// <summary>
		/// 切替表示ボタンのコマンドを取得します
		/// </summary>
		public ICommand SwitchDisplayModeCommand
		{
			get
			{
				if (this.switchDisplayModeCommand_ == null)
				{
					this.switchDisplayModeCommand_ = new DelegateCommand(this.SwitchDisplayMode);
				}

				return this.switchDisplayModeCommand_;
			}
		}

		/// <summary>
		/// 切替表示ボタンの実装です
		/// </summary>
		private void SwitchDisplayMode()
		{
			// Toggles only between Collapsed and Visible; a Hidden value is left unchanged.
			if (this.NewFileTabItemVisibility == Visibility.Collapsed)
			{
				this.NewFileTabItemVisibility = Visibility.Visible;
			}
			else if (this.NewFileTabItemVisibility == Visibility.Visible)
			{
				this.NewFileTabItemVisibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// 絶対位置データ新規作成ウィンドウをオープンするインタラクションリクエストを取得します
		/// </summary>
		public IInteractionRequest OpenNewAbsPositionWindowRequest
		{
			get
			{
				if (this.openNewAbsPositionWindowRequest_ == null)
				{
					this.openNewAbsPositionWindowRequest_ = new InteractionRequest<OpenNewWindowNotification>();
				}
				return this.openNewAbsPositionWindowRequest_;
			}
		}
		/// <summary>
		/// 絶対位置データ開くウィンドウをオープンするインタラクションリクエストを取得します
		/// </summary>
		public IInteractionRequest OpenFileRequest
		{
			get
			{
				if (this.openFileRequest_ == null)
				{
					this.openFileRequest_ = new InteractionRequest<SelectOpenFileNotification>();
				}
				return this.openFileRequest_;
			}
		}

		/// <summary>ユーザパラメータファイルを開くウィンドウをオープンするインタラクションリクエストを取得します</summary>
		public IInteractionRequest OpenUserParamWindowRequest
		{
			get
			{
				if (this.openUserParamWindowRequest_ == null)
				{
					this.openUserParamWindowRequest_ = new InteractionRequest<OpenNewWindowNotification>();
				}
				return this.openUserParamWindowRequest_;
			}
		}

		/// <summary>「戻る」ボタンのインタラクションリクエストを取得します</summary>
		public IInteractionRequest GoBackRequest
		{
			get
			{
				if (this.goBackRequest_ == null)
				{
					this.goBackRequest_ = new InteractionRequest<OpenNewWindowNotification>();
				}
				return this.goBackRequest_;
			}
		}

		/// <summary>オプションウィンドウをオープンするインタラクションリクエストを取得します</summary>
		public IInteractionRequest OpenOptionRequest
		{
			get
			{
				if (this.openOptionRequest_ == null)
				{
					this.openOptionRequest_ = new InteractionRequest<OpenNewWindowNotification>();
				}
				return this.openOptionRequest_;
			}
		}
		/// <summary>ファイルダウンロードウィンドウをオープンするインタラクションリクエストを取得します</summary>
		public IInteractionRequest OpenInitialCloudConnectRequest
		{
			get
			{
				if (this.openInitialCloudConnectRequest_ == null)
				{
					this.openInitialCloudConnectRequest_ = new InteractionRequest<OpenNewWindowNotification>();
				}
				return this.openInitialCloudConnectRequest_;
			}
		}
		/// <summary>バージョン情報ウィンドウをオープンするインタラクションリクエストを取得します</summary>
		public IInteractionRequest OpenVersionInfoRequest
		{
			get
			{
				if (this.openVersionInfoRequest_ == null)
				{
					this.openVersionInfoRequest_ = new InteractionRequest<OpenNewWindowNotification>();
				}
				return this.openVersionInfoRequest_;
			}
		}

		/// <summary>
		/// 再起動ボタンに表示する文字列を生成します
		/// </summary>
		/// <param name="status">再起動の状態</param>
		private void ReflectToRestartToolTip(RestartStatus status)
		{
			string messageKey = string.Empty;
			switch (status)
			{
				case RestartStatus.ForSwitchNormalMode:
					messageKey = "mainToolBarNeedRestartForChangeNormalModeToolTip";
					break;
				case RestartStatus.ForReflectParameter:
					messageKey = "mainToolBarNeedRestartForReflectParameterToolTip";
					break;
				case RestartStatus.ForReflectAPCData:
					messageKey = "mainToolBarNeedRestartForReflectAPCDataToolTip";
					break;
			}

			// An unmapped status such as No leaves the tooltip text as it was.
			if (!string.IsNullOrEmpty(messageKey))
			{
				this.RestartToolTip = LanguageXmlSettings.getValue(messageKey);
			}
		}

        /// <summary>
        /// モータデバイスファイルを読み込みます。
        /// </summary>
        /// <returns></returns>
        private bool ReadMotorDeviceFile()
        {
            bool isSuccess = false;
            try
            {
                // Loads the motor device data and stores it as config data for other code to read;
                // no check on the loaded contents.
                MotorDeviceData commonData = FileOperation.Load<MotorDeviceData>(Path.Combine("Resources", "CommonData", @"settings.cxmdi"));
                // 共通データを機能モード管理機能のコンフィグデータに格納
                ConfigDataManager.Instance.SetConfigData<MotorDeviceData>(commonData);
                // 読み込んだ設定ファイルの内容が正常であるかチェックしているのは現状無し
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // Any exception while loading or storing is logged and turned into false, which
                // makes OnInitialize show the control setting file error and close the window.
                Logger.ErrorException(0, ex);
            }
            return isSuccess;
        }
	}
}
