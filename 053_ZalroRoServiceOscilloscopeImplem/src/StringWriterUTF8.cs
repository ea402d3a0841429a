/*
 * A StringWriter whose Encoding property reports UTF-8, so writers that consult it, such as an
 * XmlWriter declaration, state UTF-8.
 */
using System.Text;
using System.IO;

namespace ZalroRo.Service.Oscilloscope.Implementation
{
    /// <summary>
    /// UTF8エンコーダを利用する文字列ライターです。
    /// </summary>
    public class StringWriterUTF8 : StringWriter
    {
        /// <summary>
        /// 文字列エンコード
        /// </summary>
        public override Encoding Encoding
        {
            get
            {
                return Encoding.UTF8;
            }
        }
    }
}
