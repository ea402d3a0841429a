/*
 * Reads AutoTuningWindowData from an XML file and writes one back through XmlSerializer, using
 * UTF-8 without a byte order mark both ways. Save does not take data from the caller; it
 * serializes a new object filled by InitAutoTuningWindowData.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.AutoTuningFile
{
    /// <summary>
    /// Auto Tuning File
    /// </summary>
    public class AutoTuningFile : FileBase
    {
        /// <summary>
        /// Read AutoTuning File
        /// </summary>
        public void Load(string path, ref AutoTuningWindowData result)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(AutoTuningWindowData));

            using (StreamReader reader = new StreamReader(path, new UTF8Encoding(false)))
            {
                // The ref target is assigned only after Deserialize returns, so if it throws, the
                // caller's object is left as it was.
                result = (AutoTuningWindowData)deserializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Save AutoTuning File
        /// </summary>
        public void Save(string path)
        {
            AutoTuningWindowData data = new AutoTuningWindowData();
            data.InitAutoTuningWindowData();

            XmlSerializer serializer = new XmlSerializer(typeof(AutoTuningWindowData));

            // The false argument overwrites any existing file instead of appending to it.
            using (StreamWriter writer = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                serializer.Serialize(writer, data);
            }
        }

    }
}
