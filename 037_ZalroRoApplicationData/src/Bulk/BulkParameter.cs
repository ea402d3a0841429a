/*
 * Wraps a parameter setting set and a name. No unit value is passed to the base, so UnitValue
 * stays 0.
 */
namespace ZalroRo.Application.Data.Bulk
{
    public class BulkParameter : BulkElementBase
    {
        public ParameterSettingDataSet DataSet { get; private set; }

        public BulkParameter(ParameterSettingDataSet dataSet, string dataName) : base(dataName)
        {
            DataSet = dataSet;
        }
    }
}
