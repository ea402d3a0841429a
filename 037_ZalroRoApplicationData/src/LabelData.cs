/*
 * Holds the settings of one display label: an input-link flag, control id, caption, tooltip,
 * device address, ON/OFF colours and its position within a packet and byte. Most setters store the
 * value and then raise PropertyChanged with the backing field's name, but DeviceValue, PacketIndex
 * and LittleIndex do not. Colours are three-int arrays that can also be filled from
 * comma-separated text through SetOn_color and SetOff_color.
 */
using System;
using System.ComponentModel;

namespace ZalroRo.Application.Data
{
    public class LabelData
    {
        #region 关联入力信号
        
        //是否为输入关联
        private bool deviceValue;

        public bool DeviceValue {
            get { return deviceValue; }
            set { deviceValue = value; }
        }
        #endregion

        #region Ctrl_id_ステータス
        private String ctrl_id;

        public String Ctrl_id {
            get { return ctrl_id; }
            set
            {
                ctrl_id = value;
                FirePropertyChanged("ctrl_id");
            }
        }
        #endregion

        #region キャプションID
        private String caption;

        public String Caption {
            get { return caption; }
            set
            {
                caption = value;
                FirePropertyChanged("caption");
            }
        }
        #endregion
        
        
        #region ツールチップ設定ID
        
        public String Tooltip
        {
            get { return tooltip; }
            set
            {
                tooltip = value;
                FirePropertyChanged("tooltip");
            }
        }
        /// <summary>
        /// Tooltip starts as an empty string, while ctrl_id and caption start as null.
        /// </summary>
        private String tooltip = "";
        #endregion
        
        private int device_x_address;
        public int Device_x_address
        {
            get { return device_x_address; }
            set
            {
                device_x_address = value;
                FirePropertyChanged("device_x_address");
            }
        }

        #region ON場合の色
        /// <summary>
        /// The default ON colour is {0,255,0}. The getter hands out this same array, so callers can
        /// change its elements without any notification.
        /// </summary>
        private int[] on_color = new int[3]{0,255,0};

        public int[] On_color
        {
            get { return on_color; }
            set
            {
                on_color = value;
                FirePropertyChanged("on_color");
            }
        }
        /// <summary>
        /// Each comma-separated part fills the next slot, so "255,0,128" gives {255,0,128}, and
        /// "10,20" gives {10,20,0} because missing slots stay 0. A part that int.TryParse rejects
        /// throws Exception, and the stored colour is left unchanged.
        /// </summary>
        public void SetOn_color(string value)
        {
            int[] tmp_on_color = new int[3];
            string[] tmp_para = value.Split(',');
            int i=0;
            foreach (string pram in tmp_para)
            {
                if (!int.TryParse(pram, out tmp_on_color[i]))
                {
                    throw new Exception();
                }
                i++;
            }
            
           // Assigns the field rather than On_color, so no PropertyChanged is raised.
           this.on_color=tmp_on_color;
        }

       #endregion
 
        #region OFF場合の色
        /// <summary>
        /// The default OFF colour is {255,255,255}.
        /// </summary>
        private int[] off_color = new int[3]{255,255,255};

        public int[] Off_color
        {
            get { return off_color; }
            set
            {
                off_color = value;
                FirePropertyChanged("off_color");
            }
        }
        /// <summary>
        /// Parses the same way as SetOn_color, so "5" yields {5,0,0}. It also sets the field
        /// directly, without raising any event.
        /// </summary>
        public void SetOff_color(string value)
        {
            int[] tmp_off_color = new int[3];
            string[] tmp_para = value.Split(',');
            int i=0;
            foreach (string pram in tmp_para)
            {
                if (!int.TryParse(pram, out tmp_off_color[i]))
                {
                    throw new Exception();
                }
                i++;
            }
            
           this.off_color=tmp_off_color;
        }

       #endregion
         
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached. Callers pass the lowercase field name,
        /// such as "caption", not the property name.
        /// </summary>
        protected void FirePropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                // ReSharper disable once HeuristicUnreachableCode
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        } 
        
        
        //Packet内インデックス
        private int packetIndex;
        public int PacketIndex
        {
            get { return packetIndex; }
            set {  packetIndex = value; }
        }

        //Byte内インデックス
        private int littleIndex;
        public int LittleIndex
        {
            get { return littleIndex; }
            set { littleIndex = value; }
        }
    }
}
