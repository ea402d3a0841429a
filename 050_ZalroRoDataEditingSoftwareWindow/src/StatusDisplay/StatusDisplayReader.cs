/*
 * Loads the status display file through the generic reader and then cascades each group's settings
 * into its subgroups.
 */
using System.Xml.Serialization;

using ZalroRo.SystemCommon;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    ///     実データ表示の設定ファイルを読み込むクラスです。
    /// </summary>
    public class StatusDisplayReader : WindowSettingsReader
    {
        /// <summary>
        ///     指定されたファイルから実データ表示の設定情報を読み込みます。
        /// </summary>
        /// <param name="filepath">設定ファイルへのパス</param>
        /// <returns>実データ表示の設定情報</returns>
        public static StatusDisplay LoadSettingsFile(string filepath)
        {
            var statusDisplay = LoadSettingsFile<StatusDisplay>(filepath);
            // Cascading must follow deserialization, since it depends on the Specified flags
            // XmlSerializer sets while reading.
            statusDisplay?.CopyToSubGroup();
            return statusDisplay;
        }
    }
}
