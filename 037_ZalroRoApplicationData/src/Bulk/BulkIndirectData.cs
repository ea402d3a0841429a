/*
 * Wraps an indirect-data setting set with the name and unit value kept by BulkElementBase,
 * read-only after construction.
 */
namespace ZalroRo.Application.Data.Bulk
{
    public class BulkIndirectData : BulkElementBase
    {
        public IndirectDataSettingDataSet DataSet { get; private set; }

        public BulkIndirectData(IndirectDataSettingDataSet dataSet, string dataName, int unitValue) : base(dataName, unitValue)
        {
            DataSet = dataSet;
        }
    }
}
