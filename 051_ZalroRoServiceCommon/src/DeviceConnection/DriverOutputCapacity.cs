/*
 * Fifth driver level: a group sharing Capacity that exposes the capacity and its translated
 * caption from the first driver, and splits into main-power nodes by MainPowerTypeKey.
 */
using ZalroRo.Service.DeviceConnection;
using System;
using System.Collections.Generic;
using ZalroRo.Application.Xml;

namespace ZalroRo.Service.Common.DeviceConnection
{
    public class DriverOutputCapacity : DriverPowerInput, IDriverOutputCapacity
    {
        public DriverOutputCapacity(CommonDeviceConnectService service, IList<ServoDriver> drivers)
            : base(service, drivers)
        {
        }

        public IList<IDriverMainPower> EnumDriverMainPower(ServoDriver select,
            out DriverMainPower selected)
        {
            return EnumDriverObject<IDriverMainPower, DriverMainPower, String>(
                (service, drivers) => new DriverMainPower(service, drivers),
                driver => driver.MainPowerTypeKey,
                service_,
                drivers_,
                select,
                out selected);
        }

        #region IDriverOutputCapacity 成員(explicit)

        int IDriverOutputCapacity.OutputCapacity
        {
            // When built by EnumDriverOutputCapacity, every driver of the group has this Capacity.
            get { return drivers_[0].Capacity; }
        }

        string IDriverOutputCapacity.OutputCapacityCaption
        {
            get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].CapacityCaption); }
        }

        IList<IDriverMainPower> IDriverOutputCapacity.EnumDriverMainPower()
        {
            DriverMainPower selected;
            // With a null select no child is marked, so the out value stays null and is discarded.
            return this.EnumDriverMainPower(null, out selected);
        }
        #endregion
    }
}
