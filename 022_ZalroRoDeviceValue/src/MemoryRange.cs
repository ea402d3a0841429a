/*
 * Describes a run of same-typed values as a start address, an item count and a data type, and
 * derives the end from the per-item step that DeviceAddress gives for that type. Ranges that
 * overlap or touch can be folded into one. Comparison orders ranges by type and then by start
 * number, which places mergeable ranges next to each other.
 */
using System;

namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// メモリ範囲を表すクラス
    /// </summary>
    public class MemoryRange
    {
        /// <summary>
        /// 先頭デバイス番号を取得、または設定します。
        /// </summary>
        public DeviceAddress InitialAddress { get; set; }

        /// <summary>
        /// データ数を取得、または設定します。
        /// </summary>
        public int DataCount { get; set; }

        /// <summary>
        /// データ型を取得、または設定します。
        /// </summary>
        public DeviceValueTypes DataType { get; set; }

        /// <summary>
        /// 開始デバイス番号を取得します。
        /// </summary>
        public int FirstDeviceNo
        {
            get { return InitialAddress.DeviceNo; }
        }

        /// <summary>
        /// 終了デバイス番号取得します。
        /// </summary>
        public int LastDeviceNo
        {
            // This is the start of the last item, not the last occupied number: a Long range
            // starting at 100 with count 3 gives 100 + 2 * 2 = 104, and that item also fills 105.
            get { return FirstDeviceNo + this.DeviceNoDiff * (this.DataCount - 1); }
        }

        /// <summary>
        /// デバイス番号の差分を取得します。
        /// </summary>
        public int DeviceNoDiff
        {
            get { return DeviceAddress.GetDeviceNoDiff(this.DataType); }
        }

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <param name="dataType">データ型</param>
        public MemoryRange(DeviceAddress deviceAddress, DeviceValueTypes dataType)
        {
            InitialAddress = deviceAddress;
            // A new range holds a single item, and merging grows it.
            DataCount = 1;
            DataType = dataType;
        }

        /// <summary>
        /// ２つのメモリ範囲をマージします。
        /// </summary>
        /// <param name="src">マージ元のメモリ範囲</param>
        /// <param name="trg">マージ先のメモリ範囲</param>
        /// <returns>マージできた場合はtrue、できていない場合はfalse</returns>
        public static bool MergeRange(MemoryRange src, MemoryRange trg)
        {
            // A merge needs equal data types and ranges that overlap or touch, with a gap of at
            // most one step; device kinds are not compared here. For Word ranges, 10..12 and
            // 13..14 touch because 12 + 1 >= 13.
            if (src.DataType != trg.DataType ||
                src.LastDeviceNo + trg.DeviceNoDiff < trg.FirstDeviceNo ||
                trg.LastDeviceNo + trg.DeviceNoDiff < src.FirstDeviceNo)
            {
                // マージ不可
                return false;
            }

            // 終了地点を設定
            int last = Math.Max(trg.LastDeviceNo, src.LastDeviceNo);

            // The end is captured first because LastDeviceNo depends on InitialAddress, which may
            // change below. After this assignment, trg holds src's DeviceAddress object itself, so
            // a later Shift on either range moves both.
            if (src.FirstDeviceNo <= trg.FirstDeviceNo)
            {
                trg.InitialAddress = src.InitialAddress;
            }

            // This reads trg's possibly new start: merging 10..12 with 13..14 gives (14 - (10 -
            // 1)) / 1 = 5, and for Long ranges 100..102 and 104 it gives (104 - 98) / 2 = 3.
            trg.DataCount = (last - (trg.FirstDeviceNo - trg.DeviceNoDiff)) / trg.DeviceNoDiff;

            // マージ成功
            return true;
        }


        /// <summary>
        /// 2つのメモリ範囲をマージします。
        /// 起動デバイスの型で比較を行うバージョンです。
        /// 起動デバイスの型が異なるとマージされません。
        /// </summary>
        /// <param name="src">マージ元のメモリ範囲</param>
        /// <param name="trg">マージ先のメモリ範囲</param>
        /// <returns>マージできた場合はtrue、できていない場合はfalse</returns>
        public static bool MergeRangeChkDeviceType(MemoryRange src, MemoryRange trg)
        {
            // This adds one test to MergeRange: both starts must have the same device kind, so D10
            // and R11 are not merged.
            if (src.DataType != trg.DataType ||
                src.LastDeviceNo + trg.DeviceNoDiff < trg.FirstDeviceNo ||
                trg.LastDeviceNo + trg.DeviceNoDiff < src.FirstDeviceNo ||
                src.InitialAddress.DeviceType != trg.InitialAddress.DeviceType)
            {
                // マージ不可型が異なる場合もマージ不可
                return false;
            }

            // 終了地点を設定
            int last = Math.Max(trg.LastDeviceNo, src.LastDeviceNo);

            if (src.FirstDeviceNo <= trg.FirstDeviceNo)
            {
                trg.InitialAddress = src.InitialAddress;
            }

            trg.DataCount = (last - (trg.FirstDeviceNo - trg.DeviceNoDiff)) / trg.DeviceNoDiff;

            // マージ成功
            return true;
        }

        /// <summary>
        /// メモリ範囲クラスの比較を行います。
        /// </summary>
        /// <param name="src">比較対象のクラス</param>
        /// <param name="trg">比較対象のクラス</param>
        /// <returns>比較値</returns>
        public static int Comparison(MemoryRange src, MemoryRange trg)
        {
            // 型が違う場合は型の値で比較
            int ret = (int)src.DataType - (int)trg.DataType;
            // When the types are equal, the start number decides the order, giving ascending
            // starts within each type. The method fits Comparison<MemoryRange>, so it can be
            // passed to List.Sort.
            if (ret == 0)
            {
                // デバイス番号で比較
                ret = src.FirstDeviceNo - trg.FirstDeviceNo;
            }
            return ret;
        }
    }
}
