/*
 * Holds a start device address and an initial value. Each setter stores the value and then raises
 * PropertyChanged with the lowercase field name, such as "init_value", when a handler is attached.
 */
using System;

namespace ZalroRo.Application.Data
{
    public class MOUTData
    {
        private int start_device_x_address;
        public int Start_Device_x_address
        {
            get { return start_device_x_address; }
            set { start_device_x_address = value;
            FirePropertyChanged("start_device_x_address");
            }
        }
        private int init_value;

        public int Init_value
        {
            get { return init_value; }
            set { init_value = value;
            FirePropertyChanged("init_value");
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Private, so only this class's own setters can raise the event.
        /// </summary>
        private void FirePropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                // ReSharper disable once HeuristicUnreachableCode
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        } 
    }
}
