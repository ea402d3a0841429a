/*
 * Fourth driver level: a group sharing InputPowerValue that exposes the input power type, value
 * and translated caption from its first driver, and splits into output-capacity nodes by Capacity.
 */
using ZalroRo.Service.DeviceConnection;
using System.Collections.Generic;
using ZalroRo.Application.Xml;

namespace ZalroRo.Service.Common.DeviceConnection
{
    public class DriverPowerInput : DriverFunction, IDriverPowerInput
    {
        public DriverPowerInput(CommonDeviceConnectService service, IList<ServoDriver> drivers) : base(service, drivers)
        {
        }

        public IList<IDriverOutputCapacity> EnumDriverOutputCapacity(ServoDriver select, out DriverOutputCapacity selected)
        {
            return EnumDriverObject<IDriverOutputCapacity, DriverOutputCapacity, int>(
                (service, drivers) => new DriverOutputCapacity(service, drivers),
                driver => driver.Capacity,
                service_,
                drivers_,
                select,
                out selected);
        }

        #region IDriverPowerInput 成員(explicit)

        int IDriverPowerInput.InputPowerType
        {
            // Taken from the first driver only; this level is grouped by InputPowerValue, so the
            // type shown is the first driver's.
            get { return drivers_[0].InputPowerType; }
        }

        int IDriverPowerInput.InputPowerValue
        {
            get { return drivers_[0].InputPowerValue; }
        }

        string IDriverPowerInput.InputPowerCaption
        {
            get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].InputPowerCaption); }
        }

        IList<IDriverOutputCapacity> IDriverPowerInput.EnumDriverOutputCapacity()
        {
            DriverOutputCapacity selected;
            // A null select leaves the out value null, so callers of the interface get only the
            // list.
            return this.EnumDriverOutputCapacity(null, out selected);
        }
        #endregion
    }
}
