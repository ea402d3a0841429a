using System.IO;

namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// Defines member about model merge.
    /// source path : path of importing model data directory.
    /// destination directory : path of background data export directory.
    /// </summary>
    public class ModelMergeParameter
    {
        /// <summary>
        /// Gets and sets source path for merging.
        /// </summary>
        public string BaseDirectoryPath { get; set; }

        /// <summary>
        /// Gets and sets destination path for merging.
        /// </summary>
        public string ModelDataDirectoryPath { get; set; }


        /// <summary>
        /// Gets and sets filename of "MotorDriverSetting.xml"
        /// </summary>
        public string DriverConfigFileName { get; set; }

        /// <summary>
        /// Gets the path of "MotorDriverSetting.xml" file in BaseDirectory.
        /// </summary>
        public string BaseDriverConfigPath
        {
            // Each file name is taken as-is, so a null or unset name produces a path to the
            // CommonData folder itself, which then fails the existence check in the merge.
            get { return CreateBaseFilePath(DriverConfigFileName); }
        }

        /// <summary>
        /// Gets the path of "MotorDriverSetting.xml" file in target DataDirectory.
        /// </summary>
        public string ModelDataDriverConfigPath
        {
            get { return CreateModelDataFilePath(DriverConfigFileName); }
        }


        /// <summary>
        /// Gets and sets filename of "MotorSetting.xml"
        /// </summary>
        public string MotorConfigFileName { get; set; }

        /// <summary>
        /// Gets the path of "MotorSetting.xml" file in BaseDirectory.
        /// </summary>
        public string BaseMotorConfigPath
        {
            get { return CreateBaseFilePath(MotorConfigFileName); }
        }

        /// <summary>
        /// Gets the path of "MotorSetting.xml" file in target DataDirectory.
        /// </summary>
        public string ModelDataMotorConfigPath
        {
            get { return CreateModelDataFilePath(MotorConfigFileName); }
        }


        /// <summary>
        /// Gets and sets filename of MotorEncoderSetting.xml
        /// </summary>
        public string Encoder1ConfigFileName { get; set; }

        /// <summary>
        /// Gets the path of Encoder1Config in BaseDirectory.
        /// </summary>
        public string BaseEncoder1ConfigPath
        {
            get { return CreateBaseFilePath(Encoder1ConfigFileName); }
        }

        /// <summary>
        /// Gets the path of Encoder1Config in target DataDirectory.
        /// </summary>
        public string ModelDataEncoder1ConfigPath
        {
            get { return CreateModelDataFilePath(Encoder1ConfigFileName); }
        }


        /// <summary>
        /// Gets and sets filename of MotorEncoderKeySettng.xml
        /// </summary>
        public string Encoder2ConfigFileName { get; set; }

        /// <summary>
        /// Gets the path of Encoder2Config in BaseDirectory.
        /// </summary>
        public string BaseEncoder2ConfigPath
        {
            get { return CreateBaseFilePath(Encoder2ConfigFileName); }
        }

        /// <summary>
        /// Gets the path of Encoder2Config in target DataDirectory.
        /// </summary>
        public string ModelDataEncoder2ConfigPath
        {
            get { return CreateModelDataFilePath(Encoder2ConfigFileName); }
        }


        /// <summary>
        /// Gets and sets filename of MagneticPoleSensorKeySetting.xml
        /// </summary>
        public string MagneticPoleSensorConfigFileName { get; set; }

        /// <summary>
        /// Gets the path of MagneticPoleSensorConfig in BaseDirectory.
        /// </summary>
        public string BaseMagneticPoleSensorConfigPath
        {
            get { return CreateBaseFilePath(MagneticPoleSensorConfigFileName); }
        }

        /// <summary>
        /// Gets the path of MagneticPoleSensorConfig in target DataDirectory.
        /// </summary>
        public string ModelDataMagneticPoleSensorConfigPath
        {
            get { return CreateModelDataFilePath(MagneticPoleSensorConfigFileName); }
        }
        /// <summary>
        /// Gets and sets filename of SelectDeviceVisibilitySetting.xml
        /// </summary>
        public string SelectDeviceVisibilityFileName { get; set; }

        /// <summary>
        /// Gets the path of SelectDeviceVisibilityConfig in BaseDirectory.
        /// </summary>
        public string BaseSelectDeviceVisibilityPath
        {
            get { return CreateBaseFilePath(SelectDeviceVisibilityFileName); }
        }

        /// <summary>
        /// Gets the path of SelectDeviceVisibilityConfig in target DataDirectory.
        /// </summary>
        public string ModelDataSelectDeviceVisibilityPath
        {
            get { return CreateModelDataFilePath(SelectDeviceVisibilityFileName); }
        }

        /// <summary>
        /// Create base file full path.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <returns>Base File Path such as "\BasePath\CommonData\TableDef.xml"</returns>
        private string CreateBaseFilePath(string fileName)
        {
            // Installed files are resolved under BaseDirectoryPath\CommonData, for example C:\Base
            // plus MotorSetting.xml gives C:\Base\CommonData\MotorSetting.xml.
            return CreateFilePath(BaseDirectoryPath, fileName);
        }

        /// <summary>
        /// Create mdoeldata file full path.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <returns>Data File Path such as "\DataPath\CommonData\TableDef.xml"</returns>
        private string CreateModelDataFilePath(string fileName)
        {
            // Incoming files use the same CommonData subfolder under the model data folder, so
            // both sides always use the same relative layout.
            return CreateFilePath(ModelDataDirectoryPath, fileName);
        }

        /// <summary>
        /// Create file full path.
        /// </summary>
        /// <param name="directoryPath">Base path.</param>
        /// <param name="fileName">File name.</param>
        /// <returns>File Path such as "\Path\CommonData\TableDef.xml"</returns>
        private string CreateFilePath(string directoryPath, string fileName)
        {
            // Path.Combine discards the directory when fileName is rooted, so a file name given as
            // an absolute path points outside CommonData.
            return Path.Combine(directoryPath, "CommonData", fileName);
        }
    }
}
