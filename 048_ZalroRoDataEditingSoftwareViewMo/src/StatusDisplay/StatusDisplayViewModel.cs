/*
 * Drives the status display window as one shared instance that owns five group view models and
 * keeps them current. OnInitialize needs Connection to be available. It builds the status and unit
 * providers, restores saved user choices, configures each group, reads the initial statuses, and
 * then starts a timer that refreshes the status or alarm group. Reconnection events re-apply
 * statuses, and a change in encoder or motor support is announced to the user. A lock-guarded
 * connecting flag gates polling and commands, while isErrorReported_ keeps dialogs from stacking.
 * OnUninitialize saves the user choices, detaches the handler, stops the timer and clears the
 * shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels.Properties;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using Unit = ZalroRo.Service.UnitSystem.Unit;

namespace ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay
{
    public class StatusDisplayViewModel : ViewModelBase
    {
        /// <summary>
        /// The event id used when logging a service failure during the initial status read.
        /// </summary>
        private const int LOG_EVENT_ID = 101010502;

        /// <summary>
        /// The single shared instance, handed out by CreateInstance and reset by ClearInstance
        /// during uninitialization.
        /// </summary>
        private static StatusDisplayViewModel instance_;
        private StatusGroupViewModel statusGroup_ = new StatusGroupViewModel();
        private StatusGroupViewModel alarmGroup_ = new StatusGroupViewModel();
        private StatusGroupViewModel deviceGroup_ = new StatusGroupViewModel();
        private StatusGroupViewModel encoderGroup_ = new StatusGroupViewModel();
        private StatusGroupViewModel motorGroup_ = new StatusGroupViewModel();
        private StatusGroupViewModel selectedGroup_;
        private StatusDisplayRestoreInfo restoreInfo_;
        /// <summary>
        /// Starts true. It is cleared by ConnectionError and set again only through
        /// SwitchToConnect. It is always read and written under lockObject_ through
        /// ExclusiveExecute.
        /// </summary>
        private bool isConnecting_ = true;
        private DispatcherTimer updateTimer_;
        private ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.StatusDisplay settings_;
        private StatusProvider statusProvider_;
        private UnitProvider unitProvider_;
        /// <summary>
        /// The last known encoder and motor support state. RecieveInitStatus sets the baseline, and
        /// the list-taking ReflectEncoder and ReflectMotor compare against it to detect a change
        /// worth announcing.
        /// </summary>
        private bool isSupportedEncoderInfo_ = true;
        private bool isSupportedMotorInfo_ = true;
        /// <summary>
        /// True while a dialog opened through either ShowMessage overload is open. Other paths
        /// check it so they do not stack a second message.
        /// </summary>
        private bool isErrorReported_;
        /// <summary>
        /// Set once a connection error has gone through ConnectionError's reporting path. A later
        /// error whose args are already marked reported is then not shown again.
        /// </summary>
        private bool isInitErrorReported_;

        /// <summary>
        /// The latest encoder and motor status lists, kept so the parameterless ReflectEncoder and
        /// ReflectMotor can reapply them after a notice dialog.
        /// </summary>
        private List<DeviceStatus> encoderStatusList_;
        private List<DeviceStatus> motorStatusList_;

        /// <summary>
        /// All five groups, filled by the constructor and scanned by HasClearTarget.
        /// </summary>
        private List<StatusGroupViewModel> groupList_ = new List<StatusGroupViewModel>();

        public StatusGroupViewModel StatusGroup
        {
            get
            {
                return statusGroup_;
            }
        }

        public StatusGroupViewModel AlarmGroup
        {
            get
            {
                return alarmGroup_;
            }
        }

        public StatusGroupViewModel DeviceGroup
        {
            get
            {
                return deviceGroup_;
            }
        }

        public StatusGroupViewModel EncoderGroup
        {
            get
            {
                return encoderGroup_;
            }
        }

        public bool IsMonitoringEncoder { private get; set; }

        public StatusGroupViewModel MotorGroup
        {
            get
            {
                return motorGroup_;
            }
        }

        public bool IsMonitoringMotor { private get; set; }

        public StatusGroupViewModel SelectedGroup
        {
            get
            {
                return selectedGroup_;
            }
            set
            {
                selectedGroup_ = value;
                RaisePropertyChanged(() => SelectedGroup);
                // Whether the clear command can run depends on the selected group, so it is
                // re-evaluated on every selection change.
                ReflectCanClearStatus();
            }
        }

        public StatusDisplayRestoreInfo RestoreInfo
        {
            get
            {
                return restoreInfo_;
            }
        }

        /// <summary>
        /// True when any group offers a clear action (a non-empty confirm message) and is being
        /// monitored. This class raises its change notice only near the end of OnInitialize.
        /// </summary>
        public bool HasClearTarget
        {
            get
            {
                foreach (StatusGroupViewModel group in groupList_)
                {
                    if (!string.IsNullOrEmpty(group.ClearConfirmMessage) && group.IsMonitoring)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Private, so instances come only through CreateInstance.
        /// </summary>
        private StatusDisplayViewModel()
        {
            groupList_.Add(statusGroup_);
            groupList_.Add(alarmGroup_);
            groupList_.Add(encoderGroup_);
            groupList_.Add(deviceGroup_);
            groupList_.Add(motorGroup_);
        }

        protected override void OnInitialize(object parameter)
        {
            base.OnInitialize(parameter);

            // Connectionが有効になってからでなければ取得できない
            statusProvider_ = new StatusProvider(Connection);
            // settings_ is read from the provider after Initialize. It supplies the group layout
            // used by SetGroups and the timer interval.
            statusProvider_.Initialize();
            settings_ = statusProvider_.Setting;

            IProvideUnitService unitService = ServiceFactory.Instance.GetService<IProvideUnitService>(Connection);

            // A fallback unit built from the application's global display unit and precision. It
            // is kept when receiving the device unit fails with a connection error; any other
            // service error propagates out of OnInitialize.
            Unit commonUnit = ProvideCommonUnit();
            try
            {
                commonUnit = unitService.RecieveUnit();
            }
            catch (ServiceException e)
            {
                if (!e.IsConnectionError)
                {
                    throw;
                }
            }

            // A single UnitProvider is created here and handed to every group in SetGroup.
            unitProvider_ = new UnitProvider(commonUnit);

            // ユーザ設定情報の復元
            StatusDisplayRestoreInfo restoreInfo = SearchRestoreInfo();

            //メンバ初期化
            SetGroups(restoreInfo);

            // The initial statuses are read only after SetGroups has given each group its
            // connection and providers.
            RecieveInitStatus();

            updateTimer_ = new DispatcherTimer();
            updateTimer_.Tick += UpdateTimer_Tick;
            // The interval is in milliseconds, taken from the display settings.
            updateTimer_.Interval = new TimeSpan(0,0,0,0,settings_.DisplaySetting.TimerInterval);
            updateTimer_.Start();

            // Subscribed here and removed in OnUninitialize. Without the removal, the connection
            // service would keep calling OnReconnected on a closed view model.
            ServiceFactory.Instance.DeviceConnectService.Connected += OnReconnected;
            
            RaisePropertyChanged(() => HasClearTarget);

            // 初期画面の描画直前にステータスグループ（ステータス表示）を選択状態にする
            SelectedGroup = StatusGroup;
            // Monitoring the status group makes each timer tick refresh it instead of the alarm
            // group.
            StatusGroup.IsMonitoring = true;
        }

        protected override void OnUninitialize(object parameter)
        {
            // ユーザ設定情報の保存
            BackupSetting();

            // Only the status and alarm groups are uninitialized here.
            StatusGroup.Uninitialize(null);
            AlarmGroup.Uninitialize(null);

            ServiceFactory.Instance.DeviceConnectService.Connected -= OnReconnected;

            updateTimer_.Stop();

            // After this, the next CreateInstance builds a fresh view model.
            ClearInstance();
        }

        /// <summary>
        /// 通信エラー発生時のイベントハンドラ
        /// </summary>
        public void ConnectionError(object sender, ConnectionErrorEventArgs args)
        {
            // Only the first error while connected is handled. Later errors are ignored until
            // SwitchToConnect restores the flag.
            if (!IsConnecting())
            {
                return;
            }

            SwitchToDisconnect();

            // 初期状態でのステータス自動通知の通信エラーは1度だけ報告する。
            // また、他の通信エラーによるエラー報告がされている場合には処理しない
            if (args.IsReported && isInitErrorReported_)
            {
                return;
            }
            // Reaching this line means the args were not yet marked reported or no error has been
            // reported through here before. For example, a first error whose args already have
            // IsReported set is still shown once, because isInitErrorReported_ was false.
            args.IsReported = true;
            isInitErrorReported_ = true;

            // The dialog is posted to the UI context. The isErrorReported_ check runs when the
            // posted action executes, not when the error arrives.
            AsyncExecute(() =>
            {
                // 既に他の通信エラー表示中の場合は何もしない
                if (isErrorReported_)
                {
                    return;
                }
                ShowMessage(() => { ShowErrorMessage(args.Exception.MessageKey, args.Exception.MessageArgs); });
            });
        }

        /// <summary>
        /// Polls only while connected. The status group takes precedence over the alarm group, so
        /// at most one group refreshes per tick; the other groups are never refreshed by the timer.
        /// </summary>
        private void UpdateTimer_Tick(object sender, EventArgs args)
        {
           if (!IsConnecting())
           {
               return;
           }

           if (StatusGroup.IsMonitoring)
           {
                StatusGroup.Reflect();
                return;
            }

            if (AlarmGroup.IsMonitoring)
            {
               AlarmGroup.Reflect();
            }
        }

        /// <summary>
        /// Runs on each Connected event from the connection service. Statuses come from the event
        /// args, except the status support flags, which are requested again. Encoder and motor go
        /// through the change-detecting overloads so a support change is announced. The connecting
        /// flag is not touched here.
        /// </summary>
        private void OnReconnected(object sender, ConnectedEventArgs e)
        {
            // 初期化処理はViewModel側で実装されているので最小限の処理だけしておく
            Dictionary<string, bool> flagDic = statusProvider_.RecieveSupportFlagsForStatus();
            StatusGroup.Reflect(flagDic);

            DeviceGroup.Reflect(e.DeviceStatusList);

            ReflectEncoder(e.EncoderStatusList);
            ReflectMotor(e.MotorStatusList);
        }

        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="existsInstance">インスタンスが存在するか trueであれば存在する</param>
        public static StatusDisplayViewModel CreateInstance(out bool existsInstance)
        {
            // existsInstance tells the caller whether it received the already existing view model
            // (true) or a newly constructed one (false).
            existsInstance = false;
            if (instance_ != null)
            {
                existsInstance = true;
            }
            else
            {
                instance_ = new StatusDisplayViewModel();
                existsInstance = false;
            }
            return instance_;
        }

        /// <summary>
        /// ステータス表示のインスタンスをクリアする
        /// </summary>
        public static void ClearInstance()
        {
            instance_ = null;
        }
        
        /// <summary>
        /// Reads the support flags, then the device, encoder and motor statuses, then the motor
        /// flags, in that order. A ServiceException is only logged, and the remaining steps are
        /// skipped. Groups not yet reached and the support baselines keep their previous values,
        /// which are true for support.
        /// </summary>
        private void RecieveInitStatus()
        {
            try
            {
                // 有効/無効仕向けフラグビットの通信
                var flagDic = statusProvider_.RecieveSupportFlagsForStatus();
                StatusGroup.Reflect(flagDic);

                // デバイス
                var deviceStatusList = statusProvider_.RecieveDeviceStatus();
                DeviceGroup.Reflect(deviceStatusList);

                // エンコーダ
                encoderStatusList_ = statusProvider_.RecieveEncoderStatus();
                EncoderGroup.Reflect(encoderStatusList_);
                // This is the baseline for later change detection in ReflectEncoder(List).
                isSupportedEncoderInfo_ = EncoderGroup.IsSupported;

                // モータ
                motorStatusList_ = statusProvider_.RecieveMotorStatus();
                MotorGroup.Reflect(motorStatusList_);
                isSupportedMotorInfo_ = MotorGroup.IsSupported;

                //モータタブのslider3判定
                Dictionary<string, bool> motorFlagDic = statusProvider_.RecieveSupportFlagsForMotor();
                // The motor group receives a second Reflect carrying motor-specific flags after
                // its status list.
                MotorGroup.Reflect(motorFlagDic);

            }
            catch (ServiceException e)
            {
                Logger.InformationException(LOG_EVENT_ID, e);
            }
        }
        
        /// <summary>
        /// Configures one view model per configured group that has items. Only the first such group
        /// is told to start monitoring. For example, with Status (0 items), Alarm (3) and Device
        /// (2), Alarm starts monitoring and Device does not.
        /// </summary>
        private void SetGroups(StatusDisplayRestoreInfo restoreInfo)
        {
            IMonitorStatusService monitorService = ServiceFactory.Instance.GetService<IMonitorStatusService>(Connection);
            IProvideUnitService unitService = ServiceFactory.Instance.GetService<IProvideUnitService>(Connection);

            bool startsMonitor = true;
            foreach (Group group in settings_.GroupList)
            {
                GroupTypes type = group.Type;
                // 設定でステータス項目が0個のグループは対象外
                if (group.ItemList.Count == 0)
                {
                    continue;
                }

                StatusGroupInitializeParameter initParam = new StatusGroupInitializeParameter()
                {
                    Group = group, StartsMonitor = startsMonitor, RestoreInfo = restoreInfo
                };
                SetGroup(initParam);

                // 起動時監視フラグ
                startsMonitor = false;
            }
        }

        /// <summary>
        /// The connection, a back-reference to this view model and the shared providers are
        /// assigned before Initialize. Initialize then receives the group settings, the start flag
        /// and the restore info.
        /// </summary>
        private void SetGroup(StatusGroupInitializeParameter initParam)
        {
            StatusGroupViewModel viewModel = GetGroup(initParam.Group.Type);
            viewModel.Connection = Connection;
            viewModel.DisplayVM = this;
            viewModel.StatusProvider = statusProvider_;
            viewModel.UnitProvider = unitProvider_;
            viewModel.Initialize(initParam);
        }
        
        /// <summary>
        /// Maps a configured group type to its fixed view model. Any other type gives null.
        /// </summary>
        private StatusGroupViewModel GetGroup(GroupTypes type)
        {
            switch (type)
            {
                case GroupTypes.Status:
                    return statusGroup_;
                case GroupTypes.Alarm:
                    return alarmGroup_;
                case GroupTypes.Device:
                    return deviceGroup_;
                case GroupTypes.Encoder:
                    return encoderGroup_;
                case GroupTypes.Motor:
                    return motorGroup_;
                default:
                    return null;
            }
        }

        private bool IsConnecting()
        {
            return ExclusiveExecute(() => isConnecting_);
        }

        /// <summary>
        /// 接続状態にする
        /// </summary>
        public void SwitchToConnect()
        {
            // This is the only path that turns polling and commands back on after ConnectionError.
            ExclusiveExecute(() => isConnecting_ = true);
        }

        private void SwitchToDisconnect()
        {
            ExclusiveExecute(() => isConnecting_ = false);
        }


        /// <summary>
        /// Builds a unit from the global common-precision and display-unit strings.
        /// GlobalVariableSet converts each string to its integer code.
        /// </summary>
        private Unit ProvideCommonUnit()
        {
            GlobalVariableSet globalValue = GlobalVariableSet.Instance;

            string unitSystem = globalValue.GetStringValue(ZalroRo.Application.Data.GlobalVariableSet.GlobalKeys.CommonPrecision);
            int precision = 0;
            globalValue.GetCommonPrecisionValue(unitSystem, out precision);

            string unitDivision = globalValue.GetStringValue(ZalroRo.Application.Data.GlobalVariableSet.GlobalKeys.DisplayUnit);
            int unit = 0;
            globalValue.GetCommonUnitValue(unitDivision, out unit);

            return new Unit(unit, precision);
        }

        /// <summary>
        /// Passes a new device unit value to the UnitProvider shared with every group. It is usable
        /// only after OnInitialize has created that provider.
        /// </summary>
        public void UpdateUnit(int unit)
        {
            unitProvider_.Update(unit);
        }

        /// <summary>
        /// Finds the saved entry for the current device key, or creates one. An existing entry is
        /// changed in place inside the settings list, so only a new entry needs adding before Save.
        /// </summary>
        private void BackupSetting()
        {
            // 復元情報を取得
            bool keyExists = true;
            StatusDisplayRestoreKey key = CreateRestoreKey();
            StatusDisplayRestoreInfo info = SearchRestoreInfo(key);
            if (info == null) 
            {
                info = new StatusDisplayRestoreInfo();
                info.Key = key;
                keyExists = false;
            }

            // 選択中グループ
            var selected = statusGroup_.SelectedGroup;
            // When no subgroup is selected, GroupNo keeps its saved value, or 0 for a new entry.
            if (selected != null)
            {
                info.GroupNo = selected.No; 
            }

            // ユーザ設定のステータス変更情報
            foreach (var sub in statusGroup_.SubGroupList)
            {
                StatusUserCustomViewModel user = sub as StatusUserCustomViewModel;
                if (user != null)
                {
                    info.UserCustomList = user.CreateRestoreInfo();
                }
            }

            Settings settings = Settings.Default;
            // The saved list can be null before the first entry is ever stored.
            if (!keyExists)
            {
                if (settings.StatusDisplayRestoreInfoList == null)
                {
                    settings.StatusDisplayRestoreInfoList = new List<StatusDisplayRestoreInfo>();
                }
                settings.StatusDisplayRestoreInfoList.Add(info);
            }

            settings.Save();
        }

        /// <summary>
        /// Stores the new list, then compares its support state with the last known one. If
        /// unchanged, it reapplies directly. If changed while a dialog is open, it updates
        /// silently. Otherwise it posts a notice that the encoder tab appears or disappears, and
        /// reapplies only after the notice call returns.
        /// </summary>
        private void ReflectEncoder(List<DeviceStatus> encoderStatusList)
        {
            encoderStatusList_ = encoderStatusList;

            // サポートフラグ変更検知
            bool isSupported = StatusInfoViewItemList.IsSupportedStatusList(encoderStatusList);
            if (isSupported == isSupportedEncoderInfo_)
            {
                ReflectEncoder();
                return;
            }

            // 通信変化検知
            isSupportedEncoderInfo_ = isSupported;

            // 他画面がステータス取得または初期化で
            // 通信エラー報告を出している場合は、先ず、
            // そのエラーを対処して貰いたいのでメッセージは表示しない。
            if (isErrorReported_)
            {
                ReflectEncoder();
                return;
            }

            AsyncExecute(() => {
                string messageKey = string.Empty;
                if (isSupported)
                {
                    messageKey = "statusViewVisibleEncoderTabMsg";
                }
                else
                {
                    messageKey = "statusViewInvisibleEncoderTabMsg";
                }
                ShowMessage(() => ShowMessage(MessageBoxButton.OK, MessageBoxImage.Asterisk, messageKey));

               ReflectEncoder();
            });
        }

        /// <summary>
        /// If the encoder group was being monitored but has no supported data, monitoring moves
        /// back to the status group.
        /// </summary>
        private void ReflectEncoder()
        {
            EncoderGroup.Reflect(encoderStatusList_);

            // エンコーダ情報が送信されてこない場合は、
            // エンコーダ情報を監視対象から除く
            if (EncoderGroup.IsMonitoring && !EncoderGroup.IsSupported)
            {
                StatusGroup.IsMonitoring = true;
            }
        }

        /// <summary>
        /// Follows the same flow as ReflectEncoder(List), using the motor statuses and the motor
        /// tab messages.
        /// </summary>
        private void ReflectMotor(List<DeviceStatus> motorStatusList)
        {
            motorStatusList_ = motorStatusList;

            // サポートフラグ変更検知
            bool isSupported = StatusInfoViewItemList.IsSupportedStatusList(motorStatusList);
            if (isSupported == isSupportedMotorInfo_)
            {
                ReflectMotor();
                return;
            }

            // 通信変化検知
            isSupportedMotorInfo_ = isSupported;

            // 他画面がステータス取得または初期化で
            // 通信エラー報告を出している場合は、先ず、
            // そのエラーを対処して貰いたいのでメッセージは表示しない。
            if (isErrorReported_)
            {
                ReflectMotor();
                return;
            }

            AsyncExecute(() => {
                string messageKey = string.Empty;
                if (isSupported)
                {
                    messageKey = "statusViewVisibleMotorTabMsg";
                }
                else
                {
                    messageKey = "statusViewInvisibleMotorTabMsg";
                }
                ShowMessage(() => ShowMessage(MessageBoxButton.OK, MessageBoxImage.Asterisk, messageKey));

                ReflectMotor();
            });
        }

        /// <summary>
        /// Moves monitoring back to the status group when the monitored motor group has no
        /// supported data.
        /// </summary>
        private void ReflectMotor()
        {
            MotorGroup.Reflect(motorStatusList_);

            // モータ情報が送信されてこない場合は、
            // モータ情報を監視対象から除く
            if (MotorGroup.IsMonitoring && !MotorGroup.IsSupported)
            {
                StatusGroup.IsMonitoring = true;
            }
        }

        /// <summary>
        /// Returns true when connected. Otherwise it shows the connection error, unless a dialog
        /// opened via ShowMessage is already open, and returns false either way.
        /// </summary>
        private bool CheckConnection()
        {
            if (IsConnecting())
            {
                return true;
            }

            // 通知中の場合は再度表示しないようにする
            if (isErrorReported_)
            {
                return false;
            }
            else
            {
                ShowMessage(() => { ShowConnectionErrorMessage(); });
                return false;
            }
        }

        #region clear status
        private DelegateCommand clearStatusCommand_;

        public ICommand ClearStatusCommand
        {
            get
            {
                if (clearStatusCommand_ == null)
                {
                    // Created lazily with CanClearStatus as its guard. ReflectCanClearStatus does
                    // nothing until this getter has run once.
                    clearStatusCommand_ = new DelegateCommand(ClearStatus, CanClearStatus);
                }
                return clearStatusCommand_;
            }
        }

        /// <summary>
        /// Confirms using the selected group's own message and clears only on OK. A
        /// ServiceException during the clear is shown as an error and not rethrown.
        /// </summary>
        private void ClearStatus()
        {
            if (!CheckConnection())
            {
                return;
            }

            if (ShowMessage(() => 
                    ShowMessage(selectedGroup_.ClearConfirmMessage, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Question)
            ) != MessageBoxResult.OK)
            {
                return;
            }

            try
            {
                selectedGroup_.ClearStatus();
            }
            catch (ServiceException e)
            {
                ShowMessage(() => { 
                    ShowErrorMessage(e.MessageKey); });
            }
        }

        private bool CanClearStatus()
        {
            return (SelectedGroup != null) && !string.IsNullOrEmpty(SelectedGroup.ClearConfirmMessage);
        }

        public void ReflectCanClearStatus()
        {
            if (clearStatusCommand_ != null)
            {
                clearStatusCommand_.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region clear alarm
        private DelegateCommand onClearAlarmInfoCommand_;

        public ICommand ClearAlarmInfoCommand
        {
            get
            {
                if (onClearAlarmInfoCommand_ == null)
                {
                    onClearAlarmInfoCommand_ = new DelegateCommand(ClearAlarmInfo);
                }
                return onClearAlarmInfoCommand_;
            }
        }

        /// <summary>
        /// Unlike the status clear, this command has no can-execute guard and uses a fixed
        /// confirmation text. It calls ClearAlarm on whichever group is selected.
        /// </summary>
        private void ClearAlarmInfo()
        {
            if (!CheckConnection())
            {
                return;
            }
            if (ShowMessage(() =>
                    ShowMessage(MessageBoxButton.OKCancel, MessageBoxImage.Question, "statusViewAlmWngClrearMsg")
            ) != MessageBoxResult.OK)
            {
                return;
            }

            try
            {
                selectedGroup_.ClearAlarm();
            }
            catch (ServiceException e)
            {
                ShowMessage(() => {
                    ShowErrorMessage(e.MessageKey); });
            }
        }
        #endregion
        
        /// <summary>
        /// Wraps a dialog so that isErrorReported_ is true while it is open. This lets
        /// ConnectionError, CheckConnection and the support-change notices skip showing another
        /// dialog.
        /// </summary>
        private void ShowMessage(Action showMessage)
        {
            isErrorReported_ = true;
            showMessage.Invoke();
            isErrorReported_ = false;
        }

        /// <summary>
        /// Works like the Action overload but returns the dialog result, which the OK/Cancel
        /// confirmations use.
        /// </summary>
        private MessageBoxResult ShowMessage(Func <MessageBoxResult> showMessage)
        {
            isErrorReported_ = true;
            MessageBoxResult result = showMessage.Invoke();
            isErrorReported_ = false;

            return result;
        }

        /// <summary>
        /// Returns the first saved entry whose key equals the given one by value. It returns null
        /// when no entry matches or no list has been saved yet.
        /// </summary>
        private StatusDisplayRestoreInfo SearchRestoreInfo(StatusDisplayRestoreKey key)
        {
            var infoList = Settings.Default.StatusDisplayRestoreInfoList;
            if (infoList == null)
            {
                return null;
            }
            return infoList.Find(r =>
            {
                return (r.Key == key);
            });
        }

        private StatusDisplayRestoreInfo SearchRestoreInfo()
        {
            StatusDisplayRestoreKey key = CreateRestoreKey();
            return SearchRestoreInfo(key);
        }

        /// <summary>
        /// Each field comes from the common configuration. A missing or non-string value gives null
        /// for that field.
        /// </summary>
        private StatusDisplayRestoreKey CreateRestoreKey()
        {
            StatusDisplayRestoreKey key = new StatusDisplayRestoreKey();
            key.DriverSeries = ZalroRo.Common.Config.Settings.GetValue("DeviceSeriesX") as string;
            key.DriverSubseries = ZalroRo.Common.Config.Settings.GetValue("DeviceSubSeriesX") as string;
            key.DriverProductClassification = ZalroRo.Common.Config.Settings.GetValue("DeviceFunctionX") as string;
            key.MotorProductClassification = ZalroRo.Common.Config.Settings.GetValue("MotorClassificationX") as string;

            return key;
        }
    }
}
