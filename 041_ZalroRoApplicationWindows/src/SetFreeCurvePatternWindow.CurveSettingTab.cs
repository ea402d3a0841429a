/*
 * Handles the curve-setting tab of the free curve pattern window: each input box (cycle time,
 * standard stroke, correction range, encoder resolution, start point offset) is checked when Enter
 * is pressed or focus leaves, then either stored in the shared data set ds or reverted to ds's
 * current value. Most handlers raise onDecidingFlg_ for the duration of the decision and clear it
 * afterwards. Changing the correction range also reshapes ds.PatternDataList, adding or trimming
 * points, and then resyncs the data window grid. The correction-amount graph scale is rebuilt from
 * ds positions and the scroll bar before redrawing. Helper methods show USB and data messages and
 * switch the window's communication state in GlobalVariableSet.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using System.Windows.Interop;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

using ZalroRo.Common.Graph;
using ZalroRo.Common.Data;
using ZalroRo.Common.Command;
using ZalroRo.Common.Config;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Usb;
using ZalroRo.Common.Log;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Mvvm;
using ZalroRo.Application.Data;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Application.DeviceOperation;
using System.Windows.Xps.Packaging;
using System.Printing;

namespace ZalroRo.Application.Windows
{
	/// <summary>
	/// SetFreeCurvePatternWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class SetFreeCurvePatternWindow : WindowBase
	{
		/// <summary>
		/// 絶対位置調整情報の値
		/// </summary>
		private struct ExpSetAbsInfo0
		{
			/// <summary>
			/// 設定分解能の初期値
			/// </summary>
			public int settingResolution_initialValue;

			/// <summary>
			/// 設定分解能の最小値
			/// </summary>
			public int settingResolution_min_value;

			/// <summary>
			/// 設定分解能の最大値
			/// </summary>
			public int settingResolution_max_value;

			/// <summary>
			/// 標準ストロークの初期値
			/// </summary>
			public int standardStroke_initialValue;

			/// <summary>
			/// 標準ストロークの単位
			/// </summary>
			public string? standardStroke_unit;

			/// <summary>
			/// 標準ストロークの最小値
			/// </summary>
			public int standardStroke_min_value;

			/// <summary>
			/// 標準ストロークの最大値
			/// </summary>
			public int standardStroke_max_value;

			/// <summary>
			/// 補正範囲の初期値
			/// </summary>
			public int correctionRange_initialValue;

			/// <summary>
			/// 補正範囲の単位
			/// </summary>
			public string? correctionRange_unit;

			/// <summary>
			/// 補正範囲の精度
			/// </summary>
			public double correctionRange_precision;

			/// <summary>
			/// 補正範囲の最小値
			/// </summary>
			public int correctionRange_min_value;

			/// <summary>
			/// 補正範囲の最大値
			/// </summary>
			public int correctionRange_max_value;

			/// <summary>
			/// ライナセンサの分解能の初期値
			/// </summary>
			public int linerSencerResolution_initialValue;

			/// <summary>
			/// ライナセンサの分解能の単位
			/// </summary>
			public string? linerSencerResolution_unit;

			/// <summary>
			/// ライナセンサの分解能の精度
			/// </summary>
			public double linerSencerResolution_precision;

			/// <summary>
			/// ライナセンサの分解能の最小値
			/// </summary>
			public int linerSencerResolution_min_value;

			/// <summary>
			/// ライナセンサの分解能の最大値
			/// </summary>
			public int linerSencerResolution_max_value;

			/// <summary>
			/// 開始点オフセットの初期値
			/// </summary>
			public int startingOffset_initialValue;

			/// <summary>
			/// 開始点オフセットの単位
			/// </summary>
			public string? startingOffset_unit;

			/// <summary>
			/// 開始点オフセットの最小値
			/// </summary>
			public int startingOffset_min_value;

			/// <summary>
			/// 開始点オフセットの最大値
			/// </summary>
			public int startingOffset_max_value;
		}

		/// <summary>
		/// Plain holder for the upper and lower limits, two unit strings, precision and min/max of
		/// the displacement amount; it has no behaviour of its own here.
		/// </summary>
		private struct ExpSetAbsInfo1
		{
			/// <summary>
			/// 移動量の上限値
			/// </summary>
			public int displacement_upper_value;

			/// <summary>
			/// 移動量の下限値
			/// </summary>
			public int displacement_lower_value;

			/// <summary>
			/// 移動量の単位1
			/// </summary>
			public string? displacement_unit1;

			/// <summary>
			/// 移動量の単位2
			/// </summary>
			public string? displacement_unit2;

			/// <summary>
			/// 移動量の精度
			/// </summary>
			public double displacement_precision;

			/// <summary>
			/// 移動量の最小値
			/// </summary>
			public int displacement_min_value;

			/// <summary>
			/// 移動量の最大値
			/// </summary>
			public int displacement_max_value;
		}

		/// <summary>
		/// Plain holder for a device number string, the per-cycle resolution and the time per
		/// cycle; nothing in this part of the class reads or writes it.
		/// </summary>
		private struct ExpSetCommons
		{
			/// <summary>
			/// 分解能デバイス番号
			/// </summary>
			public string? resolutionPerCycleDeviceNo;

			/// <summary>
			/// 設定分解能
			/// </summary>
			public int resolutionPerCycle;

			/// <summary>
			/// サイクル時間
			/// </summary>
			public double timePerCycle;
		}

		/// <summary>
		/// 表示設定の値
		/// </summary>
		private struct DisplaySetting
		{
			/// <summary>
			/// マスタ軸のスライダー位置
			/// </summary>
			public int sliderPosMasterAxis;

			/// <summary>
			/// スレーブ軸のスライダー位置
			/// </summary>
			public int sliderPosSlavePositional;

			/// <summary>
			/// パターン番号
			/// </summary>
			public int patternNo;

			/// <summary>
			/// フォントサイズの候補値
			/// </summary>
			public int[] fontSizes_value;

			/// <summary>
			/// フォントサイズの初期値
			/// </summary>
			public int fontSizes_initialValue;
		}

		/// <summary>
		/// アブソデータの特性
		/// </summary>
		private struct AbsoluteDataCaractor
		{
			/// <summary>
			/// 移動量の単位
			/// </summary>
			public string? unit;

			/// <summary>
			/// 移動量の精度
			/// </summary>
			public double precision;

			/// <summary>
			/// 説明
			/// </summary>
			public string? Explanation;

			/// <summary>
			/// 距離をもつかを調べる
			/// </summary>
			/// <returns>true:距離を持つ false:もたない</returns>
			public bool HasPrecision()
			{
				// A precision of exactly 0 or 1 counts as having no precision; any other value
				// does. For example, 0.01 gives true, while 1 and 0 both give false.
				return precision != 0 && precision != 1 ? true : false;
			}
		}

		/// <summary>
		/// 補正量グラフ用のスケール更新
		/// </summary>
		private void UpdateCorrectionAmountGraphScale()
		{
			// yScales is still null during initialisation, so the method does nothing until the
			// scales exist; index 2 is the scale this method rebuilds.
			if (yScales == null) return;

			// Resets the zoom to 1 before the range is set, so the range is applied unscaled; the
			// slider zoom is applied again afterwards.
			yScales[2].SetScaleAndScroll(1, null);
			// 開始点オフセットがON（可視状態）の場合
			if (ds.GetAbsCharControlVisibility(currentEncoder, ds.StartingOffsetVisibility) == Visibility.Visible)
			{
				// Converts the position limits to display units by multiplying by the encoder
				// resolution. For example, positions -100..100 with a resolution of 0.01 give a
				// range of -1..1. Both branches currently apply the same range, visibility and
				// decimal count.
				double tmpMax = ds.MaxPosition * ds.EncoderResolutionView;
				double tmpMin = ds.MinPosition * ds.EncoderResolutionView;
				yScales[2].SetRange(new Vector(tmpMin, tmpMax));
				yScales[2].Visible = true;
				yScales[2].DecimalPointNum = UnitUtility.GetPrecisionLength(ds.EncoderResolutionView);
			}
			// 開始点オフセットがOFF（不可視状態）の場合
			else
			{
				double tmpMax = ds.MaxPosition * ds.EncoderResolutionView;
				double tmpMin = ds.MinPosition * ds.EncoderResolutionView;
				yScales[2].SetRange(new Vector(tmpMin, tmpMax));
				yScales[2].Visible = true;
				yScales[2].DecimalPointNum = UnitUtility.GetPrecisionLength(ds.EncoderResolutionView);
			}

			// Applies the reciprocal of the slave-axis slider value as the zoom; a slider value of
			// 2 passes 0.5.
			yScales[2].SetScaleAndScroll(1.0d / slaveAxisRate_Slider.Value, null);

			//ずれの補正
			double shift = posScrollBar.ViewportSize / 2 * (double)(-1);
			// Snaps the scroll position down to a multiple of one tenth of the viewport. For
			// example, viewport 100 and value 25 give v = 20.
			double v = posScrollBar.Value / (posScrollBar.ViewportSize * 0.1);
			v = Math.Floor(v) * (posScrollBar.ViewportSize * 0.1);
			// With viewport 100 and v = 20, shift is -50 and wariai = (-100 - 20) / -50 = 2.4, so
			// Start is multiplied by 2.4; at v = 0 the factor is 2.
			double wariai = (-posScrollBar.ViewportSize - v) / shift;
			yScales[2].Start *= wariai;

			// Redraws only after the range, zoom and start have all been updated, so the graph
			// reflects the final scale.
			Draw();
		}

		#region カーブ設定タブ
		#region サイクル時間の処理

		/// <summary>
		/// サイクル時間のDecide処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cycleTime_TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter以外は無視
			if (e.Key != Key.Return) return;

			// The flag is raised only while the value is being decided and is cleared right after,
			// on both the valid and the invalid path.
			onDecidingFlg_ = true;

			TextBox? tb = sender as TextBox;
			if (tb != null)
				CycleTimeDecide(tb);

			onDecidingFlg_ = false;
		}

		/// <summary>
		/// サイクル時間のLostFocus処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cycleTime_TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			onDecidingFlg_ = true;

			TextBox? tb = sender as TextBox;
			if (tb != null)
				CycleTimeDecide(tb);

			onDecidingFlg_ = false;
		}

		/// <summary>
		/// サイクル時間の処理
		/// </summary>
		/// <param name="target"></param>
		private void CycleTimeDecide(TextBox target)
		{
			bool changeData = true;

			// 再計算
			string str = target.Text;
			double num = 0;

			// TryParse is used instead of Parse, so invalid text never throws and never shows a
			// dialog; the box is silently restored instead.
			if (double.TryParse(str, out num))
			{
				// 元の値と同じだったら、再計算しない
				if (ds.CycleTime == num)
					changeData = false;

				// Stores the parsed value even when it equals the old one; only the redraw is
				// skipped in that case.
				ds.CycleTime = num;
			}
			else
			{
				// 数値じゃない値が入力された場合は数値表示に戻す
				target.Text = ds.CycleTime.ToString("F" + P801DecimalPointNum.ToString());
				// The restore uses P801DecimalPointNum decimals, but the following line rewrites
				// cycleTime_TextBox with two decimals anyway.
				changeData = false;
			}

			// The box is always rewritten with two decimals, whether or not the input parsed. For
			// example, input "1.5" is shown back as "1.50".
			cycleTime_TextBox.Text = ds.CycleTime.ToString("F2");//サイクル時間 更新

			// まだ初期化中なら、描画処理と座標の確定処理は行わない
			if (yScales == null) return;

			// 再計算
			if (changeData)
				DrawCurve();
		}
		#endregion サイクル時間の処理

		/// <summary>
		/// GotFocusイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void commonTabItem_GotFocus(object sender, RoutedEventArgs e)
		{
			// Refreshes the cycle time display whenever the tab gets focus; the null checks make
			// this a no-op if the box or the data set is not yet assigned.
			if (cycleTime_TextBox != null && ds != null)
				cycleTime_TextBox.Text = ds.CycleTime.ToString("F2");//サイクル時間 更新
		}

		#region 標準ストロークの処理
		/// <summary>
		/// 標準ストローク LostFocus処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void standardStrokeTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// Unlike the other LostFocus handlers, this one does not raise onDecidingFlg_ around
			// the decision.
			TextBox? tb = sender as TextBox;
			if (tb != null)
				DecideStandardStroke(tb);
		}

		/// <summary>
		/// 標準ストロークの決定処理
		/// </summary>
		/// <param name="target"></param>
		private void DecideStandardStroke(TextBox target)
		{
			// 再計算
			string text = target.Text;
			int val = 0;
			string? error = null;

			try
			{
				// Int32.Parse reports bad text through exceptions. For example, "abc" yields
				// INPUT_STRING_ERROR, "99999999999" overflows and yields INPUT_VALUE_ERROR, and a
				// parsed value that fails the data set's range check also yields
				// INPUT_VALUE_ERROR.
				val = Int32.Parse(text);

				if (!ds.IsInRangeMarkerStandardStroke(val))
				{
					error = INPUT_VALUE_ERROR;
				}
			}
			catch (FormatException)
			{
				error = INPUT_STRING_ERROR;
			}
			catch (OverflowException)
			{
				error = INPUT_VALUE_ERROR;
			}

			if (error is null)
			{
				ds.MarkerStandardStroke = val;
			}
			else
			{
				// On any error the user sees a stop dialog, and the box is reset to the stroke
				// value still held in ds, so ds is never changed by invalid input.
				MessageBox.Show(error, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Stop);

				target.Text = ds.MarkerStandardStroke.ToString();
			}
		}

		/// <summary>
		/// 標準ストローク KeyDown処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void standardStrokeTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter以外は無視
			if (e.Key != Key.Return) return;

			onDecidingFlg_ = true;

			TextBox? tb = sender as TextBox;
			if (tb != null)
				DecideStandardStroke(tb);

			onDecidingFlg_ = false;
		}
		#endregion 標準ストロークの処理

		#region 補正範囲の処理
		/// <summary>
		/// 補正範囲 LostFocus処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void correctingRangeTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			onDecidingFlg_ = true;

			TextBox? tb = sender as TextBox;
			if (tb != null)
				DecideCorrectionRange(tb);

			onDecidingFlg_ = false;
		}

		/// <summary>
		/// 補正範囲の決定処理
		/// </summary>
		/// <param name="target"></param>
		private void DecideCorrectionRange(TextBox target)
		{
			// 共通化
			TextBox? tb = target;
			if (tb != null)
			{
				// 再計算
				string text = tb.Text;
                double val = 0;
				string? error = null;

				try
				{
                    // The value is validated against the data set's min and max before any pattern
                    // points are touched, so rejected input leaves PatternDataList untouched.
                    val = Double.Parse(text);

					if (val > ds.CorrectRangeMax || val < ds.CorrectRangeMin)
					{
                        error = INPUT_VALUE_ERROR;
					}
				}
				catch (FormatException)
				{
					error = INPUT_STRING_ERROR;
				}
				catch (OverflowException)
				{
					error = INPUT_VALUE_ERROR;
				}

				if (error is null)
				{

					// A larger range is applied without asking; a smaller one needs confirmation,
					// because the shrink path removes points beyond the new range. An equal value
					// changes nothing and leaves the text as typed.
					if (ds.CorrectRange < val)
					{
						CorrectionRangeChangedBigger(val);
					}
					else if (ds.CorrectRange > val)
					{
						if (MessageBox.Show(PATTERDATA_DELETE_MESSAGE, DIALOG_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
						{
							CorrectionRangeChangedSmaller(val);
						}
						else
						{
							// When the user declines, the box returns to the current range text
							// and no points are removed.
							tb.Text = ds.CorrectRangeViewString;
						}
					}
				}
				else
				{
					MessageBox.Show(error, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Stop);

					tb.Text = ds.CorrectRangeViewString;
				}
			}
		}

		/// <summary>
		/// 補正範囲拡大処理
		/// </summary>
		/// <param name="value"></param>
		private void CorrectionRangeChangedBigger(double value)
		{
			// Keeps the range from before the new text is assigned, so CheckPatterData below can
			// be given the old value.
			double precisionTemp = ds.CorrectRange;
			// Builds the number format from the precision by turning its 1 digit into 0. For
			// example, precision 0.01 gives the format "0.00", so 2.5 becomes "2.50", and
			// precision 1 gives "0".
			ds.CorrectRangeViewString = value.ToString(ds.CorrectRangePrecision.ToString("0.###############").Replace('1', '0'));

			// If the data set's check with the old range passes, the second point's X is moved to
			// the new range; otherwise a new point at the new range with slave position 0 is
			// appended.
			if (ds.CheckPatterData(2, precisionTemp, 0.0))
			{
				ds.PatternDataList[1].X = ds.CorrectRange;
			}
			else
			{
				Point p = new Point(ds.MasterLocation(ds.CorrectRange), ds.SlaveLocation(0.0));
				SetFreeCurvePatternDataSet.PatternData data = new SetFreeCurvePatternDataSet.PatternData(ds, p,
					INTERPOLATION_SETTING.InterpolationCandidate, INTERPOLATION_SETTING.InitIndex);
				ds.PatternDataList.Add(data);
			}

			// Cancels any pending grid edit before resyncing, so an edit in progress does not
			// write stale values back over the changed point list.
			dataWindow.parameterSetting_DataGrid.CancelEdit();
			dataWindow.SyncDataGrid(0);
		}

		/// <summary>
		/// 補正範囲縮小処理
		/// </summary>
		/// <param name="value"></param>
		private void CorrectionRangeChangedSmaller(double value)
		{
			// ds.CorrectRange is read after this assignment, so the trimming below uses whatever
			// range the data set holds once the new text is applied.
			ds.CorrectRangeViewString = value.ToString(ds.CorrectRangePrecision.ToString("0.###############").Replace('1', '0'));

			int startLimitCount = ds.PatternDataList.Count;
			int deleteCount = 0;
			// Counts points from the back of the list whose X is beyond the range, stopping at the
			// first one inside it. For example, with X values 0, 10, 20, 30 and a new range of 15,
			// deleteCount ends at 2.
			for (int i = 0; i < ds.PatternDataList.Count; i++)
			{
				if (ds.PatternDataList[startLimitCount - 1 - i].X <= ds.CorrectRange)
				{
					break;
				}
				deleteCount++;
			}

			// If only one point would remain, it is kept and its X is moved to the range. For
			// example, with X values 0, 10, 20, 30 and a range of 5, three points are removed and
			// the remaining point's X becomes 5.
			if (startLimitCount - deleteCount == 1)
			{
				// 最後の一個はゼロ開始点で固定
				ds.RemoveFromBack(deleteCount);
				ds.PatternDataList[ds.PatternDataList.Count - 1].X = ds.CorrectRange;
			}
			else
			{
				ds.RemoveFromBack(deleteCount);

				// Otherwise the list must end exactly at the range. In the range-15 example the
				// last remaining X is 10, so a point at 15 with slave position 0 is appended.
				if (ds.PatternDataList[ds.PatternDataList.Count - 1].X != ds.CorrectRange)
				{
					Point p = new Point(ds.MasterLocation(ds.CorrectRange), ds.SlaveLocation(0.0));
					SetFreeCurvePatternDataSet.PatternData data = new SetFreeCurvePatternDataSet.PatternData(ds, p,
						INTERPOLATION_SETTING.InterpolationCandidate, INTERPOLATION_SETTING.InitIndex);
					ds.PatternDataList.Add(data);
				}
			}

			dataWindow.parameterSetting_DataGrid.CancelEdit();
			dataWindow.SyncDataGrid(0);
		}

		/// <summary>
		/// 補正範囲 KeyDown処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void correctingRangeTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter以外は無視
			if (e.Key != Key.Return) return;

			// The handler is shared with LostFocus through DecideCorrectionRange, so Enter and
			// leaving the box apply the same checks and confirmation.
			onDecidingFlg_ = true;

			TextBox? tb = sender as TextBox;
			if (tb != null)
				DecideCorrectionRange(tb);

			onDecidingFlg_ = false;
		}
		#endregion 補正範囲の処理

		#region エンコーダ分解能の処理
		/// <summary>
		/// エンコーダ分解能 LostFocus処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void encoderResolutionTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			onDecidingFlg_ = true;

			TextBox? tb = sender as TextBox;
			if (tb != null)
				DecideEncoderResolution(tb);

			onDecidingFlg_ = false;
		}

		/// <summary>
		/// エンコーダ分解能の決定処理
		/// </summary>
		/// <param name="target"></param>
		private void DecideEncoderResolution(TextBox target)
		{
			string text = target.Text;
			double val = 0;
			string? error = null;

			try
			{
				// Same parse-and-range scheme as the correction range, but a valid value only
				// updates the view string; no pattern points change.
				val = Double.Parse(text);

				if (val > ds.EncoderResolutionMax || val < ds.EncoderResolutionMin)
				{
					error = INPUT_VALUE_ERROR;
				}
			}
			catch (FormatException)
			{
				error = INPUT_STRING_ERROR;
			}
			catch (OverflowException)
			{
				error = INPUT_VALUE_ERROR;
			}

			if (error is null)
			{
				// Uses the same precision-derived format as the correction range. For example,
				// precision 0.001 gives the format "0.000".
				ds.EncoderResolutionViewString = val.ToString(ds.EncoderResolutionPrecision.ToString("0.###############").Replace('1', '0'));
			}
			else
			{
				MessageBox.Show(error, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Stop);

				target.Text = ds.EncoderResolutionViewString;
			}
		}

		/// <summary>
		/// エンコーダ分解能 KeyDown処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void encoderResolutionTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter以外は無視
			if (e.Key != Key.Return) return;

			onDecidingFlg_ = true;

			TextBox? tb = sender as TextBox;
			if (tb != null)
				DecideEncoderResolution(tb);

			onDecidingFlg_ = false;
		}
		#endregion エンコーダ分解能の処理

		#region 開始点オフセットの処理
		/// <summary>
		/// 開始点オフセット LostFocus処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ipuMagnificationTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			onDecidingFlg_ = true;

			TextBox? tb = sender as TextBox;
			if (tb != null)
				DecideStartPointOffset(tb);

			onDecidingFlg_ = false;
		}

		/// <summary>
		/// 開始点オフセットの決定処理
		/// </summary>
		/// <param name="target"></param>
		private void DecideStartPointOffset(TextBox target)
		{
			string text = target.Text;
			int val = 0;
			string? error = null;

			try
			{
				// The offset is an integer; decimal input such as "1.5" fails Int32.Parse and is
				// reported as INPUT_STRING_ERROR.
				val = Int32.Parse(text);

				if (val > ds.StartingOffsetMax || val < ds.StartingOffsetMin)
				{
					error = INPUT_VALUE_ERROR;
				}
			}
			catch (FormatException)
			{
				error = INPUT_STRING_ERROR;
			}
			catch (OverflowException)
			{
				error = INPUT_VALUE_ERROR;
			}

			if (error is null)
			{
				ds.StartingOffsetView = val;
			}
			else
			{
				MessageBox.Show(error, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Stop);

				// On error, the box is restored from StartingOffsetView, so ds keeps its previous
				// offset.
				target.Text = ds.StartingOffsetView.ToString();
			}
		}

		/// <summary>
		/// 開始点オフセット KeyDown処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ipuMagnificationTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter以外は無視
			if (e.Key != Key.Return) return;

			onDecidingFlg_ = true;

			TextBox? tb = sender as TextBox;
			if (tb != null)
				DecideStartPointOffset(tb);

			onDecidingFlg_ = false;
		}
		#endregion 開始点オフセットの処理
		#endregion カーブ設定タブ

		#region その他メソッド
		/// <summary>
		/// リニアかディスクか判定
		/// </summary>
		private bool IsLinear()
		{
			// Exact, case-sensitive comparison; any other classification string makes both
			// IsLinear and IsDisc return false.
			if (this.MotorClassificationEng == "LINEAR")
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// リニアかディスクか判定（ディスクの場合true）
		/// </summary>
		private bool IsDisc()
		{
			if (this.MotorClassificationEng == "DISC")
			{
				return true;
			}
			return false;
		}

		#region メッセージ
		/// <summary>
		/// アブソデータ無しエラーメッセージ表示
		/// </summary>
		private void ShowNotAbsDataMessage()
		{
			// The text is looked up through LanguageXmlSettings by key, so it follows the
			// configured language.
			string? message = LanguageXmlSettings.getValue("AbsoluteDataEditWindowErrorNoAbsDataFile");
			ShowErrorMessage(message);
		}

		/// <summary>
		/// USBアクセスエラーメッセージ表示
		/// </summary>
		private void ShowUsbAccessErrorMessage()
		{
			// The button and icon flags are combined into one unsigned value for
			// ShowTaskModalMessage.
			ShowTaskModalMessage(USB_ACCESS_ERR, DIALOG_TITLE, (uint)MessageBoxButton.OK | (uint)MessageBoxImage.Error);
		}
		/// <summary>
		/// USB通信先シリーズ不正エラーメッセージ表示
		/// </summary>
		private void ShowUsbDifferentSeriesErrorMessage()
		{
			ShowTaskModalMessage(COMMON_DIFF_SERIES_ERROR, DIALOG_TITLE, (uint)MessageBoxButton.OK | (uint)MessageBoxImage.Error);
		}

		/// <summary>
		/// USBエラーメッセージ表示<br/>
		/// USBが原因である事がわかっている時に使用する。
		/// </summary>
		private void ShowUsbErrorMessage()
		{
			// Chooses the message from the reason the USB connection was closed: a
			// different-series reason gets its own text, and every other reason gets the generic
			// access error.
			if (this.usb.IsOpenReason == ZalroRo.Application.Usb.Usb.USBCloseReason.DIFFERENT_SERIES)
			{
				this.ShowUsbDifferentSeriesErrorMessage();
			}
			else
			{
				this.ShowUsbAccessErrorMessage();
			}
		}

		/// <summary>
		/// 遅延表示メッセージ
		/// </summary>
		private void ShowDelayMessage(string message, MessageBoxButton button, MessageBoxImage icon)
		{
			// The message is not shown now; it is deferred until the window's content has
			// rendered, so it can be requested before the window is visible.
			ContentRendered += delegate {
				ShowMessage(message, button, icon);
			};
		}
		/// <summary>
		/// アブソデータ取得→ファイル書き込み失敗のエラーメッセージ表示
		/// </summary>
		private void ShowApcDataFileReadErrorMessage()
		{
			// Shown when absolute data was read but writing it to a file failed; the text comes
			// from the language key.
			ShowTaskModalErrorMessage("AbsoluteDataEditWindowErrorAbsDataReadToFile");
		}
		/// <summary>
		/// 重複補正位置指定エラー表示
		/// </summary>
		private void ShowDuplicateCorrectionPosErrorMessage()
		{
			ShowTaskModalErrorMessage("AbsoluteDataEditWindowErrorDoublePos");
		}

		/// <summary>
		/// 半導体調整の通信中メッセージを表示する固定値
		/// </summary>
		private static readonly string? NOT_WRITABLE_BY_COMMUNICATION_MESSAGE = LanguageXmlSettings.getValue("AbsoluteDataEditWindowNotWritableByCommunicationMessage");

		/// <summary>
		/// MON信号入力時に半導体調整で書き込めない時のメッセージを表示する固定値
		/// </summary>
		private static readonly string? NOT_WRITABLE_BY_MTON_SIGNAL_ON_MESSAGE = LanguageXmlSettings.getValue("AbsoluteDataEditWindowNotWritableByMTONSignalOnMessage");

		#endregion

		/// <summary>
		/// 通信中状態に切り替える
		/// </summary>
		private void SetCommunicationState()
		{
			// Without a status object nothing changes, not even the global safety status, so the
			// global state and the flag are always switched together.
			if (this.SelfStatus is null)
			{
				return;
			}

			// Marks this window as not safe in the global status while communicating;
			// ReleaseCommunicationState restores true, so each call should be paired with a
			// release.
			GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SetFreeCurvePatternWindow, false);
			this.SelfStatus.IsDuringCommunication = true;
		}

		/// <summary>
		/// 通信中状態を解除する
		/// </summary>
		private void ReleaseCommunicationState()
		{
			if (this.SelfStatus is null)
			{
				return;
			}

			// Reverses SetCommunicationState in the same order, first the global safety status and
			// then the local communication flag.
			GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SetFreeCurvePatternWindow, true);
			this.SelfStatus.IsDuringCommunication = false;
		}

		#endregion その他メソッド
	}
}
