namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// Error code for Model Merge Tool
    /// </summary>
    public enum ModelMergeErrors : int
    {
        /// <summary>
        /// Exception for Xml file
        /// </summary>
        XmlError = 1,
        /// <summary>
        /// Exception for IO
        /// </summary>
        IoError = 2,
        /// <summary>
        /// Exception for no access rights
        /// </summary>
        AccessError = 3,
        /// <summary>
        /// Unknown error
        /// </summary>
        UnknownError = 9
    }
}
