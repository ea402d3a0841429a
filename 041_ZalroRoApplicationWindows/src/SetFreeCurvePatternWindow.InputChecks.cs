/*
 * Validates and commits what the user types into the free-curve pattern settings window, and reads
 * the device, parameter-file and global values the window needs. Enter and LostFocus on the eight
 * paired From/To text boxes run the same steps: a range check, then compareTwoValue against the
 * partner box found by getTextBoxPartner, then the value is either stored in ds or replaced by the
 * value ds already holds. CheckTabDatas clears errFlg, re-decides the focused boxes and pushes the
 * user-parameter bindings, so errFlg and vm_.ErrorFlg together decide whether the tab is valid.
 * The USB checks read a word or long from a device address and turn it into flags or prompts.
 * getValueFromParameterNo combines the XML parameter file, global values and a device read into a
 * candidate index or a raw value.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.MotorDeviceFile;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Data;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 設定画面
    /// </summary>
    public partial class SetFreeCurvePatternWindow : WindowBase
    {
        #region ユーザーパラメータ編集 エンコーダ設定のチェック
        /// <summary>
        /// ユーザーパラメータ編集 エンコーダが存在するかチェック
        /// </summary>
        /// <returns></returns>
        private (bool encoderExistenceErr, bool notSupportCheckFlg) CheckEncoderSetting()
        {
            // Both flags start false, so a device value above zero with no exception leaves both
            // false and shows no prompt.
            bool encoderExistenceErr = false;
            bool notSupportCheckFlg = false;

            try
            {
                // デバイス情報ファイルを取得
                EncoderTypeList encoderType = ConfigDataManager.Instance.GetConfigData<MotorDeviceData>().EncderTypes;
                // The configured address string is split by Usb.SplitDeviceCode into a device type
                // and number, and both reads below use that pair.
                string EncAdd = encoderType.DeviceAddress;

                // デバイス種別判別
                Usb.Usb.DeviceTypes deviceCode;   // デバイス種別
                int deviceNo;                 // デバイス番号
                Usb.Usb.SplitDeviceCode(EncAdd, out deviceCode, out deviceNo);

                // -1 stays in place when DeviceSize is neither Word nor Long, so that case falls
                // into the warning branch below just as a zero reading does.
                int iData = -1;

                // サイズ判別
                switch (encoderType.DeviceSize)
                {
                    // The configured size picks ReadWordData or ReadLongData on the same address;
                    // both run with AccessModeCheck.Disnable, as every device read in this file
                    // does.
                    case ConfigDataBase.DeviceSizes.Word:
                        // デバイス数値取得
                        iData = usb.ReadWordData(deviceCode, deviceNo, Usb.Usb.AccessModeCheck.Disnable);
                        break;
                    case ConfigDataBase.DeviceSizes.Long:
                        // デバイス数値取得
                        iData = usb.ReadLongData(deviceCode, deviceNo, Usb.Usb.AccessModeCheck.Disnable);
                        break;
                    default:
                        break;
                }

                // マッチングしていないと判断してワーニングを出力
                if (iData <= 0)
                {
                    // A value of zero or below counts as no matching encoder; the user then
                    // decides whether to go on, with Cancel as the default button.
                    encoderExistenceErr = true;

                    var result = ShowTaskModalMessage(
                        "selectMotorEncoderNotSupportMessage",
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Warning,
                        MessageBoxResult.Cancel);
                    // Any result other than OK sets the not-supported flag as well; OK leaves only
                    // the existence error set.
                    if (result != MessageBoxResult.OK)
                    {
                        notSupportCheckFlg = true;
                    }
                }
            }
            catch (Exception)
            {
                // 呼び出し側でUSB強制切断&UI再ロード即時リターンするため、ここではMessageBoxのみ
                // エンコーダマッチング確認なしでの書込を許可
                notSupportCheckFlg = true;
                // On any exception the existence error stays false while the not-supported flag is
                // set, and only a message is shown here.
                ShowTaskModalMessage("AbsoluteDataEditWindowErrorDeviceInfoRead");
            }
            return (notSupportCheckFlg, encoderExistenceErr);
        }
        #endregion
        #region ユーザーパラメータ編集 書込格納フラグ指定対応確認
        ///  <summary>
        /// ユーザーパラメータ編集 書込格納フラグ指定対応確認
        /// </summary>
        private bool CheckWriteSuppurtFlag(ref bool sendsAPCRData)
        {
            // ret stays false on every path except the two accepted device values 1 and 2.
            bool ret = false;

            try
            {
                //対応確認フラグ、格納データ確認存在のチェック
                if (string.IsNullOrEmpty(WRITE_SETTING.write_support_flag_device_no)
                    || string.IsNullOrEmpty(WRITE_SETTING.write_support_flag_device_type)
                    )
                {
                    // A missing device number or type in WRITE_SETTING stops the check before any
                    // USB read, returning false with sendsAPCRData left as the caller passed it.
                    ShowTaskModalMessage("commonControlSettingFileError");
                    return ret;
                }

                // デバイス種別判別
                Usb.Usb.DeviceTypes deviceCode1;   // デバイス種別
                int deviceNo1;                 // デバイス番号
                Usb.Usb.SplitDeviceCode(WRITE_SETTING.write_support_flag_device_no, out deviceCode1, out deviceNo1);

                // -1 remains when the type string matches neither DeviceSizes.Word nor
                // DeviceSizes.Long by name, and that value lands in the default error case of the
                // switch.
                int iData = -1;

                // デバイス値取得
                if (WRITE_SETTING.write_support_flag_device_type == ConfigDataBase.DeviceSizes.Word.ToString())
                {
                    // The flag device uses the same Word/Long choice as the encoder check, but the
                    // choice comes from the setting's type string compared with the enum names
                    // instead of from the enum itself.
                    iData = usb.ReadWordData(deviceCode1, deviceNo1, Usb.Usb.AccessModeCheck.Disnable);
                }
                else if (WRITE_SETTING.write_support_flag_device_type == ConfigDataBase.DeviceSizes.Long.ToString())
                {
                    iData = usb.ReadLongData(deviceCode1, deviceNo1, Usb.Usb.AccessModeCheck.Disnable);
                }

                // The flag device value decides the outcome: 0 rejects with an error, 1 and 2
                // accept and set sendsAPCRData, and any other value, including -1, rejects with a
                // device error message. For example, a read of 2 sets sendsAPCRData to true and
                // returns true.
                switch (iData)
                {
                    case 0:     // 対応していない
                        ShowTaskModalMessage("selectMotorEncoderWriteErrorMessage", MessageBoxButton.OK, MessageBoxImage.Error);
                        ret = false;
                        break;
                    case 1:     // 格納する
                        sendsAPCRData = false;
                        ret = true;
                        break;
                    case 2:     // 格納しない
                        sendsAPCRData = true;
                        ret = true;
                        break;
                    default:    // エラー
                        ShowTaskModalMessage("AbsoluteDataEditWindowEnableDevide");
                        ret = false;
                        break;
                }
            }
            catch (Exception)
            {
                // An exception from the read leaves sendsAPCRData as the caller passed it, and the
                // method returns false.
                ret = false;
                // 呼び出し側でUSB強制切断&UI再ロード即時リターンするため、ここではMessageBoxのみ
                ShowTaskModalMessage("AbsoluteDataEditWindowErrorDeviceInfoRead");
            }
            return ret;
        }
        /// <summary>
        /// ユニットのデータを格納するか
        /// </summary>
        /// <param name="encoderType">エンコーダ個別フラグ</param>
        private bool SendsAPCRData(EncoderType encoderType)
        {
            // An encoder type that is given decides by its own SendsAPCRData flag; only a null
            // argument falls back to the global value, which is unboxed as bool.
            if (encoderType != null)
            {
                return encoderType.SendsAPCRData;
            }
            return (bool)GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.企画域限界チェック);
        }
        /// <summary>
        /// グローバルが保持している値を文字列に変換して、返却する
        /// </summary>
        /// <param name="key">グローバルキー</param>
        /// <returns>キー「企画域限界チェック」の場合は、boolで返す</returns>
        public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            // false is the result for a missing key and for a value that is neither declared as
            // string nor holds a bool at run time, so callers receive a boxed bool, a string or
            // null.
            object setValue = false;
            //グローバル変数Set
            GlobalVariableSet gvs = GlobalVariableSet.Instance;
            //キーが存在してるか?
            if (gvs.Contains(key))
            {
                // The string case is decided by the declared value type from GetValueType, and the
                // bool case by the runtime type of the stored value.
                if (gvs.GetValueType(key) == typeof(string))
                {
                    setValue = gvs.GetValue(key) as string;
                }
                else if (gvs.GetValue(key).GetType() == typeof(bool))
                {
                    setValue = (bool)gvs.GetValue(key);
                }
            }
            return setValue;
        }
        #endregion

        /// <summary>
        /// テキストボックスの入力に応じて、処理をする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slaveTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            //改行押されてない場合、処理しない
            if (e.Key != Key.Return)
            {
                // Only Enter triggers validation here; other keys pass through untouched, and
                // LostFocus validates the same boxes through DecideSlave.
                return;
            }

            TextBox targetBox = (TextBox)sender;

            string temp = targetBox.Text;

            double dValue = 0.0;

            bool isSucceed = true;

            // Double.TryParse with no format arguments uses the current culture, so the accepted
            // decimal separator follows the user's locale.
            if (Double.TryParse(temp, out dValue))
            {
                // On Enter, the position limits are divided by CommandUnit once for speed, twice
                // for acceleration and three times for jerk, as DecideSlave does on LostFocus.
                double limitMin = ds.MinPositionMin;
                double limitMax = ds.MinPositionMax;
                // Position boxes get divCount 0, so their range is MinPositionMin to
                // MinPositionMax unchanged. Example: with MinPositionMin -1000, MinPositionMax
                // 1000 and CommandUnit 10, an acceleration box (divCount 2) accepts -10 to 10.
                int divCount = (targetBox == maximalRateFromTextBox || targetBox == maximalRateToTextBox) ? 1
                    : (targetBox == maxAccelerationFromTextBox || targetBox == maxAccelerationToTextBox) ? 2
                    : (targetBox == maxThrobFromTextBox || targetBox == maxThrobToTextBox) ? 3 : 0;
                for (int i = 0; i < divCount; i++)
                {
                    limitMin = limitMin / ds.CommandUnit;
                    limitMax = limitMax / ds.CommandUnit;
                }
                // Inside the range the value must still be ordered against its partner box;
                // compareTwoValue may also shift it by 0.01 when both are equal, which is why
                // dValue is passed by ref.
                if (limitMin <= dValue && dValue <= limitMax)
                {
                    isSucceed = compareTwoValue(targetBox.Name, ref dValue, true);
                }
                else
                {
                    // An out-of-range entry shows the generic value error and sets errFlg, which
                    // CheckTabDatas reads; the value is then reset from ds further down.
                    MessageBox.Show(INPUT_VALUE_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    errFlg = true;
                    if (dValue < ds.MinPositionMin)
                    {
                        isSucceed = false;
                    }
                    else
                    {
                        isSucceed = false;
                    }
                }

                // Each box maps to one ds property. An accepted value is written there, and a
                // rejected one is replaced by the value ds already holds, so the box never keeps a
                // number that was not accepted.
                if (targetBox == maxtTansitionFromTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MinPosition = dValue;
                    }
                    else
                    {
                        dValue = ds.MinPosition;
                    }
                }
                else if (targetBox == maxtTansitionToTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MaxPosition = dValue;
                    }
                    else
                    {
                        dValue = ds.MaxPosition;
                    }
                }
                else if (targetBox == maximalRateFromTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MinVelocity = dValue;
                    }
                    else
                    {
                        dValue = ds.MinVelocity;
                    }
                }
                else if (targetBox == maximalRateToTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MaxVelocity = dValue;
                    }
                    else
                    {
                        dValue = ds.MaxVelocity;
                    }
                }
                else if (targetBox == maxAccelerationFromTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MinAcceleration = dValue;
                    }
                    else
                    {
                        dValue = ds.MinAcceleration;
                    }
                }
                else if (targetBox == maxAccelerationToTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MaxAcceleration = dValue;
                    }
                    else
                    {
                        dValue = ds.MaxAcceleration;
                    }
                }
                else if (targetBox == maxThrobFromTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MinJerk = dValue;
                    }
                    else
                    {
                        dValue = ds.MinJerk;
                    }
                }
                else if (targetBox == maxThrobToTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MaxJerk = dValue;
                    }
                    else
                    {
                        dValue = ds.MaxJerk;
                    }
                }
                // The box is rewritten in fixed-point form with P302DecimalPointNum digits; for
                // example, 4.99 with 3 digits shows as 4.990.
                targetBox.Text = dValue.ToString("F" + (P302DecimalPointNum));
            }
            else
            {//入力エラー
                // Unparseable text shows the string error, sets errFlg and restores the stored ds
                // value for the box.
                MessageBox.Show(INPUT_STRING_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                errFlg = true;
                if (targetBox == maxtTansitionFromTextBox)
                {
                    dValue = ds.MinPosition;
                }
                else if (targetBox == maxtTansitionToTextBox)
                {
                    dValue = ds.MaxPosition;
                }
                else if (targetBox == maximalRateFromTextBox)
                {
                    dValue = ds.MinVelocity;
                }
                else if (targetBox == maximalRateToTextBox)
                {
                    dValue = ds.MaxVelocity;
                }
                else if (targetBox == maxAccelerationFromTextBox)
                {
                    dValue = ds.MinAcceleration;
                }
                else if (targetBox == maxAccelerationToTextBox)
                {
                    dValue = ds.MaxAcceleration;
                }
                else if (targetBox == maxThrobFromTextBox)
                {
                    dValue = ds.MinJerk;
                }
                else if (targetBox == maxThrobToTextBox)
                {
                    dValue = ds.MaxJerk;
                }
                targetBox.Text = dValue.ToString("F" + (P302DecimalPointNum));
            }
        }

        /// <summary>
        /// 移動量編集エリア
        /// LostFocus処理
        /// </summary>
        private void slaveTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox targetBox = (TextBox)sender;

            // Losing focus runs the same range, partner and store steps as Enter, so a value that
            // is typed and then tabbed away from is committed without pressing Enter.
            DecideSlave(targetBox);
        }

        /// <summary>
        /// 相方割付
        /// </summary>
        /// <param name="textBoxName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool compareTwoValue(string textBoxName, ref double value, bool isShowError)
        {
            // ret starts false, so an unparseable partner text rejects the value without any
            // message, even when isShowError is true.
            bool ret = false;

            // The partner is found by swapping the FROM and TO markers in this box's name.
            string temp = getTextBoxPartner(textBoxName).Text;

            double dValue = 0.0;

            if (Double.TryParse(temp, out dValue))
            {
                // Equal values are accepted and pushed apart by 0.01 so that From ends up below
                // To. For example, From 5 against To 5 becomes 4.99, while To 5 against From 5
                // becomes 5.01.
                if (value == dValue)
                {
                    ret = true;
                    // FROM is tested before TO, so a name containing both markers is treated as a
                    // From box.
                    if (textBoxName.Contains(FROM))
                    {
                        value = value - 0.01;
                    }
                    else if (textBoxName.Contains(TO))
                    {
                        value = value + 0.01;
                    }
                }
                else if (textBoxName.Contains(FROM))
                {
                    // A From value is accepted only when it is strictly below its partner, and a
                    // To value only when it is strictly above it; a name with neither marker is
                    // rejected.
                    if (value < dValue)
                    {
                        ret = true;
                    }
                }
                else if (textBoxName.Contains(TO))
                {
                    if (dValue < value)
                    {
                        ret = true;
                    }
                }

                if (isShowError)
                {
                    if (!ret)
                    {//入力エラーチェック時かつ入力値がNGな場合
                        string strError = INPUT_VALUE_ERROR;
                        if (textBoxName.Contains(FROM))
                        {
                            // The message is formatted with the partner's value as the bound that
                            // was crossed: the upper-limit text for From boxes and the lower-limit
                            // text for To boxes.
                            strError = string.Format(INPUT_ERROR_OVERSCOPE_UP_LIMMIT, dValue);
                        }
                        else if (textBoxName.Contains(TO))
                        {
                            strError = string.Format(INPUT_ERROR_OVERSCOPE_LOW_LIMMIT, dValue);
                        }
                        MessageBox.Show(strError, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 相方を取得する
        /// </summary>
        /// <param name="textBoxName">対象となるテキストボックス名</param>
        /// <returns>
        /// 相方テキストボックス。取得できない場合は、null
        /// </returns>
        private TextBox getTextBoxPartner(string textBoxName)
        {
            // null is returned when the name contains neither marker or when the swapped name
            // matches none of the eight boxes.
            TextBox getTarget = null;

            string searchName = "";
            // Replace swaps every occurrence of the marker, so the search name is this box's name
            // with its From/To part flipped.
            if (textBoxName.Contains(FROM))
            {
                searchName = textBoxName.Replace(FROM, TO);//置き換える
            }
            else if (textBoxName.Contains(TO))
            {
                searchName = textBoxName.Replace(TO, FROM);//置き換える
            }
            // The swapped name is compared by exact match against each of the eight boxes' Name
            // properties in turn, and the first match wins.
            if (maxtTansitionFromTextBox.Name.Equals(searchName))
            {
                getTarget = maxtTansitionFromTextBox;
            }
            else if (maxtTansitionToTextBox.Name.Equals(searchName))
            {
                getTarget = maxtTansitionToTextBox;
            }
            else if (maximalRateFromTextBox.Name.Equals(searchName))
            {
                getTarget = maximalRateFromTextBox;
            }
            else if (maximalRateToTextBox.Name.Equals(searchName))
            {
                getTarget = maximalRateToTextBox;
            }
            else if (maxAccelerationFromTextBox.Name.Equals(searchName))
            {
                getTarget = maxAccelerationFromTextBox;
            }
            else if (maxAccelerationToTextBox.Name.Equals(searchName))
            {
                getTarget = maxAccelerationToTextBox;
            }
            else if (maxThrobFromTextBox.Name.Equals(searchName))
            {
                getTarget = maxThrobFromTextBox;
            }
            else if (maxThrobToTextBox.Name.Equals(searchName))
            {
                getTarget = maxThrobToTextBox;
            }
            return getTarget;
        }

        /// <summary>
        /// 相方の決定
        /// </summary>
        /// <param name="target">相方のテキストボックス</param>
        private void DecideSlave(TextBox target)
        {
            // Shares its range, partner and store logic with slaveTextBox_KeyDown, so the two must
            // be kept in step when a box or a limit changes.
            string temp = target.Text;

            double dValue = 0.0;

            bool isSucceed = true;

            if (Double.TryParse(temp, out dValue))
            {
                // As a worked case, MinPositionMax 1000 with CommandUnit 10 gives upper limits of
                // 1000, 100, 10 and 1 for position, velocity, acceleration and jerk.
                double minPositionMinCalcRslt = ds.MinPositionMin;
                double minPositionMaxCalcRslt = ds.MinPositionMax;

                // 単位
                if (target == maxtTansitionFromTextBox ||
                    target == maxtTansitionToTextBox
                    )
                {
                    // 現状変更不要
                }
                else if (target == maximalRateFromTextBox ||
                    target == maximalRateToTextBox
                    )
                {
                    minPositionMinCalcRslt = minPositionMinCalcRslt / ds.CommandUnit;
                    minPositionMaxCalcRslt = minPositionMaxCalcRslt / ds.CommandUnit;
                }
                else if (target == maxAccelerationFromTextBox ||
                    target == maxAccelerationToTextBox
                    )
                {
                    minPositionMinCalcRslt = minPositionMinCalcRslt / ds.CommandUnit;
                    minPositionMinCalcRslt = minPositionMinCalcRslt / ds.CommandUnit;
                    minPositionMaxCalcRslt = minPositionMaxCalcRslt / ds.CommandUnit;
                    minPositionMaxCalcRslt = minPositionMaxCalcRslt / ds.CommandUnit;
                }
                else if (target == maxThrobFromTextBox ||
                    target == maxThrobToTextBox
                    )
                {
                    minPositionMinCalcRslt = minPositionMinCalcRslt / ds.CommandUnit;
                    minPositionMinCalcRslt = minPositionMinCalcRslt / ds.CommandUnit;
                    minPositionMinCalcRslt = minPositionMinCalcRslt / ds.CommandUnit;
                    minPositionMaxCalcRslt = minPositionMaxCalcRslt / ds.CommandUnit;
                    minPositionMaxCalcRslt = minPositionMaxCalcRslt / ds.CommandUnit;
                    minPositionMaxCalcRslt = minPositionMaxCalcRslt / ds.CommandUnit;
                }

                // A rejection by compareTwoValue shows its own message but leaves errFlg as it
                // was; only range and parse failures set it.
                if (minPositionMinCalcRslt <= dValue && dValue <= minPositionMaxCalcRslt)
                {// 最小値≦入力値≦最大値
                    isSucceed = compareTwoValue(target.Name, ref dValue, true);
                }
                else
                {// 最小値＞入力値、または入力値＞最大値の場合
                    MessageBox.Show(INPUT_VALUE_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    errFlg = true;

                    isSucceed = false;
                }

                // An accepted value goes to the matching ds property, and a rejected one is
                // replaced by the value ds holds, so the box ends up showing what ds stores.
                if (target == maxtTansitionFromTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MinPosition = dValue;
                    }
                    else
                    {
                        dValue = ds.MinPosition;
                    }
                }
                else if (target == maxtTansitionToTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MaxPosition = dValue;
                    }
                    else
                    {
                        dValue = ds.MaxPosition;
                    }
                }
                else if (target == maximalRateFromTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MinVelocity = dValue;
                    }
                    else
                    {
                        dValue = ds.MinVelocity;
                    }
                }
                else if (target == maximalRateToTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MaxVelocity = dValue;
                    }
                    else
                    {
                        dValue = ds.MaxVelocity;
                    }
                }
                else if (target == maxAccelerationFromTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MinAcceleration = dValue;
                    }
                    else
                    {
                        dValue = ds.MinAcceleration;
                    }
                }
                else if (target == maxAccelerationToTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MaxAcceleration = dValue;
                    }
                    else
                    {
                        dValue = ds.MaxAcceleration;
                    }
                }
                else if (target == maxThrobFromTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MinJerk = dValue;
                    }
                    else
                    {
                        dValue = ds.MinJerk;
                    }
                }
                else if (target == maxThrobToTextBox)
                {
                    if (isSucceed)
                    {
                        ds.MaxJerk = dValue;
                    }
                    else
                    {
                        dValue = ds.MaxJerk;
                    }
                }
                // Formatting uses P302DecimalPointNum for every slave box, including velocity,
                // acceleration and jerk.
                target.Text = dValue.ToString("F" + (P302DecimalPointNum));
            }
            else
            {//入力エラー
                // Text that is not a number restores the stored value for whichever of the eight
                // boxes is the target.
                MessageBox.Show(INPUT_STRING_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                errFlg = true;
                if (target == maxtTansitionFromTextBox)
                {
                    dValue = ds.MinPosition;
                }
                else if (target == maxtTansitionToTextBox)
                {
                    dValue = ds.MaxPosition;
                }
                else if (target == maximalRateFromTextBox)
                {
                    dValue = ds.MinVelocity;
                }
                else if (target == maximalRateToTextBox)
                {
                    dValue = ds.MaxVelocity;
                }
                else if (target == maxAccelerationFromTextBox)
                {
                    dValue = ds.MinAcceleration;
                }
                else if (target == maxAccelerationToTextBox)
                {
                    dValue = ds.MaxAcceleration;
                }
                else if (target == maxThrobFromTextBox)
                {
                    dValue = ds.MinJerk;
                }
                else if (target == maxThrobToTextBox)
                {
                    dValue = ds.MaxJerk;
                }
                target.Text = dValue.ToString("F" + (P302DecimalPointNum));
            }
        }

        /// <summary>
        /// no_TextBox　KeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void no_TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and LostFocus both run the same pattern-number check, so a value is checked
            // twice when Enter is followed by a focus change.
            if (e.Key == Key.Return)
            {
                InputCheck_NoText();
            }
        }

        /// <summary>
        /// no_TextBox　LostFocus時の　処理をする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void no_TextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            InputCheck_NoText();
        }

        /// <summary>
        /// no_TextBox　の入力値をチェックする
        /// </summary>
        private void InputCheck_NoText()
        {
            // The current value is kept so it can be put back if the check fails; the new text is
            // placed in ds.PatternNoString before checkPatternNo runs.
            string original = ds.PatternNoString;
            ds.PatternNoString = no_TextBox.Text;
            if (checkPatternNo())
            {
                int tmpValueInt = 0;
                double tmpValueDouble = 0.0;
                // An accepted integer string is kept as typed. A decimal is rounded with
                // Math.Round's default to-even rule, so 2.5 is written back as "2" and 3.5 as "4".
                if (int.TryParse(ds.PatternNoString, out tmpValueInt))
                {
                    // 整数なら何もしない
                }
                else if (Double.TryParse(ds.PatternNoString, out tmpValueDouble))
                {
                    // 小数の場合は丸める
                    tmpValueDouble = Math.Round(tmpValueDouble);
                    ds.PatternNoString = tmpValueDouble.ToString();
                }

                no_TextBox.Text = ds.PatternNoString;
            }
            else
            {// ＮＧの場合は、設定値を保持
                // On rejection, both ds and the box return to the value held before the edit.
                ds.PatternNoString = original;
                no_TextBox.Text = original;
            }
        }

        /// <summary>
        /// タブの値が正しいか
        /// </summary>
        /// <returns></returns>
        private bool CheckTabDatas()
        {
            // errFlg is cleared here and then raised by any Decide step that meets bad input, so
            // the result reflects only this pass.
            bool ret = true;
            errFlg = false;

            // Slave boxes are decided before the common data and the user parameters. Each step
            // runs even when an earlier one failed, so every focused box is either committed or
            // rewritten from ds.
            CheckSlaveDatas();

            DecideCommonData();

            bool isOK2 = CheckUserParameters();

            if (errFlg || !isOK2)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// タブ上の情報が正しいかをチェックし、正式に保存する共通事項
        /// </summary>
        private void DecideCommonData()
        {
            // Each common box is decided only while it holds keyboard focus; a box without focus
            // is not re-checked by this method.
            if (standardStrokeTextBox.IsFocused)
            {
                DecideStandardStroke(standardStrokeTextBox);
            }
            if (correctingRangeTextBox.IsFocused)
            {
                DecideCorrectionRange(correctingRangeTextBox);
            }
            if (encoderResolutionTextBox.IsFocused)
            {
                DecideEncoderResolution(encoderResolutionTextBox);
            }
            if (ipuMagnificationTextBox.IsFocused)
            {
                DecideStartPointOffset(ipuMagnificationTextBox);
            }
        }

        /// <summary>
        /// タブ上の情報が正しいかをチェックし、正式に保存するスレーブのみ
        /// </summary>
        private void CheckSlaveDatas()
        {
            // Only the two position boxes are covered here; a focused velocity, acceleration or
            // jerk box is not decided by this method.
            if (maxtTansitionToTextBox.IsFocused)
            {
                DecideSlave(maxtTansitionToTextBox);
            }
            if (maxtTansitionFromTextBox.IsFocused)
            {
                DecideSlave(maxtTansitionFromTextBox);
            }
        }

        /// <summary>
        /// モデルのデータを、ユーザーパラメータ編集のモデルへ反映する
        /// </summary>
        private bool CheckUserParameters()
        {
            bool ret = true;
            //初期化
            vm_.ErrorFlg = false;

            //バインド元を更新
            serialNumberTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            creationDateTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            versionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            // Because the flag was cleared just before the three UpdateSource calls, a true value
            // here can only come from code that ran during them.
            if (vm_.ErrorFlg)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// パラメータ番号から、パラメータファイルの情報を取得する
        /// </summary>
        /// <param name="parameter_no">パラメータ番号</param>
        /// <param name="initValue">初期値</param>
        /// <param name="deviceNo">デバイスNo.</param>
        /// <param name="candidate">変化候補</param>
        private bool getInfoFromParameterFile(string parameter_no, out string initValue, out string deviceNo, out string[] candidate)
        {
            // item_detect ends true only when an element with a matching parameter_no is found;
            // otherwise every out value keeps its empty default.
            bool item_detect = false;

            // The file name is built for the current device series and the automatic function. It
            // is then joined under the working directory and the merged standard data folder for
            // the current data version.
            string pName = ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting,
                currentDeviceSeries, ResourceUtility.FUNCTION_AUTO,
                ResourceUtility.FileType.AutoParameter,
                ResourceUtility.MOTORCLS_ALL,
                "",
                true
                );
            // Environment.CurrentDirectory is the process working directory, so the resolved path
            // depends on where the application was started from.
            string strPath = Environment.CurrentDirectory;
            string strDataVersionPath = GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion());
            string filename = Path.Combine(strPath, strDataVersionPath, pName);
            initValue = "";
            deviceNo = "";
            candidate = null;

            try
            {
                // Every parameter element is scanned in document order, and the first one whose
                // translated parameter_no equals the argument wins.
                foreach (var node in XmlDocuments.GetXmlDocument(filename).GetElementsByTagName("parameter"))
                {
                    bool match_parameter_num = false;
                    string getCandidateStr = "";
                    string getInitValue = "";
                    string getDeviceNo = "";
                    // Attributes are read in order. A parameter_no that does not match breaks out
                    // of the attribute loop, and values collected from earlier attributes of that
                    // element are discarded because match_parameter_num stays false.
                    foreach (System.Xml.XmlAttribute x in ((System.Xml.XmlNode)node).Attributes)
                    {
                        if (x.Name == "parameter_no")
                        {
                            if (LanguageXmlSettings.getTranslatedValue(x) != parameter_no)
                            {
                                break;
                            }
                            match_parameter_num = true;
                        }
                        else if (x.Name == "candidate")
                        {
                            getCandidateStr = LanguageXmlSettings.getTranslatedValue(x);
                        }
                        else if (x.Name == "device_no")
                        {
                            getDeviceNo = LanguageXmlSettings.getTranslatedValue(x);
                        }
                        else if (x.Name == "init_value")
                        {
                            getInitValue = LanguageXmlSettings.getTranslatedValue(x);
                        }
                    }

                    if (match_parameter_num)
                    {
                        // A missing or empty candidate attribute splits into a one-element array
                        // holding an empty string, which callers treat as having no candidate
                        // list; "OFF|ON" gives two entries.
                        candidate = getCandidateStr.Split(new char[] { '|' });
                        initValue = getInitValue;
                        deviceNo = getDeviceNo;
                        item_detect = true;
                        break;
                    }
                    else
                    {
                        item_detect = false;
                    }
                }
            }
            catch
            {
                // Any failure while loading or reading the XML returns false, with the out values
                // left at their empty defaults.
                item_detect = false;
            }
            return item_detect;
        }

        /// <summary>
        /// パラメータ番号に該当するデバイス値を返却する
        /// </summary>
        /// <param name="parameterNo">パラメータ番号</param>
        /// <param name="initValue">初期値</param>
        /// <param name="candidate">変化候補</param>
        /// <param name="value">デバイス値</param>
        /// <param name="globalValue">グローバルの値</param>
        /// <param name="valueFlag">デバイス値取得 -true 取得成功</param>
        /// <param name="viewModeFlag">ビュー切り替えフラグ[true実機値表示、false設定値表示]</param>
        private bool getValueFromParameterNo(string parameterNo, out string initValue, out string[] candidate, out int value, out string globalValue, out bool valueFlag, bool viewModeFlag)
        {
            // All out values get defaults first so they are assigned on every path, including when
            // the parameter is not found.
            initValue = "";
            candidate = null;
            value = 0;
            globalValue = string.Empty;
            valueFlag = false;

            string deviceNo;
            // The return value only reports whether the parameter file had the entry; valueFlag
            // separately reports whether a value was actually resolved.
            bool succeeded = getInfoFromParameterFile(parameterNo, out initValue, out deviceNo, out candidate);
            if (succeeded)
            {
                // With viewModeFlag true, only P301, P302, P800 and P801 come from the global set,
                // and every other parameter is resolved from the file's init_value without reading
                // the device.
                if (viewModeFlag)
                {
                    //多軸の場合での、軸数確認は端折る
                    bool isGlobalBind = true;
                    GlobalVariableSet.GlobalKeys globalKey = GlobalVariableSet.GlobalKeys.P301;

                    if (parameterNo == "P301")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P301;
                    }
                    else if (parameterNo == "P302")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P302;
                    }
                    else if (parameterNo == "P800")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P800;
                    }
                    else if (parameterNo == "P801")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P801;
                    }
                    else
                    {
                        isGlobalBind = false;
                    }
                    if (isGlobalBind)
                    {
                        // The global value is compared in its ToString form against the candidate
                        // strings.
                        string strGlobalValue = gvs.GetValue(globalKey).ToString();
                        if (candidate != null)
                        {
                            // This condition is false only for the one-element empty candidate
                            // array, which means the parameter has no list and its raw value is
                            // reported. Example: candidates "OFF|ON" and global "ON" give value 1
                            // with valueFlag true, while a global not in the list leaves value 0
                            // and valueFlag false.
                            if (candidate[0] != "" || candidate.Length > 1)
                            {
                                for (int i = 0; i < candidate.Length; ++i)
                                {
                                    if (candidate[i] == strGlobalValue)
                                    { // 「InitValue」が「variable_list」で確認できた場合[0...n]
                                        value = i;
                                        valueFlag = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Without a candidate list, the global string is handed back as
                                // globalValue and value stays 0.
                                globalValue = strGlobalValue;
                                valueFlag = true;
                            }
                        }
                        else
                        {
                            globalValue = strGlobalValue;
                            valueFlag = true;
                        }
                    }
                    else
                    {
                        // For parameters outside the global set, init_value is matched against the
                        // candidates to give its index, or parsed as a number when there is no
                        // list; a non-numeric init_value leaves valueFlag false.
                        if (candidate != null)
                        {
                            if (candidate[0] != "" || candidate.Length > 1)
                            {
                                for (int i = 0; i < candidate.Length; ++i)
                                {
                                    if (candidate[i] == initValue)
                                    { // 「InitValue」が「variable_list」で確認できた場合[0...n]
                                        value = i;
                                        valueFlag = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (int.TryParse(initValue, out value))
                                {
                                    valueFlag = true;
                                }
                            }
                        }
                        else
                        {
                            if (int.TryParse(initValue, out value))
                            { // 「InitValue」が「variable_list」で確認できなかったので数値に置き換えた場合
                                valueFlag = true;
                            }
                        }
                    }
                }
                else
                {
                    //多軸の場合での、軸数確認は端折る
                    bool isGlobalBind = true;
                    // With viewModeFlag false, the global set also covers P802 to P805, P830, P835
                    // and P840 before any device read is tried.
                    GlobalVariableSet.GlobalKeys globalKey = GlobalVariableSet.GlobalKeys.P301;

                    if (parameterNo == "P301")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P301;
                    }
                    else if (parameterNo == "P302")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P302;
                    }
                    else if (parameterNo == "P800")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P800;
                    }
                    else if (parameterNo == "P801")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P801;
                    }
                    else if (parameterNo == "P802")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P802;
                    }
                    else if (parameterNo == "P803")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P803;
                    }
                    else if (parameterNo == "P804")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P804;
                    }
                    else if (parameterNo == "P805")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P805;
                    }
                    else if (parameterNo == "P830")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P830;
                    }
                    else if (parameterNo == "P835")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P835;
                    }
                    else if (parameterNo == "P840")
                    {
                        globalKey = GlobalVariableSet.GlobalKeys.P840;
                    }
                    else
                    {
                        isGlobalBind = false;
                    }
                    if (isGlobalBind)
                    {
                        // The same candidate rule applies as in the view-mode branch: the global's
                        // text is matched against the list, or returned as globalValue when there
                        // is no list.
                        string strGlobalValue = gvs.GetValue(globalKey).ToString();
                        if (candidate != null)
                        {
                            if (candidate[0] != "" || candidate.Length > 1)
                            {
                                for (int i = 0; i < candidate.Length; ++i)
                                {
                                    //値を再度確認　[0..n]
                                    if (candidate[i] == strGlobalValue)
                                    { // 「InitValue」が「variable_list」で確認できた場合
                                        value = i;
                                        valueFlag = true;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                globalValue = strGlobalValue;
                                valueFlag = true;
                            }
                        }
                        else
                        {
                            globalValue = strGlobalValue;
                            valueFlag = true;
                        }
                    }
                    else
                    {
                        // Remaining parameters are read as a long from the device address in the
                        // file's device_no, but only when the USB connection is open.
                        Usb.Usb.DeviceTypes deviceCode;   // デバイス種別
                        int dNo;                 // デバイス番号
                        Usb.Usb.SplitDeviceCode(deviceNo, out deviceCode, out dNo);
                        if (usb.IsOpen)
                        {
                            try
                            {
                                value = usb.ReadLongData(deviceCode, dNo, Usb.Usb.AccessModeCheck.Disnable);
                                valueFlag = true;
                            }
                            catch (Exception)
                            {
                                // A failed read falls back to init_value as a candidate index or a
                                // number, but leaves valueFlag false, so a caller can tell that
                                // the value was not read from the device.
                                if (candidate != null)
                                {
                                    if (candidate[0] != "" || candidate.Length > 1)
                                    {
                                        for (int i = 0; i < candidate.Length; ++i)
                                        {
                                            //値を再度確認　[0..n]
                                            if (candidate[i] == initValue)
                                            { // 「InitValue」が「variable_list」で確認できた場合
                                                value = i;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int.TryParse(initValue, out value);
                                    }
                                }
                                else
                                {
                                    int.TryParse(initValue, out value);
                                }
                            }
                        }
                        else
                        {
                            // With no open connection, only a matching candidate index is taken
                            // from init_value; without a list, value stays 0. valueFlag stays
                            // false in both cases.
                            if (candidate != null)
                            {
                                if (candidate[0] != "" || candidate.Length > 1)
                                {
                                    for (int i = 0; i < candidate.Length; ++i)
                                    {
                                        //値を再度確認　[0..n]
                                        if (candidate[i] == initValue)
                                        { // 「InitValue」が「variable_list」で確認できた場合
                                            value = i;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return succeeded;
        }

        /// <summary>
        /// 文字列からRGBを変換する
        /// </summary>
        /// <param name="rgbString">文字列</param>
        /// <param name="retColor">R,G,B</param>
        private bool getColorFromString(string rgbString, out Color retColor)
        {
            bool ret = true;
            // Fewer than three comma-separated parts gives black and false; any parts after the
            // third are ignored.
            string[] colors = rgbString.Split(new char[] { ',' });
            if (colors.Length < 3)
            {
                retColor = Color.FromRgb(0, 0, 0);
                return false;
            }

            int red;
            // Each channel is clamped to 0..255, so "300,-5,10" becomes 255,0,10 and returns true.
            // A part that fails to parse leaves its channel at the 0 that TryParse sets and makes
            // the result false, while the other channels are still used.
            if (int.TryParse(colors[0], out red))
            {
                if (red < 0) { red = 0; }
                else if (255 < red) { red = 255; }
            }
            else
            {
                ret = false;
            }

            int green;
            if (int.TryParse(colors[1], out green))
            {
                if (green < 0) { green = 0; }
                else if (255 < green) { green = 255; }
            }
            else
            {
                ret = false;
            }

            int blue;
            if (int.TryParse(colors[2], out blue))
            {
                if (blue < 0) { blue = 0; }
                else if (255 < blue) { blue = 255; }
            }
            else
            {
                ret = false;
            }

            // Every channel is within 0..255 by this point, as Convert.ToByte requires.
            retColor = Color.FromRgb(Convert.ToByte(red)
                , Convert.ToByte(green)
                , Convert.ToByte(blue));

            return ret;
        }

        /// <summary>
        /// 文字列から配列の色を取得する
        /// </summary>
        /// <param name="inString">文字列</param>
        /// <param name="outValues">[出力]配列の色</param>
        private bool getColorListFromString(string inString, out Color[] outValues)
        {
            bool ret = true;
            // 文字列を「|」ごとに切り分けた配列を生成
            string[] strList = inString.Split('|');
            // The array has one slot per '|'-separated part, so "255,0,0|0,255,0" gives two colors
            // and an empty input still gives one slot.
            outValues = new Color[strList.Count()];
            int ctr = 0;
            foreach (string str in strList)
            {
                Color getColor;
                // 要素チェック
                if (getColorFromString(str, out getColor))
                {// 要素取得成功
                    // A part that fails is not stored, so its slot stays at default(Color) and the
                    // whole result becomes false, while later parts are still converted.
                    outValues.SetValue(getColor, ctr);
                }
                else
                {// 要素取得失敗
                    ret = false;
                }
                ctr++;
            }
            return ret;
        }

        /// <summary>
        /// 文字列から整数の配列を取得する
        /// </summary>
        /// <param name="inString">文字列</param>
        /// <param name="outValues">[出力]整数の配列</param>
        private bool getIntListFromString(string inString, out int[] outValues)
        {
            bool ret = true;
            // 文字列を「|」ごとに切り分けた配列を生成
            string[] strList = inString.Split('|');
            // Uses the same layout as the color list: "1|2|x" gives {1, 2, 0} and false, since the
            // failed slot keeps the array's default of 0.
            outValues = new int[strList.Count()];
            int ctr = 0;
            foreach (string str in strList)
            {
                int getColor;
                // 要素チェック
                if (int.TryParse(str, out getColor))
                {// 要素取得成功
                    outValues.SetValue(getColor, ctr);
                }
                else
                {// 要素取得失敗
                    ret = false;
                }
                ctr++;
            }
            // Every part is attempted even after a failure, so the array is fully sized and only
            // the returned flag marks a bad part.
            return ret;
        }

        /// <summary>
        /// バインド変数の変更時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetFreeCurve_PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the formatted text boxes in step with ds when a bound property changes;
            // property names not listed here are ignored.
            switch (e.PropertyName)
            {
                case "CycleTime":
                    // Cycle time always shows two decimals, while the master values use
                    // P801DecimalPointNum digits; for example, 3 digits turns 12.5 into 12.500.
                    cycleTime_TextBox.Text = ds.CycleTime.ToString("F2");
                    break;
                case "MasterMovingValueRate":
                    msterMovingValueRate_TextBox.Text = ds.MasterMovingValueRate.ToString("F" + (P801DecimalPointNum));
                    break;
                case "MasterCycleMovingValue":
                    msterCycleMovingValue_TextBox.Text = ds.MasterCycleMovingValue.ToString("F" + (P801DecimalPointNum));
                    break;
                case "MasterBasePosition_1":
                    msterBasePosition_1_TextBox.Text = ds.MasterBasePosition_1.ToString("F" + (P801DecimalPointNum));
                    break;
                case "MasterBasePosition_2":
                    msterBasePosition_2_TextBox.Text = ds.MasterBasePosition_2.ToString("F" + (P801DecimalPointNum));
                    break;
                case "MasterBasePosition_3":
                    msterBasePosition_3_TextBox.Text = ds.MasterBasePosition_3.ToString("F" + (P801DecimalPointNum));
                    break;
                case "EncoderResolutionViewString":
                    // A change of the encoder resolution text rescales the correction amount graph
                    // instead of updating a text box.
                    UpdateCorrectionAmountGraphScale();
                    break;
            }
        }
    }
}
