using ZalroRo.Common.Usb.Cli;
using System;

namespace ZalroRo.Common.Usb
{
    /// <summary>
    /// USB通信クラス
    /// </summary>
    public class UsbDevice
    {
        #region メンバ変数

        /// <summary>
        /// Each instance owns its own UsbCli, so the error properties below only report the state
        /// of this instance.
        /// </summary>
        UsbCli usbCli;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UsbDevice()
        {

            // USB_DLLの初期化
            usbCli = new UsbCli();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// エラーコードプロパティ
        /// </summary>
        public ErrorTypes ErrorCode
        {
            get { return (ErrorTypes)usbCli.error_code; }
            // The setter writes straight to the UsbCli state, so it can change the value that
            // later reads of ErrorCode return.
            set { usbCli.error_code = (Cli.ErrorTypes)value; }
        }

        /// <summary>
        /// システムエラーコードプロパティ
        /// </summary>
        public int SystemErrorCode
        {
            get { return usbCli.system_error_code; }
        }

        /// <summary>
        /// システムエラーメッセージプロパティ
        /// </summary>
        public string SystemErrorMessage
        {
            get { return usbCli.system_error_message; }
        }

        #endregion

        #region 通信関連

        /// <summary>
        /// エラーコードクリアメソッド
        /// </summary>
        public void ClearError()
        {
            usbCli.clearError();
        }

        /// <summary>
        /// デバイス数取得メソッド
        /// </summary>
        /// <param name="targetGuid">デバイスのGUID</param>
        /// <returns>罹ったデバイスの数</returns>
        public int GetDeviceCount(Guid targetGuid)
        {
            return usbCli.GetDeviceCount(targetGuid);
        }

        /// <summary>
        /// デバイスオープンメソッド
        /// </summary>
        /// <param name="targetGuid">デバイスのGUID</param>
        /// <param name="seq">デバイスのシーケンシャル番号</param>
        /// <returns>「true」：正常　「false」：異常</returns>
        public bool OpenDevice(Guid targetGuid, int seq)
        {
            // The native result is an int. Any nonzero value counts as success.
            return usbCli.OpenDevice(targetGuid, seq) != 0;
        }

        /// <summary>
        /// デバイス状態確認メソッド
        /// </summary>
        /// <returns>「true」：有効　「false」：無効</returns>
        public bool CheckDevice()
        {
            // Any nonzero result means the device is valid.
            return usbCli.CheckDevice() != 0;
        }

        /// <summary>
        /// デバイスクローズメソッド
        /// </summary>
        public void CloseDevice()
        {
            usbCli.CloseDevice();
        }

        /// <summary>
        /// パイプリセットメソッド
        /// </summary>
        /// <param name="pipeId">対象パイプ番号</param> 
        public int ResetPipe(int pipeId)
        {
            return usbCli.ResetPipe(pipeId);
        }

        /// <summary>
        /// パイプフラッシュメソッド
        /// </summary>
        /// <param name="pipeId">対象パイプ番号</param> 
        public int FlushPipe(int pipeId)
        {
            return usbCli.FlushPipe(pipeId);
        }

        /// <summary>
        /// パイプ中断メソッド
        /// </summary>
        /// <param name="pipeId">対象パイプ番号</param> 
        public int AbortPipe(int pipeId)
        {
            return usbCli.AbortPipe(pipeId);
        }

        /// <summary>
        /// 読込メソッド
        /// </summary>
        /// <param name="pipeId">対象パイプ番号</param>
        /// <param name="IntrBuf">読込バッファ</param>
        public int Read(int pipeId, byte[] IntrBuf)
        {
            return usbCli.Read(pipeId, IntrBuf);
        }

        /// <summary>
        /// 書込メソッド
        /// </summary>
        /// <param name="pipeId">対象パイプ番号</param>
        /// <param name="IntrBuf">書込バッファ</param>
        public int Write(int pipeId, byte[] IntrBuf)
        {
            return usbCli.Write(pipeId, IntrBuf);
        }

        /// <summary>
        /// ディスタプリタ読込メソッド
        /// </summary>
        /// <param name="DescriptorType">ディスタプリタタイプ</param>
        /// <param name="index">ディスタプリタ番号</param>
        /// <param name="Buffer">ディスタプリタバッファ</param>
        public int GetDescriptor(int DescriptorType, int index, byte[] Buffer)
        {
            return usbCli.GetDescriptor(DescriptorType, index, Buffer);
        }

        #endregion

        #region ユーザ関数

        /// <summary>
        /// パイプタイムアウト設定メソッド
        /// </summary>
        /// <param name="pipeId">対象パイプ番号</param>
        /// <param name="msectime">タイムアウト時間（ミリ秒）</param>
        /// <returns>「true」：正常　「false」：異常</returns>
        public bool SetPipeTimeOut(int pipeId, int msectime)
        {
            // Any nonzero result means the timeout was set.
            return usbCli.SetPipeTimeOut(pipeId, msectime) != 0;
        }

        /// <summary>
        /// パイプ最大データサイズ取得メソッド
        /// </summary>
        /// <param name="pipeId">対象パイプ番号</param>
        /// <returns>最大読込サイズ</returns>
        public int GetPipeMaxDataSize(int pipeId)
        {
            return usbCli.GetPipeMaxDataSize(pipeId);
        }

        /// <summary>
        /// データ型取得メソッド
        /// </summary>
        /// <param name="pipeId">対象パイプ番号</param>
        /// <returns>パイプ種別</returns>
        public int GetPipeType(int pipeId)
        {
            return usbCli.GetPipeType(pipeId);
        }

        /// <summary>
        /// パイプ数取得メソッド
        /// </summary>
        /// <returns>パイプ数</returns>
        public int GetPipeCount()
        {
            return usbCli.GetPipeCount();
        }

        /// <summary>
        /// 交信データ作成メソッド
        /// </summary>
        /// <param name="ix">格納先頭位置インデックス</param>
        /// <param name="buf">設定データ用バッファ</param>
        /// <param name="nbyte">バイト数</param>
        /// <param name="data">設定データ</param>
        public static void SetData(ref int ix, byte[] buf, int nbyte, int data)
        {

            // 交信データ作成
            ix += nbyte;
            // ix has already moved past the field, so bytes are written backwards from its end.
            // This puts the most significant byte first (big-endian). With ix = 5, nbyte = 2 and
            // data = 0x1234, buf[5] = 0x12, buf[6] = 0x34, and ix becomes 7.
            int i_wix = ix;
            for (int i = 0; i < nbyte; i++)
            {
                i_wix--;
                buf[i_wix] = (byte)(data & 0xff);
                // This is an arithmetic shift, so a negative value fills the upper bytes with 0xFF
                // (-1 in 3 bytes is FF FF FF). Bits above nbyte bytes are dropped without any
                // error.
                data >>= 8;
            }
        }

        /// <summary>
        /// 交信データ取得メソッド
        /// </summary>
        /// <param name="ix">格納先頭位置インデックス</param>
        /// <param name="buf">取得データ用バッファ</param>
        /// <param name="nbyte">バイト数</param>
        /// <returns>取得データ</returns>
        public static int GetData(ref int ix, byte[] buf, int nbyte)
        {
            int data = 0;
            int i_wix = ix;
            // ix moves past the field before the bytes are read, while i_wix keeps the start, so
            // the caller's index always points at the next field.
            ix += nbyte;
            // The first byte goes into the top 8 bits so that the arithmetic right shift below
            // carries its sign bit down. For nbyte = 2 and bytes 0xFF 0xFE, data is 0xFFFE0000,
            // and shifting right by 16 gives -2.
            data = buf[i_wix] << 24;
            for (int i = 1; i < nbyte; i++)
            {
                i_wix++;
                data |= buf[i_wix] << (8 * (3 - i));
            }

            // With nbyte = 4 no shift is needed, since the value already fills all 32 bits. The
            // shift assumes nbyte is from 1 to 4.
            if (nbyte < 4)
            {
                // 符号拡張
                data >>= 8 * (4 - nbyte);
            }

            return data;
        }

        /// <summary>
        /// 交信データ取得Ｕｐメソッド
        /// </summary>
        /// <param name="ix">格納先頭位置インデックス</param>
        /// <param name="buf">取得データ用バッファ</param>
        /// <param name="nbyte">バイト数</param>
        /// <returns>取得データ</returns>
        public static uint GetUData(ref int ix, byte[] buf, int nbyte)
        {
            uint data = 0;
            int i_wix = ix;
            ix += nbyte;
            data = 0;
            // There is no sign extension, so bytes 0xFF 0xFE with nbyte = 2 give 65534. If nbyte
            // is more than 4, the earlier bytes are shifted out and only the last four remain.
            for (int i = 0; i < nbyte; i++)
            {
                data <<= 8;
                data |= buf[i_wix];
                i_wix++;
            }

            return data;
        }

        /// <summary>
        /// ビットデータ配列を４バイトデータへパックメソッド
        /// </summary>
        /// <param name="n">ビットデータ配列要素数</param>
        /// <param name="bitData">buf 入力ビットデータ配列</param>
        /// <param name="nbits">4バイトデータ1ブロックのビット数</param>
        /// <param name="packedData">出力４バイトデータ配列</param>
        public static void PackBitData(int n, bool[] bitData, int nbits, out int[] packedData)
        {
            // n ビットデータをnbits１ブロックからなるint値 packedData[m] へパック
            int m = (n + nbits - 1) / nbits;
            // The first bit of each block goes to bit nbits-1, so bits are packed most significant
            // first. nbits must be from 1 to 32. With 32, the mask is 0x80000000, which becomes
            // negative when cast to int.
            uint mask = ((uint)1) << (nbits - 1);
            // There are (n + nbits - 1) / nbits blocks, rounded up. For n = 10 and nbits = 4 that
            // is 3 blocks, and the last two bits of the third block stay 0.
            packedData = new int[m];
            int block;
            int ix;
            for (int i = 0; i < n; i++)
            {
                block = i / nbits;
                ix = i - block * nbits;
                if (ix == 0)
                    packedData[block] = 0;
                if (bitData[i])
                    packedData[block] |= (int)(mask >> ix);
            }
        }

        /// <summary>
        /// ４バイトデータをビットデータ配列へＵＮパックメソッド
        /// </summary>
        /// <param name="n">ビットデータ配列要素数</param>
        /// <param name="bitData">buf 出力ビットデータ配列</param>
        /// <param name="nbits">4バイトデータ1ブロックのビット数</param>
        /// <param name="packedData">入力４バイトデータ配列</param>
        public static void UnPackBitData(int n, bool[] bitData, int nbits, int[] packedData)
        {
            // int値 packedData[m] からnビット データbitDataへＵＮパック
            int m = (n + nbits - 1) / nbits;
            uint mask = ((uint)1) << (nbits - 1);
            int block;
            int ix;
            for (int i = 0; i < n; i++)
            {
                block = i / nbits;
                ix = i - block * nbits;
                // This reads the same bit order that PackBitData writes. bitData must have at
                // least n elements, and packedData must have at least one block for every nbits
                // bits.
                bitData[i] = (packedData[block] & (int)(mask >> ix)) != 0;
            }
        }
        /// <summary>
        /// エラーメッセージ取得メソッド
        /// </summary>
        /// <param name="errorCode">エラーコード</param>
        /// <param name="languageId">言語ID</param>
        /// <returns>エラーメッセージ</returns>
        public static string GetErrorMessage(int errorCode, int languageId)
        {
            // This method is static, so it can turn a code into a message without an open device.
            return UsbCli.GetErrorMessage(errorCode, languageId);
        }

        #endregion

        #region 型定義クラス

        /// <summary>
        /// エラーコード定義
        /// </summary>
        public enum ErrorTypes
        {
            /// <summary>
            /// 正常終了。
            /// </summary>
            NormalEnd,
            ErrorNone = NormalEnd,

            /// <summary>
            /// パイプ番号が有効ではありません。
            /// </summary>
            ErrorInvalidPipeId,

            /// <summary>
            /// ディスクリプタの取得に失敗しました。
            /// </summary>
            ErrorGetDescriptor,

            /// <summary>
            /// 取外しを検出しました。
            /// </summary>
            ErrorLoseConnect,

            /// <summary>
            /// 原因不明のエラーで失敗しました。
            /// </summary>
            ErrorUnknown,

            /// <summary>
            /// 受取りバッファが受取り入力データ長以下です。
            /// </summary>
            ErrorLength,

            /// <summary>
            /// 応答が返ってこない(タイムアウトした)。
            /// </summary>
            ErrorTimeOut,

            /// <summary>
            /// 原因不明のため、オープンに失敗しました。
            /// </summary>
            ErrorOpenUnknown,

            /// <summary>
            /// デバイスが存在しません。
            /// </summary>
            ErrorOpenNoDevice,

            /// <summary>
            /// デバイスインタフェースの詳細(取得バッファサイズ)取得に失敗しました。
            /// </summary>
            ErrorOpenGetDeviceInterfaceDetailSize,

            /// <summary>
            /// メモリが確保できません。
            /// </summary>
            ErrorOpenNoMemory,

            /// <summary>
            /// デバイスインタフェースの詳細取得に失敗しました。
            /// </summary>
            ErrorOpenGetDeviceInterfaceDetail,

            /// <summary>
            /// ハンドルの取得に失敗しました。
            /// </summary>
            ErrorOpenGetWinUsbHandle,

            /// <summary>
            /// デバイスのクエリインタフェースでの取得に失敗しました。
            /// </summary>
            ErrorOpenQueryInterfaceSettings,

            /// <summary>
            /// デバイスのパイプ情報の取得に失敗しました。
            /// </summary>
            ErrorOpenQueryPipe,

            /// <summary>
            /// 応答データが無いか、長さが合いません。
            /// </summary>
            ErrorAccess,

            /// <summary>
            /// USBデバイスがありません。
            /// </summary>
            ErrorOther
        }

        #endregion
    }
}
