using System;
using System.Collections.Generic;

namespace ZalroRo.Service.UnitSystem
{
	public class Unit
	{
		private Int32 deviceValue_;

		/// <summary>
		/// 単位設定値
		/// </summary>
		public Int32 DeviceValue
		{
			get
			{
				return deviceValue_;
			}
		}

		/// <summary>
		/// SI接頭辞の格納値(単位キャプション値)
		/// </summary>
		public Int32 CaptionValue
		{
			get
			{
				return GetDigitValue(2);
			}
		}

		/// <summary>
		/// 精度設定値
		/// </summary>
		public Int32 PrecisionValue
		{
			get
			{
				return GetDigitValue(3);
			}
		}

		/// <summary>
		/// コンストラクタ
		/// 単位設定値を直接指定する場合
		/// </summary>
		/// <param name="deviceValue">単位設定値</param>
		public Unit(Int32 deviceValue)
		{
			deviceValue_ = deviceValue;
		}

		/// <summary>
		/// コンストラクタ
		/// SIキャプション値と精度設定値を指定する場合
		/// </summary>
		/// <param name="captionValue">SIキャプション値</param>
		/// <param name="precisionValue">精度設定値</param>
		public Unit(Int32 captionValue, Int32 precisionValue)
		{
			// Caption goes in the tens digit and precision in the hundreds, so each must be 0 to 9
			// or it spills into the next digit. Example: (5, 3) gives 350.
			deviceValue_ = (captionValue * 10) + (precisionValue * 100);
		}

		/// <summary>
		/// SI接頭辞を文字列に変換
		/// </summary>
		/// <param name="captionList">SI接頭辞表</param>
		public String ToCaption(List<String> captionList)
		{
			Int32 captionIndex = GetDigitValue(2);
			// A negative device value yields a negative index, and a digit past the list's end
			// throws ArgumentOutOfRangeException.
			return captionList[captionIndex];
		}
		

		/// <summary>
		/// 精度補正値を取得
		/// </summary>
		/// <param name="precisionList">精度補正値表</param>
		public Double ToPrecision(List<Double> precisionList)
		{
			Int32 precisionIndex = GetDigitValue(3);
			return precisionList[precisionIndex];
		}

		/// <summary>
		/// 単位を更新
		/// </summary>
		/// <param name="deviceValue">単位</param>
		public void Update(Int32 deviceValue)
		{
			deviceValue_ = deviceValue;
		}

		/// <summary>
		/// digit桁目の値を抽出
		/// </summary>
		/// <param name="digit">右から数えた桁</param>
		private Int32 GetDigitValue( Int32 digit )
		{
			// 右からdigit桁目までの数値を取得
			int lowerValue = deviceValue_ % (Int32)Math.Pow(10, digit);

			// 右からdigit桁目に移動(右に１桁ずつシフト)
			for (int i = 0; i < digit - 1; i++)
			{
				// Dropping digit-1 low digits leaves the wanted digit, so the ones digit and
				// anything above the hundreds are never read. Example: 1352 with digit 2 becomes
				// 52, then 5.
				lowerValue = lowerValue / 10;
			}

			return lowerValue;
		}

	}
}
