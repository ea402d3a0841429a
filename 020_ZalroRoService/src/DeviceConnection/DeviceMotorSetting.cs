using System;
using System.Collections.Generic;
using ZalroRo.Service.IOData;

namespace ZalroRo.Service.DeviceConnection
{
    /// <summary>
    /// 接続デバイス情報
    /// </summary>
    public class DeviceMotorSetting
    {
        /// <summary>
        /// ドライバ容量
        /// </summary>
        public int DeviceCapacity
        {
            get;
            set;
        }

        /// <summary>
        /// 入力電圧
        /// </summary>
        public int InputVoltage
        {
            get;
            set;
        }

        /// <summary>
        /// 特殊型式
        /// </summary>
        public int PowerType
        {
            get
            {
                // Two digits packed as tens and units; InputPowerType 2 and MainPowerType 3 give
                // 23.
                return InputPowerType * 10 + MainPowerType;
            }
            set
            {
                // Splits back with the last digit as main power; 23 gives main 3 and input 2.
                // MainPowerType above 9 does not survive the round trip, and negatives keep their
                // sign in both parts.
                MainPowerType = value % 10;
                InputPowerType = value / 10;
            }
        }

        /// <summary>
        /// 主回路電源
        /// </summary>
        public int MainPowerType
        {
            get;
            set;
        }

        public int InputPowerType
        {
            get;
            set;
        }

        /// <summary>
        /// モータ内部ID
        /// </summary>
        public int DeviceMotorId
        {
            get;
            set;
        }

        /// <summary>
        /// Sj番号
        /// </summary>
        public string SjNo
        {
            get;
            set;
        }

        /// <summary>
        /// モータ割り当て番号
        /// </summary>
        public int MotorNo
        {
            get;
            set;
        }

        /// <summary>
        /// エンコーダの割り当て番号
        /// </summary>
        public int EncoderNo
        {
            get;
            set;
        }

        /// <summary>
        /// エンコーダ分解能
        /// </summary>
        public int EncoderResolution
        {
            get;
            set;
        }

        /// <summary>
        /// 目盛り分解能 
        /// </summary>
        public int ScaleResolution
        {
            get;
            set;
        }

        /// <summary>
        /// 目盛りピッチ
        /// </summary>
        public int ScalePitch
        {
            get;
            set;
        }

        /// <summary>
        /// 1目盛りピッチのパルス
        /// </summary>
        public int PulsePerScalePitch
        {
            get;
            set;
        }

        /// <summary>
        /// スケールの設置半径
        /// </summary>
        public int ScaleSetRadius
        {
            get;
            set;
        }

        /// <summary>
        /// エンコーダの取り付け方向
        /// </summary>
        public int EncoderInputDirection
        {
            get;
            set;
        }

        /// <summary>
        /// 最大回転数
        /// </summary>
        public int MotorMaxSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// 磁極センサ方式
        /// </summary>
        public int MagneticPoleSensorType
        {
            get;
            set;
        }

        /// <summary>
        /// 磁極センサ補正値
        /// </summary>
        public int MagneticPoleSensorOffset
        {
            get;
            set;
        }

        /// <summary>
        /// デバイスアクセス許可モード
        /// </summary>
        public bool IsDeviceAccessPermitMode
        {
            get;
            set;
        }

        /// <summary>
        /// データエラーが発生しているか
        /// </summary>
        public bool IsDataError
        {
            get;
            set;
        }
    }

    /// <summary>
    /// デバイス接続後に呼び出されるイベントの
    /// デリゲートです
    /// </summary>
    public delegate void ConnectedEventHandler(object sender, ConnectedEventArgs e);

    /// <summary>
    /// デバイス接続後に呼び出されるイベントに
    /// 渡される引数です
    /// </summary>
    public class ConnectedEventArgs : EventArgs
    {
        /// <summary>
        /// デバイスステータスのリスト
        /// </summary>
        public List<DeviceStatus> DeviceStatusList { get; set; }

        /// <summary>
        /// エンコーダステータスのリスト
        /// </summary>
        public List<DeviceStatus> EncoderStatusList { get; set; }

        /// <summary>
        /// モータステータスのリスト
        /// </summary>
        public List<DeviceStatus> MotorStatusList { get; set; }
    }

    /// <summary>
    /// デバイス選定結果
    /// </summary>
    public class DeviceSelection
    {
        #region デバイス選定結果用

        /// <summary>
        /// ドライバーモータの対応関係が取得できているか
        /// </summary>
        public SelectDeviceResult Result { get; set; }

        #region ドライバー関連

        /// <summary>
        /// ドライバーのシリーズのリストを取得または設定します
        /// </summary>
        public IList<IDriverSeries> DriverSeriesList { get; set; }
        /// <summary>
        /// 選択済みドライバシリーズを設定
        /// </summary>
        public IDriverSeries SelectedDriverSeries { get; set; }

        /// <summary>
        /// ドライバーのサブシリーズ一覧を取得または設定します
        /// </summary>
        public IList<IDriverSubSeries> DriverSubSeriesList { get; set; }
        /// <summary>
        /// 選択済みドライバーサブシリーズを取得または設定
        /// </summary>
        public IDriverSubSeries SelectedDriverSubSeries { get; set; }

        /// <summary>
        /// ドライバのファンクション一覧を取得または設定します
        /// </summary>
        public IList<IDriverFunction> DriverFunctionList { get; set; }
        /// <summary>
        /// 選択済みドライバファンクションを取得または設定
        /// </summary>
        public IDriverFunction SelectedDriverFunction { get; set; }

        /// <summary>
        /// ドライバーの入力電源一覧を取得または設定します
        /// </summary>
        public IList<IDriverPowerInput> DriverPowerInputList { get; set; }

        /// <summary>
        /// 選択済みドライバの入力電源を取得または設定
        /// </summary>
        public IDriverPowerInput SelectedDriverPowerInput { get; set; }

        /// <summary>
        /// ドライバの出力容量一覧を取得または設定します
        /// </summary>
        public IList<IDriverOutputCapacity> DriverOutputCapacityList { get; set; }
        /// <summary>
        /// 選択済みドライバの出力容量を取得または設定
        /// </summary>
        public IDriverOutputCapacity SelectedDriverOutputCapacity { get; set; }

        /// <summary>
        /// ドライバの主回路電源一覧を取得または設定します
        /// </summary>
        public IList<IDriverMainPower> DriverMainPowerList { get; set; }
        /// <summary>
        /// 選択済みドライバの主回路電源を取得または設定
        /// </summary>
        public IDriverMainPower SelectedDriverMainPower { get; set; }

        /// <summary>
        /// 選択済みのドライバ
        /// </summary>
        public IDriver SelectedDriver { get; set; }

        #endregion ドライバー関連

        #region モーター関連

        /// <summary>
        /// モータの製品分類リストを取得または設定
        /// </summary>
        public IList<IMotorProductClassification> MotorProductClassificationList { get; set; }

        /// <summary>
        /// 選択済みのモータの製品分類を取得または設定
        /// </summary>
        public IMotorProductClassification SelectedMotorProductClassification { get; set; }

        /// <summary>
        /// モータのシリーズリストを取得または設定
        /// </summary>
        public IList<IMotorSeries> MotorSeriesList { get; set; }

        /// <summary>
        /// 選択済みのモータのシリーズを取得または設定
        /// </summary>
        public IMotorSeries SelectedMotorSeries { get; set; }

        /// <summary>
        /// モータの機種リストを取得または設定
        /// </summary>
        public IList<IMotorModel> MotorModelList { get; set; }

        /// <summary>
        /// 選択済みのモータの機種を取得または設定
        /// </summary>
        public IMotorModel SelectedMotorModel { get; set; }

        /// <summary>
        /// エンコーダ分解能リストを取得または設定
        /// </summary>
        public IList<IEncoderResolution> EncoderResolutionList { get; set; }

        /// <summary>
        /// 選択済みのエンコーダ分解能を取得または設定
        /// </summary>
        public IEncoderResolution SelectedEncoderResolution { get; set; }
        
        /// <summary>
        /// エンコーダ方式リストを取得または設定
        /// </summary>
        public IList<IEncoderType> EncoderTypeList { get; set; }

        /// <summary>
        /// 選択済みのエンコーダ方式を取得または設定
        /// </summary>
        public IEncoderType SelectedEncoderType { get; set; }

        /// <summary>
        /// エンコーダの取り付け方向リストを取得または設定
        /// </summary>
        public IList<IEncoderInputDirection> EncoderInputDirectionList { get; set; }

        /// <summary>
        /// 選択済みのエンコーダ取り付け方向を取得または設定
        /// </summary>
        public IEncoderInputDirection SelectedEncoderInputDirection { get; set; }

        /// <summary>
        /// 磁極センサのリストを取得または設定
        /// </summary>
        public IList<IPoleSensor> PoleSensorList { get; set; }

        /// <summary>
        /// 選択済みの磁極センサを取得または設定
        /// </summary>
        public IPoleSensor SelectedPoleSensor { get; set; }

        #endregion モーター関連

        #region ソフト関連

        /// <summary>
        /// ドライバファンクションのリストを取得または設定
        /// </summary>
        public IList<ISoftTypeDriverFunction> SoftTypeDriverFunctionList { get; set; }

        /// <summary>
        /// 入力電源のリストを取得または設定
        /// </summary>
        public IList<ISoftTypeInputPower> SoftTypeInputPower { get; set; }

        /// <summary>
        /// 出力容量のリストを取得または設定
        /// </summary>
        public IList<ISoftTypePowerValue> SoftTypePowerValue { get; set; }

        /// <summary>
        /// オプションのリストを取得または設定
        /// </summary>
        public IList<ISoftTypeOption> SoftTypeOption { get; set; }

        /// <summary>
        /// サブシリーズのリストを取得または設定
        /// </summary>
        public IList<ISoftTypeSubSeries> SoftTypeSubSeties { get; set; }

        #endregion ソフト関連

        #region コンストラクタ

        /// <summary>
        /// デフォルトのコンストラクタ
        /// </summary>
        public DeviceSelection()
            : base()
        {
            // Starts as Success; selection code changes it only when something is not found.
            this.Result = SelectDeviceResult.Success;
        }

        #endregion コンストラクタ
        #endregion デバイス選定結果用
    }


}
