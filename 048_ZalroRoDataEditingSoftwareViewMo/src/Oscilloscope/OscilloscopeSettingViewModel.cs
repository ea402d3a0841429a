/*
 * Settings dialog view model for the oscilloscope. OnInitialize takes a
 * MeasurementConditionViewItem and makes editable copies of its channel list, measurement and
 * trigger conditions. When no data file is open, it also asks the connected device for unit, max
 * speed, rated torque and max current, and rechecks every channel against them. Dropping a data
 * file loads conditions from that file into the copies instead. Confirm checks the copies against
 * the connection, may ask to clear the graph, writes them back into the input object and closes;
 * OnUninitialize then raises SettingEnd with that object and the confirmed and clear-graph flags.
 * Channel index 3 (CH4) gets special handling, with its trigger-source captions rebuilt from other
 * selections and preCH4Target tracking the caption shown.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Config;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.Service;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.UnitSystem;
using IOData = ZalroRo.Service.IOData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Text;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// オシロスコープ機能の設定ViewModelです。
    /// </summary>
    public class OscilloscopeSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// ログファイル名フォーマットです。
        /// </summary>
        private const string LOG_FILE_NAME_FORMAT = "{0:yyyyMMdd_HHmmss}.{1}";

        /// <summary>
        /// イベントログ固有IDです。
        /// </summary>
        private const int LOG_EVENT_ID = 101020224;

        /// <summary>
        /// 各計測対象から設定を可能とする項目の設定ViewModelのリストです。
        /// </summary>
        private List<ChannelSettingViewModel> channelSettingList_ = new List<ChannelSettingViewModel>();

        /// <summary>
        /// 計測条件です。
        /// </summary>
        public MeasurementSettingViewItem Measurement { get; set; }

        /// <summary>
        /// OnInitialize replaces this with copies of the input channels, so edits only reach the
        /// input when Confirm copies them back. Many methods below index entry 3 directly, so the
        /// list must hold at least four channels.
        /// </summary>
        public List<ChannelSettingViewModel> ChannelSettingList
        {
            get { return channelSettingList_; }
            set { channelSettingList_ = value; }
        }

        /// <summary>
        /// ログファイルを保存する場合はtrue,保存しない場合はfalseです
        /// </summary>
        public bool IsLogging
        {
            get
            {
                // Reads through to Measurement, so it reflects whichever object OnInitialize or
                // the constructor placed there.
                return Measurement.IsLogging;
            }
            set
            {
                // Turning logging on first opens the save dialog. If the user cancels,
                // SelectLogFile returns false, so logging stays off without a file path. Turning
                // it off needs no dialog.
                if (value == true)
                {
                    value = SelectLogFile();
                }

                Measurement.IsLogging = value;
                // The notification is raised after the possibly reset value is stored, so a bound
                // checkbox reverts when the dialog is cancelled.
                RaisePropertyChanged(() => IsLogging);
            }
        }

        /// <summary>
        /// トリガ条件です。
        /// </summary>
        private TriggerSettingViewItem trigger_;

        /// <summary>
        /// トリガ条件です。
        /// </summary>
        public TriggerSettingViewItem Trigger
        {
            get
            {
                return trigger_;
            }

            set
            {
                trigger_ = value;
                RaisePropertyChanged(() => Trigger);
            }
        }

        /// <summary>
        /// 現在の単位と、単位の変更時と有効桁数の更新時に呼ばれる。
        /// </summary>
        public UnitProvider UnitProvider { get; set; }

        /// <summary>
        /// 接続デバイスの最高回転数を設定します。
        /// </summary>
        private int maxSpeed_ = -1;

        /// <summary>
        /// 接続デバイスの最高回転数を設定します。
        /// </summary>
        public int MaxSpeed
        {
            get { return maxSpeed_; }
            set
            {
                // Like RatedTorque and MaxCurrent, this setter raises no change notification. The
                // field stays -1 until OnInitialize or UpdateMaxSpeed assigns a value.
                maxSpeed_ = value;
            }
        }

        /// <summary>
        /// 接続デバイスの定格トルク
        /// </summary>
        private float ratedTorque_ = -1;

        /// <summary>
        /// 接続デバイスの定格トルクを取得する。
        /// </summary>
        public float RatedTorque
        {
            get { return ratedTorque_; }
            set
            {
                ratedTorque_ = value;
            }
        }

        /// <summary>
        /// 接続デバイスの最大電流
        /// </summary>
        private int MaxCurrent_ = -1;

        /// <summary>
        /// 接続デバイスの最大電流を取得する。
        /// </summary>
        public int MaxCurrent
        {
            get { return MaxCurrent_; }
            set
            {
                MaxCurrent_ = value;
            }
        }

        /// <summary>
        /// グラフが存在するかどうかを示す。
        /// </summary>
        public bool ExistsGraph { get; set; }

        /// <summary>
        /// ファイルが開かれているかどうかを示します。
        /// </summary>
        public bool IsFileOpen { get; set; }

        /// <summary>
        /// 拡張モードかを取得
        /// </summary>
        private Visibility iOextVisibility_ = Visibility.Hidden;

        /// <summary>
        /// 拡張モードかを設定
        /// </summary>
        public Visibility IOextVisibility
        {
            get
            {
                return iOextVisibility_;
            }
            set
            {
                iOextVisibility_ = value;
                // UpdateDataResolutionList checks for Visible to apply the extended-mode
                // resolution rule.
                RaisePropertyChanged(() => IOextVisibility);
            }
        }

        /// <summary>
        /// Backing store for the selected settings tab. Index 3 triggers a CH4 combo rebuild and
        /// index 4 triggers a preCH4Target refresh.
        /// </summary>
        private int oscChSettingTabIndex_;

        /// <summary>
        /// 設定ウィンドウYのタブコントロールの選択ページを保持するプロパティ
        /// </summary>
        public int oscChSettingTabIndex
        {
            get
            {
                return oscChSettingTabIndex_;
            }

            set
            {
                // This tests the old index before it is overwritten. Any assignment made while tab
                // 4 is showing and the trigger is valid records the current CH4 caption into
                // preCH4Target, even when the new value is also 4.
                if (oscChSettingTabIndex_ == 4 && trigger_.IsValid == true)
                {
                    RegetpreCH4Taget();
                }

                oscChSettingTabIndex_ = value;

                //トリガーソース選択
                if (value == 3)
                {
                    // Entering tab 3 rebuilds the CH4 trigger-source captions so they reflect
                    // selections made on other tabs. Confirm and OpenOscFile also set index 3
                    // through this setter to get the same effect.
                    RemakeCH4Combo();
                }

                RaisePropertyChanged(() => oscChSettingTabIndex);
            }
        }

        /// <summary>
        /// 初期化が完了しているかどうかを取得する
        /// </summary>
        private bool isInitialized_ = false;

        /// <summary>
        /// 初期化が完了しているかどうかを取得する
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return isInitialized_;
            }
        }

        /// <summary>
        /// Fills both placeholders of the localized filter format with the same extension from
        /// CreateLogExtention. SelectLogFile uses it for the save dialog.
        /// </summary>
        public static string CreateLogFileFilter()
        {
            string extension = CreateLogExtention();
            return string.Format(LanguageXmlSettings.getValue("oscLogFileFilter"), extension, extension);
        }

        /// <summary>
        /// Raised only from OnUninitialize, through FireSettingEndEvent.
        /// </summary>
        public SettingEndEventHandler SettingEnd;

        /// <summary>
        /// 保存ファイル選択ダイアログ表示要求です。
        /// </summary>
        private InteractionRequest<SelectSaveFileNotification> saveFileRequest_;

        /// <summary>
        /// 保存ファイル選択ダイアログ表示要求です。
        /// </summary>
        public IInteractionRequest SaveFileRequest
        {
            get
            {
                //プロパティ生成時にインスタンス化（デザイナ用）
                if (saveFileRequest_ == null)
                {
                    // SelectLogFile raises through the field directly, so it relies on this getter
                    // having been read first (for example, by a view binding).
                    saveFileRequest_ = new InteractionRequest<SelectSaveFileNotification>();
                }
                return saveFileRequest_;
            }
        }

        /// <summary>
        /// ログファイル選択コマンドです。
        /// </summary>
        private DelegateCommand onSelectLogFileCommand_;

        /// <summary>
        /// ログファイル選択コマンドです。
        /// </summary>
        public ICommand SelectLogFileCommand
        {
            get
            {
                if (onSelectLogFileCommand_ == null)
                {
                    // The bool result is discarded. A confirmed choice still stores the path in
                    // Measurement.LogFilePath, but IsLogging is left unchanged.
                    onSelectLogFileCommand_ = new DelegateCommand(() => { SelectLogFile(); });
                }

                return onSelectLogFileCommand_;
            }
        }

        /// <summary>
        /// データ分解能リスト更新コマンドです。
        /// </summary>
        private DelegateCommand onUpdateDataResolutionListCommand_;

        /// <summary>
        /// データ分解能リスト更新コマンドです。
        /// </summary>
        public ICommand UpdateDataResolutionListCommand
        {
            get
            {
                if (onUpdateDataResolutionListCommand_ == null)
                {
                    onUpdateDataResolutionListCommand_ = new DelegateCommand(UpdateDataResolutionList);
                }

                return onUpdateDataResolutionListCommand_;
            }
        }

        /// <summary>
        /// 設定確定コマンドです。
        /// </summary>
        private DelegateCommand onConfirmCommand_;

        /// <summary>
        /// 設定確定コマンドです。
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                if (onConfirmCommand_ == null)
                {
                    onConfirmCommand_ = new DelegateCommand(Confirm);
                }

                return onConfirmCommand_;
            }
        }

        /// <summary>
        /// 各条件が設定値として確定されたか。
        /// </summary>
        private bool isConfirmed_;

        /// <summary>
        /// グラフをクリアする必要があるか。
        /// </summary>
        private bool isClearGraph_;

        /// <summary>
        /// 確定する前の条件です。キャンセルされた場合は、この条件に戻ります。
        /// </summary>
        private MeasurementConditionViewItem confirmedCondition_;

        /// <summary>
        /// Gives Measurement a default object so bindings and IsLogging have a target before
        /// OnInitialize replaces it.
        /// </summary>
        public OscilloscopeSettingViewModel()
        {
            //プロパティ生成時にインスタンス化（デザイナ用）
            Measurement = new MeasurementSettingViewItem();
        }

        /// <summary>
        /// 初期化を行う。
        /// </summary>
        protected override void OnInitialize(object parameter)
        {
            // The parameter must be a MeasurementConditionViewItem. The input's device values are
            // saved in locals here because the Update* calls below may overwrite the properties,
            // and the channel checks need the old values.
            MeasurementConditionViewItem input = (MeasurementConditionViewItem)parameter;
            int maxSpeed = input.MaxSpeed;
            float ratedTorque = input.RatedTorque;
            int maxCurrent = input.MaxCurrent;
            // Keeps a reference to the input object, not a copy. IsChanged compares against it,
            // and Confirm writes the edits into it.
            confirmedCondition_ = input;

            // Every service lookup in this class is keyed by this connection.
            Connection = input.ConnectingDevice;
            MaxSpeed = maxSpeed;
            RatedTorque = ratedTorque;
            MaxCurrent = maxCurrent;
            UnitProvider = input.UnitProvider;
            // The channels must be copied before the trigger, because Trigger.Copy receives the
            // copied list.
            ChannelSettingList = CopyChannelListFrom(input.ChannelList);
            Measurement = input.Measurement.Copy();
            // Gives the measurement copy a back reference to this view model.
            Measurement.SettingVm = this;
            Trigger = input.Trigger.Copy(ChannelSettingList);
            // Limits the trigger delay range by the current measurement time, the same step
            // MeasurementSettingPropertyChanged performs when the time changes.
            Trigger.UpdateDelayTimeRange(Measurement.MeasurementTime.Value);
            Trigger.Target.ActualMeasuringTarget.UpdateTrrigerThresholdRange();

            Trigger.SettingVm = this; 
            // With a data file open, device queries are skipped and the values taken from the
            // input remain.
            if (IsFileOpen == false)
            {
                // Read before UpdateUnit replaces UnitProvider, so the channel checks receive the
                // previous unit's device value.
                int unitValue = UnitProvider.DeviceValue;
                //最高回転数をデバイスに確認
                UpdateUnit();
                // Each Update* call logs a ServiceException and keeps the input's value. A failed
                // torque query therefore makes IsSameRatedTorque compare a value with itself.
                UpdateMaxSpeed();
                UpdateRatedTorque();
                UpdateMaxCurrent();

                //接続しているデバイスの定格トルク値と前回保存した定格トルク値が相違するか確認する。
                bool IsSameRatedTorque = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).IsSameRatedTorque(ratedTorque, this.RatedTorque);

                //各チャンネル最高回転数、定格トルク、最大電流が入力条件と合わないか確認し候補を再構築
                foreach (ChannelSettingViewModel vm in ChannelSettingList)
                {
                    // Each channel is checked against the input's old max speed and max current,
                    // and against the torque comparison result. These checks receive Trigger and
                    // may adjust it.
                    vm.CheckSpeedValue(maxSpeed, unitValue, Trigger);
                    vm.CheckMaxCurrent(maxCurrent, Trigger);
                    vm.CheckTorqueValue(IsSameRatedTorque, Trigger);
                }
                //トリガーソース候補の再構築(CH4ComboBox)
                RemakeCH4Combo();
            }

            // 初期化が完了したことを記録
            isInitialized_ = true;
        }

        /// <summary>
        /// 設定が終了した際に呼ばれるメソッドです。
        /// </summary>
        protected override void OnUninitialize(object parameter)
        {
            // If Confirm never ran, both flags are still false and confirmedCondition_ holds the
            // untouched input.
            var e = new SettingEndEventArgs(confirmedCondition_, isConfirmed_, isClearGraph_);
            FireSettingEndEvent(e);
        }

        /// <summary>
        /// 閉じる事を試みた際に呼ばれるメソッドです。
        /// </summary>
        /// <returns>閉じる事をキャンセルする場合はfalse、それ以外の場合はtrue</returns>
        protected override bool OnClosing()
        {
            // With a device connection and unconfirmed edits, the user is asked before closing. OK
            // closes and discards the edits, and Cancel keeps the dialog open. isConfirmed_ is
            // cleared first either way.
            if (IsFileOpen == false && IsChanged() == true)
            {
                isConfirmed_ = false;
                string message = LanguageXmlSettings.getValue("oscSettingNotApplicableMessage");
                return ShowMessage(message, VPH_COMMON_DIALOGTITLE,
                                                    MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
            }

            // When no file is open or nothing changed, the base class decides whether to close.
            return base.OnClosing();
        }

        /// <summary>
        /// オシロのデータファイルが開かれた際に呼び出されるメソッドです。
        /// </summary>
        /// <param name="dropFile">ドラッグ＆ドロップ対象のファイルフルパス</param>
        protected override void OnDropFile(string dropFile)
        {
            //ファイルのチェック
            string message = OscilloscopeViewModel.CheckInputFile(dropFile);
            // A non-empty message means the file was rejected. It is shown and nothing is loaded.
            if (!string.IsNullOrEmpty(message))
            {
                ShowMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            List<string> outOfRangeList = new List<string>();
            try
            {
                // The wait cursor is reset on both the success path and the ServiceException path.
                Mouse.OverrideCursor = Cursors.Wait;
                //オシロデータが開かれた際の処理
                OpenOscFile(dropFile, ref outOfRangeList);
                Mouse.OverrideCursor = null;
            }
            catch (ServiceException exception)
            {
                Mouse.OverrideCursor = null;
                // Service errors carry a message key and arguments. The out-of-range summary below
                // is skipped.
                ShowErrorMessage(exception.MessageKey, exception.MessageArgs);
                return;
            }

            // Out-of-range entries collected while loading appear one per line in a single
            // warning. No warning is shown when there are none.
            StringBuilder sb = new StringBuilder();
            foreach (var data in outOfRangeList)
            {
                sb.AppendLine(data);
            }

            if (0 < sb.Length)
            {
                ShowMessage(MessageBoxButton.OK, MessageBoxImage.Exclamation,
                                                "oscMeasurementConditionOutOfRangeMessage", sb.ToString());
            }
        }

        /// <summary>
        /// A null array is rejected silently, and more than one file is rejected with a message.
        /// Exactly one file, or an empty array, passes.
        /// </summary>
        public override bool CheckInputFile(string[] dropFiles)
        {
            if (dropFiles == null)
            {
                return false;
            }

            if (1 < dropFiles.Length)
            {
                ShowMessage(LanguageXmlSettings.getValue("commonMultiFilesSelectingErrorMessage"), VPH_COMMON_DIALOGTITLE,
                                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            return true;
        }

        private void MeasurementSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the measurement time changes, the trigger delay maximum follows it.
            if (e.PropertyName == ViewModelBase.GetName<MeasurementTimeViewItem>(() => Measurement.MeasurementTime))
            {
                //遅延時間の最大値の更新。
                double max = Measurement.MeasurementTime.Value;
                Trigger.UpdateDelayTimeRange(max);
            }

        }

        /// <summary>
        /// The null check lets the dialog close when nothing has subscribed.
        /// </summary>
        private void FireSettingEndEvent(SettingEndEventArgs e)
        {
            if (SettingEnd != null)
            {
                SettingEnd(this, e);
            }
        }

        /// <summary>
        /// Shows the save dialog with a default name built from the current time and the log
        /// extension, in the format LOG_FILE_NAME_FORMAT. Returns whether the user confirmed.
        /// </summary>
        private bool SelectLogFile()
        {
            // Despite its name, this holds only the extension, which is used for the default file
            // name.
            string filter = CreateLogExtention();

            SelectSaveFileNotification notification = new SelectSaveFileNotification();
            notification.FileName = string.Format(LOG_FILE_NAME_FORMAT, DateTime.Now, filter);
            notification.Filter = CreateLogFileFilter();
            notification.RestoreDirectory = true;
            // Starts in the directory remembered from the previous choice, but only when the
            // setting is non-empty.
            string setting = Settings.GetValue("currentdirectory") as string;
            if (!string.IsNullOrEmpty(setting))
            {
                notification.InitialDirectory = setting;
            }

            // Choosing an existing file gives no overwrite prompt.
            notification.OverwritePrompt = false;

            // Confirmed is read right after Raise, so this code relies on the handler finishing
            // the dialog before Raise returns.
            saveFileRequest_.Raise(notification);

            if (notification.Confirmed)
            {
                Measurement.LogFilePath = notification.FileName;
                string fullpath = notification.FileName;
                string directory = System.IO.Path.GetDirectoryName(fullpath);
                // Remembers the chosen directory for the next dialog and any other reader of
                // "currentdirectory".
                Settings.SetValue("currentdirectory", directory, false);
            }

            return notification.Confirmed;
        }

        /// <summary>
        /// Refreshes the resolution list. In extended IO mode, if index 0 is selected, it warns and
        /// forces entry 1, which requires the list to hold at least two entries.
        /// </summary>
        private void UpdateDataResolutionList()
        {
            Measurement.UpdateDataResolutionList();

            //拡張モードで表示単位がV/tの場合は、データ分解能がx1or2で拡張モードしか選択できないため1に設定する
            if (IOextVisibility == Visibility.Visible)
            {
                if (Measurement.DataResolutionIndex == 0 && Measurement.DataResolutionIndex == 0)
                {
                    ShowTaskModalMessage(LanguageXmlSettings.getValue("oscSettingExpansionFail"), VPH_COMMON_DIALOGTITLE,
                                                            MessageBoxButton.OK, MessageBoxImage.Hand);
                    Measurement.DataResolution = Measurement.DataResolutionList[1];
                    Measurement.UpdateDataResolution();
                }
            }
        }

        /// <summary>
        /// 設定を反映します。
        /// </summary>
        private void Confirm()
        {
            // With a data file open, all device checks and the clear-graph prompt are skipped, and
            // the edits are applied directly.
            if (IsFileOpen == false)
            {
                string measureTarget = CheckSupportedMeasuringTarget(Connection, ChannelSettingList);
                //拡張IO
                if (ChannelSettingList[3].CH4IOEnable == true)
                {
                    // CH4 expansion support is checked only when CH4IOEnable is set. When both
                    // messages exist they are joined with "\r\r\n"; otherwise whichever exists is
                    // used.
                    string addIO = CheckSupportedAddIO(Connection, ChannelSettingList);

                    if (!string.IsNullOrEmpty(measureTarget))
                    {
                        if (!string.IsNullOrEmpty(addIO))
                        {
                            measureTarget += "\r\r\n" + addIO;
                        }
                    }
                    else if (!string.IsNullOrEmpty(addIO))
                    {
                        measureTarget = addIO;
                    }
                }

                // Unsupported targets block confirmation only while the USB connection is open.
                // Switching to tab 3 rebuilds the CH4 combo, and the dialog stays open with the
                // error shown.
                if (!string.IsNullOrEmpty(measureTarget) && Usb.GetUsbObjet().IsOpen)
                {
                    oscChSettingTabIndex = 3;
                    ShowErrorMessageText(measureTarget);
                    return;
                }

                // 条件をJudgementに送る。場合によってはグラフをクリアをいう命令が送られる
                if (IsChanged() == true && ExistsGraph == true)
                {
                    // The variable is reused here for the confirmation prompt text.
                    measureTarget = LanguageXmlSettings.getValue("oscSettingChangeMessage");
                    // Cancelling leaves the dialog open with nothing copied and no flags set.
                    if (ShowMessage(measureTarget, VPH_COMMON_DIALOGTITLE,
                                    MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                    {
                        return;
                    }

                    // The graph is cleared only when settings changed, a graph exists and the user
                    // agreed.
                    isClearGraph_ = true;
                }
            }

            isConfirmed_ = true;

            // Channels are copied into the input object. Measurement is handed over by reference,
            // not copied. The trigger is copied with CopyFrom.
            confirmedCondition_.CopyChannelListFrom(ChannelSettingList);
            confirmedCondition_.Measurement = Measurement;
            confirmedCondition_.Trigger.CopyFrom(Trigger);
            // Goes through the setter, so leaving tab 4 with a valid trigger refreshes
            // preCH4Target first.
            oscChSettingTabIndex = 0;

            OnClose(null);
        }

        /// <summary>
        /// ログ保存用ファイルフィルタで使用する拡張子を作成します。
        /// </summary>
        /// <returns>ファイルフィルタで使用する拡張子</returns>
        private static string CreateLogExtention()
        {
            // Looks up the oscilloscope-log extension for the driver series stored in the global
            // variables.
            ResourceUtility.FileType fileType = ResourceUtility.FileType.DAT_OscilloscopeLog;
            return ResourceUtility.GetExtension(GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey),
                                                ResourceUtility.FUNCTION_ALL, fileType, ResourceUtility.MOTORCLS_ALL, string.Empty, true);
        }

        /// <summary>
        /// コピーを作成します。
        /// </summary>
        /// <returns>チャンネル設定ViewModelリストのコピー</returns>
        private List<ChannelSettingViewModel> CopyChannelListFrom(List<ChannelSettingViewModel> channelList)
        {
            // Each channel is copied with this view model passed to Copy, keeping the original
            // order. An empty input gives an empty list.
            List<ChannelSettingViewModel> copyList = new List<ChannelSettingViewModel>();
            foreach (var channel in channelList)
            {
                ChannelSettingViewModel newChannel = channel.Copy(this);
                copyList.Add(newChannel);
            }

            return copyList;
        }

        /// <summary>
        /// 初期値から設定を変更したかを取得る。
        /// </summary>
        /// <returns>初期値から設定を変更した場合はtrue、初期値から設定を変更していない場合はfalse</returns>
        private bool IsChanged()
        {
            // Channels are compared by index, so confirmedCondition_.ChannelList must hold at
            // least as many entries. For the last channel only, the selectedIndexCh entries and
            // selectedIndex are also compared directly. If every channel matches, the measurement
            // and trigger comparisons decide the result.
            for (int i = 0; i < ChannelSettingList.Count; i++)
            {
                if (ChannelSettingList[i].Equals(confirmedCondition_.ChannelList[i]) == false)
                {
                    return true;
                }

                if (i == (ChannelSettingList.Count - 1))
                {
                    for (int j = 0; j < ChannelSettingList[i].selectedIndexCh.Length; j++)
                    {
                        if (ChannelSettingList[i].selectedIndexCh[j] != confirmedCondition_.ChannelList[i].selectedIndexCh[j])
                        {
                            return true;
                        }
                    }

                    if (ChannelSettingList[i].selectedIndex != confirmedCondition_.ChannelList[i].selectedIndex)
                    {
                        return true;
                    }
                }
            }

            return Measurement.Equals(confirmedCondition_.Measurement) == false
                || Trigger.Equals(confirmedCondition_.Trigger) == false;
        }

        /// <summary>
        /// オシロデータが開かれた際の処理
        /// </summary>
        private void OpenOscFile(string filePath, ref List<string> outOfRangeList)
        {
            //ファイルの情報取得
            var oscData = ServiceFactory.Instance.GetService<IOscilloscopeService>(this.Connection).ReadConditionFromOscilloDataFile(filePath);
            // The file's conditions are applied in this order: measurement, then channels, then
            // trigger. The trigger comes last because it receives the channel list just updated.
            Service.IOData.Oscilloscope.OscilloscopeData data = oscData.OscData;
            Service.IOData.Oscilloscope.MeasurementCondition condition = data.Condition;
            Measurement.UpdateFromInputData(condition, ref outOfRangeList);
            int ch4sel = 0;
            //IO拡張の場合
            if (data.IOChannels.Count != 0)
            {
                //IO拡張
                ChannelSettingList[3].IsIOExpansion = true;
                // A non-empty IOChannels list marks CH4 as IO expansion. The CH4 selection is then
                // read from the first Channel4sel entry, which must exist.
                ch4sel = data.Channel4sel[0].No;
            }
            else
            {
                //外部入力時にCH4の設定画面が開いて他画面ができなくなるのを防ぐ
                if (oscChSettingTabIndex > 3)
                { 
                    // Without IO expansion, a tab index above 3 is pulled back to 3 through the
                    // setter, so the CH4 page does not stay open.
                    oscChSettingTabIndex = 3;
                }
                ChannelSettingList[3].IsIOExpansion = false;
            }
            UpdateChannelDataFromInputData(data.MeasurementResult, data.Channels, data.IOChannels, ch4sel, ref outOfRangeList);
            Trigger.UpdateFromInputData(data, ChannelSettingList, ref outOfRangeList);
        }

        /// <summary>
        /// チャンネル情報の記録を行う。
        /// </summary>
        private void UpdateChannelDataFromInputData(Service.IOData.Oscilloscope.MeasurementResult condition,
                                                    List<Service.IOData.Oscilloscope.Channel> channels,
                                                    List<Service.IOData.Oscilloscope.IOChannel> IOchannels,
                                                    int Channel4sel,
                                                    ref List<string> outOfRangeList)
        {
            // Input channels are numbered from 1 and Ids from 0. For example, Id 0 matches No 1.
            // If there is no match, Find returns null and that null is passed on.
            foreach (ChannelSettingViewModel channel in ChannelSettingList)
            {
                Service.IOData.Oscilloscope.Channel inputData = channels.Find(c => { return c.No == channel.Id + 1; });
                channel.UpdateFromInputData(condition, inputData, ref outOfRangeList);

                if (channel.IsIOExpansion == true)
                {
                    // Eight IO channels are expected. Entries 0 to 3 are matched against target
                    // list 0 and entries 4 to 7 against list 1. An entry with no match keeps index
                    // 0.
                    int[] indexCh = new int[8];
                    for (var i = 0; i < 8; i++)
                    {
                        // Keeps the text after the first ':'. Without a ':', IndexOf returns -1,
                        // so the start is 0 and the whole name is kept.
                        string IOname = IOchannels[i].MeasuringTargetName.Substring(IOchannels[i].MeasuringTargetName.IndexOf(":") + 1);
                        int listNum = 0;
                        if (i > 3)
                        {
                            listNum = 1;
                        }

                        for (int j = 0; j < ChannelSettingList[3].MeasuringTargetList[listNum].TargetList.Count; j++)
                        {
                            string listValCaption = ChannelSettingList[3].MeasuringTargetList[listNum].TargetList[j].Caption;
                            // Keeps the caption text after the first '(' and removes every ')'.
                            // For example, "Name(ABC)" becomes "ABC".
                            listValCaption = listValCaption.Substring(listValCaption.IndexOf("(") + 1).Replace(")", "");
                            if (IOname == listValCaption)
                            {
                                indexCh[i] = j;
                                break;
                            }
                        }
                    }

                    channel.UpdateIOFromInputData(Channel4sel, indexCh);
                }
            }
        }

        /// <summary>
        /// トリガーソースのコンボボックスを再構築する(CH4の設定に反映)
        /// </summary>
        private void RemakeCH4Combo()
        {
            // Rebuilds each CH4 trigger-source caption as its prefix plus the caption of the
            // target currently chosen for that entry. The new List holds the same item objects, so
            // the captions are changed on the shared items.
            string combocaption;
            // This references the channel's array directly, not a copy.
            int[] preMTIndexList = ChannelSettingList[3].selectedIndexCh;
                                                                                    //各測定対象のコンボボックスのインデックス
            List<MeasuringTargetViewItem> preCH4comboCaption = new List<MeasuringTargetViewItem>(ChannelSettingList[3].CH4MeasuringTargetList);
                                                                                    //トリガーソースのコンボボックスアイテム

            ChannelSettingList[3].indexChangeCheckflag = true;     //indexの書き換えでviewmodelのchangecheckが起動させないためのフラグ
            // IO拡張かどうかで分岐
            if (ChannelSettingList[3].CH4MeasuringTargetList[0].Caption.Contains(":"))
            {
                //IO拡張の場合
                for(var i = 0; i < preMTIndexList.Length; i++)
                {
                    // IO-expansion captions contain ':'. The prefix keeps "CH" plus two
                    // characters. For example, "XCH1:old" gives IndexOf 1, pos 5 and prefix
                    // "XCH1:". A prefix containing "INPUT" takes its target from list 0, and any
                    // other prefix from list 1.
                    int pos = preCH4comboCaption[i].Caption.IndexOf("CH") + 4;         //"※CH1: で※文字数"
                    combocaption = preCH4comboCaption[i].Caption.Substring(0, pos);
                    if(combocaption.Contains("INPUT"))
                    {
                        combocaption += ChannelSettingList[3].MeasuringTargetList[0].TargetList[preMTIndexList[i]].Caption;
                    }
                    else
                    {
                        combocaption += ChannelSettingList[3].MeasuringTargetList[1].TargetList[preMTIndexList[i]].Caption;
                   }
                    preCH4comboCaption[i].Caption = combocaption;
                }
            }
            else
            {
                for(var i = 0; i < preMTIndexList.Length; i++)
                {
                    // Non-IO captions keep "CH" plus one digit, and ':' is appended. For example,
                    // "ACH2)" becomes "ACH2:".
                    int pos = preCH4comboCaption[i].Caption.IndexOf("CH") + 3;         //"トリガーソース(※CH1)"の場合"※CH1"
                    combocaption = preCH4comboCaption[i].Caption.Substring(0, pos) + ":";
                    if (combocaption.Contains("INPUT"))
                    {
                        combocaption += ChannelSettingList[3].MeasuringTargetList[0].TargetList[preMTIndexList[i]].Caption;
                    }
                    else
                    {
                        combocaption += ChannelSettingList[3].MeasuringTargetList[1].TargetList[preMTIndexList[i]].Caption;
                    }
                    preCH4comboCaption[i].Caption = combocaption;
                }
            }
            // The old list is cleared before the replacement is assigned. The replacement is a
            // separate List, so it is unaffected.
            ChannelSettingList[3].CH4MeasuringTargetList.Clear();
            ChannelSettingList[3].CH4MeasuringTargetList = preCH4comboCaption;

            //IO拡張モードでコンボの中身がすり替わったときにテキストだけ変わるのを防ぐ
            if (!ChannelSettingList[3].IsIOExpansion)
            {
                // Outside IO expansion, the selection is not re-pushed and preCH4Target is left as
                // is.
                return;
            }

            // On the first run, preCH4Target is seeded with the current caption, so the comparison
            // below takes the else branch.
            if(preCH4Target == "")
            {
                preCH4Target = preCH4comboCaption[ChannelSettingList[3].selectedIndex].Caption;
            }

            // Setting the selection to null and back forces the displayed text to refresh after
            // the item's caption changed. preCH4Target then records the new caption.
            if (preCH4Target != preCH4comboCaption[ChannelSettingList[3].selectedIndex].Caption)
            {
                var combovalue = preCH4comboCaption[ChannelSettingList[3].selectedIndex];
                ChannelSettingList[3].CH4MeasuringTarget = null;
                ChannelSettingList[3].CH4MeasuringTarget = combovalue;
                preCH4Target = preCH4comboCaption[ChannelSettingList[3].selectedIndex].Caption;
            }
            else
            {
                var combovalue = preCH4comboCaption[ChannelSettingList[3].selectedIndex];
                // The same re-push, but with IsObstruction set. Any ToTriggerInValid call made
                // during the reassignment returns without warning or disabling the trigger.
                IsObstruction = true;
                ChannelSettingList[3].CH4MeasuringTarget = null;
                ChannelSettingList[3].CH4MeasuringTarget = combovalue;
                IsObstruction = false;
                preCH4Target = preCH4comboCaption[ChannelSettingList[3].selectedIndex].Caption;
            }
        }

        /// <summary>
        /// プリCH4トリガターゲットの設定
        /// </summary>
        private string preCH4Target = "";

        /// <summary>
        /// 設定に不備がありその場を動かれた時を防ぐ為のフラグ
        /// </summary>
        private bool IsObstruction;
        /// <summary>
        /// Rebuilds the caption for the selected CH4 entry into preCH4Target. Positions below 4
        /// take their target from list 0 and the rest from list 1, using the prefix length rule
        /// from RemakeCH4Combo.
        /// </summary>
        private void RegetpreCH4Taget()
        {
            int pos = 3;     
            int listPos = ChannelSettingList[3].selectedIndex;
            int valuePos = ChannelSettingList[3].selectedIndexCh[listPos];

            if (ChannelSettingList[3].CH4MeasuringTargetList[0].Caption.Contains(":"))
            {
                pos = 4;
            }
            pos = ChannelSettingList[3].CH4MeasuringTargetList[listPos].Caption.IndexOf("CH") + pos;
            string combocaption = ChannelSettingList[3].CH4MeasuringTargetList[listPos].Caption.Substring(0, pos);

            if (listPos < 4)
            {
                preCH4Target = combocaption + ChannelSettingList[3].MeasuringTargetList[0].TargetList[valuePos].Caption;
            }
            else
            {
                preCH4Target = combocaption + ChannelSettingList[3].MeasuringTargetList[1].TargetList[valuePos].Caption;
            }
        }

        /// <summary>
        /// 接続デバイスの最高回転数を取得し設定します。
        /// </summary>
        public void UpdateMaxSpeed()
        {
            // A ServiceException is logged as information under LOG_EVENT_ID and MaxSpeed keeps
            // its previous value. UpdateRatedTorque and UpdateMaxCurrent follow the same pattern.
            IOscilloscopeService service = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection);
            try
            {
                MaxSpeed = service.RecieveMaxSpeed();
            }
            catch (ServiceException exception)
            {
                Logger.InformationException(LOG_EVENT_ID, exception);
            }
        }

        /// <summary>
        /// 接続デバイスの定格トルクを取得し設定します。
        /// </summary>
        public void UpdateRatedTorque()
        {
            IOscilloscopeService service = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection);
            try
            {
                RatedTorque = service.RecieveRatedTorque();
            }
            catch (ServiceException exception)
            {
                Logger.InformationException(LOG_EVENT_ID, exception);
            }
        }

        /// <summary>
        /// 接続デバイスの最大電流を取得し設定します。
        /// </summary>
        public void UpdateMaxCurrent()
        {
            IOscilloscopeService service = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection);
            try
            {
                MaxCurrent = service.RecieveMaxCurrent();
            }
            catch (ServiceException exception)
            {
                Logger.InformationException(LOG_EVENT_ID, exception);
            }
        }

        /// <summary>
        /// 接続デバイスの単位を取得し設定します。
        /// </summary>
        public void UpdateUnit()
        {
            // Replaces UnitProvider with the common unit for the current connection. OnInitialize
            // calls this before any channel check.
            UnitProvider = MeasurementConditionViewItem.ProvideCommonUnit(Connection);
        }

        /// <summary>
        /// 各チャンネルに単位を反映します。
        /// </summary>
        public void ReflectUnit()
        {
            // Asks every channel to refresh its unit.
            foreach (ChannelSettingViewModel channel in ChannelSettingList)
            {
                channel.UpdateUnit();
            }
        }

        /// <summary>
        /// トリガを無効にします。
        /// </summary>
        public void ToTriggerInValid()
        {
            // Does nothing before OnInitialize completes, when the trigger is already invalid, or
            // while RemakeCH4Combo has IsObstruction set. Otherwise it warns once and disables the
            // trigger.
            if (!isInitialized_ || !Trigger.IsValid || IsObstruction)
            {
                return;
            }

            ShowMessage(MessageBoxButton.OK, MessageBoxImage.Exclamation, "oscTriggerValidWarning");
            Trigger.IsValid = false;
        }

        /// <summary>
        /// 拡張IO以外の測定対象をサポートしているか。
        /// </summary>
        public static string CheckSupportedMeasuringTarget(ConnectingDevice connectingDevice, List<ChannelSettingViewModel> channelList)
        {
            // Each channel whose actual target is unsupported by the device adds its caption on
            // its own line. The list is wrapped in a localized message. An empty string means
            // every target is supported.
            StringBuilder measuringTargets = new StringBuilder();
            foreach (var channel in channelList)
            {
                MeasuringTargetViewItem measuringTarget = channel.ActualMeasuringTarget;
                if (measuringTarget.IsSupported(connectingDevice) == false)
                {
                    measuringTargets.AppendLine(measuringTarget.Caption);
                }
            }

            if (measuringTargets.Length <= 0)
            {
                return string.Empty;
            }

            return string.Format(LanguageXmlSettings.getValue("oscNotSupportedMeasuringTarget"), measuringTargets.ToString());
        }

        public static string CheckSupportedAddIO(ConnectingDevice connectingDevice, List<ChannelSettingViewModel> channelList)
        {
            StringBuilder measuringTargets = new StringBuilder();
            
            //IO拡張チェック
            if (channelList[3].IsIOExpansion == true
                        && !channelList[3].ActualMeasuringTarget.IsAddIOSupported(connectingDevice))
            {
                // Only channel 3 is checked. The message appears only when it is in IO expansion
                // and the device lacks support for it.
                return LanguageXmlSettings.getValue("oscNotSupportedIOExpansion");
            }

            return string.Empty;
        }
    }
}
