/*
 * Reads the engineering unit from device address D0946 as a long value and wraps it in a Unit. It
 * also describes that same address and long type as a memory range, so both methods must keep the
 * same address and type.
 */
using ZalroRo.DeviceValue;
using ZalroRo.Service.DeviceAccess;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Service.UnitSystem.Implementation;

namespace ZalroRo.Service.UnitSystem.Implementation
{
    /// <summary>
    /// 工程単位情報提供サービスモジュール
    /// </summary>
    public class ProvideUnitService : ServiceBase, IProvideUnitService
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ProvideUnitService()
        {
        }

        /// <summary>
        /// 単位情報の受領
        /// </summary>
        /// <returns>工程単位</returns>
        public Unit RecieveUnit()
        {
            // Each call reads the device again through the scheduler_ field; nothing is cached.
            return new Unit(DeviceAccesser.RecieveLongData(scheduler_, "D0946"));
        }

        /// <summary>
        /// 単位情報の指定のメモリ領域を生成する
        /// </summary>
        /// <returns>単位情報の指定のメモリ領域</returns>
        public MemoryRange CreateUnitMemory()
        {
            // The address and long type must match those read in RecieveUnit, or this range would
            // describe a different value.
            return new MemoryRange(new DeviceAddress("D0946"), DeviceValueTypes.Long);
        }
    }
}
