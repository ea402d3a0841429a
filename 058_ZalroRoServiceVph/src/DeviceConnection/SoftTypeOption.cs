/*
 * Holds one string for ISoftTypeOption callers; the value starts as an empty string and changes
 * only through the Option setter.
 */
using ZalroRo.DeviceControls;
using ZalroRo.DeviceControls.Vph;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.Vph;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// 引き外し装置タイプのオプションを保持する
    /// </summary>
    public class SoftTypeOption : ISoftTypeOption
    {
        /// <summary>
        /// Option
        /// </summary>
        private string softtypeOption_ = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SoftTypeOption()
        {
        }

        /// <summary>
        /// Option
        /// </summary>
        public string Option
        {
            // Returns empty until something has been assigned.
            get { return this.softtypeOption_; }
            // Stores the value as given with no checks, so a null passes straight through.
            set { this.softtypeOption_ = value; }
        }
    }
}
