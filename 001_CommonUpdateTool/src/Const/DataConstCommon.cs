/*
 * Holds the string constants and enums shared by the command classes. They cover key names and
 * fixed values for the JSON dictionaries sent as command arguments, field names and words looked
 * for in command responses, and language and content identifiers. The ApiType and CmdStep enums
 * are stored by commands as int values and compared against. These strings are matched exactly:
 * for example, res_succeed is searched for in batch output, and key_install_option is written and
 * then read back within the update command. Changing a value therefore changes what every reader
 * of it sees.
 */
namespace CommonUpdateTool.Const
{
    //===========================================================
    // AWS/DyanamoDB 取得データクラス
    //===========================================================
    public static class ConstCloudInfo
    {
        //---------------------------
        // APIにおける項目名
        // ※ UpdateTool内では使用せずUpdateServerAPIとの整合性の為に記載
        //    UpdateToolは api_info.list の内容でテーブル構成決定
        //---------------------------
        public const string dynamo_table_key_key_id = "KeyID";
        public const string dynamo_table_key_first_upload_date_time = "FirstUploadDateTime";
        public const string dynamo_table_key_update_details_common = "UpdateDetails";
        public const string dynamo_table_key_data_version = "DataVersion";
        public const string dynamo_table_value_japanese = "Japanese";
        public const string dynamo_table_value_english = "English";
        //-------------------------
        // 言語種類
        //-------------------------
        public const string selected_language_jp = "ja-JP";
        public const string selected_language_us = "en-US";
        public const string selected_language_cn = "zh-CN";
        public const string selected_language_tw = "zh-TW";
        public const string selected_language_kr = "ko-KR";
    }

    //===========================================================
    // UpdateServerAPI 使用時定数
    // ※UpdateTool はサーバ利用がない為該当項目暫定不要
    //===========================================================
    public static class ConstCmdInfo
    {
        //----------------------
        // APIコマンド共通
        //----------------------
        public enum ApiType
        {
            /// <summary>
            /// Only begin and check_appid have explicit values; the rest count up from 1. So
            /// check_update_tool_auto is 2, replace_update_tool is 4, run_setup is 10 and end is
            /// 11. Inserting a member shifts every later number, including the run_setup value that
            /// CmdType is compared with.
            /// </summary>
            begin = 0,
            check_appid = 1,
            check_update_tool_auto,
            check_update_tool_manual,
            replace_update_tool,
            check_update_list,
            get_update_list,
            get_update_details,
            get_content,
            set_content,
            run_setup,
            end,
        }
        /// <summary>
        /// Commands keep their step as an int and compare it through casts, so step1 is 1 and error
        /// is 6. Both commands do their work at step1 and mark it started by moving to step2.
        /// </summary>
        public enum CmdStep
        {
            begin = 0,
            step1 = 1,
            step2 = 2,
            step3 = 3,
            step4 = 4,
            step5 = 5,
            error = 6,
            end = 7,
        }
        //---------------------------
        // APIにおける項目名
        // ※ UpdateTool内では使用せずUpdateServerAPIとの整合性の為に記載
        //    UpdateToolは api_info.list の内容でテーブル構成決定
        //---------------------------
        public const string key_api = "api";
        /// <summary>
        /// Keys of the command dictionaries. key_app_current_file_path and key_app_version also
        /// index MainForm.ArgData, where the update command reads the app file path and writes the
        /// version read from that file.
        /// </summary>
        public const string key_id = "id";
        public const string key_language = "language";
        public const string key_app_type = "app_type";
        public const string key_app_version = "app_version";
        public const string key_app_current_file_path = "app_current_file_path";
        public const string key_content_type = "content_type";
        public const string key_content_app_type = "content_app_type";
        public const string key_content_version = "content_version";
        public const string key_update_method = "update_method";
        public const string key_update_data_type = "update_data_type";
        public const string key_access_level = "access_level";
        public const string key_series = "series";
        public const string key_file_name = "file_name";
        public const string key_folder_path = "folder_path";
        public const string key_install_option = "install_option";
        public const string key_pipe_handle = "pipe_handle";
        //---------------------------
        // API | api の値
        //---------------------------
        public const string api_check_appid = "check_appid";
        /// <summary>
        /// Values for the api key; replace_update_tool is the value the replace command sends.
        /// </summary>
        public const string api_get_content = "get_content";
        public const string api_set_content = "set_content";
        public const string api_check_update_list = "check_update_list";
        public const string api_show_update_list = "show_update_list";
        public const string api_get_update_list = "get_update_list";
        public const string api_get_update_details = "get_update_details";
        public const string api_replace_update_tool = "replace_update_tool";
        //---------------------------
        // API | content_type の値
        //---------------------------
        public const string content_update_data = "UpdateData";
        public const string content_log_data = "LogData";
        //---------------------------
        // API | update_method の値
        //---------------------------
        public const string update_method_updatetool = "UpdateTool";
        public const string update_method_new_setup = "NewSetup";
        public const string update_method_resources = "Resources";
        public const string update_method_old_setup = "OldSetup";
        //---------------------------
        // API | update_data_type の値
        //---------------------------
        public const string update_data_setup = "Setup";
        public const string update_data_software = "Software";
        public const string update_data_help = "Help";
        /// <summary>
        /// Each help type is Help_ followed by a culture name matching the selected_language
        /// constants, for example Help_ja-JP for ja-JP.
        /// </summary>
        public const string update_data_help_ja_jp = "Help_ja-JP";
        public const string update_data_help_en_us = "Help_en-US";
        public const string update_data_help_zh_cn = "Help_zh-CN";
        public const string update_data_help_zh_tw = "Help_zh-TW";
        public const string update_data_help_ko_kr = "Help_ko-KR";
        public const string update_data_motor_info = "MotorInfo";
        //---------------------------
        // API | ユーザーレベルの値
        //---------------------------
        public const string access_user = "user";
        public const string access_internal = "internal";
        //---------------------------
        // API | ツールタイプの値
        //---------------------------
        public const string app_type_des = "DES";
        public const string app_type_ape = "APE";
        public const string app_type_access_tool = "AccessTool";
        public const string app_type_upload_tool = "UploadTool";
        public const string app_type_update_tool = "UpdateTool";
        //---------------------------
        // レスポンスにおける項目名
        //---------------------------
        public const string common_value_true = "true";
        public const string common_value_false = "false";
        public const string res_result = "result";
        /// <summary>
        /// Field names in a response dictionary. response_code and detail are read on failure to
        /// build the error message.
        /// </summary>
        public const string res_code = "response_code";
        public const string res_detail = "detail";
        public const string res_date_time = "date_time";
        public const string res_status = "status";
        public const string res_remove_code = "remove_code";
        public const string res_repeated_error = "repeated_error";
        public const string res_cert_code = "cert_code";
        public const string res_data_number = "data_number";
        public const string res_update_available = "update_available";
        public const string res_file_size = "file_size";
        /// <summary>
        /// Unlike the other field names, this value includes its trailing colon.
        /// </summary>
        public const string res_progress_value = "progress_value:";
        /// <summary>
        /// The replace command counts a run as successful only when this word appears in its
        /// output.
        /// </summary>
        public const string res_succeed = "succeed";
        public const string res_fail = "fail";
        public const string res_status_id_none_db = "id_none_db";
        public const string res_status_id_none_reg = "id_none_reg";
        public const string res_status_id_limit = "id_limit";
        /// <summary>
        /// The angle brackets are part of this value.
        /// </summary>
        public const string res_end_code = "<END>";

        public const string app_id = "00000000-0000-0000-0000-000000000000";
    }
}
