/*
 * Maps a numerator and denominator pair to a minimum sampling frequency by sorting their ratio
 * into one of six buckets and reading that slot from one of two tables, chosen by the switch type.
 * The rest of the file holds bindable flags and strings for two copy sections: pulse division
 * ratio and command unit (SEL), and PLS output and NET sampling (PLSNET). Each section pairs
 * background and enable flags for copies from 0 to targets 1 through 7, plus a copy string and
 * write-button flags. Every setter stores its value in a backing field and then raises a
 * property-change notification so bound views refresh.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using System;
using System.Collections.ObjectModel;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
	/// <summary>
	/// ウィザード画面ViewModelクラス
	/// </summary>
	public partial class WizardViewModel : ViewModelBase
	{
		#region プロパティー
		#endregion

		#region UpdateMethods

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
            // The ratio is denominator over numerator with its sign dropped. For example, bunshi 3
            // and bunbo 20 give 6.67, and a negative input yields the same bucket as its positive
            // counterpart.
            int index = 0;
            //1.9 < 2
            if (Bunsuu < 2.0)
            {
                // Index 0 takes every ratio below 2, including ratios under 1 when the numerator
                // is larger. For example, bunshi 5 and bunbo 3 give 0.6.
                index = 0;
            }
            //2.0 < 4
            else if (Bunsuu < 4.0)
            {
                // Each branch tests only an upper bound because earlier branches have already
                // removed smaller ratios, so each bucket includes its lower edge. Exactly 4.0
                // fails this test and goes on to index 2.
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
                // Example: bunshi 1 and bunbo 10 give 10.0, which is at least 8 and below 16, so
                // the index is 3.
                index = 3;
            }
            //16.0 < 32
            else if (Bunsuu < 32.0)
            {
                index = 4;
            }
            else
            {
                // Ratios of 32 or more end up here. So does infinity from a zero numerator, and
                // NaN from 0/0, because every < comparison with NaN is false.
                index = 5;
            }

            // Both tables must hold at least six elements, since index 5 is reachable and a
            // shorter array would throw IndexOutOfRangeException.
            if (SwitchType == switchtype.VA)
            {
                return VASamplingFreq_soft[index];
            }
            // Every switch type other than VA reads this table, not only VD.
            return VDSamplingFreq_soft[index];
        }
		#endregion

		#region データコピー

		#region PLS出力ゲイン
		#endregion


		#region パルス分周比・指令単位
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタンのバックグラウンド
		/// </summary>
		public bool SEL0to1Color
		{
			// The getter returns the backing field as stored. The store-then-notify setter pattern
			// below is shared by every property in this file.
			get { return SEL0to1Color_; }
			set
			{
				SEL0to1Color_ = value;
				// Raised on every assignment with no equality check, so setting the same value
				// again still makes bound views re-read it. The property is passed as an
				// expression rather than as a name string.
				RaisePropertyChanged(() => SEL0to1Color);
			}
		}
		/// <summary>
		/// ウィザードP049triggerPls出力分周比・指令単位コピーボタン有効無効
		/// </summary>
		public bool SEL0to1CopyEnable
		{
			// This enable flag is independent of the matching Color flag. A button can be disabled
			// yet keep its background state, or the reverse, so callers must set each one.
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
            // SEL0to1 through SEL0to7 each pair a Color flag with a CopyEnable flag. The pairs
            // differ only in name and backing field, so a new target needs both members added.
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
			// The copy string is stored as given, null included. Nothing here parses or checks it
			// before listeners are notified.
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
			// The write-enable flag and the write-button colour flag below are set separately;
			// assigning one leaves the other unchanged.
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
			// The PLSNET set mirrors the SEL set but has its own backing fields. Toggling a PLSNET
			// flag does not touch the SEL flag with the same number.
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
			// This string is separate from WizardSELDataWrite, so each copy section keeps its own
			// text and notifies only its own bindings.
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
				// As in every setter here, the field is written before the notification is raised.
				// Handlers that read the property during the change event therefore see the new
				// value.
				WritePLSNETCommandColor_ = value;
				RaisePropertyChanged(() => WritePLSNETCommandColor);
			}
		}
		#endregion
		#endregion

		#region ウィンドウ制御
		#endregion
	}
}
