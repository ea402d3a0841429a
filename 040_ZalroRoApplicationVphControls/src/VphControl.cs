/*
 * Provides the VPH-series device control as a subclass of DeviceControlBase, reached through the
 * Instance property that CreateInstance fills using the shared USB object. Serial and revision
 * numbers are read over USB, with any UsbException rethrown as a user-facing ZalroRoException. The
 * three kinds of data name (parameter, program and indirect) are each saved and loaded through the
 * base helpers at their own fixed device address, so a name saved by one method is read back by
 * its matching Load method.
 */
using ZalroRo.Common.Utility;
using ZalroRo.Application.Usb;

namespace ZalroRo.Application.VphControls
{
    /// <summary>
    /// VPH用DeviceControlクラス
    /// </summary>
    public class VphControl : DeviceControls.DeviceControlBase
    {
        #region Constant

        /// <summary>
        /// ログ登録用イベントID
        /// </summary>
        private const int LOG_EVENT_ID = 10701;

        /// <summary>
        /// パラメータ設定データ名称アドレス
        /// </summary>
        private const string PARAMETER_NAME_DEVICE_ADDRESS = "R7100";

        /// <summary>
        /// プログラム設定データ名称アドレス
        /// </summary>
        private const string PROGRAM_NAME_DEVICE_ADDRESS = "R7200";

        /// <summary>
        /// 間接データ名称アドレス
        /// </summary>
        private const string INDIRECT_DATA_NAME_DEVICE_ADDRESS = "R7300";

        #endregion

        #region Constractor

        /// <summary>
        /// シングルトンのためprivateなデフォルトコンストラクタ
        /// </summary>
        private VphControl() : base()
        {
        }

        /// <summary>
        /// シングルトンのためprivateなコンストラクタ
        /// </summary>
        /// <param name="usb">USBオブジェクト</param>
        private VphControl(Usb.Usb usb) : base(usb)
        {
        }
        #endregion

        #region Public Method

        #region SJNOとREVの取得(Usbからの取得)

        /// <summary>
        /// フラッシュに保存さているSJ番号と改訂番号取得
        /// </summary>
        /// <param name="deviceAddress">機器アドレス</param>
        /// <param name="sjNo">SJ番号（出力用）</param>
        /// <param name="revNo">改訂番号（出力用）</param>
        public override void GetSjNoAndRevNo(string deviceAddress, out int sjNo, out int revNo)
        {
            // Both out values start at zero so they are definitely assigned before the try block;
            // a successful read overwrites them, and on failure the method throws instead of
            // returning.
            sjNo = 0;
            revNo = 0;
            try
            {
                // SJNO取得
                this.Usb.VPHSjnoDeviceNo = deviceAddress;
                // The address goes into VPHSjnoDeviceNo first because GetSJNo takes no address
                // argument; it reads with the VG1000_VPH series type and AccessModeCheck.None.
                Usb.GetSJNo(out sjNo, out revNo, ZalroRo.Application.Usb.Usb.SeriesTypes.VG1000_VPH, ZalroRo.Application.Usb.Usb.AccessModeCheck.None);
            }
            catch (UsbException exception)
            {
                // USB通信エラー場合はエラーメッセージを表示
                throw new ZalroRoException("commonUsbAccessError", ExceptionTypes.Message, exception, "");
            }
        }

        #endregion

        #region データ名称関連

        /// <summary>
        /// パラメータ設定データ名称を登録する
        /// </summary>
        /// <param name="parameterName">パラメータ設定データ名称</param>
        public override void SaveParameterName(string parameterName)
        {
            // Save and Load for each name kind share one constant, so R7100 holds only the
            // parameter setting name and never the other two.
            this.SaveDataName(PARAMETER_NAME_DEVICE_ADDRESS, parameterName);
        }

        /// <summary>
        /// プログラム設定データ名称を登録する
        /// </summary>
        /// <param name="programName">プログラム設定データ名称</param>
        public override void SaveProgramName(string programName)
        {
            // The program setting name goes to R7200, apart from the parameter and indirect names.
            this.SaveDataName(PROGRAM_NAME_DEVICE_ADDRESS, programName);
        }

        /// <summary>
        /// 間接データ名称を登録する
        /// </summary>
        /// <param name="indirectDataName">間接データ名称</param>
        public override void SaveIndirectDataName(string indirectDataName)
        {
            // The indirect data name goes to R7300, the third of the three separate addresses.
            this.SaveDataName(INDIRECT_DATA_NAME_DEVICE_ADDRESS, indirectDataName);
        }

        /// <summary>
        /// デバイスからパラメータ設定データ名称を取得する
        /// </summary>
        /// <returns>パラメータ設定データ名称</returns>
        public override string LoadParameterName()
        {
            // Reads from the same R7100 address that SaveParameterName writes.
            return this.LoadDataName(PARAMETER_NAME_DEVICE_ADDRESS);
        }

        /// <summary>
        /// デバイスからプログラム設定データ名称を取得する
        /// </summary>
        /// <returns>プログラム設定データ名称</returns>
        public override string LoadProgramName()
        {
            // Reads from R7200, matching SaveProgramName.
            return this.LoadDataName(PROGRAM_NAME_DEVICE_ADDRESS);
        }

        /// <summary>
        /// デバイスから間接データ名称を取得する
        /// </summary>
        /// <returns>間接データ名称</returns>
        public override string LoadIndirectDataName()
        {
            // Reads from R7300, matching SaveIndirectDataName.
            return this.LoadDataName(INDIRECT_DATA_NAME_DEVICE_ADDRESS);
        }

        /// <summary>
        /// データ名称の最大バイト数を取得する
        /// </summary>
        /// <returns>データ名称の最大バイト数</returns>
        protected override int GetDataNameMaxByte()
        {
            // This device allows data names of up to 200 bytes.
            return 200;
        }
        #endregion

        /// <summary>
        /// インスタンスを作成
        /// </summary>
        public static void CreateInstance()
        {
            // Every call replaces Instance with a new object bound to the USB object returned at
            // that moment.
            Instance = new VphControl(ZalroRo.Application.Usb.Usb.GetUsbObjet());
        }
        #endregion
    }
}
