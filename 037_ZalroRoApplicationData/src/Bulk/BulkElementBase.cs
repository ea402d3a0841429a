/*
 * Base for bulk items: it holds a data name and an integer unit value, both set once. The
 * one-argument constructor leaves UnitValue at 0.
 */
namespace ZalroRo.Application.Data.Bulk
{
    public class BulkElementBase
    {
        public string DataName { get; private set; }

        public int UnitValue { get; private set; }

        public BulkElementBase(string dataName)
        {
            DataName = dataName;
        }

        public BulkElementBase(string dataName, int unitValue) : this(dataName)
        {
            UnitValue = unitValue;
        }
    }
}
