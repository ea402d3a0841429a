/*
 * Reads all settings from the device into one BulkData for a bulk-communication request. Invoke
 * runs three stages in order, each through a settings window that is created, told to read from
 * the device, asked for its dataset and closed: parameters, then program, then indirect data. The
 * indirect data stage needs position units from the parameter dataset, so parameters must be read
 * first. A word read at DEVICE_INT 7518 completes the bundle. A handled failure sets an error
 * message and Confirmed to false instead of BulkData, and the callback runs in every handled case.
 */
using System.Windows;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Bulk;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// デバイス側の全情報をデータに取り込む
    /// </summary>
    public class ReadDeviceValueAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// USBアクセスエラー
        /// </summary>
        private readonly string USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");

        /// <summary>
        /// Window passed as owner to each settings window's device read.
        /// </summary>
        public static readonly DependencyProperty OwnerProperty =
            DependencyProperty.Register("Owner", typeof(System.Windows.Window), typeof(ReadDeviceValueAction));

        public System.Windows.Window Owner
        {
            get { return (System.Windows.Window)GetValue(OwnerProperty); }
            set { SetValue(OwnerProperty, value); }
        }

        /// <summary>
        /// 各通知で行う処理のハンドラ
        /// </summary>
        /// <param name="parameter">リクエストされたときに渡される情報</param>
        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs e = parameter as InteractionRequestedEventArgs;
            Interactivity.InteractionRequest.CommunicateBulkDataNotification notification
                = (e.Context as Confirmation) as Interactivity.InteractionRequest.CommunicateBulkDataNotification;
            notification.Confirmed = true;

            // errorTarget is updated before each stage, so a ZalroRoException message names the
            // stage that was running when it was thrown.
            string errorTarget = "";
            // 読み込み実行
            try
            {
                errorTarget = LanguageXmlSettings.getValue("commonParameter");
                BulkParameter bulkParameter = GetParameterData(this.Owner, notification.Connection);

                errorTarget = LanguageXmlSettings.getValue("commonProgram");
                BulkProgram bulkProgram = GetProgramData(this.Owner);

                errorTarget = LanguageXmlSettings.getValue("commonIndirectData");
                string stgPosUnit = "mm";
                string cmdPosUnit = "1.0";

                // The setting and command units taken from the parameter dataset are passed into
                // GetIndirectData, which sets them on its window before reading.
                GetPositionUnit(bulkParameter.DataSet, out stgPosUnit, out cmdPosUnit);
                BulkIndirectData bulkIndirectData = GetIndirectData(this.Owner, stgPosUnit, cmdPosUnit);

                Usb.Usb usb = Usb.Usb.GetUsbObjet();
                int fbSel = usb.ReadWordData(Usb.Usb.DeviceTypes.DEVICE_INT, 7518, Usb.Usb.AccessModeCheck.NO_MODE_CHECK);
                // BulkData is assigned only after every read succeeds; on a handled failure it
                // keeps whatever value it had.
                notification.BulkData = new BulkData(bulkParameter, bulkProgram, bulkIndirectData, fbSel);
            }
            catch (ZalroRo.Common.Utility.ZalroRoException exception)
            {
                // The exception carries a message key; its localized text is used as a format
                // string with errorTarget as the argument.
                string formatMessages = LanguageXmlSettings.getValue(exception.MessageKey);
                notification.ErrorMessage = string.Format(formatMessages, errorTarget);
                notification.Confirmed = false;
            }
            catch (UsbException)
            {
                // USB failures get a fixed localized message without the stage name.
                notification.ErrorMessage = this.USB_ACCESS_ERROR;
                notification.Confirmed = false;
            }

            e.Callback();
        }

        /// <summary>
        /// 座標単位を取得
        /// </summary>
        /// <param name="paramDs">パラメータ設定画面のデータセット</param>
        /// <param name="settingUnit">設定単位</param>
        /// <param name="commandUnit">命令単位</param>
        private static void GetPositionUnit(ParameterSettingDataSet paramDs, out string settingUnit, out string commandUnit)
        {
            // Defaults stay in effect unless both grid items are found; for example, if the item
            // at 2,2 exists but the one at 3,3 does not, the result is still "mm" and "1.0".
            settingUnit = "mm";
            commandUnit = "1.0";

            ParameterSettingDataSet.DataGridItem stgItem = paramDs.GetDataGridItem("P161", 2, 2);
            ParameterSettingDataSet.DataGridItem cmdItem = paramDs.GetDataGridItem("P161", 3, 3);

            if (stgItem != null && cmdItem != null)
            {
                settingUnit = stgItem.Value;
                commandUnit = cmdItem.Value;
            }
        }

        /// <summary>
        /// パラメータ設定データを取得
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="connection">通信方法</param>
        /// <returns>「パラメータ設定データ」と「位置フィルタ選択」</returns>
        private static BulkParameter GetParameterData(Window owner, ZalroRo.Service.ConnectingDevice connection)
        {
            // The window is created only to read the device and hand back its dataset; it is not
            // shown here.
            ParameterSettingWindow paramWindow = new ParameterSettingWindow(connection, false, false, false, false, false);

            // デバイスから各パラメータ値を取得する
            paramWindow.ReadDeviceValue(owner);

            // データを取得
            ParameterSettingDataSet paramDs = paramWindow.GetDataSet() as ParameterSettingDataSet;

            // 変更フラグをOFFに設定
            paramDs.IsDirty = false;

            // 画面クローズ
            paramWindow.Close();

            // The stored parameter name comes from DeviceControlBase and travels with the dataset
            // in BulkParameter.
            string name = DeviceControlBase.Instance.LoadParameterName();
            return new BulkParameter(paramDs, name);
        }

        /// <summary>
        /// プログラム設定データを取得
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <returns>プログラム設定データ</returns>
        private static BulkProgram GetProgramData(Window owner)
        {
            ProgramSettingWindow programWindow = new ProgramSettingWindow();

            // デバイスから各パラメータ値を取得する
            programWindow.ReadFromDevice(owner);

            // データを取得
            ProgramSettingDataSet programDs = programWindow.GetDataSet() as ProgramSettingDataSet;

            // 画面クローズ
            programWindow.Close();

            string name = DeviceControlBase.Instance.LoadProgramName();
            // The unit value read from R7514 is stored with the program data;
            // WriteDeviceValueAction passes it back when writing.
            int unit = GetUnitValue("R7514");

            return new BulkProgram(programDs, name, unit);
        }

        /// <summary>
        /// 間接データ設定データを取得
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="stgUnit">設定単位</param>
        /// <param name="cmdUnit">命令単位</param>
        /// <returns>間接データ設定データ</returns>
        private static BulkIndirectData GetIndirectData(Window owner, string stgUnit, string cmdUnit)
        {
            // Units must be set and the display updated before ReadFromDevice, so the read happens
            // with the units from the parameter dataset already in place.
            IndirectDataSettingWindow indirectDataWindow = new IndirectDataSettingWindow();

            indirectDataWindow.SetCommandUnit(cmdUnit);
            indirectDataWindow.SetSettingUnit(stgUnit);

            // 各コンポーネントの表示を更新する
            indirectDataWindow.UpdateSettingAndCommandUnit(false);

            // デバイスから各パラメータ値を取得する
            indirectDataWindow.ReadFromDevice(owner);

            // データを取得
            IndirectDataSettingDataSet indirectDataDs = indirectDataWindow.GetDataSet() as IndirectDataSettingDataSet;

            // 画面クローズ
            indirectDataWindow.Close();

            string name = DeviceControlBase.Instance.LoadIndirectDataName();
            int unit = GetUnitValue("R7516");

            return new BulkIndirectData(indirectDataDs, name, unit);
        }

        /// <summary>
        /// 単位変数の情報を取得
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <returns>デバイスの単位値</returns>
        private static int GetUnitValue(string deviceAddress)
        {
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.DEVICE_INT;
            int deviceNo = 0;

            // SplitDeviceCode turns an address string such as "R7514" into a device type and
            // number through its out parameters, replacing the initial values.
            Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceNo);

            // Read as a long value, unlike the word read used for the value at DEVICE_INT 7518.
            return Usb.Usb.GetUsbObjet().ReadLongData(deviceType, deviceNo, Usb.Usb.AccessModeCheck.NO_MODE_CHECK);
        }
    }
}
