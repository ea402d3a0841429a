/*
 * Defines string constants and two enums that bound and classify commands. CommandExecBase casts
 * ApiType and CmdStep to int and accepts a CmdType or CmdStep only when it lies strictly between
 * the begin and end members. InitCommandData then picks the process timeout from the ApiType
 * value. The string constants are plain values with no logic of their own.
 */
namespace ZalroRo.Common.Command.Const
{
    /// <summary>
    /// access to cloud upload info
    /// </summary>
    public static class ConstCmdInfo
    {
        #region define string 

        public const string key_api = @"api";
        public const string key_run_mode = @"run_mode";
        public const string key_id = @"id";
        public const string key_mail_address = @"mail_address";
        public const string key_language = @"language";
        public const string key_pc_device_name = @"pc_device_name";
        public const string key_os_edition = @"os_edition";
        public const string key_os_locale = @"os_locale";
        public const string key_os_version = @"os_version";
        public const string key_date_time = @"date_time";
        public const string key_cert_code = @"cert_code";
        public const string key_flag = @"flag";
        public const string key_remove_code = @"remove_code";
        public const string key_content_type = @"content_type";
        public const string key_access_level = @"access_level";
        public const string key_app_type = @"app_type";
        public const string key_app_version = @"app_version";
        public const string key_app_current_file_path = @"app_current_file_path";
        public const string key_series = @"series";
        public const string key_motor_type = @"motor_type";
        public const string key_motor_serial = @"motor_serial";
        public const string key_file_path = @"file_path";
        public const string key_folder_path = @"folder_path";
        public const string key_comment = @"comment";
        public const string key_overwrite = @"overwrite";

        public const string key_dynamo_table_name = @"dynamo_table_name";
        public const string key_pipe_handle = @"pipe_handle";

        public const string api_get_date_time = @"get_date_time";
        public const string api_check_appid = @"check_appid";
        public const string api_check_guid = @"check_guid";
        public const string api_get_cert_code = @"get_cert_code";
        public const string api_check_cert_code = @"check_cert_code";
        public const string api_check_update_list = @"check_update_list";
        public const string api_show_update_list = @"show_update_list";
        public const string api_get_update_list = @"get_update_list";
        public const string api_set_collect_agree_info = @"set_collect_agree_info";
        public const string content_log_data = @"LogData";
        public const string access_user = @"user";
        public const string access_internal = @"internal";

        public const string app_type_des = @"DES";

        public const string common_value_true = @"true";
        public const string common_value_false = @"false";

        public const string res_result = @"result";
        public const string res_code = @"response_code";
        public const string res_detail = @"detail";
        public const string res_remove_code = @"remove_code";
        public const string res_cert_code = @"cert_code";
        public const string res_update_available = @"update_available";
        public const string res_succeed = @"succeed";
        public const string res_fail = @"fail";
        public const string res_end_code = "<END>";
        public const string app_id = "<APP_ID>";

        /// <summary>
        ///CmdType change type per time
        /// </summary>
        public enum ApiType
        {
            /// <summary>
            /// begin (0) and end (12) are sentinels, so a CmdType of 0 or 12 gets the "Undefined
            /// API" warning in SetCommandData; a new API must go between them, and inserting one
            /// shifts the integer value of every later member.
            /// </summary>
            begin,
            get_date_time,
            check_appid,
            /// <summary>
            /// check_guid, get_cert_code and check_cert_code fall to the default case in
            /// InitCommandData and get the 30-second timeout.
            /// </summary>
            check_guid,
            get_cert_code,
            check_cert_code,
            /// <summary>
            /// get_content and set_content get the 30-minute timeout.
            /// </summary>
            get_content,
            set_content,
            check_update_list,
            /// <summary>
            /// show_update_list and get_update_list get a timeout of -1, which ExecuteCommand
            /// treats as waiting for exit with no limit.
            /// </summary>
            show_update_list,
            get_update_list,
            set_collect_agree_info,
            end
        }

        /// <summary>
        ///CmdStep change times per API
        /// </summary>
        public enum CmdStep
        {
            /// <summary>
            /// begin (0) and end (6) bound the valid steps, so only step1 to step5 (1 to 5) run;
            /// any other value makes SetCommandData return silently, with no message.
            /// </summary>
            begin,
            step1,
            step2,
            step3,
            step4,
            step5,
            end
        }
        
        #endregion
    }
}
