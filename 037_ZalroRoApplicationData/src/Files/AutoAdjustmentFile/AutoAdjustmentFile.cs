/*
 * Reads an AutoAdjustmentWindowData object from an XML file and writes one back. Save builds a
 * fresh object through InitAutoAdjustmentWindowData, so it always writes the default settings.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.AutoAdjustmentFile
{
    public class AutoAdjustmentFile : FileBase
    {
        public void Load(string path, ref AutoAdjustmentWindowData result)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AutoAdjustmentWindowData));

            // Deserialisation finishes before result is assigned. A missing or malformed file
            // throws and leaves the caller's variable unchanged.
            using (StreamReader sr = new StreamReader(path, new UTF8Encoding(false)))
                result = (AutoAdjustmentWindowData)serializer.Deserialize(sr);
        }

        public void Save(string path)
        {
            AutoAdjustmentWindowData fileData = new AutoAdjustmentWindowData();
            fileData.InitAutoAdjustmentWindowData();

            XmlSerializer serializer = new XmlSerializer(typeof(AutoAdjustmentWindowData));

            using (StreamWriter sw = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                serializer.Serialize(sw, fileData);
            }
        }
    }
}
