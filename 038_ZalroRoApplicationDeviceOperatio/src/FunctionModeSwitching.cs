/*
 * Reads the unit's current function mode and its switch-permission flag from device addresses
 * given in the main toolbar data, combines them into a FunctionStatuses value, and writes
 * mode-change requests to W960. GetFunctionStatus calls GetFunctionMode and IsModeSwitchable, and
 * both go through ReadDeviceValue, which splits the address code and reads a word, a long or a
 * bit. In the MaintenanceDES case it also gets a DeviceMonitoring from the factory singleton to
 * check the MTON signal. Writes go through WriteDeviceValue, which picks the write call by size
 * and logs each call.
 */
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Log;
using UsbDevice = ZalroRo.Application.Usb.Usb;
using MainToolBarFile = ZalroRo.Application.Data.Files.MainToolBarFile;

namespace ZalroRo.Application.DeviceOperation
{
    /// <summary>
    /// 機能動作を切り替える。
    /// </summary>
    public class FunctionModeSwitching : DeviceOperationBase
    {
        #region フィールド

        /// <summary>
        /// 機能動作切り替えデバイスタイプ
        /// </summary>
        private const Usb.Usb.DeviceTypes SWITCH_MODE_DEVICE_TYPE = UsbDevice.DeviceTypes.W;

        /// <summary>
        /// 機能動作切り替えデバイス番号
        /// </summary>
        private const int SWITCH_MODE_DEVICE_NO = 960;

        /// <summary>
        /// 機能動作切り替えデバイスサイズタイプ
        /// </summary>
        private const ConfigDataBase.DeviceSizes SWITCH_MODE_DEVICE_SIZE = ConfigDataBase.DeviceSizes.Long;

        /// <summary>
        /// 機能動作切り替え後通信モードの値
        /// </summary>
        private const int SWITCH_TO_COMMUNICATION_VALUE = 4;

        /// <summary>
        /// 機能動作切り替え後メンテナンスモードの値
        /// </summary>
        private const int SWITCH_TO_MAINTENANCE_VALUE = 5;

        /// <summary>
        /// ログイベントID：装置への書き込み
        /// </summary>
        private const int LOG_EVENT_ID = 20304;

        #endregion

        #region 列挙型

        /// <summary>
        /// 機能動作
        /// </summary>
        public enum FunctionModes
        {
            /// <summary>
            /// メンテナンス
            /// </summary>
            Maintenance,
            /// <summary>
            /// 通信
            /// </summary>
            Communication,
            /// <summary>
            /// メンテナンスDES
            /// </summary>
            MaintenanceDES,
            /// <summary>
            /// なし
            /// </summary>
            None = -1,
            // Communication, maintenance, and the DES maintenance mode that cannot be switched to maintenance.
            COMMUNICATION = Communication, MAINTENANCE = Maintenance, CANT_SWITCH_TO_MAINTENANCE = MaintenanceDES,
        }

        /// <summary>
        /// 機能動作ステータス
        /// </summary>
        public enum FunctionStatuses
        {
            /// <summary>
            /// 通信：機能切り替え可能
            /// </summary>
            CommunicationSwitchable,
            /// <summary>
            /// 通信：機能切り替え不可
            /// </summary>
            CommunicationNotSwitchable,
            /// <summary>
            /// メンテナンス：機能切り替え可能
            /// </summary>
            MaintenanceSwitchable,
            /// <summary>
            /// メンテナンス：機能切り替え不可
            /// </summary>
            MaintenanceNotSwitchable,
            /// <summary>
            /// メンテナンス：機能切り替え不可（MTON信号ON中）
            /// </summary>
            MaintenanceNotSwitchableMTON,
            /// <summary>
            /// なし
            /// </summary>
            None = -1,
            // Switchable from communication (send/receive off) or maintenance (scanner off), the MTON-on state, and the not-switchable ones.
            SEND_RECEIVE_OFF = CommunicationSwitchable, Normal = CommunicationSwitchable, SCANNER_OFF = MaintenanceSwitchable, MotorMaintenance = MaintenanceSwitchable,
            /// <summary>
            /// These aliases share values with the named members, e.g. MtonSignalIsOn equals
            /// MaintenanceNotSwitchableMTON (4) and CommunicationMode equals
            /// CommunicationNotSwitchable (1), so ToString on such a value may give any of the
            /// names that share it.
            /// </summary>
            DISPLAY_SEND_RECEIVE_OFF = MaintenanceNotSwitchableMTON, MtonSignalIsOn = MaintenanceNotSwitchableMTON, CommunicationMode = CommunicationNotSwitchable, MaintenanceMode = MaintenanceNotSwitchable,
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public FunctionModeSwitching()
        {
        }

        #endregion

        #region 取得メソッド

        /// <summary>
        /// 機能動作ステータスを取得
        /// </summary>
        /// <param name="data">メインツールバー情報</param>
        /// <returns>機能動作ステータス</returns>
        public FunctionStatuses GetFunctionStatus(MainToolBarFile.MainToolBarData data)
        {
            // None is returned when the mode read is not 0, 1 or 2, e.g. the -1 that
            // ReadDeviceValue gives for an address it cannot split.
            FunctionStatuses status = FunctionStatuses.None;

            // 機能情報
            MainToolBarFile.FunctionModeData functionData = data.FunctionMode;

            // 機能モード取得
            switch (GetFunctionMode(functionData.ModeDevice))
            {
                // 通信モードの場合
                case FunctionModes.Communication:
                    // Communication starts as not switchable and is raised only if the switch flag
                    // reads exactly 0.
                    status = FunctionStatuses.CommunicationNotSwitchable;

                    // 機能切り替えかのうか
                    if (IsModeSwitchable(functionData.SwitchFlagDevice))
                    {
                        status = FunctionStatuses.CommunicationSwitchable;
                    }
                    // If the switch flag cannot be read, its -1 leaves the status not switchable.
                    break;

                // メンテナンスモード（通信機能あり）の場合
                case FunctionModes.MaintenanceDES:
                    // This case needs DeviceOperationFactoryBase.Instance to be a factory that
                    // overrides GetInstance, because the base version returns null. The
                    // DeviceMonitoring it returns also needs its own Usb handle set.
                    status = FunctionStatuses.MaintenanceNotSwitchableMTON;

                    // MTON信号がOFFなら切り替え可能
                    if (!DeviceOperationFactoryBase.Instance.GetInstance<DeviceMonitoring>().IsMTONSignalOn())
                    {
                        // When MTON is off the status is MaintenanceSwitchable, the same value as
                        // SCANNER_OFF, and the switch flag is never read.
                        status = FunctionStatuses.MaintenanceSwitchable;
                    }
                    break;

                // メンテナンスモード（通信機能なし）の場合
                case FunctionModes.Maintenance:
                    // Maintenance (0) is reported as not switchable without reading the switch
                    // flag.
                    status = FunctionStatuses.MaintenanceNotSwitchable;
                    break;
            }

            // Cases not listed in the switch, including None, fall through to here with status
            // still None.
            return status;
        }

        /// <summary>
        /// 機能モードを取得
        /// </summary>
        /// <param name="data">モード切り替えデータ</param>
        /// <returns>機能モード</returns>
        public FunctionModes GetFunctionMode(MainToolBarFile.DeviceData data)
        {
            // 読み出し値
            return (FunctionModes)ReadDeviceValue(data);
        }

        /// <summary>
        /// モード切替可能か
        /// </summary>
        /// <param name="data">モード切り替えデータ</param>
        /// <returns>True:可能、False:不可</returns>
        public bool IsModeSwitchable(MainToolBarFile.DeviceData data)
        {
            // 読み出し値が0か
            return (ReadDeviceValue(data) == 0);
        }

        #endregion

        #region 操作メソッド

        /// <summary>
        /// 機能モードを通信モードへ変更する
        /// </summary>
        public void SwitchToCommunicationMode()
        {
            // The request value 4 is written as a long to W960, and it differs from the value
            // Communication (1) that GetFunctionMode reads back.
            WriteDeviceValue(SWITCH_MODE_DEVICE_TYPE, SWITCH_MODE_DEVICE_NO, SWITCH_MODE_DEVICE_SIZE, SWITCH_TO_COMMUNICATION_VALUE);
        }

        /// <summary>
        /// 機能モードをメンテナンスモードへ変更する
        /// </summary>
        public void SwitchToMaintenanceMode()
        {
            // Writes 5 as a long to the same W960 address that the communication request uses.
            WriteDeviceValue(SWITCH_MODE_DEVICE_TYPE, SWITCH_MODE_DEVICE_NO, SWITCH_MODE_DEVICE_SIZE, SWITCH_TO_MAINTENANCE_VALUE);
        }

        #endregion

        #region ヘルパーメソッド

        /// <summary>
        /// 装置データから値を取得する
        /// </summary>
        /// <param name="devData">装置データ</param>
        /// <returns>読み込み値</returns>
        private int ReadDeviceValue(MainToolBarFile.DeviceData devData)
        {
            // -1 is returned both for an unsplittable address and for a DeviceSize the switch does
            // not handle. Cast to FunctionModes, it becomes None, and in IsModeSwitchable it gives
            // false.
            int value = -1;

            // 装置アドレスを分割
            Usb.Usb.DeviceTypes deviceType = UsbDevice.DeviceTypes.W;
            int deviceNo = 0;
            // The address code is split into a type and a number, and on failure the method
            // returns before any device access.
            if (!UsbDevice.SplitDeviceCode(devData.DeviceAddress, out deviceType, out deviceNo))
            {
                return value;
            }

            // デバイスデータのサイズタイプからUSBデバイスから値を取得する
            switch (devData.DeviceSize)
            {
                case ConfigDataBase.DeviceSizes.Word:
                    value = Usb.ReadWordData(deviceType, deviceNo, UsbDevice.AccessModeCheck.Exceptration);
                    break;
                case ConfigDataBase.DeviceSizes.Long:
                    value = Usb.ReadLongData(deviceType, deviceNo, UsbDevice.AccessModeCheck.Exceptration);
                    break;
                // A bit becomes 0 or 1, so IsModeSwitchable treats a bit that is off as
                // switchable.
                case ConfigDataBase.DeviceSizes.Bit:
                    value = 0;
                    if (Usb.ReadBitData(deviceType, deviceNo, UsbDevice.AccessModeCheck.Exceptration))
                    {
                        value = 1;
                    }
                    break;
            }

            // Word and long reads return the device value unchanged, so a read that happens to be
            // -1 looks the same as a failed split.
            return value;
        }

        /// <summary>
        /// 装置へ値を書き込む
        /// </summary>
        /// <param name="deviceType">デバイスタイプ</param>
        /// <param name="deviceNo">デバイス番号</param>
        /// <param name="deviceSize">デバイスサイズ</param>
        /// <param name="value">書き込み値</param>
        private void WriteDeviceValue(Usb.Usb.DeviceTypes deviceType, int deviceNo, ConfigDataBase.DeviceSizes deviceSize, int value)
        {
            // デバイスサイズに応じてUSBデバイスへ値を書き込む
            switch (deviceSize)
            {
                case ConfigDataBase.DeviceSizes.Word:
                    Usb.WriteWordData(deviceType, deviceNo, value);
                    break;
                case ConfigDataBase.DeviceSizes.Long:
                    Usb.WriteLongData(deviceType, deviceNo, value);
                    break;
                case ConfigDataBase.DeviceSizes.Bit:
                    // Any nonzero value writes true, e.g. 5 sets the bit, and only 0 clears it.
                    bool bValue = value != 0;
                    Usb.WriteBitData(deviceType, deviceNo, bValue);
                    break;
            }

            // The log entry is written after the switch, even when the size matched no case and
            // nothing was written.
            Logger.Debug(LOG_EVENT_ID, "装置への書き込み/デバイスタイプ:{0}, デバイスNo:{1}, デバイスサイズ:{2}, 値:{3}", deviceType, deviceNo, deviceSize, value);
        }

        #endregion
    }
}
