/*
 * Root object for the encoder-1 XML file: the motor_keys root holds motor_encoder elements
 * directly, with no wrapper, and each becomes one Encoder1.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// エンコーダ1設定クラス
	/// </summary>
	[XmlRoot("motor_keys")]
	public class Encoder1Config
	{
		/// <summary>
		/// エンコーダ1設定
		/// </summary>
		private List<Encoder1> encoders_;

		/// <summary>
		/// エンコーダ1設定
		/// </summary>
		[XmlElement("motor_encoder")]
		public List<Encoder1> Encoders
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
