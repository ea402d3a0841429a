/*
 * Holds auto-tuning gain settings and raises the base data-changed event on every set. The
 * selection is range-checked against an item count chosen by the device series read from the
 * global variable set.
 */
using System;

namespace ZalroRo.Application.Data
{
	/// <summary>
	/// このクラスは、ゲイン値の変更管理を行うデータセットクラスです。<BR></BR>
	/// <BR>
	/// 【機能概要】<BR>
	/// ゲインの値を管理します。<BR>
	/// </BR>
	/// </summary>
	public class AutoTuningLevelSettingDataSet : ZalroRo.Common.Data.DataSet
	{
		private const int GAIN_SELECTION_ITEM_NUM_VC2 = 4;
		private const int GAIN_SELECTION_ITEM_NUM_VPS = 2;
		private const int GAIN_SELECTION_ITEM_NUM_VPH = 4;

		private const string VC2 = "VC2";
		private const string VPS = "VPS";
		private const string VPH = "VPH";

		private int gainSelection;

		/// <summary>
		/// 部分またはゲインの値を選択した場合の値を扱います。<BR></BR>
		/// </summary>
		public int GainSelection
		{
			get
			{
				return gainSelection;
			}
			set
			{
				// デバイスによって管理値が異なる
				// VC2: 4項目
				// VPS: 2項目
				// VPH: 4項目
				int limit = 0;
				// The device series string picks the item count; an unknown series leaves limit at
				// 0, so only -1 passes the check below.
				switch ((string)GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng))
				{
					case VC2:
						limit = GAIN_SELECTION_ITEM_NUM_VC2;
						break;
					case VPS:
						limit = GAIN_SELECTION_ITEM_NUM_VPS;
						break;
					case VPH:
						limit = GAIN_SELECTION_ITEM_NUM_VPH;
						break;
					default:
						limit = 0;
						break;
				}
				
				// The accepted range is -1 to limit-1, e.g. VPS allows -1, 0 and 1; a rejected
				// value is dropped silently.
				if (value >= -1 && value < limit)
				{
					gainSelection = value;
				}
				
				// Fires even when the value was rejected, passing the unchanged stored selection.
				base.FireDataChangedEvent(gainSelection);
			}
		}

		private int gainValue;

		/// <summary>
		/// 一般またはゲインの値を数値で入力した場合の値を扱います。<BR></BR>
		/// </summary>
		public int GainValue
		{
			get
			{
				return gainValue;
			}
			set
			{
				gainValue = value;
				base.FireDataChangedEvent(gainValue);
			}
		}

		public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
		{
			// 対応していなければfalse
			object value = (false);
			GlobalVariableSet globalSet = GlobalVariableSet.Instance;
			if (globalSet.Contains(key))
			{
				if (globalSet.GetValueType(key) == typeof(string))
				{
					value = globalSet.GetValue(key) as string;
				}
				else if (globalSet.GetValue(key).GetType() == typeof(bool))
				{
					value = globalSet.GetValue(key);
				}
			}

			return value;
		}
	}
}
