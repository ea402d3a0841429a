using CommonUpdateTool.Const;

namespace CommonUpdateTool.Utility
{
    /// <summary>
    /// Command types (CmdType) and argument names shared by the commands
    /// </summary>
    public static class UtilityConst
    {
        public const int CmdTypeCheckUpdateTool = (int)ConstCmdInfo.ApiType.check_update_tool_auto;
        public const int CmdTypeGetUpdateToolInfo = (int)ConstCmdInfo.ApiType.check_update_tool_manual;
        public const int CmdTypeReplace = (int)ConstCmdInfo.ApiType.replace_update_tool;
        public const int CmdTypeCheckUpdateList = (int)ConstCmdInfo.ApiType.check_update_list;
        public const int CmdTypeGetList = (int)ConstCmdInfo.ApiType.get_update_list;
        public const int CmdTypeGetDetails = (int)ConstCmdInfo.ApiType.get_update_details;
        public const int CmdTypeGetData = (int)ConstCmdInfo.ApiType.get_content;
        public const int CmdTypeSetLog = (int)ConstCmdInfo.ApiType.set_content;

        public const string ArgAppType = ConstCmdInfo.key_app_type;
        public const string ArgAccessLevel = ConstCmdInfo.key_access_level;
        public const string ArgAppCurrentFilePath = ConstCmdInfo.key_app_current_file_path;
        public const string ArgFolderPath = ConstCmdInfo.key_folder_path;
        public const string ArgFileName = ConstCmdInfo.key_file_name;
        public const string ArgFileSize = ConstCmdInfo.res_file_size;
        public const string ArgTypeUpdateData = ConstCmdInfo.content_update_data;
        public const string ArgTypeLogData = ConstCmdInfo.content_log_data;

        public const string UpdateToolAppTypeName = ConstCmdInfo.app_type_update_tool;
        public const string UpdateListSoftware = ConstCmdInfo.update_data_software;
        public const string UpdateMethodUpdateTool = ConstCmdInfo.update_method_updatetool;
        public const string UpdateMethodNewSetup = ConstCmdInfo.update_method_new_setup;
        public const string UpdateMethodResources = ConstCmdInfo.update_method_resources;
        public const string UpdateMethodOldSetup = ConstCmdInfo.update_method_old_setup;
    }
}
