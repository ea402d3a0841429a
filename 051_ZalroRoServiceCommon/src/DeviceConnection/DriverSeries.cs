/*
 * Top level of the driver drill-down: a group of drivers that exposes the series key and
 * translated series caption from its first driver, and splits itself into sub-series nodes.
 */
using ZalroRo.Service.DeviceConnection;
using System;
using System.Collections.Generic;
using ZalroRo.Application.Xml;

namespace ZalroRo.Service.Common.DeviceConnection
{
    public class DriverSeries : DriverBase, IDriverSeries
    {
        public DriverSeries(CommonDeviceConnectService service, IList<ServoDriver> drivers) : base(
            service, drivers)
        {
        }

        public IList<IDriverSubSeries> EnumDriverSubSeries(ServoDriver select,
            out DriverSubSeries selected)
        {
            // Children are grouped by each driver's DriverSubSeries value, the same value the
            // child node later translates for its caption.
            return EnumDriverObject<IDriverSubSeries, DriverSubSeries, String>(
                (service, drivers) => new DriverSubSeries(service, drivers),
                driver => driver.DriverSubSeries,
                service_,
                drivers_,
                select,
                out selected);
        }

        #region IDriverSeries 成員(explicit)
        string IDriverSeries.DriverSeriesKey
        {
            // Reading drivers_[0] requires a non-empty group; the constructor accepts whatever
            // list it is given.
            get { return drivers_[0].DriverSeriesKey; }
        }

        string IDriverSeries.DriverSeriesCaption
        {
            get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].DriverSeries); }
        }

        IList<IDriverSubSeries> IDriverSeries.EnumDriverSubSeries()
        {
            // The null select passed below keeps this out value null.
            DriverSubSeries selected;
            return this.EnumDriverSubSeries(null, out selected);
        }
        #endregion
    }
}
