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
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest;
using OpenNewWindowNotification = ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification;
using NetworkTypes = ZalroRo.Application.Data.Files.MotorDeviceFile.Function.NetworkTypes;
using ZalroRo.DataEditingSoftware.ViewModels.MainToolbar;
using ZalroRo.DataEditingSoftware.ViewModels.SwitchLanguage;
using ZalroRo.Resource;
using ZalroRo.Service;
using ZalroRo.Service.DeviceConnection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;

namespace ZalroRo.DataEditingSoftware.ViewModels.SelectDevice
{
    /// <summary>
    /// [2-1]型式選択のビューモデルクラスです。
    /// </summary>
    public class SelectDeviceMotorViewModel : ViewModelBase
    {
        #region [定数]
        /// <summary>
        /// ログ記録時の固有ID。
        /// </summary>
        private const int LOG_EVENT_ID = 101020125;

        /// <summary>
        /// モータ情報XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_INFO_NODE = "device_motor_info";
        /// <summary>
        /// シリーズ(英語)XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_SERIES = "series_en";
        /// <summary>
        /// サブシリーズ(英語)XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_SUB_SERIES = "sub_series_en";
        /// <summary>
        /// 機能XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_FUNCTION = "function";
        /// <summary>
        /// 機能(英語)XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_FUNCTION_ENG = "function_en";
        /// <summary>
        /// シリーズバージョンXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_SERIES_VERSION = "series_version";
        /// <summary>
        /// 容量XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_CAPACITY = "capacity";
        /// <summary>
        /// 電圧XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_VOLTAGE = "voltage";
        /// <summary>
        /// 電源タイプXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_POWER_TYPE = "power_type";
        /// <summary>
        /// モータNoXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_NO = "motor_no";
        /// <summary>
        /// モータクラスXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_CLASSIFICATION = "classification";
        /// <summary>
        /// SJ番XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_SJ_NO = "sj_no";
        /// <summary>
        /// モータタイプXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_TYPE = "motor_type";
        /// <summary>
        /// エンコーダXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_ENCODER_VAL = "encoder_val";
        /// <summary>
        /// エンコーダ分解能XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_ENCODER_RESOLUTION = "encoder_resolution";
        /// <summary>
        /// エンコーダ入力方向XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_ENCODER_INPUT_DIRECTION = "encoder_input_direction";
        /// <summary>
        /// アブソ分解能XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_SCALE_RESOLUTION = "scale_resolution";
        /// <summary>
        /// スケールピッチXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_SCALE_PITCH = "scale_pitch";
        /// <summary>
        /// スケールピッチ1パルスあたりXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_SCALE_PITCH_PER_PULSE = "scale_pitch_per_pulse";
        /// <summary>
        /// スケール取り付け半径XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_SCALE_SET_RADIUS = "scale_set_radius";
        /// <summary>
        /// モータ最大速度XMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_MAX_SPEED = "motor_max_speed";
        /// <summary>
        /// 磁極位置センサXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_POLE_SENSOR = "pole_sensor";
        /// <summary>
        /// 磁極位置センサオフセットXMLノード。
        /// </summary>
        private const string XML_DEVICE_MOTOR_POLE_SENSOR_OFFSET = "pole_sensor_offset";

        /// <summary>
        /// 司令速度パラメータ番号アドレスホルダの配列。
        /// </summary>
        private int[] Speed = new int[] { 412, 415, 418, 421, 424, 427, 430, 433 };
        /// <summary>
        /// パルスパラメータのパラメータ番号アドレスホルダの配列。
        /// </summary>
        private int[] Pulse = new int[] { 472, 478, 484, 490, 496, 502, 508, 514 };
        /// <summary>
        /// NCパラメータのパラメータ番号アドレスホルダの配列。
        /// </summary>
        private int[] NC = new int[] { 523, 530, 537, 544, 551, 558, 565, 572 };
        /// <summary>
        /// SSCNETパラメータのパラメータ番号アドレスホルダの配列。
        /// </summary>
        private int[] SSCNET = new int[] { 825, 826, 835, 836, 845, 846, 855, 856, 865, 866, 875, 876, 885, 886, 895, 896 };
        #endregion

        #region [プライベート変数]
        /// <summary>
        /// メインツールバー表示要求。
        /// </summary>
        private InteractionRequest<OpenNewWindowNotification> openMainToolbarRequest_;
        /// <summary>
        /// モデルデータインポートウィンドウ表示要求。
        /// </summary>
        private InteractionRequest<OpenNewWindowNotification> openImportModelDataWindowRequest_;
        /// <summary>
        /// ファイル選択要求。
        /// </summary>
        private InteractionRequest<SelectOpenFileNotification> selectFileRequest_;

        /// <summary>
        /// 再起動時に指定するコマンドライン引数文字列。
        /// </summary>
        private string restartArguments_;

        /// <summary>
        /// 特殊モータモード有無。
        /// </summary>
        private bool isSpecialMotorMode_ = false;
        /// <summary>
        /// モデルデータインポートモード有無。
        /// </summary>
        private bool isModelDataImportMode_ = false;
        /// <summary>
        /// 外部ファイル操作クラス。
        /// </summary>
        private ManageXml manageXml_ = null;
        /// <summary>
        /// USB操作クラス。
        /// </summary>
        private Usb appUsb_ = null;
        /// <summary>
        /// 黒塗りのBitmap。
        /// </summary>
        private BitmapImage noImage_ = new BitmapImage(new Uri(@"pack://application:,,,/ZalroRo.Application.Windows;component/img/noImage.png"));

        #region [ドライバ情報]
        /// <summary>
        /// 選択されたドライバシリーズ。
        /// </summary>
        private DriverSeriesViewItem selectedDriverSeries_ = null;
        /// <summary>
        /// 選択されたドライバサブシリーズ。
        /// </summary>
        private DriverSubSeriesViewItem selectedDriverSubSeries_ = null;
        /// <summary>
        /// 選択されたドライバ機能。
        /// </summary>
        private DriverFunctionViewItem selectedDriverFunction_ = null;
        /// <summary>
        /// 選択された入力電源。
        /// </summary>
        private DriverPowerInputViewItem selectedDriverPowerInput_ = null;
        /// <summary>
        /// 選択された出力容量。
        /// </summary>
        private DriverOutputCapacityViewItem selectedDriverOutputCapacity_ = null;
        /// <summary>
        /// 選択された主電源。
        /// </summary>
        private DriverMainPowerViewItem selectedDriverMainPower_ = null;
        /// <summary>
        /// 選択されたドライバ情報。
        /// </summary>
        private IDriver selectedDriver_ = null;
        /// <summary>
        /// ドライバ外観画像表示部の画像。
        /// </summary>
        private BitmapSource driverImage_ = null;
        /// <summary>
        /// ドライバ外観画像ストリーム。
        /// </summary>
        private MemoryStream driverImageStream_ = null;
        #endregion

        #region [モータ情報]
        /// <summary>
        /// 選択されたモータ製品分類。
        /// </summary>
        private MotorProductClassificationViewItem selectedMotorProductClassification_ = null;
        /// <summary>
        /// 選択されたモータシリーズ。
        /// </summary>
        private MotorSeriesViewItem selectedMotorSeries_ = null;
        /// <summary>
        /// 選択されたモータ型式。
        /// </summary>
        private MotorModelViewItem selectedMotorModel_ = null;

        /// <summary>
        /// 決定したモータNo変数。
        /// </summary>
        private int decidedMotorNo_ = 0;
        /// <summary>
        /// モータ外観画像表示部の画像。
        /// </summary>
        private BitmapSource motorImage_ = null;
        /// <summary>
        /// モータ外観画像ストリーム。
        /// </summary>
        private MemoryStream motorImageStream_ = null;
        #endregion

        #region [モータエンコーダ情報]
        /// <summary>
        /// 選択されたモータエンコーダタイプ。
        /// </summary>
        private MotorEncoderTypeViewItem selectedMotorEncoderType_ = null;
        /// <summary>
        /// 選択された分解能。
        /// </summary>
        private MotorEncoderResolutionViewItem selectedMotorEncoderResolution_ = null;
        /// <summary>
        /// 選択されたエンコーダ入力方向。
        /// </summary>
        private MotorEncoderInputDirectionViewItem selectedMotorEncoderInputDirection_ = null;

        /// <summary>
        /// アブソ分解能プロパティ。
        /// </summary>
        private double encoderScaleResolution_ = 0;
        /// <summary>
        /// アブソ分解能文字列プロパティ。
        /// </summary>
        private DeviceParameter<double> p062_ = null;
        /// <summary>
        /// スケールピッチプロパティ。
        /// </summary>
        private double encoderScalePitch_ = 0;
        /// <summary>
        /// スケールピッチプロパティ。
        /// </summary>
        private DeviceParameter<double> p063_ = null;
        /// <summary>
        /// スケールピッチあたりのパルスプロパティ。
        /// </summary>
        private int encoderPulsePerScalePitch_ = 0;
        /// <summary>
        /// スケールピッチあたりのパルスプロパティ。
        /// </summary>
        private DeviceParameter<int> p064_ = null;
        /// <summary>
        /// スケール取付半径プロパティ。
        /// </summary>
        private double encoderScaleSetRadius_ = 0;
        /// <summary>
        /// スケール取付半径プロパティ。
        /// </summary>
        private DeviceParameter<double> p065_ = null;

        /// <summary>
        /// 選択された磁極位置センサ。
        /// </summary>
        private MotorPoleSensorViewItem selectedMotorPoleSensor_ = null;
        /// <summary>
        /// モータスケール原点位置補正。
        /// </summary>
        private double poleSensorOffset_ = 0;
        /// <summary>
        /// モータスケール原点位置補正パラメータ。
        /// </summary>
        private DeviceParameter<double> p069_ = null;

        /// <summary>
        /// デバイスの再起動を実施したときtrue。
        /// </summary>
        private bool isRestarted_ = false;
        #endregion

        #region [コマンド]
        /// <summary>
        /// データ読取り処理を実行するコマンド。
        /// </summary>
        private DelegateCommand receiveDeviceDataCommand_ = null;
        /// <summary>
        /// 型式決定・接続実施を行うコマンド。
        /// </summary>
        private DelegateCommand decideDeviceCommand_ = null;
        /// <summary>
        /// 特殊モータ指定モード切り替えを行うコマンド。
        /// </summary>
        private DelegateCommand switchMotorModeCommand_ = null;
        /// <summary>
        /// 表示言語切り替えを行うコマンド。
        /// </summary>
        private DelegateCommand<DisplayLanguageViewItem> changeDisplayLanguageCommand_ = null;
        /// <summary>
        /// 読み込みモード切り替えを行うコマンド。
        /// </summary>
        private DelegateCommand switchImportModeCommand_ = null;
        /// <summary>
        /// モデルデータインポートを行うコマンド。
        /// </summary>
        private DelegateCommand importModelDataCommand_ = null;
        /// <summary>
        /// パラメータデータ読込を行うコマンド。
        /// </summary>
        private DelegateCommand loadParameterDataCommand_ = null;
        #endregion
        #endregion

        #region [プロパティ]
        /// <summary>
        /// メインツールバー表示要求。
        /// </summary>
#pragma warning disable CA1819 // プロパティは配列を返してはなりません
        public IInteractionRequest OpenMainToolbarRequest
#pragma warning restore CA1819 // プロパティは配列を返してはなりません
        {
            // Creates the request on first read. ExceuteDecideDevice and OnDropFile call Raise on
            // openMainToolbarRequest_ directly, so this getter has to have run, normally through
            // the view binding, before either of them does.
            get
            {
                if (openMainToolbarRequest_ == null)
                {
                    openMainToolbarRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return openMainToolbarRequest_;
            }
        }

        /// <summary>
        /// モデルデータインポートウィンドウ表示要求。
        /// </summary>
#pragma warning disable CA1819 // プロパティは配列を返してはなりません
        public IInteractionRequest OpenImportModelDataWindowRequest
#pragma warning restore CA1819 // プロパティは配列を返してはなりません
        {
            // Lazily created like the toolbar request; ExceuteImportModelData raises on the
            // backing field, so this getter must have been read before that command runs.
            get
            {
                if (openImportModelDataWindowRequest_ == null)
                {
                    openImportModelDataWindowRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return openImportModelDataWindowRequest_;
            }
        }

        /// <summary>
        /// ファイル選択要求。
        /// </summary>
#pragma warning disable CA1819 // プロパティは配列を返してはなりません
        public IInteractionRequest SelectFileRequest
#pragma warning restore CA1819 // プロパティは配列を返してはなりません
        {
            // LoadParameterData raises on selectFileRequest_ itself, so the request exists only if
            // this getter has already been read.
            get
            {
                if (selectFileRequest_ == null)
                {
                    selectFileRequest_ = new InteractionRequest<SelectOpenFileNotification>();
                }
                return selectFileRequest_;
            }
        }

        #region [画面制御データ]
        /// <summary>
        /// 言語切替画面ビューモデル。
        /// </summary>
        public SwitchLanguageViewModel SwitchLangVm { get; set; }

        /// <summary>
        /// 復元モードか否か。
        /// </summary>
        public bool RestoreSelection { get; set; }

        /// <summary>
        /// インポートモードのリスタート中か否か。
        /// </summary>
        public bool RestartImport { get; set; }

        /// <summary>
        /// 特殊モータモードか否か。
        /// </summary>
        public bool IsSpecialMotorMode
        {
            get
            {
                return isSpecialMotorMode_;
            }
            // Only stores the flag and notifies. The lists and the decide command are not
            // refreshed. The flag is read later by CanDecideDevice, WriteMotorParameters,
            // CompareMotorEncoderParameters, UpdateGlobalMotorParameters and the SelectDevice
            // calls.
            set
            {
                isSpecialMotorMode_ = value;
                RaisePropertyChanged(() => IsSpecialMotorMode);
            }
        }

        /// <summary>
        /// モデルデータインポートモードか否か。
        /// </summary>
        public bool IsModelDataImportMode
        {
            get
            {
                return isModelDataImportMode_;
            }
            // Toggled by SwitchImportModeCommand; the setter only stores and notifies.
            set
            {
                isModelDataImportMode_ = value;
                RaisePropertyChanged(() => IsModelDataImportMode);
            }
        }
        #endregion

        #region [ドライバ情報]
        /// <summary>
        /// ドライバシリーズ一覧。
        /// </summary>
        public ObservableCollection<DriverSeriesViewItem> DriverSeries
        {
            // Always returns the same instance. The list is cleared and refilled in place by
            // EnumDriverSeries and ReflectToViewItem, so a binding made once keeps seeing the
            // current items.
            get
            {
                return driverSeries_;
            }
        }
        /// <summary>
        /// 選択されたドライバシリーズ。
        /// </summary>
        public DriverSeriesViewItem SelectedDriverSeries
        {
            get
            {
                return selectedDriverSeries_;
            }
            // Starts the driver cascade: the sub-series list is rebuilt for the new series, and
            // each level below it is rebuilt when its own selection is set.
            set
            {
                selectedDriverSeries_ = value;
                RaisePropertyChanged(() => SelectedDriverSeries);

                // ドライバサブシリーズ一覧を取得し、ビューアイテムの一覧に変換
                EnumDriverSubSeries(selectedDriverSeries_);
                // The index setter only stores and notifies; it does not assign
                // SelectedDriverSubSeries, so the next level is filled only when that property is
                // written.
                SelectedDriverSubSeriesIndex = 0;
            }
        }
        /// <summary>
        /// ドライバシリーズ選択インデックス。
        /// </summary>
        public int SelectedDriverSeriesIndex
        {
            get { return selectedDriverSeriesIndex_; }
            // Plain store-and-notify; it is reset to -1 whenever the driver series list is
            // rebuilt.
            set
            {
                selectedDriverSeriesIndex_ = value;
                RaisePropertyChanged(() => SelectedDriverSeriesIndex);
            }
        }
        /// <summary>
        /// Created once and never replaced; every rebuild works through Clear and Add on this
        /// instance.
        /// </summary>
        private ObservableCollection<DriverSeriesViewItem> driverSeries_ = new ObservableCollection<DriverSeriesViewItem>();
        /// <summary>
        /// -1 means no row is selected; the same convention holds for every *Index field below.
        /// </summary>
        private int selectedDriverSeriesIndex_ = -1;

        /// <summary>
        /// ドライバサブシリーズ一覧。
        /// </summary>
        public ObservableCollection<DriverSubSeriesViewItem> DriverSubSeries
        {
            get
            {
                return driverSubSeries_;
            }
        }
        /// <summary>
        /// サブシリーズが一つ以上存在する。
        /// </summary>
        public bool ExistsExceptSubSeries
        {
            get
            {
                return existsExceptSubSeries_;
            }
            // Read by the view; ReflectToViewItem for sub-series recomputes it each time the
            // sub-series list is rebuilt.
            set
            {
                existsExceptSubSeries_ = value;
                RaisePropertyChanged(() => ExistsExceptSubSeries);
            }
        }
        /// <summary>
        /// 選択されたドライバサブシリーズ。
        /// </summary>
        public DriverSubSeriesViewItem SelectedDriverSubSeries
        {
            get
            {
                // Every read of this getter resets the unit-of-measure and window-setting data
                // versions in GlobalVariableSet from selectedDriver_, so a binding refresh also
                // rewrites those globals.
                UpdateGlobalDataVersion2(GlobalVariableSet.Instance);

                return selectedDriverSubSeries_;
            }
            // Rebuilds the driver function list for the new sub-series; power input and the levels
            // under it follow when SelectedDriverFunction is set.
            set
            {
                selectedDriverSubSeries_ = value;
                RaisePropertyChanged(() => SelectedDriverSubSeries);

                // ドライバ機能一覧を取得し、ビューアイテムの一覧に変換
                EnumDriverFunction(selectedDriverSubSeries_);
                SelectedDriverFunctionIndex = 0;
            }
        }
        /// <summary>
        /// ドライバーサブシリーズ選択インデックス。
        /// </summary>
        public int SelectedDriverSubSeriesIndex
        {
            get { return selectedDriverSubSeriesIndex_; }
            set
            {
                selectedDriverSubSeriesIndex_ = value;
                RaisePropertyChanged(() => SelectedDriverSubSeriesIndex);
            }
        }
        /// <summary>
        /// Same in-place collection rule as driverSeries_.
        /// </summary>
        private ObservableCollection<DriverSubSeriesViewItem> driverSubSeries_ = new ObservableCollection<DriverSubSeriesViewItem>();
        /// <summary>
        /// Starts true so the sub-series control counts as available before any list has been
        /// built.
        /// </summary>
        private bool existsExceptSubSeries_ = true;
        /// <summary>
        /// Reset to -1 at the start of each sub-series rebuild.
        /// </summary>
        private int selectedDriverSubSeriesIndex_ = -1;
        /// <summary>
        /// ドライバサブシリーズ選択可否。
        /// </summary>
        public bool CanSelectDriverSubSeries
        {
            get
            {
                // Notified from the sub-series ReflectToViewItem, the only place this list
                // changes.
                return (DriverSubSeries.Count > 0);
            }
        }

        /// <summary>
        /// ドライバ機能一覧。
        /// </summary>
        public ObservableCollection<DriverFunctionViewItem> DriverFunction
        {
            get
            {
                return driverFunction_;
            }
        }
        /// <summary>
        /// 選択されたドライバ機能。
        /// </summary>
        public DriverFunctionViewItem SelectedDriverFunction
        {
            get
            {
                return selectedDriverFunction_;
            }
            // Unlike the levels above it, this setter keeps the user's lower choices. It snapshots
            // the current selections and then restores power input, capacity, main power and the
            // motor levels by key wherever the new function still offers them.
            set
            {
                selectedDriverFunction_ = value;
                RaisePropertyChanged(() => SelectedDriverFunction);

                // 現在値をバックアップ
                DeviceSelectionKeys backup = BackupDeviceSelection();

                // 入力電源一覧を取得し、ビューアイテムの一覧に変換
                IList<IDriverPowerInput> powerInputList = EnumDriverPowerInput(selectedDriverFunction_);
                // Uses the overload that takes the backup. That overload cascades by key instead
                // of always jumping to the first entry.
                SelectDriverPowerInput(powerInputList, backup);
            }
        }
        /// <summary>
        /// ドライバー機能選択インデックス。
        /// </summary>
        public int SelectedDriverFunctionIndex
        {
            get { return selectedDriverFunctionIndex_; }
            // Reset to -1 whenever the function list is rebuilt.
            set
            {
                selectedDriverFunctionIndex_ = value;
                RaisePropertyChanged(() => SelectedDriverFunctionIndex);
            }
        }
        private ObservableCollection<DriverFunctionViewItem> driverFunction_ = new ObservableCollection<DriverFunctionViewItem>();
        private int selectedDriverFunctionIndex_ = -1;
        /// <summary>
        /// ドライバ機能選択可否。
        /// </summary>
        public bool CanSelectDriverFunction
        {
            get
            {
                // Count-based like the other CanSelect* properties; notified from the function
                // ReflectToViewItem.
                return (DriverFunction.Count > 0);
            }
        }

        /// <summary>
        /// 入力電源一覧。
        /// </summary>
        public ObservableCollection<DriverPowerInputViewItem> DriverPowerInput
        {
            get
            {
                return driverPowerInput_;
            }
        }
        /// <summary>
        /// 選択された入力電源。
        /// </summary>
        public DriverPowerInputViewItem SelectedDriverPowerInput
        {
            get
            {
                return selectedDriverPowerInput_;
            }
            // A direct choice of input power does not use the backup. The capacity list is rebuilt
            // with nothing selected and the index is set to 0.
            set
            {
                selectedDriverPowerInput_ = value;
                RaisePropertyChanged(() => SelectedDriverPowerInput);

                // 出力容量一覧を取得し、ビューアイテムの一覧に変換
                IList<IDriverOutputCapacity> outputCapacityList = EnumDriverOutputCapacity(selectedDriverPowerInput_);
                // Fills the capacity collection and sets selectedDriverOutputCapacity_ to null,
                // because no item to select is passed.
                ReflectToViewItem(outputCapacityList);
                SelectedDriverOutputCapacityIndex = 0;
            }
        }
        /// <summary>
        /// 入力電源選択インデックス。
        /// </summary>
        public int SelectedDriverPowerInputIndex
        {
            get { return selectedDriverPowerInputIndex_; }
            // Reset to -1 at the start of each power input rebuild.
            set
            {
                selectedDriverPowerInputIndex_ = value;
                RaisePropertyChanged(() => SelectedDriverPowerInputIndex);
            }
        }
        private ObservableCollection<DriverPowerInputViewItem> driverPowerInput_ = new ObservableCollection<DriverPowerInputViewItem>();
        private int selectedDriverPowerInputIndex_ = -1;
        /// <summary>
        /// 入力電源選択可否。
        /// </summary>
        public bool CanSelectDriverPowerInput
        {
            get
            {
                // Notified from the power input ReflectToViewItem.
                return (DriverPowerInput.Count > 0);
            }
        }

        /// <summary>
        /// 出力容量一覧。
        /// </summary>
        public ObservableCollection<DriverOutputCapacityViewItem> DriverOutputCapacity
        {
            get
            {
                return driverOutputCapacity_;
            }
        }
        /// <summary>
        /// 選択された出力容量。
        /// </summary>
        public DriverOutputCapacityViewItem SelectedDriverOutputCapacity
        {
            get
            {
                return selectedDriverOutputCapacity_;
            }
            // Rebuilds the main power list for the chosen capacity with no preselection.
            set
            {
                selectedDriverOutputCapacity_ = value;
                RaisePropertyChanged(() => SelectedDriverOutputCapacity);

                // 主電源一覧を取得し、ビューアイテムの一覧に変換
                IList<IDriverMainPower> mainPowerList = EnumDriverMainPower(selectedDriverOutputCapacity_);
                // Leaves selectedDriverMainPower_ null until SelectedDriverMainPower is written.
                ReflectToViewItem(mainPowerList);
                SelectedDriverMainPowerIndex = 0;
            }
        }
        /// <summary>
        /// 出力容量選択インデックス。
        /// </summary>
        public int SelectedDriverOutputCapacityIndex
        {
            get { return selectedDriverOutputCapacityIndex_; }
            set
            {
                selectedDriverOutputCapacityIndex_ = value;
                RaisePropertyChanged(() => SelectedDriverOutputCapacityIndex);
            }
        }
        private ObservableCollection<DriverOutputCapacityViewItem> driverOutputCapacity_ = new ObservableCollection<DriverOutputCapacityViewItem>();
        private int selectedDriverOutputCapacityIndex_ = -1;
        /// <summary>
        /// 出力容量選択可否。
        /// </summary>
        public bool CanSelectDriverOutputCapacity
        {
            get
            {
                // This one tests the selected power input rather than a list count. The capacity
                // list is filled only after an input power is chosen.
                return (SelectedDriverPowerInput != null);
            }
        }

        /// <summary>
        /// 主電源一覧。
        /// </summary>
        public ObservableCollection<DriverMainPowerViewItem> DriverMainPower
        {
            get
            {
                return driverMainPower_;
            }
        }
        /// <summary>
        /// 選択された主電源。
        /// </summary>
        public DriverMainPowerViewItem SelectedDriverMainPower
        {
            get
            {
                return selectedDriverMainPower_;
            }
            // Sets the driver shown in the driver panel from the main power's Driver, then
            // rebuilds the motor classification list. Unlike the levels above, it does not reset
            // the classification index.
            set
            {
                selectedDriverMainPower_ = value;
                // Notifies before the driver is applied, so the view sees the new main power
                // first.
                RaisePropertyChanged(() => SelectedDriverMainPower);

                // ドライバ情報を設定
                ReflectToDriverInfomation(selectedDriverMainPower_);

                // 製品分類一覧を取得し、ビューアイテムの一覧に変換
                IList<IMotorProductClassification> classificationList = EnumMotorProductClassfication(selectedDriverMainPower_);
                // No item is passed, so the classification selection becomes null until the user
                // or the view picks one.
                ReflectToViewItem(classificationList);
            }
        }
        /// <summary>
        /// 主電源選択インデックス。
        /// </summary>
        public int SelectedDriverMainPowerIndex
        {
            get { return selectedDriverMainPowerIndex_; }
            set
            {
                selectedDriverMainPowerIndex_ = value;
                RaisePropertyChanged(() => SelectedDriverMainPowerIndex);
            }
        }
        private ObservableCollection<DriverMainPowerViewItem> driverMainPower_ = new ObservableCollection<DriverMainPowerViewItem>();
        private int selectedDriverMainPowerIndex_ = -1;
        /// <summary>
        /// 主電源選択可否。
        /// </summary>
        public bool CanSelectDriverMainPower
        {
            get
            {
                // Enabled once a capacity exists, in the same way output capacity depends on power
                // input.
                return (SelectedDriverOutputCapacity != null);
            }
        }

        /// <summary>
        /// ドライバ外観画像。
        /// </summary>
        public BitmapSource DriverImage
        {
            get
            {
                return driverImage_;
            }
            // Assigned only by DisplayDriverImage, either a bitmap decoded from the driver's image
            // file or the shared placeholder.
            set
            {
                driverImage_ = value;
                RaisePropertyChanged(() => DriverImage);
            }
        }

        /// <summary>
        /// ドライバ説明欄テキスト。
        /// </summary>
        public string DriverComment
        {
            get
            {
                // Refreshed by ReflectToDriverInfomation whenever selectedDriver_ changes.
                if (selectedDriver_ == null)
                {
                    return string.Empty;
                }
                return selectedDriver_.DriverComment;
            }
        }
        #endregion

        #region [モータ情報]
        /// <summary>
        /// モータ製品分類一覧。
        /// </summary>
        public ObservableCollection<MotorProductClassificationViewItem> MotorProductClassification
        {
            get
            {
                return motorProductClassification_;
            }
        }
        /// <summary>
        /// 選択されたモータ製品分類。
        /// </summary>
        public MotorProductClassificationViewItem SelectedMotorProductClassification
        {
            get
            {
                return selectedMotorProductClassification_;
            }
            // MotorSoftType and IsSelectedTauDiscClassification are derived from this field, so
            // both are notified here. The same three notifications are repeated wherever the field
            // is assigned without going through this setter.
            set
            {
                selectedMotorProductClassification_ = value;
                RaisePropertyChanged(() => SelectedMotorProductClassification);
                RaisePropertyChanged(() => MotorSoftType);
                RaisePropertyChanged(() => IsSelectedTauDiscClassification);

                // モータシリーズ一覧を取得し、ビューアイテムの一覧に変換
                IList<IMotorSeries> serisList = EnumMotorSeries(selectedMotorProductClassification_);
                // Rebuilds the motor series list with nothing selected; the model and encoder
                // levels follow when SelectedMotorSeries is set.
                ReflectToViewItem(serisList);
                SelectedMotorSeriesIndex = 0;
            }
        }

        /// <summary>
        /// 選択されたモータ製品分類がTAU-DISC/SMか否か。
        /// </summary>
        public bool IsSelectedTauDiscClassification
        {
            get
            {
                // True only for the classification keys "DISC" and "SM".
                // SelectMotorEncoderResolution uses it to decide whether a selectable resolution
                // list is built or the model's default resolution is used silently.
                if (selectedMotorProductClassification_ == null)
                {
                    return false;
                }
                return (selectedMotorProductClassification_.Model.MotorClassificationKey == "DISC" ||
                        selectedMotorProductClassification_.Model.MotorClassificationKey == "SM");
            }
        }

        /// <summary>
        /// モータ製品分類選択インデックス。
        /// </summary>
        public int SelectedMotorProductClassificationIndex
        {
            get { return selectedMotorProductClassificationIndex_; }
            set
            {
                selectedMotorProductClassificationIndex_ = value;
                RaisePropertyChanged(() => SelectedMotorProductClassificationIndex);
            }
        }
        private ObservableCollection<MotorProductClassificationViewItem> motorProductClassification_ = new ObservableCollection<MotorProductClassificationViewItem>();
        private int selectedMotorProductClassificationIndex_ = -1;
        /// <summary>
        /// モータ製品分類選択可否。
        /// </summary>
        public bool CanSelectMotorProductClassification
        {
            get
            {
                return (MotorProductClassification.Count > 0);
            }
        }

        /// <summary>
        /// モータシリーズ一覧。
        /// </summary>
        public ObservableCollection<MotorSeriesViewItem> MotorSeries
        {
            get
            {
                return motorSeries_;
            }
        }
        /// <summary>
        /// 選択されたモータシリーズ。
        /// </summary>
        public MotorSeriesViewItem SelectedMotorSeries
        {
            get
            {
                return selectedMotorSeries_;
            }
            // Changing the series can change the special/general decision, so both derived flags
            // are notified with the selection.
            set
            {
                selectedMotorSeries_ = value;
                RaisePropertyChanged(() => SelectedMotorSeries);
                RaisePropertyChanged(() => IsSelectedSpecialMotorType);
                RaisePropertyChanged(() => IsSelectedGeneralMotorType);

                // モータ型式一覧を取得し、ビューアイテムの一覧に変換
                IList<IMotorModel> modelList = EnumMotorModel(selectedMotorSeries_);
                // The model ReflectToViewItem assigns selectedMotorModel_ itself through
                // ReflectToMotorInfomation. With no item passed, the model selection becomes null.
                ReflectToViewItem(modelList);
                SelectedMotorModelIndex = 0;
            }
        }

        /// <summary>
        /// 選択されたモータのSpecialタイプか否か。
        /// </summary>
        public bool IsSelectedSpecialMotorType
        {
            get
            {
                // True when no series is chosen or the series MotorNo is 19999 or 0. The same two
                // numbers end CreateEncoderParameters early. DecideDevice refuses 0, and
                // WriteMotorParameters writes 19999 in special mode.
                if (selectedMotorSeries_ == null || selectedMotorSeries_.Model.MotorNo == 19999 || selectedMotorSeries_.Model.MotorNo == 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 選択されたモータがGeneralタイプか否か。
        /// </summary>
        public bool IsSelectedGeneralMotorType
        {
            get
            {
                // Only the negation; CompareMotorEncoderParameters uses it to decide whether
                // encoder settings are compared at all.
                return (!IsSelectedSpecialMotorType);
            }
        }

        /// <summary>
        /// モータシリーズ選択インデックス。
        /// </summary>
        public int SelectedMotorSeriesIndex
        {
            get { return selectedMotorSeriesIndex_; }
            set
            {
                // Reset to -1 at the start of each motor series rebuild.
                selectedMotorSeriesIndex_ = value;
                RaisePropertyChanged(() => SelectedMotorSeriesIndex);
            }
        }
        private ObservableCollection<MotorSeriesViewItem> motorSeries_ = new ObservableCollection<MotorSeriesViewItem>();
        private int selectedMotorSeriesIndex_ = -1;
        /// <summary>
        /// モータシリーズ選択可否。
        /// </summary>
        public bool CanSelectMotorSeries
        {
            get
            {
                // Notified from the motor series ReflectToViewItem.
                return (MotorSeries.Count > 0);
            }
        }

        /// <summary>
        /// モータ型式一覧。
        /// </summary>
        public ObservableCollection<MotorModelViewItem> MotorModel
        {
            get
            {
                return motorModel_;
            }
        }
        /// <summary>
        /// 選択されたモータ型式。
        /// </summary>
        public MotorModelViewItem SelectedMotorModel
        {
            get
            {
                return selectedMotorModel_;
            }
            // ReflectToMotorInfomation must run first. It assigns selectedMotorModel_, which
            // DecideMotorNo and EnumMotorEncoderType read straight afterwards, and it refreshes
            // the motor text, the image and the decide command.
            set
            {
                ReflectToMotorInfomation(value);

                // decidedMotorNo_ follows the chosen model; it becomes 0 when the model is null.
                DecideMotorNo(selectedMotorModel_);

                // モータエンコータイプ一覧を取得し、ビューアイテムの一覧に変換
                IList<IEncoderType> encoderTypeList = EnumMotorEncoderType(selectedMotorModel_);
                ReflectToViewItem(encoderTypeList);
                // Only stores and notifies; the encoder type cascade below runs when
                // SelectedMotorEncoderType is assigned.
                SelectedMotorEncoderTypeIndex = 0;
            }
        }
        /// <summary>
        /// モータ型式選択インデックス。
        /// </summary>
        public int SelectedMotorModelIndex
        {
            get { return selectedMotorModelIndex_; }
            set
            {
                // Reset to -1 by each model list rebuild.
                selectedMotorModelIndex_ = value;
                RaisePropertyChanged(() => SelectedMotorModelIndex);
            }
        }
        private ObservableCollection<MotorModelViewItem> motorModel_ = new ObservableCollection<MotorModelViewItem>();
        private int selectedMotorModelIndex_ = -1;
        /// <summary>
        /// モータ型式選択可否。
        /// </summary>
        public bool CanSelectMotorModel
        {
            get
            {
                // Notified from the model ReflectToViewItem.
                return (MotorModel.Count > 0);
            }
        }

        /// <summary>
        /// 選択した製品分類のソフトウェアタイプ文字列。
        /// </summary>
        public string MotorSoftType
        {
            get
            {
                // Empty string when no classification is chosen; otherwise the classification's
                // SoftType text, notified with the classification selection.
                if (selectedMotorProductClassification_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorProductClassification_.Model.SoftType;
            }
        }

        /// <summary>
        /// モータ情報取得画像。
        /// </summary>
        public BitmapSource MotorImage
        {
            get
            {
                return motorImage_;
            }
            set
            {
                // Assigned only by DisplayMotorImage.
                motorImage_ = value;
                RaisePropertyChanged(() => MotorImage);
            }
        }

        /// <summary>
        /// モータ情報テキスト-定格トルク-N・m。
        /// </summary>
        public string MotorRatingTorque
        {
            get
            {
                // This and the motor text properties below all return an empty string while no
                // model is chosen. They are notified together by ReflectToMotorInfomation.
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                // The same RatingTorque value is copied into GlobalVariableSet by
                // UpdateGlobalMotorParameters when the device is decided.
                return selectedMotorModel_.Model.RatingTorque;
            }
        }
        /// <summary>
        /// モータ情報テキスト-定格推力-N。
        /// </summary>
        public string MotorRatingThrust
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.RatingThrust;
            }
        }
        /// <summary>
        /// モータ情報テキスト-定格回転数-rpm。
        /// </summary>
        public string MotorRatingRpm
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.RatingRpm;
            }
        }
        /// <summary>
        /// モータ情報テキスト-定格回転数-rps。
        /// </summary>
        public string MotorRatingRps
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.RatingRps;
            }
        }
        /// <summary>
        /// モータ情報テキスト-定格回転数-rev/sec。
        /// </summary>
        public string MotorRatingRev
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.RatingRev;
            }
        }
        /// <summary>
        /// モータ情報テキスト-定格回転数-dps。
        /// </summary>
        public string MotorRatingDps
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.RatingDps;
            }
        }
        /// <summary>
        /// モータ情報テキスト-定格速度-mm/s。
        /// </summary>
        public string MotorRatingMmps
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.RatingMmps;
            }
        }
        /// <summary>
        /// モータ情報テキスト-定格速度-m/s。
        /// </summary>
        public string MotorRatingMps
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.RatingMps;
            }
        }
        /// <summary>
        /// モータ情報テキスト-定格速度-mm/s, m/s。
        /// </summary>
        public string MotorRatingSpeed
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.RatingSpeed;
            }
        }
        /// <summary>
        /// モータ情報テキスト-定格出力-W。
        /// </summary>
        public string MotorRatingOutput
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.RatingOutput;
            }
        }
        /// <summary>
        /// モータ情報テキスト-最大瞬時推力-N。
        /// </summary>
        public string MotorPeakThrust
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.PeakThrust;
            }
        }
        /// <summary>
        /// モータ情報テキスト-最大瞬時出力-W。
        /// </summary>
        public string MotorPeakOutput
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.PeakOutput;
            }
        }
        /// <summary>
        /// モータ情報テキスト-最大瞬時トルク-N・m。
        /// </summary>
        public string MotorPeakTorque
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.PeakTorque;
            }
        }
        /// <summary>
        /// モータ情報テキスト-最大速度-mm/s。
        /// </summary>
        public string MotorMaxMmps
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.MaxMmps;
            }
        }
        /// <summary>
        /// モータ情報テキスト-最大速度-m/s。
        /// </summary>
        public string MotorMaxMps
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.MaxMps;
            }
        }
        /// <summary>
        /// モータ情報テキスト-最大速度-mm/s、m/s。
        /// </summary>
        public string MotorMaxSpeed
        {
            get
            {
                // This display text is also what SaveUserConfig stores under MotorMaxSpeedX.
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.MaxSpeed;
            }
        }
        /// <summary>
        /// モータ情報テキスト-センサ種類。
        /// </summary>
        public string MotorSensorType
        {
            get
            {
                // Also copied to the SensorType global when the device is decided.
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.SensorType;
            }
        }
        /// <summary>
        /// モータ情報テキスト-センサオフセット。
        /// </summary>
        public string MotorSensorOffset
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.SensorOffset;
            }
        }
        /// <summary>
        /// モータ情報テキスト-モータ説明欄。
        /// </summary>
        public string MotorComment
        {
            get
            {
                if (selectedMotorModel_ == null)
                {
                    return string.Empty;
                }
                return selectedMotorModel_.Model.MotorComment;
            }
        }
        #endregion

        #region [モータエンコーダ情報]
        /// <summary>
        /// モータエンコーダタイプ一覧。
        /// </summary>
        public ObservableCollection<MotorEncoderTypeViewItem> MotorEncoderType
        {
            get
            {
                return motorEncoderType_;
            }
        }
        /// <summary>
        /// 選択されたモータエンコーダタイプ。
        /// </summary>
        public MotorEncoderTypeViewItem SelectedMotorEncoderType
        {
            get
            {
                return selectedMotorEncoderType_;
            }
            // ReflectToEncoderInformaton assigns selectedMotorEncoderType_ and reloads the scale
            // and offset defaults with no backup. The input directions, resolutions and pole
            // sensors are then rebuilt in that order, each from the new encoder type.
            set
            {
                ReflectToEncoderInformaton(selectedDriverSeries_, selectedDriverFunction_, selectedMotorProductClassification_, value);

                // エンコーダ入力方向一覧を取得し、ビューアイテムの一覧に変換
                IList<IEncoderInputDirection> directionList = EnumMotorEncoderInputDirection(selectedDriverSeries_, selectedDriverFunction_, selectedMotorProductClassification_, selectedMotorEncoderType_);
                ReflectToViewItem(directionList);
                // Only stores and notifies; SelectedMotorEncoderInputDirection stays null until it
                // is written, and CanDecideDevice blocks deciding meanwhile.
                SelectedMotorEncoderInputDirectionIndex = 0;

                // 分解能一覧を取得し、ビューアイテムの一覧に変換
                IEncoderResolution selected = null;
                // `selected` receives the model's default resolution for this encoder type; it is
                // used only outside the "DISC"/"SM" classifications.
                IList<IEncoderResolution> encoderResolutionList = EnumMotorEncoderResolution(selectedMotorModel_, selectedMotorEncoderType_, out selected);
                // No backup is passed, so in the "DISC"/"SM" case selectedMotorEncoderResolution_
                // is left null here. The sensor list below then stays empty until
                // SelectedMotorEncoderResolution is set, and that setter rebuilds it.
                SelectMotorEncoderResolution(encoderResolutionList, selected, IsSelectedTauDiscClassification);

                // 磁極位置センサー一覧を取得し、ビューアイテムの一覧に変換
                IPoleSensor defaultSensor = null;
                IList<IPoleSensor> poleSensorList = EnumMotorPoleSensor(selectedDriverSeries_, selectedDriverFunction_, selectedMotorProductClassification_, selectedMotorModel_, selectedMotorEncoderType_, out defaultSensor);
                // Must follow the resolution step, because sensor rows are shown only when the
                // current resolution allows them.
                SelectMotorPoleSensor(poleSensorList, defaultSensor, selectedMotorEncoderResolution_);
            }
        }
        /// <summary>
        /// モータエンコーダタイプ選択インデックス。
        /// </summary>
        public int SelectedMotorEncoderTypeIndex
        {
            get { return selectedMotorEncoderTypeIndex_; }
            set
            {
                // Reset to -1 by each encoder type rebuild.
                selectedMotorEncoderTypeIndex_ = value;
                RaisePropertyChanged(() => SelectedMotorEncoderTypeIndex);
            }
        }        
        private ObservableCollection<MotorEncoderTypeViewItem> motorEncoderType_ = new ObservableCollection<MotorEncoderTypeViewItem>();
        private int selectedMotorEncoderTypeIndex_ = -1;
        /// <summary>
        /// モータエンコーダタイプ選択可否。
        /// </summary>
        public bool CanSelectMotorEncoderType
        {
            get
            {
                // Notified from the encoder type ReflectToViewItem. When it is false,
                // UpdateGlobalEncoderParameters skips the output-system globals and
                // CreateEncoderParameters skips the encoder, resolution and sensor values.
                return (MotorEncoderType.Count > 0);
            }
        }

        /// <summary>
        /// モータエンコーダ分解能一覧。
        /// </summary>
        public ObservableCollection<MotorEncoderResolutionViewItem> MotorEncoderResolution
        {
            get
            {
                return motorEncoderResolution_;
            }
        }
        /// <summary>
        /// 選択されたモータエンコーダ分解能。
        /// </summary>
        public MotorEncoderResolutionViewItem SelectedMotorEncoderResolution
        {
            get
            {
                return selectedMotorEncoderResolution_;
            }
            // A new resolution can change which pole sensors are visible, so the sensor list is
            // rebuilt here as well as in the encoder type setter.
            set
            {
                selectedMotorEncoderResolution_ = value;
                RaisePropertyChanged(() => SelectedMotorEncoderResolution);
                // Resolution is one of the inputs CanDecideDevice checks.
                decideDeviceCommand_.RaiseCanExecuteChanged();

                // 磁極位置センサー一覧を取得し、ビューアイテムの一覧に変換
                IPoleSensor defaultSensor = null;
                IList<IPoleSensor> poleSensorList = EnumMotorPoleSensor(selectedDriverSeries_, selectedDriverFunction_, selectedMotorProductClassification_, selectedMotorModel_, selectedMotorEncoderType_, out defaultSensor);
                // No backup is passed, so SelectMotorPoleSensor restores nothing and falls back to
                // the first visible sensor or the default one.
                SelectMotorPoleSensor(poleSensorList, defaultSensor, selectedMotorEncoderResolution_);
            }
        }
        /// <summary>
        /// モータエンコーダ分解能選択インデックス。
        /// </summary>
        public int SelectedMotorEncoderResolutionIndex
        {
            get { return selectedMotorEncoderResolutionIndex_; }
            set
            {
                // Reset to -1 by each resolution rebuild.
                selectedMotorEncoderResolutionIndex_ = value;
                RaisePropertyChanged(() => SelectedMotorEncoderResolutionIndex);
            }
        }
        private ObservableCollection<MotorEncoderResolutionViewItem> motorEncoderResolution_ = new ObservableCollection<MotorEncoderResolutionViewItem>();
        private int selectedMotorEncoderResolutionIndex_ = -1;
        /// <summary>
        /// モータエンコーダ分解能選択可否。
        /// </summary>
        public bool CanSelectMotorEncoderResolution
        {
            get
            {
                // Counts only the rows shown, because hidden resolutions are never added to the
                // collection.
                return (MotorEncoderResolution.Count > 0);
            }
        }

        /// <summary>
        /// モータエンコーダ入力方向一覧。
        /// </summary>
        public ObservableCollection<MotorEncoderInputDirectionViewItem> MotorEncoderInputDirection
        {
            get
            {
                return motorEncoderInputDirection_;
            }
        }
        /// <summary>
        /// 選択されたモータエンコーダ入力方向。
        /// </summary>
        public MotorEncoderInputDirectionViewItem SelectedMotorEncoderInputDirection
        {
            get
            {
                return selectedMotorEncoderInputDirection_;
            }
            // No cascade below the direction; only the decide button state depends on it.
            set
            {
                selectedMotorEncoderInputDirection_ = value;
                RaisePropertyChanged(() => SelectedMotorEncoderInputDirection);
                decideDeviceCommand_.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// モータエンコーダ入力方向選択インデックス。
        /// </summary>
        public int SelectedMotorEncoderInputDirectionIndex
        {
            get { return selectedMotorEncoderInputDirectionIndex_; }
            set
            {
                // Reset to -1 by each direction rebuild.
                selectedMotorEncoderInputDirectionIndex_ = value;
                RaisePropertyChanged(() => SelectedMotorEncoderInputDirectionIndex);
            }
        }
        private ObservableCollection<MotorEncoderInputDirectionViewItem> motorEncoderInputDirection_ = new ObservableCollection<MotorEncoderInputDirectionViewItem>();
        private int selectedMotorEncoderInputDirectionIndex_ = -1;
        /// <summary>
        /// モータエンコーダ入力方向選択可否。
        /// </summary>
        public bool CanSelectMotorEncoderInputDirection
        {
            get
            {
                // When this is true, CanDecideDevice requires a direction to be chosen.
                return (MotorEncoderInputDirection.Count > 0);
            }
        }
        /// <summary>
        /// モータエンコーダ入力方向見えるか否か。
        /// </summary>
        public bool IsMotorEncoderInputDirectionVisible
        {
            get
            {
                // Controls whether CreateEncoderParameters, WriteMotorParameters and
                // CompareMotorEncoderParameters use the chosen direction.
                if (selectedMotorEncoderType_ == null)
                {
                    return false;
                }
                return selectedMotorEncoderType_.Model.IsInputDirectionVisible;
            }
        }

        /// <summary>
        /// アブソ分解能プロパティ。
        /// </summary>
        public double EncoderScaleResolution
        {
            get
            {
                return encoderScaleResolution_;
            }
            set
            {
                // Accepts the value only inside p062_'s range. When p062_ is null or the value is
                // outside it, the old value stays. The change is still notified, so the view shows
                // the kept value again: if MinValue were 0 and MaxValue 10, setting 12 would leave
                // the field unchanged.
                if (p062_ != null && p062_.MinValue <= value && value <= p062_.MaxValue)
                {
                    encoderScaleResolution_ = value;
                }
                RaisePropertyChanged(() => EncoderScaleResolution);
            }
        }
        /// <summary>
        /// アブソ分解能見えるか否か。
        /// </summary>
        public bool IsEncoderScaleResolutionVisible
        {
            get
            {
                // Visibility decides whether this value is backed up, saved as a parameter and
                // compared with the device.
                if (selectedMotorEncoderType_ == null)
                {
                    return false;
                }
                return selectedMotorEncoderType_.Model.IsScaleResolutionVisible;
            }
        }
        /// <summary>
        /// スケールピッチプロパティ。
        /// </summary>
        public double EncoderScalePitch
        {
            get
            {
                return encoderScalePitch_;
            }
            set
            {
                // Same range rule as EncoderScaleResolution, checked against p063_.
                if (p063_ != null && p063_.MinValue <= value && value <= p063_.MaxValue)
                {
                    encoderScalePitch_ = value;
                }
                RaisePropertyChanged(() => EncoderScalePitch);
            }
        }
        /// <summary>
        /// スケールピッチ見えるか否か。
        /// </summary>
        public bool IsEncoderScalePitchVisible
        {
            get
            {
                if (selectedMotorEncoderType_ == null)
                {
                    return false;
                }
                return selectedMotorEncoderType_.Model.IsScalePitchVisible;
            }
        }
        /// <summary>
        /// スケールピッチあたりのパルスプロパティ。
        /// </summary>
        public int EncoderPulsePerScalePitch
        {
            get
            {
                return encoderPulsePerScalePitch_;
            }
            set
            {
                // Same range rule, checked against p064_; this value is an int and is written to
                // the device unscaled.
                if (p064_ != null && p064_.MinValue <= value && value <= p064_.MaxValue)
                {
                    encoderPulsePerScalePitch_ = value;
                }
                RaisePropertyChanged(() => EncoderPulsePerScalePitch);
            }
        }
        /// <summary>
        /// スケールピッチあたりのパルス見えるか否か。
        /// </summary>
        public bool IsEncoderPulsePerScalePitchVisible
        {
            get
            {
                if (selectedMotorEncoderType_ == null)
                {
                    return false;
                }
                return selectedMotorEncoderType_.Model.IsPulsePerScalePitchVisible;
            }
        }
        /// <summary>
        /// スケール取付半径プロパティ。
        /// </summary>
        public double EncoderScaleSetRadius
        {
            get
            {
                return encoderScaleSetRadius_;
            }
            set
            {
                // Same range rule, checked against p065_.
                if (p065_ != null && p065_.MinValue <= value && value <= p065_.MaxValue)
                {
                    encoderScaleSetRadius_ = value;
                }
                RaisePropertyChanged(() => EncoderScaleSetRadius);
            }
        }
        /// <summary>
        /// スケール取付半径見えるか否か。
        /// </summary>
        public bool IsEncoderScaleSetRadiusVisible
        {
            get
            {
                // True only for the view item's ClassificationKey "SERVO COMPASS" combined with
                // encoder Type 4, 5 or 9. Every other case hides the radius, which is then neither
                // backed up, compared nor written.
                if (selectedMotorProductClassification_ == null || selectedMotorEncoderType_ == null)
                {
                    return false;
                }

                if (selectedMotorProductClassification_.ClassificationKey == "SERVO COMPASS")
                {
#pragma warning disable RCS1126 // Prefer return over assign then return.                    
                    if (selectedMotorEncoderType_.Model.Type == 4 ||
                        selectedMotorEncoderType_.Model.Type == 5 ||
                        selectedMotorEncoderType_.Model.Type == 9)
#pragma warning restore RCS1126 // Prefer return over assign then return.
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 磁極位置センサ一覧。
        /// </summary>
        public ObservableCollection<MotorPoleSensorViewItem> MotorPoleSensor
        {
            get
            {
                return motorPoleSensor_;
            }
        }
        /// <summary>
        /// 選択された磁極位置センサ。
        /// </summary>
        public MotorPoleSensorViewItem SelectedMotorPoleSensor
        {
            get
            {
                return selectedMotorPoleSensor_;
            }
            set
            {
                // The offset field depends on the chosen sensor, and the sensor is one of the
                // decide conditions, so both are refreshed with it.
                selectedMotorPoleSensor_ = value;
                RaisePropertyChanged(() => SelectedMotorPoleSensor);
                RaisePropertyChanged(() => IsPoleSensorOffsetVisible);
                decideDeviceCommand_.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// 磁極位置センサ選択インデックス。
        /// </summary>
        public int SelectedMotorPoleSensorIndex
        {
            get { return selectedMotorPoleSensorIndex_; }
            set
            {
                // Reset to -1 by each sensor rebuild; SelectMotorPoleSensor sets it to 0 when rows
                // exist and nothing was restored.
                selectedMotorPoleSensorIndex_ = value;
                RaisePropertyChanged(() => SelectedMotorPoleSensorIndex);
            }
        }
        private ObservableCollection<MotorPoleSensorViewItem> motorPoleSensor_ = new ObservableCollection<MotorPoleSensorViewItem>();
        private int selectedMotorPoleSensorIndex_ = -1;
        /// <summary>
        /// 磁極位置センサ選択可否。
        /// </summary>
        public bool CanSelectMotorPoleSensor
        {
            get
            {
                // Counts visible rows only. A sensor can still be selected while this is false,
                // because SelectMotorPoleSensor falls back to the default sensor without showing
                // it.
                return (MotorPoleSensor.Count > 0);
            }
        }

        /// <summary>
        /// モータスケール原点位置補正プロパティ。
        /// </summary>
        public double PoleSensorOffset
        {
            get
            {
                return poleSensorOffset_;
            }
            set
            {
                // Same range rule, checked against p069_. The accepted value is multiplied by 1000
                // before it reaches the device.
                if (p069_ != null && p069_.MinValue <= value && value <= p069_.MaxValue)
                {
                    poleSensorOffset_ = value;
                }
                RaisePropertyChanged(() => PoleSensorOffset);
            }
        }
        /// <summary>
        /// モータスケール原点位置補正見えるか否か。
        /// </summary>
        public bool IsPoleSensorOffsetVisible
        {
            get
            {
                // Also gates whether the offset is backed up, compared and written.
                if (selectedMotorPoleSensor_ == null)
                {
                    return false;
                }
                return selectedMotorPoleSensor_.Model.IsOffsetVisible;
            }
        }
        #endregion
        #endregion

        #region [コンストラクタ]
        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        protected override void OnInitialize(object parameter)
        {
            // The Usb object and ManageXml have to exist before anything below reads device data.
            // CheckDeviceAccessable and the restart code use appUsb_.
            base.OnInitialize(parameter);

            appUsb_ = Usb.GetUsbObjet();
            manageXml_ = new ManageXml();

            //デバイスセレクタ設定データの読込
            DeviceSelector.Instance.LoadConfig();

            // 画像クリア
            DisplayDriverImage(null);
            // Passing null disposes any previous image stream and shows the placeholder.
            DisplayMotorImage(null);

            // There are three sources for the first screen. An import restart loads only the
            // series list. A requested restore reads user settings. Otherwise the connected device
            // is read, with user settings as fallback when the device cannot be read.
            if (RestartImport)
            {
                // インポーターからのリスタートなら、ドライバシリーズ一覧だけ取得
                EnumDriverSeries();
            }
            else if (RestoreSelection)
            {
                // 明示的な復元が求められているときは前回使用時の値を復元（取得できない場合はドライバシリーズ一覧だけ取得）
                if (!LoadUserConfig())
                {
                    // Used when a required setting key is missing.
                    EnumDriverSeries();
                }
            }
            else
            {
                // 明示的な復元が求められていないときは、現在接続しているデバイスから値を復元
                bool isRecieveError;
                // A false result without isRecieveError means the device was read but did not
                // resolve to a full selection. ReflectDeviceSettingToViewItem has already built
                // the screen in that case, so nothing else is loaded.
                if (!ReceiveDeviceData(true, out isRecieveError))
                {
                    if (isRecieveError)
                    {
                        // 読取りエラー時は前回使用時の値を復元（取得できない場合はドライバシリーズ一覧だけ取得）
                        if (!LoadUserConfig())
                        {
                            // Reached when the settings are also unusable, so the user at least
                            // gets the series list.
                            EnumDriverSeries();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 終了処理を行います。
        /// </summary>
        protected override void OnUninitialize(object parameter)
        {
            // 画像を開放
            DisplayDriverImage(null);
            // Disposes both image streams by switching to the placeholder before the view goes
            // away.
            DisplayMotorImage(null);

            // 設定の保存
            SaveUserConfig();

            // SwitchLangVmの終了処理
            SwitchLangVm.Uninitialize(null);

            // SwitchLangVm must be set before the view closes, because its Uninitialize is called
            // above without a null check.
            base.OnUninitialize(parameter);

            // Everything after this point decides whether the application relaunches itself.
            GlobalVariableSet global = GlobalVariableSet.Instance;

            // 再起動フラグがたってたら
            ImportModes? importMode = global.GetValue(GlobalVariableSet.GlobalKeys.ImportMode) as ImportModes?;
            // In either import mode the relaunch is skipped even if restartArguments_ was set.
            if (importMode == ImportModes.Import || importMode == ImportModes.ModelImport)
            {
                // モデルデータインポートが再起動中はスキップ
                return;
            }
            // Non-null only after RebootApplication, which the language switch and model import
            // call; an empty string still relaunches, just without arguments.
            if (restartArguments_ != null)
            {
                try
                {
                    // Starts a new copy of the same executable with the stored arguments.
                    System.Diagnostics.Process.Start(System.Windows.Forms.Application.ExecutablePath, restartArguments_);
                }
#pragma warning disable RCS1075, CA1031 // アプリケーションを再起動する前に起きたエラーは無視
                catch (Exception e)
#pragma warning restore RCS1075, CA1031
                {
                    // A failed relaunch is only logged; the window still closes.
                    Logger.ErrorException(LOG_EVENT_ID, e);
                }
            }
        }

        /// <summary>
        /// クローズ前処理を行います。
        /// </summary>
        protected override bool OnClosing()
        {
            // Returning false cancels the close, so only OK lets the window shut.
            if (ShowMessage(MessageBoxButton.OKCancel, MessageBoxImage.Question, "selectDeviceMotorCloseMessage") != MessageBoxResult.OK)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ユーザ設定ファイルから前回の選択内容を復元します。
        /// </summary>
        /// <returns>true:正常 false:読み取りエラー</returns>
        private bool LoadUserConfig()
        {
            // Null means at least one required setting key was missing; nothing on the screen has
            // changed at that point.
            List<string> selections = ReadSelectedItemFromUseConfig();
            if (selections == null)
            {
                // 読み取りエラー
                return false;
            }
            // 抽出した値から型式選択
            DeviceSelection selection = ServiceFactory.Instance.DeviceConnectService.SelectDevice(selections, false);
            // The service gets false here, while the drop and device paths pass
            // isSpecialMotorMode_.
            if (selection.SelectedDriverSeries == null)
            {
                // 型式が見つからないもしくは規格外ですが、ドライバシリーズ一覧以外の取得処理も
                // 実施して、一度画面一通り構築
                EnumDriverSeries();
            }
            else
            {                
                // Builds every list straight from the selection; no Selected* setter cascade runs.
                ReflectToViewItem(selection, false);
            }

            // The motor number is restored only when a classification was resolved. A value that
            // fails to parse leaves decidedMotorNo_ as it was.
            if (selection.SelectedMotorProductClassification != null)
            {
                // モータNoはインデックスではないので個別で読み込み
                int motorNo = -1;
                // Slots are read by ConnectingMotorValues index, the same layout
                // ReadSelectedItemFromUseConfig filled.
                if (int.TryParse(selections[(int)ConnectingMotorValues.MotorNo], out motorNo))
                {
                    decidedMotorNo_ = motorNo;
                }
            }

            // エンコーダ情報を取得
            if (selectedMotorEncoderType_ != null)
            {
                // アブソ分解能
                double resolution = -1;
                // ReflectToViewItem has just loaded the parameter defaults through
                // ReflectToEncoderInformaton, and the saved values here overwrite them. They go to
                // the fields directly, skipping the setters' range checks. A value saved as an
                // empty string fails TryParse, so the default stays.
                if (double.TryParse(selections[(int)ConnectingMotorValues.ScaleResolution], out resolution))
                {
                    encoderScaleResolution_ = resolution;
                    // Notified by hand because the setter was bypassed.
                    RaisePropertyChanged(() => EncoderScaleResolution);
                }

                // スケールピッチ
                double pitch = -1;
                if (double.TryParse(selections[(int)ConnectingMotorValues.ScalePitch], out pitch))
                {
                    encoderScalePitch_ = pitch;
                    RaisePropertyChanged(() => EncoderScalePitch);
                }

                // スケールピッチあたりのパルス
                int pulse = -1;
                if (int.TryParse(selections[(int)ConnectingMotorValues.ScalePitchPerPulse], out pulse))
                {
                    encoderPulsePerScalePitch_ = pulse;
                    RaisePropertyChanged(() => EncoderPulsePerScalePitch);
                }

                // スケール取付半径
                double radius = -1;
                if (double.TryParse(selections[(int)ConnectingMotorValues.ScaleSetRadius], out radius))
                {
                    encoderScaleSetRadius_ = radius;
                    RaisePropertyChanged(() => EncoderScaleSetRadius);
                }

                // モータスケール原点位置
                double offset = -1;
                if (double.TryParse(selections[(int)ConnectingMotorValues.PoleSensorOffset], out offset))
                {
                    poleSensorOffset_ = offset;
                    RaisePropertyChanged(() => PoleSensorOffset);
                }
            }

            // True only means the settings were readable; the selection may still be partial.
            return true;
        }

        /// <summary>
        /// ユーザ設定から現在の画面選択を取得します。
        /// </summary>
        /// <returns>現在の選択内容の項目値一覧</returns>
        private List<string> ReadSelectedItemFromUseConfig()
        {
            // The array has 21 slots and each one is assigned below by ConnectingMotorValues
            // index.
            string[] seletions = new string[21];
            // Only these 14 keys are checked. The scale, radius, max speed and offset entries
            // below are read without a presence test.
            if (!Settings.ContainsName("DeviceSeriesX")
                || !Settings.ContainsName("DeviceSubSeriesX")
                || !Settings.ContainsName("DeviceFunctionX")
                || !Settings.ContainsName("DeviceOutputCapacityX")
                || !Settings.ContainsName("DeviceInputVoltageX")
                || !Settings.ContainsName("MainPowerSupplyTypeX")
                || !Settings.ContainsName("DeviceMotorNoX")
                || !Settings.ContainsName("MotorClassificationX")
                || !Settings.ContainsName("DeviceSJNoX")
                || !Settings.ContainsName("MotorTypeX")
                || !Settings.ContainsName("MotorEncoderX")
                || !Settings.ContainsName("EncoderResolutionX")
                || !Settings.ContainsName("EncoderInputDirectionValueX")
                || !Settings.ContainsName("PoleSensorTypeValueX"))
            {
                return null;
            }

            // すでに不要になったエンコーダタイプはスルー
            seletions[(int)ConnectingMotorValues.DriverSeries] = (string)Settings.GetValue("DeviceSeriesX");
            seletions[(int)ConnectingMotorValues.DriverSubSeries] = (string)Settings.GetValue("DeviceSubSeriesX");
            seletions[(int)ConnectingMotorValues.DriverFunction] = (string)Settings.GetValue("DeviceFunctionX");
            seletions[(int)ConnectingMotorValues.EncoderType] = string.Empty;
            seletions[(int)ConnectingMotorValues.DriverOutputCapacity] = (string)Settings.GetValue("DeviceOutputCapacityX");
            seletions[(int)ConnectingMotorValues.DriverPowerInputVoltage] = (string)Settings.GetValue("DeviceInputVoltageX");
            seletions[(int)ConnectingMotorValues.MainPowerType] = (string)Settings.GetValue("MainPowerSupplyTypeX");
            seletions[(int)ConnectingMotorValues.MotorNo] = (string)Settings.GetValue("DeviceMotorNoX");
            seletions[(int)ConnectingMotorValues.MotorClassification] = (string)Settings.GetValue("MotorClassificationX");
            seletions[(int)ConnectingMotorValues.MotorSJNo] = (string)Settings.GetValue("DeviceSJNoX");
            seletions[(int)ConnectingMotorValues.MotorType] = (string)Settings.GetValue("MotorTypeX");
            seletions[(int)ConnectingMotorValues.MotorEncoder] = (string)Settings.GetValue("MotorEncoderX");
            seletions[(int)ConnectingMotorValues.EncoderResolution] = (string)Settings.GetValue("EncoderResolutionX");
            // SaveUserConfig stores the input direction and pole sensor as ints, so they are
            // converted with ToString instead of cast to string.
            seletions[(int)ConnectingMotorValues.EncoderInputDirection] = Settings.GetValue("EncoderInputDirectionValueX").ToString();
            seletions[(int)ConnectingMotorValues.ScaleResolution] = (Settings.GetValue("ScaleResolutionX")).ToString();
            seletions[(int)ConnectingMotorValues.ScalePitch] = (Settings.GetValue("ScalePitchX")).ToString();
            seletions[(int)ConnectingMotorValues.ScalePitchPerPulse] = (Settings.GetValue("ScalePitchPerPulseX")).ToString();
            seletions[(int)ConnectingMotorValues.ScaleSetRadius] = (Settings.GetValue("ScaleSetRadiusX")).ToString();
            seletions[(int)ConnectingMotorValues.MotorMaxSpeed] = (Settings.GetValue("MotorMaxSpeedX")).ToString();
            seletions[(int)ConnectingMotorValues.PoleSensor] = (Settings.GetValue("PoleSensorTypeValueX")).ToString();
            seletions[(int)ConnectingMotorValues.PoleSensorOffset] = (Settings.GetValue("PoleSensorOffsetX")).ToString();
            // The list is built with ValuesMaxCount capacity and receives the 21 entries in array
            // order, keeping each at its enum index.
            List<string> rtn = new List<string>((int)ConnectingMotorValues.ValuesMaxCount);
            rtn.AddRange(seletions);
            return rtn;
        }

        /// <summary>
        /// ユーザ設定に現在の画面選択を保存します。
        /// </summary>
        private void SaveUserConfig()
        {
            GlobalVariableSet global = GlobalVariableSet.Instance;

            // A key is written only when it already exists, and Save at the end persists
            // everything at once.
            if (Settings.ContainsName("DeviceSeriesX"))
            {
                string driverSeriesKey = (selectedDriverSeries_ != null) ? selectedDriverSeries_.Model.DriverSeriesKey : string.Empty;
                Settings.SetValue("DeviceSeriesX", driverSeriesKey, false);
            }

            if (Settings.ContainsName("DeviceSubSeriesX"))
            {
                string driverSubSeriesKey = (selectedDriverSubSeries_ != null) ? selectedDriverSubSeries_.Model.DriverSubSeriesKey : string.Empty;
                Settings.SetValue("DeviceSubSeriesX", driverSubSeriesKey, false);
            }

            if (Settings.ContainsName("DeviceFunctionX"))
            {
                string driverFunctionKey = (selectedDriverFunction_ != null) ? selectedDriverFunction_.Model.DriverFunctionKey : string.Empty;
                Settings.SetValue("DeviceFunctionX", driverFunctionKey, false);
            }

            if (Settings.ContainsName("DeviceInputVoltageX"))
            {
                // Power input and output capacity are stored as captions. BackupDeviceSelection
                // works with the type and value keys instead.
                string driverPowerInputVoltageKey = (selectedDriverPowerInput_ != null) ? selectedDriverPowerInput_.Model.InputPowerCaption : string.Empty;
                Settings.SetValue("DeviceInputVoltageX", driverPowerInputVoltageKey, false);
            }

            if (Settings.ContainsName("DeviceOutputCapacityX"))
            {
                string driverOutputCapacityKey = (selectedDriverOutputCapacity_ != null) ? selectedDriverOutputCapacity_.Model.OutputCapacityCaption : string.Empty;
                Settings.SetValue("DeviceOutputCapacityX", driverOutputCapacityKey, false);
            }

            if (Settings.ContainsName("MainPowerSupplyTypeX"))
            {
                string mainPowerTypeKey = (selectedDriverMainPower_ != null) ? selectedDriverMainPower_.Model.MainPowerKey : string.Empty;
                Settings.SetValue("MainPowerSupplyTypeX", mainPowerTypeKey, false);
            }

            if (Settings.ContainsName("DeviceSJNoX"))
            {
                string motorSJNoKey = (selectedMotorModel_ != null) ? selectedMotorModel_.Model.SjNo : string.Empty;
                Settings.SetValue("DeviceSJNoX", motorSJNoKey, false);
            }

            if (Settings.ContainsName("DeviceMotorNoX"))
            {
                string motorNoKey = string.Empty;
                if (this.selectedMotorModel_ != null)
                {
                    // Stores the model's own MotorNo, not decidedMotorNo_, which may come from the
                    // device or a file.
                    motorNoKey = this.selectedMotorModel_.Model.MotorNo.ToString();
                }
                Settings.SetValue("DeviceMotorNoX", motorNoKey, false);
            }

            if (Settings.ContainsName("MotorClassificationX"))
            {
                string motorClassificationKey = (selectedMotorProductClassification_ != null) ? selectedMotorProductClassification_.Model.MotorClassificationKey : string.Empty;
                Settings.SetValue("MotorClassificationX", motorClassificationKey, false);
            }

            if (Settings.ContainsName("EncoderResolutionX"))
            {
                string encoderResolutionKey = (selectedMotorEncoderResolution_ != null) ? selectedMotorEncoderResolution_.Model.EncoderResolution.ToString() : string.Empty;
                Settings.SetValue("EncoderResolutionX", encoderResolutionKey, false);
            }

            if (Settings.ContainsName("MotorEncoderX"))
            {
                string motorEncoderKey = (selectedMotorEncoderType_ != null) ? selectedMotorEncoderType_.Model.Type.ToString() : string.Empty;
                Settings.SetValue("MotorEncoderX", motorEncoderKey, false);
            }

            if (Settings.ContainsName("EncoderInputDirectionValueX"))
            {
                // -1 when no direction is chosen; the ToString in ReadSelectedItemFromUseConfig
                // turns it into "-1".
                int inputDirection = (selectedMotorEncoderInputDirection_ != null) ? selectedMotorEncoderInputDirection_.Model.Direction : -1;
                Settings.SetValue("EncoderInputDirectionValueX", inputDirection, false);
            }

            if (Settings.ContainsName("PoleSensorTypeValueX"))
            {
                int poleSensorTypeValue = (selectedMotorPoleSensor_ != null) ? selectedMotorPoleSensor_.Model.Type : -1;
                Settings.SetValue("PoleSensorTypeValueX", poleSensorTypeValue, false);
            }


            if (Settings.ContainsName("MotorTypeX"))
            {
                string motorTypeKey = (selectedMotorModel_ != null) ? selectedMotorModel_.Model.MotorType : string.Empty;
                Settings.SetValue("MotorTypeX", motorTypeKey, false);
            }

            if (Settings.ContainsName("ScaleResolutionX"))
            {
                // The value is saved only while its parameter definition exists. Otherwise an
                // empty string is written, and LoadUserConfig's TryParse skips it.
                string scaleResolution = (p062_ != null) ? encoderScaleResolution_.ToString() : string.Empty;
                Settings.SetValue("ScaleResolutionX", scaleResolution, false);
            }

            if (Settings.ContainsName("ScalePitchX"))
            {
                string scalePitch = (p063_ != null) ? encoderScalePitch_.ToString() : string.Empty;
                Settings.SetValue("ScalePitchX", scalePitch, false);
            }

            if (Settings.ContainsName("ScalePitchPerPulseX"))
            {
                string pulsePerScalePitch = (p064_ != null) ? encoderPulsePerScalePitch_.ToString() : string.Empty;
                Settings.SetValue("ScalePitchPerPulseX", pulsePerScalePitch, false);
            }

            if (Settings.ContainsName("ScaleSetRadiusX"))
            {
                string scaleSetRadius = (p065_ != null) ? encoderScaleSetRadius_.ToString() : string.Empty;
                Settings.SetValue("ScaleSetRadiusX", scaleSetRadius, false);
            }

            if (Settings.ContainsName("MotorMaxSpeedX"))
            {
                // Saves the display text of the selected model, or an empty string when none is
                // chosen.
                Settings.SetValue("MotorMaxSpeedX", MotorMaxSpeed, false);
            }

            if (Settings.ContainsName("PoleSensorOffsetX"))
            {
                string pulsePerScalePitch = (p069_ != null) ? poleSensorOffset_.ToString() : string.Empty;
                Settings.SetValue("PoleSensorOffsetX", pulsePerScalePitch, false);
            }

            // Called once after all keys, so a failure partway leaves nothing half saved by this
            // method.
            Settings.Save();
        }
        #endregion

        #region [ドライバ情報]
        #region [ドライバシリーズ]
        /// <summary>
        /// ドライバシリーズを列挙します。
        /// </summary>
        private void EnumDriverSeries()
        {
            // Resets the series list and its index before loading every series from the service.
            // No series is chosen afterwards, and the lower lists are not cleared here.
            driverSeries_.Clear();
            SelectedDriverSeriesIndex = -1;

            // Goes to the service directly, not through any current selection.
            IList<IDriverSeries> serisList = ServiceFactory.Instance.DeviceConnectService.EnumDriverSeries();

            // No item to select is passed, so selectedDriverSeries_ becomes null.
            ReflectToViewItem(serisList);
        }
        /// <summary>
        /// 指定したドライバシリーズの一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="seriesList">ドライバシリーズの一覧</param>
        /// <param name="selectSeries">選択するドライバシリーズ</param>
        /// <returns>選択されているドライバシリーズ</returns>
        private DriverSeriesViewItem ReflectToViewItem(IList<IDriverSeries> seriesList, IDriverSeries selectSeries = null)
        {
            // Matching uses reference equality (==). selectSeries must be the same instance that
            // is in seriesList, as DeviceSelection supplies them; an equal but separate object is
            // never selected.
            driverSeries_.Clear();
            DriverSeriesViewItem target = null;
            foreach (IDriverSeries series in seriesList)
            {
                DriverSeriesViewItem viewItem = new DriverSeriesViewItem(series);
                driverSeries_.Add(viewItem);

                // At most one view item is chosen; if the same instance appeared twice, the later
                // one would win.
                if (series == selectSeries)
                {
                    target = viewItem;
                }
            }
            // Writes the field rather than SelectedDriverSeries, so the sub-series cascade in that
            // setter does not run. Callers fill the lower levels themselves.
            selectedDriverSeries_ = target;
            RaisePropertyChanged(() => SelectedDriverSeries);
            return selectedDriverSeries_;
        }
        #endregion

        #region [ドライバサブシリーズ]
        /// <summary>
        /// 指定したドライバシリーズの選択可能なドライバサブシリーズを列挙します。
        /// </summary>
        /// <param name="series">ドライバシリーズ</param>
        private void EnumDriverSubSeries(DriverSeriesViewItem series)
        {
            // A null series gives a null list, which the reflect method treats as having no
            // sub-series.
            IList<IDriverSubSeries> subSeriesList = null;
            if (series != null)
            {
                subSeriesList = series.Model.EnumDriverSubSeries();
            }
            // No sub-series is preselected here.
            ReflectToViewItem(subSeriesList);
        }
        /// <summary>
        /// 指定したドライバサブシリーズの一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="subSeriesList">ドライバサブシリーズの一覧</param>
        /// <param name="selectSubSeries">選択するドライバサブシリーズ</param>
        /// <returns>選択されているドライバサブシリーズ</returns>
        private DriverSubSeriesViewItem ReflectToViewItem(IList<IDriverSubSeries> subSeriesList, IDriverSubSeries selectSubSeries = null)
        {
            // ExistsExceptSubSeries ends up false only when the list holds entries and every key
            // is "Normal". ["Normal"] gives false, ["Normal","B"] gives true, and a null or empty
            // list gives true.
            bool existsExceptSubSeries = false;
            driverSubSeries_.Clear();
            SelectedDriverSubSeriesIndex = -1;
            // On a null or empty list selectedDriverSubSeries_ is not reassigned, so it keeps its
            // previous value while the collection is empty.
            if (subSeriesList == null || subSeriesList.Count == 0)
            {
                existsExceptSubSeries = true;
            }
            else
            {
                DriverSubSeriesViewItem target = null;
                foreach (IDriverSubSeries subSeries in subSeriesList)
                {
                    DriverSubSeriesViewItem viewItem = new DriverSubSeriesViewItem(subSeries);
                    driverSubSeries_.Add(viewItem);
                    // Any key other than "Normal" makes the sub-series choice relevant to the
                    // view.
                    if (subSeries.DriverSubSeriesKey != "Normal")
                    {
                        existsExceptSubSeries = true;
                    }

                    if (subSeries == selectSubSeries)
                    {
                        target = viewItem;
                    }
                }
                // Direct field write again, so the driver function cascade is not triggered from
                // here.
                selectedDriverSubSeries_ = target;
                RaisePropertyChanged(() => SelectedDriverSubSeries);
            }

            // サブシリーズ選択可否判断有無フラグを更新
            this.ExistsExceptSubSeries = existsExceptSubSeries;
            // Notified by hand because CanSelectDriverSubSeries is computed from the collection
            // count.
            RaisePropertyChanged(() => CanSelectDriverSubSeries);
            return selectedDriverSubSeries_;
        }
        #endregion

        #region [ドライバ機能]
        /// <summary>
        /// 指定したドライバサブシリーズの選択可能なドライバ機能を列挙します。
        /// </summary>
        /// <param name="subSeries">ドライバサブシリーズ</param>
        private void EnumDriverFunction(DriverSubSeriesViewItem subSeries)
        {
            // A null sub-series gives a null list and an empty function collection.
            IList<IDriverFunction> functionList = null;
            if (subSeries != null)
            {
                functionList = subSeries.Model.EnumDriverFunction();
            }
            ReflectToViewItem(functionList);
        }
        /// <summary>
        /// 指定したドライバ機能の一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="functionList">ドライバ機能の一覧</param>
        /// <param name="selectFunction">選択するドライバ機能</param>
        /// <returns>選択されているドライバ機能</returns>
        private DriverFunctionViewItem ReflectToViewItem(IList<IDriverFunction> functionList, IDriverFunction selectFunction = null)
        {
            // Same shape as the other reflect methods. A null list empties the collection but
            // leaves selectedDriverFunction_ untouched.
            driverFunction_.Clear();
            SelectedDriverFunctionIndex = -1;
            if (functionList != null)
            {
                DriverFunctionViewItem target = null;
                foreach (IDriverFunction function in functionList)
                {
                    DriverFunctionViewItem viewItem = new DriverFunctionViewItem(function);
                    driverFunction_.Add(viewItem);

                    if (function == selectFunction)
                    {
                        target = viewItem;
                    }
                }
                // Writing the field skips the backup-and-restore logic in SelectedDriverFunction.
                selectedDriverFunction_ = target;
                RaisePropertyChanged(() => SelectedDriverFunction);
            }
            RaisePropertyChanged(() => CanSelectDriverFunction);
            return selectedDriverFunction_;
        }
        #endregion

        #region [入力電源]
        /// <summary>
        /// 指定したドライバ機能の選択可能な入力電源を列挙します。
        /// </summary>
        /// <param name="function">ドライバ機能</param>
        private IList<IDriverPowerInput> EnumDriverPowerInput(DriverFunctionViewItem function)
        {
            if (function == null)
            {
                return null;
            }
            // The function model supplies its own power input list.
            return function.Model.EnumDriverPowerInput();
        }
        /// <summary>
        /// 指定した入力電源の一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="powerInputList">入力電源の一覧</param>
        private void SelectDriverPowerInput(IList<IDriverPowerInput> powerInputList)
        {
            // Rebuilds with no restore and asks for the first row.
            ReflectToViewItem(powerInputList);
            SelectedDriverPowerInputIndex = 0;
        }
        /// <summary>
        /// 指定した入力電源の一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <param name="powerInputList">入力電源の一覧</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectDriverPowerInput(IList<IDriverPowerInput> powerInputList, DeviceSelectionKeys prevSelection)
        {
            // A previous input power counts as found only when both its type and its value match;
            // a match on the value alone is not enough.
            IDriverPowerInput target = null;
            if (powerInputList != null)
            {
                // The backup supplies the type and value recorded before the function changed.
                target = powerInputList.FirstOrDefault(p => p.InputPowerType == prevSelection.DriverPowerInputTypeKey &&
                                                            p.InputPowerValue == prevSelection.DriverPowerInputKey);
            }
            ReflectToViewItem(powerInputList, target);
            // Index 0 is only a request to the view. The field set by ReflectToViewItem stays null
            // when nothing matched.
            if (target == null)
            {
                SelectedDriverPowerInputIndex = 0;
            }

            // 出力容量一覧を取得し、ビューアイテムの一覧に変換
            IList<IDriverOutputCapacity> outputCapacityList = EnumDriverOutputCapacity(selectedDriverPowerInput_);
            SelectDriverOutputCapacity(outputCapacityList, prevSelection);
        }
        /// <summary>
        /// 指定した入力電源の一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="inputList">入力電源の一覧</param>
        /// <param name="selectInput">選択する入力電源</param>
        /// <returns>選択されている入力電源</returns>
        private DriverPowerInputViewItem ReflectToViewItem(IList<IDriverPowerInput> inputList, IDriverPowerInput selectInput = null)
        {
            // Null list empties the collection and keeps the old selection field.
            driverPowerInput_.Clear();
            SelectedDriverPowerInputIndex = -1;
            if (inputList != null)
            {
                DriverPowerInputViewItem target = null;
                foreach (IDriverPowerInput input in inputList)
                {
                    DriverPowerInputViewItem viewItem = new DriverPowerInputViewItem(input);
                    driverPowerInput_.Add(viewItem);

                    if (input == selectInput)
                    {
                        target = viewItem;
                    }
                }
                // Field write, so SelectedDriverPowerInput's capacity rebuild does not run twice.
                selectedDriverPowerInput_ = target;
                RaisePropertyChanged(() => SelectedDriverPowerInput);
            }
            RaisePropertyChanged(() => CanSelectDriverPowerInput);
            return selectedDriverPowerInput_;
        }
        #endregion

        #region [出力容量]
        /// <summary>
        /// 指定した入力電源の選択可能な出力容量を列挙します。
        /// </summary>
        /// <param name="powerInput">入力電源</param>
        private IList<IDriverOutputCapacity> EnumDriverOutputCapacity(DriverPowerInputViewItem powerInput)
        {
            // No power input, no capacities.
            if (powerInput == null)
            {
                return null;
            }
            return powerInput.Model.EnumDriverOutputCapacity();
        }
        /// <summary>
        /// 指定した出力容量の一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <param name="outputCapacityList">出力容量の一覧</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectDriverOutputCapacity(IList<IDriverOutputCapacity> outputCapacityList, DeviceSelectionKeys prevSelection)
        {
            // Capacity is matched by its OutputCapacity value from the backup.
            IDriverOutputCapacity target = null;
            if (outputCapacityList != null)
            {
                target = outputCapacityList.FirstOrDefault(o => o.OutputCapacity == prevSelection.DriverOutputCapacityKey);
            }
            // Selects the matched capacity, or nothing.
            ReflectToViewItem(outputCapacityList, target);
            if (target == null)
            {
                SelectedDriverOutputCapacityIndex = 0;
            }

            // 主電源一覧を取得し、ビューアイテムの一覧に変換
            IList<IDriverMainPower> mainPowerList = EnumDriverMainPower(selectedDriverOutputCapacity_);
            SelectDriverMainPower(mainPowerList, prevSelection);
        }
        /// <summary>
        /// 指定した出力容量の一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="capacityList">出力容量の一覧</param>
        /// <param name="selectCapacity">選択する出力容量</param>
        /// <returns>選択されている出力容量</returns>
        private DriverOutputCapacityViewItem ReflectToViewItem(IList<IDriverOutputCapacity> capacityList, IDriverOutputCapacity selectCapacity = null)
        {
            // Same reflect pattern as the other levels.
            driverOutputCapacity_.Clear();
            SelectedDriverOutputCapacityIndex = -1;
            if (capacityList != null)
            {
                DriverOutputCapacityViewItem target = null;
                foreach (IDriverOutputCapacity capacity in capacityList)
                {
                    DriverOutputCapacityViewItem viewItem = new DriverOutputCapacityViewItem(capacity);
                    driverOutputCapacity_.Add(viewItem);

                    if (capacity == selectCapacity)
                    {
                        target = viewItem;
                    }
                }
                // Field write; the main power rebuild is driven by the caller.
                selectedDriverOutputCapacity_ = target;
                RaisePropertyChanged(() => SelectedDriverOutputCapacity);
            }
            RaisePropertyChanged(() => CanSelectDriverOutputCapacity);
            return selectedDriverOutputCapacity_;
        }
        #endregion

        #region [主電源]
        /// <summary>
        /// 指定した出力容量の選択可能な主電源を列挙します。
        /// </summary>
        /// <param name="outputCapacity">出力容量</param>
        private IList<IDriverMainPower> EnumDriverMainPower(DriverOutputCapacityViewItem outputCapacity)
        {
            if (outputCapacity == null)
            {
                return null;
            }
            // The capacity model lists its own main power options.
            return outputCapacity.Model.EnumDriverMainPower();
        }
        /// <summary>
        /// 指定した主電源の一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <param name="mainPowerList">主電源の一覧</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectDriverMainPower(IList<IDriverMainPower> mainPowerList, DeviceSelectionKeys prevSelection)
        {
            // Matched on MainPowerType from the backup.
            IDriverMainPower target = null;
            if (mainPowerList != null)
            {
                target = mainPowerList.FirstOrDefault(m => m.MainPowerType == prevSelection.DriverMainPowerTypeKey);
            }
            ReflectToViewItem(mainPowerList, target);
            if (target == null)
            {
                SelectedDriverMainPowerIndex = 0;
            }

            // ドライバ情報を設定
            ReflectToDriverInfomation(selectedDriverMainPower_);

            // 製品分類一覧を取得し、ビューアイテムの一覧に変換
            IList<IMotorProductClassification> classificationList = EnumMotorProductClassfication(selectedDriverMainPower_);
            // Continues the keyed restore into the motor levels.
            SelectMotorProductClassification(classificationList, prevSelection);
        }
        /// <summary>
        /// 指定した主電源の一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="powerList">主電源の一覧</param>
        /// <param name="selectPower">選択する主電源</param>
        /// <returns>選択されている主電源</returns>
        private DriverMainPowerViewItem ReflectToViewItem(IList<IDriverMainPower> powerList, IDriverMainPower selectPower = null)
        {
            // Same pattern.
            driverMainPower_.Clear();
            SelectedDriverMainPowerIndex = -1;
            if (powerList != null)
            {
                DriverMainPowerViewItem target = null;
                foreach (IDriverMainPower power in powerList)
                {
                    DriverMainPowerViewItem viewItem = new DriverMainPowerViewItem(power);
                    driverMainPower_.Add(viewItem);

                    if (power == selectPower)
                    {
                        target = viewItem;
                    }
                }
                // Field write, so the driver info and classification work in the setter does not
                // repeat.
                selectedDriverMainPower_ = target;
                RaisePropertyChanged(() => SelectedDriverMainPower);
            }
            RaisePropertyChanged(() => CanSelectDriverMainPower);
            return selectedDriverMainPower_;
        }
        #endregion

        #region [ドライバ情報・外観]
        /// <summary>
        /// 指定した主電源からドライバ情報と外觀を反映します。
        /// </summary>
        /// <param name="mainPower">主電源</param>
        private void ReflectToDriverInfomation(DriverMainPowerViewItem mainPower)
        {
            // A null main power clears the driver, so the panel shows the placeholder and the
            // decide button is disabled.
            IDriver driver = null;
            if (mainPower != null)
            {
                driver = mainPower.Model.Driver;
            }
            ReflectToDriverInfomation(driver);
        }
        /// <summary>
        /// 指定したドライバ情報と外観を反映します。
        /// </summary>
        /// <param name="selectDriver">選択するドライバ情報</param>
        private void ReflectToDriverInfomation(IDriver selectDriver)
        {
            // Single place where selectedDriver_ changes; the image, the comment and the decide
            // state all follow it.
            selectedDriver_ = selectDriver;

            DisplayDriverImage(selectedDriver_);
            RaisePropertyChanged(() => DriverComment);

            // Needs decideDeviceCommand_ to exist already, which the DecideDeviceCommand getter
            // ensures.
            decideDeviceCommand_.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// 指定したドライバ情報の外観画像を表示します。
        /// </summary>
        /// <param name="driver">ドライバ情報</param>
        private void DisplayDriverImage(IDriver driver)
        {
            // The old stream is disposed before any new load. A read or decode failure still
            // leaves a valid image, because the catch falls back to the placeholder.
            try
            {
                if (driverImageStream_ != null)
                {
                    driverImageStream_.Dispose();
                    driverImageStream_ = null;
                }

                if (driver != null && !string.IsNullOrEmpty(driver.ImageFilePath))
                {
                    // The whole file is read into memory, so the file is not kept open. The stream
                    // stays in a field until the next call disposes it.
                    driverImageStream_ = new MemoryStream(File.ReadAllBytes(driver.ImageFilePath));
                    DriverImage = BitmapFrame.Create(driverImageStream_);
                }
                else
                {
                    DriverImage = noImage_;
                }
            }
#pragma warning disable RCS1075 // 変数を公開してデバック。
            catch (Exception)
#pragma warning restore RCS1075
            {
                DriverImage = noImage_;
            }
        }
        #endregion
        #endregion

        #region [モータ情報]
        #region [モータ製品分類]
        /// <summary>
        /// 指定した主電源の選択可能なモータ製品分類を列挙します。
        /// </summary>
        /// <param name="mainPower">主電源</param>
        private IList<IMotorProductClassification> EnumMotorProductClassfication(DriverMainPowerViewItem mainPower)
        {
            // No main power, no motor classifications.
            if (mainPower == null)
            {
                return null;
            }
            return mainPower.Model.EnumMotorProductClassification();
        }
        /// <summary>
        /// 指定したモータ製品分類の一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <param name="classificationList">モータ製品分類の一覧</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectMotorProductClassification(IList<IMotorProductClassification> classificationList, DeviceSelectionKeys prevSelection)
        {
            IMotorProductClassification target = null;
            if (classificationList != null)
            {
                // Matched on the classification key from the backup.
                target = classificationList.FirstOrDefault(c => c.MotorClassificationKey == prevSelection.MotorClassificationKey);
            }
            ReflectToViewItem(classificationList, target);
            // If the previous classification is not found, the first entry is selected and the
            // cascade continues, so the motor series, model and encoder lists are rebuilt.
            if (target == null)
            {
                SelectedMotorProductClassificationIndex = 0;
            }
            // ReflectToViewItem wrote the field directly, so the two derived properties are
            // notified here by hand.
            RaisePropertyChanged(() => SelectedMotorProductClassification);
            RaisePropertyChanged(() => MotorSoftType);
            RaisePropertyChanged(() => IsSelectedTauDiscClassification);

            // モータシリーズ一覧を取得し、ビューアイテムの一覧に変換
            IList<IMotorSeries> serisList = EnumMotorSeries(selectedMotorProductClassification_);
            SelectMotorSeries(serisList, prevSelection);
        }
        /// <summary>
        /// 指定したモータ製品分類の一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="classificationList">モータ製品分類の一覧</param>
        /// <param name="selectClassification">選択するモータ製品分類</param>
        /// <returns>選択されているモータ製品分類</returns>
        private MotorProductClassificationViewItem ReflectToViewItem(IList<IMotorProductClassification> classificationList, IMotorProductClassification selectClassification = null)
        {
            // Same pattern.
            motorProductClassification_.Clear();
            SelectedMotorProductClassificationIndex = -1;
            if (classificationList != null)
            {
                MotorProductClassificationViewItem target = null;
                foreach (IMotorProductClassification classification in classificationList)
                {
                    MotorProductClassificationViewItem viewItem = new MotorProductClassificationViewItem(classification);
                    motorProductClassification_.Add(viewItem);

                    if (classification == selectClassification)
                    {
                        target = viewItem;
                    }
                }
                // Field write; series are rebuilt by the caller.
                selectedMotorProductClassification_ = target;
                RaisePropertyChanged(() => SelectedMotorProductClassification);
            }
            RaisePropertyChanged(() => CanSelectMotorProductClassification);
            return selectedMotorProductClassification_;
        }
        #endregion

        #region [モータシリーズ]
        /// <summary>
        /// 指定した製品分類の選択可能なモータシリーズを列挙します。
        /// </summary>
        /// <param name="classification">製品分類</param>
        /// <returns>選択可能なモータシリーズのリスト</returns>
        private IList<IMotorSeries> EnumMotorSeries(MotorProductClassificationViewItem classification)
        {
            if (classification == null)
            {
                return null;
            }
            // The classification model lists its own series.
            return classification.Model.EnumMotorSeries();
        }
        /// <summary>
        /// 指定したモータシリーズの一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <param name="seriesList">モータシリーズの一覧</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectMotorSeries(IList<IMotorSeries> seriesList, DeviceSelectionKeys prevSelection)
        {
            IMotorSeries target = null;
            if (seriesList != null)
            {
                // Matched on MotorSeriesKey.
                target = seriesList.FirstOrDefault(s => s.MotorSeriesKey == prevSelection.MotorSeriesKey);
            }
            ReflectToViewItem(seriesList, target);
            if (target == null)
            {
                SelectedMotorSeriesIndex = 0;
            }

            // モータ型式一覧を取得し、ビューアイテムの一覧に変換
            IList<IMotorModel> modelList = EnumMotorModel(selectedMotorSeries_);
            SelectMotorModel(modelList, prevSelection);
        }
        /// <summary>
        /// 指定したモータシリーズの一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="seriesList">モータシリーズの一覧</param>
        /// <param name="selectSeries">選択するモータシリーズ</param>
        /// <returns>選択されているモータシリーズ</returns>
        private MotorSeriesViewItem ReflectToViewItem(IList<IMotorSeries> seriesList, IMotorSeries selectSeries = null)
        {
            // Same pattern.
            motorSeries_.Clear();
            SelectedMotorSeriesIndex = -1;
            if (seriesList != null)
            {
                MotorSeriesViewItem target = null;
                foreach (IMotorSeries series in seriesList)
                {
                    MotorSeriesViewItem viewItem = new MotorSeriesViewItem(series);
                    motorSeries_.Add(viewItem);

                    if (series == selectSeries)
                    {
                        target = viewItem;
                    }
                }
                // Field write, so IsSelectedSpecialMotorType is not notified from here; callers
                // that need it notify it themselves.
                selectedMotorSeries_ = target;
                RaisePropertyChanged(() => SelectedMotorSeries);
            }
            RaisePropertyChanged(() => CanSelectMotorSeries);
            return selectedMotorSeries_;
        }
        #endregion

        #region [モータ型式]
        /// <summary>
        /// 指定したモータシリーズの選択可能なモータ型式を列挙します。
        /// </summary>
        /// <param name="series">モータシリーズ</param>
        /// <returns>選択可能なモータ型式のリスト</returns>
        private IList<IMotorModel> EnumMotorModel(MotorSeriesViewItem series)
        {
            if (series == null)
            {
                return null;
            }
            // The series model lists its own models.
            return series.Model.EnumMotorModel();
        }
        /// <summary>
        /// 指定したモータ型式の一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <param name="modelList">モータ型式の一覧</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectMotorModel(IList<IMotorModel> modelList, DeviceSelectionKeys prevSelection)
        {
            IMotorModel target = null;
            if (modelList != null)
            {
                // Matched on the MotorType key from the backup.
                target = modelList.FirstOrDefault(m => m.MotorType == prevSelection.MotorTypeKey);
            }
            // Unlike the other levels, the model reflect assigns the selection through
            // ReflectToMotorInfomation, so the text, image and decide state refresh here.
            ReflectToViewItem(modelList, target);
            if (target == null)
            {
                SelectedMotorModelIndex = 0;
            }

            // Called after the model is settled, so decidedMotorNo_ matches the restored model, or
            // becomes 0 when none matched.
            DecideMotorNo(selectedMotorModel_);

            // モータエンコータイプ一覧を取得し、ビューアイテムの一覧に変換
            IList<IEncoderType> encoderTypeList = EnumMotorEncoderType(selectedMotorModel_);
            SelectMotorEncoderType(encoderTypeList, prevSelection);
        }
        /// <summary>
        /// 指定したモータ型式の一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="modelList">モータ型式の一覧</param>
        /// <param name="selectModel">選択するモータ型式</param>
        /// <returns>選択されているモータ型式</returns>
        private MotorModelViewItem ReflectToViewItem(IList<IMotorModel> modelList, IMotorModel selectModel = null)
        {
            // A null list leaves selectedMotorModel_ unchanged, because ReflectToMotorInfomation
            // is reached only when a list exists.
            motorModel_.Clear();
            SelectedMotorModelIndex = -1;
            if (modelList != null)
            {
                MotorModelViewItem target = null;
                foreach (IMotorModel model in modelList)
                {
                    MotorModelViewItem viewItem = new MotorModelViewItem(model);
                    motorModel_.Add(viewItem);

                    if (model == selectModel)
                    {
                        target = viewItem;
                    }
                }
                // A null target clears the model and shows the placeholder image.
                ReflectToMotorInfomation(target);
            }
            RaisePropertyChanged(() => CanSelectMotorModel);
            return selectedMotorModel_;
        }
        /// <summary>
        /// 指定したモータ型式から決定したモータNoを反映します。
        /// </summary>
        /// <param name="motorModel">モータ型式</param>
        private void DecideMotorNo(MotorModelViewItem motorModel)
        {
            // Worked case: a model with MotorNo 19999 gives 19999, and no model gives 0.
            int result = 0;
            if (motorModel != null)
            {
                result = motorModel.Model.MotorNo;
            }
            decidedMotorNo_ = result;
        }
        #endregion

        #region [モータエンコーダ分解能]
        /// <summary>
        /// 指定したモータ型式、モータエンコーダタイプの選択可能なモータエンコーダ分解能を列挙します。
        /// </summary>
        /// <param name="motorModelItem">モータ型式</param>
        /// <param name="encoderTypeItem">モータエンコーダタイプ</param>
        /// <param name="selected">標準で表示する分解能</param>
        /// <returns>選択可能なモータエンコーダ分解能のリスト</returns>
        private IList<IEncoderResolution> EnumMotorEncoderResolution(MotorModelViewItem motorModelItem, MotorEncoderTypeViewItem encoderTypeItem, out IEncoderResolution selected)
        {
            // The out value starts null so callers always get a defined default.
            selected = null;
            if (motorModelItem == null || encoderTypeItem == null)
            {
                return null;
            }
            // The model decides both the list and the default for the given encoder type.
            return motorModelItem.Model.EnumEncoderResolution(encoderTypeItem.Model, out selected);
        }
        /// <summary>
        /// 指定したモータエンコーダ分解能の一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <remarks>
        /// 自動選択するのはオートチューニング製品分類のみで、
        /// その他の分類は分解能データ一覧を作成しない。
        /// </remarks>
        /// <param name="resolutionList">モータエンコーダ分解能の一覧</param>
        /// <param name="selected">標準で表示する分解能</param>
        /// <param name="isSelectedTauDiscClassification">オートチューニング製品分類</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectMotorEncoderResolution(IList<IEncoderResolution> resolutionList, IEncoderResolution selected, bool isSelectedTauDiscClassification, DeviceSelectionKeys prevSelection = null)
        {
            // A backup match is looked for only when a backup is passed; the encoder type setter
            // passes none.
            IEncoderResolution target = null;
            if (resolutionList != null && prevSelection != null)
            {
                target = resolutionList.FirstOrDefault(m => m.EncoderResolution == prevSelection.EncoderResolutionKey);
            }
            // "DISC"/"SM" classifications get a selectable list restored from the backup. Other
            // classifications get an empty list, and the model default is used as the selection
            // without being shown.
            if (isSelectedTauDiscClassification)
            {
                ReflectToViewItem(resolutionList, target);
                if (target == null)
                {
                    SelectedMotorEncoderResolutionIndex = 0;
                }
            }
            else
            {
                // The cast picks the resolution overload, since a bare null would match several
                // ReflectToViewItem overloads.
                ReflectToViewItem((IList<IEncoderResolution>)null);
                if (selected != null)
                {
                    // The default is wrapped in a new view item that is not in
                    // MotorEncoderResolution, so CanSelectMotorEncoderResolution stays false while
                    // a resolution is still held.
                    selectedMotorEncoderResolution_ = new MotorEncoderResolutionViewItem(selected);
                    RaisePropertyChanged(() => SelectedMotorEncoderResolution);
                }
            }
        }
        /// <summary>
        /// 指定したモータエンコーダ分解能の一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="resolutionList">モータエンコーダ分解能の一覧</param>
        /// <param name="selectResolution">選択するモータエンコーダ分解能</param>
        /// <returns>選択されているモータエンコーダ分解能</returns>
        private MotorEncoderResolutionViewItem ReflectToViewItem(IList<IEncoderResolution> resolutionList, IEncoderResolution selectResolution = null)
        {
            // Same pattern, except hidden resolutions are left out of the collection.
            motorEncoderResolution_.Clear();
            SelectedMotorEncoderResolutionIndex = -1;
            if (resolutionList != null)
            {
                MotorEncoderResolutionViewItem target = null;
                foreach (IEncoderResolution resolution in resolutionList)
                {
                    MotorEncoderResolutionViewItem viewItem = new MotorEncoderResolutionViewItem(resolution);
                    // Only rows flagged visible are shown.
                    if (resolution.IsEncoderResolutionVisible)
                    {
                        motorEncoderResolution_.Add(viewItem);
                    }
                    // The match is tested on every row, hidden ones included, so a restored
                    // resolution can be one the list does not display.
                    if (resolution == selectResolution)
                    {
                        target = viewItem;
                    }
                }
                selectedMotorEncoderResolution_ = target;
                RaisePropertyChanged(() => SelectedMotorEncoderResolution);
            }
            RaisePropertyChanged(() => CanSelectMotorEncoderResolution);
            return selectedMotorEncoderResolution_;
        }
        #endregion

        #region [モータエンコータイプ]
        /// <summary>
        /// 指定したモータ型式の選択可能なモータエンコータイプを列挙します。
        /// </summary>
        /// <param name="motorModel">モータ型式</param>
        /// <returns>選択可能なモータエンコータイプのリスト</returns>
        private IList<IEncoderType> EnumMotorEncoderType(MotorModelViewItem motorModel)
        {
            if (motorModel == null)
            {
                return null;
            }
            // The model lists the encoder types it supports.
            return motorModel.Model.EnumEncoderType();
        }
        /// <summary>
        /// 指定したモータエンコータイプの一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <param name="typeList">モータエンコータイプの一覧</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectMotorEncoderType(IList<IEncoderType> typeList, DeviceSelectionKeys prevSelection)
        {
            IEncoderType target = null;
            if (typeList != null)
            {
                // Matched on the numeric Type from the backup.
                target = typeList.FirstOrDefault(t => t.Type == prevSelection.EncoderTypeKey);
            }
            ReflectToViewItem(typeList, target);
            if (target == null)
            {
                SelectedMotorEncoderTypeIndex = 0;
            }
            // Passes the backup so backed-up scale values replace the parameter defaults. If no
            // type matched, selectedMotorEncoderType_ is null and the parameter definitions are
            // cleared instead.
            ReflectToEncoderInformaton(selectedDriverSeries_, selectedDriverFunction_, selectedMotorProductClassification_, selectedMotorEncoderType_, prevSelection);

            // エンコーダ入力方向一覧を取得し、ビューアイテムの一覧に変換
            IList<IEncoderInputDirection> directionList = EnumMotorEncoderInputDirection(selectedDriverSeries_, selectedDriverFunction_, selectedMotorProductClassification_, selectedMotorEncoderType_);
            // Direction restore by key; with no type, the list is empty.
            SelectMotorEncoderInputDirection(directionList, prevSelection);

            // 分解能一覧を取得し、ビューアイテムの一覧に変換
            IEncoderResolution selected = null;
            IList<IEncoderResolution> encoderResolutionList = EnumMotorEncoderResolution(selectedMotorModel_, selectedMotorEncoderType_, out selected);
            // The resolution is restored before the sensors, because the sensor list depends on
            // selectedMotorEncoderResolution_.
            SelectMotorEncoderResolution(encoderResolutionList, selected, IsSelectedTauDiscClassification, prevSelection);

            // 磁極位置センサー一覧を取得し、ビューアイテムの一覧に変換
            IPoleSensor defaultSensor = null;
            IList<IPoleSensor> poleSensorList = EnumMotorPoleSensor(selectedDriverSeries_, selectedDriverFunction_, selectedMotorProductClassification_, selectedMotorModel_, selectedMotorEncoderType_, out defaultSensor);
            // The backup lets the previous sensor type be restored.
            SelectMotorPoleSensor(poleSensorList, defaultSensor, selectedMotorEncoderResolution_, prevSelection);
        }
        /// <summary>
        /// 指定したモータエンコータイプの一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="encoderTypeList">モータエンコータイプの一覧</param>
        /// <param name="selectEncoderType">選択するモータエンコータイプ</param>
        /// <returns>選択されているモータエンコータイプ</returns>
        private MotorEncoderTypeViewItem ReflectToViewItem(IList<IEncoderType> encoderTypeList, IEncoderType selectEncoderType = null)
        {
            // Same pattern.
            motorEncoderType_.Clear();
            SelectedMotorEncoderTypeIndex = -1;
            if (encoderTypeList != null)
            {
                MotorEncoderTypeViewItem target = null;
                foreach (IEncoderType type in encoderTypeList)
                {
                    MotorEncoderTypeViewItem viewItem = new MotorEncoderTypeViewItem(type);
                    motorEncoderType_.Add(viewItem);
                    if (type == selectEncoderType)
                    {
                        target = viewItem;
                    }
                }
                // Field write, so the encoder setter's work is not repeated;
                // ReflectToEncoderInformaton assigns the field again right after.
                selectedMotorEncoderType_ = target;
                RaisePropertyChanged(() => SelectedMotorEncoderType);
            }
            RaisePropertyChanged(() => CanSelectMotorEncoderType);
            return selectedMotorEncoderType_;
        }
        #endregion

        #region [モータエンコーダ入力方向]
        /// <summary>
        /// 指定したモータ型式の選択可能なモータエンコーダ入力方向を列挙します。
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズ</param>
        /// <param name="driverFunction">ドライバ機能</param>
        /// <param name="motorClassfication">モータ製品分類</param>
        /// <param name="encoderType">モータエンコータイプ</param>
        /// <returns>選択可能なモータエンコーダ入力方向リスト</returns>
        private IList<IEncoderInputDirection> EnumMotorEncoderInputDirection(DriverSeriesViewItem driverSeries, DriverFunctionViewItem driverFunction, MotorProductClassificationViewItem motorClassfication, MotorEncoderTypeViewItem encoderType)
        {
            // エンコーダタイプがnullの場合はnullを返す
            if (encoderType == null)
            {
                // The encoder type is only a gate here. The service is queried with the driver
                // series, driver function and classification keys and a null last argument.
                return null;
            }

            return ServiceFactory.Instance.DeviceConnectService.EnumEncoderInputDirection(driverSeries.Model.DriverSeriesKey,
                                                                                          driverFunction.Model.DriverFunctionKey,
                                                                                          motorClassfication.Model.MotorClassificationKey, null);
        }
        /// <summary>
        /// 指定したモータエンコーダ入力方向の一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <param name="directionList">モータエンコーダ入力方向の一覧</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectMotorEncoderInputDirection(IList<IEncoderInputDirection> directionList, DeviceSelectionKeys prevSelection)
        {
            IEncoderInputDirection target = null;
            if (directionList != null)
            {
                // Matched on the Direction value from the backup.
                target = directionList.FirstOrDefault(d => d.Direction == prevSelection.EncoderInputDirectionKey);
            }
            ReflectToViewItem(directionList, target);
            if (target == null)
            {
                SelectedMotorEncoderInputDirectionIndex = 0;
            }
        }
        /// <summary>
        /// 指定したモータエンコーダ入力方向の一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="directionList">モータエンコーダ入力方向の一覧</param>
        /// <param name="selectDirection">選択するモータエンコーダ入力方向</param>
        /// <returns>選択されているモータエンコーダ入力方向</returns>
        private MotorEncoderInputDirectionViewItem ReflectToViewItem(IList<IEncoderInputDirection> directionList, IEncoderInputDirection selectDirection = null)
        {
            // Same pattern.
            motorEncoderInputDirection_.Clear();
            SelectedMotorEncoderInputDirectionIndex = -1;
            if (directionList != null)
            {
                MotorEncoderInputDirectionViewItem target = null;
                foreach (IEncoderInputDirection direction in directionList)
                {
                    MotorEncoderInputDirectionViewItem viewItem = new MotorEncoderInputDirectionViewItem(direction);
                    motorEncoderInputDirection_.Add(viewItem);
                    if (direction == selectDirection)
                    {
                        target = viewItem;
                    }
                }
                // Field write; no cascade depends on direction.
                selectedMotorEncoderInputDirection_ = target;
                RaisePropertyChanged(() => SelectedMotorEncoderInputDirection);
            }
            RaisePropertyChanged(() => CanSelectMotorEncoderInputDirection);
            return selectedMotorEncoderInputDirection_;
        }
        #endregion

        #region [モータ磁極位置センサ]
        /// <summary>
        /// 指定したモータ型式、モータエンコータイプの選択可能なモータ磁極位置センサを列挙します。
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズ</param>
        /// <param name="driverFunction">ドライバ機能</param>
        /// <param name="motorClassfication">モータ製品分類</param>
        /// <param name="motorModel">モータ型式</param>
        /// <param name="encoderType">モータエンコータイプ</param>
        /// <param name="defaultSensor">デフォルトのモータ磁極位置センサ</param>
        /// <returns>選択可能なモータ磁極位置センサのリスト</returns>
        private IList<IPoleSensor> EnumMotorPoleSensor(DriverSeriesViewItem driverSeries, DriverFunctionViewItem driverFunction, MotorProductClassificationViewItem motorClassfication, MotorModelViewItem motorModel, MotorEncoderTypeViewItem encoderType, out IPoleSensor defaultSensor)
        {
            // エンコーダタイプがnullの場合はスルー
            IList<IPoleSensor> sensorList = null;
            // Stays null when no model or encoder type exists, and the list stays null too.
            defaultSensor = null;
            if (motorModel != null && encoderType != null)
            {
                sensorList = ServiceFactory.Instance.DeviceConnectService.EnumPoleSensor(driverSeries.Model.DriverSeriesKey,
                                                                                          driverFunction.Model.DriverFunctionKey,
                                                                                          motorClassfication.Model.MotorClassificationKey,
                                                                                          motorModel.Model.MotorKey,
                                                                                          encoderType.Model.Key,
                                                                                          out defaultSensor);
            }
            // When the service names no default, the first sensor becomes the default, so a
            // non-empty list always has one.
            if (defaultSensor == null && sensorList != null && 0 < sensorList.Count)
            {
                defaultSensor = sensorList[0];
            }
            return sensorList;
        }
        /// <summary>
        /// 指定したモータ磁極位置センサの一覧とバックアップした選択内容からプロパティを復元します。
        /// </summary>
        /// <param name="sensorList">モータ磁極位置センサの一覧</param>
        /// <param name="defaultSensor">デフォルトのモータ磁極位置センサ</param>
        /// <param name="encoderResolution">表示・選択のモータ分解能センサ</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
        private void SelectMotorPoleSensor(IList<IPoleSensor> sensorList, IPoleSensor defaultSensor, MotorEncoderResolutionViewItem encoderResolution, DeviceSelectionKeys prevSelection = null)
        {
            // The order is: restore by backup, else the first visible row, else the default sensor
            // selected without being shown. The last case happens when the resolution hides all
            // rows.
            IEncoderResolution selectEncoderResolution = null;
            if (encoderResolution != null)
            {
                selectEncoderResolution = encoderResolution.Model;
            }
            IPoleSensor target = null;
            if (sensorList != null && prevSelection != null)
            {
                target = sensorList.FirstOrDefault(d => d.Type == prevSelection.MagneticPoleSensorTypeKey);
            }
            // The first pass selects only the backed-up sensor, or nothing.
            ReflectToViewItem(sensorList, selectEncoderResolution, target);
            // Notified here because the sensor may have changed without its setter running.
            RaisePropertyChanged(() => IsPoleSensorOffsetVisible);
            decideDeviceCommand_.RaiseCanExecuteChanged();
            // A restored sensor ends the method; the fallbacks below are skipped.
            if (target != null)
            {
                return;
            }
            // Visible rows exist, so the view is asked to pick the first one.
            if (0 < motorPoleSensor_.Count)
            {
                SelectedMotorPoleSensorIndex = 0;
            }
            else
            {
                // No rows are visible, so the default sensor becomes selectedMotorPoleSensor_
                // while the list stays empty. CreateEncoderParameters can then still read the
                // default sensor's parameter values.
                ReflectToViewItem(sensorList, selectEncoderResolution, defaultSensor);
            }
        }
        /// <summary>
        /// 指定したモータ磁極位置センサの一覧をビューアイテムの一覧へ変換して反映します。
        /// </summary>
        /// <param name="sensorList">モータ磁極位置センサの一覧</param>
        /// <param name="selectEncoderResolution">選択しているモータエンコーダ分解能</param>
        /// <param name="selectSensor">選択するモータ磁極位置センサ</param>
        /// <returns>選択されているモータ磁極位置センサ</returns>
        private MotorPoleSensorViewItem ReflectToViewItem(IList<IPoleSensor> sensorList, IEncoderResolution selectEncoderResolution = null, IPoleSensor selectSensor = null)
        {
            // Rows are shown all or none, depending on whether the resolution passed allows
            // sensors.
            motorPoleSensor_.Clear();
            SelectedMotorPoleSensorIndex = -1;
            if (sensorList != null)
            {
                MotorPoleSensorViewItem target = null;
                foreach (IPoleSensor sensor in sensorList)
                {
                    MotorPoleSensorViewItem viewItem = new MotorPoleSensorViewItem(sensor);
                    // A null resolution hides every sensor.
                    if (selectEncoderResolution != null && selectEncoderResolution.IsPoleSenserVisible)
                    {
                        motorPoleSensor_.Add(viewItem);
                    }
                    // The match is still tested for hidden rows, so the selection can be a sensor
                    // that is not displayed.
                    if (sensor == selectSensor)
                    {
                        target = viewItem;
                    }
                }
                // Field write; the setter's offset and decide notifications are raised by
                // SelectMotorPoleSensor.
                selectedMotorPoleSensor_ = target;
                RaisePropertyChanged(() => SelectedMotorPoleSensor);
            }
            RaisePropertyChanged(() => CanSelectMotorPoleSensor);
            return selectedMotorPoleSensor_;
        }
        #endregion

        #region [モータ情報]
        /// <summary>
        /// 指定したモータ型式をビューアイテムとしてモータ情報に反映します。
        /// </summary>
        /// <param name="model">モータ型式</param>
        private void ReflectToMotorInfomation(MotorModelViewItem model)
        {
            // Only place that assigns selectedMotorModel_ outside the setter path; every text
            // property below is derived from it.
            selectedMotorModel_ = model;
            RaisePropertyChanged(() => SelectedMotorModel);
            RaisePropertyChanged(() => MotorRatingTorque);
            RaisePropertyChanged(() => MotorRatingThrust);
            RaisePropertyChanged(() => MotorRatingRpm);
            RaisePropertyChanged(() => MotorRatingRps);
            RaisePropertyChanged(() => MotorRatingRev);
            RaisePropertyChanged(() => MotorRatingDps);
            RaisePropertyChanged(() => MotorRatingMmps);
            RaisePropertyChanged(() => MotorRatingMps);
            RaisePropertyChanged(() => MotorRatingSpeed);
            RaisePropertyChanged(() => MotorRatingOutput);
            RaisePropertyChanged(() => MotorPeakThrust);
            RaisePropertyChanged(() => MotorPeakOutput);
            RaisePropertyChanged(() => MotorPeakTorque);
            RaisePropertyChanged(() => MotorMaxMmps);
            RaisePropertyChanged(() => MotorMaxMps);
            RaisePropertyChanged(() => MotorMaxSpeed);
            RaisePropertyChanged(() => MotorSensorType);
            RaisePropertyChanged(() => MotorSensorOffset);
            RaisePropertyChanged(() => MotorComment);
            // Swaps the motor picture to match, with the placeholder for null.
            DisplayMotorImage(model);
            decideDeviceCommand_.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// 指定したモータ型式の外観画像を表示します。
        /// </summary>
        /// <param name="motor">モータ型式</param>
        private void DisplayMotorImage(MotorModelViewItem motor)
        {
            // Same disposal and fallback rules as DisplayDriverImage.
            try
            {
                if (motorImageStream_ != null)
                {
                    motorImageStream_.Dispose();
                    motorImageStream_ = null;
                }

                if (motor != null && !string.IsNullOrEmpty(motor.Model.ImageFilePath))
                {
                    // Loads the file into memory and keeps the stream in motorImageStream_ until
                    // the next call.
                    motorImageStream_ = new MemoryStream(File.ReadAllBytes(motor.Model.ImageFilePath));
                    MotorImage = BitmapFrame.Create(motorImageStream_);
                }
                else
                {
                    MotorImage = noImage_;
                }
            }
#pragma warning disable RCS1075
            catch (Exception)
#pragma warning restore RCS1075
            {
                MotorImage = noImage_;
            }
        }
        #endregion

        #region [モータエンコーダ情報]
        /// <summary>
        /// 指定したモータエンコータイプのエンコーダ情報を反映します。
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズ</param>
        /// <param name="driverFunction">ドライバ機能</param>
        /// <param name="motorClassification">モータ製品分類</param>
        /// <param name="encoderType">モータエンコータイプ</param>
        /// <param name="prevSelection">バックアップした選択内容</param>
#pragma warning disable RCS1163 //Unused parameter.
        private void ReflectToEncoderInformaton(DriverSeriesViewItem driverSeries, DriverFunctionViewItem driverFunction,
                                                MotorProductClassificationViewItem motorClassification, MotorEncoderTypeViewItem encoderType,
                                                DeviceSelectionKeys prevSelection = null)
#pragma warning restore RCS1163 //Unused parameter.
        {
            // Sets the encoder type and notifies every visibility flag derived from it before the
            // parameter definitions are loaded.
            selectedMotorEncoderType_ = encoderType;
            RaisePropertyChanged(() => SelectedMotorEncoderType);
            RaisePropertyChanged(() => IsMotorEncoderInputDirectionVisible);
            RaisePropertyChanged(() => IsEncoderScaleResolutionVisible);
            RaisePropertyChanged(() => IsEncoderScalePitchVisible);
            RaisePropertyChanged(() => IsEncoderPulsePerScalePitchVisible);
            RaisePropertyChanged(() => IsEncoderScaleSetRadiusVisible);
            decideDeviceCommand_.RaiseCanExecuteChanged();

            // All four selections are needed to look up the parameter definitions; if any is
            // missing, the definitions are cleared.
            if (driverSeries != null && driverFunction != null && motorClassification != null && encoderType != null)
            {
                IDeviceConnectService service = ServiceFactory.Instance.DeviceConnectService;
                string driverSeriesKey = driverSeries.Model.DriverSeriesKey;
                string driverFunctionKey = driverFunction.Model.DriverFunctionKey;
                string motorClassificationKey = motorClassification.Model.MotorClassificationKey;
                // The definition supplies the allowed range checked by the setter and the default
                // in Value.
                p062_ = service.GetDeviceParameter<double>(driverSeriesKey, driverFunctionKey, motorClassificationKey, "P062");
                if (prevSelection != null)
                {
                    // A value is present in the backup only when its field was visible at backup
                    // time, so a hidden value falls back to the definition's default.
                    if (prevSelection.ScaleResolution != null)
                    {
                        // Goes through the setter, so a backed-up value outside the new range is
                        // ignored and the previous field value stays.
                        EncoderScaleResolution = prevSelection.ScaleResolution.Value;
                    }
                    else
                    {
                        EncoderScaleResolution = p062_.Value;
                    }
                }
                else
                {
                    EncoderScaleResolution = p062_.Value;
                }
                // Same restore-or-default rule for the scale pitch.
                p063_ = service.GetDeviceParameter<double>(driverSeriesKey, driverFunctionKey, motorClassificationKey, "P063");
                if (prevSelection != null)
                {
                    if (prevSelection.ScalePitch != null)
                    {
                        EncoderScalePitch = prevSelection.ScalePitch.Value;
                    }
                    else
                    {
                        EncoderScalePitch = p063_.Value;
                    }
                }
                else
                {
                    EncoderScalePitch = p063_.Value;
                }
                // Same rule for the integer pulse count.
                p064_ = service.GetDeviceParameter<int>(driverSeriesKey, driverFunctionKey, motorClassificationKey, "P064");
                if (prevSelection != null)
                {
                    if (prevSelection.PulsePerScalePitch != null)
                    {
                        EncoderPulsePerScalePitch = prevSelection.PulsePerScalePitch.Value;
                    }
                    else
                    {
                        EncoderPulsePerScalePitch = p064_.Value;
                    }
                }
                else
                {
                    EncoderPulsePerScalePitch = p064_.Value;
                }
                // Same rule for the mounting radius.
                p065_ = service.GetDeviceParameter<double>(driverSeriesKey, driverFunctionKey, motorClassificationKey, "P065");
                if (prevSelection != null)
                {
                    if (prevSelection.ScaleSetRadius != null)
                    {
                        EncoderScaleSetRadius = prevSelection.ScaleSetRadius.Value;
                    }
                    else
                    {
                        EncoderScaleSetRadius = p065_.Value;
                    }
                }
                else
                {
                    EncoderScaleSetRadius = p065_.Value;
                }
                // Same rule for the pole sensor offset.
                p069_ = service.GetDeviceParameter<double>(driverSeriesKey, driverFunctionKey, motorClassificationKey, "P069");
                if (prevSelection != null)
                {
                    if (prevSelection.MagneticPoleSensorOffset != null)
                    {
                        PoleSensorOffset = prevSelection.MagneticPoleSensorOffset.Value;
                    }
                    else
                    {
                        PoleSensorOffset = p069_.Value;
                    }
                }
                else
                {
                    PoleSensorOffset = p069_.Value;
                }
            }
            else
            {
                // With no definitions SaveUserConfig writes empty strings for these values, and
                // every setter below rejects new input.
                p062_ = null;
                p063_ = null;
                p064_ = null;
                p065_ = null;
                p069_ = null;
                EncoderScaleResolution = 0;
                EncoderScalePitch = 0;
                EncoderPulsePerScalePitch = 0;
                EncoderScaleSetRadius = 0;
                PoleSensorOffset = 0;
            }
        }

        #endregion
        #endregion

        #region [接続データ取得ボタンが押された場合の処理]
        /// <summary>
        /// 接続データ取得ボタンを表します。
        /// </summary>
        public ICommand ReceiveDeviceDataCommand
        {
            get
            {
                if (receiveDeviceDataCommand_ == null)
                {
                    // Created on first read; the second delegate disables the button while
                    // RestartImport is set.
                    receiveDeviceDataCommand_ = new DelegateCommand(
                        ExceuteReceiveDeviceData, CanReceiveDeviceData);
                }
                return receiveDeviceDataCommand_;
            }
        }

        /// <summary>
        /// 接続データ取得ボタン押下処理を行います。
        /// </summary>
        private void ExceuteReceiveDeviceData()
        {
            // Non-silent, so errors are logged and shown.
            ReceiveDeviceData(false);
        }

        /// <summary>
        /// 接続データ取得ボタン押下処理の可否を返却します。
        /// </summary>
        /// <returns>接続データ取得ボタン押下処理の可否</returns>
        private bool CanReceiveDeviceData()
        {
            // Import restarts must not read the device.
            return !RestartImport;
        }
        #endregion

        #region [USBデータ読込み＆反映]
        /// <summary>
        /// 接続中DevicにからXMLデータを取得して画面に反映します。
        /// </summary>
        /// <returns>true:正常 false:異常</returns>
        private bool ReceiveDeviceData(bool isSilent)
        {
            // Device読取りエラー時にドライバシリーズ一覧だけを取得して画面を開く為引数を追加しました
            bool isRecieveError = false;
            // Wraps the overload for callers that do not need to tell a read failure apart from a
            // failed match.
            return ReceiveDeviceData(isSilent, out isRecieveError);
        }

        /// <summary>
        /// 接続中DevicにからXMLデータを取得して画面に反映します。
        /// </summary>
        /// <returns>true:正常 false:異常</returns>
        private bool ReceiveDeviceData(bool isSilent, out bool isRecieveError)
        {
            // Reports failure in two ways: isRecieveError for a ServiceException while reading, or
            // a false return for data that does not resolve to a full selection.
            isRecieveError = false;
            IDeviceConnectService service = ServiceFactory.Instance.DeviceConnectService;
#pragma warning disable RCS1210 // Return completed task instead of returning null.
            DeviceMotorSetting deviceData = null;
#pragma warning restore RCS1210 // Return completed task instead of returning null.
            try
            {
                // Slot 0 is the only device slot this view model reads.
                deviceData = service.ReadDeviceMotorSetting(0);
            }
            catch (ServiceException e)
            {
                if (!isSilent)
                {
                    Logger.ErrorException(LOG_EVENT_ID, e);
                    ShowErrorMessage("selectDeviceConectDataErrorMessage");
                }

                // USB読み取りエラー時はドライバシリーズ一覧を取得する
                EnumDriverSeries();
                // Set after the series list is rebuilt, so OnInitialize can fall back to saved
                // settings.
                isRecieveError = true;
                return false;
            }

            // The screen may already be partly filled from the device data when this fails.
            if (!ReflectDeviceSettingToViewItem(deviceData, isSilent))
            {
                return false;
            }
            // A successful selection can still carry a data error flag, which is reported only in
            // non-silent mode.
            if (!isSilent)
            {
                if (deviceData.IsDataError)
                {
                    ShowErrorMessage("selectDeviceConectDataErrorMessage");
                }
            }

            // 決定したモータNo変数への値格納
            decidedMotorNo_ = deviceData.MotorNo;
            // The device's MotorNo replaces whatever the reflect step set.
            return true;
        }

        /// <summary>
        /// 接続中デバイスの値に基づいた画面を構成します。
        /// </summary>
        /// <param name="selection">機器接続サービスから取得した項目値に基づいた選択内容を入れた選択情報サービス</param>
        /// <param name="deviceData">接続中デバイスから取得したデータ</param>
        /// <param name="isDriverOnly">ドライバのみの型式か否か</param>
        private void ReflectToViewItem(DeviceSelection selection, DeviceMotorSetting deviceData, bool isDriverOnly)
        {
            // Fills the lists from the selection and then replaces the scale values with the
            // device's, converted from device units.
            ReflectToViewItem(selection, isDriverOnly);
            // Without an encoder type the scale values have no definitions, so they are not
            // copied.
            if (selectedMotorEncoderType_ == null)
            {
                return;
            }

            //デバイスから取得した項目値の単位を、現行のアプリと同じように変換して代入
            EncoderScaleResolution = ConvertToScaleResolution(deviceData.ScaleResolution);
            EncoderScalePitch = ConvertToScalePitch(deviceData.ScalePitch);
            // Already in the unit the view uses, so no conversion.
            EncoderPulsePerScalePitch = deviceData.PulsePerScalePitch;
            EncoderScaleSetRadius = ConvertToScaleSetRadius(deviceData.ScaleSetRadius);
            PoleSensorOffset = ConvertToMagneticPoleSensorOffset(deviceData.MagneticPoleSensorOffset);

            // 決定したモータNo変数への値格納
            if (selection.SelectedMotorProductClassification != null)
            {
                // Motor number is taken from the device only when a classification was resolved.
                decidedMotorNo_ = deviceData.MotorNo;
            }
        }
        /// <summary>
        /// 選択情報をビューアイテムの画面に反映します。
        /// </summary>
        /// <param name="selection">機器接続サービスから取得した項目値に基づいた選択内容を入れた選択情報サービス</param>
        /// <param name="isDriverOnly">ドライバのみの型式か否か</param>
        private void ReflectToViewItem(DeviceSelection selection, bool isDriverOnly)
        {
            // Each list is filled directly from the DeviceSelection, top to bottom, without the
            // setter cascades. The lists and the selected instances come from the same selection,
            // which makes the reference matching work.
            driverSeries_.Clear();
            SelectedDriverSeriesIndex = -1;

            // ドライバ情報
            DriverSeriesViewItem driverSeries = ReflectToViewItem(selection.DriverSeriesList, selection.SelectedDriverSeries);
            ReflectToViewItem(selection.DriverSubSeriesList, selection.SelectedDriverSubSeries);
            DriverFunctionViewItem driverFunction = ReflectToViewItem(selection.DriverFunctionList, selection.SelectedDriverFunction);
            ReflectToViewItem(selection.DriverPowerInputList, selection.SelectedDriverPowerInput);
            ReflectToViewItem(selection.DriverOutputCapacityList, selection.SelectedDriverOutputCapacity);
            DriverMainPowerViewItem mainPower = ReflectToViewItem(selection.DriverMainPowerList, selection.SelectedDriverMainPower);
            // The driver comes from the selection itself rather than from the main power's Driver.
            ReflectToDriverInfomation(selection.SelectedDriver);
            // In the driver-only case just the classification list is rebuilt, with nothing
            // selected. The series, model and encoder lists below are not touched here.
            if (isDriverOnly)
            {
                // 「ドライバのみ」選択時はモータ選択できないので、モータ情報に関してはクリアしておく
                IList<IMotorProductClassification> editableMotorClassificationList = EnumMotorProductClassfication(mainPower);
                ReflectToViewItem(editableMotorClassificationList);
            }
            else
            {
                // モータ製品分類
                MotorProductClassificationViewItem motorClassification = ReflectToViewItem(selection.MotorProductClassificationList, selection.SelectedMotorProductClassification);
                RaisePropertyChanged(() => MotorSoftType);
                RaisePropertyChanged(() => IsSelectedTauDiscClassification);

                // モータ情報
                ReflectToViewItem(selection.MotorSeriesList, selection.SelectedMotorSeries);
                RaisePropertyChanged(() => IsSelectedSpecialMotorType);
                RaisePropertyChanged(() => IsSelectedGeneralMotorType);
                // Assigns the model through ReflectToMotorInfomation, refreshing its text and
                // image.
                ReflectToViewItem(selection.MotorModelList, selection.SelectedMotorModel);

                // モータエンコーダ情報
                MotorEncoderTypeViewItem encoderType = ReflectToViewItem(selection.EncoderTypeList, selection.SelectedEncoderType);
                ReflectToViewItem(selection.EncoderResolutionList, selection.SelectedEncoderResolution);
                ReflectToViewItem(selection.EncoderInputDirectionList, selection.SelectedEncoderInputDirection);
                //表示エンコーダ分解能に合わせ、磁極位置センサー一覧を絞込
                ReflectToEncoderInformaton(driverSeries, driverFunction, motorClassification, encoderType);
                // The sensor rows are filtered by the selection's resolution, not by
                // selectedMotorEncoderResolution_.
                ReflectToViewItem(selection.PoleSensorList, selection.SelectedEncoderResolution, selection.SelectedPoleSensor);
                RaisePropertyChanged(() => IsPoleSensorOffsetVisible);
            }

            // Done once at the end, after every field the decide check reads has been set.
            decideDeviceCommand_.RaiseCanExecuteChanged();
        }
        #endregion
        #region [型式決定・接続のボタンを押した場合の処理]
        /// <summary>
        /// 型式決定・接続のボタンを表します。
        /// </summary>
        public ICommand DecideDeviceCommand
        {
            get
            {
                // decideDeviceCommand_ is created only here, and many setters and reflect methods
                // call RaiseCanExecuteChanged on the field. This getter therefore has to run,
                // normally through the view binding, before any of them, including those reached
                // from OnInitialize.
                if (decideDeviceCommand_ == null)
                {
                    decideDeviceCommand_ = new DelegateCommand(
                        ExceuteDecideDevice, CanDecideDevice);
                }
                return decideDeviceCommand_;
            }
        }
        /// <summary>
        /// 型式決定・接続のボタンを押した場合の処理を行います。
        /// </summary>
        private void ExceuteDecideDevice()
        {
            // Null means the user cancelled, a check failed or the motor cannot be used.
            ConnectingDevice connection = DecideDevice(false);
            if (connection == null)
            {
                return;
            }

            OpenNewWindowNotification notification
                 = new OpenNewWindowNotification() { Connection = connection };

            // The notification carries the connection so the main toolbar can use it.
            openMainToolbarRequest_.Raise(notification);
            // Closes this window after the toolbar was requested.
            base.CloseView(true);
        }
        /// <summary>
        /// 選択を決定し、接続情報を取得&USBデータの書込／編集します。
        /// </summary>
        /// <param name="isDrop">ドロップからの取得の場合はtrue</param>
        /// <returns>接続機器情報</returns>
        private ConnectingDevice DecideDevice(bool isDrop)
        {
            #region [モータ選択可否チェック]
            // A series with MotorNo 0 stops deciding with a message.
            if (this.selectedMotorSeries_.Model.MotorNo == 0)
            {
                ShowMessage(MessageBoxButton.OK, MessageBoxImage.Exclamation, "selectDeviceMotorSelectedUnsetupMotor");
                return null;
            }
            #endregion

            // 接続デバイスの確認
            string SJNo;
            bool isDeviceAccessPermitMode; //デバイスアクセス可か否かを取得
            // May ask the user, reselect from the device, or write and restart the device before
            // returning.
            if (!CheckDeviceCompatibility(isDrop, out SJNo, out isDeviceAccessPermitMode))
            {
                return null;
            }

            // グローバル変数を更新
            UpdateGlobalDeviceParameters(GlobalVariableSet.Instance, isDeviceAccessPermitMode, SJNo, decidedMotorNo_);

            // 再起動時に必要なホルダアドレスをデバイスから取得
            IDeviceConnectService service = ServiceFactory.Instance.DeviceConnectService;
            // The restart and function-mode conditions must be on the service before
            // ConnectDevice, which StartRestartCheck below relies on.
            ReadDeviceRestartInfo(service);

            // 接続機器情報を取得
            ConnectingDevice connection = service.ConnectDevice(0, null);
            // isRestarted_ is set only when a restart was sent during the compatibility check.
            if (connection != null && isRestarted_)
            {
                connection.IsExecutedRestart = true;
                // Uses the check condition ReadDeviceRestartInfo just placed on the service.
                service.StartRestartCheck(connection, service.RestartCondition.CheckCondition);
            }
            return connection;
        }

        /// <summary>
        /// 型式決定・接続可否を返します。
        /// </summary>
        /// <returns>型式決定・接続可否</returns>
        private bool CanDecideDevice()
        {
            // Every CanSelect* list that has entries must have a selection, and a driver and a
            // model are always required.
            if (RestartImport)
            {
                return false;
            }
            if (selectedDriver_ == null || selectedMotorModel_ == null)
            {
                return false;
            }
            if (CanSelectMotorEncoderInputDirection && selectedMotorEncoderInputDirection_ == null)
            {
                return false;
            }
            // The encoder type is required outside special motor mode, or whenever types are
            // listed. In special mode with an empty type list, a null type is allowed.
            if ((!IsSpecialMotorMode || CanSelectMotorEncoderType) && selectedMotorEncoderType_ == null)
            {
                return false;
            }
            if (CanSelectMotorEncoderResolution && selectedMotorEncoderResolution_ == null)
            {
                return false;
            }
            // Counts visible rows only; a hidden default sensor does not block deciding.
            if (CanSelectMotorPoleSensor && selectedMotorPoleSensor_ == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 選択を決定したことをGlobalVariableSetに反映します。
        /// </summary>
        /// <param name="global">更新対象のGlobalVariableSet</param>
        /// <param name="isDeviceAccessable">デバイスアクセス可か否か</param>
        /// <param name="sjNo">SJ番</param>
        /// <param name="motorNo">モータNo</param>
        private void UpdateGlobalDeviceParameters(GlobalVariableSet global, bool isDeviceAccessable, string sjNo, int motorNo)
        {
            // Parameter values are cleared first. The encoder step at the end then writes the only
            // parameter values present.
            global.ParameterValuesInstance.InitializeValues();
            global.SetValue(GlobalVariableSet.GlobalKeys.IsDeviceAccessable, isDeviceAccessable);
            UpdateGlobalDriverParameters(global);
            UpdateGlobalDataVersion(global);
            UpdateGlobalMotorParameters(global, sjNo, motorNo);
            UpdateGlobalEncoderParameters(global);
        }

        /// <summary>
        /// 選択したドライバをGlobalVariableSetに反映します。
        /// </summary>
        /// <param name="global">更新対象のGlobalVariableSet</param>
        private void UpdateGlobalDriverParameters(GlobalVariableSet global)
        {
            // 値の変更
            IDriverSeries driverSeries = selectedDriverSeries_.Model;
            // Reads every driver level without null checks, so all of them must be selected;
            // CanDecideDevice ensures the driver and model but not each level.
            IDriverSubSeries driverSubSeries = selectedDriverSubSeries_.Model;
            IDriverFunction driverFunction = selectedDriverFunction_.Model;
            IDriverPowerInput driverPowerInput = selectedDriverPowerInput_.Model;
            IDriverOutputCapacity driverOutputCapacity = selectedDriverOutputCapacity_.Model;
            IDriverMainPower mainPower = selectedDriverMainPower_.Model;

            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerType, driverSeries.DriverSeriesKey);
            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerTypeCaption, driverSeries.DriverSeriesCaption);
            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerSubType, driverSubSeries.DriverSubSeriesKey);
            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerSubTypeCaption, driverSubSeries.DriverSubSeriesCaption);
            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerFunctionCaption, driverFunction.DriverFunctionCaption);
            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerFunction, driverFunction.DriverFunctionKey);
            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerVersion, selectedDriver_.ControlerVersion);
            global.SetValue(GlobalVariableSet.GlobalKeys.InputPowerValue, driverPowerInput.InputPowerCaption);
            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerCapacity, driverOutputCapacity.OutputCapacityCaption);
            global.SetValue(GlobalVariableSet.GlobalKeys.MainPowerSupplyType, mainPower.MainPowerKey);
            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerID, selectedDriver_.DriverKey);
            string driverType = selectedDriver_.DriverType;
            global.SetValue(GlobalVariableSet.GlobalKeys.DriverType, driverType);
            // Takes the last character of DriverType, so "AB-5" gives "5".
            string driverCapacity = driverType.Substring(driverType.Length - 1);
            global.SetValue(GlobalVariableSet.GlobalKeys.ControllerSuffix, driverCapacity);
            global.SetValue(GlobalVariableSet.GlobalKeys.MTAuxModel, selectedDriver_.Suffix);
            global.SetValue(GlobalVariableSet.GlobalKeys.NetworkType, selectedDriver_.NetworkType);
        }

        /// <summary>
        /// 選択したデータバージョンをGlobalVariableSetに反映します。
        /// </summary>
        /// <param name="global">更新対象のGlobalVariableSet</param>
        private void UpdateGlobalDataVersion(GlobalVariableSet global)
        {
            // All five version keys are reset to null before any is assigned, so a key that is not
            // assigned below stays null.
            IMotorModel motorModel = selectedMotorModel_.Model;

            // ここで一旦データバージョンをnullに戻します
            global.SetValue(GlobalVariableSet.GlobalKeys.UomdataVersion, null);
            global.SetValue(GlobalVariableSet.GlobalKeys.WindowSettingVersion, null);
            global.SetValue(GlobalVariableSet.GlobalKeys.ParameterMetaDataVersion, null);
            global.SetValue(GlobalVariableSet.GlobalKeys.StatusViewMetaDataVersion, null);
            global.SetValue(GlobalVariableSet.GlobalKeys.SelfCheckMetaDataVersion, null);

            // DBからドライバ型式に対応するデータバージョンを取得します
            string driverDataVersion = selectedDriver_.DataVersion;
            // An empty or unrecognised driver version falls back to the latest one ManageXml
            // knows.
            if (string.IsNullOrEmpty(driverDataVersion) || !ManageXml.IsDataVersion(driverDataVersion))
            {
                driverDataVersion = ManageXml.getLatestVersion();
            }

            // DBからモータ型式に対応するデータバージョンを取得します
            string motorDataVersion = motorModel.MotorDataVersion;
            // An invalid motor version is dropped; every metadata key then uses the driver
            // version.
            if (string.IsNullOrEmpty(motorDataVersion) || !ManageXml.IsDataVersion(motorDataVersion))
            {
                motorDataVersion = null;
            }

            // データバージョンを確認した後、データバージョンをGlobalVariableSetに格納します
            if (char.IsLetter(driverDataVersion[0]) && char.IsUpper(driverDataVersion[0]))
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.UomdataVersion, driverDataVersion);
            }
            else if (char.IsLetter(driverDataVersion[0]) && char.IsLower(driverDataVersion[0]))
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.WindowSettingVersion, driverDataVersion);
            }
            else
            {
                driverDataVersion = ManageXml.getLatestVersion();
                global.SetValue(GlobalVariableSet.GlobalKeys.UomdataVersion, driverDataVersion);
            }

            // Each metadata kind uses the motor version only when one is valid and the driver
            // marks that kind as taken from the motor.
            if (motorDataVersion != null && selectedDriver_.IsParameterData)
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.ParameterMetaDataVersion, motorDataVersion); // モータのデータバージョン
            }
            else
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.ParameterMetaDataVersion, driverDataVersion); // ドライバのデータバージョン
            }
            if (motorDataVersion != null && selectedDriver_.IsStatusviewData)
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.StatusViewMetaDataVersion, motorDataVersion); // モータのデータバージョン
            }
            else
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.StatusViewMetaDataVersion, driverDataVersion); // ドライバのデータバージョン
            }
            if (motorDataVersion != null && selectedDriver_.IsSelfcheckData)
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.SelfCheckMetaDataVersion, motorDataVersion); // モータのデータバージョン
            }
            else
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.SelfCheckMetaDataVersion, driverDataVersion); // ドライバのデータバージョン
            }
        }

        /// <summary>
        /// ドライバ選択からのみ呼び出されるのでドライバ関連データバージョンのみ更新します。
        /// </summary>
        /// <param name="global">更新対象のGlobalVariableSet</param>
        private void UpdateGlobalDataVersion2(GlobalVariableSet global)
        {
            // The same driver-version rules as UpdateGlobalDataVersion, limited to the two driver
            // keys; without a driver nothing changes.
            if (selectedDriver_ == null)
            {
                return;
            }

            // ここで一旦データバージョンをnullに戻します
            global.SetValue(GlobalVariableSet.GlobalKeys.UomdataVersion, null);
            global.SetValue(GlobalVariableSet.GlobalKeys.WindowSettingVersion, null);

            // DBからドライバ型式に対応するデータバージョンを取得します
            string driverDataVersion = selectedDriver_.DataVersion;
            if (string.IsNullOrEmpty(driverDataVersion) || !ManageXml.IsDataVersion(driverDataVersion))
            {
                driverDataVersion = ManageXml.getLatestVersion();
            }

            // データバージョンを確認した後、データバージョンをGlobalVariableSetに格納します
            if (char.IsLetter(driverDataVersion[0]) && char.IsUpper(driverDataVersion[0]))
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.UomdataVersion, driverDataVersion);
            }
            else if (char.IsLetter(driverDataVersion[0]) && char.IsLower(driverDataVersion[0]))
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.WindowSettingVersion, driverDataVersion);
            }
            else
            {
                driverDataVersion = ManageXml.getLatestVersion();
                global.SetValue(GlobalVariableSet.GlobalKeys.UomdataVersion, driverDataVersion);
            }
        }

        /// <summary>
        /// 選択したモータをGlobalVariableSetに反映します。
        /// </summary>
        /// <param name="global">更新対象のGlobalVariableSet</param>
        /// <param name="sjNo">SJ番。</param>
        /// <param name="motorNo">モータNo</param>
        private void UpdateGlobalMotorParameters(GlobalVariableSet global, string sjNo, int motorNo)
        {
            // 値の変更
            IMotorProductClassification classification = selectedMotorProductClassification_.Model;
            // Classification, series and model must all be selected, because none is checked for
            // null here.
            IMotorSeries series = selectedMotorSeries_.Model;
            IMotorModel motor = selectedMotorModel_.Model;

            global.SetValue(GlobalVariableSet.GlobalKeys.SJNo, sjNo);
            global.SetValue(GlobalVariableSet.GlobalKeys.RatingTorque, motor.RatingTorque);
            global.SetValue(GlobalVariableSet.GlobalKeys.RatingSpeed, motor.RatingSpeed);
            global.SetValue(GlobalVariableSet.GlobalKeys.RatingOutput, motor.RatingOutput);
            // The PeakTorque key receives the motor's PeakTorque value.
            global.SetValue(GlobalVariableSet.GlobalKeys.PeakTorque, motor.PeakTorque);
            global.SetValue(GlobalVariableSet.GlobalKeys.RotorInertiaF, motor.RotorInertiaF);
            global.SetValue(GlobalVariableSet.GlobalKeys.RotorInertiaL, motor.RotorInertiaL);
            global.SetValue(GlobalVariableSet.GlobalKeys.SensorType, motor.SensorType);
            global.SetValue(GlobalVariableSet.GlobalKeys.SensorOffset, motor.SensorOffset);
            global.SetValue(GlobalVariableSet.GlobalKeys.MotorClassType, classification.MotorClassificationKey);
            global.SetValue(GlobalVariableSet.GlobalKeys.MotorClassTypeCaption, classification.MotorClassificationCaption);
            global.SetValue(GlobalVariableSet.GlobalKeys.MotorSeriesCaption, series.MotorSeriesCaption);
            // The special mode flag is stored as the string "1" or "0".
            string specialMotor = "0";
            if (isSpecialMotorMode_)
            {
                specialMotor = "1";
            }
            global.SetValue(GlobalVariableSet.GlobalKeys.GlobalMotorSpecialFlag, specialMotor);
            global.SetValue(GlobalVariableSet.GlobalKeys.MotorID, motor.MotorType);
            global.SetValue(GlobalVariableSet.GlobalKeys.MotorName, motor.MotorTypeCaption);
            // The original and the current motor number both start from the decided number.
            global.SetValue(GlobalVariableSet.GlobalKeys.OriginalMotorNo, motorNo.ToString());
            global.SetValue(GlobalVariableSet.GlobalKeys.MotorNo, motorNo.ToString());
        }

        /// <summary>
        /// 選択したエンコーダをGlobalVariableSetに反映します。
        /// </summary>
        /// <param name="global">更新対象のGlobalVariableSet</param>
        private void UpdateGlobalEncoderParameters(GlobalVariableSet global)
        {
            // Output-system globals are written only when encoder types are listed. The parameter
            // values are copied regardless.
            IMotorModel motor = selectedMotorModel_.Model;

            if (CanSelectMotorEncoderType)
            {
                IEncoderType type = selectedMotorEncoderType_.Model;
                global.SetValue(GlobalVariableSet.GlobalKeys.MTOutputSystem, type.Type.ToString());
                global.SetValue(GlobalVariableSet.GlobalKeys.MTOutputSystemCaption, type.Caption);
            }

            // エンコーダパラメータを作成し、設定します。
            var container = CreateEncoderParameters();

            // Null entries are skipped. Index i is cast straight to ParameterKeys, so slot i of
            // the array is stored under ParameterKeys value i.
            for (int i = 0; i < container.Length; i++)
            {
                if (container[i] != null)
                {
                    global.ParameterValuesInstance.SetValue((GlobalVariableSet.ParameterValues.ParameterKeys)i, container[i].ToString());
                }
            }
        }

        /// <summary>
        /// エンコーダパラメータを作成・取得します。
        /// </summary>
        /// <returns>エンコーダパラメータのリスト</returns>
        private int?[] CreateEncoderParameters()
        {
            // Builds one nullable int per parameter index. Model defaults come first, then
            // command-speed fill-ins, then encoder, resolution and sensor values. The visible
            // screen fields go last and override everything before them.
            int?[] container = new int?[(int)DeviceParameterKeys.ParameterMaxCount];
            Int32 result;

            // モータ情報取得に有る場合はそれを取得
            IMotorModel motor = selectedMotorModel_.Model;
            if (motor != null)
            {
                // Model parameters are copied from index 6 onwards; lower slots get values only
                // from the encoder steps below.
                for (int i = 6; i < (int)DeviceParameterKeys.ParameterMaxCount; i++)
                {
                    // Parseable strings are used as they are.
                    if (Int32.TryParse(motor.Parameters[i], out result))
                    {
                        container[i] = result;
                    }
                    else
                    {
                        // Unparseable entries at 46, 47 and 48 become 0, and P080 and P081 become
                        // 3000; any other unparseable entry stays null and is never written.
                        if (i == 46 || i == 47 || i == 48)
                        {
                            container[i] = 0;
                        }
                        else if (i == (int)DeviceParameterKeys.P080 || i == (int)DeviceParameterKeys.P081)
                        {
                            container[i] = 3000;
                        }
                    }
                }
            }

            // p013値が300より大きい場合は全指令速度パラメータにp013値×10、それ以外の場合は3000
            if (300 < container[(int)DeviceParameterKeys.P013])
            {
                // Worked cases: P013 = 500 gives 5000, P013 = 200 gives 3000, and a null P013 also
                // gives 3000, because the lifted comparison is false.
                result = container[(int)DeviceParameterKeys.P013].Value * 10;
            }
            else
            {
                result = 3000;
            }
            // Each number in Speed is an index into the container, and every one of them receives
            // the same command speed.
            for (int i = 0; i < Speed.Length; ++i)
            {
                container[Speed[i]] = result;
            }
            // ネットワーク型以外はパルスパラメータにも指令速度を設定
            if ((int)NetworkTypes.HighOrderCommunication != selectedDriver_.NetworkType)
            {
                // Pulse slots are filled only for drivers whose NetworkType is not
                // HighOrderCommunication.
                for (int i = 0; i < Pulse.Length; ++i)
                {
                    container[Pulse[i]] = result;
                }
            }
            // The NC slots are always filled.
            for (int i = 0; i < NC.Length; ++i)
            {
                container[NC[i]] = result;
            }            
            // The SSCNET slots are filled only for the "HB" driver function.
            if (selectedDriverFunction_.Model.DriverFunctionKey == "HB")
            {
                for (int i = 0; i < SSCNET.Length; ++i)
                {
                    container[SSCNET[i]] = result;
                }
            }
            // Motor numbers 0 and 19999 stop here, so no encoder, resolution, sensor or screen
            // values are added.
            if (motor.MotorNo == 0 || motor.MotorNo == 19999)
            {
                return container;
            }

            // 表示しているモータエンコータイプから
            if (CanSelectMotorEncoderType)
            {
                // Needs CanSelectMotorEncoderType above, so models with no listed encoder types
                // skip the whole block.
                if (selectedMotorEncoderResolution_ != null)
                {
                    IEncoderResolution resolution = selectedMotorEncoderResolution_.Model;
                    if (Int32.TryParse(resolution.P061, out result))
                    {
                        container[(int)DeviceParameterKeys.P061] = result;
                    }
                    if (Int32.TryParse(resolution.P062, out result))
                    {
                        container[(int)DeviceParameterKeys.P062] = result;
                    }
                    if (Int32.TryParse(resolution.P063, out result))
                    {
                        container[(int)DeviceParameterKeys.P063] = result;
                    }
                    if (Int32.TryParse(resolution.P064, out result))
                    {
                        container[(int)DeviceParameterKeys.P064] = result;
                    }
                    if (Int32.TryParse(resolution.P065, out result))
                    {
                        container[(int)DeviceParameterKeys.P065] = result;
                    }
                    if (Int32.TryParse(resolution.P066, out result))
                    {
                        container[(int)DeviceParameterKeys.P066] = result;
                    }
                    if (Int32.TryParse(resolution.P067, out result))
                    {
                        container[(int)DeviceParameterKeys.P067] = result;
                    }
                    // P069 can be set three times: from the resolution, then the pole sensor, then
                    // the visible offset. The last of these wins.
                    if (Int32.TryParse(resolution.P069, out result))
                    {
                        container[(int)DeviceParameterKeys.P069] = result;
                    }
                }
                // The encoder type adds P001 and P060.
                if (selectedMotorEncoderType_ != null)
                {
                    IEncoderType type = selectedMotorEncoderType_.Model;
                    if (Int32.TryParse(type.P001, out result))
                    {
                        container[(int)DeviceParameterKeys.P001] = result;
                    }
                    if (Int32.TryParse(type.P060, out result))
                    {
                        container[(int)DeviceParameterKeys.P060] = result;
                    }
                }
                // This can be the hidden default sensor chosen by SelectMotorPoleSensor.
                if (selectedMotorPoleSensor_ != null)
                {
                    IPoleSensor poleSensor = selectedMotorPoleSensor_.Model;
                    if (Int32.TryParse(poleSensor.P002, out result))
                    {
                        container[(int)DeviceParameterKeys.P002] = result;
                    }
                    if (Int32.TryParse(poleSensor.P068, out result))
                    {
                        container[(int)DeviceParameterKeys.P068] = result;
                    }
                    if (Int32.TryParse(poleSensor.P069, out result))
                    {
                        container[(int)DeviceParameterKeys.P069] = result;
                    }
                }
            }


            // 表示しているパラメータがある場合はそれを取得(エンコーダ系より優先)
            if (IsEncoderScaleResolutionVisible)
            {
                // The cast truncates: 2.5 becomes 250000, and 1.2345678 becomes 123456.
                container[(int)DeviceParameterKeys.P062] = (int)(encoderScaleResolution_ * 100000);
            }
            if (IsEncoderScalePitchVisible)
            {
                container[(int)DeviceParameterKeys.P063] = (int)(encoderScalePitch_ * 100000);
            }
            if (IsEncoderPulsePerScalePitchVisible)
            {
                container[(int)DeviceParameterKeys.P064] = encoderPulsePerScalePitch_;
            }
            if (IsEncoderScaleSetRadiusVisible)
            {
                // The radius uses a factor of 1000, so 1.5 becomes 1500.
                container[(int)DeviceParameterKeys.P065] = (int)(encoderScaleSetRadius_ * 1000);
            }
            // The direction is written only when shown and chosen.
            if (IsMotorEncoderInputDirectionVisible && selectedMotorEncoderInputDirection_ != null)
            {
                IEncoderInputDirection direction = selectedMotorEncoderInputDirection_.Model;
                container[(int)DeviceParameterKeys.P066] = direction.Direction;
            }
            if (IsPoleSensorOffsetVisible)
            {
                // The offset uses a factor of 1000 and overrides any P069 set above.
                container[(int)DeviceParameterKeys.P069] = (int)(poleSensorOffset_ * 1000);
            }

            return container;
        }

        #region [データ確認-接続中デバイス]
        /// <summary>
        /// 接続デバイスの親和性チェックを行います。
        /// </summary>
        /// <param name="isDrop">ドロップからの取得の場合はtrue</param>
        /// <param name="sjNo">第一引数に返すSJ番</param>
        /// <param name="isDeviceAccessPermitMode">第二引数にデバイスアクセス可か否かを返すパラメータ</param>
        /// <returns>volボタンが何か押された場合falseを返す</returns>
        private bool CheckDeviceCompatibility(bool isDrop, out string sjNo, out bool isDeviceAccessPermitMode)
        {
            // Starts false; only CheckDeviceAccessable sets it true.
            isDeviceAccessPermitMode = false;       //デバイスアクセス可か否かを取得

            IDeviceConnectService service = ServiceFactory.Instance.DeviceConnectService;
            DeviceMotorSetting deviceData;
            try
            {
                deviceData = service.ReadDeviceMotorSetting(0);
            }
            catch (ServiceException e)
            {
                // A connection error means no device, so deciding continues with the selected
                // model's SJ number. Any other service error stops it.
                if (!e.IsConnectionError)
                {
                    Logger.ErrorException(LOG_EVENT_ID, e);
                    ShowErrorMessage(e.MessageKey, e.MessageArgs);
                    sjNo = null;
                    return false;
                }
                // 未接続の場合は選択中の型式のSJ番で続行
                sjNo = selectedMotorModel_.Model.SjNo;
                return true;
            }
            // Devices not in access-permit mode get the driver check, then the motor check unless
            // the data came from a dropped file.
            if (!deviceData.IsDeviceAccessPermitMode)
            {
                if (!CheckDriverCompatibility(deviceData, isDrop))
                {
                    sjNo = null;
                    return false;
                }
                // For a dropped file the motor check, and any device write, is skipped after the
                // driver check passes.
                if (isDrop)
                {
                    sjNo = selectedMotorModel_.Model.SjNo;
                    return true;
                }
                if (!CheckMotorCompatibility(deviceData, out sjNo))
                {
                    return false;
                }
            }
            else
            {
                // Devices in access-permit mode are handled separately, and the result there
                // decides everything.
                return CheckDeviceAccessable(deviceData, out sjNo, out isDeviceAccessPermitMode);
            }

            return true;
        }

        /// <summary>
        /// デバイスアクセス可の状態を解除するか否かのチェックを行います。
        /// </summary>
        /// <param name="deviceData">接続中デバイスから取得したデータ</param>
        /// <param name="sjNo">第二引数に返すSJ番</param>
        /// <param name="isDeviceAccessPermitMode">第三引数にデバイスアクセス可か否かを返すパラメータ</param>
        /// <returns>volボタンが何か押された場合falseを返す</returns>
        private bool CheckDeviceAccessable(DeviceMotorSetting deviceData, out string sjNo, out bool isDeviceAccessPermitMode)
        {
            //デバイスアクセス可能性
            isDeviceAccessPermitMode = true;

            // Stay empty for a series type the switch does not handle. They then cannot match the
            // selected keys unless those are empty too.
            string msD = string.Empty;
            string mnD = string.Empty;


            //MT上のデータを取得
            switch (appUsb_.SeriesType(Usb.AccessModeCheck.IsTouch))
            {
                // The device's series and model are read over USB and compared with the selected
                // series and function keys.
                case Usb.SeriesTypes.VC2:
                    msD = "VC2";
                    mnD = appUsb_.VC2TypeByData(appUsb_.VC2Type(Usb.AccessModeCheck.IsTouch));
                    break;

                case Usb.SeriesTypes.VPS:
                    msD = "VPS";
                    mnD = appUsb_.VPSTypeByData(appUsb_.VPSType(Usb.AccessModeCheck.IsTouch));
                    break;

                case Usb.SeriesTypes.VPH:
                    msD = "VPH";
                    mnD = appUsb_.VPHTypeByData(appUsb_.VPHType(Usb.AccessModeCheck.IsTouch));
                    break;
            }

            //前回選択時のデータ
            string msF = selectedDriverSeries_.Model.DriverSeriesKey;
            string mnF = selectedDriverFunction_.Model.DriverFunctionKey;

            // A match asks whether to leave access-permit mode. Yes keeps it, No clears it, and
            // both continue with the selected SJ number; Cancel stops.
            if (msD == msF && mnD == mnF)
            {
                MessageBoxResult retVal = ShowMessage(MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, "selectDeviceDeviceAccessPermitMessage");
                switch (retVal)
                {
                    //YESの場合
                    case MessageBoxResult.Yes:
                        sjNo = selectedMotorModel_.Model.SjNo;
                        return true;

                    //NOの場合
                    case MessageBoxResult.No:
                        isDeviceAccessPermitMode = false;       //デバイスアクセス可か否かをfalseに更新
                        sjNo = selectedMotorModel_.Model.SjNo;
                        return true;

                    //Cancelの場合
                    default:
                        sjNo = null;
                        return false;
                }
            }
            else
            {
                // A mismatch offers to take the device's settings. Yes rebuilds the screen from
                // the device and continues only if that succeeded; No keeps the user's choice
                // without access-permit mode.
                MessageBoxResult retVal = ShowMessage(MessageBoxButton.YesNoCancel, MessageBoxImage.Question, "selectDeviceDiscrepancyInfoMessage");
                switch (retVal)
                {
                    //YESの場合
                    case MessageBoxResult.Yes:
                        // Called non-silently, so a failed match shows its own message.
                        bool successReflect = ReflectDeviceSettingToViewItem(deviceData, false);
                        // 反映後に選択されている型式のSJ番を返す
                        sjNo = deviceData.SjNo;
                        if (selectedMotorModel_ != null)
                        {
                            sjNo = selectedMotorModel_.Model.SjNo;
                        }
                        return successReflect;

                    //NOの場合
                    case MessageBoxResult.No:
                        isDeviceAccessPermitMode = false;       //デバイスアクセス可か否かをfalseに更新
                        sjNo = selectedMotorModel_.Model.SjNo;
                        return true;

                    //Cancelの場合
                    default:
                        sjNo = null;
                        return false;
                }
            }
        }
        #endregion

        #region [ドライバ親和性チェック]
        /// <summary>
        /// 接続中デバイスから取得したデータとの親和性チェックを行います。
        /// </summary>
        /// <param name="deviceData">接続中デバイスから取得したデータ</param>
        /// <param name="isDrop">ドロップからの取得の場合はtrue</param>
        /// <returns>true:OKボタンが押された時のみ</returns>
        private bool CheckDriverCompatibility(DeviceMotorSetting deviceData, bool isDrop)
        {
            // 入力電源・出力容量・主電源のみで判定する
            if (deviceData.InputPowerType == selectedDriver_.InputPowerType &&
                deviceData.InputVoltage == selectedDriver_.InputPowerValue &&
                deviceData.MainPowerType == selectedDriver_.MainPowerType &&
                deviceData.DeviceCapacity == selectedDriver_.Capacity)
            {
                // Only the input power type, input voltage, main power type and capacity are
                // compared; other driver fields may differ.
                return true;
            }

            // For a dropped file the user can only accept or stop; the selection is not changed.
            if (isDrop)
            {
                if (ShowMessage(MessageBoxButton.YesNo, MessageBoxImage.Exclamation, "selectDeviceDeviceDifferenceWarningOnDrop") != MessageBoxResult.Yes)
                {
                    return false;
                }
                return true;
            }

            // Yes reselects the driver from the device, but the method still returns false below.
            // The user then reviews the new selection and decides again.
            if (ShowMessage(MessageBoxButton.YesNo, MessageBoxImage.Exclamation, "selectDeviceDeviceDifferenceWarningMessage") == MessageBoxResult.Yes)
            {
                // デバイスから取得したデータからDBで型式を再取得
                DeviceSelection selection = ServiceFactory.Instance.DeviceConnectService.SelectDevice(deviceData, isSpecialMotorMode_);
                // Any result other than the two not-found cases is shown.
                if (selection.Result != SelectDeviceResult.DriverNotFound &&
                    selection.Result != SelectDeviceResult.DriverMotorNotFound)
                {
                    // Driver-only, so the motor lists are not rebuilt from the device selection.
                    ReflectToViewItem(selection, deviceData, true);
                    ShowMessage(MessageBoxButton.OK, MessageBoxImage.Asterisk, "selectDeviceDeviceAutoSelectInformationMessage");
                }
                else
                {
                    EnumDriverSeries();
                    ShowMessage(MessageBoxButton.OK, MessageBoxImage.Exclamation, "selectDeviceDeviceNotFoundWarningMessage");
                }
            }
            // Every path that reaches this point cancels deciding.
            return false;
        }
        #endregion

        #region [モータ親和性チェック]
        /// <summary>
        /// モータ親和性チェックを行います。
        /// </summary>
        /// <param name="deviceData">接続中デバイスから取得したデータ</param>
        /// <param name="sjNo">SJ番</param>
        /// <returns>volボタンが何か押された場合falseを返す</returns>
        private bool CheckMotorCompatibility(DeviceMotorSetting deviceData, out string sjNo)
        {
            // An SJ number outside the model's list offers to take the device's settings. If it is
            // inside, the motor and encoder parameters are compared.
            if (!selectedMotorModel_.Model.ContainsSjNo(deviceData.SjNo))
            {
                MessageBoxResult retVal = ShowMessage(MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk, "selectDeviceDiscrepancyInfoMessage");
                switch (retVal)
                {
                    //YESの場合
                    case MessageBoxResult.Yes:
                        // Yes continues with the device's SJ number only if its data resolves into
                        // a selection.
                        sjNo = deviceData.SjNo;
                        return ReflectDeviceSettingToViewItem(deviceData, false);

                    //NOの場合
                    case MessageBoxResult.No:
                        // No keeps the selected model's SJ number and continues.
                        sjNo = selectedMotorModel_.Model.SjNo;
                        break;

                    //Cancelの場合
                    default:
                        sjNo = null;
                        return false;
                }
            }
            else
            {
                // A matching SJ number is used unless the user later writes new settings.
                sjNo = deviceData.SjNo;

                bool isEncoderTypeChanged;
                // Differences are reported only in this branch. A device with the same SJ number
                // and identical values passes without a prompt.
                if (CompareMotorEncoderParameters(deviceData, out isEncoderTypeChanged))
                {
                    string messageKey = "selectDeviceParametersDifferenceWarningMessage";
                    // A device whose MotorNo is 0 gets a different prompt key.
                    if (deviceData.MotorNo == 0)
                    {
                        messageKey = "selectDeviceParametersSetWarningMessage";
                    }
                    MessageBoxResult retVal = ShowMessage(MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, messageKey);
                    switch (retVal)
                    {
                        //YESの場合
                        case MessageBoxResult.Yes:
                            try
                            {
                                // Writes the settings and may restart the device; any exception
                                // stops deciding.
                                SetupDeviceMotor();
                                // After a write the selected model's SJ number is used.
                                sjNo = selectedMotorModel_.Model.SjNo;
                            }
                            catch (ServiceException e)
                            {
                                Logger.ErrorException(LOG_EVENT_ID, e);
                                ShowErrorMessage(e.MessageKey, e.MessageArgs);
                                return false;
                            }
                            catch (UsbException u)
                            {
                                Logger.ErrorException(LOG_EVENT_ID, u);
                                ShowErrorMessage("commonUsbAccessError");
                                return false;
                            }
#pragma warning disable RCS1075, CA1031
                            catch (Exception e)
#pragma warning restore RCS1075, CA1031
                            {
                                Logger.ErrorException(LOG_EVENT_ID, e);
                                ShowErrorMessageText(e.Message);
                                return false;
                            }

                            //エンコーダ変更時の注意メッセージ
                            if (isEncoderTypeChanged)
                            {
                                // Shown only when the encoder type itself differed and the type
                                // has a message to show.
                                string encoderChangeMessage = selectedMotorEncoderType_.Model.EncoderChangeMessage;
                                if (!string.IsNullOrEmpty(encoderChangeMessage))
                                {
                                    ShowMessage(encoderChangeMessage, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                            }
                            break;

                        //NOの場合
                        case MessageBoxResult.No:
                            sjNo = selectedMotorModel_.Model.SjNo;
                            break;

                        //Cancelの場合
                        default:
                            sjNo = null;
                            return false;
                    }
                }
            }
            // Reached for a No answer or a successful write.
            return true;
        }

        /// <summary>
        /// 接続中デバイスから取得した値をビューアイテムの画面反映します。
        /// </summary>
        /// <param name="deviceData">接続中デバイスから取得したデータ</param>
        /// <param name="isSilent">true:自動連続接続のサイレントモードをする</param>
        private bool ReflectDeviceSettingToViewItem(DeviceMotorSetting deviceData, bool isSilent)
        {
            // Non-success results still fill as much of the screen as possible and return false,
            // with a message only when not silent.
            DeviceSelection selection = ServiceFactory.Instance.DeviceConnectService.SelectDevice(deviceData, isSpecialMotorMode_);
            if (selection.Result != SelectDeviceResult.Success)
            {
                // Message priority: a data error beats DriverNotFound, which beats any other
                // failure.
                string messageKey = "selectDeviceNonCompliantMotorErrorMessage";
                if (selection.Result == SelectDeviceResult.DriverNotFound)
                {
                    messageKey = "selectDeviceNotRegistDeviceInfoErrorMessage";
                }
                if (deviceData.IsDataError)
                {
                    messageKey = "selectDeviceConectDataErrorMessage";
                }

                // USBデータに不足がある場合はビューアイテムの画面への反映より前にドライバシリーズ一覧のみ
                // 取得して描画してしまう
                if (selection.SelectedDriverSeries == null)
                {
                    // Without a resolved driver series only the series list is shown.
                    EnumDriverSeries();
                }
                else
                {
                    //ビューアイテムの画面への反映
                    ReflectToViewItem(selection, deviceData, false);
                }
                if (!isSilent)
                {
                    ShowErrorMessage(messageKey);
                }
                return false;
            }
            // Success builds the screen including the device's scale values.
            ReflectToViewItem(selection, deviceData, false);
            return true;
        }
        #endregion

        #region [USBデータ読込み＆反映]
        /// <summary>
        /// USBデータを書込／編集します。
        /// </summary>
        private void SetupDeviceMotor()
        {
            // The motor settings and encoder parameters are written before the restart flag is set
            // and the restart is requested.
            WriteMotorParameters();
            WriteMotorEncoderParameters();

            // Set on the device before a restart is offered.
            appUsb_.SetRestartFlag();

            // 再起動に必要なパラメータを取得
            RestartCheckCondition checkCondition =
                ReadDeviceRestartInfo(selectedDriverSeries_.Model.DriverSeriesKey,
                                      selectedDriverFunction_.Model.DriverFunctionKey,
                                      selectedDriver_.DataVersion);

            // Devices with HighOrderCommunication in tuning mode use the tuning-to-communication
            // restart; all others use the plain restart.
            if ((int)NetworkTypes.HighOrderCommunication == selectedDriver_.NetworkType &&
                appUsb_.GetFunctionMode() == Usb.NetworkModes.Tunning)
            {
                ExecuteRestartForNetWorkSupportDevice(checkCondition);
            }
            else
            {
                ExecuteRestart(checkCondition);
            }
        }

        /// <summary>
        /// モータパラメータデータを書き込みます。
        /// </summary>
        private void WriteMotorParameters()
        {
            DeviceMotorSetting data = new DeviceMotorSetting();
            // In special mode only MotorNo 19999 is written, and every encoder field keeps the
            // DeviceMotorSetting defaults.
            data.MotorNo = (isSpecialMotorMode_) ? 19999 : selectedMotorModel_.Model.MotorNo;
            if (!isSpecialMotorMode_)
            {
                data.EncoderNo = selectedMotorEncoderType_.Model.Type;
                data.EncoderResolution = (selectedMotorEncoderResolution_ != null) ? selectedMotorEncoderResolution_.Model.EncoderResolution : -1;
                // Hidden values are sent as -1; a visible scale resolution of 2.5 is sent as
                // 250000.
                data.ScaleResolution = (IsEncoderScaleResolutionVisible) ? (int)(encoderScaleResolution_ * 100000) : -1;
                data.ScalePitch = (IsEncoderScalePitchVisible) ? (int)(encoderScalePitch_ * 100000) : -1;
                data.PulsePerScalePitch = (IsEncoderPulsePerScalePitchVisible) ? encoderPulsePerScalePitch_ : -1;
                data.ScaleSetRadius = (IsEncoderScaleSetRadiusVisible) ? (int)(encoderScaleSetRadius_ * 1000) : -1;
                data.EncoderInputDirection = (IsMotorEncoderInputDirectionVisible && selectedMotorEncoderInputDirection_ != null) ? selectedMotorEncoderInputDirection_.Model.Direction : -1;
                data.MagneticPoleSensorType = (selectedMotorPoleSensor_ != null) ? selectedMotorPoleSensor_.Model.Type : -1;
                data.MagneticPoleSensorOffset = (IsPoleSensorOffsetVisible) ? (int)(poleSensorOffset_ * 1000) : -1;
            }
            // Written to slot 0, the slot ReadDeviceMotorSetting reads.
            ServiceFactory.Instance.DeviceConnectService.WriteDeviceMotorSetting(0, data);
        }

        /// <summary>
        /// モータエンコーダパラメータデータを書き込みます。
        /// </summary>
        private void WriteMotorEncoderParameters()
        {
            // The motor model's own classification key is used for the lookup, not the selected
            // classification item.
            string driverSeriesKey = selectedDriverSeries_.Model.DriverSeriesKey;
            string motorClassficationKey = selectedMotorModel_.Model.MotorClassificationKey;
            string driverFunctionKey = selectedDriverFunction_.Model.DriverFunctionKey;

            var container = CreateEncoderParameters();

            for (int i = 0; i < container.Length; i++)
            {
                if (container[i] != null)
                {
                    // Index 62 becomes "P062", and 5 becomes "P005".
                    string paramKey = string.Format("P{0:000}", i);
                    // The parameter definition's device_no attribute names where on the device the
                    // value is stored.
                    string deviceCodeString = LanguageXmlSettings.getTranslatedValue(
                        ParameterSettingWindow.GetParameterNode(driverSeriesKey,
                            motorClassficationKey,
                            paramKey,
                            null,
                            driverFunctionKey).Attributes["device_no"]);

                    // Split fills both outputs from the device_no text.
                    Usb.DeviceTypes deviceType = Usb.DeviceTypes.M;
                    int deviceCode = 0;
                    Usb.SplitDeviceCode(deviceCodeString, out deviceType, out deviceCode);
                    // Each value is written as long data.
                    appUsb_.WriteLongData(deviceType, deviceCode, container[i].Value);
                }
            }
        }
        #endregion

        #region [リスタート]
        /// <summary>
        /// ネットワーク対応機器にはリスタート処理を実行します。
        /// </summary>
        private void ExecuteRestartForNetWorkSupportDevice(RestartCheckCondition checkCondition)
        {
            // チューニングモードでなければ再起動しない。
            if (!appUsb_.IsAvailableReboot())
            {
                // Ordered as: check the device can reboot, ask the user, check again, then switch
                // to communication mode.
                ShowMessage(MessageBoxButton.OK, MessageBoxImage.Exclamation, "selectDeviceMotorParameterReflectingAfterRebootMessage");
                return;
            }

            // 再起動してよいか確認
            if (ShowMessage(MessageBoxButton.YesNo, MessageBoxImage.Question, "selectDeviceMotorRebootMessage") != MessageBoxResult.Yes)
            {
                // Declining leaves the written settings on the device without a restart.
                return;
            }

            // 再度、再起動可能かどうが確認
            if (!appUsb_.IsAvailableReboot())
            {
                // The second check covers the time the question was open.
                ShowMessage(MessageBoxButton.OK, MessageBoxImage.Exclamation, "selectDeviceMotorCantRebootMessage");
                return;
            }

            // チューニング→通信モード再起動を行う
            RestartDeviceForCommunicationMode(checkCondition);
        }

        /// <summary>
        /// チューニングモード専用機器には再起動処理を実行します
        /// </summary>
        private void ExecuteRestart(RestartCheckCondition checkCondition)
        {
            // MTON信号がONの場合は再起動できない
            if (appUsb_.IsMTONSignalOn())
            {
                // A set MTON signal blocks the restart before the user is asked.
                ShowMessage(MessageBoxButton.OK, MessageBoxImage.Exclamation, "selectDeviceParametersChangedCantRestartMessage");
                return;
            }

            // 再起動してよいかの確認
            if (ShowMessage(MessageBoxButton.YesNo, MessageBoxImage.Question, "selectDeviceParametersChangedInformationMessage") != MessageBoxResult.Yes)
            {
                // 再起動しないのならこっちに返ってくる

                return;
            }

            // 再度、再起動可能かどうが確認
            if (appUsb_.IsMTONSignalOn())
            {
                // Checked again after the question, so a signal that came on while the dialog was
                // open still blocks the restart.
                ShowMessage(MessageBoxButton.OK, MessageBoxImage.Exclamation, "selectDeviceCantExecuteRestartMessage");
                return;
            }

            // 再起動を行う
            RestartDevice(checkCondition);
        }

        /// <summary>
        /// 選択しているパラメータと接続中のデバイスのパラメータを比較します。
        /// </summary>
        /// <param name="deviceData">接続中デバイスから取得したデータ</param>
        /// <param name="isEncoderTypeChanged">エンコーダタイプが異なるか否か</param>
        /// <returns>パラメータに差異があるか否か</returns>
        private bool CompareMotorEncoderParameters(DeviceMotorSetting deviceData, out bool isEncoderTypeChanged)
        {
            // Reports whether the device differs from the screen, comparing values in the same
            // device units used when writing. Worked case: a visible pitch of 0.5 is compared as
            // 50000.
            isEncoderTypeChanged = false;

            if (isSpecialMotorMode_)
            {
                // In special mode the only check is whether the device already holds MotorNo
                // 19999.
                return (deviceData.MotorNo != 19999);
            }

            if (IsSelectedGeneralMotorType)
            {
                // An encoder type mismatch is flagged separately so the caller can show the type's
                // change message.
                if (selectedMotorEncoderType_ != null && deviceData.EncoderNo != selectedMotorEncoderType_.Model.Type)
                {
                    isEncoderTypeChanged = true;
                    return true;
                }
            }

            // Checked for every motor type; a general-type model also needs the encoder checks
            // below.
            if (deviceData.MotorNo != selectedMotorModel_.Model.MotorNo)
            {
                return true;
            }
            if (IsSelectedGeneralMotorType)
            {
                // The resolution is compared only when a resolution list is shown.
                if (CanSelectMotorEncoderResolution && selectedMotorEncoderResolution_ != null && deviceData.EncoderResolution != selectedMotorEncoderResolution_.Model.EncoderResolution)
                {
                    return true;
                }
                if (IsEncoderScaleResolutionVisible && deviceData.ScaleResolution != (int)(encoderScaleResolution_ * 100000))
                {
                    return true;
                }
                // Pitch is rounded before comparing; the other scaled values are truncated.
                if (IsEncoderScalePitchVisible && deviceData.ScalePitch != (int)Math.Round(encoderScalePitch_ * 100000))
                {
                    return true;
                }
                if (IsEncoderPulsePerScalePitchVisible && deviceData.PulsePerScalePitch != encoderPulsePerScalePitch_)
                {
                    return true;
                }
                if (IsEncoderScaleSetRadiusVisible && deviceData.ScaleSetRadius != (int)(encoderScaleSetRadius_ * 1000))
                {
                    return true;
                }
                // The direction is compared only when shown.
                if (IsMotorEncoderInputDirectionVisible && deviceData.EncoderInputDirection != selectedMotorEncoderInputDirection_.Model.Direction)
                {
                    return true;
                }
                // The sensor is compared only when sensor rows are shown.
                if (CanSelectMotorPoleSensor && selectedMotorPoleSensor_ != null && deviceData.MagneticPoleSensorType != selectedMotorPoleSensor_.Model.Type)
                {
                    return true;
                }
                if (IsPoleSensorOffsetVisible && deviceData.MagneticPoleSensorOffset != (int)(poleSensorOffset_ * 1000))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #endregion

        #region [特殊モータ指定モード切り替えに関する処理]
        /// <summary>
        /// 特殊モータ指定モード切り替えボタンを表します。
        /// </summary>
        public ICommand SwitchMotorModeCommand
        {
            get
            {
                if (switchMotorModeCommand_ == null)
                {
                    // No CanExecute delegate, so the toggle is always available.
                    switchMotorModeCommand_ = new DelegateCommand(
                        ExceuteSwitchMotorMode);
                }
                return switchMotorModeCommand_;
            }
        }

        /// <summary>
        /// 特殊モータ指定モード切り替えボタン押下処理を行います。
        /// </summary>
        private void ExceuteSwitchMotorMode()
        {
            // Only flips the flag; the current lists stay as they are.
            IsSpecialMotorMode = !IsSpecialMotorMode;
        }
        #endregion

        #region [表示言語切り替え処理に関する処理]
        /// <summary>
        /// 表示言語切り替えクリック時を表します。
        /// </summary>
        public ICommand ChangeDisplayLanguageCommand
        {
            get
            {
                if (changeDisplayLanguageCommand_ == null)
                {
                    // The command parameter is the language item the user picked.
                    changeDisplayLanguageCommand_ = new DelegateCommand<DisplayLanguageViewItem>(
                        ChangeDisplayLanguage);
                }
                return changeDisplayLanguageCommand_;
            }
        }

        /// <summary>
        /// 言語切替処理を行います。
        /// </summary>
        private void ChangeDisplayLanguage(DisplayLanguageViewItem language)
        {
            //言語切替
            SwitchLangVm.SwitchLanguageCommand.Execute(language);

            // The import mode is read so the relaunched copy starts in the same mode.
            GlobalVariableSet global = GlobalVariableSet.Instance;

            // The language switch option is always added first.
            string args = "/SWITCH_LANG";

            // 読込みモードオプション追加
            ImportModes? importMode = global.GetValue(GlobalVariableSet.GlobalKeys.ImportMode) as ImportModes?;
            // Adds the option for the current import mode, if any.
            if (importMode == ImportModes.Import)
            {
                args += string.Format(" {0}", "/IMPORT");
            }
            else if (importMode == ImportModes.ModelImport)
            {
                args += string.Format(" {0}", "/MODEL_IMPORT");
            }

            // 再起動フラグをたて、コマンドライン引数を指定してウィンドウを閉じる
            global.SetValue(GlobalVariableSet.GlobalKeys.RestartFlag, true);
            // Closing triggers OnUninitialize, which starts the new process with these arguments.
            RebootApplication(args);
        }
        /// <summary>
        /// 終了時にアプリケーションを再起動します。
        /// </summary>
        /// <param name="args">再起動時に指定するコマンドライン引数文字列</param>
        public void RebootApplication(string args)
        {
            // Stored for OnUninitialize, which launches the relaunch.
            restartArguments_ = args;
            // Closes with true, the same way the decide path closes.
            base.CloseView(true);
        }
        #endregion

        #region [読み込みモード切り替え処理に関する処理]
        /// <summary>
        /// 読み込みモード切り替えボタンを表します。
        /// </summary>
        public ICommand SwitchImportModeCommand
        {
            get
            {
                if (switchImportModeCommand_ == null)
                {
                    switchImportModeCommand_ = new DelegateCommand(
                        ExceuteSwitchImportMode);
                }
                return switchImportModeCommand_;
            }
        }

        /// <summary>
        /// 読み込みモード切り替えボタン押下処理を行います。
        /// </summary>
        private void ExceuteSwitchImportMode()
        {
            // Only flips the flag.
            IsModelDataImportMode = !IsModelDataImportMode;
        }
        #endregion

        #region [×ボタン押下に関する処理]
        /// <summary>
        /// ×ボタンが押されてたら閉じます
        /// </summary>
        public void Close()
        {
            // Closes with true, like the other close paths.
            base.CloseView(true);
        }
        #endregion

        #region [モデルデータインポートに関する処理]
        /// <summary>
        /// モデルデータインポートボタンを表します。
        /// </summary>
        public ICommand ImportModelDataCommand
        {
            get
            {
                if (importModelDataCommand_ == null)
                {
                    importModelDataCommand_ = new DelegateCommand(
                        ExceuteImportModelData);
                }
                return importModelDataCommand_;
            }
        }

        /// <summary>
        /// モデルデータインポートボタン押下処理を行います。
        /// </summary>
        private void ExceuteImportModelData()
        {
            // Result is read as soon as Raise returns, so it reflects the import only when the
            // window's handler finishes before returning.
            OpenNewWindowNotification notification = new OpenNewWindowNotification();
            openImportModelDataWindowRequest_.Raise(notification);

            // データ取り込みに成功したので再起動する
            if (notification.Result == true)
            {
                // 必要な型式情報以外クリア
                SelectedDriverSeriesIndex = -1;

                // An import started in model-import mode closes instead of relaunching.
                ImportModes? importMode = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.ImportMode) as ImportModes?;

                // モデルインポートモードで開かれている場合は、再起動しない
                if (importMode == ImportModes.ModelImport)
                {
                    // The mode is changed before closing, so OnUninitialize skips the relaunch.
                    GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ImportMode, ImportModes.ModelImportWithImport);
                    Close();
                }
                else
                {
                    // An empty argument string still relaunches, with no options.
                    RebootApplication(string.Empty);
                }
            }
        }
        #endregion

        #region [ドラッグ&ドロップからのデータ取得時の処理]
        /// <summary>
        /// ドロップされたパラメータファイルからセレクト値を取得します。
        /// </summary>
        /// <param name="dropFile">ドロップされたファイルパス</param>
        protected override void OnDropFile(string dropFile)
        {
            // Null means the file could not be read or lacked a required attribute.
            List<string> settings = ReadDeviceMotorInfo(dropFile);
            if (settings == null)
            {
                // 読み込みエラーの場合は返る
                string msg = LanguageXmlSettings.getValue("selectDeviceFileNotEnoughMotorInfoErrorMessage");
                // The file name is appended to the localized message.
                msg += Path.GetFileName(dropFile);
                ShowMessage(msg, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // False when the file's values do not fully resolve; the screen may be partly filled.
            if (!SelectDeviceSettings(settings))
            {
                // 見つからなかったり、規格外だとまる
                ShowErrorMessage("selectDeviceUnitOrMotorInfoNotFoundMessage");
                return;
            }

            // 正しい情報を取得して、選択も終った場合（正常・IDのみ一致）は
            ConnectingDevice connection = DecideDevice(true);
            // Null when the motor cannot be used or a check was cancelled.
            if (connection == null)
            {
                return;
            }

            OpenNewWindowNotification notification
                 = new OpenNewWindowNotification() { Connection = connection };

            // ファイルを開く引数付きでメインツールバーを表示し、ツールバーから
            // ファイルを開く処理（MainToolbarViewModel.OnDropFileSelected）が呼ばれるようにする
            openMainToolbarRequest_.Raise(notification);

            // メインツールバーが表示されたらこのウィンドウは不要なので閉じる
            base.CloseView(true);

            // ドロップされたデータを読込む処理
            IMainToolbarViewModel vm = notification.DataContext as IMainToolbarViewModel;
            // The toolbar view model is taken from the notification after Raise. The dropped file
            // opens only if the handler set DataContext to an IMainToolbarViewModel.
            if (vm != null)
            {
                // Passes the same dropped path so the toolbar opens the file.
                vm.OpenFile(dropFile);
            }
        }
        #region [基本チェック項目]
        /// <summary>
        /// ドロップされたファイルの検査を行います。
        /// </summary>
        /// <param name="dropFiles">ドロップされたファイルパスリスト</param>
        /// <returns>true:正常、false：異常</returns>
        public override bool CheckInputFile(string[] dropFiles)
        {
            //再起動中のドロップは無視する
            if (RestartImport)
            {
                // Drops during an import restart are refused silently.
                return false;
            }

            // ドロップ時の複数ファイルの選択の可否のチェック
            if (1 < dropFiles.Length)
            {
                // More than one file is refused with a message.
                ShowMessage(LanguageXmlSettings.getValue("commonMultiFilesSelectingErrorMessage"),
                                    VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            string filePath = dropFiles[0];
            string fileName = Path.GetFileName(filePath);

            // 型番の確認
            string seriesKey = "VPH";
            // The extension check uses the fixed keys "VPH" and "ALL", not the selected driver.
            string functionKey = "ALL";
            // 拡張子チェック
            string fileExt = Path.GetExtension(filePath);

            // =============================================
            // ファイル種類(Key)のリスト
            // =============================================
            List<ResourceUtility.FileType> fileTypeKeys
                = new List<ResourceUtility.FileType> {
                    ResourceUtility.FileType.DAT_Parameter,			              //パラメータデータファイル
                    ResourceUtility.FileType.DAT_ParameterCsv,			  //パラメータインポート対応ファイル
                };

            // First the extension must be known at all.
            if (ResourceUtility.GetExtensionTableData(fileExt) == null)
            {
                System.Windows.MessageBox.Show(LanguageXmlSettings.getValue("commonFileSelectErrorMessage") + fileName, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            ResourceUtility.ExtCheckReason checkReason;
            // Then it must be listed for the series key and pass CheckExtension for the allowed
            // parameter file types.
            if ((ResourceUtility.GetExtensionTableData(seriesKey, fileExt) == null) ||
                !ResourceUtility.CheckExtension(fileExt,
                                                    ResourceUtility.TYPE_DAT,
                                                    seriesKey,
                                                    functionKey,
                                                    fileTypeKeys,
                                                    out checkReason))
            {
                string errMessage = LanguageXmlSettings.getValue("commonInputFileMotorSettingErrorMessage");
                errMessage += fileName;
                ShowMessage(errMessage,
                                    VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                // 不正なファイル種類のためエラーを返す
                return false;
            }

            return true;
        }

        #endregion
        /// <summary>
        /// ドロップされたパラメータファイルからモータ情報を取得します。
        /// </summary>
        /// <param name="filePath">ドロップされたファイルパス</param>
        /// <returns>ドロップされたファイルの情報</returns>
        private List<string> ReadDeviceMotorInfo(string filePath)
        {
            // ドロップされたファイルをXML形式で読まないと"device_motor_info"が取得できないので
            // DataSetではなくXmlDocumentを使用
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // A null XmlResolver stops XmlDocument from fetching external resources while loading.
            doc.XmlResolver = null;
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        // Every line containing the tag name is loaded as a complete document by
                        // itself. Each load replaces the previous one, so only the last such line
                        // is kept.
                        if (line.Contains(XML_DEVICE_MOTOR_INFO_NODE))
                        {
                            doc.LoadXml(line);
                        }
                    }
                }
            }
#pragma warning disable RCS1075, CA1031 // ファイルの読込みができなかった場合はエラー
            catch (System.Exception e)
#pragma warning restore RCS1075 , CA1031 
            {
                // Any read or parse failure is logged and gives null.
                Logger.ErrorException(LOG_EVENT_ID, e);
                return null;
            }

            List<string> info = null;
            // Info is rebuilt for each node found, so the last node decides the result.
            foreach (System.Xml.XmlNode node in doc.GetElementsByTagName(XML_DEVICE_MOTOR_INFO_NODE))
            {
                info = new List<string>();

                string series = "";
                string sub_series = "";
                string function = "";
                string series_version = "";
                string capacity = "";
                string voltage = "";
                string power_type = "";
                string motor_no = "";
                string classification = "";
                string sj_no = "";
                string motor_type = "";
                string encoder_val = "";
                string encoder_resolution = "";
                string encoder_input_direction = "";
                string scale_resolution = "";
                string scale_pitch = "";
                string scale_pitch_per_pulse = "";
                string scale_set_radius = "";
                string motor_max_speed = "";
                string pole_sensor = "";
                string pole_sensor_offset = "";

                // Unknown attribute names are ignored.
                foreach (System.Xml.XmlAttribute o in node.Attributes)
                {
                    switch (o.Name)
                    {
                        case XML_DEVICE_MOTOR_SERIES:
                            series = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_SUB_SERIES:
                            sub_series = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_FUNCTION:
                            function = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_SERIES_VERSION:
                            series_version = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_CAPACITY:
                            capacity = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_VOLTAGE:
                            voltage = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_POWER_TYPE:
                            power_type = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_NO:
                            motor_no = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_CLASSIFICATION:
                            classification = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_SJ_NO:
                            sj_no = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_TYPE:
                            // The motor type is taken as the raw attribute value; the other
                            // attributes go through getTranslatedValue.
                            motor_type = o.Value;
                            break;
                        case XML_DEVICE_MOTOR_ENCODER_VAL:
                            encoder_val = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_ENCODER_RESOLUTION:
                            encoder_resolution = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_ENCODER_INPUT_DIRECTION:
                            encoder_input_direction = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_SCALE_RESOLUTION:
                            scale_resolution = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_SCALE_PITCH:
                            scale_pitch = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_SCALE_PITCH_PER_PULSE:
                            scale_pitch_per_pulse = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_SCALE_SET_RADIUS:
                            scale_set_radius = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_MAX_SPEED:
                            motor_max_speed = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_POLE_SENSOR:
                            pole_sensor = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                        case XML_DEVICE_MOTOR_POLE_SENSOR_OFFSET:
                            pole_sensor_offset = LanguageXmlSettings.getTranslatedValue(o);
                            break;
                    }
                }

                // Ten attributes are required; the motor type, encoder, scale, speed and sensor
                // values may be empty.
                if (string.IsNullOrEmpty(series)
                || string.IsNullOrEmpty(sub_series)
                || string.IsNullOrEmpty(function)
                || string.IsNullOrEmpty(series_version)
                || string.IsNullOrEmpty(capacity)
                || string.IsNullOrEmpty(voltage)
                || string.IsNullOrEmpty(power_type)
                || string.IsNullOrEmpty(motor_no)
                || string.IsNullOrEmpty(classification)
                || string.IsNullOrEmpty(sj_no))
                {
                    info = null;
                }
                else
                {
                    // Values are added in a fixed order. SelectDeviceSettings and the service read
                    // them by ConnectingMotorValues index, so this order must stay in step with
                    // that enum.
                    info.Add(function);
                    info.Add(sub_series);
                    info.Add(series);
                    info.Add(series_version);
                    info.Add(voltage);
                    info.Add(capacity);
                    info.Add(power_type);
                    info.Add(motor_no);
                    info.Add(classification);
                    info.Add(sj_no);
                    info.Add(motor_type);
                    info.Add(encoder_val);
                    info.Add(encoder_resolution);
                    info.Add(encoder_input_direction);
                    info.Add(scale_resolution);
                    info.Add(scale_pitch);
                    info.Add(scale_pitch_per_pulse);
                    info.Add(scale_set_radius);
                    info.Add(motor_max_speed);
                    info.Add(pole_sensor);
                    info.Add(pole_sensor_offset);
                }
            }
            // Null when no node was found or the last node lacked a required value.
            return info;
        }

        /// <summary>
        /// ドロップから得られた値から各ビューアイテムを構成します。
        /// </summary>
        /// <param name="settings">ドロップから得られた各ビューアイテムの項目値|nullは未対応または値なしを意味する</param>
        /// <returns>true:全ての項目値に対応したビューアイテムを取得した場合、false：一部の項目値に対応したビューアイテムを取得できなかった場合</returns>
        private bool SelectDeviceSettings(List<string> settings)
        {
            // Passes special motor mode, so the service resolves the selection the way the current
            // mode expects.
            DeviceSelection selection = ServiceFactory.Instance.DeviceConnectService.SelectDevice(settings, isSpecialMotorMode_);
            if (selection.SelectedDriverSeries == null)
            {
                // 型式が見つからないもしくは規格外ですが、ドライバシリーズ一覧以外の取得処理も
                // 実施して、一度画面一通り構築
                EnumDriverSeries();
            }
            else
            {
                // Builds every list from the selection without setter cascades.
                ReflectToViewItem(selection, false);
            }

            // Without an encoder type the scale values have no definitions and are not applied.
            if (selectedMotorEncoderType_ != null)
            {
                double resolution;
                // ドロップの場合は前回値を参照するので復元する
                if (double.TryParse(settings[(int)ConnectingMotorValues.ScaleResolution], out resolution))
                {
                    //アブソ分解能（実数型）= アブソ分解能（[P062]）÷ 10^5
                    EncoderScaleResolution = ConvertToScaleResolution(resolution);
                }
                else
                {
                    // An unparseable value is replaced by 0 through the setter, which keeps the
                    // previous value when 0 is outside the range.
                    EncoderScaleResolution = 0;
                }

                double pitch;
                if (double.TryParse(settings[(int)ConnectingMotorValues.ScalePitch], out pitch))
                {
                    //スケールピッチ（実数型）= スケールピッチ（[P063]）÷ 10^5
                    EncoderScalePitch = ConvertToScalePitch(pitch);
                }
                else
                {
                    EncoderScalePitch = 0;
                }

                int pulse;
                if (int.TryParse(settings[(int)ConnectingMotorValues.ScalePitchPerPulse], out pulse))
                {
                    //スケールピッチあたりのパルス
                    EncoderPulsePerScalePitch = pulse;
                }
                else
                {
                    // Same fallback for the pulse count.
                    EncoderPulsePerScalePitch = 0;
                }

                double radius;
                if (double.TryParse(settings[(int)ConnectingMotorValues.ScaleSetRadius], out radius))
                {
                    //スケール取付半径（実数型）= スケール取付半径（[P065]）÷ 10^3
                    EncoderScaleSetRadius = ConvertToScaleSetRadius(radius);
                }
                else
                {
                    // Same fallback for the radius.
                    EncoderScaleSetRadius = 0;
                }

                double offset;
                if (double.TryParse(settings[(int)ConnectingMotorValues.PoleSensorOffset], out offset))
                {
                    //モータスケール原点位置（実数型）= モータスケール原点位置（[P069]）÷ 10^3
                    PoleSensorOffset = ConvertToMagneticPoleSensorOffset(offset);
                }
                else
                {
                    // Same fallback for the offset.
                    PoleSensorOffset = 0;
                }
            }

            // When parsing fails, TryParse sets decidedMotorNo_ to 0, unlike LoadUserConfig, which
            // keeps the old value.
            if (selection.SelectedMotorProductClassification != null)
            {
                // モータNoはインデックスではないので個別で読み込み
                Int32.TryParse(settings[(int)ConnectingMotorValues.MotorNo], out decidedMotorNo_);
            }
            // Only full success counts, even though the screen was filled in every case.
            return (selection.Result == SelectDeviceResult.Success);
        }
        #endregion
        #region [前回選択状態再読込み]
        #region [読込みボタン押下時イベント]
        /// <summary>
        /// 読込みボタンを表します。
        /// </summary>
        public System.Windows.Input.ICommand LoadParameterDataCommand
        {
            get
            {
                if (this.loadParameterDataCommand_ == null)
                {
                    // Disabled during an import restart.
                    this.loadParameterDataCommand_ = new DelegateCommand(
                        LoadParameterData, CanLoadParameterData);
                }
                return this.loadParameterDataCommand_;
            }
        }
        /// <summary>
        /// パラメータデータ読込ボタン押下処理を行います。
        /// </summary>
        private void LoadParameterData()
        {
            // The localized filter limits the dialog to parameter files.
            string filter = LanguageXmlSettings.getValue("selectDeviceParameterAllFileFilterVPH");

            // 前回のディレクトリを初期表示する
            var notification = new SelectOpenFileNotification
            {
                InitialDirectory = Settings.GetValue("currentdirectory").ToString(),
                Filter = filter,
                RestoreDirectory = true,
                CheckPathExists = true
            };

            // Raise is expected to return with Confirmed and FileName set.
            selectFileRequest_.Raise(notification);
            if (notification.Confirmed == false)
            {
                return;
            }

            string fileName = notification.FileName;

            // ファイルの内容を確認
            ResourceUtility.ExtCheckReason checkReason;
            List<ResourceUtility.FileType> fileTypeKeys
                = new List<ResourceUtility.FileType> { 
                    ResourceUtility.FileType.DAT_Parameter	
                };

            // A failed check returns without a message.
            if (!ResourceUtility.CheckExtension(Path.GetExtension(notification.FileName),
                                                ResourceUtility.TYPE_DAT,
                                                "VPH",
                                                "ALL",
                                                fileTypeKeys,
                                                out checkReason))
            {
                return;
            }
            // Follows the same path as a dropped file.
            OnDropFile(fileName);
        }

        /// <summary>
        /// 読込みボタン押下処理の可否を返却します。
        /// </summary>
        /// <returns>読込みボタン押下処理の可否</returns>
        private bool CanLoadParameterData()
        {
            //以下全て実施しない
            if (RestartImport
                )
            {
                // Only an import restart disables loading.
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
        #endregion
        #region [リスタートに必要な情報読込み＆再起動]
        /// <summary>
        /// 再起動に必要な情報をデバイスから取得します。
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズKey</param>
        /// <param name="driverFunctionKey">ドライバ機能Key</param>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>再起動チェック情報</returns>
        private RestartCheckCondition ReadDeviceRestartInfo(string driverSeriesKey, string driverFunctionKey, string dataVersion)
        {
            // Loads the main toolbar file for the given driver series, function and data version.
            // It sets the USB addresses and builds the restart check, and returns null on any
            // failure.
            try
            {
                //MainToolBar XMLデータをセットします（アドレス番号、バイトサイズ、値）
                ZalroRo.Application.Data.Files.MainToolBarFile.MainToolBarWindowData mtData;
                // The file path comes from GetMainToolBarSettingFile with the given keys.
                mtData = ZalroRo.Application.Data.Files.FileBase.Load<ZalroRo.Application.Data.Files.MainToolBarFile.MainToolBarWindowData>(
                    GetMainToolBarSettingFile(driverSeriesKey, driverFunctionKey, dataVersion));

                //アドレス情報の取得
                SetCommuniCationAddress(mtData);
                // Both addresses are set on appUsb_ before the check condition is built.
                SetRebootSwitchAddress(mtData);

                // The caller passes this to the restart methods.
                return CreateRestartCheckCondition(mtData.RestartCheckFlag);
            }
#pragma warning disable RCS1075, CA1031 // 例外が発生しても読込まないので何もしない
            catch (Exception e)
#pragma warning restore RCS1075, CA1031 // 例外が発生しても読込まないので何もしない
            {
                Logger.ErrorException(LOG_EVENT_ID, e);
            }
            return null;
        }

        /// <summary>
        /// 再起動に必要な情報をデバイスから取得します。
        /// </summary>
        /// <param name="service">デバイス通信サービス</param>
        private void ReadDeviceRestartInfo(IDeviceConnectService service)
        {
            // Uses the global data version and automatic keys. The restart and function-mode
            // conditions are then placed on the service for ConnectDevice and the restart check.
            try
            {
                //MainToolBar XMLデータをセットします（アドレス番号、バイトサイズ、値）
                ZalroRo.Application.Data.Files.MainToolBarFile.MainToolBarWindowData mtData;
                mtData = ZalroRo.Application.Data.Files.FileBase.Load<ZalroRo.Application.Data.Files.MainToolBarFile.MainToolBarWindowData>(
                    GetMainToolBarSettingFile());

                //アドレス情報の取得
                SetCommuniCationAddress(mtData);
                SetRebootSwitchAddress(mtData);

                // サービスへのアドレス情報の設定
                ZalroRo.Application.Data.Files.MainToolBarFile.RestartCheckFlag checkFlag = mtData.RestartCheckFlag;
                // Both conditions share the same check built from the file's flag.
                service.RestartCondition = CreateRestartCondition(checkFlag);
                service.SwitchFunctionModeCondition = CreateSwitchFuctionModeCondition(checkFlag);
            }
#pragma warning disable RCS1075, CA1031 // 例外が発生しても読込まないので何もしない
            catch (System.Exception e)
#pragma warning restore RCS1075, CA1031 // 例外が発生しても読込まないので何もしない
            {
                // On failure the service keeps whatever conditions it had before.
                Logger.ErrorException(LOG_EVENT_ID, e);
            }
        }

        /// <summary>
        /// 現在のデータバージョンから持つべきメインツールバーファイルを取得します。
        /// </summary>
        /// <returns>データバージョンに対応したウィンドウフォルダの相対パス＋メインツールバーファイル名</returns>
        private string GetMainToolBarSettingFile()
        {
            // Uses the automatic model and function constants, so the file follows the current
            // global data version.
            string versionRelativePath = ZalroRo.Application.Data.GlobalVariableSet.getMergedWindowSettingInformationRelativePath(ZalroRo.Application.Data.GlobalVariableSet.getDataVersion());
            string fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Default,
                                                          ResourceUtility.MODEL_TYPE_AUTO,
                                                          ResourceUtility.FUNCTION_AUTO,
                                                          ResourceUtility.FileType.GUI_MainToolBar,
                                                          ResourceUtility.MOTORCLS_ALL, string.Empty);
            return Path.Combine(versionRelativePath, fileName);
        }

        /// <summary>
        /// 指定したドライバ機能、データバージョンから持つべきメインツールバーファイルを取得します。
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズKey</param>
        /// <param name="driverFunctionKey">ドライバ機能Key</param>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>データバージョンに対応したウィンドウフォルダの相対パス＋メインツールバーファイル名</returns>
        private string GetMainToolBarSettingFile(string driverSeriesKey, string driverFunctionKey, string dataVersion)
        {
            // An empty or invalid data version becomes the latest one before the path is built.
            dataVersion = GetDataVersion(dataVersion);
            string versionRelativePath = ZalroRo.Application.Data.GlobalVariableSet.getMergedWindowSettingInformationRelativePath(dataVersion);
            string fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Default,
                                                          driverSeriesKey,
                                                          driverFunctionKey,
                                                          ResourceUtility.FileType.GUI_MainToolBar,
                                                          ResourceUtility.MOTORCLS_ALL, string.Empty);
            return Path.Combine(versionRelativePath, fileName);
        }

        /// <summary>
        /// 指定したデータバージョンが無効な場合は最新のデータバージョンを取得します。
        /// </summary>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>有効なデータバージョン</returns>
        private string GetDataVersion(string dataVersion)
        {
            // Same validity rule as UpdateGlobalDataVersion.
            if (string.IsNullOrEmpty(dataVersion) || !ManageXml.IsDataVersion(dataVersion))
            {
                dataVersion = ManageXml.getLatestVersion();
            }
            return dataVersion;
        }

        /// <summary>
        /// 指定したメインツールバー定義から通信方式切替用アドレスを取得し適用します。
        /// </summary>
        /// <param name="mtData">メインツールバー定義XMLデータ</param>
        private ZalroRo.Application.Data.Const.Status.ReadingResult SetCommuniCationAddress(
                                                                        ZalroRo.Application.Data.Files.MainToolBarFile.MainToolBarWindowData mtData)
        {
            //通信方式切替えフラグアドレス
            ZalroRo.Application.Data.Files.MainToolBarFile.DeviceAddress da = mtData.DeviceCommunicationMode;

            //リスタートアドレスの設定
            if (appUsb_.SetFunctionModeAddress(da.Address, (ZalroRo.Application.Usb.Usb.DeviceSizes)da.Size))
            {
                // Success only when appUsb_ accepts the address and size.
                return ZalroRo.Application.Data.Const.Status.ReadingResult.Success;
            }

            // A rejected address gives FaildByParsingData.
            return ZalroRo.Application.Data.Const.Status.ReadingResult.FaildByParsingData;
        }

        /// <summary>
        /// 指定したメインツールバー定義から再起動フラグアドレスを設定します。
        /// </summary>
        /// <param name="mtData">メインツールバー定義XMLデータ</param>
        private ZalroRo.Application.Data.Const.Status.ReadingResult SetRebootSwitchAddress(
                                                    ZalroRo.Application.Data.Files.MainToolBarFile.MainToolBarWindowData mtData)
        {
            //再起動フラグアドレス
            ZalroRo.Application.Data.Files.MainToolBarFile.DeviceAddress da = mtData.SwitchFlag;

            //リスタートアドレスの設定
            if (appUsb_.SetRebooltSwitchAddress(da.Address, (Usb.DeviceSizes)da.Size))
            {
                // Same result convention as SetCommuniCationAddress.
                return ZalroRo.Application.Data.Const.Status.ReadingResult.Success;
            }

            return ZalroRo.Application.Data.Const.Status.ReadingResult.FaildByParsingData;
        }

        /// <summary>
        /// ファイルに定義された再起動フラグからRestartConditionを作成します。
        /// </summary>
        /// <param name="restartCheckFlag">再起動フラグ定義</param>
        /// <returns>再起動条件</returns>
        private static ZalroRo.Service.RestartCondition CreateRestartCondition(ZalroRo.Application.Data.Files.MainToolBarFile.RestartCheckFlag restartCheckFlag)
        {
            // Fixed word-sized address "D0900", the address and size RestartDevice writes to.
            RestartCondition condition = new RestartCondition();
            condition.Address = new ZalroRo.DeviceValue.DeviceAddress("D0900");
            condition.DataType = ZalroRo.DeviceValue.DeviceValueTypes.Word;
            condition.CheckCondition = CreateRestartCheckCondition(restartCheckFlag);
            return condition;
        }

        /// <summary>
        /// ファイルに定義された再起動フラグから機能モード切替用のRestartConditionを作成します。
        /// </summary>
        /// <param name="restartCheckFlag">再起動フラグ定義</param>
        /// <returns>機能モード切替条件</returns>
        private static ZalroRo.Service.RestartCondition CreateSwitchFuctionModeCondition(ZalroRo.Application.Data.Files.MainToolBarFile.RestartCheckFlag restartCheckFlag)
        {
            RestartCondition condition = new RestartCondition();
            // Fixed long-sized address "D0960", the address and size
            // RestartDeviceForCommunicationMode writes to.
            condition.Address = new ZalroRo.DeviceValue.DeviceAddress("D0960");
            condition.DataType = ZalroRo.DeviceValue.DeviceValueTypes.Long;
            condition.CheckCondition = CreateRestartCheckCondition(restartCheckFlag);
            return condition;
        }

        /// <summary>
        /// ファイルに定義された再起動フラグからRestartCheckConditionを作成します。
        /// </summary>
        /// <param name="restartCheckFlag">再起動フラグ定義</param>
        /// <returns>再起動チェック条件</returns>
        private static ZalroRo.Service.RestartCheckCondition CreateRestartCheckCondition(ZalroRo.Application.Data.Files.MainToolBarFile.RestartCheckFlag restartCheckFlag)
        {
            // Copies the check address, values and interval from the file's restart flag.
            RestartCheckCondition condition = new RestartCheckCondition();
            condition.Address = new ZalroRo.DeviceValue.DeviceAddress(restartCheckFlag.Address);
            // The size code from the file is cast straight to DeviceValueTypes, so its numbers
            // must match that enum.
            condition.DataType = (ZalroRo.DeviceValue.DeviceValueTypes)(Int32)restartCheckFlag.Size;
            condition.PreviousRestartValue = restartCheckFlag.PreviousRestartValue;
            condition.RestartSuccessValue = restartCheckFlag.RestartSuccessValue;
            condition.Interval = restartCheckFlag.CheckIntervel;
            return condition;
        }

        /// <summary>
        /// デバイスにリスタートを行う命令を送ります。
        /// </summary>
        /// <param name="condition">再起動チェック条件</param>
        private void RestartDevice(RestartCheckCondition condition)
        {
            // リスタートのチェック用フラグにデフォルト値をセットします
            WriteRestartCheckFlagToDevice(condition);
            // ｢自己診断モードパラメータ｣に-1をセットします
            appUsb_.StartSelfDiagnosisMode("D900", -1);
            // ｢再起動フラグ｣に「-2：リスタートモード」をセット
            appUsb_.WriteWordData(Usb.DeviceTypes.D, 900, -2);
            // 再起動してる判定
            isRestarted_ = true;
        }

        /// <summary>
        /// デバイスにチューニングモードから通信モードへの変更を命令を送ります。
        /// </summary>
        /// <param name="condition">再起動チェック条件</param>
        private void RestartDeviceForCommunicationMode(RestartCheckCondition condition)
        {
            // チューニングモードフラグのアドレスにデフォルト値をセットします。
            WriteRestartCheckFlagToDevice(condition);
            // チューニングモード→通信モードに変更するために、アドレスD960に4をセットします。
            appUsb_.WriteLongData(Usb.DeviceTypes.D, 960, 4);
            // DecideDevice reads this flag to mark the connection as restarted and start the
            // restart check.
            isRestarted_ = true;
        }

        /// <summary>
        /// デバイスにリスタートチェックフラグのデフォルト値をセットします。
        /// </summary>
        /// <param name="condition">再起動チェック条件</param>
        private void WriteRestartCheckFlagToDevice(RestartCheckCondition condition)
        {
            // Presets the check address with PreviousRestartValue before the restart command is
            // sent.
            WriteDataToDevice(condition.Address.Address,
                condition.DataType,
                condition.PreviousRestartValue);
        }

        /// <summary>
        /// 型式が変わるとデバイスが変わるので、その度にコードに変換して
        /// USB情報でデバイスから指定サイズのデータを取得します。
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <param name="dataType">データの型</param>
        /// <returns>デバイスから取得した指定サイズのデータ</returns>
        private int ReadDataFromDevice(string deviceAddress, ZalroRo.DeviceValue.DeviceValueTypes dataType)
        {
            // Splits the address text into device type and code before reading.
            Usb.DeviceTypes deviceType;
            int deviceCode = 0;
            Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceCode);
            // Only word and long reads are handled; any other type returns 0.
            switch (dataType)
            {
                case ZalroRo.DeviceValue.DeviceValueTypes.Word:
                    return appUsb_.ReadWordData(deviceType, deviceCode, Usb.AccessModeCheck.IsTouch);
                case ZalroRo.DeviceValue.DeviceValueTypes.Long:
                    return appUsb_.ReadLongData(deviceType, deviceCode, Usb.AccessModeCheck.IsTouch);
            }
            return 0;
        }

        /// <summary>
        /// 型式が変わるとデバイスが変わるので、その度にコードに変換して
        /// USB情報で指定したデバイスへ指定した値を指定したサイズで書込みます。
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <param name="dataType">データの型</param>
        /// <param name="data">パラメータの値</param>
        private void WriteDataToDevice(string deviceAddress, ZalroRo.DeviceValue.DeviceValueTypes dataType, int data)
        {
            // Splits the address text into device type and code before writing.
            Usb.DeviceTypes deviceType;
            int deviceCode = 0;
            Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceCode);
            // Only word and long writes are handled; any other type writes nothing.
            switch (dataType)
            {
                case ZalroRo.DeviceValue.DeviceValueTypes.Word:
                    appUsb_.WriteWordData(deviceType, deviceCode, data);
                    break;
                case ZalroRo.DeviceValue.DeviceValueTypes.Long:
                    appUsb_.WriteLongData(deviceType, deviceCode, data);
                    break;
            }
        }
        #endregion

        #region [変換情報]
        /// <summary>
        /// アブソ分解能の単位を変換します。
        /// </summary>
        /// <param name="scaleResolution">アブソ分解能</param>
        /// <returns>変換後のアブソ分解能</returns>
        private double ConvertToScaleResolution(double scaleResolution)
        {
            // Device value to screen value: 250000 becomes 2.5.
            return scaleResolution / 100000d;
        }

        /// <summary>
        /// スケールピッチの単位を変換します。
        /// </summary>
        /// <param name="scalePitch">スケールピッチ</param>
        /// <returns>変換後のスケールピッチ</returns>
        private double ConvertToScalePitch(double scalePitch)
        {
            // Same factor: 50000 becomes 0.5.
            return scalePitch / 100000d;
        }

        /// <summary>
        /// スケール取り付け半径の単位を変換します。
        /// </summary>
        /// <param name="scaleSetRadius">スケール取り付け半径</param>
        /// <returns>変換後のスケール取り付け半径</returns>
        private double ConvertToScaleSetRadius(double scaleSetRadius)
        {
            // Factor 1000: 1500 becomes 1.5.
            return scaleSetRadius / 1000d;
        }

        /// <summary>
        /// モータスケール原点位置補正の単位を変換します。
        /// </summary>
        /// <param name="sensorOffset">モータスケール原点位置補正</param>
        /// <returns>変換後のモータスケール原点位置補正</returns>
        private double ConvertToMagneticPoleSensorOffset(double sensorOffset)
        {
            // Factor 1000, as for the radius.
            return sensorOffset / 1000d;
        }
        #endregion

        #region [デバイス選択処理の実装]
        /// <summary>
        /// 現在の選択内容を保存したDeviceSelectionKeysを返却します。
        /// </summary>
        /// <returns>バックアップした選択内容</returns>
        private DeviceSelectionKeys BackupDeviceSelection()
        {
            // Records only the selections that exist. Missing ones keep the defaults of
            // DeviceSelectionKeys, and the driver series key is not stored at all.
            DeviceSelectionKeys prev = new DeviceSelectionKeys();
            if (selectedDriverSubSeries_ != null)
            {
                prev.DriverSubSeriesKey = selectedDriverSubSeries_.Model.DriverSubSeriesKey;
            }
            if (selectedDriverFunction_ != null)
            {
                prev.DriverFunctionKey = selectedDriverFunction_.Model.DriverFunctionKey;
            }
            if (selectedDriverPowerInput_ != null)
            {
                IDriverPowerInput input = selectedDriverPowerInput_.Model;
                // Power input is backed up as both type and value because SelectDriverPowerInput
                // matches on both.
                prev.DriverPowerInputTypeKey = input.InputPowerType;
                prev.DriverPowerInputKey = input.InputPowerValue;
            }
            if (selectedDriverOutputCapacity_ != null)
            {
                prev.DriverOutputCapacityKey = selectedDriverOutputCapacity_.Model.OutputCapacity;
            }
            if (selectedDriverMainPower_ != null)
            {
                prev.DriverMainPowerTypeKey = selectedDriverMainPower_.Model.MainPowerType;
            }
            if (selectedMotorProductClassification_ != null)
            {
                prev.MotorClassificationKey = selectedMotorProductClassification_.Model.MotorClassificationKey;
            }
            if (selectedMotorSeries_ != null)
            {
                prev.MotorSeriesKey = selectedMotorSeries_.Model.MotorSeriesKey;
            }
            if (selectedMotorModel_ != null)
            {
                prev.MotorTypeKey = selectedMotorModel_.Model.MotorType;
            }
            if (selectedMotorEncoderType_ != null)
            {
                prev.EncoderTypeKey = selectedMotorEncoderType_.Model.Type;
            }
            if (selectedMotorEncoderInputDirection_ != null)
            {
                prev.EncoderInputDirectionKey = selectedMotorEncoderInputDirection_.Model.Direction;
            }
            if (selectedMotorEncoderResolution_ != null)
            {
                prev.EncoderResolutionKey = selectedMotorEncoderResolution_.Model.EncoderResolution;
            }
            if (selectedMotorPoleSensor_ != null)
            {
                prev.MagneticPoleSensorTypeKey = selectedMotorPoleSensor_.Model.Type;
            }

            // 自動入力項目
            if (IsEncoderScaleResolutionVisible)
            {
                // Scale values are backed up only while visible, so ReflectToEncoderInformaton
                // uses the new defaults for ones that were hidden.
                prev.ScaleResolution = encoderScaleResolution_;
            }
            if (IsEncoderScalePitchVisible)
            {
                prev.ScalePitch = encoderScalePitch_;
            }
            if (IsEncoderPulsePerScalePitchVisible)
            {
                prev.PulsePerScalePitch = encoderPulsePerScalePitch_;
            }
            if (IsEncoderScaleSetRadiusVisible)
            {
                prev.ScaleSetRadius = encoderScaleSetRadius_;
            }
            if (IsPoleSensorOffsetVisible)
            {
                prev.MagneticPoleSensorOffset = poleSensorOffset_;
            }
            // Used by SelectedDriverFunction to restore the lower choices after the function
            // changes.
            return prev;
        }

        #endregion
    }
}
