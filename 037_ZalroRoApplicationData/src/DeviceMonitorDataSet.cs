/*
 * Keeps a growing table of monitor rows, one private DeviceMonitorSubDataSet per row, and reads or
 * writes their fields through paired overloads: the one-argument form reads a field of the given
 * row, and the two-argument form stores it and then raises the inherited change event with that
 * row number. Rows are added only by NewDataSet, which returns the new row's list position, and
 * this class has no way to remove a row, so returned numbers stay valid positions. A row must
 * exist before any accessor touches it. The event carries only the row number, so it does not say
 * which field changed.
 */
using System.Collections.Generic;
using ZalroRo.Common.Data;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// デバイスモニタ専用データ保持クラス。
    /// </summary>
    public class DeviceMonitorDataSet : ZalroRo.Common.Data.DataSet {
        /// <summary>
        /// デバイスモニタの７行分のデータセットの１行分データセット構造。
        /// </summary>
        private class DeviceMonitorSubDataSet : ZalroRo.Common.Data.DataSet
        {
            /// <summary>
            /// Position of this row in the owning list, fixed at construction; NewDataSet passes
            /// the list count at the moment of creation, so the first row gets 0.
            /// </summary>
            private int index;
            public DeviceMonitorSubDataSet(int index) : base()
            {
                this.index = index;
            }

            /// <summary>
            /// このデータのインデックス番号。
            /// </summary>
            public int Index
            {
                get
                {
                    return index;
                }
            }

            /// <summary>
            /// デバイス種別。
            /// </summary>
            private string deviceType;
            public string DeviceType
            {
                get
                {
                    return deviceType;
                }
                set
                {
                    deviceType = value;
                }
            }

            /// <summary>
            /// 入出力状態結果。
            /// </summary>
            private string ioResult;
            public string IoResult
            {
                get
                {
                    return ioResult;
                }
                set
                {
                    ioResult = value;
                }
            }

            /// <summary>
            /// チェックマーク。
            /// </summary>
            private bool isChecked;
            public bool IsChecked
            {
                get
                {
                    return isChecked;
                }
                set
                {
                    isChecked = value;
                }
            }

            /// <summary>
            /// データ種別。
            /// </summary>
            private string dataType;
            public string DataType
            {
                get
                {
                    return dataType;
                }
                set
                {
                    dataType = value;
                }
            }

            /// <summary>
            /// アドレス。
            /// </summary>
            private int dataAddress;
            public int DataAddress
            {
                get
                {
                    return dataAddress;
                }
                set
                {
                    dataAddress = value;
                }
            }

            /// <summary>
            /// デバイスデータ。
            /// </summary>
            private string deviceDataDouble;
            /// <summary>
            /// Kept as a string next to the int OrgDeviceData; the outer region headings tie the
            /// string form to 8-byte data and the int form to 2- or 4-byte data, and nothing in
            /// this class converts between them.
            /// </summary>
            public string DeviceDataDouble
            {
                get
                {
                    return deviceDataDouble;
                }
                set
                {
                    deviceDataDouble = value;
                }
            }

            /// <summary>
            /// ビット進数。
            /// </summary>
            private int cardinalNumber;
            /// <summary>
            /// Plain stored number; this class neither checks its range nor uses it to format the
            /// other fields.
            /// </summary>
            public int CardinalNumber
            {
                get
                {
                    return cardinalNumber;
                }
                set
                {
                    cardinalNumber = value;
                }
            }

            /// <summary>
            /// デバイスデータ。
            /// </summary>
            private int orgDeviceData;
            public int OrgDeviceData
            {
                get
                {
                    return orgDeviceData;
                }
                set
                {
                    orgDeviceData = value;
                }
            }
        }

        /// <summary>
        /// デバイスモニタの１行分データセットのコンテナ。
        /// </summary>
        private List<DeviceMonitorSubDataSet> dataSetList;

        /// <summary>
        /// デフォルトコンストラクタ。
        /// </summary>
        public DeviceMonitorDataSet() : base()
        {
            // Starts empty, so CountDataSet returns 0 and every indexed accessor throws until
            // NewDataSet has been called.
            dataSetList = new List<DeviceMonitorSubDataSet>();
        }

        #region データ取得メソッド

        /// <summary>
        /// データ保持エリアの確保。
        /// </summary>
        /// <returns>確保した行のインデックス番号。</returns>
        public int NewDataSet()
        {
            // Taking the count before Add makes the returned index equal the new row's list
            // position: on an empty set the first call returns 0 and leaves CountDataSet at 1, and
            // the second returns 1.
            int index = dataSetList.Count;
            // No change event is raised here; listeners first hear about a row when one of its
            // setters is called.
            dataSetList.Add(new DeviceMonitorSubDataSet(index));
            return index;
        }

        /// <summary>
        /// 現在生成されているデータ保持エリアの総数。
        /// </summary>
        /// <returns>生成数。</returns>
        public int CountDataSet()
        {
            return dataSetList.Count;
        }

        #endregion

        // 指定インデックスの行について各データ値を取得する。
        #region デバイス種別
        public string DeviceType(int index)
        {
            // Each getter below reads straight from the list, so an index below 0 or not less than
            // CountDataSet throws ArgumentOutOfRangeException rather than returning a default.
            return dataSetList[index].DeviceType;
        }
        public void DeviceType(int index, string value)
        {
            dataSetList[index].DeviceType = value;
            // Every setter in this class raises the change event with the row index after storing,
            // even when the value is unchanged, so one event fires per field written.
            FireDataChangedEvent(index);
        }
        #endregion

        #region 入出力状態結果

        public string IoResult(int index)
        {
            return dataSetList[index].IoResult;
        }
        public void IoResult(int index, string value)
        {
            dataSetList[index].IoResult = value;
            FireDataChangedEvent(index);
        }

        #endregion

        #region チェックマーク

        public bool IsChecked(int index)
        {
            return dataSetList[index].IsChecked;
        }
        public void IsChecked(int index, bool value)
        {
            dataSetList[index].IsChecked = value;
            FireDataChangedEvent(index);
        }
        #endregion

        #region データ種別

        public string DataType(int index)
        {
            return dataSetList[index].DataType;
        }
        public void DataType(int index, string value)
        {
            dataSetList[index].DataType = value;
            FireDataChangedEvent(index);
        }
        #endregion

        #region アドレス

        public int DataAddress(int index)
        {
            return dataSetList[index].DataAddress;
        }
        public void DataAddress(int index, int value)
        {
            dataSetList[index].DataAddress = value;
            FireDataChangedEvent(index);
        }
        #endregion

        #region ビット進数

        public int CardinalNumber(int index)
        {
            return dataSetList[index].CardinalNumber;
        }
        public void CardinalNumber(int index, int value)
        {
            dataSetList[index].CardinalNumber = value;
            FireDataChangedEvent(index);
        }
        #endregion

        #region 生デバイスデータ(int)(2バイトまたは4バイトのみ)

        public int OrgDeviceData(int index)
        {
            return dataSetList[index].OrgDeviceData;
        }
        public void OrgDeviceData(int index, int value)
        {
            // The int and string device-data fields are independent: writing one leaves the other
            // as it was, and each write raises its own event.
            dataSetList[index].OrgDeviceData = value;
            FireDataChangedEvent(index);
        }
        #endregion

        #region デバイスデータ(String)(8バイトのみ対応)

        public string DeviceDataDouble(int index)
        {
            return dataSetList[index].DeviceDataDouble;
        }
        public void DeviceDataDouble(int index, string value)
        {
            dataSetList[index].DeviceDataDouble = value;
            FireDataChangedEvent(index);
        }
        #endregion

    }
}
