/*
 * Parses device address text made of a kind prefix and a number into a DeviceTypes value and a
 * device number, and formats such pairs back into text. X numbers are read and written in
 * hexadecimal, and all other kinds in decimal. One kind table serves both directions: parsing
 * looks a prefix up by key, and formatting searches the table by value. Instances are mutable, and
 * CopyFrom, ToNext and Shift move an address in place. Equality and hashing use only the kind and
 * the number, not the stored text.
 */
using System.Collections.Generic;
using System.Globalization;

namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// デバイスアドレス
    /// </summary>
    public class DeviceAddress
    {
        // デバイスタイプマップ（Dictionaryで高速に）
        private static readonly Dictionary<string, DeviceTypes> DEVICE_TYPE_MAP = new Dictionary<string, DeviceTypes>
        {
            { "D", DeviceTypes.D },
            { "R", DeviceTypes.R },
            { "CN", DeviceTypes.CN },
            { "N", DeviceTypes.N },
            { "P", DeviceTypes.P },
            { "Q", DeviceTypes.Q },
            { "X", DeviceTypes.X },
            { "RT", DeviceTypes.RT },
            { "Z", DeviceTypes.Z }
        };

        /// <summary>
        /// 先頭デバイスのアドレスを取得、または設定します。
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// 先頭デバイス種別を取得、または設定します。
        /// </summary>
        public DeviceTypes DeviceType { get; private set; }

        /// <summary>
        /// 先頭デバイス番号を取得、または設定します。
        /// </summary>
        public int DeviceNo { get; private set; }
        
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public DeviceAddress()
        {
        }

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス</param>
        public DeviceAddress(string deviceAddress)
        {
            // The raw text is kept even when parsing fails; in that case DeviceType and DeviceNo
            // keep their defaults of D and 0, as for "Q" or "Dxyz". deviceAddress must not be
            // null, because its Length is read first.
            Address = deviceAddress;

            DeviceTypes deviceType = DeviceTypes.D;
            int deviceNo = 0;
            if (SplitDeviceAddress(deviceAddress, out deviceType, out deviceNo))
            {
                this.DeviceType = deviceType;
                this.DeviceNo = deviceNo;
            }
        }


        /// <summary>
        /// アドレスの判定
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            DeviceAddress address = obj as DeviceAddress;

            if (address == null) { return false; }

            // The other object's kind and number are tested against this instance, so "D5" and
            // "D005" are equal even though their Address strings differ.
            return Equals(address.DeviceType, address.DeviceNo);
        }

        /// <summary>
        /// アドレスの判定
        /// </summary>
        /// <param name="deviceType">デバイス種別</param>
        /// <param name="deviceNo">デバイス番号</param>
        /// <returns></returns>
        public bool Equals(DeviceTypes deviceType, int deviceNo)
        {
            return this.DeviceType == deviceType && this.DeviceNo == deviceNo;
        }

        /// <summary>
        /// ハッシュコードを生成します。
        /// </summary>
        public override int GetHashCode()
        {
            // The hash is built from kind and number, matching Equals.
            unchecked
            {
                return (DeviceType.GetHashCode() * 397) ^ DeviceNo;
            }
        }

        /// <summary>
        /// アドレスを再設定します。
        /// 種別は変更されません。
        /// </summary>
        /// <param name="deviceNo">デバイス番号</param>
        public void CopyFrom(int deviceNo)
        {
            // Address is rebuilt in canonical form from the kind that is kept, so a parsed "d5"
            // becomes "D005" after any move.
            Address = GetAddress(DeviceType, deviceNo);
            DeviceNo = deviceNo;
        }

        /// <summary>
        /// アドレスを再設定します。
        /// </summary>
        /// <param name="address">再設定元のオブジェクト</param>
        public void CopyFrom(DeviceAddress address)
        {
            Address = address.Address;
            DeviceType = address.DeviceType;
            DeviceNo = address.DeviceNo;
        }

        /// <summary>
        /// デバイスを次に移動します。
        /// </summary>
        /// <param name="dataType">データ型</param>
        public void ToNext(DeviceValueTypes dataType)
        {
            Shift(dataType, 1);
        }

        /// <summary>
        /// デバイスを指定した数だけ移動します。
        /// </summary>
        /// <param name="dataType">データ型</param>
        /// <param name="shiftCount">移動するデバイス数</param>
        public void Shift(DeviceValueTypes dataType, int shiftCount)
        {
            // The step is scaled by the data type: a Long shift of 3 from D100 gives 100 + 2 * 3 =
            // 106, or "D106". A negative count moves the address backwards.
            CopyFrom(DeviceNo + GetDeviceNoDiff(dataType) * shiftCount);
        }

        /// <summary>
        /// デバイスアドレスのデバイス番号と、次のデータが設定できるデバイス番号の差分を取得します。
        /// </summary>
        /// <param name="dataType">データ型</param>
        /// <returns>デバイス番号の差分</returns>
        public static int GetDeviceNoDiff(DeviceValueTypes dataType)
        {
            // Aliases such as DWord and INT share Long's value and also give 2; Bit and ByteValue
            // advance by 1.
            if (dataType == DeviceValueTypes.Long)
            {
                // ロング値は2ワード分加算
                return 2;
            }
            else
            {
                // その他は1ワード分加算
                return 1;
            }
        }

        /// <summary>
        /// デバイスのアドレスキーを取得する
        /// </summary>
        /// <param name="type">デバイスタイプ</param>
        /// <param name="deviceNo">デバイス番号</param>
        /// <returns>デバイスアドレス</returns>
        public static string GetAddress(DeviceTypes type, int deviceNo)
        {
            // Decimal numbers are zero-padded to at least three digits, so 5 gives "005" and 1234
            // stays "1234".
            string deviceNoStr = deviceNo.ToString("000"); //0詰め3桁

            // X numbers are written in uppercase hex with no padding, so 26 gives "1A", which
            // SplitDeviceAddress reads back as hex.
            if (type == DeviceTypes.X) // X入力レジスタは、16進数で変換する。 
            {
                //16進数に変換する。
                deviceNoStr = deviceNo.ToString("X");
            }

            //アドレス文字を作って返す
            return ConvertToDeviceTypeKey(type) + deviceNoStr;
        }

        //==========================================================
        //デバイスタイプ型 から デバイスタイプキーへ変換
        private static string ConvertToDeviceTypeKey(DeviceTypes deviceType)
        {
            // Each kind appears once as a value in the table, so the first match is the only
            // match.
            foreach (KeyValuePair<string, DeviceTypes> pair in DEVICE_TYPE_MAP)
            {
                if (pair.Value == deviceType) { return pair.Key; }
            }

            return string.Empty;
        }

        //==========================================================
        //指定したアドレスのデバイス種別とデバイス番号を取得する
        private static bool SplitDeviceAddress(string deviceAddress, out DeviceTypes deviceType, out int deviceNo)
        {
            deviceType = DeviceTypes.D;
            deviceNo = 0;

            if (deviceAddress.Length < 2) { return false; }

            // Two-character keys are tried first, in any letter case, so CN and RT take priority:
            // "RT5" is RT 5, not R followed by "T5".
            string key = deviceAddress.Substring(0, 2).ToUpper(); //2文字を大文字化
            string strDeviceNo = string.Empty;

            if (DEVICE_TYPE_MAP.ContainsKey(key))
            {
                deviceType = DEVICE_TYPE_MAP[key];
                strDeviceNo = deviceAddress.Substring(2);
                // A number after a two-character prefix is always parsed as a decimal integer.
                return int.TryParse(strDeviceNo, out deviceNo);
            }

            // 指定の2文字のキーがない場合　⇒　1文字だけ再チャレンジ
            key = deviceAddress.Substring(0, 1).ToUpper();

            if (DEVICE_TYPE_MAP.ContainsKey(key))
            {
                deviceType = DEVICE_TYPE_MAP[key];
                strDeviceNo = deviceAddress.Substring(1);

                // X入力レジスタは、16進変換を行う。
                NumberStyles styles = NumberStyles.Integer;
                // For X the remainder is hex, so "X1A" gives 26. HexNumber allows no sign, so
                // "X-1" fails, while the decimal style accepts a sign, as in "D-3".
                if (deviceType == DeviceTypes.X)
                {
                    styles = NumberStyles.HexNumber;
                }

                return int.TryParse(strDeviceNo, styles, null, out deviceNo);
            }

            return false;
        }
    }
}
