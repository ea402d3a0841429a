/*
 * Reads a Unit from device address D0946 and builds a matching long-typed memory range for that
 * address.
 */
using ZalroRo.Service.UnitSystem;
using ZalroRo.DeviceValue;
using ZalroRo.Service.DeviceAccess;

namespace ZalroRo.Service.UnitSystem.Implementation
{
    public class ProvideUnitService: ZalroRo.Service.ServiceBase
    {
        public ProvideUnitService():base()
        {
        }

        public Unit RecieveUnit()
        {
            int data =  DeviceAccesser.RecieveLongData(scheduler_, "D0946");
            var unit = new Unit(data);
            return unit;
        }
  
        public MemoryRange CreateUnitMemory()
        {
            // Address and Long type mirror the read in RecieveUnit; changing one without the other
            // splits them.
            var unitMemory = new MemoryRange( new DeviceAddress("D0946"),
                                               DeviceValueTypes.Long);
            return unitMemory;
        }

    }
}
