/*
 * Backs the oscilloscope settings dialog. OnInitialize receives a MeasurementConditionViewItem and
 * works on copies of its channel list, measurement settings and trigger settings. When no
 * oscilloscope data file is open, it also refreshes units, maximum speed and rated torque from the
 * connected device and rechecks each channel's presets against the old values. Confirm checks that
 * the chosen measuring targets are supported, asks before an existing graph is cleared, and writes
 * the edited settings back into the received condition object before closing. OnClosing compares
 * the edits with that object to warn about unapplied changes. OnUninitialize then reports the
 * object, the confirmed flag and the clear-graph flag to SettingEnd subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.Service;
using ZalroRo.Service.IOData.OscTest;
using ZalroRo.Service.OscTest;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// Viewmodel class of oscilloscope setting.
    /// </summary>
    public class OscilloscopeSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// ログファイル名フォーマット
        /// </summary>
        private const string LOG_FILE_NAME_FORMAT = "{0:yyyyMMdd_HHmmss}.{1}";

        /// <summary>
        /// ログIDｘ
        /// </summary>
        private const int LOG_EVENT_ID = 101020224;

        /// <summary>
        /// チャンネル設定VMリストを表すメンバ変数
        /// </summary>
        private List<ChannelSettingViewModel> channelSettingList_ = new List<ChannelSettingViewModel>();

        /// <summary>
        /// トリガ設定を表すメンバ変数
        /// </summary>
        private TriggerSettingViewItem trigger_;

        /// <summary>
        /// 最大回転速度を表すメンバ変数
        /// </summary>
        private int maxSpeed_ = -1;

        /// <summary>
        /// 定格トルクを表す変数
        /// </summary>
        private float ratedTorque_ = -1;

        /// <summary>
        /// 確定フラグを表すメンバ変数
        /// </summary>
        private bool isConfirmed_ = false;

        /// <summary>
        /// グラフクリアフラグを表すメンバ変数
        /// </summary>
        private bool isClearGraph_ = false;

        /// <summary>
        /// 確定したオシロ条件を表すメンバ変数
        /// </summary>
        private MeasurementConditionViewItem confirmedCondition_;

        /// <summary>
        /// 初期化済フラグを表すメンバ変数
        /// </summary>
        private bool isInitialized_ = false;

        /// <summary>
        /// 設定終了イベントを表すフィールド。
        /// </summary>
        public SettingEndEventHandler SettingEnd;

        /// <summary>
        /// ファイル保存用リクエストを表すメンバ変数
        /// </summary>
        private InteractionRequest<SelectSaveFileNotification> saveFileRequest_;

        /// <summary>
        /// ログファイル選択を表すメンバ変数
        /// </summary>
        private DelegateCommand onSelectLogFileCommand_;

        /// <summary>
        /// データ解像度リスト更新を表すメンバ変数
        /// </summary>
        private DelegateCommand onUpdateDataResolutionListCommand_;

        /// <summary>
        /// OK確定を表すメンバ変数
        /// </summary>
        private DelegateCommand onConfirmCommand_;

        /// <summary>
        /// Initializes a new instance of the OscilloscopeSettingViewModel class.
        /// </summary>
        public OscilloscopeSettingViewModel()
        {
            // Gives Measurement a default instance so that the logging property and the commands
            // have an object before OnInitialize replaces it with a copy of the received settings.
            this.Measurement = new MeasurementSettingViewItem();
        }

        /// <summary>
        /// Gets チャンネル設定VMリストを表すプロパティ。
        /// </summary>
        public List<ChannelSettingViewModel> ChannelSettingList
        {
            get { return this.channelSettingList_; }
            set { this.channelSettingList_ = value; }
        }

        /// <summary>
        /// 計測条件を表すプロパティ
        /// </summary>
        public MeasurementSettingViewItem Measurement
        {
            get;
            set;
        }

        /// <summary>
        /// ログ出力を表すプロパティ
        /// </summary>
        public bool IsLogging
        {
            get
            {
                return this.Measurement.IsLogging;
            }

            set
            {
                bool isLogging = value;
                // Switching logging on first opens the save dialog. If the dialog is cancelled,
                // isLogging turns false, and the change notification below lets the bound control
                // fall back to off instead of showing a state that was not stored.
                if (isLogging)
                {
                    isLogging = this.SelectLogFile();
                }

                this.Measurement.IsLogging = isLogging;
                this.RaisePropertyChanged(() => this.IsLogging);
            }
        }

        /// <summary>
        /// トリガ設定を表すプロパティ
        /// </summary>
        public TriggerSettingViewItem Trigger
        {
            get
            {
                return this.trigger_;
            }

            set
            {
                this.trigger_ = value;
                this.RaisePropertyChanged(() => this.Trigger);
            }
        }

        /// <summary>
        /// 単位情報を保持するプロパティ
        /// </summary>
        public UnitProvider UnitProvider
        {
            get;
            set;
        }

        /// <summary>
        /// 最大回転速度を表すプロパティ
        /// </summary>
        public int MaxSpeed
        {
            get { return this.maxSpeed_; }
            set { this.maxSpeed_ = value; }
        }

        /// <summary>
        /// 定格トルクを表すプロパティ
        /// </summary>
        public float RatedTorque
        {
            get { return this.ratedTorque_; }
            set { this.ratedTorque_ = value; }
        }

        /// <summary>
        /// グラフ表示状態を表すプロパティ
        /// データ保存時、グラフ表示されているか判定できるように
        /// trueの場合:波形表示されている
        /// false:波形表示されていない
        /// </summary>
        public bool ExistsGraph
        {
            get;
            set;
        }

        /// <summary>
        /// オシロデータファイルが開かれているか
        /// </summary>
        public bool IsFileOpen
        {
            get;
            set;
        }

        /// <summary>
        /// 初期化済フラグを表すプロパティ
        /// </summary>
        public bool IsInitialized
        {
            // Becomes true only as the last step of OnInitialize, after the copies, ranges and
            // device checks are in place. It is never reset in this class.
            get { return this.isInitialized_; }
        }

        /// <summary>
        /// ファイル保存要求確認用インターフェースリクエストを表すプロパティ。
        /// </summary>
        public IInteractionRequest SaveFileRequest
        {
            get
            {
                // Created on first access. SelectLogFile raises through the backing field, so the
                // view has to read this property before a file is chosen.
                if (this.saveFileRequest_ == null)
                {
                    this.saveFileRequest_ = new InteractionRequest<SelectSaveFileNotification>();
                }

                return this.saveFileRequest_;
            }
        }

        /// <summary>
        /// ログファイル選択コマンド。
        /// </summary>
        public ICommand SelectLogFileCommand
        {
            get
            {
                if (this.onSelectLogFileCommand_ == null)
                {
                    // The dialog result is ignored here. Unlike the IsLogging setter, choosing a
                    // file through this command only updates LogFilePath and the remembered folder
                    // and leaves the logging flag as it is.
                    this.onSelectLogFileCommand_ = new DelegateCommand(() =>
                       {
                           this.SelectLogFile();
                       });
                }

                return this.onSelectLogFileCommand_;
            }
        }

        /// <summary>
        /// ログファイル選択処理
        /// </summary>
        /// <returns>選択結果</returns>
        private bool SelectLogFile()
        {
            // The suggested name is the current local time as yyyyMMdd_HHmmss, a dot and the
            // device-series log extension, so every dialog offers a fresh name rather than the
            // previous file.
            string logExtention = CreateLogExtention();
            SelectSaveFileNotification selectSaveFileNotification = new SelectSaveFileNotification();

            // 新規ファイル名指定してあげる
            selectSaveFileNotification.FileName = string.Format(LOG_FILE_NAME_FORMAT, DateTime.Now, logExtention);

            // フィルターをセット
            selectSaveFileNotification.Filter = CreateLogFileFilter();

            // フォルダを復元する
            selectSaveFileNotification.RestoreDirectory = true;

            // 初期ディレクトリがあればセット
            string currentDirectory = Settings.GetValue("currentdirectory") as string;
            // A missing or empty stored folder leaves the dialog's own default starting folder in
            // place.
            if (!string.IsNullOrEmpty(currentDirectory))
            {
                selectSaveFileNotification.InitialDirectory = currentDirectory;
            }

            // 上書きの確認はなし
            selectSaveFileNotification.OverwritePrompt = false;

            // ダイアログを表示する
            this.saveFileRequest_.Raise(selectSaveFileNotification);

            // 選択した場合は、ログファイルのパスを更新
            if (selectSaveFileNotification.Confirmed)
            {
                // Only a confirmed selection changes the log path and the stored folder; a
                // cancelled dialog leaves both untouched.
                this.Measurement.LogFilePath = selectSaveFileNotification.FileName;

                // CurrentDirectoryはVPHのフォルダになるので
                // Settingから直接設定する
                string directoryName = System.IO.Path.GetDirectoryName(selectSaveFileNotification.FileName);
                Settings.SetValue("currentdirectory", directoryName, false);
            }

            // Tells the IsLogging setter whether logging may actually be switched on.
            return selectSaveFileNotification.Confirmed;
        }

        /// <summary>
        /// データ解像度リスト更新コマンド。
        /// </summary>
        public ICommand UpdateDataResolutionListCommand
        {
            get
            {
                if (this.onUpdateDataResolutionListCommand_ == null)
                {
                    this.onUpdateDataResolutionListCommand_ = new DelegateCommand(this.UpdateDataResolutionList);
                }

                return this.onUpdateDataResolutionListCommand_;
            }
        }

        /// <summary>
        /// データ解像度更新処理
        /// </summary>
        private void UpdateDataResolutionList()
        {
            // Delegates to the measurement settings, which own the resolution list shown in the
            // dialog.
            this.Measurement.UpdateDataResolutionList();
        }

        /// <summary>
        /// OK確定コマンド。
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                if (this.onConfirmCommand_ == null)
                {
                    this.onConfirmCommand_ = new DelegateCommand(this.Confirm);
                }

                return this.onConfirmCommand_;
            }
        }

        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        /// <param name="parameter">初期化パラメータ</param>
        protected override void OnInitialize(object parameter)
        {
            // オシロ条件を変数に設定
            MeasurementConditionViewItem condition = (MeasurementConditionViewItem)parameter;
            // The received maximum speed and rated torque are kept in locals because
            // UpdateMaxSpeed and UpdateRatedTorque below may overwrite the properties with device
            // values. The preset checks then compare the old values against the new ones.
            int maxSpeed = condition.MaxSpeed;
            float ratedTorque = condition.RatedTorque;

            //// 確定したオシロ条件
            this.confirmedCondition_ = condition;
            // The connecting device selects the IOscTestService instance used for the device
            // queries further down in this class.
            this.Connection = condition.ConnectingDevice;
            this.MaxSpeed = maxSpeed;
            this.RatedTorque = ratedTorque;
            this.UnitProvider = condition.UnitProvider;

            //// データ解像度を生成しておく
            this.ChannelSettingList = this.CopyChannelListFrom(condition.ChannelList);
            this.Measurement = condition.Measurement.Copy();
            // Links the measurement copy back to this view model.
            this.Measurement.SettingVm = this;

            // The trigger copy is built against the copied channel list so that it refers to the
            // channel objects the dialog edits. For this reason it must come after the channel
            // copy.
            this.Trigger = condition.Trigger.Copy(this.ChannelSettingList);
            // The allowed trigger delay depends on the measurement time, so its limits are
            // recomputed from the copied measurement before the dialog is shown. The target's
            // threshold range is refreshed as well.
            this.Trigger.UpdateDelayTimeRange(this.Measurement.MeasurementTime.Value);
            this.Trigger.Target.ActualMeasuringTarget.UpdateTrrigerThresholdRange();
            this.Trigger.SettingVm = this;

            // While an oscilloscope data file is open, the device is not queried, and channel
            // presets keep the values received in the condition.
            if (!this.IsFileOpen)
            {
                // Read before UpdateUnit replaces UnitProvider, so this is the speed unit in which
                // the current presets were made.
                int speedUnit = this.UnitProvider.DeviceValue;

                //// 最大回転速度・定格トルク取得
                this.UpdateUnit();
                // If the service throws a ServiceException, each update keeps the value taken from
                // the condition above.
                this.UpdateMaxSpeed();
                this.UpdateRatedTorque();

                // プリセットをスピード値を更新する
                IOscTestService oscService = ServiceFactory.Instance.GetService<IOscTestService>(this.Connection);
                // Compares the rated torque the presets were made with against the one just read
                // from the device.
                bool isSameRatedTorque = oscService.IsSameRatedTorque(ratedTorque, this.RatedTorque);

                // Each channel rechecks its speed preset against the old maximum speed and unit,
                // and its torque preset depending on whether the rated torque changed. Both checks
                // receive the trigger.
                foreach (var channel in this.ChannelSettingList)
                {
                    channel.CheckSpeedValue(maxSpeed, speedUnit, this.Trigger);
                    channel.CheckTorqueValue(isSameRatedTorque, this.Trigger);
                }
            }

            this.isInitialized_ = true;
        }

        /// <summary>
        /// 終了処理を追加で行います。
        /// </summary>
        /// <param name="parameter">終了パラメータ</param>
        protected override void OnUninitialize(object parameter)
        {
            // Subscribers receive the condition object together with the confirmed and clear-graph
            // flags as they stand when the dialog closes.
            SettingEndEventArgs eventArgs = new SettingEndEventArgs(this.confirmedCondition_, this.isConfirmed_, this.isClearGraph_);
            this.FireSettingEndEvent(eventArgs);
        }

        /// <summary>
        /// 変更済判定処理を行います。
        /// </summary>
        /// <returns>確認結果</returns>
        protected override bool OnClosing()
        {
            // Unapplied edits clear the confirmed flag and bring up an OK/Cancel question. The
            // return value is whether the user answered OK; without changes the base behaviour
            // decides.
            if (this.IsChanged())
            {
                this.isConfirmed_ = false;
                string message = LanguageXmlSettings.getValue("oscSettingNotApplicableMessage");
                return this.ShowMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
            }

            return base.OnClosing();
        }

        /// <summary>
        /// 測定条件プロパティ変更時の処理を行います。
        /// </summary>
        /// <param name="sender">引数</param>
        /// <param name="e">引数</param>
        private void MeasurementSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ViewModel.GetName<MeasurementTimeViewItem>(() => this.Measurement.MeasurementTime))
            {
                // 測定時間を更新
                double time = this.Measurement.MeasurementTime.Value;

                // トリガ遅れ時間の上下限も更新する
                this.Trigger.UpdateDelayTimeRange(time);
            }
        }

        /// <summary>
        /// 設定終了イベントを発行します。
        /// </summary>
        /// <param name="e">設定終了イベント引数</param>
        private void FireSettingEndEvent(SettingEndEventArgs e)
        {
            // Without subscribers, closing the dialog reports nothing.
            if (this.SettingEnd != null)
            {
                this.SettingEnd(this, e);
            }
        }

        /// <summary>
        /// ログファイルのフィルターを作成
        /// </summary>
        /// <returns>フィルター文字列</returns>
        public static string CreateLogFileFilter()
        {
            // The same extension fills both placeholders of the localized filter text.
            string logExtention = CreateLogExtention();
            return string.Format(LanguageXmlSettings.getValue("oscLogFileFilter"), logExtention, logExtention);
        }

        /// <summary>
        /// 最大回転速度更新処理
        /// </summary>
        public void UpdateMaxSpeed()
        {
            // A ServiceException is only logged and MaxSpeed keeps its previous value; any other
            // exception propagates to the caller.
            IOscTestService oscService = ServiceFactory.Instance.GetService<IOscTestService>(this.Connection);
            try
            {
                this.MaxSpeed = oscService.RecieveMaxSpeed();
            }
            catch (ServiceException e)
            {
                Logger.InformationException(LOG_EVENT_ID, e);
            }
        }

        /// <summary>
        /// 定格トルク取得処理
        /// </summary>
        public void UpdateRatedTorque()
        {
            IOscTestService oscService = ServiceFactory.Instance.GetService<IOscTestService>(this.Connection);
            try
            {
                // Handled like UpdateMaxSpeed: on a ServiceException, RatedTorque keeps its
                // previous value.
                this.RatedTorque = oscService.RecieveRatedTorque();
            }
            catch (ServiceException e)
            {
                Logger.InformationException(LOG_EVENT_ID, e);
            }
        }

        /// <summary>
        /// 単位情報更新処理
        /// </summary>
        public void UpdateUnit()
        {
            // Replaces the unit information with the device's common units. Channel view models
            // are not notified here; ReflectUnit does that.
            this.UnitProvider = MeasurementConditionViewItem.ProvideCommonUnit(this.Connection);
        }

        /// <summary>
        /// 単位更新時、各単位設定から生成される単位情報を
        /// 保持しているViewModelに対し更新の通知を行う
        /// </summary>
        public void ReflectUnit()
        {
            foreach (ChannelSettingViewModel vm in this.ChannelSettingList)
            {
                vm.UpdateUnit();
            }
        }

        /// <summary>
        /// 有効なトリガを無効にし、警告を表示します。
        /// </summary>
        public void ToTriggerInValid()
        {
            // Returns without a warning until OnInitialize has finished, so adjustments made while
            // the dialog is being set up stay silent. It also returns when the trigger is already
            // off, so one invalidation shows the warning at most once.
            if (this.isInitialized_ == false)
            {
                return;
            }

            if (this.Trigger.IsValid == false)
            {
                return;
            }

            //// 選択したトリガ条件が不正なものになっているため警告を表示し、トリガを無効にする
            this.ShowMessage(MessageBoxButton.OK, MessageBoxImage.Exclamation, "oscTriggerValidWarning");

            this.Trigger.IsValid = false;
        }

        /// <summary>
        /// チェックしたチャネルが、各装置の対応測定対象となっているか調べる。
        /// </summary>
        /// <param name="connectingDevice">接続ドライブ</param>
        /// <param name="channelList">チャネルリスト</param>
        /// <returns>エラー文字列</returns>
        public static string CheckSupportedMeasuringTarget(ConnectingDevice connectingDevice, List<ChannelSettingViewModel> channelList)
        {
            // Each unsupported target's caption goes on its own line. An empty result, which an
            // empty channel list also gives, means every target is supported.
            StringBuilder msgBuilder = new StringBuilder();

            foreach (ChannelSettingViewModel ch in channelList)
            {
                MeasuringTargetViewItem measuringTarget = ch.ActualMeasuringTarget;
                if (!measuringTarget.IsSupported(connectingDevice))
                {
                    msgBuilder.AppendLine(measuringTarget.Caption);
                }
            }

            if (msgBuilder.Length <= 0)
            {
                return String.Empty;
            }

            return string.Format(LanguageXmlSettings.getValue("oscNotSupportedMeasuringTarget"), msgBuilder.ToString());
        }

        /// <summary>
        /// 確定処理を行います。
        /// </summary>
        private void Confirm()
        {
            // The support check is skipped when a data file is open. It only blocks confirmation
            // while the USB connection is open; otherwise unsupported targets are accepted.
            if (!this.IsFileOpen)
            {
                // 選択したチャネルが実機の対応測定対象になっているか調べる。
                string unsupportedDevice = OscilloscopeSettingViewModel.CheckSupportedMeasuringTarget(this.Connection, this.ChannelSettingList);
                if (!string.IsNullOrEmpty(unsupportedDevice) && Usb.GetUsbObjet().IsOpen)
                {
                    // USB接続がされていてかつ実機が対応していなかったときは実機に対して計測要求を行えないので計測不可能メッセージを表示する。
                    this.ShowErrorMessageText(unsupportedDevice);
                    return;
                }
            }
            
            // Without a drawn graph, changes are applied without a question, and isClearGraph_
            // keeps its value.
            if (this.IsChanged() && this.ExistsGraph)
            {
                // 現在設定内容が片方（捕捉タイミング、分解能）でも異なるものに切り替えた場合はグラフデータを初期化
                string message = LanguageXmlSettings.getValue("oscSettingChangeMessage");
                if (MessageBoxResult.OK != this.ShowMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk))
                {
                    // 「キャンセル」選択時、設定中ダイアログを閉じない
                    return;
                }

                this.isClearGraph_ = true;
            }

            // Set only after both the support check and the clear-graph question have passed, so
            // an early return leaves the dialog unconfirmed.
            this.isConfirmed_ = true;

            // オシロ条件を引数で取得した条件に上書き保存する
            this.confirmedCondition_.CopyChannelListFrom(this.ChannelSettingList);
            // The measurement instance edited in this dialog is assigned directly. Channels and
            // trigger go through the condition's CopyChannelListFrom and CopyFrom into the objects
            // it already holds.
            this.confirmedCondition_.Measurement = this.Measurement;
            this.confirmedCondition_.Trigger.CopyFrom(this.Trigger);

            this.OnClose(null);
        }

        /// <summary>
        /// ログファイル拡張子を作成
        /// </summary>
        /// <returns>ログ用拡張子</returns>
        private static string CreateLogExtention()
        {
            // The extension depends on the device series stored in the global settings and on the
            // oscilloscope log file type; CreateLogFileFilter and SelectLogFile both rely on it.
            return ResourceUtility.GetExtension(
                GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DeviceSeries),
                ResourceUtility.FUNCTION_ALL,
                ResourceUtility.FileType.DAT_OscilloscopeLog,
                ResourceUtility.MOTORCLS_ALL,
                string.Empty,
                true);
        }

        /// <summary>
        /// オシロ設定のチャンネル設定リストから新しいインスタンスを作成し、新しいリストにして返します。
        /// </summary>
        /// <param name="channelList">オシロ設定のチャンネル設定リスト</param>
        /// <returns>コピーされたチャンネル設定リスト</returns>
        private List<ChannelSettingViewModel> CopyChannelListFrom(List<ChannelSettingViewModel> channelList)
        {
            // Keeps the order of the input list, which IsChanged relies on when it compares
            // channels by index.
            List<ChannelSettingViewModel> copyChanelList = new List<ChannelSettingViewModel>();
            foreach (ChannelSettingViewModel ch in channelList)
            {
                ChannelSettingViewModel newChanel = ch.Copy(this);
                copyChanelList.Add(newChanel);
            }

            return copyChanelList;
        }

        /// <summary>
        /// 変更されたかを判定します。
        /// </summary>
        /// <returns>変更結果</returns>
        private bool IsChanged()
        {
            // 変更なしであることを条件にする
            for (int i = 0; i < this.ChannelSettingList.Count; i++)
            {
                // Channels are compared pairwise by position. The first difference found in the
                // channels, then the measurement, then the trigger ends the check.
                if (this.ChannelSettingList[i].Equals(this.confirmedCondition_.ChannelList[i]) == false)
                {
                    return true;
                }
            }

            if (this.Measurement.Equals(this.confirmedCondition_.Measurement) == false)
            {
                return true;
            }

            if (this.Trigger.Equals(this.confirmedCondition_.Trigger) == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 開かれたオシロファイルイベントハンドラ
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="outOfRangeList">範囲外となった条件リスト</param>
        private void OpenOscFile(string filePath, ref List<string> outOfRangeList)
        {
            // オシロファイルから条件を読み込む処理
            IOscTestService oscService = ServiceFactory.Instance.GetService<IOscTestService>(this.Connection);
            OscTestData oscTestData = oscService.ReadConditionFromOscilloDataFile(filePath).OscData;
            MeasurementCondition measurementCondition = oscTestData.Condition;

            // 取得した条件を画面に表示
            this.Measurement.UpdateFromInputData(measurementCondition, ref outOfRangeList);

            // チャンネルデータ更新
            this.UpdateChannelDataFromInputData(oscTestData.MeasurementResult, oscTestData.Channels, ref outOfRangeList);
            this.Trigger.UpdateFromInputData(oscTestData, this.ChannelSettingList, ref outOfRangeList);
        }

        /// <summary>
        /// 読み込んだオシロファイルの情報を元にチャンネルデータ更新
        /// </summary>
        /// <param name="condition">解析条件</param>
        /// <param name="channels">チャンネル情報</param>
        /// <param name="outOfRangeList">範囲外となった条件リスト</param>
        private void UpdateChannelDataFromInputData(MeasurementResult condition, List<Channel> channels, ref List<string> outOfRangeList)
        {
            foreach (ChannelSettingViewModel channel in this.ChannelSettingList)
            {
                // A file channel matches when its No equals the view model's Id plus one; for
                // example Id 0 takes the channel with No 1. If nothing matches, Find gives null,
                // and that null is passed on.
                Channel channelResult = channels.Find(c => c.No == channel.Id + 1);
                channel.UpdateFromInputData(condition, channelResult, ref outOfRangeList);
            }
        }
    }
}
