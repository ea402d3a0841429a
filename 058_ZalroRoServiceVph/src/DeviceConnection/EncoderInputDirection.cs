/*
 * Plain holder that pairs a numeric direction with its display text for the IEncoderInputDirection
 * interface. Both are auto-properties with public setters, filled by callers after the
 * parameterless constructor.
 */
using System.Diagnostics.CodeAnalysis;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// エンコーダ進み方向クラス
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
	public class EncoderInputDirection : IEncoderInputDirection
	{
		#region IEncoderInputDirection メンバ

		/// <summary>
		/// 方向プロパティ
		/// </summary>
		public int Direction
		{
			// Starts at 0, and Caption starts at null, until a caller sets them.
			get;
			set;
		}

		/// <summary>
		/// 表示内容プロパティ
		/// </summary>
		public string Caption
		{
			get;
			set;
		}

		#endregion IEncoderInputDircection メンバ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public EncoderInputDirection()
		{
		}
	}
}
