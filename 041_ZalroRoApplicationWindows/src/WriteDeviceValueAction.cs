/*
 * Writes a BulkData bundle back to the device, the reverse of ReadDeviceValueAction. Invoke takes
 * the three datasets from the notification and, for each one that is not null, loads it into a new
 * settings window, writes it through that window and closes it, then saves the section's name
 * through DeviceControlBase. The shared filter selection is written last to two addresses. A
 * ZalroRoException stops the remaining steps, records a localized message naming the failing
 * section and sets Confirmed to false.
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
    /// デバイス側で保持する全情報を、クラスから取り込んだ情報で更新する
    /// </summary>
    public class WriteDeviceValueAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// Window passed as owner to each settings window's write.
        /// </summary>
        public static readonly DependencyProperty OwnerProperty =
            DependencyProperty.Register("Owner", typeof(System.Windows.Window), typeof(WriteDeviceValueAction));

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

            // Each dataset is checked for null below, so a bundle holding only some sections
            // writes only those.
            BulkData newValue = notification.BulkData;
            BulkParameter parameterData = newValue.Parameter;
            BulkProgram programData = newValue.Program;
            BulkIndirectData indirectData = newValue.IndirectData;
            ParameterSettingDataSet parameterDs = parameterData.DataSet;
            ProgramSettingDataSet programDs = programData.DataSet;
            IndirectDataSettingDataSet indirectDataDs = indirectData.DataSet;

            ZalroRo.Service.ConnectingDevice connection = notification.Connection;
            // Stays true unless a ZalroRoException occurs; other exceptions, including USB ones,
            // escape this handler.
            notification.Confirmed = true;

            // Holds the name of the section in progress; set before each write so the error
            // message can name it.
            string errorTarget = string.Empty;
            // 書き込み実行
            try
            {
                // パラメータ設定書き込み
                if (parameterDs != null)
                {
                    errorTarget = LanguageXmlSettings.getValue("commonParameter");
                    ParameterSettingWindow settingWindow = new ParameterSettingWindow(connection, false, false, false, false, false);
                    settingWindow.SetDataSet(parameterDs);
                    // The name is saved only after the write call returns, so a failed write
                    // leaves the stored parameter name unchanged.
                    settingWindow.WriteDatasetValue(this.Owner);
                    settingWindow.Close();

                    DeviceControlBase.Instance.SaveParameterName(parameterData.DataName);
                }

                // プログラム設定書き込み
                if (programDs != null)
                {
                    errorTarget = LanguageXmlSettings.getValue("commonProgram");
                    ProgramSettingWindow settingWindow = new ProgramSettingWindow();
                    settingWindow.SetDataSet(programDs);
                    // If the bundle came from ReadDeviceValueAction, UnitValue is the value it
                    // read from R7514.
                    settingWindow.WriteToDevice(this.Owner, programData.UnitValue);
                    settingWindow.Close();

                    DeviceControlBase.Instance.SaveProgramName(programData.DataName);
                }

                // 間接データ設定書き込み
                if (indirectDataDs != null)
                {
                    errorTarget = LanguageXmlSettings.getValue("commonIndirectData");
                    IndirectDataSettingWindow settingWindow = new IndirectDataSettingWindow();
                    settingWindow.SetDataSet(indirectDataDs);
                    // Same pattern as the program section, with the unit read from R7516 on the
                    // read side.
                    settingWindow.WriteToDevice(this.Owner, indirectData.UnitValue);
                    settingWindow.Close();

                    DeviceControlBase.Instance.SaveIndirectDataName(indirectData.DataName);
                }

                // 共通データの書き込み
                Usb.Usb usb = Usb.Usb.GetUsbObjet();
                // The selection goes to DEVICE_INT 7518, the address ReadDeviceValueAction reads
                // it from, and also to DEVICE_EXT 978.
                usb.WriteWordData(Usb.Usb.DeviceTypes.DEVICE_INT, 7518, newValue.FBFilterSettingSelection);
                usb.WriteWordData(Usb.Usb.DeviceTypes.DEVICE_EXT, 978, newValue.FBFilterSettingSelection);
            }
            catch (ZalroRo.Common.Utility.ZalroRoException exception)
            {
                // Sections written before the failure stay written; only the remaining ones are
                // skipped.
                string formatMessages = LanguageXmlSettings.getValue(exception.MessageKey);
                notification.ErrorMessage = string.Format(formatMessages, errorTarget);
                notification.Confirmed = false;
            }

            // The callback shows the error message of a handled failure; other exception types
            // bypass it.
            e.Callback();
        }
    }
}
