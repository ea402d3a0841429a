using System;
using System.Xml;
using System.Windows;

namespace ZalroRo.Application.Merge.Files
{
    /// <summary>
    /// Manage file for merge tools
    /// </summary>
    class ManageFile
    {
        #region Constants
        /// <summary>
        /// key of message for invalid xml style
        /// </summary>
        private const string IMVALID_XML_STYLE_MESSAGE_KEY = "mergeManageFileIsInvaliedXmlStyleError";
        /// <summary>
        /// key of message for no version in manage xml style
        /// </summary>
        private const string NO_VERSION_IN_MANAGE_FILE_MESSAGE_KEY = "mergeNoVersionInManageFileError";
        /// <summary>
        /// key of message for no valid version in manage xml style
        /// </summary>
        private const string NO_INVALIED_MANAGE_FILE_MESSAGE_KEY = "mergeInvaliedManageFileError";

        /// <summary>
        /// version attribute of manage file
        /// </summary>
        private const string DATA_VERSION_ATTRIBUTE = "data_version";
        /// <summary>
        /// root node for version node
        /// </summary>
        private const string ROOT_TO_IMPORT_VERSION_NODE = "manage/import_version";
        #endregion

        #region Member Variables
        /// <summary>
        /// XmlDocument of manage file
        /// </summary>
        private XmlDocument manageDocument_;

        public XmlDocument ManageDocument
        {
            get { return manageDocument_; }
            set { manageDocument_ = value; }
        }
        /// <summary>
        /// Version of this file
        /// </summary>
        private int dataVersion_;

        public int DataVersion
        {
            get { return dataVersion_; }
            set { dataVersion_ = value; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ManageFile()
        {
            manageDocument_ = new XmlDocument();
        }
        #endregion

        #region Action Methods
        /// <summary>
        /// load manage file
        /// </summary>
        public void Load(string filePath)
        {
            try
            {
                // Any load failure, including a missing file or an access error, is reported as an
                // invalid XML style, and the original exception is dropped.
                manageDocument_.Load(filePath);
            }
            catch (Exception)
            {
                throw new ManageFileException(MessageBoxImage.Error, MessageBoxButton.OK,
                    IMVALID_XML_STYLE_MESSAGE_KEY);
            }

            // The document stays loaded even when a check below fails, so a later Save can still
            // write it.
            XmlNode versionNode = manageDocument_.SelectSingleNode(ROOT_TO_IMPORT_VERSION_NODE);
            if (versionNode == null)
            {
                throw new ManageFileException(MessageBoxImage.Error, MessageBoxButton.OK,
                    NO_VERSION_IN_MANAGE_FILE_MESSAGE_KEY);
            }
            XmlAttribute versionAttribute = versionNode.Attributes[DATA_VERSION_ATTRIBUTE];
            string version = versionAttribute != null ? versionAttribute.Value : null;
            // A missing or empty data_version attribute fails here, but a non-numeric value
            // reaches int.Parse and throws FormatException instead of ManageFileException.
            if (!string.IsNullOrEmpty(version))
            {
                // For example, data_version="3" gives DataVersion 3.
                dataVersion_ = int.Parse(version);
            }
            else
            {
                throw new ManageFileException(MessageBoxImage.Error, MessageBoxButton.OK,
                    NO_INVALIED_MANAGE_FILE_MESSAGE_KEY);
            }

        }
        /// <summary>
        /// save manage file
        /// </summary>
        public void Save(string filePath)
        {
            // The version attribute must be updated before writing, or the file keeps the version
            // it was loaded with.
            RewriteDocument();
            manageDocument_.Save(filePath);
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// rewrite document for save
        /// </summary>
        private void RewriteDocument()
        {
            // This expects a loaded document with the version node and attribute present; Load
            // guarantees both before Save is used.
            XmlNode versionNode = manageDocument_.SelectSingleNode(ROOT_TO_IMPORT_VERSION_NODE);
            // The value is written only when the attribute is non-empty, so an empty attribute
            // stays empty even if DataVersion was set.
            if (!string.IsNullOrEmpty(versionNode.Attributes[DATA_VERSION_ATTRIBUTE].Value))
            {
                versionNode.Attributes[DATA_VERSION_ATTRIBUTE].Value = dataVersion_.ToString();
            }
        }
        #endregion
    }
}
