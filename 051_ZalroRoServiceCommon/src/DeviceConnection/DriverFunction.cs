/*
 * Third level of the driver drill-down: a group of drivers that exposes the function key and the
 * translated function caption, and splits into power-input nodes by InputPowerValue.
 */
using ZalroRo.Service.DeviceConnection;
using System.Collections.Generic;
using ZalroRo.Application.Xml;

namespace ZalroRo.Service.Common.DeviceConnection
{
    public class DriverFunction : DriverSubSeries, IDriverFunction
    {
        public DriverFunction(CommonDeviceConnectService service, IList<ServoDriver> drivers) : base(
            service, drivers)
        {
        }

        public IList<IDriverPowerInput> EnumDriverPowerInput(ServoDriver select,
            out DriverPowerInput selected)
        {
            return EnumDriverObject<IDriverPowerInput, DriverPowerInput, int>(
                (service, drivers) => new DriverPowerInput(service, drivers),
                driver => driver.InputPowerValue,
                service_,
                drivers_,
                select,
                out selected);
        }

        #region IDriverFunction 成員(explicit)
        string IDriverFunction.DriverFunctionKey
        {
            // When built by DriverSubSeries.EnumDriverFunction, every driver in the group shares
            // DriverFunctionKey, so the first driver stands for the group.
            get { return drivers_[0].DriverFunctionKey; }
        }

        string IDriverFunction.DriverFunctionCaption
        {
            get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].DriverFunction); }
        }

        IList<IDriverPowerInput> IDriverFunction.EnumDriverPowerInput()
        {
            DriverPowerInput selected;
            // Passing null as select leaves the out value null, and it is discarded here.
            return this.EnumDriverPowerInput(null, out selected);
        }
        #endregion
    }
}
