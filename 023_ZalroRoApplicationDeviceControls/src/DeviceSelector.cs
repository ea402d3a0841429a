/*
 * Identifies the connected servo drive, motor, encoders and magnetic pole sensor by reading values
 * from the device and matching them against lookup tables loaded from config files. LoadConfig
 * must run first, because every search reads the six config fields and every device read goes
 * through the device address config. GetDeviceDataFromDevice starts from the SJ number and falls
 * back to the device ID. It then narrows the drivers by the power values read from the device, the
 * motors by driver key and motor number, the encoders by motor key, resolution and encoder number,
 * and the pole sensor by its type. It returns a Device holding whatever parts could be resolved
 * before the first unresolved one. IsSameSettingDevice compares that result, or just the SJ
 * number, with values held in GlobalVariableSet; the remaining public methods build property lists
 * from the loaded tables.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.Device;
using ZalroRo.Application.Data.Files.ExtensionDefinition;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.DeviceControls
{
    /// <summary>
    /// アンプが持つアンプ容量、入力―主電源タイプ、入力電源の値から機種を特定するクラス。
    /// </summary>
    public class DeviceSelector
    {
        #region メンバ

        /// <summary>  ログ出力時のイベント番号 </summary> 
        private const int LOG_EVENT_ID = 10301;

        /// <summary> 特殊型モータサンプリング番号 </summary>
        private const int SPECIAL_MOTOR_NO = 19999;

        #region シングルトンインスタンス

        /// <summary> インスタンス</summary> 
        private static DeviceSelector instance_ = new DeviceSelector();

        /// <summary>
        /// シングルトンインスタンスを取得する
        /// </summary>
        public static DeviceSelector Instance
        {
            // The instance is created during type initialization, so all callers share one set of
            // loaded config fields and a LoadConfig call by any caller affects every other caller.
            get{ return instance_;}
        }
        #endregion

        #region 機種固定用ファイル情報

        /// <summary>
        /// Driver table, null until LoadConfig; its Drivers list is filtered first by driver key
        /// and then by power type, input power and capacity.
        /// </summary>
        private ServoDriverConfig driverConfig_;

        /// <summary>
        /// Motor table, null until LoadConfig; its Motors list is searched by SJ number, device ID,
        /// driver key and motor number, and is also read by the property-building methods.
        /// </summary>
        private ServoMotorConfig motorConfig_;

        /// <summary>
        /// Encoder 1 table, filtered by motor key and encoder resolution once a motor is fixed.
        /// </summary>
        private Encoder1Config encoder1Config_;

        /// <summary>
        /// Encoder 2 table, filtered by encoder number and, unless the motor is treated as special,
        /// by the encoder keys of the matched encoder 1 entries.
        /// </summary>
        private Encoder2Config encoder2Config_;

        /// <summary>
        /// Pole sensor table, filtered only by the sensor type read from the device, independently
        /// of the other parts.
        /// </summary>
        private MagneticPoleSensorConfig mpsConfig_;

        /// <summary>
        /// Maps parameter names such as "SjNumber" or "PowerType" to a device number, size and
        /// accepted range; all device reads in this class depend on it being loaded.
        /// </summary>
        private DeviceAddressConfig deviceAddressConfig_;

        #endregion
        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンスを初期化する。
        /// </summary>
        private DeviceSelector()
        { 
        }
        #endregion

        #region  デバイスアクセス関連

        #region ファイルからのデバイスコンフィグ取得関連

        /// <summary>
        /// 機種固定用のコンフィグを読み込む
        /// </summary>
        public void LoadConfig()
        {
            // Each loader is independent of the others, so the order of these six calls does not
            // matter, but if one load throws, the fields assigned before it already hold the new
            // tables while the rest keep their old values.
            driverConfig_        = LoadServoDriverConfig();
            motorConfig_         = LoadServoMotorConfig();
            encoder1Config_      = LoadEncoder1Config();
            encoder2Config_      = LoadEncoder2Config();
            mpsConfig_           = LoadMagneticPoleSensorConfig();
            deviceAddressConfig_ = LoadDeviceAddressConfig();
        }

        /// <summary>
        /// サーボドライバ機種コンフィグファイルを読み込む。
        /// </summary>
        /// <returns>サーボドライバ機種コンフィグ</returns>
        private ServoDriverConfig LoadServoDriverConfig()
        {
            // Like the other single-key loaders, this resolves the file under the "ALL" driver
            // series.
            return LoadConfig<ServoDriverConfig>("STD_DeviceInformation");
        }

        /// <summary>
        /// サーボモータ機種コンフィグファイルを読み込む。
        /// </summary>
        /// <returns>サーボモータ機種コンフィグ</returns>
        private ServoMotorConfig LoadServoMotorConfig()
        {
            return LoadConfig<ServoMotorConfig>("STD_MotorInformation");
        }

        /// <summary>
        /// エンコーダ1機種コンフィグファイルを読み込む。
        /// </summary>
        /// <returns>エンコーダ1機種コンフィグ</returns>
        private Encoder1Config LoadEncoder1Config()
        {
            return LoadConfig<Encoder1Config>("STD_Encoder1Information");
        }

        /// <summary>
        /// エンコーダ2機種コンフィグファイルを読み込む。
        /// </summary>
        /// <returns>エンコーダ2機種コンフィグ</returns>
        private Encoder2Config LoadEncoder2Config()
        {
            return LoadConfig<Encoder2Config>("STD_Encoder2Information");
        }

        /// <summary>
        /// 磁極センサ機種コンフィグファイルを読み込む。
        /// </summary>
        /// <returns>磁極センサ機種コンフィグ</returns>
        private MagneticPoleSensorConfig LoadMagneticPoleSensorConfig()
        {
            return LoadConfig<MagneticPoleSensorConfig>("STD_PoleSensorInformation");
        }

        /// <summary>
        /// デバイスアドレス(物流)コンフィグファイルを読み込む。
        /// </summary>
        /// <returns>デバイスアドレスコンフィグ</returns>
        private DeviceAddressConfig LoadDeviceAddressConfig()
        {
            // This is the one table resolved under the "VPH" series instead of "ALL", so it goes
            // straight to the two-argument overload.
            return LoadConfig<DeviceAddressConfig>("VPH", "STD_DeviceInformationLoadDeviceInformation");
        }

        /// <summary>　　
        /// 1機種固定用ファイル名だけを指定して、コンフィグを取得する。
        /// </summary>
        /// <typeparam name="T">コンフィグのクラスタイプ</typeparam>
        /// <param name="fileKey">機種固定用ファイルのキー</param>
        /// <returns>コンフィグ</returns>
        private T LoadConfig<T>(string fileKey) where T : ConfigBase
        {
            // Fills in "ALL" as the driver series so that callers with a series-independent file
            // only supply the key.
            return LoadConfig<T>("ALL", fileKey);
        }

        /// <summary>
        /// 親フォルダと1機種固定用ファイル名を指定して、コンフィグを取得する。
        /// </summary>
        /// <typeparam name="T">コンフィグのクラスタイプ</typeparam>
        /// <param name="driverSeries">ドライバシリーズ名</param>
        /// <param name="fileKey">ファイルキー</param>
        /// <returns>コンフィグ</returns>
        private T LoadConfig<T>(string driverSeries, string fileKey) where T : ConfigBase
        {
            // The file name from ExtensionManager is combined with the common data path, with the
            // file type fixed to Driver and the remaining three selectors fixed to "ALL", "ALL"
            // and an empty string; whatever FileBase.Load returns for that path is stored as is.
            string path     = GlobalVariableSet.getCommonDataRelativePath();
            string fileName = ExtensionManager.GetFileName(ExtensionManager.FileTypes.Driver, driverSeries, fileKey, "ALL", "ALL", "");
            return FileBase.Load<T>(Path.Combine(path,fileName));
        }

        /// <summary>
        /// SJ番号を取得する。
        /// </summary>
        /// <returns>大容量型の場合、SJ番号+リビジョンを。それ以外は、SJ番号を返す。</returns>
        private string GetSjNo()
        {
            // Starts as an empty string, so a value rejected by the range check comes back as
            // empty rather than null.
            string sjNo = string.Empty;
            // The device number for the SJ value comes from the address config, and
            // GetSjNoAndRevNo reads the SJ value and the revision value together from that number.
            Parameter parameter = deviceAddressConfig_.GetParameter("SjNumber");
            int deviceValue;
            int revNoValue;
            DeviceControlBase.Instance.GetSjNoAndRevNo(parameter.DeviceNo, out deviceValue, out revNoValue);

            // Only the SJ value is range-checked here; the revision value is screened separately
            // by GetRevNo.
            if (!parameter.IsInRange(deviceValue))
            {
                return sjNo;
            }

            // Example: an SJ value of 1234 with a revision value of 65 gives "1234" followed by
            // GetRevNo(65) = "A", so the result is "1234A"; if the revision value gives no letter,
            // the result stays "1234".
            sjNo = deviceValue.ToString();
            string revNoStr = GetRevNo(revNoValue);
            if (!string.IsNullOrWhiteSpace(revNoStr))
            {
                sjNo = string.Format("{0}{1}", sjNo, revNoStr);
            }

            return sjNo;
        }

        /// <summary>
        /// リビジョン番号を取得する。
        /// </summary>
        /// <param name="revNoValue">デバイスの値</param>
        /// <returns>リビジョン番号</returns>
        private string GetRevNo(int revNoValue)
        {
            string revNoStr = string.Empty;
            // The integer is cast to a UTF-16 character, so 65 becomes 'A'; in the default
            // unchecked context only the low 16 bits are kept for larger values.
            char revNoChar = (char)revNoValue;
            // Anything that is not a letter, such as 0, a digit code or punctuation, yields an
            // empty string, which tells GetSjNo that no revision suffix is appended.
            if (Char.IsLetter(revNoChar))
            {
                revNoStr = revNoChar.ToString();
            }
            return revNoStr;
        }

        /// <summary>
        /// デバイスIDを取得する。
        /// </summary>
        /// <returns>デバイスID</returns>
        private int? GetDeviceId()
        {
            // Like every single-parameter getter below, this returns null when the parameter name
            // is not in the address config or the device value falls outside that parameter's
            // range.
            return GetParameterValueFromDevice("DeviceMotorId");
        }

        /// <summary>
        /// 入力電源を取得する。
        /// </summary>
        /// <returns>入力電源</returns>
        private int? GetInputPower()
        {
            return GetParameterValueFromDevice("InputVoltage");
        }

        /// <summary>
        /// 入力―主電源タイプを取得する。
        /// </summary>
        /// <param name="inputPowerType">入力電源タイプ</param>
        /// <param name="mainPowerType">主電源タイプ</param>
        /// <returns>true:正常取得 false:値が想定外</returns>
        private bool GetPowerType(out int inputPowerType, out int mainPowerType)
        {
            bool result      = false;
            inputPowerType   = 0;
            mainPowerType    = 0;
            // PowerType is read as one value and split into two codes; if it is missing or out of
            // range, both outputs stay 0 and the method returns false.
            int? powerType   = GetParameterValueFromDevice("PowerType");
            if (powerType != null)
            {
                // Both codes are taken from the decimal text of the device value with
                // ResolutValue, the main power type with arguments (1, 1) and the input power type
                // with (2, 2).
                string src      = powerType.Value.ToString();
                mainPowerType   = StringManipulations.ResolutValue(src, 1, 1);
                inputPowerType  = StringManipulations.ResolutValue(src, 2, 2);
                result          = true;
            }
            return result;
        }

        /// <summary>
        /// アンプ容量を取得する。
        /// </summary>
        /// <returns>アンプ容量</returns>
        private int? GetCapacity()
        {
            // Capacity is the fourth condition in the driver search; it is compared through
            // ServoDriver.EqualsCapacity rather than by plain equality.
            return GetParameterValueFromDevice("DeviceCapacity");
        }

        /// <summary>
        /// モータNo.を取得する。
        /// </summary>
        /// <returns>モータNo.</returns>
        private int? GetMotorNo()
        {
            // The motor number picks one motor out of the list already narrowed by driver key, and
            // it is compared with SPECIAL_MOTOR_NO to choose how encoder 2 is searched.
            return GetParameterValueFromDevice("MotorType");
        }

        /// <summary>
        /// エンコーダNo.を取得する。
        /// </summary>
        /// <returns>エンコーダNo.</returns>
        private int? GetEncoderNo()
        {
            // The encoder number is the key condition for the encoder 2 search.
            return GetParameterValueFromDevice("EncoderType");
        }

        /// <summary>
        /// エンコーダ分解能を取得する。
        /// </summary>
        /// <returns>エンコーダ分解能</returns>
        private int? GetEncoderResolution()
        {
            // Encoder 1 entries with no resolution of their own accept any value read here.
            return GetParameterValueFromDevice("EncoderResolution");
        }

        /// <summary>
        /// スケール分解能を取得する。
        /// </summary>
        /// <returns>スケール分解能</returns>
        private int? GetScaleResolution()
        {
            // The scale readers from here to the maximum speed reader all share the same null
            // rules through GetParameterValueFromDevice; none of them is called in the
            // identification path of this class.
            return GetParameterValueFromDevice("ScaleResolution");
        }

        /// <summary>
        /// スケールピッチを取得する。
        /// </summary>
        /// <returns>スケールピッチ</returns>
        private int? GetScalePitch()
        {
            return GetParameterValueFromDevice("ScalePitch");
        }

        /// <summary>
        /// スケールピッチ／パルスを取得する。
        /// </summary>
        /// <returns>スケールピッチ／パルス</returns>
        private int? GetPulsePerScalePitch()
        {
            return GetParameterValueFromDevice("ScalePitchPerPulse");
        }

        /// <summary>
        /// スケール設置半径を取得する。
        /// </summary>
        /// <returns>スケール設置半径</returns>
        private int? GetScaleRadius()
        {
            return GetParameterValueFromDevice("ScaleSetRadius");
        }

        /// <summary>
        /// ドライバ入力方向を取得する。
        /// </summary>
        /// <returns>ドライバ入力方向</returns>
        private int? GetEncoderInputDirection()
        {
            return GetParameterValueFromDevice("EncoderInputDirection");
        }

        /// <summary>
        /// 最大速度を取得する。
        /// </summary>
        /// <returns>最大速度</returns>
        private int? GetMotorMaxSpeed()
        {
            // The same null rules apply: a missing parameter name or an out-of-range value gives
            // null.
            return GetParameterValueFromDevice("MotorMaxSpeed");
        }

        /// <summary>
        /// 磁極センサタイプを取得する。
        /// </summary>
        /// <returns>磁極センサタイプ</returns>
        private int? GetMagneticPoleSensorType()
        {
            // The pole sensor type is the only condition used to select a MagneticPoleSensor
            // entry.
            return GetParameterValueFromDevice("MagneticPoleSensorType");
        }

        /// <summary>
        /// 磁極センサオフセットを取得する。
        /// </summary>
        /// <returns>磁極センサオフセット</returns>
        private int? GetMagneticPoleSensorOffset()
        {
            // The offset is read with the same missing-name and range rules as the other
            // parameters.
            return GetParameterValueFromDevice("MagneticPoleSensorOffset");
        }

         /// <summary>
        /// 引数に指定したパラメータ名から、デバイスから機種固定値を取得し妥当性を確認ための値を返却する
        /// </summary>
        /// <param name="parameterName">データベースロードパラメータコンフィグのパラメータ名</param>
        /// <returns>デバイス値</returns>
        private int? GetParameterValueFromDevice(string parameterName)
        {
            int? result;
            // Null is the single "not available" result for both a missing parameter definition
            // and a rejected value.
            result = null;

            Parameter parameter = deviceAddressConfig_.GetParameter(parameterName);
            // A parameter name absent from the address config returns null before any device
            // access happens.
            if (parameter == null)
            {
                return result;
            }

            // The read uses the device number and size taken from the parameter definition, so the
            // width of each value is decided by the config file.
            int deviceValue = DeviceControlBase.Instance.GetDeviceValue(
                                                    parameter.DeviceNo, parameter.GetDeviceSize());

            // Out-of-range values are treated like missing ones, so callers cannot tell whether
            // the read failed or the parameter is undefined.
            if (parameter.IsInRange(deviceValue))
            {
                result = deviceValue;
            }

            return result;
        }
        #endregion

        #region デバイスから取得した値から機種判定

        /// <summary>
        /// サンプリング番号から機種固定情報リストを取得する。
        /// </summary>
        /// <returns>機種固定情報リスト</returns>
        private List<ServoMotor> GetMotorListFromDevice()
        {
            // Returns either null or a non-empty list, never an empty list, which lets
            // GetDeviceDataFromDevice test for null alone after the fallback.
            List<ServoMotor> motorList = null;
            int? deviceId = GetDeviceId();

            if (deviceId == null)
            {
                return null;
            }

            // デバイスから取得したサンプリング番号と一致する機種固定情報リストを検索
            motorList = SearchMotor(motorConfig_.Motors, deviceId.Value);
            // An empty search result is turned into null so it matches the "device ID unreadable"
            // case.
            if (motorList.Count <= 0)
            {
                return null;
            }

            return motorList;
        }

        /// <summary>
        /// SJ番号と一致するサーボモータ機種固定情報リストを検索する。
        /// </summary>
        /// <param name="motorList">機種固定情報リスト</param>
        /// <param name="sjNo">SJ番号</param>
        /// <returns>SJ番号と一致するサーボモータ機種固定情報</returns>
        private List<ServoMotor> SearchMotor(List<ServoMotor> motorList, string sjNo)
        {
            // 第2結合を区別していない結合対象のSJ番号と完全一致するリストを検索する。
            List<ServoMotor> matchedList = motorList.FindAll(m => { return m.ContainsSjNo(sjNo, false); });

            // The second pass with the flag set to true runs only when the first pass found
            // nothing, so matches found with the flag false always take precedence; the result can
            // still be empty.
            if (matchedList.Count == 0)
            {
                // 第2結合を区別しない結合対象のSJ番号と完全一致するリストを検索する。
                matchedList = motorList.FindAll(m => { return m.ContainsSjNo(sjNo, true); });
            }
            return matchedList;
        }

        /// <summary>
        /// サンプリング番号からサーボモータ機種固定情報を検索する。
        /// </summary>
        /// <param name="motorList">サーボモータ機種固定情報リスト</param>
        /// <param name="deviceId">サンプリング番号</param>
        /// <returns>サンプリング番号からサーボモータ機種固定情報リスト</returns>
        private List<ServoMotor> SearchMotor(List<ServoMotor> motorList, int deviceId)
        {
            // This is an exact match on the sampling number; all motors sharing that device ID are
            // returned.
            return motorList.FindAll(m => { return m.DeviceId == deviceId; });
        }

        /// <summary>
        /// ドライバキーと合致するサーボモータ機種固定情報リストを取得する。
        /// </summary>
        /// <param name="motorList">サーボモータ機種固定情報リスト</param>
        /// <param name="driverKey">モータキー</param>
        /// <returns>ドライバキーと合致するサーボモータ機種固定情報</returns>
        private List<ServoMotor> SearchMotorFromDriverKey(List<ServoMotor> motorList, string driverKey)
        {
            // This narrows the motor candidates to the one driver fixed from the device, so the
            // later motor-number lookup only sees motors valid for that driver.
            return motorList.FindAll(m => { return m.DriverKey == driverKey; });
        }

        /// <summary>
        /// デバイスキーとモータNo,エンコーダNo.と合致するサーボモータ機種固定情報リストを取得する。
        /// </summary>
        /// <param name="motorList">サーボモータ機種固定情報リスト</param>
        /// <param name="deviceKey">デバイスキー</param>
        /// <param name="motorNo">モータNo.</param>
        /// <returns>モータNo.と合致するサーボモータ機種固定情報リスト</returns>
        private List<ServoMotor> SearchMotor(List<ServoMotor> motorList, string deviceKey, int motorNo)
        {
            // Both the driver key and the motor number must match; an empty list results if either
            // differs for every entry.
            return motorList.FindAll(m => { return m.DriverKey == deviceKey && m.MotorNo == motorNo; });
        }

        /// <summary>
        /// モータNo.と合致するサーボモータ機種固定情報を取得する。
        /// </summary>
        /// <param name="motorList">サーボモータ機種固定情報リスト</param>
        /// <returns>モータNo.と合致するサーボモータ機種固定情報</returns>
        private ServoMotor GetMotorDataFromDevice(List<ServoMotor> motorList)
        {
            // When the motor number cannot be read, null is returned, and the caller then builds a
            // Device with only the first candidate motor.
            int? motorNo = GetMotorNo();

            if (motorNo == null)
            {
                return null;
            }

            // Find returns the first entry in list order whose MotorNo equals the read value, or
            // null if none does.
            return motorList.Find(m => { return m.MotorNo == motorNo; });
        }

        /// <summary>
        /// デバイスから取得したドライバキーを取得する。
        /// </summary>
        /// <param name="motorList">サーボモータ機種固定情報リスト</param>
        /// <returns>複数が取得できる可能性があるのでリスト化している</returns>
        private List<string> GetDriverKeys(List<ServoMotor> motorList)
        {
            // One key per motor, in list order and including repeats; repeats do no harm because
            // SearchDriver only tests membership.
            List<string> driverKeys = new List<string>();
            foreach (var motor in motorList)
            {
                driverKeys.Add(motor.DriverKey);
            }
            return driverKeys;
        }

        /// <summary>
        /// デバイスから取得したサーボドライバ機種固定情報を取得する。
        /// </summary>
        /// <param name="driverList">サーボドライバ機種固定情報リスト</param>
        /// <returns>サーボドライバ機種固定情報</returns>
        private ServoDriver GetDriverDataFromDevice(List<ServoDriver> driverList)
        {
            int inputPowerType;
            int mainPowerType;

            // Power type is checked first because without it no driver condition can be built.
            if (!GetPowerType(out inputPowerType, out mainPowerType))
            {
                // 想定外の値が取得されているので、通常処理不可能
                return null;
            }

            // Input power and capacity are both required; if either is null, no driver is chosen
            // from the device values.
            int? inputPower = GetInputPower();
            int? capacity   = GetCapacity();

            if (inputPower == null || capacity == null )
            {
                return null;
            }

            // デバイスから取得したパラメータに合致するリストを取得
            List<ServoDriver> matchList = SearchDriver(driverList, inputPowerType, mainPowerType, inputPower.Value, capacity.Value);
            // An empty search yields null, and the caller then falls back to the first driver
            // matched by key alone.
            if (matchList.Count <= 0)
            {
                return null;
            }

            // When several drivers satisfy all four conditions, the earliest one in config order
            // wins.
            return matchList[0];
        }

        /// <summary>
        /// ドライバキーに合致するサーボドライバ機種固定情報リストを検索する。
        /// </summary>
        /// <param name="driverList">サーボドライバ機種固定情報リスト</param>
        /// <param name="driverKeys">ドライバキーリスト</param>
        /// <returns>ドライバキーに合致するサーボドライバ機種固定情報リスト</returns>
        private List<ServoDriver> SearchDriver(List<ServoDriver> driverList, List<string> driverKeys)
        {
            // Keeps each driver whose key appears among the keys of the candidate motors; the
            // order of driverList is kept, not the order of driverKeys.
            return driverList.FindAll(d => { return driverKeys.Contains(d.DriverKey); });
        }

        /// <summary>
        /// デバイスから取得したパラメータに合致するサーボドライバ機種固定情報リストを検索する。
        /// </summary>
        /// <param name="driverList">サーボドライバ機種固定情報リスト</param>
        /// <param name="inputPowerType">デバイスから取得した入力電源タイプの値</param>
        /// <param name="mainPowerType">デバイスから取得した主電源タイプの値</param>
        /// <param name="inputPower">デバイスから取得した入力電圧の値</param>
        /// <param name="capacity">デバイスから取得したドライバ容量の値</param>
        /// <returns>サーボドライバ機種固定情報リスト</returns>
        private List<ServoDriver> SearchDriver(List<ServoDriver> driverList, int inputPowerType, int mainPowerType, int inputPower, int capacity)
        {
            // All four conditions must hold; for example, a driver with the right power types and
            // input power but a capacity that EqualsCapacity rejects is excluded.
            return driverList.FindAll(d => { return d.InputPowerType == inputPowerType && d.MainPowerType == mainPowerType && d.InputPowerValue == inputPower && d.EqualsCapacity(capacity); });
        }

        /// <summary>
        /// モータNo.とエンコーダ分解能と合致するサーボエンコーダ1機種固定情報を取得する。
        /// </summary>
        /// <param name="motorKey"></param>
        /// <returns>モータNo.とエンコーダ分解能と合致するサーボエンコーダ1機種固定情報</returns>
        private List<Encoder1> GetEncoder1ListFromDevice(string motorKey)
        {
            // A missing resolution returns null rather than an empty list, and the caller then
            // skips both encoder lookups.
            int? encoderResolution = GetEncoderResolution();

            if (encoderResolution == null)
            {
                return null;
            }

            // The result can be an empty list, which the caller treats differently from null:
            // encoder 1 stays unset, but encoder 2 is still searched.
            return SearchEncoder1(encoder1Config_.Encoders, motorKey, encoderResolution.Value);
        }

        /// <summary>
        /// サンプリング番号にモータNo.とエンコーダ分解能と合致するサーボエンコーダ1機種固定情報リストを検索する。
        /// </summary>
        /// <param name="motorKey">デバイスから取得したモータNo.</param>
        /// <param name="encoder1List">サーボエンコーダ1機種固定情報リスト</param>
        /// <param name="encoderResolution">デバイスから取得したエンコーダ分解能</param>
        /// <returns>モータNo.とエンコーダ分解能と合致するサーボエンコーダ1機種固定情報リスト</returns>
        private List<Encoder1> SearchEncoder1(List<Encoder1> encoder1List, string motorKey, int encoderResolution)
        {
            return encoder1List.FindAll(e => { return IsMatchEncoder1(e, motorKey, encoderResolution); });
        }
        
        /// <summary>
        /// encoder1とモータNo,エンコーダ分解能が含まれているか判定
        /// モータNo.と合致＋エンコーダ分解能と合致、又はエンコーダ分解能に機種固定値【なし】の機種固定情報であればtrue
        /// </summary>
        /// <param name="encoder1">サーボエンコーダ1機種固定情報</param>
        /// <param name="motorKey">モータキー</param>
        /// <param name="encoderResolution">エンコーダ分解能</param>
        /// <returns>機種固定情報である場合はtrue</returns>
        private bool IsMatchEncoder1(Encoder1 encoder1, string motorKey, int encoderResolution)
        {
            int? encoder1EncoderResolution = encoder1.EncoderResolution;
            // An entry with a null resolution acts as a wildcard; for example, an entry for motor
            // key "M1" with no resolution matches "M1" at any resolution, while an entry with
            // resolution 20 matches only when the device reports 20.
            return encoder1.MotorKey == motorKey && (encoder1EncoderResolution == null || encoder1EncoderResolution.Value == encoderResolution);
        }

        /// <summary>
        /// デバイスから取得したエンコーダNo.とサーボエンコーダ2機種固定情報を取得する。
        /// </summary>
        /// <param name="encoder1List">サーボエンコーダ1機種固定情報リスト</param>
        /// <param name="isSpecialMotor">特殊型　true=特殊型モータ</param>
        /// <returns>デバイスから取得したエンコーダNo.とサーボエンコーダ2機種固定情報</returns>
        private Encoder2 GetEncoder2DataFromDevice(List<Encoder1> encoder1List, bool isSpecialMotor)
        {
            // Without an encoder number there is no encoder 2, whatever was found for encoder 1.
            int? encoderNo = GetEncoderNo();

            if (encoderNo == null)
            {
                return null;
            }

            // For a special motor, the encoder 1 matches are ignored and the whole encoder 2 table
            // is filtered by encoder number alone.
            List<Encoder2> encoder2List = encoder2Config_.Encoders;
            List<Encoder2> matchedEncoder2List = null;
            if (isSpecialMotor)
            {
                //特殊型モータの場合、encoder1に紐づかない形で検索。
                matchedEncoder2List = SearchEncoder2(encoder2List, encoderNo.Value);
            }
            else
            {
                // For other motors, encoder 2 entries must also carry one of the encoder keys of
                // the matched encoder 1 entries; an empty encoder 1 list therefore leaves no
                // candidates.
                List<string> encoderKeys = GetEncoderKeys(encoder1List);
                matchedEncoder2List = SearchEncoder2(encoder2List, encoderNo.Value, encoderKeys);
            }

            // No candidate gives null; otherwise the first match in config order is used.
            if (matchedEncoder2List.Count <= 0)
            {
                return null;
            }

            return matchedEncoder2List[0];
        }

        /// <summary>
        /// モータNo.とエンコーダ分解能と合致するサーボエンコーダ1機種固定情報リストから、エンコーダキーリストを取得する。
        /// </summary> 
        /// <param name="encoder1List">モータNo.とエンコーダ分解能と合致するサーボエンコーダ1機種固定情報リスト</param>
        /// <returns>エンコーダキーリストの機種固定情報</returns>
        private List<string> GetEncoderKeys(List<Encoder1> encoder1List)
        {
            // One key per encoder 1 entry, in list order, including any repeats.
            List<string> encoderKeys = new List<string>();
            foreach (var encoder1 in encoder1List)
            {
                encoderKeys.Add(encoder1.EncoderKey);
            }
            return encoderKeys;
        }

        /// <summary>
        /// サンプリング番号とエンコーダ分解能とエンコーダキーと一致するサーボエンコーダ2機種固定情報リストを検索する。
        /// </summary>
        /// <param name="encoder2List">サーボエンコーダ2機種固定情報リスト</param>
        /// <param name="encoderNo">デバイスから取得したエンコーダNo.</param>
        /// <param name="encoderKeys">デバイスから取得した、結合対象を含めないエンコーダキーリスト</param>
        /// <returns>エンコーダNo.エンコーダ分解能と一致するサーボエンコーダ2機種固定情報リスト</returns>
        private List<Encoder2> SearchEncoder2(List<Encoder2> encoder2List, int encoderNo, List<string> encoderKeys = null)
        {
            // A null key list turns off the key filter; for example, encoder number 3 with keys
            // ["E1"] keeps only entries with EncoderNo 3 and key "E1", while a null list keeps
            // every entry with EncoderNo 3.
            return encoder2List.FindAll(e => { return e.EncoderNo == encoderNo && ( encoderKeys == null || encoderKeys.Contains(e.EncoderKey));});
        }

        /// <summary>
        /// デバイスから取得した磁極センサタイプと磁極センサ機種固定情報を取得する。
        /// </summary>
        /// <returns>デバイスから取得した磁極センサタイプと磁極センサ機種固定情報</returns>
        private MagneticPoleSensor GetMagneticPoleSensorDataFromDevice()
        {
            // The pole sensor is looked up independently of the driver, motor and encoders, using
            // only its own type value.
            int? mpsType = GetMagneticPoleSensorType();

            if (mpsType == null)
            {
                return null;
            }

            // デバイスから取得した磁極センサタイプと一致する磁極センサ機種固定情報リストを検索
            List<MagneticPoleSensor> mpsList = SearchMagneticPoleSensor(mpsConfig_.MagneticPoleSensors, mpsType.Value);
            // No match gives null; several matches resolve to the first in config order.
            if (mpsList.Count <= 0)
            {
                return null;
            }

            return mpsList[0];
        }

        /// <summary>
        /// デバイスから取得した磁極センサタイプと一致する磁極センサ機種固定情報リストを検索する。
        /// </summary>
        /// <param name="magneticPoleSensorList">磁極センサ機種固定情報リスト</param>
        /// <param name="magneticPoleSensorType">磁極センサタイプ</param>
        /// <returns>一致する磁極センサ機種固定情報リスト</returns>
        private List<MagneticPoleSensor> SearchMagneticPoleSensor(List<MagneticPoleSensor> magneticPoleSensorList, int magneticPoleSensorType)
        {
            // This is an exact equality test on the sensor type.
            return magneticPoleSensorList.FindAll(p => { return p.MagneticPoleSensorType == magneticPoleSensorType; });
        }

        /// <summary>
        /// SJ番号からデバイス情報を作成する。
        /// </summary>
        /// <param name="isSpMode">DataCtl/DataView(SP)を立ち上げている時、True</param>
        /// <returns>デバイス情報</returns>
        public Device GetDeviceDataFromDevice(bool isSpMode)
        {
            // The SJ number is tried first; if it matches motors in the config, those motors are
            // used without reading the device ID.
            string sjNo = GetSjNo();

            if (sjNo == null)
            {
                // アンプではSJ番号を持たないため、処理を継続しない
                return null;
            }

            // This flag becomes true only when the SJ search found nothing and the motor list came
            // from the device ID instead; it is passed unchanged into every Device built below.
            bool isSetSjFromMotorConfig = false;
            List<ServoMotor> matchedSjMotor = SearchMotor(motorConfig_.Motors, sjNo);

            // The fallback to the device ID runs only when the SJ search is empty; if that also
            // yields nothing, no Device is built at all.
            if (matchedSjMotor.Count <= 0)
            {
                // SJ番号が一致する場合は、デバイスから値を参照せずに機種が確定可能となるため
                isSetSjFromMotorConfig = true;
                // デバイスから取得した値から、サーボモータ機種固定情報リストを登録
                matchedSjMotor = GetMotorListFromDevice();
                if (matchedSjMotor == null || matchedSjMotor.Count <= 0)
                {
                    // アンプではSJ番号を持たないため、処理を継続しない
                    return null;
                }
            }

            // デバイスが判定可能な値を保有していないのはドライバ部にかからわずエラーとして処理が停止するため
            // 下記データ、取得可否にかかわらず、ここで取得してメンバにセットしてしまう。
            List<string> driverKeysFromMotor = GetDriverKeys(matchedSjMotor);
            // The driver candidates are limited to the driver keys of the candidate motors before
            // the power values are checked, so a driver that fits the power values but belongs to
            // no candidate motor cannot be chosen.
            List<ServoDriver> matchedDriverList = SearchDriver(driverConfig_.Drivers, driverKeysFromMotor);
            ServoDriver driverDataFromDevice = GetDriverDataFromDevice(matchedDriverList);
            // ドライバ情報は特にデバイスから取得可否にかかわらない情報ではあるものの、取得不能時は表示しても意味がないため停止する
            if (driverDataFromDevice == null)
            {
                ServoDriver matchedDriver = null;
                // When the device values do not fix a driver, the Device still carries the first
                // key-matched driver, if any, and leaves every other part null.
                if (0 < matchedDriverList.Count)
                {
                    matchedDriver = matchedDriverList[0];
                }
                return new Device(sjNo, isSetSjFromMotorConfig, matchedDriver, null, null, null, null);
            }

            // 機種が確定するのでサーボモータ機種固定情報リストから条件に該当する情報を絞り込む
            matchedSjMotor = SearchMotorFromDriverKey(matchedSjMotor, driverDataFromDevice.DriverKey);
            ServoMotor motorDataFromDevice = GetMotorDataFromDevice(matchedSjMotor);
            if (motorDataFromDevice == null)
            {
                ServoMotor matchedMotor = null;
                // When the motor number does not resolve, the first remaining candidate, or null
                // if none remain, is reported as the motor, and the encoders and pole sensor are
                // left null.
                if (0 < matchedSjMotor.Count)
                {
                    matchedMotor = matchedSjMotor[0];
                }
                return new Device(sjNo, isSetSjFromMotorConfig, driverDataFromDevice, matchedMotor, null, null, null);
            }

            List<Encoder1> matchedEncoder1List = null;
            if (motorDataFromDevice != null)
            {
                // The encoder 1 search is keyed by the MotorKey of the resolved motor.
                matchedEncoder1List = GetEncoder1ListFromDevice(motorDataFromDevice.MotorKey);
            }

            Encoder1 encoderDataFromDevice = null;
            // The first encoder 1 match is reported, but the whole match list is passed on for the
            // encoder 2 key filter.
            if (matchedEncoder1List != null && 0 < matchedEncoder1List.Count)
            {
                encoderDataFromDevice = matchedEncoder1List[0];
            }

            Encoder2 encoder2DataFromDevice = null;
            // Encoder 2 is searched whenever encoder 1 returned a list, even an empty one; it is
            // skipped only when the resolution could not be read.
            if (matchedEncoder1List != null)
            {
                // A motor number equal to SPECIAL_MOTOR_NO, or SP mode, makes the encoder 2 search
                // ignore the encoder 1 keys.
                bool isSpecialMotor = (motorDataFromDevice.MotorNo == SPECIAL_MOTOR_NO) || isSpMode;
                encoder2DataFromDevice = GetEncoder2DataFromDevice(matchedEncoder1List, isSpecialMotor);
            }

            // The pole sensor is read regardless of the encoder results, so a Device can hold a
            // sensor with null encoders.
            MagneticPoleSensor mpsDataFromDevice 
                = GetMagneticPoleSensorDataFromDevice();

            // This is the only path that fills all seven Device arguments; every earlier return
            // leaves the remaining parts null.
            return new Device(sjNo, isSetSjFromMotorConfig, driverDataFromDevice, 
                                    motorDataFromDevice, encoderDataFromDevice, encoder2DataFromDevice, mpsDataFromDevice);
        }

        #region HULFT8デバイスアクセス許可対応

        /// <summary>
        /// DeviceSelectorでデバイスから参照した各機種眼コンフィグデータと設定機種が同一かを判定し、未取得なら取得する
        /// </summary>
        /// <param name="device">機種情報</param> 
        /// <returns>true:デバイスから情報取得済み、SJ番号から機種のみ取得を行った false:未取得</returns>
        public bool IsSameSettingDevice(out Device device)
        {
            // The out parameter is cleared first, so every return path assigns it, either to null
            // or to a freshly read Device.
            device   = null;
            // The permit mode flag decides whether a matching SJ number is enough or whether the
            // classification keys must also be compared.
            bool isPermitMode = IsDeviceAccessPermitMode();

            // SJ番号以外を参照しない場合で、設定情報、取得SJ番号が一致していたら取得済みとする
            if (!isPermitMode && IsSameSettingSjNo())
            {
                // Returns true with device still null: the caller learns that the SJ number
                // matches the setting but gets no Device object.
                return true;
            }

            // device取得
            device          = GetDeviceDataFromDevice(IsSpMode());
            // A null Device means no motor candidates were found from either the SJ number or the
            // device ID.
            if (device == null)
            {
                return false;
            }

            // デバイスアクセス許可モード、かつデバイスが乗り換わっているかチェック
            if (!isPermitMode)
            {
                // SJ取得モードで取得してきたdeviceの場合は、ドライバクラス分類/モータクラス分類どちらかが
                // 設定情報と一致してなくても同一機種固定値のもの(SJ分けされているテーブルは全て合致しているわけではないため)
                return false;
            }

            // 取得したDriver分類キーが設定値と一致するか
            string settingDriverClsKey = GetSettingDriverClassificationKey();
            // 取得したMotor分類キーが設定値と一致するか
            string settingMotorClsKey = GetSettingMotorClassificationKey();

            // Example: a setting of "SM" expands to ["DISC", "SM", "SERVO COMPASS"], so a device
            // reporting "DISC" is accepted; any other setting key X gives just ["X"].
            string[] judgementClsKeys = GetMotorClassification_Judgement(settingMotorClsKey).Split('|');

            // Both conditions must hold: the driver key must equal the setting exactly, while the
            // motor key may be any member of the expanded group.
            return device.DriverClassificationKey == settingDriverClsKey
                && judgementClsKeys.Contains(device.MotorClassificationKey);
               
        }


        /// <summary>
        /// type = SM/DISCなどの場合は纏めて比較対象とする文字列を生成
        /// </summary>
        /// <param name="mtrClsKey"></param>
        /// <returns></returns>
        private string GetMotorClassification_Judgement(string mtrClsKey)
        {
            string retStr = mtrClsKey;
            // The three keys form one interchangeable group; the expanded value is split on '|' by
            // IsSameSettingDevice.
            if ( mtrClsKey == "DISC"
                || mtrClsKey == "SM"
                || mtrClsKey == "SERVO COMPASS")
            {
                retStr = "DISC|SM|SERVO COMPASS";
            }
            return retStr;
        }

        /// <summary>
        /// 取得するデバイスのSJ番号と設定値のSJ番号(候補)が同一かを判定する。
        /// </summary>
        /// <returns></returns>
        public bool IsSameSettingSjNo()
        {
            // The SJ number read here is compared with the stored candidate in both of the
            // ContainsSjNo modes.
            string sjNo = GetSjNo();
            string settingSjNoCandidate = GetSettingSjNoCandidate();

            // Either mode is enough, so a match with the flag true counts just as much as one with
            // the flag false.
            return ServoMotor.ContainsSjNo(settingSjNoCandidate, sjNo, false)
                || ServoMotor.ContainsSjNo(settingSjNoCandidate, sjNo, true);
        }

        public bool IsDeviceAccessPermitMode()
        {
            // The stored flag is read as a bool under the IsHulft8 key and compared with true.
            return GlobalVariableSet.Instance.GetStructValue<bool>(GlobalVariableSet.GlobalKeys.IsHulft8) == true;
        }

        /// <summary>
        /// Viewer/Ctlが(SP)モードかを判定する
        /// </summary>
        /// <returns>TRUE : SPモード、FALSE : そうでない</returns>
        public bool IsSpMode()
        {
            // The key may be absent; in that case SP mode is off.
            GlobalVariableSet varSet = GlobalVariableSet.Instance;
            if (varSet.Contains(GlobalVariableSet.GlobalKeys.IsSpMode))
            {
                // DataView/DataControlはbooleanではなくなったため
                // イメージ情報.EQU:「IsSpModeEnable」の場合は"1"が入っているため
                string isSpModeStrValue = varSet.GetValue(GlobalVariableSet.GlobalKeys.IsSpMode) as string;
                // The value is stored as a string, so only the exact text "1" means SP mode; any
                // other text, or a non-string value that the as cast turns into null, gives false.
                return (isSpModeStrValue == "1");
            }
            return false;
        }

        public string GetSettingDriverClassificationKey()
        {
            // Returns the driver classification key that IsSameSettingDevice compares exactly
            // against the device's key.
            return GlobalVariableSet.Instance.GetStringValue
                        (GlobalVariableSet.GlobalKeys.DriverCls);
        }

        public string GetSettingMotorClassificationKey()
        {
            // Returns the stored motor classification key, which GetMotorClassification_Judgement
            // may widen to the DISC/SM/SERVO COMPASS group.
            return GlobalVariableSet.Instance.GetStringValue
                        (GlobalVariableSet.GlobalKeys.MotorCls);
        }



        public string GetSettingSjNoCandidate()
        {
            // The stored SJ candidate is the first argument of both ContainsSjNo checks in
            // IsSameSettingSjNo.
            return GlobalVariableSet.Instance.GetStringValue
                                            (GlobalVariableSet.GlobalKeys.SjNo);
        }

        public string GetSettingNetworkType()
        {
            // Unlike the GetStringValue getters, this calls ToString on the stored object, so a
            // value must be stored under DataNetworkType before the call.
            return GlobalVariableSet.Instance.GetValue
                (GlobalVariableSet.GlobalKeys.DataNetworkType).ToString();
        }

        public string GetSettingclass()
        {
            // This reads the same MotorCls key as GetSettingMotorClassificationKey, but through
            // GetValue and ToString instead of GetStringValue.
            return GlobalVariableSet.Instance.GetValue
                (GlobalVariableSet.GlobalKeys.MotorCls).ToString();
        }

        public string GetMotorNumber()
        {
            // The stored MotorNo is converted with ToString, so it must be present before this
            // call.
            return GlobalVariableSet.Instance.GetValue
                (GlobalVariableSet.GlobalKeys.MotorNo).ToString();
        }

        #endregion

        #endregion

        #endregion

        #region プロパティ値作成用

        /// <summary>
        /// SoftType(プロパティ値)を取得する。
        /// </summary>
        /// <returns>SoftType一覧(重複なし)</returns>
        public List<string> GetAllSoftType()
        {
            // There is no null guard here, so LoadConfig must have run; the list gets one entry
            // per motor, in config order.
            List<string> softTypeList = new List<string>();
            for (int i = 0; i < motorConfig_.Motors.Count; i++)
            {
                softTypeList.Add(motorConfig_.Motors[i].SoftType);
            }
            return softTypeList;
        }

        /// <summary> 入力電源(プロパティ値)を作成
        /// 入力電源は、機種を確定後に機種名一覧に表示するために使用するのでSoftTypeから取得する</summary>
        /// <returns>入力電源値を取得するディクショナリ Key:入力電源、Value：入力電源値</returns>
        public IDictionary<string, string> MakeInputPowerDictionary()
        {
            // Returns an empty dictionary rather than failing when either table has not been
            // loaded.
            IDictionary<string, string> inputPowerDic = new Dictionary<string, string>();
            if(motorConfig_ == null || driverConfig_ == null)
            {
                return inputPowerDic;
            }



            // SoftType[6]を8番目の入力電源として、ドライバキー合致させて機種固定情報を取得する
            for (int i = 0; i < motorConfig_.Motors.Count; i++)
            {
                string driverKey    = motorConfig_.Motors[i].DriverKey;
                // Index 6 is the seventh character of SoftType, so every motor's SoftType must be
                // at least seven characters long or this line throws.
                char softTypeStr    = motorConfig_.Motors[i].SoftType[6];
                for (int j = 0; j < driverConfig_.Drivers.Count; j++)
                {
                    // Only the first driver whose key matches the motor's driver key supplies the
                    // caption; the break stops the scan after it.
                    if (driverConfig_.Drivers[j].DriverKey == driverKey)
                    {
                        // 機種を確定した後で機種名を別画面に表示するのに使いたいから
                        // 指定SJ番号(第2結合)で検索して機種名を一覧表示できるようには常に8番目の入力電源を入れておく
                        if (!inputPowerDic.ContainsKey(softTypeStr.ToString()))
                        {
                            inputPowerDic.Add(softTypeStr.ToString(), driverConfig_.Drivers[j].InputPowerCaption);
                        }     
                        break;
                    }
                }
            }
            // Keys are single characters taken from SoftType, and each value is the
            // InputPowerCaption of the first matching driver.
            return inputPowerDic;
        }


        #endregion
    }
}
