using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using ZalroRo.Common.Utility;
using ZalroRo.Resource.Language;
using ZalroRo.SystemCommon;
using ZalroRoException = ZalroRo.SystemCommon.ZalroRoException;


namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// Provides member that about model merging.
    /// </summary>
    public class ModelMerge
    {
        #region Inline values
        /// <summary>
        /// Name of managed table file.
        /// </summary>
        public const string MANAGE_FILE_NAME = "Manage.xml";

        /// <summary>
        /// Message key of merging model.
        /// </summary>
        private const string MSG_KEY_MERGE_ERR = "modelImportFailedError";

        /// <summary>
        /// Eventid for logging.
        /// </summary>
        private const int LOG_EVENT_ID = 247;

        #endregion

        #region Public Static
        /// <summary>
        /// Merge the model.
        /// </summary>
        /// <param name="parameter">Merge parameter</param>
        public static void Merge(ModelMergeParameter parameter)
        {
            // The configuration files are all merged into temporary files first, and the installed
            // files are only replaced after every merge has succeeded.
            var baseDirPath = parameter.BaseDirectoryPath;
            var diffDirPath = parameter.ModelDataDirectoryPath;

            var mergedPaths = MergeConfigs(parameter);

            CommitModelData(baseDirPath, diffDirPath, mergedPaths);
        }

        /// <summary>
        /// Decide whether merge data already there on BaseDiretory.
        /// </summary>
        /// <param name="baseDirPath">Path of BaseDirectory.</param>
        /// <param name="diffDirPath">Path of considering DataDirectory.</param>
        /// <returns>True if merge data already there on BaseDiretory.</returns>
        public static bool IsMerged(string baseDirPath, string diffDirPath)
        {
            var baseManageTablePath = Path.Combine(baseDirPath, MANAGE_FILE_NAME);
            var diffManageTablePath = Path.Combine(diffDirPath, MANAGE_FILE_NAME);

            try
            {
                // Both Manage.xml files must exist and be well formed; any load failure is
                // rethrown and tagged with the CheckMerged step.
                var baseElement = XElement.Load(baseManageTablePath);
                var diffElement = XElement.Load(diffManageTablePath);

                // Returns true when every element of the incoming table already has a match inside
                // the installed table, so an import can be recognised as already merged.
                return ContainsElement(baseElement, diffElement);
            }
            catch (XmlException xmlEx)
            {
                throw new ZalroRoException(
                    xmlEx,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeSteps.CheckMerged,
                    ModelMergeErrors.XmlError);
            }
            catch (IOException ioEx)
            {
                throw new ZalroRoException(
                    ioEx,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeSteps.CheckMerged,
                    ModelMergeErrors.IoError);
            }
            catch (UnauthorizedAccessException accessEx)
            {
                throw new ZalroRoException(
                    accessEx,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeSteps.CheckMerged,
                    ModelMergeErrors.AccessError);
            }
            catch (Exception ex)
            {
                throw new ZalroRoException(
                    ex,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeSteps.CheckMerged,
                    ModelMergeErrors.UnknownError);
            }
        }
        #endregion

        #region Private Static
        /// <summary>
        /// Merge the configuration files.
        /// </summary>
        /// <param name="parameter">Merge parameter.</param>
        /// <returns>List of kv(DataDirectory file path, Temporary merged file path).</returns>
        private static List<KeyValuePair<string, string>> MergeConfigs(ModelMergeParameter parameter)
        {
            var mergedPaths = new List<KeyValuePair<string, string>>();

            var baseDirPath = parameter.BaseDirectoryPath;
            var diffDirPath = parameter.ModelDataDirectoryPath;

            try
            {
                // The Manage.xml entry has to come first and must hold a real temporary path,
                // because CopyModelDataDirectory reads the merged table from it before any file is
                // replaced.
                mergedPaths.Add(MergeManagedTable(baseDirPath, diffDirPath));

                var driverMerged = MergeDriverConfig(
                    parameter.BaseDriverConfigPath,
                    parameter.ModelDataDriverConfigPath);
                mergedPaths.Add(driverMerged);

                var motorMerged = MergeMotorConfig(
                    parameter.BaseMotorConfigPath,
                    parameter.ModelDataMotorConfigPath);
                mergedPaths.Add(motorMerged);

                var encoder1Merged = MergeEncoder1Config(
                    parameter.BaseEncoder1ConfigPath,
                    parameter.ModelDataEncoder1ConfigPath);
                mergedPaths.Add(encoder1Merged);

                var encoder2Merged = MergeEncoder2Config(
                    parameter.BaseEncoder2ConfigPath,
                    parameter.ModelDataEncoder2ConfigPath);
                mergedPaths.Add(encoder2Merged);

                var poleMerged = MergeMagneticPoleSensorConfig(
                    parameter.BaseMagneticPoleSensorConfigPath,
                    parameter.ModelDataMagneticPoleSensorConfigPath);
                mergedPaths.Add(poleMerged);

                var SelectDeviceVisibilityMerged = MergeSelectDeviceVisibility(
                    parameter.BaseSelectDeviceVisibilityPath,
                    parameter.ModelDataSelectDeviceVisibilityPath);
                mergedPaths.Add(SelectDeviceVisibilityMerged);

                // One entry is added for each installed language; a language with no incoming word
                // list gets an empty temporary path and is skipped on commit.
                mergedPaths.AddRange(MergeWords(baseDirPath, diffDirPath));
            }
            catch (ZalroRoException)
            {
                // If any merge fails, every temporary file written so far is removed so that no
                // partly merged files are left in the base folders.
                DeleteTmpFiles(mergedPaths);
                throw;
            }

            return mergedPaths;
        }

        /// <summary>
        /// Merge the ManageTable.
        /// </summary>
        /// <param name="baseDirPath">Target directory to merge data.</param>
        /// <param name="diffDirPath">Data directory to be merged.</param>
        /// <returns>KeyValue Pair of(Target file path, Temporary merged file path).</returns>
        private static KeyValuePair<string, string> MergeManagedTable(
            string baseDirPath,
            string diffDirPath)
        {
            // The normal and special sections are matched with neither primary keys nor
            // subconditions, so an existing section that differs is merged by name and full
            // attribute set.
            var conditions = new List<MergeCondition>();
            conditions.Add(new MergeCondition { Name = "normal" });
            conditions.Add(new MergeCondition { Name = "special" });

            var baseManageTablePath = Path.Combine(baseDirPath, MANAGE_FILE_NAME);
            var diffManageTablePath = Path.Combine(diffDirPath, MANAGE_FILE_NAME);

            try
            {
                var mergedPath = WriteMergedFile(baseManageTablePath, diffManageTablePath, conditions);
                return new KeyValuePair<string, string>(baseManageTablePath, mergedPath);
            }
            catch (ZalroRoException nex)
            {
                throw new ZalroRoException(
                    nex,
                    nex.MessageKey,
                    ModelMergeSteps.MergeManagedTable,
                    nex.MessageArgs[0]);
            }
        }

        /// <summary>
        /// Merge the DriverConfig.
        /// </summary>
        /// <param name="basePath">Path of file to be merged.</param>
        /// <param name="diffPath">Path of file to merge.</param>
        /// <returns>KeyValue Pair of(Target file path, Temporary merged file path).</returns>
        private static KeyValuePair<string, string> MergeDriverConfig(
            string basePath,
            string diffPath)
        {
            var condition
                = new MergeCondition { Name = "devices" };

            try
            {
                // A model without this file is not an error; an empty temporary path marks it as
                // nothing to replace.
                if (!File.Exists(diffPath))
                {
                    return new KeyValuePair<string, string>(basePath, string.Empty);
                }

                var mergedPath = WriteMergedFile(basePath, diffPath, condition);

                return new KeyValuePair<string, string>(basePath, mergedPath);
            }
            catch (ZalroRoException nex)
            {
                throw new ZalroRoException(
                    nex,
                    nex.MessageKey,
                    ModelMergeSteps.MergeDriverConfig,
                    nex.MessageArgs[0]);
            }
        }

        /// <summary>
        /// Merge the MotorConfig.
        /// </summary>
        /// <param name="basePath">Path of file to be merged.</param>
        /// <param name="diffPath">Path of file to merge.</param>
        /// <returns>KeyValue Pair of(Target file path, Temporary merged file path).</returns>
        private static KeyValuePair<string, string> MergeMotorConfig(
            string basePath,
            string diffPath)
        {
            var condition
                = new MergeCondition { Name = "motors" };

            try
            {
                if (!File.Exists(diffPath))
                {
                    return new KeyValuePair<string, string>(basePath, string.Empty);
                }

                var mergedPath = WriteMergedFile(basePath, diffPath, condition);

                return new KeyValuePair<string, string>(basePath, mergedPath);
            }
            catch (ZalroRoException nex)
            {
                throw new ZalroRoException(
                    nex,
                    nex.MessageKey,
                    ModelMergeSteps.MergeMotorConfig,
                    nex.MessageArgs[0]);
            }
        }

        /// <summary>
        /// Merge the Encoder1Config.
        /// </summary>
        /// <param name="basePath">Path of file to be merged.</param>
        /// <param name="diffPath">Path of file to merge.</param>
        /// <returns>KeyValue Pair of(Target file path, Temporary merged file path).</returns>
        private static KeyValuePair<string, string> MergeEncoder1Config(
            string basePath,
            string diffPath)
        {
            var condition
                = new MergeCondition { Name = "motor_encoder" };

            try
            {
                if (!File.Exists(diffPath))
                {
                    return new KeyValuePair<string, string>(basePath, string.Empty);
                }

                var mergedPath = WriteMergedFile(basePath, diffPath, condition);

                return new KeyValuePair<string, string>(basePath, mergedPath);
            }
            catch (ZalroRoException nex)
            {
                throw new ZalroRoException(
                    nex,
                    nex.MessageKey,
                    ModelMergeSteps.MergeEncoder1Config,
                    nex.MessageArgs[0]);
            }
        }

        /// <summary>
        /// Merge the Encoder2Config.
        /// </summary>
        /// <param name="basePath">Path of file to be merged.</param>
        /// <param name="diffPath">Path of file to merge.</param>
        /// <returns>KeyValue Pair of(Target file path, Temporary merged file path).</returns>
        private static KeyValuePair<string, string> MergeEncoder2Config(
            string basePath,
            string diffPath)
        {
            var condition
                = new MergeCondition { Name = "enc-key" };

            try
            {
                if (!File.Exists(diffPath))
                {
                    return new KeyValuePair<string, string>(basePath, string.Empty);
                }

                var mergedPath = WriteMergedFile(basePath, diffPath, condition);

                return new KeyValuePair<string, string>(basePath, mergedPath);
            }
            catch (ZalroRoException nex)
            {
                throw new ZalroRoException(
                    nex,
                    nex.MessageKey,
                    ModelMergeSteps.MergeEncoder2Config,
                    nex.MessageArgs[0]);
            }
        }

        /// <summary>
        /// Merge the MagneticPoleSensorConfig.
        /// </summary>
        /// <param name="basePath">Path of file to be merged.</param>
        /// <param name="diffPath">Path of file to merge.</param>
        /// <returns>KeyValue Pair of(Target file path, Temporary merged file path).</returns>
        private static KeyValuePair<string, string> MergeMagneticPoleSensorConfig(
            string basePath,
            string diffPath)
        {
            var condition
                = new MergeCondition { Name = "pole_key" };

            try
            {
                if (!File.Exists(diffPath))
                {
                    return new KeyValuePair<string, string>(basePath, string.Empty);
                }

                var mergedPath = WriteMergedFile(basePath, diffPath, condition);

                return new KeyValuePair<string, string>(basePath, mergedPath);
            }
            catch (ZalroRoException nex)
            {
                throw new ZalroRoException(
                    nex,
                    nex.MessageKey,
                    ModelMergeSteps.MergeMagneticPoleSensorConfig,
                    nex.MessageArgs[0]);
            }
        }

        /// <summary>
        /// Merge the SelectDeviceVisibilityConfig.
        /// </summary>
        /// <param name="basePath">Path of file to be merged.</param>
        /// <param name="diffPath">Path of file to merge.</param>
        /// <returns>KeyValue Pair of(Target file path, Temporary merged file path).</returns>
        private static KeyValuePair<string, string> MergeSelectDeviceVisibility(
            string basePath,
            string diffPath)
        {
            // Builds a three-level rule: Window, then Controls, then Control, where Control
            // elements match on their name attribute alone.
            var controls
                = new MergeCondition { Name = "Control" };
            controls.PrimaryKeys = new List<string>() { "name" };

            var controlsGroup
                = new MergeCondition { Name = "Controls" };
            controlsGroup.SubConditions = new List<MergeCondition>() { controls };

            var window
                = new MergeCondition { Name = "Window" };
            window.SubConditions = new List<MergeCondition>() { controlsGroup };

            try
            {
                if (!File.Exists(diffPath))
                {
                    return new KeyValuePair<string, string>(basePath, string.Empty);
                }

                var mergedPath = WriteMergedFile(basePath, diffPath, window);

                return new KeyValuePair<string, string>(basePath, mergedPath);
            }
            catch (ZalroRoException nex)
            {
                throw new ZalroRoException(
                    nex,
                    nex.MessageKey,
                    ModelMergeSteps.MergeSelectDeviceVisibility,
                    nex.MessageArgs[0]);
            }
        }

        /// <summary>
        /// Merge language files.
        /// </summary>
        /// <param name="baseDirPath">Target directory to merge data.</param>
        /// <param name="diffDirPath">Data directory to be merged.</param>
        /// <returns>List of kv(Target file path, Temporary merged file path).</returns>
        private static List<KeyValuePair<string, string>> MergeWords(
            string baseDirPath,
            string diffDirPath)
        {
            // Word entries match on their name attribute, so an incoming string with an existing
            // name updates that entry in place instead of being appended as a duplicate.
            var condition = new MergeCondition
            {
                Name = "string",
                PrimaryKeys = new List<string>() { "name" }
            };

            var mergedPaths = new List<KeyValuePair<string, string>>();

            try
            {
                foreach (var l in LanguageResource.Instance.Languages)
                {
                    var fileName = Path.GetFileName(l.WordsFilePath);

                    // Word lists are looked up under CommonData by the same file name in both
                    // trees, one file for each configured language.
                    var basePath = Path.Combine(baseDirPath, "CommonData", fileName);
                    var diffPath = Path.Combine(diffDirPath, "CommonData", fileName);

                    if (!File.Exists(diffPath))
                    {
                        mergedPaths.Add(
                            new KeyValuePair<string, string>(
                                basePath,
                                string.Empty));
                    }
                    else
                    {

                        var mergedPath = WriteMergedFile(basePath, diffPath, condition);

                        mergedPaths.Add(
                            new KeyValuePair<string, string>(
                                basePath,
                                mergedPath));

                    }
                }

                return mergedPaths;
            }
            catch (ZalroRoException nex)
            {
                // Only the word-list temporaries are removed here; MergeConfigs then deletes them
                // again together with the earlier ones, which does no harm because deleting a
                // missing file is not an error.
                DeleteTmpFiles(mergedPaths);

                throw new ZalroRoException(
                    nex,
                    nex.MessageKey,
                    ModelMergeSteps.MergeWords,
                    nex.MessageArgs[0]);
            }
        }

        /// <summary>
        /// Commit the file of data.
        /// </summary>
        /// <param name="baseDirPath">Target directory to merge data.</param>
        /// <param name="diffDirPath">Data directory to be merged.</param>
        /// <param name="mergedPaths">Path of tmp files to representative each source file.</param>
        private static void CommitModelData(
            string baseDirPath,
            string diffDirPath,
            List<KeyValuePair<string, string>> mergedPaths)
        {
            try
            {
                // The data folders are copied before any file is swapped, so a copy failure leaves
                // every installed configuration file untouched.
                CopyModelDataDirectory(baseDirPath, diffDirPath, mergedPaths);

                foreach (var path in mergedPaths)
                {
                    // Files are replaced one by one; if a later replacement fails, the ones
                    // already swapped stay replaced.
                    ReplaceFile(path.Key, path.Value);
                }
            }
            catch (XmlException xmlEx)
            {
                throw new ZalroRoException(
                    xmlEx,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeSteps.CopyModelDataDirectory,
                    ModelMergeErrors.XmlError);
            }
            catch (IOException ioEx)
            {
                throw new ZalroRoException(
                    ioEx,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeSteps.CopyModelDataDirectory,
                    ModelMergeErrors.IoError);
            }
            catch (UnauthorizedAccessException accessEx)
            {
                throw new ZalroRoException(
                    accessEx,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeSteps.CopyModelDataDirectory,
                    ModelMergeErrors.AccessError);
            }
            catch (Exception ex)
            {
                throw new ZalroRoException(
                    ex,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeSteps.CopyModelDataDirectory,
                    ModelMergeErrors.UnknownError);
            }
        }

        /// <summary>
        /// Copy the model directory
        /// </summary>
        /// <param name="baseDirPath">Target directory to merge data.</param>
        /// <param name="diffDirPath">Data directory to be merged.</param>
        /// <param name="mergedPaths">Path of tmp files to representative each source file.</param>
        private static void CopyModelDataDirectory(
            string baseDirPath,
            string diffDirPath,
            List<KeyValuePair<string, string>> mergedPaths)
        {
            var manageTablePath = Path.Combine(baseDirPath, MANAGE_FILE_NAME);
            // Finds the Manage.xml entry by exact path match; it has to be the merged table and
            // not the installed one, so versions added by this import are included.
            var kv = mergedPaths.Find(p => p.Key == manageTablePath);

            try
            {
                var el = XElement.Load(kv.Value);
                var dataInfos = new List<XElement>();
                // Collects every data_info element, at any depth, under both the normal and
                // special sections of the merged table.
                dataInfos.AddRange(el.XPathSelectElements("//normal/data_info"));
                dataInfos.AddRange(el.XPathSelectElements("//special/data_info"));

                var directories = Directory.GetDirectories(diffDirPath, "*", SearchOption.TopDirectoryOnly);
                foreach (var p in directories)
                {
                    // A top-level folder of the import is copied only when its name equals some
                    // data_info data_version; other folders are ignored.
                    var dataVersion = Path.GetFileName(p);
                    foreach (var d in dataInfos)
                    {
                        // Every data_info must carry a data_version attribute, or reading its
                        // value throws.
                        var attr = d.Attribute("data_version");
                        if (dataVersion == attr.Value)
                        {
                            var copySource = Path.Combine(diffDirPath, dataVersion);
                            var dest = Path.Combine(baseDirPath, dataVersion);

                            // The VisualBasic copy merges into an existing destination and throws
                            // if a file is already there, since overwrite is not requested.
                            Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(copySource, dest);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                DeleteTmpFiles(mergedPaths);
                throw;
            }
        }

        /// <summary>
        /// Merge xml files and write to temporary file.
        /// </summary>
        /// <param name="basePath">Path of merge target xml file.</param>
        /// <param name="diffPath">Path of considered xml file.</param>
        /// <param name="condition">Condition for mergeing xml.</param>
        /// <returns>Temporary path of merged xml file.</returns>
        private static string WriteMergedFile(
            string basePath,
            string diffPath,
            MergeCondition condition)
        {
            return WriteMergedFile(basePath, diffPath, new List<MergeCondition> { condition });
        }

        /// <summary>
        /// Merge xml files and write to temporary file.
        /// </summary>
        /// <param name="basePath">Path of merge target xml file.</param>
        /// <param name="diffPath">Path of considered xml file.</param>
        /// <param name="conditions">List of condition for mergeing xml.</param>
        /// <returns>Temporary path of merged xml file.</returns>
        private static string WriteMergedFile(
            string basePath,
            string diffPath,
            List<MergeCondition> conditions)
        {
            try
            {
                // The temporary file goes in the same folder as the target, so the later File.Move
                // is a rename on the same volume.
                var mergedPath = CreateTmporaryFilePath(basePath);
                var mergedXml = MergeXml(basePath, diffPath, conditions);
                mergedXml.Save(mergedPath);

                return mergedPath;
            }
            catch (XmlException xmlEx)
            {
                throw new ZalroRoException(
                    xmlEx,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeErrors.XmlError);
            }
            catch (IOException ioEx)
            {
                throw new ZalroRoException(
                    ioEx,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeErrors.IoError);
            }
            catch (UnauthorizedAccessException accessEx)
            {
                throw new ZalroRoException(
                    accessEx,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeErrors.AccessError);
            }
            catch (Exception ex)
            {
                throw new ZalroRoException(
                    ex,
                    MSG_KEY_MERGE_ERR,
                    ModelMergeErrors.UnknownError);
            }
        }

        /// <summary>
        /// Merge the two Xml file.
        /// </summary>
        /// <param name="basePath">Path of merging target file.</param>
        /// <param name="diffPath">Path of considered file.</param>
        /// <param name="condition">Condition for mergeing xml.</param>
        /// <returns>Merged Xml</returns>
        private static XElement MergeXml(
            string basePath,
            string diffPath,
            MergeCondition condition)
        {
            var baseElm = XElement.Load(basePath);
            var diffElm = XElement.Load(diffPath);

            MergeXml(diffElm, condition, ref baseElm);

            return baseElm;
        }

        /// <summary>
        /// Merge the two Xml file.
        /// </summary>
        /// <param name="basePath">Path of merging target file.</param>
        /// <param name="diffPath">Path of considered file.</param>
        /// <param name="conditions">List of condition for mergeing xml.</param>
        /// <returns>Merged Xml</returns>
        private static XElement MergeXml(
            string basePath,
            string diffPath,
            List<MergeCondition> conditions)
        {
            var baseElm = XElement.Load(basePath);
            var diffElm = XElement.Load(diffPath);

            MergeXml(diffElm, conditions, ref baseElm);

            return baseElm;
        }

        /// <summary>
        /// Merge diffrence and target element.
        /// </summary>
        /// <param name="diffElement">Source element.</param>
        /// <param name="baseElement">Target element.</param>
        private static void MergeXml(
            XElement diffElement,
            ref XElement baseElement)
        {
            var baseSubElements = baseElement.Elements();
            var diffSubElements = diffElement.Elements();
            if (baseSubElements.Count() == 0 && diffSubElements.Count() == 0)
            {
                // When both sides are leaves, the incoming element replaces the installed one
                // completely, so leaf values always come from the import.
                baseElement.ReplaceWith(diffElement);
                return;
            }

            var addNodes = new List<XElement>();

            foreach (var diffElm in diffSubElements)
            {
                // Without a condition, a child matches only on the same name and the same
                // attribute set; for example name="a" differs from name="a" plus id="1", and the
                // second is appended.
                var baseElm = baseSubElements.FirstOrDefault(
                    e => e.Name == diffElm.Name &&
                    IsSameAttributes(e.Attributes(), diffElm.Attributes()));

                if (baseElm == null)
                {
                    addNodes.Add(diffElm);
                }
                else
                {
                    MergeXml(diffElm, ref baseElm);
                }
            }

            // New nodes are added after the loop so that appending to the base never changes the
            // children being searched.
            foreach (var node in addNodes)
            {
                baseElement.Add(node);
            }
        }

        /// <summary>
        /// Merge diffrence and target element.
        /// </summary>
        /// <param name="diffElement">Source element.</param>
        /// <param name="conditions">List of primary key.</param>
        /// <param name="baseElement">Target element.</param>
        private static void MergeXml(
            XElement diffElement,
            List<MergeCondition> conditions,
            ref XElement baseElement)
        {
            // An empty or missing rule list falls back to a plain structural merge for the whole
            // subtree.
            if (conditions == null || conditions.Count == 0)
            {
                MergeXml(diffElement, ref baseElement);
                return;
            }

            var baseSubElements = baseElement.Elements();
            var addNodes = new List<XElement>();

            foreach (var diffElm in diffElement.Elements())
            {
                // A child whose element name has no rule is always appended, even when an
                // identical element already exists.
                var condition = conditions.Find(c => c.Name == diffElm.Name);
                if (condition == null)
                {
                    addNodes.Add(diffElm);
                    continue;
                }

                var baseElm = baseSubElements.FirstOrDefault(
                    e => IsSameElement(e, diffElm, condition.PrimaryKeys));

                if (baseElm == null)
                {
                    addNodes.Add(diffElm);
                }
                else
                {
                    MergeXml(diffElm, condition.SubConditions, ref baseElm);
                }
            }
            foreach (var node in addNodes)
            {
                baseElement.Add(node);
            }
        }

        /// <summary>
        /// Merge diffrence and target element.
        /// </summary>
        /// <param name="diffElement">Source element.</param>
        /// <param name="condition">Condition to merge.</param>
        /// <param name="baseElement">Target element.</param>
        private static void MergeXml(
            XElement diffElement,
            MergeCondition condition,
            ref XElement baseElement)
        {
            //Check condition, it have possibility to be equal
            if (condition != null &&
                IsSameElement(baseElement, diffElement, condition.PrimaryKeys))
            {
                // A matching root is merged with the subconditions; otherwise the incoming root is
                // added as a sibling, which requires the base element to have a parent.
                MergeXml(diffElement, condition.SubConditions, ref baseElement);
                return;
            }

            // additional element is attach to end node so that it may be hang off node.
            baseElement.Parent.Add(diffElement);
        }

        /// <summary>
        /// Add addElements into baseElement.
        /// </summary>
        /// <param name="addElements">Source element.</param>
        /// <param name="baseElement">Target element.</param>
        private static void AddElement(IEnumerable<XElement> addElements, ref XElement baseElement)
        {
            foreach (var addElement in addElements)
            {
                baseElement.Add(addElement);
            }
        }

        /// <summary>
        /// Check whether source and destination element is same or not.
        /// </summary>
        /// <param name="src">Source element.</param>
        /// <param name="dst">Destination element.</param>
        /// <returns>True if same element.</returns>
        private static bool IsSameElement(XElement src, XElement dst)
        {
            var comparer = new XNodeEqualityComparer();
            return comparer.Equals(src, dst);
        }

        /// <summary>
        /// Check whether it have same primary keys or not for two element.
        /// </summary>
        /// <param name="src">Source element.</param>
        /// <param name="dst">Destination element.</param>
        /// <param name="primaryKeys">List of primary key.</param>
        /// <returns>True if same primary key.</returns>
        private static bool IsSameElement(XElement src, XElement dst, List<string> primaryKeys)
        {
            // Deep equality is checked first, so identical elements match even when they lack the
            // key attributes.
            if (IsSameElement(src, dst))
            {
                return true;
            }

            if (primaryKeys == null || primaryKeys.Count == 0)
            {
                return src.Name == dst.Name && IsSameAttributes(src.Attributes(), dst.Attributes());
            }

            foreach (var p in primaryKeys)
            {
                var srcAttr = src.Attribute(p);
                var dstAttr = dst.Attribute(p);

                // Every key attribute has to be present on both sides with the same value; other
                // attributes are ignored.
                if (srcAttr == null || dstAttr == null ||
                        srcAttr.Value != dstAttr.Value)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check whether have same element or not.
        /// </summary>
        /// <param name="srcElement">Source element to scan.</param>
        /// <param name="dstElement">Target element.</param>
        /// <returns>True if have an element same with target.</returns>
        private static bool ContainsElement(XElement srcElement, XElement dstElement)
        {
            // Element names are compared by local name only, so namespaces are not taken into
            // account.
            if (srcElement.Name.LocalName != dstElement.Name.LocalName)
            {
                return false;
            }

            var comparer = new XNodeEqualityComparer();
            if (comparer.Equals(srcElement, dstElement))
            {
                return true;
            }

            if (!IsSameAttributes(srcElement.Attributes(), dstElement.Attributes()))
            {
                return false;
            }

            var srcElements = srcElement.Elements();

            foreach (var dstElm in dstElement.Elements())
            {
                // Each incoming child must match at least one installed child recursively; extra
                // installed children do not affect the result.
                var count = srcElements.Count(e => ContainsElement(e, dstElm));
                if (count == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check whether it have same attribute or not.
        /// </summary>
        /// <param name="srcAttributes">Source attributes.</param>
        /// <param name="dstAttributes">Target atribute.</param>
        /// <returns>True if have same attribute.</returns>
        private static bool IsSameAttributes(
            IEnumerable<XAttribute> srcAttributes,
            IEnumerable<XAttribute> dstAttributes)
        {
            var srcCount = srcAttributes.Count();
            var dstCount = dstAttributes.Count();
            // Attribute sets must be the same size, and no attribute name on one side may have a
            // different value on the other.
            if (srcCount != dstCount)
            {
                return false;
            }

            if (srcCount == 0)
            {
                return true;
            }

            foreach (var srcAttr in srcAttributes)
            {
                // An attribute that appears on only one side is not caught here; with equal
                // counts, name="a" against id="a" still counts as the same.
                var count = dstAttributes
                    .Count(d => d.Name == srcAttr.Name && d.Value != srcAttr.Value);

                if (count > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Create temporary file path from base path.
        /// </summary>
        /// <param name="basePath">Source path.</param>
        /// <returns>Random file path for creating tmp file.</returns>
        private static string CreateTmporaryFilePath(string basePath)
        {
            var dirPath = Path.GetDirectoryName(basePath);
            var fileName = Path.GetRandomFileName();
            return Path.Combine(dirPath, fileName);
        }

        /// <summary>
        /// Replace source file and destination file.
        /// </summary>
        /// <param name="srcFilePath">Replacing source file.</param>
        /// <param name="dstFilePath">Replacing destination file.</param>
        private static void ReplaceFile(string srcFilePath, string dstFilePath)
        {
            if (string.IsNullOrEmpty(dstFilePath))
            {
                return;
            }

            var tmpPath = CreateTmporaryFilePath(srcFilePath);

            // The original is moved aside first so the merged file can take its name; if the
            // second move fails, the original is left at the temporary path.
            File.Move(srcFilePath, tmpPath);
            File.Move(dstFilePath, srcFilePath);
            File.Delete(tmpPath);
        }

        /// <summary>
        /// Delete tmp files in mergedPath.
        /// </summary>
        /// <param name="mergedPathList">Path list to be deleted.</param>
        private static void DeleteTmpFiles(List<KeyValuePair<string, string>> mergedPathList)
        {
            try
            {
                foreach (var kv in mergedPathList)
                {
                    var tmpPath = kv.Value;
                    if (!string.IsNullOrEmpty(tmpPath))
                    {
                        // Entries with an empty path, meaning no file was written, are skipped;
                        // the first failed delete stops the loop and is only logged.
                        File.Delete(tmpPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging exception
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }
        }
        #endregion
    }
}
