/*
 * Models the real-time gain adjustment screen as a three-level table. ItemData holds groups
 * (columns), each group's StepList holds steps, and each step's ItemList holds RealTimeGainItem
 * entries addressed by row. Device values are read and written through column, step and row
 * indexes, and every write goes through one overload that also raises the data-changed event
 * inherited from DataSet. The current gain number raises its own event keyed by CURRENT_GAIN_NO,
 * while the gain rate and filter item change silently. Each RealTimeGainItem turns its candidate
 * string into integers to map a device value to a list position.
 */
using System.Collections.Generic;
using ZalroRo.Common.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 機種別設定DataSet
    /// </summary>
    public class RealTimeGainAdjustmentDataSet : DataSet
    {
        /// <summary>
        /// 子ウィンドウの状態{閉じた, 立ち上げた, 起動済み}
        /// </summary>
        public enum ChildWindowStatuses { Closed, Opened, Running};

        /// <summary>
        /// The underlying values are the multipliers themselves, so casting to int gives 1 or 10.
        /// </summary>
        public enum GainRates { Single = 1, TenTimes = 10 };

        /// <summary>
        /// Passed as the argument to FireDataChangedEvent whenever CurrentGainNo is assigned, so
        /// listeners can tell this change apart by the key.
        /// </summary>
        public const string CURRENT_GAIN_NO = "CurrentGainNo";
        private int currentGainNo_;

        /// <summary>定数：ゲイン値選択ボックスの子要素数</summary>
        public const int COMBOBOX_CHILD_ELEMENT_NUM = 32;
        /// <summary>定数：オートノッチフィルタ項目の数</summary>
        public const int AUTO_NOTCH_FILTER_NUM = 5;

        /// <summary>
        /// Starts at Single; assigning GainRate raises no change event, unlike CurrentGainNo.
        /// </summary>
        GainRates gainRate_ = GainRates.Single;
        public GainRates GainRate
        {
            get { return this.gainRate_; }
            set { this.gainRate_ = value; }
        }

        /// <summary>
        /// ゲイン番号
        /// </summary>
        public int CurrentGainNo
        {
            get
            {
                return this.currentGainNo_;
            }
            set
            {
                this.currentGainNo_ = value;
                // Fires on every assignment, including one that repeats the current value.
                FireDataChangedEvent(CURRENT_GAIN_NO);
            }
        }

        /// <summary>
        /// FBフィルタ設定Item
        /// </summary>
        private RealTimeGainItem fbFiliterSettingItem_;
        /// <summary>
        /// Assigning a new item raises no change event.
        /// </summary>
        public RealTimeGainItem FBFiliterSettingItem
        {
            get { return fbFiliterSettingItem_; }
            set { fbFiliterSettingItem_ = value; }
        }

        /// <summary>
        /// 5ステップ分のアイテムリスト
        /// </summary>
        List<RealTimeGainGroupItem> itemData;

        /// <summary>
        /// 5ステップ分のアイテムリスト
        /// </summary>
        public List<RealTimeGainGroupItem> ItemData
        {
            // Null until assigned, so the index-based accessors below throw NullReferenceException
            // before the table is built.
            get { return itemData; }
            set { itemData = value; }
        }

        /// <summary>
        /// 機器値を取得する
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <param name="stepIndex"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public int GetItemDataDeviceValue(int columnIndex, int stepIndex, int rowIndex)
        {
            // Each index narrows one level: columnIndex picks the group, stepIndex the step in its
            // StepList, and rowIndex the item. For example, (0, 2, 1) reads
            // itemData[0].StepList[2].ItemList[1], and any index past the end of its list throws
            // ArgumentOutOfRangeException.
            return this.itemData[columnIndex].StepList[stepIndex].ItemList[rowIndex].DeviceValue;
        }

        public void SetItemDataDeviceValue(int columnIndex, int stepIndex, int rowIndex, int value)
        {
            var item = this.itemData[columnIndex].StepList[stepIndex].ItemList[rowIndex];
            // Delegates to the item overload so that both ways of writing raise the same event.
            this.SetItemDataDeviceValue(item, value);
        }

        /// <summary>
        /// Setter　デバイス文字列値を保存する
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        public void SetItemDataDeviceValue(RealTimeGainItem item, int value)
        {
            item.DeviceValue = value;
            // The event is raised after the value is stored, with the new integer value itself as
            // the argument rather than a name key.
            this.FireDataChangedEvent(value);
        }
    }

    /// <summary>
    /// One group (column) of the table with its caption; the constructor creates an empty StepList,
    /// while ATLvList stays null until assigned.
    /// </summary>
    public class RealTimeGainGroupItem
    {
        string caption_ = string.Empty;
        /// <summary>
        /// 表示グループ名 
        /// </summary>
        public string Caption
        {
            get { return this.caption_; }
            set { this.caption_ = value; }
        }

        List<RealTimeServoStep> stepList_;
        /// <summary>
        /// 6ステップのアイテムリスト 
        /// </summary>
        public List<RealTimeServoStep> StepList
        {
            get { return this.stepList_; }
            set { this.stepList_ = value; }
        }
        /// <summary>
        /// AT#L-V2から8回転以内にノッチ#02が発生しなかったときに、ノッチ#02に切り換わるまでの時間
        /// </summary>
        List<RealTimeGainItem> atLvList_;
        public List<RealTimeGainItem> ATLvList
        {
            get { return this.atLvList_; }
            set { this.atLvList_ = value; }
        }

        public RealTimeGainGroupItem()
        {
            // Only the step list is created here; steps must be added before the data set's
            // index-based accessors can reach them.
            this.stepList_ = new List<RealTimeServoStep>();
        }
    }

    /// <summary>
    /// Describes one adjustable gain parameter: captions, parameter and device numbers, increment
    /// settings, range and precision, candidate values and the current device value.
    /// </summary>
    public class RealTimeGainItem
    {
        /// <summary>
        /// 表示名
        /// </summary>
        string caption_ = string.Empty;
        public string Caption
        {
            get { return this.caption_; }
            set { this.caption_ = value; }
        }

        /// <summary>
        /// パラメータ番号
        /// </summary>
        string parameterNo_ = string.Empty;
        public string ParameterNo
        {
            get { return this.parameterNo_; }
            set { this.parameterNo_ = value; }
        }

        /// <summary>
        /// ダウンロードデバイスNo
        /// </summary>
        string deviceNo_ = string.Empty;
        public string DeviceNo
        {
            get { return this.deviceNo_; }
            set { this.deviceNo_ = value; }
        }

        /// <summary>
        /// RAMデバイスNo
        /// </summary>
        string ramDeviceNo_ = string.Empty;
        public string Ram_device_no
        {
            get { return this.ramDeviceNo_; }
            set { this.ramDeviceNo_ = value; }
        }

        /// <summary>
        /// 加算ゲイン 
        /// </summary>
        double increaseGain_ = 1;
        /// <summary>
        /// The three increment fields default to 1 rather than 0.
        /// </summary>
        public double IncreaseGain
        {
            get { return this.increaseGain_; }
            set { this.increaseGain_ = value; }
        }

        /// <summary>
        /// 加算ゲイン(増減比&増減率）
        /// </summary>
        double increaseGainRate_ = 1;
        public double Increase_gain_rate
        {
            get { return this.increaseGainRate_; }
            set { this.increaseGainRate_ = value; }
        }

        /// <summary>
        /// 加算ゲイン(増減率の小数点が一定値以下の時)
        /// </summary>
        double longPushIncreaseGain_ = 1;
        public double LongPushIncreaseGain
        {
            get { return this.longPushIncreaseGain_; }
            set { this.longPushIncreaseGain_ = value; }
        }

        /// <summary>
        /// 単位
        /// </summary>
        string unit_ = string.Empty;
        public string Unit
        {
            get { return this.unit_; }
            set { this.unit_ = value; }
        }

        /// <summary>
        /// 値の精度
        /// </summary>
        double precision_;
        public double Precision
        {
            get { return this.precision_; }
            set { this.precision_ = value; }
        }

        bool hasRefPrecision_;
        public bool HasRefPrecision
        {
            get { return this.hasRefPrecision_; }
            set { this.hasRefPrecision_ = value; }
        }

        /// <summary>
        /// Default separator for GetCandidateValueIntList when the caller passes none.
        /// </summary>
        private const char SEPARATER = '|';

        ParameterSettingFile.ParameterNodeData paramData_;
        public ParameterSettingFile.ParameterNodeData ParamData
        {
            get { return this.paramData_; }
            set { this.paramData_ = value; }
        }

        /// <summary>
        /// 値タイプ
        /// [0]=値自身
        /// [1]=インデックス
        /// </summary>
        string valueType_ = string.Empty;
        public string ValueType
        {
            get { return this.valueType_; }
            set { this.valueType_ = value; }
        }

        /// <summary>
        /// Null until assigned and separate from CandidateValue; the candidate lookup methods below
        /// read only the CandidateValue string.
        /// </summary>
        List<string> candidate;
        /// <summary>
        /// 候補値リスト
        /// </summary>
        public List<string> Candidate
        {
            get { return this.candidate; }
            set { this.candidate = value; }
        }

        /// <summary>
        /// 候補値
        /// </summary>
        string candidateValue_ = string.Empty;
        public string CandidateValue
        {
            get { return this.candidateValue_; }
            set { this.candidateValue_ = value; }
        }

        /// <summary>
        /// 最小値
        /// </summary>
        double minValue_;
        public double MinValue
        {
            get { return this.minValue_; }
            set { this.minValue_ = value; }
        }

        /// <summary>
        /// 最大値
        /// </summary>
        double maxValue_;
        public double MaxValue
        {
            get { return this.maxValue_; }
            set { this.maxValue_ = value; }
        }

        /// <summary>
        /// 初期値
        /// </summary>
        double initValue_;
        public double Init_value
        {
            get { return this.initValue_; }
            set { this.initValue_ = value; }
        }

        /// <summary>
        /// FB機器値
        /// </summary>
        int deviceValue_;
        /// <summary>
        /// デバイス文字列値
        /// </summary>
        public int DeviceValue
        {
            // Read and written by the data set's index accessors, and used as the default lookup
            // value for GetIndexFromCandidateValue.
            get { return this.deviceValue_; }
            set { this.deviceValue_ = value; }
        }

        /// <summary>
        /// 開始文字位置
        /// </summary>
        int startPos_;
        public int StartPos
        {
            get { return this.startPos_; }
            set { this.startPos_ = value; }
        }

        /// <summary>
        /// 終了文字位置
        /// </summary>
        int endPos_;
        public int EndPos
        {
            get { return this.endPos_; }
            set { this.endPos_ = value; }
        }

        /// <summary>
        /// FBフィルタ更新するか
        /// </summary>
        bool updatesFBFilter_;
        public bool UpdatesFBFilter
        {
            get { return this.updatesFBFilter_; }
            set { this.updatesFBFilter_ = value; }
        }

        /// <summary>
        /// 候補値を取得する
        /// </summary>
        /// <param name="spl"></param>
        /// <returns></returns>
        public List<int> GetCandidateValueIntList(char spl = SEPARATER)
        {
            List<int> list = new List<int>();
            // The candidate text is first passed through LanguageXmlSettings.getTranslatedValue,
            // and the result is converted into integers with spl as separator. The list created
            // above is replaced by the out argument.
            ZalroRo.Common.Utility.StringManipulations.ToIntValueList(LanguageXmlSettings.getTranslatedValue(candidateValue_), out list, spl);
            return list;
        }

        /// <summary>
        /// 候補値を取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetCandidateValueInt(int index)
        {
            // Rebuilds the whole list on each call, so an index outside it throws
            // ArgumentOutOfRangeException.
            return GetCandidateValueIntList()[index];
        }

        /// <summary>
        /// 機器値から候補値のインデックスを取得する
        /// </summary>

        /// <returns></returns>
        public int GetIndexFromCandidateValue()
        {
            // Looks up the item's own DeviceValue.
            return GetIndexFromCandidateValue(this.DeviceValue);
        }

        /// <summary>
        /// 機器値から候補値のインデックスを取得する
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetIndexFromCandidateValue(int value)
        {
            int index = 0;
            List<int> list = GetCandidateValueIntList();
            // FindIndex returns -1 when no candidate equals value, and the range check then keeps
            // index at 0. With candidates 5, 10, 20, a value of 10 gives 1, while 7, or any value
            // on an empty list, gives 0, the same as a match on the first entry.
            int idx = list.FindIndex((v) => { return (v == value); });
            if (0 <= idx && idx < list.Count) index = idx;

            return index;
        }

        public RealTimeGainItem()
        {
        }
    }

    /// <summary>
    /// One step of a group, with a number and its row items; the constructor creates an empty
    /// ItemList so rows can be added at once.
    /// </summary>
    public class RealTimeServoStep
    {
        int no_;
        public int No
        {
            get
            {
                return this.no_;
            }

            set
            {
                this.no_ = value;
            }
        }

        List<RealTimeGainItem> itemList_;
        /// <summary>
        /// ゲイン番号#0~#4
        /// </summary>
        public List<RealTimeGainItem> ItemList
        {
            get { return this.itemList_; }
            set { this.itemList_ = value; }
        }
        public RealTimeServoStep()
        {
            this.itemList_ = new List<RealTimeGainItem>();
        }
    }
}
