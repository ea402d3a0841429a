/*
 * Subclasses ParameterSettingFile but adds nothing of its own: when parameters are loaded, it
 * passes the loaded data set straight to the base handler.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Utility;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files
{
    /// <summary>
    /// ParameterSettingFileCommon
    /// </summary>
    public class ParameterSettingFileCommon : ParameterSettingFile
    {
        protected override void OnParameterLoaded(ParameterSettingDataSet ds)
        {
            base.OnParameterLoaded(ds);
        }

    }
}
