namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// Merge steps for Model Manege
    /// </summary>
    public enum ModelMergeSteps : int
    {
        /// <summary>
        /// Step for checking changes
        /// </summary>
        CheckMerged = 0,
        /// <summary>
        /// Step for merging belonged tables
        /// </summary>
        MergeManagedTable = 1,

        /// <summary>
        /// Step for merging device driver
        /// </summary>
        MergeDriverConfig = 2,

        /// <summary>
        /// Step for merging motor config
        /// </summary>
        MergeMotorConfig = 3,

        /// <summary>
        /// Step for merging sincode1 config
        /// </summary>
        MergeEncoder1Config = 4,

        /// <summary>
        /// Step for merging sincode2 config
        /// </summary>
        MergeEncoder2Config = 5,

        /// <summary>
        /// Step for merging magnetic pole sensor config
        /// </summary>
        MergeMagneticPoleSensorConfig = 6,

        /// <summary>
        /// Step for merging device visibility
        /// </summary>
        MergeSelectDeviceVisibility = 7,

        /// <summary>
        /// Step for merging word resources
        /// </summary>
        MergeWords = 8,

        /// <summary>
        /// Step for copying model data directory
        /// </summary>
        CopyModelDataDirectory = 9
    }
}
