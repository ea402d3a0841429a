/*
 * Holds one parameter's attributes as XML text and interprets two of them on demand. IsInRange
 * parses the minimum and maximum text as integers to test a value against inclusive bounds.
 * GetDeviceSize parses the device_type text into a DeviceArea.DeviceSizes value, falling back to
 * None.
 */
using ZalroRo.Application.Data.Const;
using System;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.Device
{
    /// <summary>
    /// サーボドライバに紐付くパラメータの情報クラス
    /// </summary>
    public class Parameter
    {
        // サーボドライバのユニークキー
        private string deviceNo_ = string.Empty;
        // サーボドライバのサイズ
        private string deviceSize_ = string.Empty;
        // サーボドライバの最小パラメータ（文字型）
        private string minValue_ = string.Empty;
        // サーボドライバの最大パラメータ（文字型）
        private string maxValue_ = string.Empty;
        // サーボドライバの名前
        private string parameterName_ = string.Empty;

        /// <summary>
        /// サーボドライバのユニークキー
        /// </summary>
        [XmlAttribute("device_no")]
        public string DeviceNo
        {
            get { return deviceNo_; }
            set { deviceNo_ = value; }
        }

        /// <summary>
        /// サーボドライバのサイズ
        /// </summary>
        [XmlAttribute("device_type")]
        public string DeviceSize
        {
            get { return deviceSize_; }
            set { deviceSize_ = value; }
        }

        /// <summary>
        /// サーボドライバの最小パラメータ
        /// </summary>
        [XmlAttribute("min_value")]
        public string MinValue
        {
            get { return minValue_; }
            set { minValue_ = value; }
        }

        /// <summary>
        /// サーボドライバの最大パラメータ
        /// </summary>
        [XmlAttribute("max_value")]
        public string MaxValue
        {
            get { return maxValue_; }
            set { maxValue_ = value; }
        }

        /// <summary>
        /// サーボドライバの名前
        /// </summary>
        [XmlAttribute("name")]
        public string ParameterName
        {
            get { return parameterName_; }
            set { parameterName_ = value; }
        }

        /// <summary>
        /// パラメータの値が、最大値と最小値の範囲内にあるかを調査する。
        /// </summary>
        /// <param name="value">パラメータの値</param>
        /// <returns>パラメータが範囲内の場合はtrue、それ以外はfalse</returns>
        public bool IsInRange(int value)
        {
            int min = 0;
            int max = 0;

            // Both bounds must parse as integers, so an empty, missing or non-numeric MinValue or
            // MaxValue makes the method return false for every value.
            bool isExistMinvalue = int.TryParse(MinValue, out min);
            bool isExistMaxvalue = int.TryParse(MaxValue, out max);

            // Bounds are inclusive: with MinValue "0" and MaxValue "100", both 0 and 100 return
            // true and 101 returns false; if min exceeds max, nothing is in range.
            return (isExistMinvalue &&
                    isExistMaxvalue &&
                    min <= value &&
                    value <= max);
        }

        /// <summary>
        /// サーボドライバのサイズを取得する。
        /// </summary>
        /// <returns>サーボドライバサイズ</returns>
        public DeviceArea.DeviceSizes GetDeviceSize()
        {
            DeviceArea.DeviceSizes DeviceSize = DeviceArea.DeviceSizes.None;
            // A separate variable is kept because Enum.TryParse overwrites its out argument with
            // the enum's default on failure, which need not be None.
            DeviceArea.DeviceSizes result = DeviceArea.DeviceSizes.None;

            // The this. prefix selects the DeviceSize property, because the local variable of the
            // same name hides it here; the name match is case-sensitive, so a differently cased
            // name yields None.
            if (Enum.TryParse(this.DeviceSize, out result))
            {
                DeviceSize = result;
            }

            return DeviceSize;
        }
    }
}
