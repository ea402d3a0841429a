/*
 * Derives from the parameter setting file and overrides only the OnParameterLoaded hook, which
 * just forwards to the base version; all loading and conversion come from the base class.
 */
using ZalroRo.Common.Data;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Data;

using System.Windows;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files
{
    /// <summary>
    /// VPH パラメータ設定項目ファイルの処理を行う
    /// </summary>
    public class VPHParameterSettingFile : ParameterSettingFile
    {

        protected override void OnParameterLoaded(ParameterSettingDataSet ds)
        {
            base.OnParameterLoaded(ds);
        }


    }
}
