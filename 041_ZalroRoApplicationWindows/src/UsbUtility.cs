/*
 * Reads and writes batches of 32-bit R device values over a Usb connection that the caller passes
 * in, making one device call per entry.
 */
using System.Collections.Generic;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Rデバイス(32bit)の複数読み書き
    /// </summary>
    public class UsbUtility
    {
        /// <summary>各デバイスを読み、デバイス番号をキーにした値を返す</summary>
        public Dictionary<int, int> ReadRLongDatas(Usb.Usb usb, List<int> devices)
        {
            Dictionary<int, int> values = new Dictionary<int, int>();
            foreach (int device in devices)
            {
                // A device number listed twice is read only once: for [5, 7, 5] the result has the
                // two keys 5 and 7, and two reads are made.
                if (!values.ContainsKey(device))
                {
                    values[device] = usb.ReadLongData(Usb.Usb.DeviceTypes.R, device, 0);
                }
            }
            return values;
        }

        /// <summary>(デバイス番号, 値) を順に書き込む</summary>
        public void WriteRLongDatas(Usb.Usb usb, List<(int device, int value)> writeList)
        {
            // Entries are written in list order with no de-duplication, so a device listed twice
            // is written twice.
            foreach ((int device, int value) in writeList)
            {
                usb.WriteLongData(Usb.Usb.DeviceTypes.R, device, value);
            }
        }
    }
}
