using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.CommonControls
{
    /// <summary>
    /// 共通Controlクラス
    /// </summary>
    public class CommonControl : DeviceControlBase
    {
        #region フィールド

        /// <summary>
        /// ログイベントNo
        ///     10７01 : USB通信エラー
        /// </summary>
        private const int LOG_EVENT_ID = 10701;

        /// <summary>
        /// パラメータ名デバイスアドレス
        /// </summary>
        private const string PARAMETER_NAME_DEVICE_ADDRESS = "R7100";

        /// <summary>
        /// プログラム名デバイスアドレス
        /// </summary>
        private const string PROGRAM_NAME_DEVICE_ADDRESS = "R7200";

        /// <summary>
        /// 間接データ名デバイスアドレス
        /// </summary>
        private const string INDIRECT_DATA_NAME_DEVICE_ADDRESS = "R7300";

        #endregion

        #region コンストラクタ

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        private CommonControl()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="usb">
        /// USBオブジェクト
        /// </param>
        private CommonControl(Usb.Usb usb)
            : base(usb)
        { }

        #endregion

        #region メソッド

        /// <summary>
        /// SJNO/REVNOを取得する
        /// </summary>
        /// <param name="deviceAddress">
        /// デバイスアドレス
        /// </param>
        /// <param name="sjNo">
        /// SJNO
        /// </param>
        /// <param name="revNo">
        /// REVNO
        /// </param>
        /// <exception cref="ZalroRoException">
        /// USBアクセスに失敗した場合
        /// </exception>
        public override void GetSjNoAndRevNo(string deviceAddress, out int sjNo, out int revNo)
        {
            // The out parameters must be assigned before the try block, since an exception from
            // GetSJNo leaves them unassigned and C# requires every path to set them.
            sjNo = 0; revNo = 0;

            try
            {
                // The address is stored on the shared Usb object before the read, so GetSJNo reads
                // from it; the setting stays on that object after this call returns.
                base.Usb.ModelSjnoDeviceNo = deviceAddress;
                base.Usb.GetSJNo(out sjNo, out revNo, "VPV", ZalroRo.Application.Usb.Usb.AccessModeCheck.None);
            }
            catch (UsbException e)
            {
                // Only UsbException is wrapped, as a system-type ZalroRoException with the
                // "commonUsbAccessError" key and the cause kept as the inner exception; any other
                // exception passes through unchanged.
                throw new ZalroRoException(
                    "commonUsbAccessError",
                    ExceptionTypes.SystemException,
                    e,
                    string.Empty
                );
            }
        }

        /// <summary>
        /// パラメータ名を保存する
        /// </summary>
        /// <param name="parameterName">
        /// パラメータ名
        /// </param>
        public override void SaveParameterName(string parameterName)
        {
            // Parameter, program and indirect-data names each live at their own fixed address
            // (R7100, R7200, R7300); the matching Load method must use the same constant.
            SaveDataName(PARAMETER_NAME_DEVICE_ADDRESS, parameterName);
        }

        /// <summary>
        /// プログラム名を保存する。
        /// </summary>
        /// <param name="programName">
        /// プログラム名
        /// </param>
        public override void SaveProgramName(string programName)
        {
            SaveDataName(PROGRAM_NAME_DEVICE_ADDRESS, programName);
        }

        /// <summary>
        /// 間接データ名を保存する
        /// </summary>
        /// <param name="indirectDataName">
        /// 間接データ名
        /// </param>
        public override void SaveIndirectDataName(string indirectDataName)
        {
            SaveDataName(INDIRECT_DATA_NAME_DEVICE_ADDRESS, indirectDataName);
        }

        /// <summary>
        /// パラメータ名を読込む
        /// </summary>
        /// <returns>
        /// パラメータ名
        /// </returns>
        public override string LoadParameterName()
        {
            return LoadDataName(PARAMETER_NAME_DEVICE_ADDRESS);
        }

        /// <summary>
        /// プログラム名を読込む
        /// </summary>
        /// <returns>
        /// プログラム名
        /// </returns>
        public override string LoadProgramName()
        {
            return LoadDataName(PROGRAM_NAME_DEVICE_ADDRESS);
        }

        /// <summary>
        /// 間接データ名を読込む
        /// </summary>
        /// <returns>
        /// 間接データ名
        /// </returns>
        public override string LoadIndirectDataName()
        {
            return LoadDataName(INDIRECT_DATA_NAME_DEVICE_ADDRESS);
        }

        /// <summary>
        /// 読込データ名の最大バイト数を取得する
        /// </summary>
        /// <returns>
        /// 読込データ名の最大バイト数
        /// </returns>
        protected override int GetDataNameMaxByte()
        {
            // Each loaded data name is limited to 200 bytes, counted in bytes rather than
            // characters, so multi-byte text fits fewer characters.
            return 200;
        }

        /// <summary>
        /// インスタンスを生成する
        /// </summary>
        public new static void CreateInstance()
        {
            // Sets the shared DeviceControlBase.Instance, so each call replaces the previous
            // control; the private constructors make this the only way to obtain a CommonControl.
            DeviceControlBase.Instance = new CommonControl(ZalroRo.Application.Usb.Usb.GetUsbObjet());
        }

        #endregion
    }
}
