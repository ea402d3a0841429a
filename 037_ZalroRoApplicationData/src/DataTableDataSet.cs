/*
 * Subclasses the common DataSet, adding nothing beyond a constructor that forwards to the base.
 */
using ZalroRo.Common.Data;

namespace ZalroRo.Application.Data
{
    public class DataTableDataSet : ZalroRo.Common.Data.DataSet
    {
        public DataTableDataSet()
            : base()
        {
        }
    }
}
