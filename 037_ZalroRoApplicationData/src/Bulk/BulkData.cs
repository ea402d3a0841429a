/*
 * Bundles a parameter set with an optional program set, an optional indirect-data set and an FB
 * filter selection number. Every setter is private, so all values are fixed at construction.
 */
namespace ZalroRo.Application.Data.Bulk
{
    public class BulkData
    {
        public BulkParameter Parameter { get; private set; }

        public BulkProgram Program { get; private set; }

        public BulkIndirectData IndirectData { get; private set; }

        public int FBFilterSettingSelection { get; private set; }

        public BulkData(BulkParameter parameter, BulkProgram program, BulkIndirectData indirectData, int fbFilterSetting = 0)
        {
            Parameter = parameter;
            Program = program;
            IndirectData = indirectData;
            FBFilterSettingSelection = fbFilterSetting;
        }

        /// <summary>
        /// In this parameter-only form, Program and IndirectData stay null, so code reading them
        /// must check for null first.
        /// </summary>
        public BulkData(BulkParameter parameter, int fbFilterSetting = 0)
        {
            Parameter = parameter;
            FBFilterSettingSelection = fbFilterSetting;
        }

    }
}
