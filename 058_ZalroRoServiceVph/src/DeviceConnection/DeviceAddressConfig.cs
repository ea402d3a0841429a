/*
 * Holds the parameter and function lists read from an XML document whose root is settings, with
 * each list wrapped in a parameters or functions element. Lookups by name go through GetParameter,
 * which scans the parameter list in order.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// デバイスのアドレス設定
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
	[XmlRoot("settings")]
	public class DeviceAddressConfig
	{
		/// <summary>
		/// パラメータ設定
		/// </summary>
		private List<Parameter> parameters_;

		/// <summary>
		/// 機能設定
		/// </summary>
		private List<Function> functions_;

		/// <summary>
		/// パラメータ設定
		/// </summary>
		[XmlArray("parameters")]
		[XmlArrayItem("parameter")]
		public List<Parameter> Parameters
		{
			get
			{
				return parameters_;
			}
			set
			{
				parameters_ = value;
			}
		}

		/// <summary>
		/// 機能設定
		/// </summary>
		[XmlArray("functions")]
		[XmlArrayItem("function")]
		public List<Function> Functions
		{
			get
			{
				return functions_;
			}
			set
			{
				functions_ = value;
			}
		}

		/// <summary>
		/// 指定したパラメータを取得
		/// </summary>
		/// <param name="name">パラメータの識別名</param>
		/// <returns>パラメータ</returns>
		public Parameter GetParameter(string name)
		{
			// List.Find returns the first parameter whose ParameterName equals name by ordinal
			// string comparison, or null when none matches; if Parameters was never assigned, the
			// list is null and this line throws.
			return Parameters.Find(p => (p.ParameterName == name));
		}
	}
}
