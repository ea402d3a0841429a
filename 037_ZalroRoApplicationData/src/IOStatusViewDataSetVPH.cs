/*
 * Holds the state behind a status display of control items and six signal lists, plus two small
 * containers for device numbers and values. Each MachingsData row carries an id, two three-element
 * colour arrays, device and digit references, and an ON/OFF state. The owning set looks rows up by
 * id to read or change that state, and on a change calls the inherited FireDataChangedEvent with
 * the id. The signal row classes are plain holders of an allocation number, signal text, caption
 * and inversion flag. BigAccessArray keeps a fixed array of 28 AccessArray slots.
 */
using ZalroRo.Common.Data;
using System.Collections.Generic;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// VPH用ステータス表示ウィンドウ情報クラス
    /// </summary>
    public class IOStatusViewDataSetVPH : DataSet
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IOStatusViewDataSetVPH()
        {

        }

        /// <summary>
        /// 制御品コントロール情報リスト
        /// </summary>
        private List<MachingsData> machingsDataList;
        /// <summary>
        /// The list starts null and nothing here creates it. It must be assigned before
        /// SetMachingsDataValue or GetMachingsDataValue run, because both enumerate it with
        /// foreach. The getter hands out the list itself, so callers that add or remove rows change
        /// the set directly.
        /// </summary>
        public List<MachingsData> MachingsDataList
        {
            get { return machingsDataList; }
            set { machingsDataList = value; }
        }

        /// <summary>
        /// ON/OFF属性の更新メソッド
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="value"></param>
        public void SetMachingsDataValue(int controlId, bool value)
        {
            // Linear search by Control_id. If several rows share an id, only the first one found
            // is updated. An unknown id changes nothing and raises no event.
            foreach (MachingsData machingsData in MachingsDataList)
            {
                if (machingsData.Control_id == controlId)
                {
                    // The state is written before the notification, so listeners that read the row
                    // see the new value. The event is raised even when the new value equals the
                    // old one.
                    machingsData.Onoff_Value = value;

                    // イベント通知         
                    FireDataChangedEvent(controlId);

                    // Stopping at the first match means at most one notification per call.
                    break;
                }
            }
        }

        /// <summary>
        /// ON/OFF属性の取得メソッド
        /// </summary>
        /// <param name="controlId"></param>
        public bool GetMachingsDataValue(int controlId)
        {
            // An id with no matching row reads as OFF, the same result as a row that really is
            // OFF.
            bool value = false;

            // Same first-match rule as SetMachingsDataValue, so duplicate ids always read the
            // earlier row.
            foreach (MachingsData machingsData in MachingsDataList)
            {
                if (machingsData.Control_id == controlId)
                {
                    value = machingsData.Onoff_Value;
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// SignalA一覧データリスト
        /// </summary>
        private List<SIGAData> sigaDataList;
        /// <summary>
        /// This and the following four signal lists are plain references with no default. They stay
        /// null until a caller assigns them, and the getter returns the list instance itself.
        /// </summary>
        public List<SIGAData> SigaDataList
        {
            get { return sigaDataList; }
            set { sigaDataList = value; }
        }

        /// <summary>
        /// SignalB一覧データリスト
        /// </summary>
        private List<SIGBData> sigbDataList;
        public List<SIGBData> SigbDataList
        {
            get { return sigbDataList; }
            set { sigbDataList = value; }
        }

        /// <summary>
        /// SignalP一覧データリスト
        /// </summary>
        private List<SIGPData> sigpDataList;
        public List<SIGPData> SigpDataList
        {
            get { return sigpDataList; }
            set { sigpDataList = value; }
        }

        /// <summary>
        /// SignalI一覧データリスト
        /// </summary>
        private List<SIGIData> sigiDataList;
        public List<SIGIData> SigiDataList
        {
            get { return sigiDataList; }
            set { sigiDataList = value; }
        }

        /// <summary>
        /// SignalO一覧データリスト
        /// </summary>
        private List<SIGOData> sigoDataList;
        public List<SIGOData> SigoDataList
        {
            get { return sigoDataList; }
            set { sigoDataList = value; }
        }

        /// <summary>
        /// SignalC一覧データリスト
        /// </summary>
        private List<SIGCData> sigcDataList;
        public List<SIGCData> SigcDataList
        {
            get { return sigcDataList; }
            set { sigcDataList = value; }
        }
    }

    /// <summary>
    /// 制御品データクラス
    /// </summary>
    public class MachingsData
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MachingsData()
        {
        }

        /// <summary>
        /// ControlID
        /// </summary>
        private int control_id;
        /// <summary>
        /// The key that SetMachingsDataValue and GetMachingsDataValue compare against; no
        /// uniqueness is enforced.
        /// </summary>
        public int Control_id
        {
            get { return control_id; }
            set { control_id = value; }
        }

        /// <summary>
        /// ON色
        /// </summary>
        private int[] on_color = { 0, 255, 255 };
        /// <summary>
        /// Each row gets its own default array. The getter returns that instance, so writing into
        /// it changes this row's colour without going through the setter.
        /// </summary>
        public int[] On_color
        {
            get { return on_color; }
            set { on_color = value; }
        }

        /// <summary>
        /// OFF色
        /// </summary>
        private int[] off_color = { 211, 211, 211 };
        /// <summary>
        /// Same sharing rule as On_color. The setter stores whatever array is passed, of any
        /// length.
        /// </summary>
        public int[] Off_color
        {
            get { return off_color; }
            set { off_color = value; }
        }

        /// <summary>
        /// 割付デバイス番号
        /// </summary>
        private string allocation_device_no = "";
        /// <summary>
        /// The text fields here start as empty strings rather than null, unlike Signal_type.
        /// </summary>
        public string Allocation_device_no
        {
            get { return allocation_device_no; }
            set { allocation_device_no = value; }
        }

        /// <summary>
        /// 読取デジット番号
        /// </summary>
        private string read_digit = "";
        /// <summary>
        /// Kept as text; nothing here checks that it holds digits.
        /// </summary>
        public string Read_digit
        {
            get { return read_digit; }
            set { read_digit = value; }
        }

        /// <summary>
        /// ON/OFFデバイス番号
        /// </summary>
        private string onoff_device_no = "";
        /// <summary>
        /// Stores the text as given, then tries to derive Onoff_int_device_no by dropping the first
        /// character and parsing the rest, so "A25" gives 25. Text of one character, or a remainder
        /// that is not an integer, leaves the integer at its previous value (0 for a new row).
        /// </summary>
        public string Onoff_device_no
        {
            get { return onoff_device_no; }
            set 
            {
                onoff_device_no = value;
                int conver_no;
                // Remove(0, 1) strips exactly one character, so with a two-letter prefix a letter
                // stays in front and the parse fails.
                if (
                       (onoff_device_no.Length > 1)
                    && (int.TryParse(onoff_device_no.Remove(0, 1), out conver_no))
                   )
                {
                    this.onoff_int_device_no = conver_no;
                }
            }
        }

        /// <summary>
        /// ON/OFFデバイス番号int型
        /// </summary>
        private int onoff_int_device_no;
        /// <summary>
        /// The setter writes the integer on its own, so it can hold a value that differs from
        /// Onoff_device_no.
        /// </summary>
        public int Onoff_int_device_no
        {
            get { return onoff_int_device_no; }
            set { onoff_int_device_no = value; }
        }

        /// <summary>
        /// 読取ビットポジション
        /// </summary>
        private int read_bit;
        /// <summary>
        /// Plain int with no range check applied here.
        /// </summary>
        public int Read_bit
        {
            get { return read_bit; }
            set { read_bit = value; }
        }

        /// <summary>
        /// 作動状態
        /// </summary>
        private bool onoff_Value;
        /// <summary>
        /// Written by SetMachingsDataValue and read by GetMachingsDataValue on the owning set.
        /// </summary>
        public bool Onoff_Value
        {
            get { return onoff_Value; }
            set { onoff_Value = value; }
        }

        /// <summary>
        /// 反転フラグ
        /// </summary>
        private byte inversion;
        /// <summary>
        /// Stored as a byte, not a bool; nothing here restricts it to 0 or 1.
        /// </summary>
        public byte Inversion
        {
            get { return inversion; }
            set { inversion = value; }
        }

        /// <summary>
        /// モニタ再取得開始のBigの配列のIndex
        /// </summary>
        private int readBigStartIndex;
        /// <summary>
        /// Plain storage backed by readBigStartIndex; no code shown here reads it.
        /// </summary>
        public int ReadBigSStartIndex
        {
            get { return readBigStartIndex; }
            set { readBigStartIndex = value; }
        }

        /// <summary>
        /// モニタ再取得開始のLittleの配列のIndex
        /// </summary>
        private int readLittleStartIndex;
        public int ReadLittleStartIndex
        {
            get { return readLittleStartIndex; }
            set { readLittleStartIndex = value; }
        }

        /// <summary>
        /// 割り付け番号
        /// </summary>
        private string allocation_no = "";
        public string Allocation_no
        {
            get { return allocation_no; }
            set { allocation_no = value; }
        }

        /// <summary>
        /// Signal種別
        /// </summary>
        private string signal_type;
        /// <summary>
        /// Unlike the other text fields, this one starts null.
        /// </summary>
        public string Signal_type
        {
            get { return signal_type; }
            set { signal_type = value; }
        }

    }

    /// <summary>
    /// SignalA一覧データクラス
    /// </summary>
    public class SIGAData
    {
        /// <summary>
        /// SIGAData, SIGBData, SIGPData, SIGIData, SIGOData and SIGCData share the same four
        /// members; SIGCData adds Condition.
        /// </summary>
        public SIGAData()
        {
        }

        /// <summary>
        /// 割り付け番号
        /// </summary>
        private string no;
        /// <summary>
        /// No starts null while Signal and Caption start as empty strings, so a row with only
        /// Signal set still has a null No.
        /// </summary>
        public string No
        {
            get { return no; }
            set { no = value; }
        }

        /// <summary>
        /// シグナル
        /// </summary>
        private string signal = "";
        public string Signal
        {
            get { return signal; }
            set { signal = value; }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption = "";
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// 反転フラグ
        /// </summary>
        private byte inversion;
        public byte Inversion
        {
            get { return inversion; }
            set { inversion = value; }
        }
    }

    /// <summary>
    /// SignalB一覧データクラス
    /// </summary>
    public class SIGBData
    {
        public SIGBData()
        {
        }

        /// <summary>
        /// 割り付け番号
        /// </summary>
        private string no;
        public string No
        {
            get { return no; }
            set { no = value; }
        }

        /// <summary>
        /// シグナル
        /// </summary>
        private string signal = "";
        public string Signal
        {
            get { return signal; }
            set { signal = value; }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption = "";
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// 反転フラグ
        /// </summary>
        private byte inversion;
        public byte Inversion
        {
            get { return inversion; }
            set { inversion = value; }
        }
    }

    /// <summary>
    /// SignalP一覧データクラス
    /// </summary>
    public class SIGPData
    {
        public SIGPData()
        {
        }

        /// <summary>
        /// 割り付け番号
        /// </summary>
        private string no;
        public string No
        {
            get { return no; }
            set { no = value; }
        }

        /// <summary>
        /// シグナル
        /// </summary>
        private string signal = "";
        public string Signal
        {
            get { return signal; }
            set { signal = value; }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption = "";
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// 反転フラグ
        /// </summary>
        private byte inversion;
        public byte Inversion
        {
            get { return inversion; }
            set { inversion = value; }
        }
    }

    /// <summary>
    /// SignalI一覧データクラス
    /// </summary>
    public class SIGIData
    {
        public SIGIData()
        {
        }

        /// <summary>
        /// 割り付け番号
        /// </summary>
        private string no;
        public string No
        {
            get { return no; }
            set { no = value; }
        }

        /// <summary>
        /// シグナル
        /// </summary>
        private string signal = "";
        public string Signal
        {
            get { return signal; }
            set { signal = value; }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption = "";
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// 反転フラグ
        /// </summary>
        private byte inversion;
        public byte Inversion
        {
            get { return inversion; }
            set { inversion = value; }
        }
    }

    /// <summary>
    /// SignalO一覧データクラス
    /// </summary>
    public class SIGOData
    {
        public SIGOData()
        {
        }

        /// <summary>
        /// 割り付け番号
        /// </summary>
        private string no;
        public string No
        {
            get { return no; }
            set { no = value; }
        }

        /// <summary>
        /// シグナル
        /// </summary>
        private string signal = "";
        public string Signal
        {
            get { return signal; }
            set { signal = value; }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption = "";
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// 反転フラグ
        /// </summary>
        private byte inversion;
        public byte Inversion
        {
            get { return inversion; }
            set { inversion = value; }
        }
    }

    /// <summary>
    /// SignalC一覧データクラス
    /// </summary>
    public class SIGCData
    {
        public SIGCData()
        {
        }

        /// <summary>
        /// 割り付け番号
        /// </summary>
        private string no;
        public string No
        {
            get { return no; }
            set { no = value; }
        }

        /// <summary>
        /// シグナル
        /// </summary>
        private string signal = "";
        public string Signal
        {
            get { return signal; }
            set { signal = value; }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption = "";
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// 反転フラグ
        /// </summary>
        private byte inversion;
        public byte Inversion
        {
            get { return inversion; }
            set { inversion = value; }
        }

        /// <summary>
        /// コンディション
        /// </summary>
        private string condition;
        /// <summary>
        /// Starts null, like No.
        /// </summary>
        public string Condition
        {
            get { return condition; }
            set { condition = value; }
        }
    }

    /// <summary>
    /// アクセス配列格納用クラス
    /// </summary>
    public class AccessArray
    {
        /// <summary>
        /// Both values start at 0 until assigned.
        /// </summary>
        private int device_no;
        private int deviceValue;

        public AccessArray() { }

        public int DeviceNo
        {
            get { return device_no; }
            set { device_no = value; }
        }

        /// <summary>
        /// Nothing here ties DeviceValue to DeviceNo; callers keep them paired.
        /// </summary>
        public int DeviceValue
        {
            get { return deviceValue; }
            set { deviceValue = value; }
        }
    }

    /// <summary>
    /// アクセス配列格納用クラス
    /// </summary>
    public class BigAccessArray
    {
        /// <summary>
        /// The array starts as 28 null references. Slots must be filled with AccessArray instances
        /// before their members are used, and the setter accepts an array of any length in place of
        /// this one.
        /// </summary>
        private AccessArray[] accessArrayList = new AccessArray[28];

        public BigAccessArray() { }

        public AccessArray[] AccessArrayList
        {
            get { return accessArrayList; }
            set { accessArrayList = value; }
        }
    }
}
