/*
 * Last driver level: a group keyed by MainPowerTypeKey that exposes the main power type, key,
 * caption and its first driver. It hands the whole group to the device-connect service to list
 * motor product classifications.
 */
using ZalroRo.Service.DeviceConnection;
using System.Collections.Generic;
using ZalroRo.Application.Xml;

namespace ZalroRo.Service.Common.DeviceConnection
{
    public class DriverMainPower : DriverOutputCapacity, IDriverMainPower
    {
        public DriverMainPower(CommonDeviceConnectService service, IList<ServoDriver> drivers)
            : base(service, drivers)
        {
        }

        public IList<IMotorProductClassification> EnumMotorProductClassfication(ServoMotor select,
            out MotorProductClassification selected)
        {
            // The whole group, not just its first driver, is passed with select to
            // CommonDeviceConnectService, which produces both the list and the out value.
            return service_.EnumMotorProductClassfication(this.drivers_, select, out selected);
        }

        #region IDriverMainPower 成員(explicit)

        int IDriverMainPower.MainPowerType
        {
            get { return drivers_[0].MainPowerType; }
        }

        string IDriverMainPower.MainPowerKey
        {
            get { return drivers_[0].MainPowerTypeKey; }
        }

        string IDriverMainPower.MainPowerCaption
        {
            get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].MainPowerTypeCaption); }
        }

        IDriver IDriverMainPower.Driver
        {
            // The first driver is returned as the representative of the group, matching how the
            // other properties read their values.
            get { return drivers_[0]; }
        }

        IList<IMotorProductClassification> IDriverMainPower.EnumMotorProductClassification()
        {
            MotorProductClassification selected;
            return this.EnumMotorProductClassfication(null, out selected);
        }
        #endregion
    }
}
