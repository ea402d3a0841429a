/*
 * Pairs a device number with one boolean value as a plain holder with no logic; PaketXAccessArray
 * keeps a fixed array of 32 such slots, each null until assigned.
 */
namespace ZalroRo.Application.Data
{
    public class AccessBitArray
    {
        #region プロパティ
        /// <summary>
        /// デバイスNo
        /// </summary>
        private int device_no;
        /// <summary>
        /// デバイスNo
        /// </summary>
        public int DeviceNo
        {
            get { return device_no; }
            set { device_no = value; }
        }

        /// <summary>
        /// デバイスValue
        /// </summary>
        private bool deviceValue;
        /// <summary>
        /// デバイスValue
        /// </summary>
        public bool DeviceValue
        {
            get { return deviceValue; }
            set { deviceValue = value; }
        }
        #endregion
    }
}
