/*
 * Supplies services with the paths of their XML and image resources, looks up device parameters by
 * number, series, classification and function, and translates strings.
 */
using System.Collections.Generic;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service
{
    public interface IResourceManager
    {
        string DeviceXmlPath { get; }
        string MotorXmlPath { get; }
        string Encoder1XmlPath { get; }
        string Encoder2XmlPath { get; }
        string MagneticPoleSensorXmlPath { get; }
        string DeviceAddressXmlPath { get; }
        string SelectDeviceVisibilityPath { get; }
        string SelectDeviceWindowSettingPath { get; }
        string ImageDir { get; }
        /// <summary>
        /// defaultValue falls back to default(T), e.g. 0 for int or null for string.
        /// </summary>
        DeviceParameter<T> GetDeviceParameter<T>(string paramNo, string series, string classfication, string function, T defaultValue = default(T));
        IList<DeviceParameter<T>> GetDeviceParameters<T>(string paramNo, string series, string classfication, string function, T defaultValue = default(T));
        string TranslateString(string src);
    }
}
