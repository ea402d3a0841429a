using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.DeviceValue.DB;
using System;
using System.Collections.ObjectModel;

namespace ZalroRo.DataEditingSoftware.Views
{
	/// <summary>
	/// ウィザード画面ViewModelクラス
	/// </summary>
	public partial class WizardViewModel : ViewModelBase
	{
		#region プロパティー
		public string PulseOutputmove 
		{
			get { return PulseOutputmove_; }
			set
			{
				NiEATlog = "PulseOutputmove" + value;
				// Text longer than 12 characters is rejected without storing it or raising a
				// change, so the box keeps its previous value.
				if (value.Length > 12)
				{
					return;
				}
				// The typed text is stored before any calculation, because the result string
				// formats PulseOutputmove. Storing it later would show the old distance.
				PulseOutputmove_ = value;
				double pulseOut;
				if (double.TryParse(value, out pulseOut))
				{
					// An out-of-range value is clamped into prePulseOutputmove_, but the result is
					// cleared instead of calculated. The displayed text keeps what was typed.
					if (pulseOut > max99999999)
					{
						prePulseOutputmove_ = max99999999.ToString();
						// Assigning an empty string still produces the formatted template, with an
						// empty count.
						PulseOutputSimMoveResult = "";
					}
					else if (pulseOut < -max99999999)
					{
						prePulseOutputmove_ = (-max99999999).ToString();
						PulseOutputSimMoveResult = "";
					}
					else
					{
						prePulseOutputmove_ = pulseOut.ToString();
						CalcOutputMovePulse();
					}
				}
				else
				{
					// Non-numeric text keeps the earlier prePulseOutputmove_, so later
					// recalculations use the last valid distance.
					PulseOutputSimMoveResult = "";
				}
				RaisePropertyChanged(() => PulseOutputmove);
			}
		}
		public string PulseOutputSimMoveResult
		{
			get { return PulseOutputSimMoveResult_; }
			set
			{
				NiEATlog = "PulseOutputSimMoveResult" + value;
				// The template is always filled from the current distance and unit. The stored
				// string is never the bare value.
				PulseOutputSimMoveResult_ = string.Format(WIZARD_OUTPUT_SIMT, PulseOutputmove, UnitMoveUnitTextbox, value);
				RaisePropertyChanged(() => PulseOutputSimMoveResult);
			}
		}

		/// <summary>
		/// ウィンドウ種別
		/// </summary>
		protected override WindowManager.Types WindowType
		{
			get { return WindowManager.Types.Wizard; }
		}
		#endregion

		#region UpdateMethods
		private void UpdatePulseOutput()
		{
			// This must run before CalcFreq. In free dividing, CalcFreq reads PulseOutputMHz, so a
			// stale value here would pick the wrong table row.
			CalcOutputPulse();
			int index = CalcFreq(PulseOutputTypeIndex);

			// Free dividing gets a table index from GetFreeDevisionFreqMax here, but fixed
			// dividing passes its dividing index through unchanged. Both tables must therefore be
			// indexed by the same positions.
			freqmax = CalcOutputFreqMax(index);
			Lowestlvl = CalcSamplingFreqMin(index);

			PulseOutputSimresult = PulseOutputMHz.ToString("f3");
			// The move pulse count depends on the same dividing ratio, so it is recomputed
			// whenever the pulse output changes.
			CalcOutputMovePulse();
		}

		/// <summary>
		/// 注）固定分周では分周インデックスがそのまま返されます。
		/// </summary>
		/// <param name="index">分周インデックス（6以上は自由設定分周）</param>
		/// <returns></returns>
		private int CalcFreq(int index)
		{
			// Indexes 6 and above are free dividing. Below 6, the index is both the power-of-two
			// exponent and the table row.
			if (index >= 6) 
			{ // Free Dividing
				return GetFreeDevisionFreqMax();
			}
			return index;
		}

		/// <summary>
		/// 出力最大周波数を計算する
		/// </summary>
		/// <returns></returns>
		private int GetFreeDevisionFreqMax()
		{
			// 2 => HA_MAX >= PulseOutputMHz
			// 4 => HA_MAX/2 >= PulseOutputMHz
			// 8 => HA_MAX/4 >= PulseOutputMHz
			//16 => HA_MAX/8 >= PulseOutputMHz
			//32 => HA_MAX/16 >= PulseOutputMHz
			//32~=> HA_MAX/32 >= PulseOutputMHz

			int index = 1;
			if (SwitchType == "HA")
			{
				// The search starts at 1 and returns the index before the first table entry that
				// is at or below the current output. If entry 1 already fits, this returns 0.
				// Entry 0 is never compared, so it acts as the top bucket.
				for(; index < HAOutputFreq_Max.Length; index++)
				{
					if (HAOutputFreq_Max[index] <= PulseOutputMHz)
					{
						return index - 1;
					}
				}
			}
			else
			{
				for (; index < HEOutputFreq_Max.Length; index++)
				{
					if (HEOutputFreq_Max[index] <= PulseOutputMHz)
					{
						return index - 1;
					}
				}
			}
			// If no entry is at or below PulseOutputMHz, the loop runs to Length and this returns
			// the last index, Length - 1.
			return index - 1;	
		}
		/// <summary>
		/// 出力最大周波数を計算する
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private double CalcOutputFreqMax(int index)
		{
			if(HardDividing)
			{// ハード分周ならハードの最大
				// Hardware dividing uses the same hardware table for both the maximum and the
				// minimum, regardless of SwitchType.
				return SamplingFreq_hard[index];
			}
			if (SwitchType == "HA")
			{
				return HAOutputFreq_Max[index];
			}
			return HEOutputFreq_Max[index];

		}
		/// <summary>
		/// その分周での最小出力を計算
		/// </summary>
		/// <param name="index">Wizardに限る。(10以下のindexにしか対応していない)</param>
		/// <returns></returns>
		private double CalcSamplingFreqMin(int index)
		{
			// This is only valid for indexes that the soft and hard tables contain.
			if (HardDividing)
			{// ハード分周ならハードの最小
				return SamplingFreq_hard[index];
			}
			if (SwitchType == "HA")
			{
				return HASamplingFreq_soft[index];
			}
			return HESamplingFreq_soft[index];
		}

        /// <summary>
        /// ソフト分周自由設定出力最大計算
        /// </summary>
        /// <param name="bunshi">分子</param>
        /// <param name="bunbo">分母</param>
        /// <returns>最小サンプリング周波数</returns>
        private double GetFreeDevisionMinSampleFreq(double bunshi, double bunbo)
        {
            // FSMAX = HA_MAX(HE_MAX) / (分母 / 分子)
            // 32 <= (分母 / 分子)	32 / 16
            // 16 <= (分母 / 分子) < 32
            //  8 <= (分母 / 分子) < 16 => 16
            //  4 <= (分母 / 分子) < 8
            //  2 <= (分母 / 分子) < 4
            //        (分母 / 分子) < 2

            double Bunsuu = Math.Abs(bunbo / bunshi);
            int index = 0;
            //1.9 < 2
            if (Bunsuu < 2.0)
            {
                index = 0;
            }
            //2.0 < 4
            else if (Bunsuu < 4.0)
            {
                index = 1;
            }
            //4.0 < 8
            else if (Bunsuu < 8.0)
            {
                index = 2;
            }
            //8.0 < 16
            else if (Bunsuu < 16.0)
            {
                index = 3;
            }
            //16.0 < 32
            else if (Bunsuu < 32.0)
            {
                index = 4;
            }
            else
            {
                // A ratio of 32 or more shares the last bucket. For example, 40 / 1 and 32 / 1
                // both map to index 5.
                index = 5;
            }

            if (SwitchType == "HA")
            {
                return HASamplingFreq_soft[index];
            }
            return HESamplingFreq_soft[index];
        }

        /// <summary>
        /// 出力パルス周波数を計算する
        /// </summary>
        private void CalcOutputPulse()
		{
			// 指令単位距離側にパルス出力
			// 3.6864[MHz] = 63c0[P067] * 10[P061] / 60[sec] * 2 ^(-9)
			int P067 = ReadP061;
			double v;
			// Speed text that cannot be parsed counts as zero, so the output becomes 0.000 rather
			// than throwing.
			if (!double.TryParse(prePulseUserMaxspeedText_, out v))
			{
				v = 0.0;
			}
			double T;
			if (PulseOutputTypeIndex >= 6)
			{// Free Dividing
				// double.Parse throws on non-numeric numerator or denominator text. A value of
				// zero is replaced with 1, which keeps the ratio finite and nonzero.
				double numerator = double.Parse(prePulseOutNumerator_);
				double denominator = double.Parse(prePulseOutDenominator_);
				if (numerator == 0)
				{
					numerator = 1;
				}
				if (denominator == 0)
				{
					denominator = 1;
				}
				// The free dividing ratio is numerator / denominator. For example, 1 and 3 give T
				// = 0.3333.
				T = numerator / (double)denominator;
			}
			else
			{
				// Fixed dividing halves the output for each index step. Index 0 gives 1, and index
				// 3 gives 1/8.
				T = 1.0 / Math.Pow(2.0, (double)PulseOutputTypeIndex);	// 固定分周(2乗)
			}
			// The conversion runs from per minute to per second, then scales by P067 in
			// millionths, then by the dividing ratio.
			v /= 60.0;	// 一秒当たりv回転数
			v *= (double)P067 / 1000000.0;	// 一秒当たりv回転数進むパルス数（１パルスは1/1000000.0）
			v *= T;		// の分周率(固定に伴う2乗と、自由設定の分修)

			// 出力を[Command/unit]から[Feedback/unit]に換算する
			double R2Command = (double)ReadP163 / (double)ReadP162;
			v *= R2Command;
            // Rounding up at the seventh decimal absorbs floating-point noise before truncating to
            // three decimals. For example, 1.99999999996 becomes 2.0000000 and then 2.000.
            // Truncating alone would show 1.999.
            v = Math.Ceiling(v * 1e+7) / 1e+7;
            // Keep these two rounding steps in this order. Truncating first would lose the noise
            // correction above.
            v = Math.Truncate(v * 1e+3) / 1e+3;
            PulseOutputMHz = v;
		}
		/// <summary>
		/// 出力パルス数を計算算する
		/// </summary>
		private void CalcOutputMovePulse()
		{
			// 指令単位距離側にパルス出力
			//1024 == 63c0[P067] / 10[P061] / 60[sec] / 2 ^(-9)
			// [63c0] => [1024]
			double moveCommandDistance = double.Parse(prePulseOutputmove_);

			int P127 = ReadP164;
			int P061 = ReadP061;
			double T;
			if (PulseOutputTypeIndex >= 6)
			{
				// Free Dividing
				double numerator = double.Parse(prePulseOutNumerator_);
				double denominator = double.Parse(prePulseOutDenominator_);
				if (numerator == 0)
				{
					numerator = 1;
				}
				if (denominator == 0)
				{
					denominator = 1;
				}
				T = numerator / (double)denominator;
			}
			else
			{	// 固定分周
				T = 1.0 / Math.Pow(2.0, (double)PulseOutputTypeIndex);
			}
			// This is the inverse of the ratio in CalcOutputPulse. Dividing by it below gives the
			// same ReadP163 / ReadP162 factor in both calculations. A zero ReadP163 or ReadP162
			// makes the result infinite or NaN.
			double R2Command = (double)ReadP162 / (double)ReadP163;

			// A zero P127 would divide by zero below. HB uses 4194304 in its place, and every
			// other switch type uses P061.
			if (P127 == 0)
			{// 分周が０以下ならパルスレート(P061)を分子に持ってくる
				if (SwitchType == "HB")
				{
					P127 = 4194304;
				}
				else
				{
					P127 = P061;
				}
			}
			// Pulses = distance * CommandUnitInv / P127 * T * (ReadP163 / ReadP162) * P061. With
			// fixed index 2, T is 0.25. When P127 falls back to P061, the P061 terms cancel.
			double dstPulseCount = moveCommandDistance * CommandUnitInv / P127 * T / R2Command * P061;
			// "f0" rounds to a whole pulse count for display.
			PulseOutputSimMoveResult = dstPulseCount.ToString("f0");

		}
		#endregion

		#region データコピー
		/// <summary>
		/// ウィザードPLS出力・NETサンプリングコピー文字列
		/// </summary>
		public string datacopyPLSNETText
		{
			get { return datacopyPLSNETText_; }
			set
			{
				datacopyPLSNETText_ = value;
				RaisePropertyChanged(() => datacopyPLSNETText);
			}
		}
		/// <summary>
		/// ウィザードPLS出力・NETサンプリングのコピー文字列リスト
		/// </summary>
		public ObservableCollection<DataCopydataset> datacopyGainList
		{
			get { return datacopyGainList_; }
			set
			{
				datacopyGainList_ = value;
				RaisePropertyChanged(() => datacopyGainList); 
			}
		}
		/// <summary>
		/// ウィザードパルス分周比・指令単位コピー文字列リスト
		/// </summary>
		public ObservableCollection<DataCopydataset> datacopySELList
		{
			get { return datacopySELList_; }
			set
			{
				datacopySELList_ = value;
				RaisePropertyChanged(()=> datacopySELList);
			}
		}
		/// <summary>
		/// ウィザードPLS出力・NETサンプリングのコピー文字列リスト
		/// </summary>
		public ObservableCollection<DataCopydataset> datacopyPLSNETList
		{
			get { return datacopyPLSNETList_; }
			set
			{
				datacopyPLSNETList_ = value;
				RaisePropertyChanged(() => datacopyPLSNETList);
			}
		}

		#region PLS出力ゲイン
		/// <summary>
		/// ウィザードPLS出力・NETサンプリングコピーボタンのバックグラウンド
		/// </summary>
		public bool Gain0to1Color
		{
			get { return Gain0to1Color_; }
			set
			{
				Gain0to1Color_ = value;
				RaisePropertyChanged(() => Gain0to1Color);
			}
		}
		/// <summary>
		/// ウィザードPLS出力・NETサンプリングコピーボタン有効無効
		/// </summary>
		public bool Gain0to1CopyEnable
		{
			get { return Gain0to1CopyEnable_; }
			set
			{
				Gain0to1CopyEnable_ = value;
				RaisePropertyChanged(() => Gain0to1CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードPLS出力・NETサンプリングコピーボタンのバックグラウンド
		/// </summary>
		public bool Gain0to2Color
		{
			get { return Gain0to2Color_; }
			set
			{
				Gain0to2Color_ = value;
				RaisePropertyChanged(() => Gain0to2Color);
			}
		}
		/// <summary>
		/// ウィザードPLS出力・NETサンプリングコピーボタン有効無効
		/// </summary>
		public bool Gain0to2CopyEnable
		{
			get { return Gain0to2CopyEnable_; }
			set
			{
				Gain0to2CopyEnable_ = value;
				RaisePropertyChanged(() => Gain0to2CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードPLS出力・NETサンプリングコピーボタンのバックグラウンド
		/// </summary>
		public bool Gain0to3Color
		{
			get { return Gain0to3Color_; }
			set
			{
				Gain0to3Color_ = value;
				RaisePropertyChanged(() => Gain0to3Color);
			}
		}
		/// <summary>
		/// ウィザードPLS出力・NETサンプリングコピーボタン有効無効
		/// </summary>
		public bool Gain0to3CopyEnable
		{
			get { return Gain0to3CopyEnable_; }
			set
			{
				Gain0to3CopyEnable_ = value;
				RaisePropertyChanged(() => Gain0to3CopyEnable);
			}
		}

		/// <summary>
		/// ウィザードPLS出力・NETサンプリングコピー文字列
		/// </summary>
		public string WizardGainDataWrite
		{
			get { return WizardGainDataWrite_; }
			set
			{
				WizardGainDataWrite_ = value;
				RaisePropertyChanged(() => WizardGainDataWrite);
			}
		}
		/// <summary>
		/// ウィザードPLS出力・NETサンプリング書き込みボタン有効無効
		/// </summary>
		public bool WriteGainEnable
		{
			get { return WriteGainEnable_; }
			set
			{
				WriteGainEnable_ = value;
				RaisePropertyChanged(() => WriteGainEnable);
			}
		}
		/// <summary>
		/// ウィザードPLS出力・NETサンプリング書き込みボタン背景色
		/// </summary>
		public bool WriteGainCommandColor
		{
			get { return WriteGainCommandColor_; }
			set
			{
				WriteGainCommandColor_ = value;
				RaisePropertyChanged(() => WriteGainCommandColor);
			}
		}
		#endregion


		#region パルス分周比・指令単位
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool SEL0to1Color
		{
			get { return SEL0to1Color_; }
			set
			{
				SEL0to1Color_ = value;
				RaisePropertyChanged(() => SEL0to1Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool SEL0to1CopyEnable
		{
			get { return SEL0to1CopyEnable_; }
			set
			{
				SEL0to1CopyEnable_ = value;
				RaisePropertyChanged(() => SEL0to1CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool SEL0to2Color
		{
			get { return SEL0to2Color_; }
			set
			{
				SEL0to2Color_ = value;
				RaisePropertyChanged(() => SEL0to2Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool SEL0to2CopyEnable
		{
			get { return SEL0to2CopyEnable_; }
			set
			{
				SEL0to2CopyEnable_ = value;
				RaisePropertyChanged(() => SEL0to2CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool SEL0to3Color
		{
			get { return SEL0to3Color_; }
			set
			{
				SEL0to3Color_ = value;
				RaisePropertyChanged(() => SEL0to3Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool SEL0to3CopyEnable
		{
			get { return SEL0to3CopyEnable_; }
			set
			{
				SEL0to3CopyEnable_ = value;
				RaisePropertyChanged(() => SEL0to3CopyEnable);
			}
		}

        /// <summary>
        /// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
        /// </summary>
        public bool SEL0to4Color
        {
            get { return SEL0to4Color_; }
            set
            {
                SEL0to4Color_ = value;
                RaisePropertyChanged(() => SEL0to4Color);
            }
        }
        /// <summary>
        /// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
        /// </summary>
        public bool SEL0to4CopyEnable
        {
            get { return SEL0to4CopyEnable_; }
            set
            {
                SEL0to4CopyEnable_ = value;
                RaisePropertyChanged(() => SEL0to4CopyEnable);
            }
        }
        /// <summary>
        /// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
        /// </summary>
        public bool SEL0to5Color
        {
            get { return SEL0to5Color_; }
            set
            {
                SEL0to5Color_ = value;
                RaisePropertyChanged(() => SEL0to5Color);
            }
        }
        /// <summary>
        /// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
        /// </summary>
        public bool SEL0to5CopyEnable
        {
            get { return SEL0to5CopyEnable_; }
            set
            {
                SEL0to5CopyEnable_ = value;
                RaisePropertyChanged(() => SEL0to5CopyEnable);
            }
        }
        /// <summary>
        /// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
        /// </summary>
        public bool SEL0to6Color
        {
            get { return SEL0to6Color_; }
            set
            {
                SEL0to6Color_ = value;
                RaisePropertyChanged(() => SEL0to6Color);
            }
        }
        /// <summary>
        /// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
        /// </summary>
        public bool SEL0to6CopyEnable
        {
            get { return SEL0to6CopyEnable_; }
            set
            {
                SEL0to6CopyEnable_ = value;
                RaisePropertyChanged(() => SEL0to6CopyEnable);
            }
        }
        /// <summary>
        /// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
        /// </summary>
        public bool SEL0to7Color
        {
            get { return SEL0to7Color_; }
            set
            {
                SEL0to7Color_ = value;
                RaisePropertyChanged(() => SEL0to7Color);
            }
        }
        /// <summary>
        /// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
        /// </summary>
        public bool SEL0to7CopyEnable
        {
            get { return SEL0to7CopyEnable_; }
            set
            {
                SEL0to7CopyEnable_ = value;
                RaisePropertyChanged(() => SEL0to7CopyEnable);
            }
        }

        /// <summary>
        /// ウィザードパルス分周比・指令単位コピー文字列
        /// </summary>
        public string WizardSELDataWrite
		{
			get { return WizardSELDataWrite_; }
			set
			{
				WizardSELDataWrite_ = value;
				RaisePropertyChanged(() => WizardSELDataWrite);
			}
		}
		/// <summary>
		/// ウィザードパルス分周比・指令単位コピー書き込みボタン有効無効
		/// </summary>
		public bool WriteSELEnable
		{
			get { return WriteSELEnable_; }
			set
			{
				WriteSELEnable_ = value;
				RaisePropertyChanged(() => WriteSELEnable);
			}
		}
		/// <summary>
		/// ウィザードパルス分周比・指令単位コピー書き込みボタン背景色
		/// </summary>
		public bool WriteSELCommandColor
		{
			get { return WriteSELCommandColor_; }
			set
			{
				WriteSELCommandColor_ = value;
				RaisePropertyChanged(() => WriteSELCommandColor);
			}
		}
		#endregion


		#region PLS出力・NETサンプリング
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool PLSNET0to1Color
		{
			get { return PLSNET0to1Color_; }
			set
			{
				PLSNET0to1Color_ = value;
				RaisePropertyChanged(() => PLSNET0to1Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool PLSNET0to1CopyEnable
		{
			get { return PLSNET0to1CopyEnable_; }
			set
			{
				PLSNET0to1CopyEnable_ = value;
				RaisePropertyChanged(() => PLSNET0to1CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool PLSNET0to2Color
		{
			get { return PLSNET0to2Color_; }
			set
			{
				PLSNET0to2Color_ = value;
				RaisePropertyChanged(() => PLSNET0to2Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool PLSNET0to2CopyEnable
		{
			get { return PLSNET0to2CopyEnable_; }
			set
			{
				PLSNET0to2CopyEnable_ = value;
				RaisePropertyChanged(() => PLSNET0to2CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool PLSNET0to3Color
		{
			get { return PLSNET0to3Color_; }
			set
			{
				PLSNET0to3Color_ = value;
				RaisePropertyChanged(() => PLSNET0to3Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool PLSNET0to3CopyEnable
		{
			get { return PLSNET0to3CopyEnable_; }
			set
			{
				PLSNET0to3CopyEnable_ = value;
				RaisePropertyChanged(() => PLSNET0to3CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool PLSNET0to4Color
		{
			get { return PLSNET0to4Color_; }
			set
			{
				PLSNET0to4Color_ = value;
				RaisePropertyChanged(() => PLSNET0to4Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool PLSNET0to4CopyEnable
		{
			get { return PLSNET0to4CopyEnable_; }
			set
			{
				PLSNET0to4CopyEnable_ = value;
				RaisePropertyChanged(() => PLSNET0to4CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool PLSNET0to5Color
		{
			get { return PLSNET0to5Color_; }
			set
			{
				PLSNET0to5Color_ = value;
				RaisePropertyChanged(() => PLSNET0to5Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool PLSNET0to5CopyEnable
		{
			get { return PLSNET0to5CopyEnable_; }
			set
			{
				PLSNET0to5CopyEnable_ = value;
				RaisePropertyChanged(() => PLSNET0to5CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool PLSNET0to6Color
		{
			get { return PLSNET0to6Color_; }
			set
			{
				PLSNET0to6Color_ = value;
				RaisePropertyChanged(() => PLSNET0to6Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool PLSNET0to6CopyEnable
		{
			get { return PLSNET0to6CopyEnable_; }
			set
			{
				PLSNET0to6CopyEnable_ = value;
				RaisePropertyChanged(() => PLSNET0to6CopyEnable);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool PLSNET0to7Color
		{
			get { return PLSNET0to7Color_; }
			set
			{
				PLSNET0to7Color_ = value;
				RaisePropertyChanged(() => PLSNET0to7Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool PLSNET0to7CopyEnable
		{
			get { return PLSNET0to7CopyEnable_; }
			set
			{
				PLSNET0to7CopyEnable_ = value;
				RaisePropertyChanged(() => PLSNET0to7CopyEnable);
			}
		}

		/// <summary>
		/// ウィザードパルス分周比・指令単位コピー文字列
		/// </summary>
		public string WizardPLSNETDataWrite
		{
			get { return WizardPLSNETDataWrite_; }
			set
			{
				WizardPLSNETDataWrite_ = value;
				RaisePropertyChanged(() => WizardPLSNETDataWrite);
			}
		}
		/// <summary>
		/// ウィザードPLSNET出力分周比・指令単位コピー書き込みボタン有効無効
		/// </summary>
		public bool WritePLSNETEnable
		{
			get { return WritePLSNETEnable_; }
			set
			{
				WritePLSNETEnable_ = value;
				RaisePropertyChanged(() => WritePLSNETEnable);
			}
		}
		/// <summary>
		/// ウィザードPLSNET出力分周比・指令単位コピー書き込みボタン背景色
		/// </summary>
		public bool WritePLSNETCommandColor
		{
			get { return WritePLSNETCommandColor_; }
			set
			{
				WritePLSNETCommandColor_ = value;
				RaisePropertyChanged(() => WritePLSNETCommandColor);
			}
		}
		#endregion
		#endregion

		#region ウィンドウ制御
		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="parameter"></param>
		protected override void OnInitialize(object parameter)
		{
			base.AddManagedWindow();
			// The settings file is loaded only once. A reinitialise reuses the data already
			// loaded.
			if (oscData_ == null)
			{
				string settingFilePath = MakeSettingFilePath();
				oscData_ = OscilloscopeReader.LoadSettingsFile(settingFilePath);
			}
			SetNotchFilterInfo();
		}

		/// <summary>
		/// ウィザード実行中は閉じられない
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		protected override bool CanClose(object parameter)
		{
			// The window refuses to close while the wizard is running.
			return !IsRunning;
		}
		#endregion
	}
}
