/*
 * Provides shared USB access for device controllers, with subclasses supplying the USB object and
 * the size of the name area. The base reads single word or double-word device values and stores or
 * loads a text name in a run of byte devices. A name is written as UTF-8 trimmed to the maximum
 * byte count, ended by an 0x1A marker when room remains, zero-padded, and sent in chunks of at
 * most Usb.COMMUNICATE_AT_ONCE_MAX_BYTE. Loading reads the same chunks up to the marker and
 * returns an empty name for all-zero data, invalid UTF-8 or characters not allowed in paths. USB
 * failures are rewrapped as ZalroRoException with message keys.
 */
namespace ZalroRo.Application.DeviceControls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using ZalroRo.Application.Data.Const;
    using ZalroRo.Application.Usb;
    using ZalroRo.Common.Utility;

    /// <summary>
    /// [USB通信基底クラス]
    /// 機能：
    /// USB通信の機能を定義する機能群
    /// </summary>
    public abstract class DeviceControlBase
    {
        #region 定数

        /// <summary>
        /// ログイベントID
        /// </summary>
        private const int LOG_EVENT_ID = 10302;

        /// <summary>
        /// END_OF_FILE
        /// </summary>
        private const byte END_OF_FILE = 0x1A;

        #endregion 定数

        #region メンバ変数
        /// <summary>
        /// Instance
        /// </summary>
        private static DeviceControlBase instance_;

        /// <summary>
        /// USB通信オブジェクト
        /// </summary>
        private Usb usb_;
        #endregion

        /// <summary>
        /// 装置情報の取得時に、SJNo、RevNoを取得する
        /// </summary>
        /// <param name="deviceAddress">アドレス</param>
        /// <param name="sjNo">sjNo</param>
        /// <param name="revNo">revNo</param>
        public abstract void GetSjNoAndRevNo(string deviceAddress, out int sjNo, out int revNo);

        /// <summary>
        /// One static slot shared by the base and every subclass; it is null until a subclass
        /// assigns it through the protected setter, and a later assignment replaces it for all
        /// callers.
        /// </summary>
        public static DeviceControlBase Instance
        {
            get
            {
                return instance_;
            }

            protected set
            {
                instance_ = value;
            }
        }

        /// <summary>
        /// プロパティ：USBオブジェクト
        /// </summary>
        protected Usb Usb
        {
            get
            {
                return this.usb_;
            }
        }

        /// <summary>
        /// Leaves usb_ null, so the reads and writes that go through this.Usb need the constructor
        /// taking a Usb object or an override in the subclass.
        /// </summary>
        protected DeviceControlBase()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="usb">USBオブジェクト</param>
        protected DeviceControlBase(Usb usb)
        {
            this.usb_ = usb;
        }

        /// <summary>
        /// 機能：デバイス値取得
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <param name="deviseSize">デバイスサイズ</param>
        /// <returns>取得データ</returns>
        public virtual int GetDeviceValue(string deviceAddress, DeviceArea.DeviceSizes deviseSize)
        {
            int result = 0;
            Usb.DeviceTypes deviceType = 0;
            int deviceNo = 0;
            // An address that cannot be split into type and number is not reported as an error:
            // the method returns 0, which callers cannot tell apart from a stored zero.
            if (!Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceNo))
            {
                return result;
            }

            try
            {
                // Sizes other than Word and Long match neither branch, so the result stays 0 and
                // no read is made.
                if (deviseSize == DeviceArea.DeviceSizes.Word)
                {
                    // ワード
                    result = this.Usb.ReadWordData(deviceType, deviceNo, Usb.AccessModeCheck.None);
                }
                else if (deviseSize == DeviceArea.DeviceSizes.Long)
                {
                    // ダブルワード
                    result = this.Usb.ReadLongData(deviceType, deviceNo, Usb.AccessModeCheck.None);
                }
            }
            catch (UsbException ex)
            {
                // USB failures surface as a user-level ZalroRoException with the
                // commonUsbAccessError key and the original as inner exception; other exception
                // types pass through unchanged.
                throw new ZalroRoException(
                    "commonUsbAccessError",
                    ExceptionTypes.USER_EXCEPTION,
                    ex,
                    string.Empty);
            }

            return result;
        }

        /// <summary>
        /// 機能：パラメータ名の保存を行います(使用しない)
        /// </summary>
        /// <param name="parameterName">パラメータ名</param>
        public virtual void SaveParameterName(string parameterName)
        {
            // The name operations are not supported in the base; calling one on a controller that
            // does not override it throws NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 機能：プログラム名の保存を行います(使用しない)
        /// </summary>
        /// <param name="programName">プログラム名</param>
        public virtual void SaveProgramName(string programName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 機能：指令データ名の保存を行います(使用しない)
        /// </summary>
        /// <param name="indirectDataName">指令データ名</param>
        public virtual void SaveIndirectDataName(string indirectDataName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 機能：データ名の保存を行います
        /// </summary>
        /// <param name="deviceAddress">先頭アドレス</param>
        /// <param name="dataName">保存データ</param>
        protected virtual void SaveDataName(string deviceAddress, string dataName)
        {
            Usb.DeviceTypes deviceType = 0;
            int deviceNo = 0;
            // Unlike GetDeviceValue, an address that cannot be split throws here instead of
            // returning quietly.
            if (!Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceNo))
            {
                throw new ZalroRoException(
                    "deviceAddressError",
                    ExceptionTypes.USER_EXCEPTION);
            }

            // The base GetDataNameMaxByte throws NotSupportedException, which is not caught here,
            // so a subclass must override it before names can be saved.
            int dataNameMaxByte = GetDataNameMaxByte();
            byte[] dataByte = null;
            try
            {
                dataByte = EncodeDataName(dataName, dataNameMaxByte);
            }
            catch (Exception ex)
            {
                // EncodeDataName throws when the name holds text that cannot be encoded as UTF-8,
                // such as a lone surrogate, or when the name is null; either failure becomes a
                // data-name write error.
                throw new ZalroRoException(
                    "commonDataNameWriteErrorMessage",
                    ExceptionTypes.USER_EXCEPTION,
                    ex,
                    string.Empty);
            }

            // For a non-negative maximum, an empty result occurs only when the maximum is 0, since
            // an empty name otherwise encodes to the single end marker.
            if (dataByte == null || dataByte.Length == 0)
            {
                throw new ZalroRoException(
                    "commonDataNameWriteErrorMessage",
                    ExceptionTypes.USER_EXCEPTION);
            }

            try
            {
                // データが書き込まれたか判定するフラグ
                bool hasWritten = false;

                // 書き込みバイト数を56Byteの単位で書き込む
                int writeDataCounter = 0;
                // Example with a chunk limit of 56 and a maximum of 100: the first pass writes
                // bytes 0 to 55 and the second bytes 56 to 99, so the whole reserved area is
                // overwritten even for a short name.
                while (writeDataCounter < dataNameMaxByte)
                {
                    // The full chunk length is always written, not only the name bytes; afterwards
                    // deviceNo moves on by Usb.GetWordDeviceBlockCount of that length, so the next
                    // chunk starts at the following word device.
                    int writeByteLength = Math.Min(Usb.COMMUNICATE_AT_ONCE_MAX_BYTE, dataNameMaxByte - writeDataCounter);

                    byte[] overWriteData = new byte[writeByteLength];

                    for (int index = 0; index < overWriteData.Length; index++)
                    {
                        int writeIndex = writeDataCounter + index;

                        // 0埋めを行うBYTEの場合は、これ以降超過する備考名を残り0埋めを行い、書き込みを終了する
                        if (hasWritten || (dataByte.Length < writeIndex))
                        {
                            // After the end marker has been copied, the remaining bytes of this
                            // and every later chunk stay 0 from the array initialisation, which
                            // clears any longer name left in the devices.
                            break;
                        }

                        overWriteData[index] = dataByte[writeIndex];

                        // EOFを検出した場合は、以降のデータを0埋めとする
                        if (END_OF_FILE == overWriteData[index])
                        {
                            hasWritten = true;
                            // hasWritten makes each later chunk break at its first index, so those
                            // chunks are sent as all zeros.
                            break;
                        }
                    }

                    // ループまわり書き込み
                    this.Usb.WriteByteData(deviceType, deviceNo, writeByteLength, overWriteData);

                    // byteの書き込み件数を算出
                    writeDataCounter += writeByteLength;

                    // 次の書き込み先頭デバイスNOを算出
                    deviceNo += Usb.GetWordDeviceBlockCount(writeByteLength);
                }
            }
            catch (UsbException ex)
            {
                // A USB failure anywhere in the chunk loop is reported with the same write-error
                // key as an encoding failure.
                throw new ZalroRoException(
                    "commonDataNameWriteErrorMessage",
                    ExceptionTypes.USER_EXCEPTION,
                    ex,
                    string.Empty);
            }
        }

        /// <summary>
        /// 機能：パラメータ名の読込を行います(使用しない)
        /// </summary>
        /// <returns>パラメータ名</returns>
        public virtual string LoadParameterName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 機能：プログラム名の読込を行います(使用しない)
        /// </summary>
        /// <returns>プログラム名</returns>
        public virtual string LoadProgramName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 機能：指令データ名の読込を行います(使用しない)
        /// </summary>
        /// <returns>指令データ名</returns>
        public virtual string LoadIndirectDataName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 機能：データ名の読込を行います
        /// </summary>
        /// <param name="deviceAddress">先頭アドレス</param>
        /// <returns>データ名</returns>
        protected virtual string LoadDataName(string deviceAddress)
        {
            Usb.DeviceTypes deviceType = 0;
            int deviceNo = 0;
            if (!Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceNo))
            {
                // A bad address throws here too, whereas unreadable or empty content below yields
                // an empty string instead of an error.
                throw new ZalroRoException(
                    "deviceAddressError",
                    ExceptionTypes.USER_EXCEPTION);
            }

            List<byte> dataList = null;
            try
            {
                // ReadDataNameByteData returns null when every byte before the end marker is zero,
                // including an immediate marker; both null and an empty list mean that no name is
                // stored.
                dataList = ReadDataNameByteData(deviceType, deviceNo, GetDataNameMaxByte());

                if (dataList == null || dataList.Count <= 0)
                {
                    return string.Empty;
                }
            }
            catch (UsbException ex)
            {
                throw new ZalroRoException(
                    "commonDataNameReadErrorMessage",
                    ExceptionTypes.USER_EXCEPTION,
                    ex,
                    string.Empty);
            }

            string result = string.Empty;
            try
            {
                // 読込データの判定
                // 不正なUTF8文字列を変換した時の挙動は例外を発生させるモードとする。
                var decode_exception = new System.Text.DecoderExceptionFallback();

                // エンコード情報取得
                Encoding encode = Encoding.GetEncoding(
                    "UTF-8",
                    System.Text.EncoderFallback.ReplacementFallback,
                    decode_exception);

                // The decoder uses DecoderExceptionFallback, so invalid UTF-8 throws rather than
                // becoming replacement characters, and the catch below turns that into an empty
                // name.
                result = encode.GetString(dataList.ToArray());
            }
            catch (System.Exception)
            {
                // エンコードに失敗した場合は、ファイル名の文字列無しと判定し、処理を終了する。
                return string.Empty;
            }

            // The decoded name must also be valid in a path and a file name; bytes read without an
            // end marker keep any zero bytes, and NUL is among the invalid characters, so such
            // data also gives an empty string.
            char[] invalidPathChars = Path.GetInvalidPathChars();
            char[] invalidChars = Path.GetInvalidFileNameChars();
            if (0 <= result.IndexOfAny(invalidPathChars) ||
                0 <= result.IndexOfAny(invalidChars))
            {
                // パス名に無効な文字が含まれていた場合は
                // ファイル名の文字列無しと判定し、処理を終了する。
                return string.Empty;
            }

            return result;
        }

        /// <summary>
        /// 機能：データ名最大バイト数の取得を行います
        /// </summary>
        /// <returns>データ名最大バイト数</returns>
        protected virtual int GetDataNameMaxByte()
        {
            // The base has no size for the name area; the value returned by an override fixes both
            // how many bytes SaveDataName writes and how many LoadDataName reads.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 機能：引数で受け取ったデータ名から上書きするデータを算出する
        /// </summary>
        /// <param name="dataName">データ名</param>
        /// <param name="maxByte">最大バイト数</param>
        /// <returns>上書きデータ</returns>
        private static byte[] EncodeDataName(string dataName, int maxByte)
        {
            // UTF8に変換できない文字列の場合は例外を発生させるモードとする。
            Encoding encode = Encoding.GetEncoding(
                "UTF-8",
                System.Text.EncoderFallback.ExceptionFallback,
                System.Text.DecoderFallback.ReplacementFallback);

            // 備考及びデータ名をByte型配列にエンコード
            int totalBytes = encode.GetByteCount(dataName);

            // エンコード結果が最大バイト数を超えていた場合は、
            // エンコードサイズが最大バイト数に収まるまで最終要素を削除していく
            while (maxByte < totalBytes)
            {
                // Trimming removes whole text elements from the end, so a surrogate pair or
                // combining sequence is never split. Example with maxByte 5: "あいう" needs 9 UTF-8
                // bytes and "あい" needs 6, so the loop stops at "あ" with 3.
                var textElem = new StringInfo(dataName);
                dataName = textElem.SubstringByTextElements(0, textElem.LengthInTextElements - 1);
                totalBytes = encode.GetByteCount(dataName);
            }

            byte[] encodedBytes = encode.GetBytes(dataName);

            // エンコードした備考 の最後にEOFを設定
            if (encodedBytes.Length < maxByte)
            {
                // The end marker is appended only when room remains: "あ" from the example becomes
                // 3 bytes plus 0x1A, 4 in all, while a name filling maxByte exactly is stored
                // without a marker and is read back by length alone.
                encodedBytes = new List<byte>(encodedBytes) { END_OF_FILE }.ToArray();
            }

            return encodedBytes;
        }

        /// <summary>
        /// 機能：データ名取得を行います
        /// </summary>
        /// <param name="deviceType">デバイスタイプ</param>
        /// <param name="deviceNo">読み込み先頭デバイスNO</param>
        /// <param name="dataNameMaxByte">データ名最大バイト数</param>
        /// <returns>データ名（取得できなかった場合はnull）</returns>
        private List<byte> ReadDataNameByteData(Usb.DeviceTypes deviceType, int deviceNo, int dataNameMaxByte)
        {
            List<byte> readDataList = new List<byte>();
            // isEmpty stays true until a nonzero byte other than the marker is seen; zero bytes
            // are still collected, so a name with embedded zeros reaches the later checks.
            bool isEmpty = true;
            bool hasLoaded = false;

            int readDataCounter = 0;
            while (readDataCounter < dataNameMaxByte)
            {
                // Chunking matches SaveDataName, with the same size limit and the same advance of
                // deviceNo, so reads line up with the devices that were written.
                int readByteLength = Math.Min(Usb.COMMUNICATE_AT_ONCE_MAX_BYTE, dataNameMaxByte - readDataCounter);
                var readData = this.Usb.ReadByteData(
                    deviceType,
                    deviceNo,
                    readByteLength,
                    Usb.AccessModeCheck.None);

                foreach (var data in readData)
                {
                    if (END_OF_FILE == data)
                    {
                        // The marker itself is not added, bytes after it in the chunk are ignored,
                        // and no further chunks are read.
                        hasLoaded = true;
                        break;
                    }

                    if (isEmpty && (data != 0))
                    {
                        isEmpty = false;
                    }

                    readDataList.Add(data);
                }

                if (hasLoaded)
                {
                    break;
                }

                // 読み込みバイト数を加算
                readDataCounter += readByteLength;

                // 次の読み込み先頭デバイスNOを算出
                deviceNo += Usb.GetWordDeviceBlockCount(readByteLength);
            }

            if (isEmpty)
            {
                // Null rather than an empty list signals that only zeros, or nothing at all, were
                // found before the marker or the maximum length.
                return null;
            }

            return readDataList;
        }
    }
}
