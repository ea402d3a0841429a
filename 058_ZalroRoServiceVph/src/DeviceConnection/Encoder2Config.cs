/*
 * Root object for the encoder-2 XML file: the enc_keys root holds enc-key elements directly,
 * without a wrapper, and each becomes one Encoder2.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// エンコーダ2エンコーダ設定クラス
	/// </summary>
	[XmlRoot("enc_keys")]
	public class Encoder2Config
	{
		/// <summary>
		/// エンコーダ2エンコーダ設定
		/// </summary>
		private List<Encoder2> encoders_;

		/// <summary>
		/// エンコーダ2エンコーダ設定
		/// </summary>
		[XmlElement("enc-key")]
		public List<Encoder2> Encoders
		{
			get
			{
				return encoders_;
			}
			set
			{
				encoders_ = value;
			}
		}
	}
}
