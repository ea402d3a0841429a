/*
 * Holds two constant attribute-name strings, KeyID and FirstUploadDateTime, used as table key
 * names.
 */
namespace ZalroRo.Common.Command.Const
{
    public static class ConstCloudInfo
    {
        #region key parameter

        public const string dynamo_table_key_key_id = @"KeyID";
        public const string dynamo_table_key_first_upload_date_time = @"FirstUploadDateTime";

        #endregion
    }
}
