/*
 * Holds the state of one item on a status screen for data binding: label and caption text, device
 * numbers parsed from a '|'-separated string, per-device value and index arrays, unit and
 * precision references, and display settings. Most setters store the value and then call
 * FirePropertyChanged with a name string. AdditionalUnit, Ref_candidate_unit_spos,
 * Ref_candidate_precision, Ref_candidate_precision_spos, ItemShowFlg and NoShowType store their
 * values without notifying. The Device_no and Long_device_no setters replace their companion
 * arrays with new zero-filled arrays sized to match, so the index arrays should be filled after
 * those setters run. CreateRef_unit_value (or the Ref_unit_value setter) has to give
 * ref_unit_value an array before SetRef_unit_value runs, because that method reads its length.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// Method Name: StatusViewItem.cs
    /// Method OverView Description : ステータス画面の項目情報を持ちます。
    /// </summary>
    public class StatusViewItem : INotifyPropertyChanged
    {
        /// <summary>
        /// ステータス画面にあるラベルなど
        /// </summary>
        private string label;

        /// <summary>
        /// ステータス画面にあるラベルなど
        /// </summary>
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;

                // The notification carries the lowercase field name "label", not the property name
                // "Label", so a listener has to compare against that exact string; most setters
                // below follow the same pattern.
                FirePropertyChanged("label");   // フィールドに値がセットされたタイミングで発行
            }
        }

        /// <summary>
        /// デバイス番号
        /// </summary>
        private string device_no;

        /// <summary>
        /// デバイス番号
        /// </summary>
        public string Device_no
        {
            get { return device_no; }
            // Besides storing the raw string, this setter rebuilds device_int_no and resets three
            // companion arrays to the same length. A null or empty value skips all of that and
            // leaves the previous arrays in place.
            set
            {
                device_no = value;

                //int化したデバイス番号を作成してフィールドにセットする
                if (!string.IsNullOrEmpty(value))
                {
                    // Each '|'-separated piece is one device, so the piece count fixes the length
                    // of every array built below.
                    string[] device = value.Split('|');
                    // A fresh array is allocated on every set, so any entry that fails to parse
                    // stays 0 instead of keeping an older number.
                    device_int_no = new int[device.Length];

                    for (int i = 0; i < device.Length; i++)
                    {
                        int tmp_int;

                        // Remove(0, 1) drops the first character of each piece and parses the
                        // rest: "D100|D200" gives [100, 200]. An empty piece, as in "D100||D5", is
                        // skipped and gives [100, 0, 5]. A one-character piece such as "D" becomes
                        // "" and fails TryParse, so it is also left at 0.
                        if (
                            !string.IsNullOrEmpty(device[i]) &&
                            int.TryParse(device[i].Remove(0, 1), out tmp_int))
                        {
                            device_int_no[i] = tmp_int;
                        }
                    }


                    // The received values and both index arrays are rebuilt zero-filled at the new
                    // device count, so anything written into them before this set is discarded.
                    device_access_value = new int[device.Length];

                    device_D_Val_Index = new int[device.Length];
                    packet_D_Index = new int[device.Length];
                }

                FirePropertyChanged("device_no");   // フィールドに値がセットされたタイミングで発行
            }
        }

        /// <summary>
        /// デバイス番号
        /// </summary>
        private int[] device_int_no;

        /// <summary>
        /// デバイス番号
        /// </summary>
        public int[] Device_int_no
        {
            get
            {
                return device_int_no;
            }
            set
            {
                device_int_no = value;

                FirePropertyChanged("device_int_no");
            }
        }

        /// <summary>
        /// デバイス数
        /// </summary>
        private int[] device_size;

        /// <summary>
        /// デバイス数
        /// </summary>
        public int[] Device_size
        {
            get
            {
                return device_size;
            }
            set
            {
                device_size = value;

                FirePropertyChanged("device_size");
            }
        }

        /// <summary>
        /// デバイスアクセス値（今回受信値）
        /// </summary>
        private int[] device_access_value;

        /// <summary>
        /// デバイスアクセス値（今回受信値）
        /// </summary>
        public int[] Device_access_value
        {
            get
            {
                return device_access_value;
            }
            set
            {
                device_access_value = value;

                FirePropertyChanged("device_access_value");
            }
        }

        /// <summary>
        /// ロングデバイス番号
        /// </summary>
        private int[] long_device_no;

        /// <summary>
        /// ロングデバイス番号
        /// </summary>
        public int[] Long_device_no
        {
            get
            {
                return long_device_no;
            }
            set
            {
                long_device_no = value;

                // value must not be null, since its Length sizes the two long index arrays, which
                // are rebuilt zero-filled here on every set.
                long_device_D_Val_Index = new int[value.Length];
                long_packet_D_Index = new int[value.Length];

                FirePropertyChanged("long_device_no");
            }
        }

        /// <summary>
        /// ロングデータ数
        /// </summary>
        private int long_data_num;

        /// <summary>
        /// ロングデータ数
        /// </summary>
        public int Long_data_num
        {
            get
            {
                return long_data_num;
            }
            set
            {
                long_data_num = value;

                FirePropertyChanged("long_data_num");
            }
        }

        private string tempUnit = "";

        public string TempUnit
        {
            get { return tempUnit; }
            // The unit field is overwritten directly, bypassing the Unit setter, so only
            // "tempUnit" is raised and no "unit" notification is sent.
            set { tempUnit = value; unit = tempUnit; FirePropertyChanged("tempUnit"); }
        }

        private string additionalUnit = "";

        public string AdditionalUnit
        {
            get { return additionalUnit; }
            // Stored without raising PropertyChanged, so bound views are not told when it changes.
            set { additionalUnit = value; }
        }

        /// <summary>
        /// 単位
        /// </summary>
        private string unit;

        /// <summary>
        /// 単位
        /// </summary>
        public string Unit
        {
            get { return unit; }
            set
            {
                unit = value;

                FirePropertyChanged("unit");
            }
        }

        /// <summary>
        /// 単位参照先情報
        /// </summary>
        private string ref_unit = "";

        /// <summary>
        /// 単位参照先情報
        /// </summary>
        public string Ref_unit
        {
            get { return ref_unit; }
            set
            {
                ref_unit = value;

                FirePropertyChanged("ref_unit");
            }
        }

        /// <summary>
        /// 単位参照候補
        /// </summary>
        private string ref_candidate_unit = "";

        /// <summary>
        /// 単位参照候補
        /// </summary>
        public string Ref_candidate_unit
        {
            get { return ref_candidate_unit; }
            set
            {
                ref_candidate_unit = value;

                FirePropertyChanged("ref_candidate_unit");
            }
        }

        /// <summary>
        /// 単位参照候補のdevice_int_noにおける左からの位置
        /// </summary>
        private string ref_candidate_unit_spos = "0";

        /// <summary>
        /// 単位参照候補の左からの位置
        /// </summary>
        public string Ref_candidate_unit_spos
        {
            get { return ref_candidate_unit_spos; }
            // Kept as a string (default "0") and stored silently; nothing in this class parses or
            // checks it.
            set { ref_candidate_unit_spos = value; }
        }

        /// <summary>
        /// 単位参照先情報
        /// </summary>
        private int[] ref_unit_value;

        /// <summary>
        /// 単位参照先情報
        /// </summary>
        public int[] Ref_unit_value
        {
            get { return ref_unit_value; }
            set
            {
                ref_unit_value = value;

                FirePropertyChanged("ref_unit_value");
            }
        }

        /// <summary>
        /// 値は使わずに、配列だけ作る時に使います
        /// （CT107）
        /// </summary>
        public void CreateRef_unit_value(string value)
        {
            // Only sizes the array, one slot per '|'-separated piece, leaving every slot 0:
            // "a|b|c" gives a new int[3]. A null or empty value leaves ref_unit_value unchanged,
            // and no notification is raised.
            if (!string.IsNullOrEmpty(value))
            {
                string[] targetValue = value.Split('|');
                ref_unit_value = new int[targetValue.Length];
            }
        }

        /// <summary>
        /// 単位参照先情報のこのメソッドに保持されている情報をフィールドにセットする
        /// </summary>
        public bool SetRef_unit_value(string value)
        {
            // The return value reports whether the whole string was written. The array has to
            // exist first, from CreateRef_unit_value or the Ref_unit_value setter, because both
            // branches read its Length. Slots are updated in place and no PropertyChanged is
            // raised.
            bool result = false;
            // An empty or null value clears every existing slot to 0 and counts as success.
            if (string.IsNullOrEmpty(value))
            {
                //values変数がもし空文字だった場合には値を0で初期化する
                for (int i = 0; i < this.ref_unit_value.Length; i++)
                {
                    this.ref_unit_value[i] = 0;
                }

                result = true;
            }
            else
            {
                // With an array of length 3, "5|7" writes slots 0 and 1 and returns true; slot 2
                // keeps whatever it held before.
                string[] targetValue = value.Split('|');

                // More pieces than slots is rejected outright and nothing is written, so "1|2|3|4"
                // against a length-3 array returns false with the array untouched.
                if (targetValue.Length <= ref_unit_value.Length)
                {

                    for (int i = 0; i < targetValue.Length; i++)
                    {
                        int tmp_value;

                        // Pieces are written left to right as they parse. With a length-3 array
                        // holding [0, 0, 0], "5|x|9" sets slot 0 to 5, stops at "x" and returns
                        // false, so slot 0 stays changed.
                        if (int.TryParse(targetValue[i], out tmp_value))
                        {
                            ref_unit_value[i] = tmp_value;
                            result = true;
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                    }
                }
                else
                {
                    // Reached only when the piece count exceeds the array length.
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 精度情報
        /// </summary>
        private double precision;

        /// <summary>
        /// 精度情報
        /// </summary>
        public double Precision
        {
            get
            {
                return precision;
            }
            set
            {
                precision = value;

                FirePropertyChanged("precision");
            }
        }

        private string ref_precision = "";

        public string Ref_precision
        {
            get { return ref_precision; }
            set
            {
                ref_precision = value;

                FirePropertyChanged("ref_precision");
            }
        }

        /// <summary>
        /// 精度情報参照候補
        /// </summary>
        private string ref_candidate_precision = "";
        /// <summary>
        /// 精度情報参照候補
        /// </summary>

        public string Ref_candidate_precision
        {
            get { return ref_candidate_precision; }
            set
            {
                ref_candidate_precision = value;
            }
        }

        /// <summary>
        /// 精度情報参照候補のdevice_int_noにおける左からの位置
        /// </summary>
        private string ref_candidate_precision_spos = "0";

        /// <summary>
        /// 精度情報参照候補の左からの位置
        /// </summary>
        public string Ref_candidate_precision_spos
        {
            get { return ref_candidate_precision_spos; }

            set { ref_candidate_precision_spos = value; }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption;

        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value;

                FirePropertyChanged("caption");
            }
        }

        /// <summary>
        /// 表示データタイプ
        /// </summary>
        private int show_type;

        /// <summary>
        /// 表示データタイプ
        /// </summary>
        public int Show_type
        {
            get
            {
                return show_type;
            }
            set
            {
                show_type = value;

                FirePropertyChanged("show_type");
            }
        }

        /// <summary>
        /// 定数表示する場合の表示文字列
        /// </summary>
        private string fix_string = "";

        /// <summary>
        /// 定数表示する場合の表示文字列
        /// </summary>
        public string Fix_string
        {
            get
            {
                return fix_string;
            }
            set
            {
                fix_string = value;

                FirePropertyChanged("fix_string");
            }
        }

        /// <summary>
        /// 文字選択対象のデバイス値
        /// </summary>
        private string device_select_value = "";

        /// <summary>
        /// 文字選択対象のデバイス値
        /// </summary>
        public string Device_select_value
        {
            get { return device_select_value; }
            set { device_select_value = value; FirePropertyChanged("device_select_value"); }
        }

        /// <summary>
        /// デバイス値に対応するキャプション
        /// </summary>
        private string candidate_select_caption = "";

        /// <summary>
        /// デバイス値に対応するキャプション
        /// </summary>
        public string Candidate_select_caption
        {
            get { return candidate_select_caption; }
            set { candidate_select_caption = value; FirePropertyChanged("candidate_select_caption"); }
        }

        /// <summary>
        /// デバイス値に対応する単位
        /// </summary>
        private string candidate_select_unit = "";

        /// <summary>
        /// デバイス値に対応する単位
        /// </summary>
        public string Candidate_select_unit
        {
            get { return candidate_select_unit; }
            set { candidate_select_unit = value; FirePropertyChanged("candidate_select_unit"); }
        }

        /// <summary>
        /// 表示属性
        /// </summary>
        private byte disp_attribute;

        /// <summary>
        /// 表示属性
        /// </summary>
        public byte Disp_attribute
        {
            get
            {
                return disp_attribute;
            }
            set
            {
                disp_attribute = value;

                FirePropertyChanged("disp_attribute");
            }
        }

        /// <summary>
        /// 変換データ
        /// </summary>
        private string candidate = "";

        /// <summary>
        /// 変換データ
        /// </summary>
        public string Candidate
        {
            get
            {
                return candidate;
            }
            set
            {
                candidate = value;

                FirePropertyChanged("candidate");
            }
        }

        /// <summary>
        /// 履歴もしくは基礎No
        /// </summary>
        private string no = "";

        /// <summary>
        /// 履歴もしくは基礎No
        /// </summary>
        public string No
        {
            get
            {
                return no;
            }
            set
            {
                no = value;

                FirePropertyChanged("no");
            }
        }
        /// <summary>
        /// アラーム番号
        /// </summary>
        private int alarmNo_;

        /// <summary>
        /// アラーム番号
        /// </summary>
        public int AlarmNo
        {
            get
            {
                return alarmNo_;
            }
            set
            {
                alarmNo_ = value;

                // This setter raises the notification under the property name "AlarmNo", unlike
                // the others, which pass the lowercase field name.
                FirePropertyChanged("AlarmNo");
            }
        }
        #region インデックスフィールド

        /// <summary>
        /// パケットのインデックスフィールド
        /// </summary>
        private int[] packet_D_Index;

        /// <summary>
        /// パケットのインデックスフィールド
        /// </summary>
        public int[] Packet_D_Index
        {
            get { return packet_D_Index; }

            set { packet_D_Index = value; FirePropertyChanged("packet_D_Index"); }
        }

        /// <summary>
        /// データフィールドのデータへのインデックスフィールド
        /// </summary>
        private int[] device_D_Val_Index;

        /// <summary>
        /// データフィールドのデータへのインデックスフィールド
        /// </summary>
        public int[] Device_D_Val_Index
        {
            get { return device_D_Val_Index; }
            set { device_D_Val_Index = value; FirePropertyChanged("device_D_Val_Index"); }
        }

        /// <summary>
        /// パケットの単位/精度参照デバイス番号へのインデックスフィールド
        /// </summary>
        private int[] packet_R_Index;

        /// <summary>
        /// パケットの単位/精度参照デバイス番号へのインデックスフィールド
        /// </summary>
        public int[] Packet_R_Index
        {
            get { return packet_R_Index; }

            set
            {
                if (ref_unit != "" || ref_precision != "")
                {
                    if (ref_unit != "" && ref_precision != "")
                    {
                        packet_R_Index = new int[2];
                    }
                    else
                    {
                        packet_R_Index = new int[1];
                    }
                }
                packet_R_Index = value; FirePropertyChanged("packet_R_Index");
            }
        }

        /// <summary>
        /// データフィールドのデータの単位/精度参照デバイス番号へのインデックスフィールド
        /// </summary>
        private int[] device_R_Val_Index;

        /// <summary>
        /// データフィールドのデータの単位/精度参照デバイス番号へのインデックスフィールド
        /// </summary>
        public int[] Device_R_Val_Index
        {
            get { return device_R_Val_Index; }

            set
            {
                if (ref_unit != "" || ref_precision != "")
                {
                    if (ref_unit != "" && ref_precision != "")
                    {
                        device_R_Val_Index = new int[2];
                    }
                    else
                    {
                        device_R_Val_Index = new int[1];
                    }
                }
                device_R_Val_Index = value; FirePropertyChanged("device_R_Val_Index");
            }
        }

        /// <summary>
        /// パケットのロングデバイスのインデックスフィールド
        /// </summary>
        private int[] long_packet_D_Index;

        /// <summary>
        /// パケットのロングデバイスのインデックスフィールド
        /// </summary>
        public int[] Long_packet_D_Index
        {
            get { return long_packet_D_Index; }

            set { long_packet_D_Index = value; FirePropertyChanged("long_packet_D_Index"); }
        }

        /// <summary>
        /// データフィールドのロングデータへのインデックスフィールド
        /// </summary>
        private int[] long_device_D_Val_Index;

        /// <summary>
        /// データフィールドのロングデータへのインデックスフィールド
        /// </summary>
        public int[] Long_device_D_Val_Index
        {
            get { return long_device_D_Val_Index; }
            set { long_device_D_Val_Index = value; FirePropertyChanged("long_device_D_Val_Index"); }
        }
        #endregion

        /// <summary>
        /// 画面上で表示するかどうかの判断に使用する。 (CT086)
        /// ０：表示しない
        /// ０以外：他の処理で設定された値（変更はしない）
        /// </summary>
        private int itemShowFlg = 1;

        /// <summary>
        /// 画面上で表示するかどうかの判断に使用する。 (CT086)
        /// ０：表示しない
        /// ０以外：他の処理で設定された値（変更はしない）
        /// </summary>
        public int ItemShowFlg
        {
            // Starts at 1, and only 0 means hidden. Changes are not announced through
            // PropertyChanged, so a bound view is not refreshed when it changes.
            get { return itemShowFlg; }
            set { itemShowFlg = value; }
        }

        private int noShowType;

        public int NoShowType
        {
            get { return noShowType; }
            // Stored silently, with no PropertyChanged notification.
            set { noShowType = value; }
        }

        /// <summary>
        /// INotifyPropertyChangedイベントのハンドラ
        /// </summary>
        /// <remarks>
        /// ここでフィールドへの値がセットされた時に発行される「イベント」を
        /// 受け取るハンドラ生成を行う。XAMLから参照されている。
        /// </remarks>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChangedイベントを発行する
        /// </summary>
        /// <param name="info">フィールド名称の文字列</param>
        private void FirePropertyChanged(string info)
        {
            // Handlers are invoked only when at least one is attached, with this item as sender
            // and the given name string as the property name.
            if (PropertyChanged != null)
            {
                // XAMLから参照されているハンドラに発行
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
