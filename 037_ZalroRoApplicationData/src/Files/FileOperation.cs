/*
 * Reads and writes configuration roots as XML through XmlSerializer, using UTF-8 without a byte
 * order mark.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files
{
    public class FileOperation
    {
        public static T Load<T>(string filePath) where T : ConfigDataBase
        {
            T retValue = default(T);

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            // A missing file throws FileNotFoundException. Malformed XML surfaces from Deserialize
            // as InvalidOperationException.
            using (var file = new StreamReader(filePath, new UTF8Encoding(false)))
            {
                retValue = (T)serializer.Deserialize(file);
            }

            return retValue;
        }

        /// <summary>
        /// Writes defaults, not caller data. It creates a new T through its public parameterless
        /// constructor, fills it with CreateInitialData and overwrites any existing file.
        /// </summary>
        public static void Save<T>(string filePath) where T : ConfigDataBase
        {
            T data = Activator.CreateInstance(typeof(T)) as T;
            data.CreateInitialData();

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (var file = new StreamWriter(filePath, false, new UTF8Encoding(false)))
            {
                serializer.Serialize(file, data);
            }
        }
    }
}
