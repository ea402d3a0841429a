/*
 * Wraps a program setting set with a name and unit value, all fixed once the constructor runs.
 */
namespace ZalroRo.Application.Data.Bulk
{
    public class BulkProgram : BulkElementBase
    {
        public ProgramSettingDataSet DataSet { get; private set; }

        public BulkProgram(ProgramSettingDataSet dataSet, string dataName, int unitValue) : base(dataName, unitValue)
        {
            DataSet = dataSet;
        }
    }
}
