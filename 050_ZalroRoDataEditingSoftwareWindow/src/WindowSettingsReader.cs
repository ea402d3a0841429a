/*
 * Reads any WindowSettingsBase subtype from an XML file with XmlSerializer, turning every failure
 * into a ZalroRoException.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

using ZalroRo.SystemCommon;

namespace ZalroRo.DataEditingSoftware.WindowSettings
{
    /// <summary>
    /// 画面ごとの設定ファイルを読み込むクラスです。
    /// </summary>
    public class WindowSettingsReader
    {
        /// <summary>
        /// 指定されたファイルから画面の設定情報を読み込みます。
        /// </summary>
        /// <typeparam name="T">画面設定の型</typeparam>
        /// <param name="filePath">設定ファイルへのパス</param>
        /// <returns>画面設定</returns>
        public static T LoadSettingsFile<T>(string filePath)
            where T : WindowSettingsBase
        {
            T settings = null;

            try
            {
                var serializer = new XmlSerializer(typeof(T));
                // StreamReader decodes the file as UTF-8; the false argument only concerns writing
                // a byte order mark, and a leading mark in the file is still recognised and
                // skipped.
                using (var readStream = new StreamReader(filePath, new UTF8Encoding(false)))
                {
                    settings = (T)serializer.Deserialize(readStream);
                }
            }
            catch (Exception ex)
            {
                // Missing files, access errors and malformed XML all end here, wrapped together
                // with the original exception.
                throw new ZalroRoException(ex, "commonControlSettingFileError", Array.Empty<object>());
            }
            return settings;
        }
    }
}
