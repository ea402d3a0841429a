/*
 * Holds self-diagnosis screen data: a switch box device number and value, three lists of
 * SelfDialogItem entries for warning, maker and stop diagnoses, and four three-number color
 * settings for warning backgrounds and text. Each SelfDialogItem describes one diagnosis with its
 * input, reference and output device numbers and sizes, display settings, candidates and buttons.
 * Assigning Display_attribute decodes bit flags into Is_Show, Is_Warning, Is_Input_Code and
 * Is_EEPROM, which can also be set directly afterwards. None of the properties raises a change
 * event.
 */
using System.Collections.Generic;
using ZalroRo.Common.Data;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 機種別設定DataSet
    /// </summary>
    public class SelfDiagDataSet : DataSet
    {
        /// <summary>
        /// スイッチボックスのデバイスNo
        /// </summary>
        private string switch_device_no;
        /// <summary>
        /// Both switch box fields are plain storage; Switch_device_value starts at 0.
        /// </summary>
        public string Switch_device_no
        {
            get { return switch_device_no; }
            set { switch_device_no = value; }
        }

        /// <summary>
        /// スイッチボックスのデバイス機器値
        /// </summary>
        private int switch_device_value;
        public int Switch_device_value
        {
            get { return switch_device_value; }
            set { switch_device_value = value; }
        }

        /// <summary>
        /// 自己診断警報情報リスト
        /// </summary>
        private List<SelfDialogItem> selfDialogItemList;

        /// <summary>
        /// 自己診断（メーカ）情報リスト
        /// </summary>
        private List<SelfDialogItem> self_maker_DialogItemList;

        /// <summary>
        /// 自己診断（停止）情報リスト
        /// </summary>
        private List<SelfDialogItem> self_stop_DialogItemList;

        /// <summary>
        /// 自己診断警報色情報：背景情報
        /// </summary>
        private int[] diagWarning_back_color = { 102, 255, 255 };
        /// <summary>
        /// Each default color is three numbers from 0 to 255. The setter stores any array of any
        /// length, and the getter returns the stored array itself, so changing its elements changes
        /// the data set's colors.
        /// </summary>
        public int[] DiagWarning_back_color
        {
            get { return diagWarning_back_color; }
            set
            {

                diagWarning_back_color = value;
            }
        }

        /// <summary>
        /// 自己診断警報色情報：テキスト情報
        /// </summary>
        private int[] diagWarning_text_color = { 255, 0, 0 };
        /// <summary>
        /// Defaults to 255, 0, 0, the same numbers as the maker background default.
        /// </summary>
        public int[] DiagWarning_text_color
        {
            get { return diagWarning_text_color; }
            set
            {

                diagWarning_text_color = value;
            }
        }

        /// <summary>
        /// 自己診断警報色情報(メーカー)：背景情報
        /// </summary>
        private int[] diagWarning_maker_back_color = { 255, 0, 0 };
        public int[] DiagWarning_maker_back_color
        {
            get { return diagWarning_maker_back_color; }
            set
            {
                diagWarning_maker_back_color = value;
            }
        }

        /// <summary>
        /// 自己診断警報色情報(メーカー)：テキスト情報
        /// </summary>
        private int[] diagWarning_maker_text_color = { 255, 255, 0 };
        public int[] DiagWarning_maker_text_color
        {
            get { return diagWarning_maker_text_color; }
            set
            {
                diagWarning_maker_text_color = value;
            }
        }

        /// <summary>
        /// The three diagnosis lists are never created here and stay null until assigned.
        /// </summary>
        public List<SelfDialogItem> SelfDialogItemList
        {
            get { return this.selfDialogItemList; }
            set { this.selfDialogItemList = value; }
        }

        public List<SelfDialogItem> Self_maker_DialogItemList
        {
            get { return this.self_maker_DialogItemList; }
            set { this.self_maker_DialogItemList = value; }
        }

        public List<SelfDialogItem> Self_stop_DialogItemList
        {
            get { return this.self_stop_DialogItemList; }
            set { this.self_stop_DialogItemList = value; }
        }
    }

    /// <summary>
    /// One diagnosis entry. Several string fields start as empty strings, while the diagnosis
    /// numbers, input and output device fields, caption and Button_signal_no start null.
    /// </summary>
    public class SelfDialogItem
    {
        private string self_diagnosis_no;
        public string Self_diagnosis_no
        {
            get { return self_diagnosis_no; }
            set { self_diagnosis_no = value; }
        }

        /// <summary>
        /// The numeric code and the string Setting_password_code are independent fields; setting
        /// one does not change the other.
        /// </summary>
        private int password_code;
        public int Password_code
        {
            get { return password_code; }
            set { password_code = value; }
        }

        private string setting_password_code = "";
        public string Setting_password_code
        {
            get { return setting_password_code; }
            set { setting_password_code = value; }
        }

        private string input_device_no;
        public string Input_device_no
        {
            get { return input_device_no; }
            set { input_device_no = value; }
        }

        private string input_device_size;
        public string Input_device_size
        {
            get { return input_device_size; }
            set { input_device_size = value; }
        }

        /// <summary>
        /// Start_no and End_no are stored as given; nothing here checks that Start_no is not
        /// greater than End_no.
        /// </summary>
        private int start_no;
        public int Start_no
        {
            get { return start_no; }
            set { start_no = value; }
        }

        private int end_no;
        public int End_no
        {
            get { return end_no; }
            set { end_no = value; }
        }

        private string label = "";
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        private string ref_device_no = "";
        public string Ref_device_no
        {
            get { return ref_device_no; }
            set { ref_device_no = value; }
        }

        private string ref_device_size = "";
        public string Ref_device_size
        {
            get { return ref_device_size; }
            set { ref_device_size = value; }
        }

        private string output_device_no;
        public string Output_device_no
        {
            get { return output_device_no; }
            set { output_device_no = value; }
        }

        private string output_device_size;
        public string Output_device_size
        {
            get { return output_device_size; }
            set { output_device_size = value; }
        }

        private string show_type = "";
        public string Show_type
        {
            get { return show_type; }
            set { show_type = value; }
        }

        /// <summary>
        /// Starts at 0 and is stored without any conversion by Precision or Unit.
        /// </summary>
        private int device_value;
        public int Device_Value
        {
            get { return device_value; }
            set { device_value = value; }
        }

        private string unit = "";
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        /// <summary>
        /// Defaults to 1 rather than 0.
        /// </summary>
        private double precision = 1;
        public double Precision
        {
            get { return precision; }
            set { precision = value; }
        }

        private string caption;
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// Button_name_candidate and Candidate start empty rather than null.
        /// </summary>
        private string button_name_candidate = "";
        public string Button_name_candidate
        {
            get { return button_name_candidate; }
            set { button_name_candidate = value; }
        }

        /// <summary>
        /// Null until assigned; no length is checked.
        /// </summary>
        private int[] button_signal_no;
        public int[] Button_signal_no
        {
            get { return button_signal_no; }
            set { button_signal_no = value; }
        }

        private string candidate = "";
        public string Candidate
        {
            get { return candidate; }
            set { candidate = value; }
        }

        private int display_attribute;

        public int Display_attribute
        {
            get { return display_attribute; }
            set
            {
                // The raw value is kept as given and then decoded into the flag fields by
                // SetAttriFlg.
                display_attribute = value;
                SetAttriFlg(value);
            }
        }

        /// <summary>
        /// Bit 64 (0x40) is decoded both ways: set hides the entry, clear shows it. Bits 128, 256
        /// and 512 only ever turn their flags on, so a later value without them leaves earlier true
        /// flags in place. For example, 192 (64 + 128) gives Is_Show false and Is_Warning true;
        /// assigning 0 afterwards gives Is_Show true while Is_Warning stays true.
        /// </summary>
        private void SetAttriFlg(int value)
        {

            if ((value & 64) != 0)
            {
                is_Show = false;
            }
            else
            {
                is_Show = true;
            }

            if ((value & 128) != 0)
            {
                is_Warning = true;
            }
            if ((value & 256) != 0)
            {
                is_Input_Code = true;
            }
            if ((value & 512) != 0)
            {
                is_EEPROM = true;
            }
        }

        /// <summary>
        /// Starts true, matching the decoding of an attribute without bit 64, so an entry whose
        /// attribute is never assigned is shown.
        /// </summary>
        private bool is_Show = true;
        public bool Is_Show
        {
            get { return is_Show; }
            set { is_Show = value; }
        }

        /// <summary>
        /// Starts false and, through Display_attribute, is only ever set to true; the same holds
        /// for Is_Input_Code and Is_EEPROM.
        /// </summary>
        private bool is_Warning;
        public bool Is_Warning
        {
            get { return is_Warning; }
            set { is_Warning = value; }
        }

        private bool is_Input_Code;
        public bool Is_Input_Code
        {
            get { return is_Input_Code; }
            set { is_Input_Code = value; }
        }

        private bool is_EEPROM;
        public bool Is_EEPROM
        {
            get { return is_EEPROM; }
            set { is_EEPROM = value; }
        }

        private string self_stop_diagnosis_no;

        public string Self_stop_diagnosis_no { get => self_stop_diagnosis_no; set => self_stop_diagnosis_no = value; }
    }
}
