/*
 * Compares installed versions of the software, per-language help files and motor data with the
 * versions listed in MainForm.ArgData, and builds the grids from which updates are picked.
 * SetUpdateInfoCloud must run first: it parses the "KeyID" and "FirstUploadDateTime" arguments
 * into the shared updateInfoCloud list, which every search method and GetDataTypefromKeyID then
 * read. SetUpdateListData asks GetUpdateListData for the rows of one list kind, binds them through
 * a DataTable with a hidden KeyID column and a leading selection column, then styles and sizes the
 * grid. Version checks pad the shorter version with ".0" parts before comparing. The remaining
 * helpers find a setup file, rename or delete old executables and choose the language key for
 * update details.
 */
using CommonUpdateTool.Const;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Xml;

namespace CommonUpdateTool.Utility
{
    public static class UtilityUpdate
    {
        /// <summary>
        /// Values are passed as the int dataType of GetUpdateListData; update_tool has no case
        /// there, so it falls to default and yields empty lists, which show the "no data" text.
        /// </summary>
        public enum UpdateList
        {
            update_tool = 0,
            setup_latest = 1,
            resources = 2,
            setup_old = 3,
        }

        /// <summary>
        /// The list each grid shows, as the dataType argument of SetUpdateListData
        /// </summary>
        public static class UpdateListindex
        {
            /// <summary>
            /// "All" maps to setup_latest, so that grid shows at most one Setup row: the newest
            /// one, and only if it is newer than the installed version.
            /// </summary>
            public const int UpdateListIndex_All = (int)UpdateList.setup_latest;
            public const int UpdateListIndex_Resources = (int)UpdateList.resources;
            public const int UpdateListIndex_Old = (int)UpdateList.setup_old;
        }

        /// <summary>
        /// These resource texts are used both as visible headers and as column names for cell and
        /// column lookups, so every lookup below depends on them staying equal to the DataTable
        /// column names.
        /// </summary>
        private static readonly string UpdateList_Selection = UtilityResources.GetStringsValue("UpdateList_Selection");
        private static readonly string UpdateList_Type = UtilityResources.GetStringsValue("UpdateList_Type");
        private static readonly string UpdateList_Version = UtilityResources.GetStringsValue("UpdateList_Version");
        private static readonly string UpdateList_UpdateDate = UtilityResources.GetStringsValue("UpdateList_UpdateDate");
        private static readonly string UpdateList_Info = UtilityResources.GetStringsValue("UpdateList_Info");
        public static string DownloadFileName = "";

        /// <summary>
        /// Shared cloud entry list; SetUpdateInfoCloud clears and refills it, and all search and
        /// lookup methods read it.
        /// </summary>
        public static List<UpdateInfo> updateInfoCloud = new List<UpdateInfo>();

        /// <summary>
        /// Being a struct, a failed FirstOrDefault returns a default value whose KeyID is null
        /// rather than a null item, which GetDataTypefromKeyID relies on.
        /// </summary>
        public struct UpdateInfo
        {
            public string DataType;
            public string Version;
            public string UploadDateTime;
            /// <summary>
            /// Holds the whole raw entry text, which makes it the row key kept in the grid's hidden
            /// KeyID column.
            /// </summary>
            public string KeyID;
        }

        private const string FileNameVersionInfo = "Version_info.xml";
        private const string FileNameMotorInfo = "settings.xxmti";
        private const string AbovePath = "..";

        //ListViewList
        private const string SelectedValue = "●";
        private const string UnselectedValue = "○";

        private const int ColumnWidthSelection = 64;
        private const int ColumnWidthType = 180;
        private const int ColumnWidthVersion = 60;
        private const int ColumnWidthUpdateDate = 70;
        private const int MaxUpdateListHeight = 130;
        /// <summary>
        /// Applied to every row by SetUpdateListSetting after binding.
        /// </summary>
        private const int OneUpdateListHeight = 25;

        /// <summary>
        /// Mirrors row selection into the mark column so the selected row shows the filled mark and
        /// all others the empty one; it does nothing when no row is selected, so the last marks
        /// stay.
        /// </summary>
        private static void UpdateList_SelectionChanged(object sender, EventArgs eventArgs)
        {
            DataGridView dataGridView = sender as DataGridView;
            if (dataGridView.Columns.Contains(UpdateList_Selection))
            {
                if (dataGridView.SelectedRows.Count > 0)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (row.Selected)
                        {
                            row.Cells[UpdateList_Selection].Value = SelectedValue;
                        }
                        else
                        {
                            row.Cells[UpdateList_Selection].Value = UnselectedValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores header clicks (RowIndex below zero) and toggles the check cell of the grid's
        /// current row, then commits the edit.
        /// </summary>
        private static void UpdateList_CheckBoxChanged(object sender, DataGridViewCellEventArgs eventArgs)
        {
            DataGridView dataGridView = sender as DataGridView;
            if (dataGridView.Columns.Contains(UpdateList_Selection))
            {
                if (dataGridView.SelectedRows.Count > 0)
                {
                    if (eventArgs.RowIndex < 0)
                    {
                        return;
                    }

                    // The cast gives null when the selection column holds text marks instead of
                    // check boxes, so nothing toggles but EndEdit still runs.
                    DataGridViewCheckBoxCell checkBoxCell = dataGridView.CurrentRow.Cells[UpdateList_Selection] as DataGridViewCheckBoxCell;
                    if (checkBoxCell != null)
                    {
                        if (checkBoxCell.Value != null)
                        {
                            checkBoxCell.Value = !((bool)checkBoxCell.Value);
                        }
                    }
                    // Ending the edit pushes the toggled value into the bound DataTable so later
                    // reads see it.
                    dataGridView.EndEdit();
                }
            }
        }

        /// <summary>
        /// MainForm.dataGroup maps each radio button to its grid; the event fires for the button
        /// being checked and for the one being unchecked, so one grid is shown and the other
        /// hidden.
        /// </summary>
        public static void UpdateList_DataGroupChanged(object sender, EventArgs eventArgs)
        {
            RadioButton radioButton = sender as RadioButton;
            SetUpdateListEnabled(MainForm.dataGroup[radioButton], radioButton.Checked);
        }

        /// <summary>
        /// Returns the folder of the "app_current_file_path" argument, or an empty string when it
        /// is missing, in which case the paths built below become relative, such as
        /// "Resources\CommonData\ja-JP".
        /// </summary>
        public static string GetExecutedAppFolderPath()
        {
            string value = "";
            MainForm.ArgData.TryGetValue("app_current_file_path", out string dataAppFilePath);
            if (!string.IsNullOrEmpty(dataAppFilePath))
            {
                value = Path.GetDirectoryName(dataAppFilePath);
            }
            return value;
        }

        public static string GetHelpFolderPath(string language)
        {
            return Path.Combine(UtilityUpdate.GetExecutedAppFolderPath(), "Resources", "CommonData", language);
        }

        public static string GetMotorInfoFolderPath()
        {
            return Path.Combine(UtilityUpdate.GetExecutedAppFolderPath(), "Resources", "CommonData");
        }

        public static string GetHelpVersionPath(string language)
        {
            return Path.Combine(UtilityUpdate.GetHelpFolderPath(language), FileNameVersionInfo);
        }

        public static string GetMotorInfoFilePath()
        {
            return Path.Combine(UtilityUpdate.GetMotorInfoFolderPath(), FileNameMotorInfo);
        }

        /// <summary>
        /// Reads the file_version attribute of data/data_info in the language's Version_info.xml. A
        /// missing file, node or attribute, or a load failure (logged), gives an empty string,
        /// which IsNewerVersion treats as "not installed".
        /// </summary>
        private static string GetHelpVersionValue(string language)
        {
            string value = "";
            string filePath = UtilityUpdate.GetHelpVersionPath(language);
            try
            {
                if (!File.Exists(filePath))
                {
                    return value;
                }
                XmlNode node = UtilityGeneral.LoadXmlDocument(filePath, "XML_DOCUMENT_KEY_PLACEHOLDER").SelectSingleNode("data/data_info");
                if (node != null)
                {
                    if (node.Attributes["file_version"] != null)
                    {
                        value = node.Attributes["file_version"].Value;
                    }
                }
            }
            catch(Exception ex)
            {
                SaveLog.AddLogInfo("GetHelpVersionValue", "Exception", "", ex.Message);
            }
            return value;
        }

        /// <summary>
        /// Same lookup as for help files, but on settings.xxmti with the node path
        /// settings/data_info; any failure gives an empty string.
        /// </summary>
        private static string GetMotorInfoVersionValue()
        {
            string value = "";
            string filePath = UtilityUpdate.GetMotorInfoFilePath();
            try
            {
                if (!File.Exists(filePath))
                {
                    return value;
                }
                XmlNode node = UtilityGeneral.LoadXmlDocument(filePath, "XML_DOCUMENT_KEY_PLACEHOLDER").SelectSingleNode("settings/data_info");
                if (node != null)
                {
                    if (node.Attributes["file_version"] != null)
                    {
                        value = node.Attributes["file_version"].Value;
                    }
                }
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("GetMotorInfoVersionValue", "Exception", "", ex.Message);
            }
            return value;
        }

        /// <summary>
        /// Returns the strings "true" or "false", not a bool. Each entry is split into fields
        /// [appType, dataType, version]; only entries with at least three fields and a matching
        /// appType are checked, and the first one newer than the installed version ends the loop.
        /// Example: fields [App, Setup, 1.2] with installed Setup 1.1 gives "true".
        /// </summary>
        public static string CheckUpdateAvailable(string appType, string cloudVersion)
        {
            string result = "false";
            if (String.IsNullOrEmpty(appType) || String.IsNullOrEmpty(cloudVersion))
            {
                return result;
            }

            try
            {
                string[] partsCloudVersion = cloudVersion.Split(UtilityGeneral.spliterPipe);
                foreach (string iPartsCloudVersion in partsCloudVersion)
                {
                    string[] partsNameVer = iPartsCloudVersion.Split(UtilityGeneral.spliterSemicolon);
                    if (partsNameVer.Length > 2 && partsNameVer[0] == appType)
                    {
                        // Passing field 0 as appType lets an "UpdateTool" entry compare its
                        // "Software" version against ConstCommon.SoftwareVersion instead of the
                        // managed application's versions.
                        string dataVersion = UtilityUpdate.GetDataTypeVersionValue(partsNameVer[1], partsNameVer[0]);
                        if (UtilityUpdate.IsNewerVersion(dataVersion, partsNameVer[2]))
                        {
                            result = "true";
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("CheckUpdateAvailable", "Exception", "", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// A data type containing "Help" is split on '_', so "Help_ja-JP" gives realName "Help" and
        /// language "ja-JP"; plain "Help" keeps an empty language. Unknown types, or any type
        /// except "Software" under "UpdateTool", return an empty string.
        /// </summary>
        public static string GetDataTypeVersionValue(string dataType, string appType = "")
        {
            string value = "";
            string realName = dataType;
            string helpLanguage = "";

            if (dataType.Contains("Help"))
            {
                string[] parts = dataType.Split(new char[] { '_' });
                if(parts.Length > 1)
                {
                    realName = parts[0];
                    helpLanguage = parts[1];
                }
            }

            try
            {
                if (appType == "UpdateTool")
                {
                    if(realName == "Software")
                    {
                        value = ConstCommon.SoftwareVersion;
                    }
                }
                else
                {
                    switch (realName)
                    {
                        case "Setup":
                            // TryGetValue leaves value null when "app_version" is missing;
                            // IsNewerVersion treats null like empty, so any cloud Setup then
                            // counts as newer.
                            MainForm.ArgData.TryGetValue("app_version", out value);
                            break;
                        case "Help":
                            value = UtilityUpdate.GetHelpVersionValue(helpLanguage);
                            break;
                        case "MotorInfo":
                            value = UtilityUpdate.GetMotorInfoVersionValue();
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("GetDataTypeVersionValue", "Exception", "", ex.Message);
            }
            return value;
        }

        /// <summary>
        /// Uses the same name split as GetDataTypeVersionValue and returns the folder that receives
        /// downloaded help or motor data; Setup and any other type return an empty string.
        /// </summary>
        public static string GetDataTypeSavePath(string dataType)
        {
            string realName = dataType;
            string helpLanguage = "";
            string value = "";

            if (dataType.Contains("Help"))
            {
                string[] parts = dataType.Split(new char[] { '_' });
                if (parts.Length > 1)
                {
                    realName = parts[0];
                    helpLanguage = parts[1];
                }
            }

            try
            {
                switch (realName)
                {
                    case "Help":
                        value = UtilityUpdate.GetHelpFolderPath(helpLanguage);
                        break;
                    case "MotorInfo":
                        value = UtilityUpdate.GetMotorInfoFolderPath();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("GetDataTypeSavePath", "Exception", "", ex.Message);
            }
            return value;
        }

        public static bool IsNewerVersion(string currentVersion, string compareVersion)
        {
            try
            {
                if (String.IsNullOrEmpty(compareVersion))
                {
                    return false;
                }
                if (String.IsNullOrEmpty(currentVersion))
                {
                    return true;
                }

                // NormalizeVersion only pads its first argument, so it is called twice with the
                // arguments swapped to pad whichever side is shorter.
                string newCurrentVersion = UtilityUpdate.NormalizeVersion(currentVersion, compareVersion);
                string newCompareVersion = UtilityUpdate.NormalizeVersion(compareVersion, currentVersion);

                Version current = new Version(newCurrentVersion);
                Version compare = new Version(newCompareVersion);

                return current < compare;
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("IsNewerVersion", "Exception", "", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Appends ".0" until currentVersion has as many dot-separated parts as compareVersion; it
        /// never removes parts. Example: "2.1" against "3.0.5" gives "2.1.0".
        /// </summary>
        private static string NormalizeVersion(string currentVersion, string compareVersion)
        {
            int partsCountCurrent = currentVersion.Split(new char[] { '.' }).Length;
            int partsCountCompare = compareVersion.Split(new char[] { '.' }).Length;

            if (partsCountCurrent < partsCountCompare)
            {
                int num = partsCountCompare - partsCountCurrent;
                for (int i = 0; i < num; i++)
                {
                    currentVersion += ".0";
                }
            }
            return currentVersion;
        }

        /// <summary>
        /// Returns the highest version among entries whose second field equals dataType, taking the
        /// last field as the version and ignoring the app type. Versions are compared as numbers,
        /// so "1.10" beats "1.9". There is no catch here, so a version Version.Parse rejects throws
        /// to the caller, and no match gives an empty string.
        /// </summary>
        public static string SearchUpdateVersionLatest(string dataType, string cloudVersion)
        {
            string updateVersionLatest = "";
            if (String.IsNullOrEmpty(dataType) || String.IsNullOrEmpty(cloudVersion))
            {
                return updateVersionLatest;
            }

            updateVersionLatest = cloudVersion.Split(UtilityGeneral.spliterPipe)
                .Select(part => part.Split(UtilityGeneral.spliterSemicolon))
                .Where(partArray => partArray.Length > 1 && partArray[1] == dataType)
                .Select(partArray => partArray.Last())
                .OrderByDescending(version => Version.Parse(version))
                .FirstOrDefault();

            //If no data is valid, null is returned, so an empty string is returned.
            if (updateVersionLatest == null)
            {
                updateVersionLatest = "";
            }
            return updateVersionLatest;
        }

        /// <summary>
        /// Returns a list of zero or one entry: the filter leaves a single group, the highest
        /// version of that group is kept, and it stays only if it is newer than the installed
        /// version. A parse failure throws to GetUpdateListData's catch.
        /// </summary>
        private static List<UpdateInfo> SearchUpdateInfoLatest(string dataType)
        {
            string dataVersion = UtilityUpdate.GetDataTypeVersionValue(dataType);
            return updateInfoCloud
                .Where(info => info.DataType == dataType)
                .GroupBy(info => info.DataType)
                .Select(group => group.OrderByDescending(info => Version.Parse(info.Version)).First())
                .Where(info => UtilityUpdate.IsNewerVersion(dataVersion, info.Version))
                .ToList();
        }

        /// <summary>
        /// Unlike SearchUpdateInfoLatest, this keeps every cloud version newer than the installed
        /// one, in ascending version order.
        /// </summary>
        public static List<UpdateInfo> SearchUpdateInfoNewer(string dataType)
        {
            string dataVersion = UtilityUpdate.GetDataTypeVersionValue(dataType);
            return updateInfoCloud
                .Where(info => info.DataType == dataType)
                .Where(info => UtilityUpdate.IsNewerVersion(dataVersion, info.Version))
                .OrderBy(info => Version.Parse(info.Version))
                .ToList();
        }

        /// <summary>
        /// Fills updateInfoCloud from the "KeyID" entries whose first field matches "app_type".
        /// Each kept entry is paired with the "FirstUploadDateTime" part at the same position. If
        /// either argument is missing or empty, the list stays empty. On failure the list may be
        /// partly filled, and a message box is shown.
        /// </summary>
        public static void SetUpdateInfoCloud()
        {
            try
            {
                // Clearing first keeps repeated calls from duplicating entries.
                updateInfoCloud.Clear();

                MainForm.ArgData.TryGetValue("app_type", out string dataType);
                MainForm.ArgData.TryGetValue("app_version", out string dataVersion);

                MainForm.ArgData.TryGetValue("KeyID", out string dataKeyId);
                MainForm.ArgData.TryGetValue("FirstUploadDateTime", out string dataUploadDateTime);
                if (!String.IsNullOrEmpty(dataKeyId) && !String.IsNullOrEmpty(dataUploadDateTime))
                {
                    string[] partsDateTimeArray = dataUploadDateTime.Split(UtilityGeneral.spliterPipe);
                    // The index is taken before filtering, so skipped entries still count. With
                    // KeyID entries for apps X, Y, X and dates d0, d1, d2, app X gets the dates d0
                    // and d2.
                    var partsNameVerWithIndex = dataKeyId.Split(UtilityGeneral.spliterPipe).Select((value, index) => new { value, index });
                    foreach (var iPartsNameVerWithIndex in partsNameVerWithIndex)
                    {
                        string[] partsNameVer = iPartsNameVerWithIndex.value.Split(UtilityGeneral.spliterSemicolon);
                        if ((partsNameVer.Length > 2) && (partsNameVer[0] == dataType))
                        {
                            UpdateInfo info = default(UpdateInfo);
                            info.DataType = partsNameVer[1];
                            info.Version = partsNameVer[2];
                            info.KeyID = iPartsNameVerWithIndex.value;
                            info.UploadDateTime = "";
                            // A date list shorter than the key list leaves UploadDateTime empty
                            // instead of throwing.
                            if (iPartsNameVerWithIndex.index < partsDateTimeArray.Length)
                            {
                                info.UploadDateTime = partsDateTimeArray[iPartsNameVerWithIndex.index];
                            }
                            updateInfoCloud.Add(info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("SetUpdateInfoCloud", "Exception", "", ex.Message);
                MessageBox.Show(UtilityResources.GetStringsValue("Msg_ShowList_Fail"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// infoAll tells whether any data of the kind exists, and infoTarget holds the rows to
        /// show. setup_latest gives the newest newer Setup; resources gives the newest newer entry
        /// for each of five help languages and MotorInfo, with check boxes; setup_old lists every
        /// Setup entry whatever the installed version. It returns false only when an exception was
        /// caught.
        /// </summary>
        public static bool GetUpdateListData(int dataType, ref List<UpdateInfo> infoAll, ref List<UpdateInfo> infoTarget, ref bool checkBox)
        {
            try
            {
                switch (dataType) 
                {
                    case (int)UpdateList.setup_latest:
                        infoAll = updateInfoCloud.Where(info => info.DataType == "Setup").ToList();
                        infoTarget = UtilityUpdate.SearchUpdateInfoLatest("Setup");
                        break;

                    case (int)UpdateList.resources:
                        infoAll = updateInfoCloud.Where(info => info.DataType != "Setup").ToList();
                        // AddRange appends to the caller's list, so the result is only the fresh
                        // set when the caller passes an empty list, as SetUpdateListData does.
                        infoTarget.AddRange(UtilityUpdate.SearchUpdateInfoLatest("Help_ja-JP"));
                        infoTarget.AddRange(UtilityUpdate.SearchUpdateInfoLatest("Help_en-US"));
                        infoTarget.AddRange(UtilityUpdate.SearchUpdateInfoLatest("Help_zh-CN"));
                        infoTarget.AddRange(UtilityUpdate.SearchUpdateInfoLatest("Help_zh-TW"));
                        infoTarget.AddRange(UtilityUpdate.SearchUpdateInfoLatest("Help_ko-KR"));
                        infoTarget.AddRange(UtilityUpdate.SearchUpdateInfoLatest("MotorInfo"));
                        checkBox = true;
                        break;

                    case (int)UpdateList.setup_old:
                        infoTarget = updateInfoCloud.Where(info => info.DataType == "Setup").ToList();
                        infoAll = infoTarget;
                        break;

                    default:
                        break;
                }
                return true;
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("GetUpdateListData", "Exception", "", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Resets the grid, then either shows one text message or binds the rows. The message is a
        /// failure, "no data" (infoAll empty) or "already latest" (infoTarget empty). infoAll is
        /// checked first so an empty cloud list reads as "no data" rather than "latest".
        /// </summary>
        public static void SetUpdateListData(int dataType, DataGridView dataGridView)
        {
            try
            {
                dataGridView.DataSource = null;
                dataGridView.Rows.Clear();
                dataGridView.Columns.Clear();

                List<UpdateInfo> infoAll = new List<UpdateInfo>();
                List<UpdateInfo> infoTarget = new List<UpdateInfo>();
                bool checkBox = false;

                if (!UtilityUpdate.GetUpdateListData(dataType, ref infoAll, ref infoTarget, ref checkBox))
                {
                    //DataGridView: Failed to acquire data.
                    UtilityGeneral.SetDataGridViewTextOnly(dataGridView, UtilityResources.GetStringsValue("UpdateInfo_Get_Fail"));
                    return;
                }

                if (infoAll.Count <= 0)
                {
                    //DataGridView: No data exists.
                    UtilityGeneral.SetDataGridViewTextOnly(dataGridView, UtilityResources.GetStringsValue("UpdateInfo_NoData"));
                    return;
                }
                else if (infoTarget.Count <= 0)
                {
                    //DataGridView: Showing the latest version status.
                    UtilityGeneral.SetDataGridViewTextOnly(dataGridView, UtilityResources.GetStringsValue("UpdateInfo_LatestState"));
                    return;
                }

                DataTable dataTable = new DataTable();
                // Columns are filled by index below, so this order (KeyID, type, version, date)
                // must match dataRow[0..3].
                dataTable.Columns.Add("KeyID");
                dataTable.Columns.Add(UpdateList_Type);
                dataTable.Columns.Add(UpdateList_Version);
                dataTable.Columns.Add(UpdateList_UpdateDate);

                for (int count = 0; count < infoTarget.Count; count++)
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow[0] = infoTarget[count].KeyID;
                    // The type text comes from the resource key "DataType_" plus the data type,
                    // for example "DataType_Help_en-US".
                    dataRow[1] = UtilityResources.GetStringsValue("DataType_" + infoTarget[count].DataType);
                    dataRow[2] = infoTarget[count].Version;
                    dataRow[3] = UtilityGeneral.GetCultureDate(infoTarget[count].UploadDateTime);
                    dataTable.Rows.Add(dataRow);
                }

                DataColumn checkBoxColumn;
                // Check-box mode gives a bool column where every row starts checked; the other
                // mode gives a text column where every row starts with the empty mark.
                if (checkBox)
                {
                    checkBoxColumn = new DataColumn(UpdateList_Selection, typeof(bool));
                    checkBoxColumn.DefaultValue = true;
                }
                else
                {
                    checkBoxColumn = new DataColumn(UpdateList_Selection, typeof(string));
                    checkBoxColumn.DefaultValue = UnselectedValue;
                }
                dataTable.Columns.Add(checkBoxColumn);
                // The selection column is added after the rows, then moved to position 0 so it
                // shows first; this makes Columns[0] in SetUpdateListSetting the selection column.
                checkBoxColumn.SetOrdinal(0);
                dataGridView.DataSource = dataTable;

                // The button column is added after binding, so it is the last grid column and the
                // one that SetUpdateListSize sets to fill the remaining width.
                DataGridViewButtonColumn buttonColumn = new DataGridViewButtonColumn();
                buttonColumn.UseColumnTextForButtonValue = true;
                buttonColumn.Name = UpdateList_Info;
                buttonColumn.Text = UtilityResources.GetStringsValue("UpdateList_CheckUpdateDetails");
                dataGridView.Columns.Add(buttonColumn);

                // KeyID stays in the row but is hidden, so a chosen row can still be mapped back
                // to its updateInfoCloud entry.
                dataGridView.Columns["KeyID"].Visible = false;
                UtilityGeneral.CommonDataGridSetting(dataGridView);
                UtilityGeneral.SetDataGridViewSize(dataGridView);
                UtilityUpdate.SetUpdateListSetting(dataGridView, checkBox);
                UtilityUpdate.SetUpdateListSize(dataGridView);
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("SetUpdateListData", "Exception", "", ex.Message);
                //DataGridView: Failed to set data.
                UtilityGeneral.SetDataGridViewTextOnly(dataGridView, UtilityResources.GetStringsValue("UpdateInfo_Set_Fail"));
            }
        }

        /// <summary>
        /// In check-box mode, selection colours match the normal colours so only the check boxes
        /// show a choice, rows are sorted by type, and the grid stays editable. In the other mode,
        /// rows highlight, the selection handler keeps the marks in step, rows are sorted by
        /// version descending, and the grid is read-only.
        /// </summary>
        private static void SetUpdateListSetting(DataGridView dataGridView, bool checkBox)
        {
            if (checkBox)
            {
                dataGridView.DefaultCellStyle.SelectionBackColor = dataGridView.DefaultCellStyle.BackColor;
                dataGridView.DefaultCellStyle.SelectionForeColor = dataGridView.DefaultCellStyle.ForeColor;
                dataGridView.Sort(dataGridView.Columns[UpdateList_Type], ListSortDirection.Descending);
                dataGridView.ReadOnly = false;
            }
            else
            {
                dataGridView.DefaultCellStyle.SelectionBackColor = Color.AliceBlue;
                dataGridView.DefaultCellStyle.SelectionForeColor = Color.Black;
                dataGridView.SelectionChanged += new EventHandler(UpdateList_SelectionChanged);
                dataGridView.Sort(dataGridView.Columns[UpdateList_Version], ListSortDirection.Descending);
                dataGridView.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dataGridView.ReadOnly = true;
            }
            // Every column except the selection column is made read-only, so in check-box mode
            // only the boxes can be edited.
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.HeaderText != UpdateList_Selection)
                {
                    column.ReadOnly = true;
                }
            }
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                row.Height = OneUpdateListHeight;
            }
        }

        /// <summary>
        /// Only widens columns that are narrower than their minimum and never narrows them; each
        /// column is checked by name first because text-only grids lack these columns.
        /// </summary>
        public static void SetUpdateListSize(DataGridView dataGridView)
        {
            if (dataGridView.Columns.Contains(UpdateList_Selection))
            {
                if (dataGridView.Columns[UpdateList_Selection].Width < ColumnWidthSelection)
                {
                    dataGridView.Columns[UpdateList_Selection].Width = ColumnWidthSelection;
                }
            }
            if (dataGridView.Columns.Contains(UpdateList_Type))
            {
                if (dataGridView.Columns[UpdateList_Type].Width < ColumnWidthType)
                {
                    dataGridView.Columns[UpdateList_Type].Width = ColumnWidthType;
                }
            }
            if (dataGridView.Columns.Contains(UpdateList_Version))
            {
                if (dataGridView.Columns[UpdateList_Version].Width < ColumnWidthVersion)
                {
                    dataGridView.Columns[UpdateList_Version].Width = ColumnWidthVersion;
                }
            }
            if (dataGridView.Columns.Contains(UpdateList_UpdateDate))
            {
                if (dataGridView.Columns[UpdateList_UpdateDate].Width < ColumnWidthUpdateDate)
                {
                    dataGridView.Columns[UpdateList_UpdateDate].Width = ColumnWidthUpdateDate;
                }
            }

            //Except for the last column, as far as possible until the width of DataGridView
            dataGridView.Columns[dataGridView.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        /// <summary>
        /// Shows or hides the grid together with its parent container, docking the parent to fill
        /// only while visible. ColumnHeadersVisible is used as the sign of a grid with real rows,
        /// as in CheckInputUpdateList, and the update button follows it; Invoke runs that call on
        /// the form's UI thread.
        /// </summary>
        public static void SetUpdateListEnabled(DataGridView dataGridView, bool enabled)
        {
            dataGridView.Visible = enabled;
            dataGridView.Parent.Visible = enabled;
            if (enabled)
            {
                dataGridView.Parent.Dock = DockStyle.Fill;
                MainForm.Instance.Invoke(new MethodInvoker(() => MainForm.Instance.SetUpdateButtonEnabled(dataGridView.ColumnHeadersVisible)));
            }
            else
            {
                dataGridView.Parent.Dock = DockStyle.None;
            }
        }

        /// <summary>
        /// Handlers are attached before the default is set, so checking the first button fires
        /// CheckedChanged and shows its grid; if a button is already checked, nothing is changed.
        /// </summary>
        public static void SetDataGroupSetting(RadioButton radioButtonAll, RadioButton radioButtonResources, RadioButton radioButtonOld)
        {
            radioButtonAll.CheckedChanged += new EventHandler(UpdateList_DataGroupChanged);
            radioButtonResources.CheckedChanged += new EventHandler(UpdateList_DataGroupChanged);
            radioButtonOld.CheckedChanged += new EventHandler(UpdateList_DataGroupChanged);

            if (!radioButtonAll.Checked &&
                !radioButtonResources.Checked &&
                !radioButtonOld.Checked)
            {
                radioButtonAll.Checked = true;
            }
        }

        /// <summary>
        /// Warns and returns false when nothing can be acted on: a null or text-only grid, a
        /// text-mark grid with no selected row, or a check-box grid with nothing checked. A grid
        /// without a selection column passes.
        /// </summary>
        public static bool CheckInputUpdateList(DataGridView dataGridView)
        {
            if(dataGridView == null || !dataGridView.ColumnHeadersVisible)
            {
                MessageBox.Show(UtilityResources.GetStringsValue("Msg_CheckInput_NoData"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (dataGridView.Columns.Contains(UpdateList_Selection))
            {
                Type valueType = dataGridView.Columns[UpdateList_Selection].ValueType;
                if (valueType == typeof(string))
                {
                    if (dataGridView.SelectedRows.Count <= 0)
                    {
                        MessageBox.Show(UtilityResources.GetStringsValue("Msg_CheckInput_NoData"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
                else if (valueType == typeof(bool))
                {
                    if (!UtilityGeneral.IsCheckBoxCheckedDataGridView(dataGridView, UpdateList_Selection))
                    {
                        MessageBox.Show(UtilityResources.GetStringsValue("Msg_CheckInput_NoData"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the folder and all subfolders and returns the bare file name of the first
        /// "setup.exe" or "Setup.exe" found. The list lookup is case-sensitive, so other casings
        /// are not matched. It returns an empty string when the folder is missing, no match exists
        /// or enumeration fails.
        /// </summary>
        public static string GetSetupFileNameInDirectory(string folderPath)
        {
            string value = "";
            if (!Directory.Exists(folderPath))
            {
                return value;
            }

            try
            {
                List<string> targetFileNames = new List<string>();
                targetFileNames.Add(ConstCommon.FileNameSetup1);
                targetFileNames.Add(ConstCommon.FileNameSetup2);

                foreach (string filePath in Directory.EnumerateFiles(folderPath, "*", SearchOption.AllDirectories))
                {
                    string fileName = Path.GetFileName(filePath);
                    if (targetFileNames.Contains(fileName))
                    {
                        value = fileName;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("GetSetupFileNameInDirectory", "Exception", "", ex.Message);
            }
            return value;
        }

        /// <summary>
        /// Builds display text such as the resource text for "DataType_Help_en-US" followed by
        /// "_Ver.2.0". When no entry matches, the default struct has a null KeyID and an empty
        /// string is returned.
        /// </summary>
        public static string GetDataTypefromKeyID(string keyID)
        {
            string versionText = "";
            try
            {
                UpdateInfo info = updateInfoCloud.FirstOrDefault(item => item.KeyID == keyID);
                if (info.KeyID != null)
                {
                    versionText = UtilityResources.GetStringsValue("DataType_" + info.DataType)
                        + "_Ver." + info.Version;
                }
            }
            catch(Exception ex)
            {
                SaveLog.AddLogInfo("GetDataTypefromKeyID", "Exception", "", ex.Message);
            }
            return versionText;
        }

        /// <summary>
        /// Moves the file to the name returned by UtilityGeneral.GetUniqueFilePath for the "_old"
        /// suffix; it returns false when the path is empty, the file is missing or the move fails.
        /// </summary>
        public static bool ChangeExecutableFileName(string filePath)
        {
            if(String.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return false;
            }
            try
            {
                string newFilePath = UtilityGeneral.GetUniqueFilePath(filePath, "_old");
                File.Move(filePath, newFilePath);
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("ChangeExecutableFileName", "Exception", "", ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Expects the current executable's path and requires that file to exist. For "Tool.exe" it
        /// passes the folder and "Tool_old" to UtilityGeneral.DeleteSpecifiedFiles. It returns
        /// false when the file is missing or deletion throws.
        /// </summary>
        public static bool DeleteOldExecutableFile(string filePath)
        {
            if (String.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return false;
            }
            try
            {
                string folderPath = Path.GetDirectoryName(filePath);
                string specifiedFileName = Path.GetFileNameWithoutExtension(filePath) + "_old";
                UtilityGeneral.DeleteSpecifiedFiles(folderPath, specifiedFileName);
            }
            catch (Exception ex)
            {
                SaveLog.AddLogInfo("DeleteOldExecutableFile", "Exception", "", ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the resource key for the update details text. Any of the five supported languages
        /// gives its own key, such as "UpdateDetails_ko-KR"; any other value, including empty,
        /// falls back to "UpdateDetails_en-US".
        /// </summary>
        public static string GetKey_UpdateDetailsLanguage()
        {
            string key = "";
            if(UtilityResources.SelectedLanguage == "ja-JP" ||
                UtilityResources.SelectedLanguage == "en-US" ||
                UtilityResources.SelectedLanguage == "zh-CN" ||
                UtilityResources.SelectedLanguage == "zh-TW" ||
                UtilityResources.SelectedLanguage == "ko-KR")
            {
                key = "UpdateDetails_" + UtilityResources.SelectedLanguage;
            }
            else
            {
                key = "UpdateDetails_en-US";
            }

            return key;
        }
    }
}
