using System.Collections.Generic;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// エンコーダ分解能クラス
	/// </summary>
	public class EncoderResolution : IEncoderResolution
	{
		#region IEncoderResolution メンバ

		/// <summary>
		/// エンコーダ分解能
		/// </summary>
		int IEncoderResolution.EncoderResolution
		{
			// A missing or non-numeric P061 is reported as 0 instead of null.
			get { return encoders_[0].EncoderResolution.GetValueOrDefault(); }
		}

		/// <summary>
		/// エンコーダー識別名
		/// </summary>
		public string EncoderKey
		{
			get { return encoders_[0].EncoderKey; }
		}

		/// <summary>
		/// エンコーダ分解能情報の表示
		/// </summary>
		public bool IsEncoderResolutionVisible
		{
			// Only the value 1 means visible; the default -1 and any other value hide the item.
			get { return encoders_[0].EncoderResolutionVisibility == 1; }
		}

		/// <summary>
		/// 磁極センサの表示
		/// </summary>
		public bool IsPoleSenserVisible
		{
			get { return encoders_[0].MagneticPoleSensorVisibility == 1; }
		}

		/// <summary>
		/// エンコーダ分解能 P6.1
		/// </summary>
		string IEncoderResolution.P061
		{
			get { return encoders_[0].P061; }
		}

		/// <summary>
		/// 一回転パルス数 P6.2
		/// </summary>
		string IEncoderResolution.P062
		{
			get { return encoders_[0].P062; }
		}

		/// <summary>
		/// 基準パルス数 P6.3
		/// </summary>
		string IEncoderResolution.P063
		{
			get { return encoders_[0].P063; }
		}

		/// <summary>
		/// 基準パルス数 P6.4
		/// </summary>
		string IEncoderResolution.P064
		{
			get { return encoders_[0].P064; }
		}

		/// <summary>
		/// アブソリュート数 P6.5
		/// </summary>
		string IEncoderResolution.P065
		{
			get { return encoders_[0].P065; }
		}

		/// <summary>
		/// 最大ｍ番 P6.6
		/// </summary>
		string IEncoderResolution.P066
		{
			get { return encoders_[0].P066; }
		}

		/// <summary>
		/// 角度調整係数 P6.7
		/// </summary>
		string IEncoderResolution.P067
		{
			get { return encoders_[0].P067; }
		}

		/// <summary>
		/// パルス数比（１回転パルス数）
		/// </summary>
		string IEncoderResolution.P069
		{
			get { return encoders_[0].P069; }
		}

		#endregion IEncoderResolution メンバ

		/// <summary>
		/// サービス
		/// </summary>
		protected VphDeviceConnectService service_;

		/// <summary>
		/// Encoderの情報
		/// </summary>
		protected List<Encoder1> encoders_ = new List<Encoder1>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="service">サービス</param>
		/// <param name="encoders">エンコーダの設定情報配列</param>
		public EncoderResolution(VphDeviceConnectService service, IList<Encoder1> encoders)
		{
			service_ = service;

			// The list is copied, so later changes to the caller's list do not affect this object;
			// only the first encoder is ever read.
			encoders_.AddRange(encoders);
		}
	}
}
