/*
 * Holds one string for ISoftTypePowerValue callers; nothing is parsed here, so number text stays
 * exactly as the setter received it.
 */
using ZalroRo.DeviceControls;
using ZalroRo.DeviceControls.Vph;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.Vph;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// 引き外し装置タイプのディップSW1～4に対応した数値を保持する
    /// </summary>
    public class SoftTypePowerValue : ISoftTypePowerValue
    {
        /// <summary>
        /// PowerValue
        /// </summary>
        private string softtypePowerValue_ = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SoftTypePowerValue()
        {
        }

        /// <summary>
        /// PowerValue
        /// </summary>
        public string PowerValue
        {
            // Returns the last assigned text, or empty if none was set.
            get { return this.softtypePowerValue_; }
            // Assigns with no validation, so a null or non-numeric string is kept unchanged.
            set { this.softtypePowerValue_ = value; }
        }
    }
}
