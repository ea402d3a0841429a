/*
 * Lets the user edit a block of 20 automatic positioning entries held in a shared parameter data
 * set. Each entry spans six consecutive rows, starting at the row whose ParameterNo is "P500". The
 * constructor calls makeIniPara, which finds that row, loads the rows into per-field arrays for
 * binding, keeps copies as last-accepted values, and creates one update command plus 80 lost-focus
 * commands. Each lost-focus command checks one text cell by parsing, rounding with getroundvalue
 * and range-checking it, and restores the last accepted text on failure. The update command writes
 * every entry back into the same rows and closes the view, while OnClosing compares the rows with
 * the edited values and asks before discarding changes.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Windows;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace ZalroRo.Application.Windows.ViewModel.Parameter
{
    /// <summary>
    /// Parameterビューモデルクラス(自動位置決め)
    /// </summary>
    public class ParameterPositioningViewModel : ViewModelBase
    {
        /// <summary>
        /// Number of entries. Every per-field array is this long, and the row block read and
        /// written below covers six times this many rows, 120 in all.
        /// </summary>
        private const int PosNum = 20;      // 位置決め番号の最大値

        /// <summary>
        /// Inclusive upper limit for speed, checked after rounding. It lies below int.MaxValue
        /// (2147483647), so casting an accepted speed to int cannot overflow.
        /// </summary>
        private const int SpeedHigh = 2000000000;      // 速度の上限
        /// <summary>
        /// Inclusive upper limit for acceleration and deceleration times, checked after rounding to
        /// AccDecdecimal places.
        /// </summary>
        private const double AccDecHigh = 99999.9;   // 加減速時間の上限
        /// <summary>
        /// Shared inclusive lower limit for speed and both times. Negative input is rejected and
        /// zero is accepted.
        /// </summary>
        private const int CommonLow = 0;      // 速度及び加減速の下限

        #region 自動位置決め表を返すメッセージ文字列
        /// <summary>数字でないとき</summary>
        private readonly string NON_NUMBER = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        /// <summary>自動位置決め 表の限界を超えたとき</summary>
        private readonly string LIMIT_OVER_NUMBER = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage_Limit");
        /// <summary>自動位置決め設定に変更があったときにダイアログを表示する</summary>
        private readonly string SETTINGR_CLOSE = LanguageXmlSettings.getValue("ParameterPosSettingClose");
        #endregion

        #region メンバー変数
        /// <summary>
        /// Data set passed in by the caller. makeIniPara reads its DataGridItemList rows, Write
        /// overwrites them and checkdiff compares against them. OnClosing drops the reference once
        /// closing goes ahead.
        /// </summary>
        private ParameterSettingDataSet paramDs_;          // パラメータ表のデータセット

        /// <summary>
        /// Number of digits after the decimal point kept for times. It is counted from the
        /// Precision text of the row two places after P500, and stays zero if no P500 row is found.
        /// </summary>
        private int AccDecdecimal;      // 加減速パラメータの小数点表示
        /// <summary>
        /// Numeric format string made of "f" plus AccDecdecimal, for example "f1". Accepted times
        /// are displayed with this fixed number of decimals. It stays null if no P500 row is found.
        /// </summary>
        private string AccDecformat;        // 加減速時間の表示フォーマット
        /// <summary>
        /// Index in DataGridItemList of the P500 row, where entry 0 begins. Entry n starts at
        /// posParastart + 6n, so entry 19 ends at posParastart + 119.
        /// </summary>
        private int posParastart;     //自動位置決めの先頭
        /// <summary>
        /// Stays true until UpdatePosition has written the values. While it is true, OnClosing
        /// compares the rows with the edited values before letting the window close.
        /// </summary>
        private bool notsetflag = true;    // [設定]ボタン押下チェックフラグ

        #region バインドプロパティ用
        /// <summary>
        /// Choice texts for the positioning type, taken from a '|' separated language value.
        /// SelectNum holds indexes into this array.
        /// </summary>
        private string[] positioningSelect_;        // 自動位置決め
        /// <summary>
        /// Choice texts for the gain shape, indexed by GainNum in the same way.
        /// </summary>
        private string[] gainSelect_;      // 自動位置決めゲイン
        /// <summary>
        /// Per entry index into positioningSelect_, loaded from the row's OrgValue cast to int.
        /// </summary>
        private int[] selectNum_;       // 自動位置決め種類No
        /// <summary>
        /// Per entry position text as bound to the view. It holds whatever was typed until the
        /// lost-focus handler validates or restores it.
        /// </summary>
        private string[] positionValue_;        // 位置値
        /// <summary>
        /// Last accepted position text per entry, restored when new input fails parsing or the
        /// range check. It is null until makeIniPara clones positionValue_.
        /// </summary>
        private string[] prepositionValue = null;//位置値
        /// <summary>
        /// Per entry speed text as bound to the view.
        /// </summary>
        private string[] speedValue_;       // 速度値
        /// <summary>
        /// Last accepted speed text per entry, used to restore rejected input.
        /// </summary>
        private string[] prespeedValue = null; // 速度値
        /// <summary>
        /// Per entry acceleration time text as bound to the view, shown with AccDecformat once
        /// accepted.
        /// </summary>
        private string[] accTimeValue_;     // 加速時間値
        /// <summary>
        /// Last accepted acceleration time text per entry, used to restore rejected input.
        /// </summary>
        private string[] preaccTimeValue = null;   // 加速時間値
        /// <summary>
        /// Per entry deceleration time text as bound to the view.
        /// </summary>
        private string[] decTimeValue_;     // 減速時間値
        /// <summary>
        /// Last accepted deceleration time text per entry, used to restore rejected input.
        /// </summary>
        private string[] predecTimeValue = null; // 減速時間値
        /// <summary>
        /// Per entry index into gainSelect_, loaded from the row's OrgValue cast to int.
        /// </summary>
        private int[] gainNum_; // ゲイン形状
        #endregion
        #endregion

        #region プロパティ
        /// <summary>
        /// 自動位置決め
        /// </summary>
        public string[] PositioningSelect
        {
            get
            {
                return positioningSelect_;
            }
            // Replacing the array raises a change notification so the bound choice list is
            // refreshed.
            set
            {
                positioningSelect_ = value;
                this.RaisePropertyChanged(() => this.PositioningSelect);
            }
        }

        /// <summary>
        ///  ゲイン形状
        /// </summary>
        public string[] GainSelect
        {
            get
            {
                return gainSelect_;
            }
            // Raises a notification like PositioningSelect, so a new gain list reaches the view.
            set
            {
                gainSelect_ = value;
                this.RaisePropertyChanged(() => this.GainSelect);
            }
        }

        /// <summary>
        /// 自動位置決め種類No
        /// </summary>
        public int[] SelectNum
        {
            get
            {
                return selectNum_;
            }
            // No notification is raised here. makeIniPara raises one explicitly after filling the
            // array, and the array is filled in place.
            set
            {
                selectNum_ = value;
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        public string[] PositionValue
        {
            get
            {
                return positionValue_;
            }
            // No notification here either. LostFocusPosition and makeIniPara raise PositionValue
            // themselves after changing elements.
            set
            {
                positionValue_ = value;
            }
        }

        /// <summary>
        /// 速度値
        /// </summary>
        public string[] SpeedValue
        {
            get
            {
                return speedValue_;
            }
            set
            {
                speedValue_ = value;
            }
        }

        /// <summary>
        /// 加速時間　値
        /// </summary>
        public string[] AccTimeValue
        {
            get
            {
                return accTimeValue_;
            }
            set
            {
                accTimeValue_ = value;
            }
        }

        /// <summary>
        /// 減速時間　値
        /// </summary>
        public string[] DecTimeValue
        {
            get
            {
                return decTimeValue_;
            }
            set
            {
                decTimeValue_ = value;
            }
        }

        /// <summary>
        /// ゲイン形状Gain
        /// </summary>
        public int[] GainNum
        {
            get
            {
                return gainNum_;
            }
            set
            {
                gainNum_ = value;
            }
        }
        #endregion

        #region コマンド
        /// <summary>
        /// Backing fields for the commands. Each one is created once in makeIniPara, and a matching
        /// read-only property exposes it for binding. The two-digit suffix is the one-based entry
        /// number.
        /// </summary>
        private DelegateCommand UpdateCommand_;
        private DelegateCommand LostFocusPositionValue01_;
        private DelegateCommand LostFocusSpeedValue01_;
        private DelegateCommand LostFocusAccTimeValue01_;
        private DelegateCommand LostFocusDecTimeValue01_;
        private DelegateCommand LostFocusPositionValue02_;
        private DelegateCommand LostFocusSpeedValue02_;
        private DelegateCommand LostFocusAccTimeValue02_;
        private DelegateCommand LostFocusDecTimeValue02_;
        private DelegateCommand LostFocusPositionValue03_;
        private DelegateCommand LostFocusSpeedValue03_;
        private DelegateCommand LostFocusAccTimeValue03_;
        private DelegateCommand LostFocusDecTimeValue03_;
        private DelegateCommand LostFocusPositionValue04_;
        private DelegateCommand LostFocusSpeedValue04_;
        private DelegateCommand LostFocusAccTimeValue04_;
        private DelegateCommand LostFocusDecTimeValue04_;
        private DelegateCommand LostFocusPositionValue05_;
        private DelegateCommand LostFocusSpeedValue05_;
        private DelegateCommand LostFocusAccTimeValue05_;
        private DelegateCommand LostFocusDecTimeValue05_;
        private DelegateCommand LostFocusPositionValue06_;
        private DelegateCommand LostFocusSpeedValue06_;
        private DelegateCommand LostFocusAccTimeValue06_;
        private DelegateCommand LostFocusDecTimeValue06_;
        private DelegateCommand LostFocusPositionValue07_;
        private DelegateCommand LostFocusSpeedValue07_;
        private DelegateCommand LostFocusAccTimeValue07_;
        private DelegateCommand LostFocusDecTimeValue07_;
        private DelegateCommand LostFocusPositionValue08_;
        private DelegateCommand LostFocusSpeedValue08_;
        private DelegateCommand LostFocusAccTimeValue08_;
        private DelegateCommand LostFocusDecTimeValue08_;
        private DelegateCommand LostFocusPositionValue09_;
        private DelegateCommand LostFocusSpeedValue09_;
        private DelegateCommand LostFocusAccTimeValue09_;
        private DelegateCommand LostFocusDecTimeValue09_;
        private DelegateCommand LostFocusPositionValue10_;
        private DelegateCommand LostFocusSpeedValue10_;
        private DelegateCommand LostFocusAccTimeValue10_;
        private DelegateCommand LostFocusDecTimeValue10_;
        private DelegateCommand LostFocusPositionValue11_;
        private DelegateCommand LostFocusSpeedValue11_;
        private DelegateCommand LostFocusAccTimeValue11_;
        private DelegateCommand LostFocusDecTimeValue11_;
        private DelegateCommand LostFocusPositionValue12_;
        private DelegateCommand LostFocusSpeedValue12_;
        private DelegateCommand LostFocusAccTimeValue12_;
        private DelegateCommand LostFocusDecTimeValue12_;
        private DelegateCommand LostFocusPositionValue13_;
        private DelegateCommand LostFocusSpeedValue13_;
        private DelegateCommand LostFocusAccTimeValue13_;
        private DelegateCommand LostFocusDecTimeValue13_;
        private DelegateCommand LostFocusPositionValue14_;
        private DelegateCommand LostFocusSpeedValue14_;
        private DelegateCommand LostFocusAccTimeValue14_;
        private DelegateCommand LostFocusDecTimeValue14_;
        private DelegateCommand LostFocusPositionValue15_;
        private DelegateCommand LostFocusSpeedValue15_;
        private DelegateCommand LostFocusAccTimeValue15_;
        private DelegateCommand LostFocusDecTimeValue15_;
        private DelegateCommand LostFocusPositionValue16_;
        private DelegateCommand LostFocusSpeedValue16_;
        private DelegateCommand LostFocusAccTimeValue16_;
        private DelegateCommand LostFocusDecTimeValue16_;
        private DelegateCommand LostFocusPositionValue17_;
        private DelegateCommand LostFocusSpeedValue17_;
        private DelegateCommand LostFocusAccTimeValue17_;
        private DelegateCommand LostFocusDecTimeValue17_;
        private DelegateCommand LostFocusPositionValue18_;
        private DelegateCommand LostFocusSpeedValue18_;
        private DelegateCommand LostFocusAccTimeValue18_;
        private DelegateCommand LostFocusDecTimeValue18_;
        private DelegateCommand LostFocusPositionValue19_;
        private DelegateCommand LostFocusSpeedValue19_;
        private DelegateCommand LostFocusAccTimeValue19_;
        private DelegateCommand LostFocusDecTimeValue19_;
        private DelegateCommand LostFocusPositionValue20_;
        private DelegateCommand LostFocusSpeedValue20_;
        private DelegateCommand LostFocusAccTimeValue20_;
        private DelegateCommand LostFocusDecTimeValue20_;

        /// <summary>
        /// 更新
        /// </summary>
        public ICommand UpdateCommand { get { return UpdateCommand_; } }
        /// <summary>
        ///位置値
        /// </summary>
        public ICommand LostFocusPositionValue01 { get { return LostFocusPositionValue01_; } }
        /// <summary>
        /// Each of these properties returns its backing field. They return null until makeIniPara
        /// has run, which the constructor does before returning.
        /// </summary>
        public ICommand LostFocusSpeedValue01 { get { return LostFocusSpeedValue01_; } }
        public ICommand LostFocusAccTimeValue01 { get { return LostFocusAccTimeValue01_; } }
        public ICommand LostFocusDecTimeValue01 { get { return LostFocusDecTimeValue01_; } }
        public ICommand LostFocusPositionValue02 { get { return LostFocusPositionValue02_; } }
        public ICommand LostFocusSpeedValue02 { get { return LostFocusSpeedValue02_; } }
        public ICommand LostFocusAccTimeValue02 { get { return LostFocusAccTimeValue02_; } }
        public ICommand LostFocusDecTimeValue02 { get { return LostFocusDecTimeValue02_; } }
        public ICommand LostFocusPositionValue03 { get { return LostFocusPositionValue03_; } }
        public ICommand LostFocusSpeedValue03 { get { return LostFocusSpeedValue03_; } }
        public ICommand LostFocusAccTimeValue03 { get { return LostFocusAccTimeValue03_; } }
        public ICommand LostFocusDecTimeValue03 { get { return LostFocusDecTimeValue03_; } }
        public ICommand LostFocusPositionValue04 { get { return LostFocusPositionValue04_; } }
        public ICommand LostFocusSpeedValue04 { get { return LostFocusSpeedValue04_; } }
        public ICommand LostFocusAccTimeValue04 { get { return LostFocusAccTimeValue04_; } }
        public ICommand LostFocusDecTimeValue04 { get { return LostFocusDecTimeValue04_; } }
        public ICommand LostFocusPositionValue05 { get { return LostFocusPositionValue05_; } }
        public ICommand LostFocusSpeedValue05 { get { return LostFocusSpeedValue05_; } }
        public ICommand LostFocusAccTimeValue05 { get { return LostFocusAccTimeValue05_; } }
        public ICommand LostFocusDecTimeValue05 { get { return LostFocusDecTimeValue05_; } }
        public ICommand LostFocusPositionValue06 { get { return LostFocusPositionValue06_; } }
        public ICommand LostFocusSpeedValue06 { get { return LostFocusSpeedValue06_; } }
        public ICommand LostFocusAccTimeValue06 { get { return LostFocusAccTimeValue06_; } }
        public ICommand LostFocusDecTimeValue06 { get { return LostFocusDecTimeValue06_; } }
        public ICommand LostFocusPositionValue07 { get { return LostFocusPositionValue07_; } }
        public ICommand LostFocusSpeedValue07 { get { return LostFocusSpeedValue07_; } }
        public ICommand LostFocusAccTimeValue07 { get { return LostFocusAccTimeValue07_; } }
        public ICommand LostFocusDecTimeValue07 { get { return LostFocusDecTimeValue07_; } }
        public ICommand LostFocusPositionValue08 { get { return LostFocusPositionValue08_; } }
        public ICommand LostFocusSpeedValue08 { get { return LostFocusSpeedValue08_; } }
        public ICommand LostFocusAccTimeValue08 { get { return LostFocusAccTimeValue08_; } }
        public ICommand LostFocusDecTimeValue08 { get { return LostFocusDecTimeValue08_; } }
        public ICommand LostFocusPositionValue09 { get { return LostFocusPositionValue09_; } }
        public ICommand LostFocusSpeedValue09 { get { return LostFocusSpeedValue09_; } }
        public ICommand LostFocusAccTimeValue09 { get { return LostFocusAccTimeValue09_; } }
        public ICommand LostFocusDecTimeValue09 { get { return LostFocusDecTimeValue09_; } }
        public ICommand LostFocusPositionValue10 { get { return LostFocusPositionValue10_; } }
        public ICommand LostFocusSpeedValue10 { get { return LostFocusSpeedValue10_; } }
        public ICommand LostFocusAccTimeValue10 { get { return LostFocusAccTimeValue10_; } }
        public ICommand LostFocusDecTimeValue10 { get { return LostFocusDecTimeValue10_; } }
        public ICommand LostFocusPositionValue11 { get { return LostFocusPositionValue11_; } }
        public ICommand LostFocusSpeedValue11 { get { return LostFocusSpeedValue11_; } }
        public ICommand LostFocusAccTimeValue11 { get { return LostFocusAccTimeValue11_; } }
        public ICommand LostFocusDecTimeValue11 { get { return LostFocusDecTimeValue11_; } }
        public ICommand LostFocusPositionValue12 { get { return LostFocusPositionValue12_; } }
        public ICommand LostFocusSpeedValue12 { get { return LostFocusSpeedValue12_; } }
        public ICommand LostFocusAccTimeValue12 { get { return LostFocusAccTimeValue12_; } }
        public ICommand LostFocusDecTimeValue12 { get { return LostFocusDecTimeValue12_; } }
        public ICommand LostFocusPositionValue13 { get { return LostFocusPositionValue13_; } }
        public ICommand LostFocusSpeedValue13 { get { return LostFocusSpeedValue13_; } }
        public ICommand LostFocusAccTimeValue13 { get { return LostFocusAccTimeValue13_; } }
        public ICommand LostFocusDecTimeValue13 { get { return LostFocusDecTimeValue13_; } }
        public ICommand LostFocusPositionValue14 { get { return LostFocusPositionValue14_; } }
        public ICommand LostFocusSpeedValue14 { get { return LostFocusSpeedValue14_; } }
        public ICommand LostFocusAccTimeValue14 { get { return LostFocusAccTimeValue14_; } }
        public ICommand LostFocusDecTimeValue14 { get { return LostFocusDecTimeValue14_; } }
        public ICommand LostFocusPositionValue15 { get { return LostFocusPositionValue15_; } }
        public ICommand LostFocusSpeedValue15 { get { return LostFocusSpeedValue15_; } }
        public ICommand LostFocusAccTimeValue15 { get { return LostFocusAccTimeValue15_; } }
        public ICommand LostFocusDecTimeValue15 { get { return LostFocusDecTimeValue15_; } }
        public ICommand LostFocusPositionValue16 { get { return LostFocusPositionValue16_; } }
        public ICommand LostFocusSpeedValue16 { get { return LostFocusSpeedValue16_; } }
        public ICommand LostFocusAccTimeValue16 { get { return LostFocusAccTimeValue16_; } }
        public ICommand LostFocusDecTimeValue16 { get { return LostFocusDecTimeValue16_; } }
        public ICommand LostFocusPositionValue17 { get { return LostFocusPositionValue17_; } }
        public ICommand LostFocusSpeedValue17 { get { return LostFocusSpeedValue17_; } }
        public ICommand LostFocusAccTimeValue17 { get { return LostFocusAccTimeValue17_; } }
        public ICommand LostFocusDecTimeValue17 { get { return LostFocusDecTimeValue17_; } }
        public ICommand LostFocusPositionValue18 { get { return LostFocusPositionValue18_; } }
        public ICommand LostFocusSpeedValue18 { get { return LostFocusSpeedValue18_; } }
        public ICommand LostFocusAccTimeValue18 { get { return LostFocusAccTimeValue18_; } }
        public ICommand LostFocusDecTimeValue18 { get { return LostFocusDecTimeValue18_; } }
        public ICommand LostFocusPositionValue19 { get { return LostFocusPositionValue19_; } }
        public ICommand LostFocusSpeedValue19 { get { return LostFocusSpeedValue19_; } }
        public ICommand LostFocusAccTimeValue19 { get { return LostFocusAccTimeValue19_; } }
        public ICommand LostFocusDecTimeValue19 { get { return LostFocusDecTimeValue19_; } }
        public ICommand LostFocusPositionValue20 { get { return LostFocusPositionValue20_; } }
        public ICommand LostFocusSpeedValue20 { get { return LostFocusSpeedValue20_; } }
        public ICommand LostFocusAccTimeValue20 { get { return LostFocusAccTimeValue20_; } }
        public ICommand LostFocusDecTimeValue20 { get { return LostFocusDecTimeValue20_; } }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="paramDs"></param>
        public ParameterPositioningViewModel(ParameterSettingDataSet paramDs)
        {
            // Must be assigned before makeIniPara, which reads every row through this field.
            paramDs_ = paramDs;

            // Loads all 20 entries, sets the fallback copies and builds all commands.
            makeIniPara();
        }

        #endregion

        #region ウィンドウ処理関数
        /// <summary>
        /// ウィンドウクローズ時の処理
        ///
        /// [×]ボタンのクローズ処理に影響します
        ///  -- false： サービスに影響を与えません
        ///  -- true  ： サービスに影響を与えます
        /// </summary>
        /// <returns>false：処理を中止、クローズしない</returns>
        protected override bool OnClosing()
        {
            // The comparison runs only when Update has not been used. checkdiff returns false at
            // the first row whose text differs from the edited value, and that triggers the
            // question.
            if (notsetflag && !checkdiff())
            {
                // A yes/no question whose default is No. Answering No cancels the close by
                // returning false. Answering Yes falls through and closes without writing the
                // edits.
                if (ShowTaskModalMessage(
                    this.SETTINGR_CLOSE,
                    LanguageXmlSettings.SOFTWARE_NAME,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) == MessageBoxResult.No)

                    return false;


            }
            // Cleared only after the comparison above, because checkdiff reads the rows through
            // this field.
            paramDs_ = null;
            // パラメータ書き込み直前に呼ばれます
            return true;
        }
        #endregion

        #region イベントメソッド
        /// <summary>
        /// 更新ボタン押下
        /// </summary>
        private void Update()
        {
            // Writes the edits and closes the window through UpdatePosition.
            UpdatePosition();
            return;
        }
        /// <summary>
        /// 位置値フォーカスアウト
        /// </summary>
        private void LostFocusPositionWork01()
        {
            // Entry 01 maps to zero-based index 0, and each WorkNN wrapper below passes NN-1. The
            // 20 wrappers for each field cover indexes 0 to 19, matching PosNum.
            LostFocusPosition(0);
            return;
        }
        private void LostFocusPositionWork02()
        {
            LostFocusPosition(1);
            return;
        }
        private void LostFocusPositionWork03()
        {
            LostFocusPosition(2);
            return;
        }
        private void LostFocusPositionWork04()
        {
            LostFocusPosition(3);
            return;
        }
        private void LostFocusPositionWork05()
        {
            LostFocusPosition(4);
            return;
        }
        private void LostFocusPositionWork06()
        {
            LostFocusPosition(5);
            return;
        }
        private void LostFocusPositionWork07()
        {
            LostFocusPosition(6);
            return;
        }
        private void LostFocusPositionWork08()
        {
            LostFocusPosition(7);
            return;
        }
        private void LostFocusPositionWork09()
        {
            LostFocusPosition(8);
            return;
        }
        private void LostFocusPositionWork10()
        {
            LostFocusPosition(9);
            return;
        }
        private void LostFocusPositionWork11()
        {
            LostFocusPosition(10);
            return;
        }
        private void LostFocusPositionWork12()
        {
            LostFocusPosition(11);
            return;
        }
        private void LostFocusPositionWork13()
        {
            LostFocusPosition(12);
            return;
        }
        private void LostFocusPositionWork14()
        {
            LostFocusPosition(13);
            return;
        }
        private void LostFocusPositionWork15()
        {
            LostFocusPosition(14);
            return;
        }
        private void LostFocusPositionWork16()
        {
            LostFocusPosition(15);
            return;
        }
        private void LostFocusPositionWork17()
        {
            LostFocusPosition(16);
            return;
        }
        private void LostFocusPositionWork18()
        {
            LostFocusPosition(17);
            return;
        }
        private void LostFocusPositionWork19()
        {
            LostFocusPosition(18);
            return;
        }
        private void LostFocusPositionWork20()
        {
            LostFocusPosition(19);
            return;
        }

        /// <summary>
        /// 速度値フォーカスアウト
        /// </summary>
        private void LostFocusSpeedWork01()
        {
            // Same numbering as the position wrappers: command NN checks speed at index NN-1.
            LostFocusSpeed(0);
            return;
        }
        private void LostFocusSpeedWork02()
        {
            LostFocusSpeed(1);
            return;
        }
        private void LostFocusSpeedWork03()
        {
            LostFocusSpeed(2);
            return;
        }
        private void LostFocusSpeedWork04()
        {
            LostFocusSpeed(3);
            return;
        }
        private void LostFocusSpeedWork05()
        {
            LostFocusSpeed(4);
            return;
        }
        private void LostFocusSpeedWork06()
        {
            LostFocusSpeed(5);
            return;
        }
        private void LostFocusSpeedWork07()
        {
            LostFocusSpeed(6);
            return;
        }
        private void LostFocusSpeedWork08()
        {
            LostFocusSpeed(7);
            return;
        }
        private void LostFocusSpeedWork09()
        {
            LostFocusSpeed(8);
            return;
        }
        private void LostFocusSpeedWork10()
        {
            LostFocusSpeed(9);
            return;
        }
        private void LostFocusSpeedWork11()
        {
            LostFocusSpeed(10);
            return;
        }
        private void LostFocusSpeedWork12()
        {
            LostFocusSpeed(11);
            return;
        }
        private void LostFocusSpeedWork13()
        {
            LostFocusSpeed(12);
            return;
        }
        private void LostFocusSpeedWork14()
        {
            LostFocusSpeed(13);
            return;
        }
        private void LostFocusSpeedWork15()
        {
            LostFocusSpeed(14);
            return;
        }
        private void LostFocusSpeedWork16()
        {
            LostFocusSpeed(15);
            return;
        }
        private void LostFocusSpeedWork17()
        {
            LostFocusSpeed(16);
            return;
        }
        private void LostFocusSpeedWork18()
        {
            LostFocusSpeed(17);
            return;
        }
        private void LostFocusSpeedWork19()
        {
            LostFocusSpeed(18);
            return;
        }
        private void LostFocusSpeedWork20()
        {
            LostFocusSpeed(19);
            return;
        }
        /// <summary>
        /// 加速時間値フォーカスアウト
        /// </summary>
        private void LostFocusAccTimeWork01()
        {
            // Same numbering: command NN checks the acceleration time at index NN-1.
            LostFocusAccTime(0);
            return;
        }
        private void LostFocusAccTimeWork02()
        {
            LostFocusAccTime(1);
            return;
        }
        private void LostFocusAccTimeWork03()
        {
            LostFocusAccTime(2);
            return;
        }
        private void LostFocusAccTimeWork04()
        {
            LostFocusAccTime(3);
            return;
        }
        private void LostFocusAccTimeWork05()
        {
            LostFocusAccTime(4);
            return;
        }
        private void LostFocusAccTimeWork06()
        {
            LostFocusAccTime(5);
            return;
        }
        private void LostFocusAccTimeWork07()
        {
            LostFocusAccTime(6);
            return;
        }
        private void LostFocusAccTimeWork08()
        {
            LostFocusAccTime(7);
            return;
        }
        private void LostFocusAccTimeWork09()
        {
            LostFocusAccTime(8);
            return;
        }
        private void LostFocusAccTimeWork10()
        {
            LostFocusAccTime(9);
            return;
        }
        private void LostFocusAccTimeWork11()
        {
            LostFocusAccTime(10);
            return;
        }
        private void LostFocusAccTimeWork12()
        {
            LostFocusAccTime(11);
            return;
        }
        private void LostFocusAccTimeWork13()
        {
            LostFocusAccTime(12);
            return;
        }
        private void LostFocusAccTimeWork14()
        {
            LostFocusAccTime(13);
            return;
        }
        private void LostFocusAccTimeWork15()
        {
            LostFocusAccTime(14);
            return;
        }
        private void LostFocusAccTimeWork16()
        {
            LostFocusAccTime(15);
            return;
        }
        private void LostFocusAccTimeWork17()
        {
            LostFocusAccTime(16);
            return;
        }
        private void LostFocusAccTimeWork18()
        {
            LostFocusAccTime(17);
            return;
        }
        private void LostFocusAccTimeWork19()
        {
            LostFocusAccTime(18);
            return;
        }
        private void LostFocusAccTimeWork20()
        {
            LostFocusAccTime(19);
            return;
        }
        /// <summary>
        /// 減速時間値フォーカスアウト
        /// </summary>
        private void LostFocusDecTimeWork01()
        {
            // Same numbering: command NN checks the deceleration time at index NN-1.
            LostFocusDecTime(0);
            return;
        }
        private void LostFocusDecTimeWork02()
        {
            LostFocusDecTime(1);
            return;
        }
        private void LostFocusDecTimeWork03()
        {
            LostFocusDecTime(2);
            return;
        }
        private void LostFocusDecTimeWork04()
        {
            LostFocusDecTime(3);
            return;
        }
        private void LostFocusDecTimeWork05()
        {
            LostFocusDecTime(4);
            return;
        }
        private void LostFocusDecTimeWork06()
        {
            LostFocusDecTime(5);
            return;
        }
        private void LostFocusDecTimeWork07()
        {
            LostFocusDecTime(6);
            return;
        }
        private void LostFocusDecTimeWork08()
        {
            LostFocusDecTime(7);
            return;
        }
        private void LostFocusDecTimeWork09()
        {
            LostFocusDecTime(8);
            return;
        }
        private void LostFocusDecTimeWork10()
        {
            LostFocusDecTime(9);
            return;
        }
        private void LostFocusDecTimeWork11()
        {
            LostFocusDecTime(10);
            return;
        }
        private void LostFocusDecTimeWork12()
        {
            LostFocusDecTime(11);
            return;
        }
        private void LostFocusDecTimeWork13()
        {
            LostFocusDecTime(12);
            return;
        }
        private void LostFocusDecTimeWork14()
        {
            LostFocusDecTime(13);
            return;
        }
        private void LostFocusDecTimeWork15()
        {
            LostFocusDecTime(14);
            return;
        }
        private void LostFocusDecTimeWork16()
        {
            LostFocusDecTime(15);
            return;
        }
        private void LostFocusDecTimeWork17()
        {
            LostFocusDecTime(16);
            return;
        }
        private void LostFocusDecTimeWork18()
        {
            LostFocusDecTime(17);
            return;
        }
        private void LostFocusDecTimeWork19()
        {
            LostFocusDecTime(18);
            return;
        }
        private void LostFocusDecTimeWork20()
        {
            LostFocusDecTime(19);
            return;
        }
        #endregion

        #region 自動位置決めの更新
        /// <summary>
        /// 自動位置決め更新
        /// </summary>
        private void UpdatePosition()
        {
            // Copies all 20 entries into the data set rows before closing, so the caller sees the
            // new values.
            Write();

            // Clearing the flag makes OnClosing skip the comparison and the question for this
            // close.
            notsetflag = false;

            // ここでViewを終了させる
            CloseView(false);
        }
        /// <summary>
        /// フォーカスアウト位置値
        /// </summary>
        /// <param name="num">where is data</param>
        private void LostFocusPosition(int num)
        {
            double pos;
            // Parsing as double lets inputs such as "12.5", or values outside int range, reach the
            // rounding and range checks instead of being rejected as non-numbers.
            if (!double.TryParse(this.PositionValue[num], out pos))
            {
                // Text that does not parse, including an empty cell, shows the error and restores
                // the last accepted text for this entry.
                NotNumCommonMessage();
                this.PositionValue[num] = prepositionValue[num];
            }
            else
            {
                // Rounds to a whole number, half away from zero, judged by the first dropped
                // digit. "12.5" becomes 13, "-12.5" becomes -13 and "12.40" becomes 12.
                pos = getroundvalue(this.PositionValue[num]);
                // The rounded value must lie within int range, inclusive, so the cast below cannot
                // overflow.
                if ((pos > int.MaxValue) || (pos < int.MinValue))
                {
                    // The upper bound is passed first, so it fills placeholder {0} of the message
                    // format and the lower bound fills {1}.
                    OutRangeCommonMessage(int.MaxValue, int.MinValue);
                    this.PositionValue[num] = prepositionValue[num];
                }
                else
                {
                    // Stores the integer form, so "12.40" is shown as "12", and makes it the new
                    // fallback for this entry.
                    this.PositionValue[num] = ((int)pos).ToString();
                    prepositionValue[num] = PositionValue[num];
                }
            }
            // Assigning an array element does not notify, so the whole array property is raised to
            // refresh the bound cells, including after a restore.
            this.RaisePropertyChanged(() => this.PositionValue);
            return;
        }

        /// <summary>
        /// フォーカスアウト速度値
        /// </summary>
        /// <param name="num">where is data</param>
        private void LostFocusSpeed(int num)
        {
            double speed;
            // Same parse-first order as the position handler. A failed parse shows the message and
            // restores the previous speed.
            if (!double.TryParse(this.SpeedValue[num], out speed))
            {
                NotNumCommonMessage();
                this.SpeedValue[num] = prespeedValue[num];
            }
            else
            {
                // Rounds to an integer in the same way, so "1500.7" becomes 1501.
                speed = getroundvalue(this.SpeedValue[num]);
                // Accepted range is 0 to SpeedHigh inclusive, checked on the rounded value. "-0.4"
                // rounds to negative zero, is not less than 0 and so passes, and is stored as "0".
                if ((speed > SpeedHigh) || (speed < CommonLow))
                {
                    OutRangeCommonMessage(SpeedHigh, CommonLow);
                    this.SpeedValue[num] = prespeedValue[num];
                }
                else
                {
                    // The cast cannot overflow because SpeedHigh is below int.MaxValue. The stored
                    // text has no decimals.
                    this.SpeedValue[num] = ((int)speed).ToString();
                    prespeedValue[num] = SpeedValue[num];
                }
            }
            // Refreshes the whole speed array for the view.
            this.RaisePropertyChanged(() => this.SpeedValue);
            return;
        }

        /// <summary>
        /// フォーカスアウト加速時間値
        /// </summary>
        /// <param name="num">where is data</param>
        private void LostFocusAccTime(int num)
        {
            double acctime;
            // Parse failure restores the previous acceleration time after the message.
            if (!double.TryParse(this.AccTimeValue[num], out acctime))
            {
                NotNumCommonMessage();
                this.AccTimeValue[num] = preaccTimeValue[num];
            }
            else
            {
                // Rounds to AccDecdecimal places. With one place, "1.25" keeps "1.2" and the
                // dropped 5 adds 0.1, giving 1.3. "1.249" looks only at the 4 and stays 1.2.
                acctime = getroundvalue(this.AccTimeValue[num], AccDecdecimal);
                // Limits are 0 and 99999.9 inclusive, checked on the rounded value.
                if ((acctime > AccDecHigh) || (acctime < CommonLow))
                {
                    OutRangeCommonMessage(AccDecHigh, CommonLow);
                    this.AccTimeValue[num] = preaccTimeValue[num];
                }
                else
                {
                    // Formatting with AccDecformat pads to the fixed number of decimals, so with
                    // "f1" an input of "2" is stored as "2.0".
                    this.AccTimeValue[num] = acctime.ToString(AccDecformat);
                    preaccTimeValue[num] = AccTimeValue[num];
                }
            }
            this.RaisePropertyChanged(() => this.AccTimeValue);
            return;
        }

        /// <summary>
        /// フォーカスアウト減速時間値
        /// </summary>
        /// <param name="num">where is data</param>
        private void LostFocusDecTime(int num)
        {
            double dectime;
            // Parse failure restores the previous deceleration time after the message.
            if (!double.TryParse(this.DecTimeValue[num], out dectime))
            {
                NotNumCommonMessage();
                this.DecTimeValue[num] = predecTimeValue[num];
            }
            else
            {
                // Uses the same rounding and limits as acceleration time, sharing AccDecdecimal
                // and AccDecformat.
                dectime = getroundvalue(this.DecTimeValue[num], AccDecdecimal);
                if ((dectime > AccDecHigh) || (dectime < CommonLow))
                {
                    OutRangeCommonMessage(AccDecHigh, CommonLow);
                    this.DecTimeValue[num] = predecTimeValue[num];
                }
                else
                {
                    // Stored with the same fixed-decimal format and kept as the new fallback.
                    this.DecTimeValue[num] = dectime.ToString(AccDecformat);
                    predecTimeValue[num] = DecTimeValue[num];
                }
            }
            // Refreshes the whole deceleration time array for the view.
            this.RaisePropertyChanged(() => this.DecTimeValue);
            return;
        }

        /// <summary>
        /// 数字でないときのメッセージを表示する #No.043
        /// </summary>
        private void NotNumCommonMessage()
        {
            // Modal error box with the localized not-a-number text. It blocks until dismissed,
            // after which the caller restores the old value.
            MessageBox.Show(NON_NUMBER,
                LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
            return;
        }

        /// <summary>
        /// 数字が規定値を超えた時のメッセージを表示する #No.043
        /// </summary>
        private void OutRangeCommonMessage(object low, object high)
        {
            // Fills the localized format string with the two limits in the order the caller passes
            // them.
            MessageBox.Show(string.Format(LIMIT_OVER_NUMBER, low, high),
                LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
            return;
        }

        /// <summary>
        /// 初期値の作成
        /// </summary>
        private void makeIniPara()
        {
            //自動位置決め
            string[] dPosi = LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P500.1").Split('|');
            // The order of these choices defines what each SelectNum index means, both when
            // loading and when Write turns the index back into text.
            PositioningSelect = dPosi;
            //ゲイン形状
            string[] dglist = LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P500.2").Split('|');
            // The order of the gain choices defines the meaning of each GainNum index in the same
            // way.
            GainSelect = dglist;

            //自動位置決め
            SelectNum = new int[PosNum];
            //位置
            PositionValue = new string[PosNum];
            //速度
            SpeedValue = new string[PosNum];
            //加速時間
            AccTimeValue = new string[PosNum];
            //減速時間
            DecTimeValue = new string[PosNum];
            //ゲイン形状
            GainNum = new int[PosNum];

            // 自動位置決め先頭を検索
            for (int i = 0; i < paramDs_.DataGridItemList.Count; i++)
            {
                // Linear search for the first row numbered P500. The 120-row block read below
                // starts there. If no row matches, posParastart keeps its default of zero.
                if (paramDs_.DataGridItemList[i].ParameterNo == "P500")
                {
                    // Shared by Write and checkdiff, so all three walk the same rows.
                    posParastart = i;
                    // 加減速時間を少数第一位まで表示する
                    // --- ADD Start 20141001
                    string prec = paramDs_.DataGridItemList[i + 2].Precision;  // P501（少数第二位）から桁数を計算する
                    // Counts the characters after the first '.', so a precision of "0.1" gives 1
                    // and the format "f1". With no '.', IndexOf returns -1 and the whole string
                    // length is counted.
                    AccDecdecimal = prec.Substring(prec.IndexOf('.') + 1).Length;
                    AccDecformat = "f" + AccDecdecimal;
                    // --- ADD End 20141001
                    break;
                }
            }

            // A cursor that moves one row per field, six rows per entry. The order is type, gain,
            // acceleration, deceleration, speed, position, and Write and checkdiff use the same
            // order.
            int strat = posParastart;
            for (int num = 0; num < PosNum; num++)
            {

                // Type and gain come from OrgValue cast to int and serve as indexes into the
                // choice arrays. The four numeric fields take the row's Value text as it is.
                SelectNum[num] = (int)paramDs_.DataGridItemList[strat++].OrgValue;
                GainNum[num] = (int)paramDs_.DataGridItemList[strat++].OrgValue;

                AccTimeValue[num] = paramDs_.DataGridItemList[strat++].Value;
                DecTimeValue[num] = paramDs_.DataGridItemList[strat++].Value;
                SpeedValue[num] = paramDs_.DataGridItemList[strat++].Value;
                PositionValue[num] = paramDs_.DataGridItemList[strat++].Value;


            }

            // Copies rather than shared references, so the fallbacks keep the loaded text while
            // the bound arrays are edited in place.
            preaccTimeValue = (string[])accTimeValue_.Clone();
            predecTimeValue = (string[])decTimeValue_.Clone();
            prespeedValue = (string[])speedValue_.Clone();
            prepositionValue = (string[])positionValue_.Clone();

            // The setters of these properties do not notify, so the view is told here, after every
            // array is filled.
            this.RaisePropertyChanged(() => this.SelectNum);
            this.RaisePropertyChanged(() => this.PositionValue);
            this.RaisePropertyChanged(() => this.SpeedValue);
            this.RaisePropertyChanged(() => this.AccTimeValue);
            this.RaisePropertyChanged(() => this.DecTimeValue);
            this.RaisePropertyChanged(() => this.GainNum);

            //自動位置決め更新ボタン
            UpdateCommand_ = new DelegateCommand(Update);
            // 位置値フォーカスアウト
            LostFocusPositionValue01_ = new DelegateCommand(LostFocusPositionWork01);
            // Each command wraps its own parameterless method, which passes the matching
            // zero-based index on. The same pattern repeats for speed, acceleration and
            // deceleration below.
            LostFocusPositionValue02_ = new DelegateCommand(LostFocusPositionWork02);
            LostFocusPositionValue03_ = new DelegateCommand(LostFocusPositionWork03);
            LostFocusPositionValue04_ = new DelegateCommand(LostFocusPositionWork04);
            LostFocusPositionValue05_ = new DelegateCommand(LostFocusPositionWork05);
            LostFocusPositionValue06_ = new DelegateCommand(LostFocusPositionWork06);
            LostFocusPositionValue07_ = new DelegateCommand(LostFocusPositionWork07);
            LostFocusPositionValue08_ = new DelegateCommand(LostFocusPositionWork08);
            LostFocusPositionValue09_ = new DelegateCommand(LostFocusPositionWork09);
            LostFocusPositionValue10_ = new DelegateCommand(LostFocusPositionWork10);
            LostFocusPositionValue11_ = new DelegateCommand(LostFocusPositionWork11);
            LostFocusPositionValue12_ = new DelegateCommand(LostFocusPositionWork12);
            LostFocusPositionValue13_ = new DelegateCommand(LostFocusPositionWork13);
            LostFocusPositionValue14_ = new DelegateCommand(LostFocusPositionWork14);
            LostFocusPositionValue15_ = new DelegateCommand(LostFocusPositionWork15);
            LostFocusPositionValue16_ = new DelegateCommand(LostFocusPositionWork16);
            LostFocusPositionValue17_ = new DelegateCommand(LostFocusPositionWork17);
            LostFocusPositionValue18_ = new DelegateCommand(LostFocusPositionWork18);
            LostFocusPositionValue19_ = new DelegateCommand(LostFocusPositionWork19);
            LostFocusPositionValue20_ = new DelegateCommand(LostFocusPositionWork20);


            // 速度値フォーカスアウト

            LostFocusSpeedValue01_ = new DelegateCommand(LostFocusSpeedWork01);
            LostFocusSpeedValue02_ = new DelegateCommand(LostFocusSpeedWork02);
            LostFocusSpeedValue03_ = new DelegateCommand(LostFocusSpeedWork03);
            LostFocusSpeedValue04_ = new DelegateCommand(LostFocusSpeedWork04);
            LostFocusSpeedValue05_ = new DelegateCommand(LostFocusSpeedWork05);
            LostFocusSpeedValue06_ = new DelegateCommand(LostFocusSpeedWork06);
            LostFocusSpeedValue07_ = new DelegateCommand(LostFocusSpeedWork07);
            LostFocusSpeedValue08_ = new DelegateCommand(LostFocusSpeedWork08);
            LostFocusSpeedValue09_ = new DelegateCommand(LostFocusSpeedWork09);
            LostFocusSpeedValue10_ = new DelegateCommand(LostFocusSpeedWork10);
            LostFocusSpeedValue11_ = new DelegateCommand(LostFocusSpeedWork11);
            LostFocusSpeedValue12_ = new DelegateCommand(LostFocusSpeedWork12);
            LostFocusSpeedValue13_ = new DelegateCommand(LostFocusSpeedWork13);
            LostFocusSpeedValue14_ = new DelegateCommand(LostFocusSpeedWork14);
            LostFocusSpeedValue15_ = new DelegateCommand(LostFocusSpeedWork15);
            LostFocusSpeedValue16_ = new DelegateCommand(LostFocusSpeedWork16);
            LostFocusSpeedValue17_ = new DelegateCommand(LostFocusSpeedWork17);
            LostFocusSpeedValue18_ = new DelegateCommand(LostFocusSpeedWork18);
            LostFocusSpeedValue19_ = new DelegateCommand(LostFocusSpeedWork19);
            LostFocusSpeedValue20_ = new DelegateCommand(LostFocusSpeedWork20);

            // 加速時間値フォーカスアウト
            LostFocusAccTimeValue01_ = new DelegateCommand(LostFocusAccTimeWork01);
            LostFocusAccTimeValue02_ = new DelegateCommand(LostFocusAccTimeWork02);
            LostFocusAccTimeValue03_ = new DelegateCommand(LostFocusAccTimeWork03);
            LostFocusAccTimeValue04_ = new DelegateCommand(LostFocusAccTimeWork04);
            LostFocusAccTimeValue05_ = new DelegateCommand(LostFocusAccTimeWork05);
            LostFocusAccTimeValue06_ = new DelegateCommand(LostFocusAccTimeWork06);
            LostFocusAccTimeValue07_ = new DelegateCommand(LostFocusAccTimeWork07);
            LostFocusAccTimeValue08_ = new DelegateCommand(LostFocusAccTimeWork08);
            LostFocusAccTimeValue09_ = new DelegateCommand(LostFocusAccTimeWork09);
            LostFocusAccTimeValue10_ = new DelegateCommand(LostFocusAccTimeWork10);
            LostFocusAccTimeValue11_ = new DelegateCommand(LostFocusAccTimeWork11);
            LostFocusAccTimeValue12_ = new DelegateCommand(LostFocusAccTimeWork12);
            LostFocusAccTimeValue13_ = new DelegateCommand(LostFocusAccTimeWork13);
            LostFocusAccTimeValue14_ = new DelegateCommand(LostFocusAccTimeWork14);
            LostFocusAccTimeValue15_ = new DelegateCommand(LostFocusAccTimeWork15);
            LostFocusAccTimeValue16_ = new DelegateCommand(LostFocusAccTimeWork16);
            LostFocusAccTimeValue17_ = new DelegateCommand(LostFocusAccTimeWork17);
            LostFocusAccTimeValue18_ = new DelegateCommand(LostFocusAccTimeWork18);
            LostFocusAccTimeValue19_ = new DelegateCommand(LostFocusAccTimeWork19);
            LostFocusAccTimeValue20_ = new DelegateCommand(LostFocusAccTimeWork20);

            // 減速時間値フォーカスアウト
            LostFocusDecTimeValue01_ = new DelegateCommand(LostFocusDecTimeWork01);
            LostFocusDecTimeValue02_ = new DelegateCommand(LostFocusDecTimeWork02);
            LostFocusDecTimeValue03_ = new DelegateCommand(LostFocusDecTimeWork03);
            LostFocusDecTimeValue04_ = new DelegateCommand(LostFocusDecTimeWork04);
            LostFocusDecTimeValue05_ = new DelegateCommand(LostFocusDecTimeWork05);
            LostFocusDecTimeValue06_ = new DelegateCommand(LostFocusDecTimeWork06);
            LostFocusDecTimeValue07_ = new DelegateCommand(LostFocusDecTimeWork07);
            LostFocusDecTimeValue08_ = new DelegateCommand(LostFocusDecTimeWork08);
            LostFocusDecTimeValue09_ = new DelegateCommand(LostFocusDecTimeWork09);
            LostFocusDecTimeValue10_ = new DelegateCommand(LostFocusDecTimeWork10);
            LostFocusDecTimeValue11_ = new DelegateCommand(LostFocusDecTimeWork11);
            LostFocusDecTimeValue12_ = new DelegateCommand(LostFocusDecTimeWork12);
            LostFocusDecTimeValue13_ = new DelegateCommand(LostFocusDecTimeWork13);
            LostFocusDecTimeValue14_ = new DelegateCommand(LostFocusDecTimeWork14);
            LostFocusDecTimeValue15_ = new DelegateCommand(LostFocusDecTimeWork15);
            LostFocusDecTimeValue16_ = new DelegateCommand(LostFocusDecTimeWork16);
            LostFocusDecTimeValue17_ = new DelegateCommand(LostFocusDecTimeWork17);
            LostFocusDecTimeValue18_ = new DelegateCommand(LostFocusDecTimeWork18);
            LostFocusDecTimeValue19_ = new DelegateCommand(LostFocusDecTimeWork19);
            LostFocusDecTimeValue20_ = new DelegateCommand(LostFocusDecTimeWork20);
        }

        /// <summary>
        /// 書き込み
        /// </summary>
        private void Write()
        {
            // Walks the same 120-row block as makeIniPara, so the field order here must match the
            // load order.
            int start = posParastart;
            for (int num = 0; num < PosNum; num++)
            {
                // Type and gain are written back as choice text looked up by index, not as the
                // numbers read from OrgValue.
                paramDs_.DataGridItemList[start++].Value = this.PositioningSelect[this.SelectNum[num]];
                paramDs_.DataGridItemList[start++].Value = this.GainSelect[this.GainNum[num]];

                // The four numeric fields are written back as their current text from the bound
                // arrays.
                paramDs_.DataGridItemList[start++].Value = this.AccTimeValue[num];
                paramDs_.DataGridItemList[start++].Value = this.DecTimeValue[num];
                paramDs_.DataGridItemList[start++].Value = this.SpeedValue[num];
                paramDs_.DataGridItemList[start++].Value = this.PositionValue[num];

            }


        }
        /// <summary>
        /// 設定完了でなく[×]ボタン等が押されたときアラートを出すために,初期値と比較する。
        /// </summary>
        /// <returns>同じ</returns>
        private bool checkdiff()
        {
            // Returns true only when every row in the block still equals the matching edited
            // value, with type and gain compared as choice text.
            int start = posParastart;
            for (int num = 0; num < PosNum; num++)
            {
                // Each nested test moves the cursor on only after the previous field matched. The
                // first mismatch leaves through return false, so the cursor is never used again
                // after a partial match.
                if (paramDs_.DataGridItemList[start++].Value == this.PositioningSelect[this.SelectNum[num]])
                {
                    if (paramDs_.DataGridItemList[start++].Value == this.GainSelect[this.GainNum[num]])
                    {
                        if (paramDs_.DataGridItemList[start++].Value == this.AccTimeValue[num])
                        {
                            if (paramDs_.DataGridItemList[start++].Value == this.DecTimeValue[num])
                            {
                                if (paramDs_.DataGridItemList[start++].Value == this.SpeedValue[num])
                                {
                                    if (paramDs_.DataGridItemList[start++].Value == this.PositionValue[num])
                                    {
                                        // All six rows of this entry match. The loop goes to the
                                        // next entry with the cursor already six rows further on.
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached on any mismatch within this entry, which ends the whole comparison.
                return false;
            }
            // No differences in any of the 20 entries, so OnClosing closes without asking.
            return true;

        }

        /// <summary>
        /// 四捨五入した数値を返す
        /// </summary>
        /// <param name="value">数値</param>
        /// <param name="decimalpoint">丸めたい小数点以下の桁数</param>
        /// <returns></returns>
        private double getroundvalue(string value, int decimalpoint = 0)
        {
            // The sign decides which way the final adjustment moves.
            bool positive = true;
            // The callers have already checked the text with double.TryParse. This value is
            // returned unchanged when there is no point or no more decimals than requested.
            double returnvalue = double.Parse(value);
            string returnvalue_s = value;

            // Checked on the parsed value, so "-0.5" counts as negative and ends up as -1.
            if (returnvalue < 0)
                positive = false;

            // Rounding works on the text rather than the double, by cutting the string after the
            // kept decimals.
            int pointposition = value.IndexOf('.');
            // 小数点がないか、小数点以下の桁数の上限以内のとき、何もしない
            if (pointposition != -1)
            {
                // まずは桁数があるかみる
                if (value.Substring(pointposition + 1).Length > decimalpoint)
                {

                    // 上限をすることと、四捨五入のために０１があるかみる
                    decimalpoint += 1;
                    // Keeps the integer part, the point and decimalpoint digits, now one more than
                    // requested, so the last character is the first dropped digit. For "12.5" at
                    // zero places this is "12.5", and for "1.249" at one place it is "1.24".
                    returnvalue_s = value.Substring(0, value.IndexOf('.') + decimalpoint + 1);
                    // 小数点を消す
                    returnvalue = double.Parse(returnvalue_s.Substring(0, returnvalue_s.IndexOf('.') + decimalpoint--) + "0");


                    // 四捨五入のために小数が５より大きいかみる（上限に満たないとき３重判定）
                    if (int.Parse(returnvalue_s.Last().ToString()) > 4)
                    {

                        // returnvalue now holds the text cut to the requested places: an added "0"
                        // fills the dropped digit, so "12." parses as 12. decimalpoint has been
                        // post-decremented back to the requested count. Only the single dropped
                        // digit decides the rounding.
                        if (positive)
                        {
                            // Adds one unit of the last kept place, 10 to the power of minus
                            // decimalpoint: 1 at zero places, or 0.1 at one place. "12.5" becomes
                            // 13.
                            returnvalue += Math.Pow(10, -decimalpoint);
                        }
                        else
                        {
                            // Negative values move away from zero by the same unit, so "-12.5"
                            // becomes -13.
                            returnvalue -= Math.Pow(10, -decimalpoint);
                        }

                    }

                }

            }

            // Callers either cast the result to int or format it with AccDecformat, so the
            // displayed text has exactly the requested number of decimals.
            return returnvalue;
        }
        #endregion
    }
}
