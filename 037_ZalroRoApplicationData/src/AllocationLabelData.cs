using System;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// Adds device address, bit and packet indices to LabelData; only the address and the bit raise
    /// change notification.
    /// </summary>
    public class AllocationLabelData : LabelData
    {
        #region フィールド
        /// <summary>
        /// デバイス情報Desc
        /// </summary>
        private String device_d_address;
        /// <summary>
        /// 読込みデバイスアドレスBit
        /// </summary>
        private int read_bit;
        /// <summary>
        /// 読込みパケットインデックスKR
        /// </summary>
        private int packet_D_Index;
        /// <summary>
        /// 読込みリトルインデックスNoMONR
        /// </summary>
        private int little_D_Index;
        #endregion

        #region プロパティ
        /// <summary>
        /// デバイス情報Desc
        /// </summary>
        public String Device_d_address
        {
            get { return device_d_address; }
            set 
            { 
                device_d_address = value;
                // The name passed is the property name, so a binding on Device_d_address sees this change.
                FirePropertyChanged("Device_d_address");
            }
        }
        /// <summary>
        /// 読込みデバイスアドレスBit
        /// </summary>
        public int Read_bit
        {
            get { return read_bit; }
            set 
            { 
                read_bit = value;
                // Same as above: it fires the property name "Read_bit".
                FirePropertyChanged("Read_bit");
            }
        }
        /// <summary>
        /// 読込みパケットインデックスKR
        /// </summary>
        public int Packet_D_Index
        {
            get { return packet_D_Index; }
            // Does not raise FirePropertyChanged, so bound views are not refreshed when the index
            // changes.
            set { packet_D_Index = value; }
        }
        /// <summary>
        /// 読込みリトルインデックスNoMONR
        /// </summary>
        public int Little_D_Index
        {
            get { return little_D_Index; }
            set { little_D_Index = value; }
        }
        #endregion
    }
}
