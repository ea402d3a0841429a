namespace ZalroRo.Service.Vph
{
	/// <summary>
	/// サービス初期化情報
	/// </summary>
	public class VphServiceInitInfo
	{
		/// <summary>
		/// サーボの設定ファイルのパス
		/// </summary>
		public string DeviceXmlPath { get; set; }

		/// <summary>
		/// モータの設定ファイルのパス
		/// </summary>
		public string MotorXmlPath { get; set; }

		/// <summary>
		/// エンコーダ1の設定ファイルのパス
		/// </summary>
		public string Encoder1XmlPath { get; set; }

		/// <summary>
		/// エンコーダ2の設定ファイルのパス
		/// </summary>
		public string Encoder2XmlPath { get; set; }

		/// <summary>
		/// 磁極センサの設定ファイルのパス
		/// </summary>
		public string MagneticPoleSensorXmlPath { get; set; }

		/// <summary>
		/// 画像のあるフォルダのパス
		/// </summary>
		public string ImageDir { get; set; }

		/// <summary>
		/// リソースマネージャ
		/// </summary>
		public IResourceManager ResourceManager { get; set; }
	}
}
