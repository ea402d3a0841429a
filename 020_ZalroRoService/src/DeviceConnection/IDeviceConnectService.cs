using System.Collections.Generic;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.IOData;
using ZalroRo.SystemCommon;
using ZalroRo.Service;

namespace ZalroRo.Service.DeviceConnection
{
    /// <summary>
    /// デバイス接続サービス
    /// </summary>
    public interface IDeviceConnectService
    {
        /// <summary>
        /// リスタートの条件を取得または設定
        /// </summary>
        RestartCondition RestartCondition { get; set; }

        /// <summary>
        /// ファンクションモード切り替えの条件を取得または設定
        /// </summary>
        RestartCondition SwitchFunctionModeCondition { get; set; }

        /// <summary>
        /// デバイス接続後に呼び出されるイベント
        /// </summary>
        event ConnectedEventHandler Connected;

        /// <summary>
        /// ドライバのシリーズ一覧を取得
        /// </summary>
        /// <returns>ドライバのシリーズのリスト</returns>
        IList<IDriverSeries> EnumDriverSeries();

        /// <summary>
        /// ドライバファンクションの一覧を取得
        /// </summary>
        /// <returns>ドライバファンクションのリスト</returns>
        IList<ISoftTypeDriverFunction> EnumSoftTypeDriverFunction();

        /// <summary>
        /// 入力電源の一覧を取得
        /// </summary>
        /// <param name="driverfunction">ドライバファンクション</param>
        /// <returns>入力電源のリスト</returns>
        IList<ISoftTypeInputPower> EnumSoftTypeInputPower(string driverfunction);

        /// <summary>
        /// 製品型式の一覧を取得
        /// </summary>
        /// <param name="driverfunction">ドライバファンクション</param>
        /// <param name="inputpower">入力電源</param>
        /// <returns>製品型式のリスト</returns>
        IList<ISoftTypePowerValue> EnumSoftTypePowerValue(string driverfunction, string inputpower);

        /// <summary>
        /// モータの一覧を取得
        /// </summary>
        /// <param name="driverfunction">ドライバファンクション</param>
        /// <param name="inputpower">入力電源</param>
        /// <param name="powervalue">製品型式</param>
        /// <returns>モータのリスト</returns>
        IList<ISoftTypeMotorType> EnumSoftTypeMotorType(string driverfunction, string inputpower, string powervalue);

        /// <summary>
        /// 特殊仕様コードの一覧を取得
        /// </summary>
        /// <param name="driverfunction">ドライバファンクション</param>
        /// <param name="inputpower">入力電源</param>
        /// <param name="powervalue">製品型式</param>
        /// <param name="motortype">モータ</param>
        /// <returns>特殊仕様コードのリスト</returns>
        IList<ISoftTypeOption> EnumSoftTypeOption(string driverfunction, string inputpower, string powervalue, string motortype);

        /// <summary>
        /// サブシリーズの一覧を取得
        /// </summary>
        /// <param name="driverfunction">ドライバファンクション</param>
        /// <param name="inputpower">入力電源</param>
        /// <param name="powervalue">製品型式</param>
        /// <param name="motortype">モータ</param>
        /// <param name="option">特殊仕様コード</param>
        /// <returns>サブシリーズのリスト</returns>
        IList<ISoftTypeSubSeries> EnumSoftTypeSubSeries(string driverfunction, string inputpower, string powervalue, string motortype, string option);

        /// <summary>
        /// エンコーダの取り付け方向一覧を取得
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズ</param>
        /// <param name="driverFunction">ドライバファンクション</param>
        /// <param name="motorClassification">モータの製品分類</param>
        /// <param name="selectedDirection">選択済みの取り付け方向</param>
        /// <returns>エンコーダ取り付け方向のリスト</returns>
        IList<IEncoderInputDirection> EnumEncoderInputDirection(string driverSeries, string driverFunction, string motorClassification, int? selectedDirection);

        /// <summary>
        /// 磁極センサの一覧を取得
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズ</param>
        /// <param name="driverFunction">ドライバファンクション</param>
        /// <param name="motorClassification">モータの製品分類</param>
        /// <param name="motorKey">モータキー</param>
        /// <param name="encoderKey">エンコーダキー</param>
        /// <param name="defaultSensor">デフォルトの磁極センサ</param>
        /// <returns>磁極センサのリスト</returns>
        IList<IPoleSensor> EnumPoleSensor(string driverSeries, string driverFunction, string motorClassification, string motorKey, string encoderKey, out IPoleSensor defaultSensor);

        /// <summary>
        /// デバイスパラメータを取得
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズ</param>
        /// <param name="driverFunction">ドライバファンクション</param>
        /// <param name="motorClassification">モータの製品分類</param>
        /// <param name="paramNo">パラメータ番号</param>
        /// <returns>デバイスパラメータ</returns>
        DeviceParameter<T> GetDeviceParameter<T>(string driverSeries, string driverFunction, string motorClassification, string paramNo);

        /// <summary>
        /// 接続デバイス情報を読み込む
        /// </summary>
        /// <param name="deviceId">デバイスID</param>
        /// <returns>接続デバイス情報</returns>
        DeviceMotorSetting ReadDeviceMotorSetting(int deviceId);

        /// <summary>
        /// 接続デバイス情報を書き込む
        /// </summary>
        /// <param name="deviceId">デバイスID</param>
        /// <param name="deviceData">接続デバイス情報</param>
        void WriteDeviceMotorSetting(int deviceId, DeviceMotorSetting deviceData);

        /// <summary>
        /// 接続デバイス情報からデバイスを選定する
        /// </summary>
        /// <param name="device">接続デバイス情報</param>
        /// <param name="isSpecialMotorMode">特殊モータモードか</param>
        /// <returns>デバイス選定結果</returns>
        DeviceSelection SelectDevice(DeviceMotorSetting device, bool isSpecialMotorMode);

        /// <summary>
        /// デバイス型式を取り込む
        /// </summary>
        /// <param name="modelId">型式ID</param>
        /// <param name="password">パスワード</param>
        void ImportDevice(string modelId, string password);

        /// <summary>
        /// 設定値のリストからデバイスを選定する
        /// </summary>
        /// <param name="settings">設定値のリスト</param>
        /// <param name="isSpecialMotorMode">特殊モータモードか</param>
        /// <returns>デバイス選定結果</returns>
        DeviceSelection SelectDevice(IList<string> settings, bool isSpecialMotorMode);

        /// <summary>
        /// デバイスに接続する
        /// </summary>
        /// <param name="deviceId">デバイスID</param>
        /// <param name="setting">接続デバイス情報</param>
        /// <returns>接続しているデバイスの情報</returns>
        ConnectingDevice ConnectDevice(int deviceId, DeviceMotorSetting setting);

        /// <summary>
        /// デバイスとの接続を切断する
        /// </summary>
        /// <param name="connection">接続しているデバイスの情報</param>
        void DisconnectDevice(ConnectingDevice connection);

        /// <summary>
        /// デバイスとの通信を一時停止する
        /// </summary>
        /// <param name="connection">接続しているデバイスの情報</param>
        void SusppendDevice(ConnectingDevice connection);

        /// <summary>
        /// デバイスとの通信を再開する
        /// </summary>
        /// <param name="connection">接続しているデバイスの情報</param>
        void ResumeDevice(ConnectingDevice connection);

        /// <summary>
        /// デバイスに再接続する
        /// </summary>
        /// <param name="deviceStatusList">デバイスステータスのリスト</param>
        /// <param name="encoderStatusList">エンコーダステータスのリスト</param>
        /// <param name="motorStatusList">モータステータスのリスト</param>
        void ReconnectDevice(List<DeviceStatus> deviceStatusList, List<DeviceStatus> encoderStatusList, List<DeviceStatus> motorStatusList);

        /// <summary>
        /// リスタートを実行する
        /// </summary>
        /// <param name="connection">接続しているデバイスの情報</param>
        void Restart(ConnectingDevice connection);

        /// <summary>
        /// 通信モードに切り替える
        /// </summary>
        /// <param name="connection">接続しているデバイスの情報</param>
        void SwitchToCommunicationMode(ConnectingDevice connection);

        /// <summary>
        /// メンテナンスモードに切り替える
        /// </summary>
        /// <param name="connection">接続しているデバイスの情報</param>
        void SwitchToMaintenanceMode(ConnectingDevice connection);

        /// <summary>
        /// リスタート状態を確認する
        /// </summary>
        /// <param name="connection">接続しているデバイスの情報</param>
        /// <returns>リスタート状態</returns>
        RestartStatus ConfirmRestartStatus(ConnectingDevice connection);

        /// <summary>
        /// 復帰完了チェックを開始する
        /// </summary>
        /// <param name="connection">接続しているデバイスの情報</param>
        /// <param name="checkCondition">チェック条件</param>
        void StartRestartCheck(ConnectingDevice connection, RestartCheckCondition checkCondition);
    }

    /// <summary>
    /// デバイス選定の接続のために渡すオブジェクト
    /// </summary>
    public interface IDriver
    {
        /// <summary>
        /// ドライバーの型式キーを取得
        /// </summary>
        string DriverKey { get; }

        /// <summary>
        /// 入力電源型式を取得
        /// </summary>
        int InputPowerType { get; }

        /// <summary>
        /// 入力電圧を取得
        /// </summary>
        int InputPowerValue { get; }

        /// <summary>
        /// 特殊型式値を取得
        /// </summary>
        int MainPowerType { get; }

        /// <summary>
        /// 出力容量を取得
        /// </summary>
        int Capacity { get; }

        /// <summary>
        /// コントローラバージョンを取得
        /// </summary>
        string ControlerVersion { get; }

        /// <summary>
        /// ドライバ機種を取得
        /// </summary>
        string DriverType { get; }

        /// <summary>
        /// ドライバ画像ファイルパスを取得
        /// </summary>
        string ImageFilePath { get; }

        /// <summary>
        /// コメントを取得
        /// </summary>
        string DriverComment { get; }

        /// <summary>
        /// ドライバデータバージョンを取得
        /// </summary>
        string DataVersion { get; }

        /// <summary>
        /// パラメータファイルの有無を取得
        /// </summary>
        bool IsParameterData { get; }

        /// <summary>
        /// ドライブ状態ファイルの有無を取得
        /// </summary>
        bool IsStatusviewData { get; }

        /// <summary>
        /// 自己診断ファイルの有無
        /// </summary>
        bool IsSelfcheckData { get; }

        /// <summary>
        /// サフィックスを取得
        /// </summary>
        string Suffix { get; }

        /// <summary>
        /// 通信タイプを取得
        /// </summary>
        int NetworkType { get; }
    }

    /// <summary>
    /// ドライバモータの分類の型
    /// </summary>
    public interface IDriverSeries
    {
        /// <summary>
        /// ドライバシリーズのキーを取得
        /// </summary>
        string DriverSeriesKey { get; }

        /// <summary>
        /// ドライバシリーズの名称を取得
        /// </summary>
        string DriverSeriesCaption { get; }

        /// <summary>
        /// ドライバのサブシリーズを取得
        /// </summary>
        /// <returns>ドライバのサブシリーズのリスト</returns>
        IList<IDriverSubSeries> EnumDriverSubSeries();
    }

    /// <summary>
    /// ドライバモータの分類のサブシリーズ型
    /// </summary>
    public interface IDriverSubSeries : IDriverSeries
    {
        /// <summary>
        /// ドライバサブシリーズのキーを取得
        /// </summary>
        string DriverSubSeriesKey { get; }

        /// <summary>
        /// ドライバサブシリーズの名称を取得
        /// </summary>
        string DriverSubSeriesCaption { get; }

        /// <summary>
        /// ドライバのファンクション一覧を取得
        /// </summary>
        /// <returns>ドライバのファンクション一覧</returns>
        IList<IDriverFunction> EnumDriverFunction();
    }
    /// <summary>
    /// ドライバモータの分類のドライバファンクション型
    /// </summary>
    public interface IDriverFunction : IDriverSubSeries, IDriverSeries
    {
        /// <summary>
        /// ドライバファンクションのキーを取得
        /// </summary>
        string DriverFunctionKey { get; }

        /// <summary>
        /// ドライバ機能の名称を取得
        /// </summary>
        string DriverFunctionCaption { get; }

        /// <summary>
        /// ドライバの入力電源一覧を取得
        /// </summary>
        /// <returns>ドライバ入力電源のリスト</returns>
        IList<IDriverPowerInput> EnumDriverPowerInput();
    }
    /// <summary>
    /// ドライバモーターの分類のドライバ入力電源型
    /// </summary>
    public interface IDriverPowerInput : IDriverFunction, IDriverSubSeries, IDriverSeries
    {
        /// <summary>
        /// 入力電源型式を取得
        /// </summary>
        int InputPowerType { get; }

        /// <summary>
        /// 入力電源電圧値を取得
        /// </summary>
        int InputPowerValue { get; }

        /// <summary>
        /// 入力電源の名称を取得
        /// </summary>
        string InputPowerCaption { get; }

        /// <summary>
        /// ドライバの出力容量一覧を取得
        /// </summary>
        /// <returns>ドライバ出力容量のリスト</returns>
        IList<IDriverOutputCapacity> EnumDriverOutputCapacity();
    }
    /// <summary>
    /// ドライバモーターの分類のドライバ出力容量
    /// </summary>
    public interface IDriverOutputCapacity : IDriverPowerInput, IDriverFunction, IDriverSubSeries, IDriverSeries
    {

        /// <summary>
        /// 出力容量を取得
        /// </summary>
        int OutputCapacity { get; }

        /// <summary>
        /// 出力容量の名称を取得
        /// </summary>
        string OutputCapacityCaption { get; }

        /// <summary>
        /// ドライバの主回路電源型式一覧を取得
        /// </summary>
        /// <returns>ドライバ主回路電源のリスト</returns>
        IList<IDriverMainPower> EnumDriverMainPower();
    }
    /// <summary>
    /// ドライバモーターの分類のドライバ主回路電源型式型
    /// </summary>
    public interface IDriverMainPower : IDriverOutputCapacity, IDriverPowerInput, IDriverFunction, IDriverSubSeries, IDriverSeries
    {
        /// <summary>
        /// ドライバの主回路電源を取得
        /// </summary>
        int MainPowerType { get; }

        /// <summary>
        /// ドライバ主回路電源のキーを取得
        /// </summary>
        string MainPowerKey { get; }

        /// <summary>
        /// ドライバ主回路電源の名称を取得
        /// </summary>
        string MainPowerCaption { get; }

        /// <summary>
        /// 設定されているドライバ情報を取得
        /// </summary>
        IDriver Driver { get; }

        /// <summary>
        /// モータの製品分類一覧を取得
        /// </summary>
        /// <returns>モータ製品分類のリスト</returns>
        IList<IMotorProductClassification> EnumMotorProductClassification();
    }

    /// <summary>
    /// モータの機種型
    /// </summary>
    public interface IMotorModel : IMotorSeries, IMotorProductClassification
    {
        /// <summary>
        /// SJ番号を取得
        /// </summary>
        string SjNo { get; }

        /// <summary>
        /// モータ機種名を取得
        /// </summary>
        string MotorType { get; }

        /// <summary>
        /// モータ機種名称を取得
        /// </summary>
        string MotorTypeCaption { get; }

        /// <summary>
        /// モータキーを取得
        /// </summary>
        string MotorKey { get; }

        /// <summary>
        /// モータ定格トルクを取得
        /// </summary>
        string RatingTorque { get; }

        /// <summary>
        /// モータ定格推力を取得
        /// </summary>
        string RatingThrust { get; }

        /// <summary>
        /// モータ定格回転数を取得
        /// </summary>
        string RatingRpm { get; }

        /// <summary>
        /// モータ定格速度[rps]を取得
        /// </summary>
        string RatingRps { get; }

        /// <summary>
        /// モータ定格速度[rev]を取得
        /// </summary>
        string RatingRev { get; }

        /// <summary>
        /// モータ定格角速度を取得
        /// </summary>
        string RatingDps { get; }

        /// <summary>
        /// モータ定格推力・速度を取得
        /// </summary>
        string RatingMmps { get; }

        /// <summary>
        /// モータ定格速度を取得
        /// </summary>
        string RatingMps { get; }

        /// <summary>
        /// モータ定格速度を取得
        /// </summary>
        string RatingSpeed { get; }

        /// <summary>
        /// モータ定格出力を取得
        /// </summary>
        string RatingOutput { get; }

        /// <summary>
        /// モータピーク推力を取得
        /// </summary>
        string PeakThrust { get; }

        /// <summary>
        /// モータピーク出力を取得
        /// </summary>
        string PeakOutput { get; }

        /// <summary>
        /// モータピークトルクを取得
        /// </summary>
        string PeakTorque { get; }

        /// <summary>
        /// モータロータイナーシャ[fmax]を取得
        /// </summary>
        string RotorInertiaF { get; }

        /// <summary>
        /// モータロータイナーシャ[fmin]を取得
        /// </summary>
        string RotorInertiaL { get; }

        /// <summary>
        /// モータの最大速度[mm/s]を取得
        /// </summary>
        string MaxMmps { get; }

        /// <summary>
        /// モータの最大速度[m/s]を取得
        /// </summary>
        string MaxMps { get; }

        /// <summary>
        /// モータの最大速度[r/min]を取得
        /// </summary>
        string MaxSpeed { get; }

        /// <summary>
        /// モータセンサタイプを取得
        /// </summary>
        string SensorType { get; }

        /// <summary>
        /// モータセンサオフセットを取得
        /// </summary>
        string SensorOffset { get; }

        /// <summary>
        /// 画像ファイルパスを取得
        /// </summary>
        string ImageFilePath { get; }

        /// <summary>
        /// コメントを取得
        /// </summary>
        string MotorComment { get; }

        /// <summary>
        /// モータデータバージョンを取得
        /// </summary>
        string MotorDataVersion { get; }

        /// <summary>
        /// エンコーダの分解能一覧を取得
        /// </summary>
        /// <param name="encoderType">選択済みのエンコーダ方式</param>
        /// <param name="selected">選択済みのエンコーダ分解能</param>
        /// <returns>エンコーダ分解能のリスト</returns>
        IList<IEncoderResolution> EnumEncoderResolution(IEncoderType encoderType, out IEncoderResolution selected);

        /// <summary>
        /// エンコーダの方式一覧を取得
        /// </summary>
        /// <returns>エンコーダ方式のリスト</returns>
        IList<IEncoderType> EnumEncoderType();

        /// <summary>
        /// パラメータを取得
        /// </summary>
        string[] Parameters { get; }

        /// <summary>
        /// SJ番号を含むかを取得
        /// </summary>
        /// <param name="sjNo">SJ番号</param>
        /// <returns>SJ番号を含んでいるか(true=含んでいる、false=含んでいない)</returns>
        bool ContainsSjNo(string sjNo);
    }
    /// <summary>
    /// モータの製品分類型
    /// </summary>
    public interface IMotorProductClassification
    {
        /// <summary>
        /// モータの製品分類キーを取得
        /// </summary>
        string MotorClassificationKey { get; }

        /// <summary>
        /// モータの製品分類の名称を取得
        /// </summary>
        string MotorClassificationCaption { get; }

        /// <summary>
        /// モータの形式キーを取得
        /// </summary>
        string SoftType { get; }

        /// <summary>
        /// モータのシリーズを取得
        /// </summary>
        /// <returns>モータのシリーズのリスト</returns>
        IList<IMotorSeries> EnumMotorSeries();
    }
    /// <summary>
    /// モータのシリーズ型
    /// </summary>
    public interface IMotorSeries : IMotorProductClassification
    {
        /// <summary>
        /// モータのシリーズキーを取得
        /// </summary>
        string MotorSeriesKey { get; }

        /// <summary>
        /// モータのシリーズ名称を取得
        /// </summary>
        string MotorSeriesCaption { get; }

        /// <summary>
        /// モータ割り当て番号を取得
        /// </summary>
        int MotorNo { get; }

        /// <summary>
        /// モータ機種一覧を取得
        /// </summary>
        /// <returns>モータ機種のリスト</returns>
        IList<IMotorModel> EnumMotorModel();
    }
    /// <summary>
    /// エンコーダ分解能型
    /// </summary>
    public interface IEncoderResolution
    {
        /// <summary>
        /// エンコーダ分解能を取得
        /// </summary>
        int EncoderResolution { get; }

        /// <summary>
        /// エンコーダ分解能キーを取得
        /// </summary>
        string EncoderKey { get; }

        /// <summary>
        /// エンコーダ分解能画面を表示させるかを取得
        /// </summary>
        bool IsEncoderResolutionVisible { get; }

        /// <summary>
        /// 磁極センサを表示させるかを取得
        /// </summary>
        bool IsPoleSenserVisible { get; }

        /// <summary>
        /// P061の値を取得
        /// </summary>
        string P061 { get; }

        /// <summary>
        /// P062の値を取得
        /// </summary>
        string P062 { get; }

        /// <summary>
        /// P063の値を取得
        /// </summary>
        string P063 { get; }

        /// <summary>
        /// P064の値を取得
        /// </summary>
        string P064 { get; }

        /// <summary>
        /// P065の値を取得
        /// </summary>
        string P065 { get; }

        /// <summary>
        /// P066の値を取得
        /// </summary>
        string P066 { get; }

        /// <summary>
        /// P067の値を取得
        /// </summary>
        string P067 { get; }

        /// <summary>
        /// P069の値を取得
        /// </summary>
        string P069 { get; }
    }

    /// <summary>
    /// エンコーダ方式型
    /// </summary>
    public interface IEncoderType
    {
        /// <summary>
        /// エンコーダ方式キーを取得
        /// </summary>
        string Key { get; }

        /// <summary>
        /// エンコーダ方式種別を取得
        /// </summary>
        int Type { get; }

        /// <summary>
        /// エンコーダ方式名称を取得
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// エンコーダの取り付け方向画面を表示させるかを取得
        /// </summary>
        bool IsInputDirectionVisible { get; }

        /// <summary>
        /// 目盛り分解能画面を表示させるかを取得
        /// </summary>
        bool IsScaleResolutionVisible { get; }

        /// <summary>
        /// 目盛りピッチ画面を表示させるかを取得
        /// </summary>
        bool IsScalePitchVisible { get; }

        /// <summary>
        /// 一目盛りピッチのパルス画面を表示させるかを取得
        /// </summary>
        bool IsPulsePerScalePitchVisible { get; }

        /// <summary>
        /// 下位エンコーダ変更のお知らせメッセージを取得
        /// </summary>
        string EncoderChangeMessage { get; }

        /// <summary>
        /// P001の値を取得
        /// </summary>
        string P001 { get; }

        /// <summary>
        /// P060の値を取得
        /// </summary>
        string P060 { get; }

    }

    /// <summary>
    /// エンコーダ取り付け方向型
    /// </summary>
    public interface IEncoderInputDirection
    {
        /// <summary>
        /// エンコーダの取り付け方向を取得
        /// </summary>
        int Direction { get; }

        /// <summary>
        /// エンコーダ取り付け方向の名称を取得
        /// </summary>
        string Caption { get; }
    }

    /// <summary>
    /// 磁極センサ型
    /// </summary>
    public interface IPoleSensor
    {
        /// <summary>
        /// 磁極センサ方式種別を取得
        /// </summary>
        int Type { get; }

        /// <summary>
        /// 磁極センサ名称を取得
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// 磁極センサ画面を表示させるかを取得
        /// </summary>
        bool IsOffsetVisible { get; }

        /// <summary>
        /// デフォルトの磁極センサ補正値[ﾟ]を取得
        /// </summary>
        string P002 { get; }

        /// <summary>
        /// 磁極センサ値を取得
        /// </summary>
        string P068 { get; }

        /// <summary>
        /// P069の値を取得
        /// </summary>
        string P069 { get; }
    }

    /// <summary>
    /// ソフト関連の型指定
    /// </summary>
    public interface ISoftType
    {
    }

    /// <summary>
    /// ドライバファンクションの型
    /// </summary>
    public interface ISoftTypeDriverFunction : ISoftType
    {
        /// <summary>
        /// ドライバファンクションを取得
        /// </summary>
        string DriverFunction { get; }
    }

    /// <summary>
    /// 入力電源の型
    /// </summary>
    public interface ISoftTypeInputPower : ISoftType
    {
        /// <summary>
        /// 入力電源を取得
        /// </summary>
        string InputPower { get; }
    }

    /// <summary>
    /// 製品型式の型
    /// </summary>
    public interface ISoftTypePowerValue : ISoftType
    {
        /// <summary>
        /// 製品型式を取得
        /// </summary>
        string PowerValue { get; }
    }

    /// <summary>
    /// モータの型
    /// </summary>
    public interface ISoftTypeMotorType : ISoftType
    {
        /// <summary>
        /// モータを取得
        /// </summary>
        string MotorType { get; }
    }

    /// <summary>
    /// 特殊仕様コードの型
    /// </summary>
    public interface ISoftTypeOption : ISoftType
    {
        /// <summary>
        /// 特殊仕様コードを取得
        /// </summary>
        string Option { get; }
    }

    /// <summary>
    /// サブシリーズの型
    /// </summary>
    public interface ISoftTypeSubSeries : ISoftType
    {
        /// <summary>
        /// サブシリーズを取得
        /// </summary>
        string SubSeries { get; }
    }
    /// <summary>
    /// 設定情報の値に対する設備情報取得結果の定義
    /// </summary>
    public enum SelectDeviceResult
    {
        /// <summary>
        /// ドライバー取得結果：新設定で1件もドライバー情報が取得できなかった場合
        /// </summary>
        DriverNotFound,

        /// <summary>
        /// モーター取得結果：新設定で選択した内容のモーター情報が取得できなかった場合
        /// </summary>
        MotorNotFound,

        /// <summary>
        /// ドライバーモーター取得結果：旧設定の内容で1件もドライバー情報が取得できなかった場合
        /// </summary>
        DriverMotorNotFound,

        /// <summary>
        /// エンコーダ1取得結果：
        /// エンコーダ1の分解能値が取得できなかった場合のみ
        /// 必ず設定される
        /// </summary>
        Encoder1NotFound,

        /// <summary>
        /// エンコーダ2取得結果：
        /// エンコーダ2の分解能値が取得できなかった場合のみ
        /// 必ず設定される
        /// </summary>
        Encoder2NotFound,

        /// <summary>
        /// 磁極センサ方式取得結果：
        /// 磁極センサ方式が取得できなかった場合のみ
        /// 必ず設定される
        /// </summary>
        PoleSensorNotFound,

        /// <summary>
        /// 選定成功
        /// </summary>
        Success,
    }
}
