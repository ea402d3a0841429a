/*
 * Second level of the driver drill-down: a sub-series group whose key and translated caption come
 * from its first driver, and which splits into function nodes by DriverFunctionKey.
 */
using ZalroRo.Service.DeviceConnection;
using System.Collections.Generic;
using ZalroRo.Application.Xml;

namespace ZalroRo.Service.Common.DeviceConnection
{
    public class DriverSubSeries : DriverSeries, IDriverSubSeries
    {
        public DriverSubSeries(CommonDeviceConnectService service, IList<ServoDriver> drivers) :
            base(service, drivers)
        {
        }

        public IList<IDriverFunction> EnumDriverFunction(ServoDriver select, out DriverFunction selected)
        {
            return EnumDriverObject<IDriverFunction, DriverFunction, string>(
                (service, drivers) => new DriverFunction(service, drivers),
                driver => driver.DriverFunctionKey,
                service_,
                drivers_,
                select,
                out selected);
        }

        #region IDriverSubSeries 成員(explicit)
        string IDriverSubSeries.DriverSubSeriesKey
        {
            // The group was formed by DriverSubSeries values, while this key is read from the
            // first driver's DriverSubSeriesKey alone.
            get { return drivers_[0].DriverSubSeriesKey; }
        }

        string IDriverSubSeries.DriverSubSeriesCaption
        {
            get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].DriverSubSeries); }
        }

        IList<IDriverFunction> IDriverSubSeries.EnumDriverFunction()
        {
            // Passing null as select keeps the selected out value null.
            DriverFunction selected;
            return this.EnumDriverFunction(null, out selected);
        }
        #endregion
    }
}
