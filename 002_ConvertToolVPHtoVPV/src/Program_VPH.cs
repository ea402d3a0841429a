/*
 * Shows a 256-step source program, read from ProgramOperation's two data tables, in a left grid
 * and converts single steps by drag and drop onto a 20-row VPV program grid or a one-row VPV home
 * grid. Load calls proc_ShowData, which fills all three grids and caches each target column's
 * initial value and candidate text; the right-click reset, DeleteButton_Click and indirect values
 * reuse these caches. A left press on a source row runs VPHListSelect, which copies that row's
 * command, gain data, speed and position into the static After_VPHPro record, sets IXflag and
 * Warnflag, and starts the drag. The drop handlers read that record, ask ConversionJudge, write
 * converted cells and mark the row LightGreen. completion_Click exports every LightGreen cell into
 * FunctionCall's conversion arrays from FunctionCall.count onward, sets programflag and closes;
 * closing any other way first passes through a cancel confirmation window.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace ConvertTool_VPHtoVPV
{
    /// <summary>
    /// Program_VPHクラス
    /// </summary>
    public class Program_VPH : Form
    {
        #region 構造体定義

        /// <summary>
        /// 変換元プログラム情報
        /// </summary>
        private struct After_Pro
        {
            /// <summary>
            /// Holds the display texts of the source row last pressed in the left grid. COM is
            /// "NOP", or for POS, INDX and HOME the command joined by "-" to the text of its A/I,
            /// DIR or TYPE column, so the drop handlers can tell the command apart with Contains
            /// and VPVHome can strip the "HOME-" part.
            /// </summary>
            public string COM;
            /// <summary>
            /// Taken from FunctionCall.VPHPro at the gain index that VPHListSelect picks from the
            /// row's SEL column; VPVProgram turns it into the display text of target column 2
            /// through VPV_CandidateValue and ListCandidate.
            /// </summary>
            public string GainNo;
            /// <summary>
            /// ACC and DCC come from the same gain entry as GainNo and are written unchanged into
            /// the acceleration and deceleration columns of whichever target grid receives the
            /// drop.
            /// </summary>
            public string ACC;
            public string DCC;
            /// <summary>
            /// VEL is the formatted F cell (column 3) and POS the formatted column 2 cell, which
            /// for a HOME row holds the DIR text rather than a position. Both still carry the
            /// decimal point added by list_unit, so the drop handlers scale them back with ProMul
            /// before writing.
            /// </summary>
            public string VEL;
            public string POS;
        }

        #endregion

        #region 操作クラスインスタンス化

        /// <summary>
        /// 機能呼出クラス
        /// </summary>
        private static FunctionCall FunctionCall = new FunctionCall();

        /// <summary>
        /// プログラム操作クラス
        /// </summary>
        private static ProgramOperation ProgramOperation = new ProgramOperation();

        /// <summary>
        /// プログラム指令子キャンセル確認画面
        /// </summary>
        private static ProgramCancelWindow ProgramCancelWindow;

        #endregion

        #region public宣言

        /// <summary>
        /// プログラム用Excelファイル作成フラグ
        /// </summary>
        public static bool programflag;

        #endregion

        #region private宣言

        /// <summary>
        /// VPVProgram列初期値
        /// </summary>
        private string[] ProInitValue;

        /// <summary>
        /// VPVProgram列設定値
        /// </summary>
        private string[] ProcdValue;

        /// <summary>
        /// VPVProgram列候補
        /// </summary>
        private string[] Procandidate;

        /// <summary>
        /// VPVHome列初期値
        /// </summary>
        private string[] HomeInitValue;

        /// <summary>
        /// VPVHome列設定値
        /// </summary>
        private string[] HomecdValue;

        /// <summary>
        /// VPVHome列候補
        /// </summary>
        private string[] Homecandidate;

        /// <summary>
        /// ドラッグ用変換元プログラム情報
        /// </summary>
        private static Program_VPH.After_Pro[] After_VPHPro;

        /// <summary>
        /// 間接位置・間接速度フラグ
        /// </summary>
        private int IXflag;

        /// <summary>
        /// Warningフラグ
        /// </summary>
        private int Warnflag;

        /// <summary>
        /// 完了ボタンクリックフラグ
        /// </summary>
        private int CloseFlag;

        /// <summary>
        /// 選択されている単位
        /// 0:[pulse]、1:[mm]、2:[deg]、3:[inch]
        /// </summary>
        private int ProSelectUnit = 999;

        /// <summary>
        /// 選択されている小数点指定
        /// 0:なし 1:1 2:2 3:3 4:4 5:5 6:6 7:7
        /// </summary>
        private int ProSelectPrecision = 999;

        /// <summary>
        /// 変換完了ボタン点滅状態
        /// </summary>
        private bool completion_Timer = true;

        #endregion

        #region コントロール

        /// <summary>
        /// Owns the two timers created in InitializeComponent, so Dispose releases them together
        /// with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Source grid with 256 rows; its columns 2 to 8 have no fixed meaning, so VPHListSelect
        /// rewrites their headers for the command of the pressed row.
        /// </summary>
        private System.Windows.Forms.DataGridView VPHPro_GridView;
        /// <summary>
        /// Target program grid of 20 rows and 7 columns; a row whose DefaultCellStyle.BackColor is
        /// LightGreen is what completion_Click exports, so the row color is the only record of
        /// which rows were converted.
        /// </summary>
        private System.Windows.Forms.DataGridView VPVPro_GridView;
        private System.Windows.Forms.Button completion;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// Target home grid with one row and 5 columns; as in the program grid, a LightGreen row is
        /// exported and a white one is not.
        /// </summary>
        private System.Windows.Forms.DataGridView VPVHome_GridView;
        /// <summary>
        /// Status box; every reset path restores its start text and white background.
        /// </summary>
        private System.Windows.Forms.TextBox ProText;
        private System.Windows.Forms.Label VPHLabel;
        private System.Windows.Forms.Label VPVLavel;
        private System.Windows.Forms.Label VPVHOMELabel;
        private System.Windows.Forms.Label FigureLabel;
        private System.Windows.Forms.Panel VPVpanel;
        private System.Windows.Forms.Panel Toolpanel;
        /// <summary>
        /// Blinks the completion button every 800 ms once a drop has been handled by VPVProgram or
        /// VPVHome.
        /// </summary>
        private System.Windows.Forms.Timer timer_completion;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.Panel Deletepanel;
        private System.Windows.Forms.Button DeleteButton;
        private System.Windows.Forms.Label DeleteLabel;
        private System.Windows.Forms.Panel VPHPanel;
        private System.Windows.Forms.ComboBox DeleteBox;
        private System.Windows.Forms.Button ChangeUnitButton;
        private System.Windows.Forms.Timer ChangeUnitTimer;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Program_VPHコンストラクタ
        /// </summary>
        public Program_VPH()
        {
            // Must run first: every control referenced below is created there.
            InitializeComponent();

            // Setting BackColor explicitly keeps the read-only status box white; the handlers
            // below restore this same white whenever they reset the status text.
            ProText.BackColor = Color.White;
            ProText.ReadOnly = true;

            // Within this class the static flag is set to true only by completion_Click, so
            // clearing it here means it reads true only after an export from this instance.
            programflag = false;

            this.Text = FunctionCall.GetLanguage("Convert_ProgramForm");

            // Settings.Default.Box selects the UI font, and values outside 0 to 4 keep the
            // designer font. Case 1 also widens ChangeUnitButton and moves it left so its right
            // edge stays at 530, since 415 + 115 equals the designer's 450 + 80.
            switch (Properties.Settings.Default.Box)
            {
                case 0:
                    this.Font = new Font("ＭＳ Ｐゴシック", 9);
                    break;
                case 1:
                    this.Font = new Font("ＭＳ Ｐゴシック", 9);
                    //ChaengeUnitButtonの調整
                    ChangeUnitButton.Size = new System.Drawing.Size(115, 23);
                    ChangeUnitButton.Location = new System.Drawing.Point(415, 0);
                    break;
                case 2:
                    this.Font = new Font("SimSun", 9);
                    break;
                case 3:
                    this.Font = new Font("PMingLiU", 9);
                    break;
                case 4:
                    this.Font = new Font("Gulim", 9);
                    break;
            }

            // int.TryParse always assigns its out argument, so an unparsable ProFileSettingUnit
            // leaves ProSelectUnit at 0, not at its declared 999. The value later indexes the
            // '|'-separated unit lists in VPHProgramUnit.
            int.TryParse(ProgramOperation.ProFileSettingUnit, out this.ProSelectUnit);

            // Maps the command unit text to a count of decimal places: "0.001" gives 3, and
            // ProDiv/ProMul then scale by 1000. A text matching no case leaves ProSelectPrecision
            // at 999, which ProDiv and ProMul fall through like 0, leaving values unscaled.
            switch (ProgramOperation.ProFileCommandUnit)
            {
                case "1":
                    this.ProSelectPrecision = 0;
                    break;
                case "0.1":
                    this.ProSelectPrecision = 1;
                    break;
                case "0.01":
                    this.ProSelectPrecision = 2;
                    break;
                case "0.001":
                    this.ProSelectPrecision = 3;
                    break;
                case "0.0001":
                    this.ProSelectPrecision = 4;
                    break;
                case "0.00001":
                    this.ProSelectPrecision = 5;
                    break;
                case "0.000001":
                    this.ProSelectPrecision = 6;
                    break;
                case "0.0000001":
                    this.ProSelectPrecision = 7;
                    break;
            }
        }

        #endregion

        #region フォームコントロール

        /// <summary>
        /// Programフォームロイベント
        /// </summary>
        /// <param name="sender">イベント発生元(this)</param>
        /// <param name="e">イベント</param>
        private void Program_VPH_Load(object sender, EventArgs e)
        {
            //初期表示位置を手動で指定する
            this.StartPosition = FormStartPosition.Manual;
            //フォームの初期表示位置を指定
            this.Location = FunctionCall.InitScreen(this.Width, this.Height, "Program");

            // Every visible text is taken from FunctionCall.GetLanguage by key, so wording changes
            // belong in the language entries, not in this code.
            completion.Text = FunctionCall.GetLanguage("selectDeviceDecisionButtonTxt");
            //完了ボタンの位置を調整(AnchorでFormのサイズが変わっても調整する)
            completion.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.Text = FunctionCall.GetLanguage("Convert_ProgramVPH2");
            //変換中止ボタンの位置を調整(AnchorでFormのサイズが変わっても調整する)
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            // Grid captions are set before proc_ShowData builds the grids, and none of the grid
            // rebuilds below touch these labels.
            VPHLabel.Text = FunctionCall.GetLanguage("Convert_ProgramVPH4");
            VPVLavel.Text = FunctionCall.GetLanguage("Convert_ProgramVPH5");
            VPVHOMELabel.Text = FunctionCall.GetLanguage("Convert_ProgramVPH6");

            //単位変換用：(10/10法)ボタン表示
            ChangeUnitButton.Text = FunctionCall.GetLanguage("commonUnitConversion");

            //プログラムVPH→プログラムVPVの状態確認
            this.proc_ShowData();

            //プログラムフラグOFF
            programflag = false;

            //プログラム状態欄
            ProText.Text = FunctionCall.GetLanguage("Convert_ProgramVPHText1");
            // proc_ShowData has filled the grids by this point; the status text and its white
            // background form the same pair that every reset handler restores.
            ProText.BackColor = Color.White;

            //指定プログラムのみを削除機能（全行）
            for (int i = 1; i <= 20; i++)
            {
                // Items are the ints 1 to 20, matching the 20 target program rows, followed by the
                // strings Home and All; SelectedIndex 0 therefore selects the int 1.
                this.DeleteBox.Items.Add(i);
            }
            this.DeleteBox.Items.Add("Home");
            this.DeleteBox.Items.Add("All");
            this.DeleteBox.SelectedIndex = 0;
            this.DeleteButton.Text = FunctionCall.GetLanguage("Convert_ProgramDeleteButton");
        }

        /// <summary>
        /// Programフォームが表示されたときイベント
        /// </summary>
        /// <param name="sender">イベント発生元(this)</param>
        /// <param name="e">イベント</param>
        private void Program_VPH_Shown(object sender, EventArgs e)
        {
            //各Gridの選択行設定を解除
            VPHPro_GridView.ClearSelection();
            // Clearing the selection in Shown, after the grids are on screen, removes any default
            // selection they get when first displayed, so no row looks preselected before the user
            // presses one.
            VPVPro_GridView.ClearSelection();
            VPVHome_GridView.ClearSelection();

            //フォーカスをGridViewからパネルに変更
            VPHPanel.Focus();
        }

        #endregion

        #region 表示

        /// <summary>
        /// VPH_Proに情報を表示
        /// </summary>
        private void VPHprogramlist_Init()
        {
            //フォント設定
            VPHPro_GridView.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 9);
            //常駐位置設定
            VPHPro_GridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Clearing columns and rows first makes the method repeatable: proc_ShowData calls it
            // before adding its 256 rows, so a second call does not stack new rows on the old
            // ones.
            VPHPro_GridView.Columns.Clear();
            VPHPro_GridView.Rows.Clear();
            //行の高さ変更不可
            VPHPro_GridView.AllowUserToResizeRows = false;
            //列数
            VPHPro_GridView.ColumnCount = 10;
            //行ヘッダー非表示
            VPHPro_GridView.RowHeadersVisible = false;
            //行追加不可
            VPHPro_GridView.AllowUserToAddRows = false;
            //列ヘッダの名前を決める
            VPHPro_GridView.Columns[0].HeaderText = "ADDR";
            // Column 0 holds the address, 1 the command, 2 to 8 the command arguments and 9 the
            // comment. The argument headers start empty because VPHListSelect names them per
            // command each time a row is pressed.
            VPHPro_GridView.Columns[0].Width = 45;
            VPHPro_GridView.Columns[1].HeaderText = "CMD";
            VPHPro_GridView.Columns[1].Width = 40;
            VPHPro_GridView.Columns[2].HeaderText = "";
            VPHPro_GridView.Columns[2].Width = 65;
            VPHPro_GridView.Columns[3].HeaderText = "";
            VPHPro_GridView.Columns[3].Width = 65;
            VPHPro_GridView.Columns[4].HeaderText = "";
            VPHPro_GridView.Columns[4].Width = 30;
            VPHPro_GridView.Columns[5].HeaderText = "";
            VPHPro_GridView.Columns[5].Width = 30;
            VPHPro_GridView.Columns[6].HeaderText = "";
            VPHPro_GridView.Columns[6].Width = 75;
            VPHPro_GridView.Columns[7].HeaderText = "";
            VPHPro_GridView.Columns[7].Width = 30;
            VPHPro_GridView.Columns[8].HeaderText = "";
            VPHPro_GridView.Columns[8].Width = 50;
            VPHPro_GridView.Columns[9].HeaderText = "COMMENT";
            VPHPro_GridView.Columns[9].Width = 1100;

            //表示フォームの最低サイズを指定
            VPHPro_GridView.Columns[0].MinimumWidth = 20;
            VPHPro_GridView.Columns[1].MinimumWidth = 20;
            VPHPro_GridView.Columns[2].MinimumWidth = 20;
            VPHPro_GridView.Columns[3].MinimumWidth = 20;
            VPHPro_GridView.Columns[4].MinimumWidth = 20;
            VPHPro_GridView.Columns[5].MinimumWidth = 20;
            VPHPro_GridView.Columns[6].MinimumWidth = 20;
            VPHPro_GridView.Columns[7].MinimumWidth = 20;
            VPHPro_GridView.Columns[8].MinimumWidth = 20;
            VPHPro_GridView.Columns[9].MinimumWidth = 20;

            //列の色
            VPHPro_GridView.GridColor = System.Drawing.Color.Black;
            //ユーザ操作を不可にする
            foreach (DataGridViewColumn s in VPHPro_GridView.Columns)
            {
                // Sorting is switched off so the rows keep the step order in which proc_ShowData
                // wrote them.
                s.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            //行選択を単一で行う
            VPHPro_GridView.MultiSelect = false;
            //GridView編集不可
            VPHPro_GridView.ReadOnly = true;
            //GridViewのカラムヘッダーの表示行数の固定
            VPHPro_GridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            //ドラッグ禁止
            VPHPro_GridView.AllowDrop = false;
        }

        /// <summary>
        /// VPV_Proに情報を表示
        /// </summary>
        private void VPVprogramlist_Init()
        {
            //フォント設定
            VPVPro_GridView.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 9);
            //VPVヘッダの常駐位置
            VPVPro_GridView.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Same clear-then-build pattern; the column count of 7 set below sizes the
            // ProInitValue, ProcdValue and Procandidate arrays created right after this call.
            VPVPro_GridView.Columns.Clear();
            VPVPro_GridView.Rows.Clear();
            //行の高さ変更不可
            VPVPro_GridView.AllowUserToResizeRows = false;
            //列数
            VPVPro_GridView.ColumnCount = 7;
            //行ヘッダー非表示
            VPVPro_GridView.RowHeadersVisible = false;
            //行追加不可
            VPVPro_GridView.AllowUserToAddRows = false;
            //列ヘッダの名前を決める
            VPVPro_GridView.Columns[0].HeaderText = "";
            // Column 0 shows the row number. For the first row, columns 1 to 6 stand for P500 bit
            // 1, P500 bit 2 and P501 to P504, and each further row adds 5; proc_ShowData and
            // completion_Click both rely on this order.
            VPVPro_GridView.Columns[0].Width = 22;
            VPVPro_GridView.Columns[1].HeaderText = FunctionCall.GetLanguage("Convert_ProgramVPHList1");
            VPVPro_GridView.Columns[1].Width = 95;
            VPVPro_GridView.Columns[2].HeaderText = FunctionCall.GetLanguage("settings.A_st0_caption_C0107");
            VPVPro_GridView.Columns[2].Width = 70;
            VPVPro_GridView.Columns[3].HeaderText = FunctionCall.GetLanguage("testOperationAccelerationTime") + "(" + FunctionCall.GetLanguage("commonMilliSecond") + ")";
            VPVPro_GridView.Columns[3].Width = 75;
            VPVPro_GridView.Columns[4].HeaderText = FunctionCall.GetLanguage("testOperationDecelerationTime") + "(" + FunctionCall.GetLanguage("commonMilliSecond") + ")";
            VPVPro_GridView.Columns[4].Width = 75;
            // Speed and position headers take their unit from the '|'-separated list at index
            // FunctionCall.VPVUnit through GetVPVUnit; the "\r\n" puts the unit on a second header
            // line, which the 32-pixel header height set in the designer leaves room for.
            VPVPro_GridView.Columns[5].HeaderText = FunctionCall.GetLanguage("commonSpeed") + "\r\n(" + this.GetVPVUnit(FunctionCall.VPVUnit, "settings.common_unit_setting_units_per_second") + ")";
            VPVPro_GridView.Columns[5].Width = 68;
            VPVPro_GridView.Columns[6].HeaderText = FunctionCall.GetLanguage("statusViewPreset2") + "\r\n(" + this.GetVPVUnit(FunctionCall.VPVUnit, "settings.common_unit_setting_units") + ")";
            VPVPro_GridView.Columns[6].Width = 60;
            VPVPro_GridView.GridColor = System.Drawing.Color.Black;
            //ユーザ操作を不可にする
            foreach (DataGridViewColumn s in VPVPro_GridView.Columns)
            {
                s.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            //行選択を単一で行う
            VPVPro_GridView.MultiSelect = false;
            //GridView編集不可
            VPVPro_GridView.ReadOnly = true;
            //GridViewのカラムヘッダーの表示行数の固定
            VPVPro_GridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            //表示フォームの最低サイズを指定
            VPVPro_GridView.Columns[0].MinimumWidth = 25;
            VPVPro_GridView.Columns[1].MinimumWidth = 40;
            VPVPro_GridView.Columns[2].MinimumWidth = 40;
            VPVPro_GridView.Columns[3].MinimumWidth = 40;
            VPVPro_GridView.Columns[4].MinimumWidth = 40;
            VPVPro_GridView.Columns[5].MinimumWidth = 40;
            VPVPro_GridView.Columns[6].MinimumWidth = 40;
        }

        /// <summary>
        /// VPV_Homeに情報を表示
        /// </summary>
        private void VPVHomelist_Init()
        {
            // Builds the one-row home target. Column 0 receives the HOME TYPE text (P477 bit 0)
            // and column 1 the DIR text (P478 bit 4), followed by acceleration, deceleration and
            // speed (P479 to P481), the same order completion_Click exports.
            VPVHome_GridView.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 9);
            VPVHome_GridView.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            VPVHome_GridView.Columns.Clear();
            VPVHome_GridView.Rows.Clear();
            //行の高さ変更不可
            VPVHome_GridView.AllowUserToResizeRows = false;
            //列数
            VPVHome_GridView.ColumnCount = 5;
            //行ヘッダー非表示
            VPVHome_GridView.RowHeadersVisible = false;
            //行追加不可
            VPVHome_GridView.AllowUserToAddRows = false;
            //列ヘッダの名前を決める
            VPVHome_GridView.Columns[0].HeaderText = FunctionCall.GetLanguage("settings.c0prc_command_no02_arg_pos4_explanation");
            VPVHome_GridView.Columns[0].Width = 100;
            VPVHome_GridView.Columns[1].HeaderText = FunctionCall.GetLanguage("settings.c0prc_command_no02_arg_pos0_explanation");
            VPVHome_GridView.Columns[1].Width = 100;
            VPVHome_GridView.Columns[2].HeaderText = FunctionCall.GetLanguage("testOperationAccelerationTime") + "(" + FunctionCall.GetLanguage("commonMilliSecond") + ")";
            VPVHome_GridView.Columns[2].Width = 75;
            VPVHome_GridView.Columns[3].HeaderText = FunctionCall.GetLanguage("testOperationDecelerationTime") + "(" + FunctionCall.GetLanguage("commonMilliSecond") + ")";
            VPVHome_GridView.Columns[3].Width = 75;
            VPVHome_GridView.Columns[4].HeaderText = FunctionCall.GetLanguage("commonSpeed") + "\r\n(" + this.GetVPVUnit(FunctionCall.VPVUnit, "settings.common_unit_setting_units_per_second") + ")";
            VPVHome_GridView.Columns[4].Width = 70;
            VPVHome_GridView.GridColor = System.Drawing.Color.Black;
            //ユーザ操作を不可にする
            foreach (DataGridViewColumn s in VPVHome_GridView.Columns)
            {
                s.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            //行選択を単一で行う
            VPVHome_GridView.MultiSelect = false;
            //GridView編集不可
            VPVHome_GridView.ReadOnly = true;
            //行選択可能
            VPVHome_GridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            VPVHome_GridView.Columns[0].MinimumWidth = 40;
            VPVHome_GridView.Columns[1].MinimumWidth = 40;
            VPVHome_GridView.Columns[2].MinimumWidth = 40;
            VPVHome_GridView.Columns[3].MinimumWidth = 40;
            VPVHome_GridView.Columns[4].MinimumWidth = 40;
        }

        /// <summary>
        /// 色変更
        /// </summary>
        /// <param name="row">変更行</param>
        /// <param name="cell">変更セル</param>
        /// <param name="color">変更色(0=行全体、1=セル)</param>
        private void ColorChange(int row, int cell, int color)
        {
            //色変更(行全体)
            if (color == 0)
            {
                // Gray with matching selection colors keeps a flagged row gray even while it is
                // selected. proc_ShowData uses this to mark NOP rows and rows with an indirect
                // value, a non-zero trigger, an OUT pattern or the SET ABS type.
                VPHPro_GridView.Rows[row].DefaultCellStyle.BackColor = Color.LightGray;
                VPHPro_GridView.Rows[row].DefaultCellStyle.SelectionForeColor = Color.Black;
                VPHPro_GridView.Rows[row].DefaultCellStyle.SelectionBackColor = Color.LightGray;
            }
            //切替え(セル単体)
            else if (color == 1)
            {
                // color 1 styles only the given cell; any other color value changes nothing.
                VPHPro_GridView.Rows[row].Cells[cell].Style.BackColor = Color.LightGray;
                VPHPro_GridView.Rows[row].Cells[cell].Style.SelectionForeColor = Color.Black;
                VPHPro_GridView.Rows[row].Cells[cell].Style.SelectionBackColor = Color.LightGray;
            }
        }

        /// <summary>
        /// 設定値-選択値の表示
        /// </summary>
        /// <param name="GetPara">パラメータ番号</param>
        /// <param name="getCandidate">設定値</param>
        /// <param name="GetPos">スタートビット</param>
        /// <returns>選択値</returns>
        private string ListCandidate(string GetPara, string getCandidate, string GetPos)
        {
            //必要の辞書KEYを先に作る
            string key = "parameter.";

            //GetParameterのファイル情報から作る
            if (FunctionCall.ResultFileExt.Contains("c0"))
            {
                // The key prefix follows FunctionCall.ResultFileExt. The first of c0 to c4 that
                // the extension contains picks A_ to E_, and pa0 or pa1 then adds DISC_ or LINER_;
                // an extension containing none of them adds nothing.
                key += "A_";
            }
            else if (FunctionCall.ResultFileExt.Contains("c1"))
            {
                key += "B_";
            }
            else if (FunctionCall.ResultFileExt.Contains("c2"))
            {
                key += "C_";
            }
            else if (FunctionCall.ResultFileExt.Contains("c3"))
            {
                key += "D_";
            }
            else if (FunctionCall.ResultFileExt.Contains("c4"))
            {
                key += "E_";
            }

            //GetParameterのファイル情報から作る
            if (FunctionCall.ResultFileExt.Contains("pa0"))
            {
                key += "DISC_";
            }
            else if (FunctionCall.ResultFileExt.Contains("pa1"))
            {
                key += "LINER_";
            }

            //変換パラメータを確認するためkey作成
            key += "candidate_" + GetPara + "." + GetPos;

            // Example: with an extension containing c0 and pa0, GetPara "P500" and GetPos "2", the
            // key is parameter.A_DISC_candidate_P500.2. A null setting value returns null, which
            // callers read as "no candidate list" and show the initial value instead.
            if (getCandidate != null)
            {
                string[] candidateStr = FunctionCall.GetLanguage(key).Split('|');
                // The setting value is used as an index into the '|'-separated candidate texts, so
                // 3 picks the fourth text. Non-numeric text falls back to index 0, and the index
                // must be below the number of texts.
                return candidateStr[int.TryParse(getCandidate, out int candidateValue) ? candidateValue : 0];
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region VPH

        /// <summary>
        /// Programデータ→VPV_PRO貼り付け処理（GridView,etc）
        /// </summary>
        public void proc_ShowData()
        {
            // Rebuilds the source grid first. count is a cursor into ProgramDataTable2, which
            // lists the argument rows of all POS, HOME and INDX steps back to back in step order.
            VPHprogramlist_Init();
            int count = 0;
            string ParameterNo2 = "";
            string ValueType2 = "";
            string Value2 = "";

            #region 変換元情報表示

            //変換元行数貼り付け
            for (int i = 0; i < 256; i++)
            {
                // The source grid always gets 256 rows, and the loop below reads rows 0 to 255 of
                // ProgramDataTable1, so that table must hold at least 256 rows.
                VPHPro_GridView.Rows.Add();
            }

            string resultadd = "";
            string resultcmd = "";
            string resultcomment = "";
            string candidate = "";

            for (int i = 0; i < 256; i++)
            {
                //アドレスと対象コマンド取得
                resultadd = ProgramOperation.ProgramDataTable1.Rows[i][(int)ProgramOperation.CMDData.address].ToString();
                resultcmd = ProgramOperation.ProgramDataTable1.Rows[i][(int)ProgramOperation.CMDData.name].ToString();
                resultcomment = ProgramOperation.ProgramDataTable1.Rows[i][(int)ProgramOperation.CMDData.explanation].ToString();
                //アドレス貼り付け
                VPHPro_GridView.Rows[i].Cells[0].Value = resultadd;
                //対象コマンド貼り付け
                VPHPro_GridView.Rows[i].Cells[1].Value = resultcmd;

                //nop
                if (resultcmd == "NOP")
                {
                    // NOP has no arguments and consumes no ProgramDataTable2 rows. Blanking
                    // columns 2 to 8 leaves empty strings rather than null, so VPHListSelect can
                    // call ToString on them when the row is pressed.
                    for (int second_row = 0; second_row < 7; second_row++)
                    {
                        //貼り付け
                        VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = "";
                    }
                    // A NOP row is grayed like a row that cannot be converted; VPHListSelect also
                    // switches dropping off on both targets for it.
                    ColorChange(i, 0, 0);
                }
                //pos,indx,home表示
                else if (resultcmd == "POS" || resultcmd == "HOME" || resultcmd == "INDX")
                {
                    //2行目の行数分ループ
                    for (int second_row = 0; second_row < 8; second_row++)
                    {
                        //DataTableのがprec0からスタート
                        ParameterNo2 = ProgramOperation.ProgramDataTable2.Rows[count][(int)ProgramOperation.argData.name].ToString();
                        Value2 = ProgramOperation.ProgramDataTable2.Rows[count][(int)ProgramOperation.argData.value].ToString();
                        ValueType2 = ProgramOperation.ProgramDataTable2.Rows[count][(int)ProgramOperation.argData.value_type].ToString();
                        //pos
                        if (resultcmd == "POS")
                        {
                            //POS-POS,POS-F
                            if (second_row == 0 || second_row == 1)
                            {
                                // Pass p writes cell p + 2. Indirect arguments are shown as IXnn
                                // through indirect and gray the row; direct ones are scaled by
                                // list_unit, so a raw 1234 at precision 2 shows 12.34.
                                if (ValueType2 == "indirect")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = indirect(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = list_unit(Value2, ProSelectPrecision);
                                }
                                count++;
                            }
                            //POS-TRG
                            else if (second_row == 2)
                            {
                                // The trigger is compared as raw text: exactly "0" stays
                                // uncolored, and anything else grays the row. Both are still shown
                                // through list_unit, so "0" at precision 2 appears as 0.00, which
                                // VPHListSelect parses back to zero.
                                if (ValueType2 == "indirect")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = indirect(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else if (ProgramOperation.ProgramDataTable2.Rows[count][(int)ProgramOperation.argData.value].ToString() == "0")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = list_unit(Value2, ProSelectPrecision);

                                }
                                else
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = list_unit(Value2, ProSelectPrecision);
                                    ColorChange(i, 0, 0);
                                }
                                count++;
                            }
                            //POS-OUT(bin)
                            else if (second_row == 3)
                            {
                                // A non-empty OUT value is shown as an 8-digit binary pattern and
                                // grays the row; an empty one is copied as it is, leaving the cell
                                // empty so VPHListSelect raises no OUT warning.
                                if (ValueType2 == "indirect")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = indirect(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else if (ProgramOperation.ProgramDataTable2.Rows[count][(int)ProgramOperation.argData.value].ToString() != "")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = list_decimal(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = Value2;
                                }
                                count++;
                            }
                            //POS-A/I
                            else if (second_row == 5)
                            {
                                // The A/I value indexes the '|'-separated list under
                                // Convert_Program_candidate_A/I, and TryParse gives 0 for
                                // non-numeric text, so such a value shows the first entry.
                                // VPHListSelect appends this column 7 text to POS to form COM.
                                string[] candidatetemp = FunctionCall.GetLanguage("Convert_Program_candidate_A/I").Split('|');
                                int.TryParse(Value2, out int candidatevalue);
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = candidatetemp[candidatevalue];
                                count++;
                            }
                            //POS-SEL
                            else if (second_row == 6)
                            {
                                //二次元配列上みたいにString型(SEL.0~7)を取ってSEL番号にする
                                candidate = FunctionCall.GetLanguage("Convert_Program_candidate_SEL");
                                //SEL番号を置く
                                string[] candidatetemp = candidate.Split('|');
                                //候補をintに変換
                                int.TryParse(Value2, out int candidatevalue);
                                //候補番号で候補を置く
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = candidatetemp[candidatevalue];
                                // The SEL text just written into column 8 is what VPHListSelect
                                // matches against SEL.0 to SEL.7 to pick the gain entry; any other
                                // text leaves the gain index at 0.
                                count++;
                            }
                            //TRG
                            else if (second_row == 7)
                            {
                                //値は設定不可、VPVで既定値を決めるのでcountを＋１
                                count++;
                            }
                            else
                            {
                                //表示値なし(""を置く)
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = "";
                            }
                        }

                        else if (resultcmd == "HOME")
                        {
                            //HOME-DIR
                            if (second_row == 0)
                            {
                                // HOME pass 0 shows the DIR text in column 2; VPHListSelect copies
                                // that column into After_VPHPro.POS, and VPVHome writes it
                                // unchanged into home column 1.
                                candidate = FunctionCall.GetLanguage("Convert_Program_candidate_HomeDIR");
                                //候補から取ってくる
                                string[] candidatetemp = candidate.Split('|');
                                int.TryParse(Value2, out int candidatevalue);
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = candidatetemp[candidatevalue];
                                count++;
                            }
                            //HOME-F
                            else if (second_row == 1)
                            {
                                // HOME F follows the same rule as POS F: indirect grays the row,
                                // and a direct value is shown scaled by list_unit.
                                if (ValueType2 == "indirect")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = indirect(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = list_unit(Value2, ProSelectPrecision);
                                }
                                count++;
                            }
                            //HOME-OUT(bin)
                            else if (second_row == 3)
                            {
                                // Same OUT rule as for POS: a set pattern shows in binary and
                                // grays the row.
                                if (ValueType2 == "indirect")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = indirect(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else if (ProgramOperation.ProgramDataTable2.Rows[count][(int)ProgramOperation.argData.value].ToString() != "")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = list_decimal(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = Value2;
                                }
                                count++;
                            }
                            //HOME-TYPE
                            else if (second_row == 4)
                            {
                                // Pass 4 shows the TYPE text in column 6, which VPHListSelect
                                // joins to HOME to form COM. The type SET ABS grays the row here,
                                // and ConversionJudge later refuses to drop it.
                                candidate = FunctionCall.GetLanguage("Convert_Program_candidate_TYPE");
                                //候補から取ってくる
                                string[] candidatetemp = candidate.Split('|');
                                int.TryParse(Value2, out int candidatevalue);
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = candidatetemp[candidatevalue];
                                if (candidatetemp[candidatevalue] == "SET ABS")
                                {
                                    ColorChange(i, 0, 0);
                                }
                                count++;
                            }
                            //HOME-SEL
                            else if (second_row == 6)
                            {
                                //二次元配列上みたいにString型(SEL.0~7)を取ってSEL番号にする
                                candidate = FunctionCall.GetLanguage("Convert_Program_candidate_SEL");
                                //SEL番号を置く
                                string[] candidatetemp = candidate.Split('|');
                                //候補をintに変換
                                int.TryParse(Value2, out int candidatevalue);
                                //候補番号で候補を置く
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = candidatetemp[candidatevalue];
                                count++;
                            }
                            //TRG
                            else if (second_row == 7)
                            {
                                //値は設定不可、VPVで既定値を決めるのでcountを＋１
                                count++;
                            }
                            else
                            {
                                //表示値なし(""を置く)
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = "";
                            }
                        }

                        else if (resultcmd == "INDX")
                        {
                            //INDX-POS,INDX-F
                            if (second_row == 0 || second_row == 1)
                            {
                                if (ValueType2 == "indirect")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = indirect(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = list_unit(Value2, ProSelectPrecision);
                                }
                                count++;
                            }
                            //INDX-OUT(bin)
                            else if (second_row == 3)
                            {
                                if (ValueType2 == "indirect")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = indirect(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else if (ProgramOperation.ProgramDataTable2.Rows[count][(int)ProgramOperation.argData.value].ToString() != "")
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = list_decimal(Value2);
                                    ColorChange(i, 0, 0);
                                }
                                else
                                {
                                    VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = Value2;
                                }
                                count++;
                            }
                            //INDX-DIR
                            else if (second_row == 4)
                            {
                                // INDX pass 4 shows the direction text in column 6, the part that
                                // VPHListSelect joins to INDX in COM.
                                candidate = FunctionCall.GetLanguage("Convert_Program_candidate_IndxDIR");
                                string[] candidatetemp = candidate.Split('|');
                                int.TryParse(Value2, out int candidatevalue);
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = candidatetemp[candidatevalue];
                                count++;
                            }
                            //INDX-SEL
                            else if (second_row == 6)
                            {
                                //二次元配列上みたいにString型(SEL.0~7)を取ってSEL番号にする
                                candidate = FunctionCall.GetLanguage("Convert_Program_candidate_SEL");
                                //SEL番号を置く
                                string[] candidatetemp = candidate.Split('|');
                                //候補をintに変換
                                int.TryParse(Value2, out int candidatevalue);
                                //候補番号で候補を置く
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = candidatetemp[candidatevalue];
                                count++;
                            }
                            //TRG
                            else if (second_row == 7)
                            {
                                //値は設定不可、VPVで既定値を決めるのでcountを＋１
                                count++;
                            }
                            else
                            {
                                //表示値なし(""を置く)
                                VPHPro_GridView.Rows[i].Cells[second_row + 2].Value = "";
                            }
                        }
                    }
                }
                //コメント行貼り付け
                VPHPro_GridView.Rows[i].Cells[9].Value = resultcomment;
            }
            #endregion

            #region 変換後情報表示
            // Rebuilds the target program grid and sizes the three caches to its 7 columns; index
            // 0 of each stays null, because column 0 only shows the row number.
            VPVprogramlist_Init();
            ProInitValue = new string[VPVPro_GridView.Columns.Count];
            ProcdValue = new string[VPVPro_GridView.Columns.Count];
            Procandidate = new string[VPVPro_GridView.Columns.Count];
            // copyprogram is the parameter number for each column: columns 1 and 2 both use P500,
            // with bits 1 and 2 passed as flag, and columns 3 to 6 step on to P501, P502, P503 and
            // P504 with bit 0. completion_Click rebuilds the same numbering.
            int copyprogram = 500;
            string flag = "";

            for (int second_row = 1; second_row < VPVPro_GridView.Columns.Count; second_row++)
            {
                //0列目は元プログラムと同じ値を入れるため処理しない
                if (second_row != 0)
                {
                    if (second_row == 1)
                    {
                        flag = "1";
                    }
                    else if (second_row == 2)
                    {
                        flag = "2";
                    }
                    else if (second_row == 3)
                    {
                        copyprogram++;
                        flag = "0";
                    }
                    else if (second_row == 4)
                    {
                        copyprogram++;
                        flag = "0";
                    }
                    else if (second_row == 5)
                    {
                        copyprogram++;
                        flag = "0";
                    }
                    else if (second_row == 6)
                    {
                        copyprogram++;
                        flag = "0";
                    }
                }
                // Three-step lookup per column: VPVInit gives the initial value,
                // VPV_CandidateValue turns it into a setting value, and ListCandidate turns that
                // into display text. A null text means the column has no candidate list, so the
                // raw initial value is shown.
                ProInitValue[second_row] = FunctionCall.VPVInit("P" + copyprogram.ToString(),
                                                                flag);

                ProcdValue[second_row] = FunctionCall.VPV_CandidateValue("P" + copyprogram.ToString(),
                                                                         ProInitValue[second_row],
                                                                         flag);

                Procandidate[second_row] = this.ListCandidate("P" + copyprogram.ToString(),
                                                              ProcdValue[second_row],
                                                              flag);
            }

            // All 20 rows start with the same defaults. The right-click handler and
            // DeleteButton_Click restore a row with this same choice between Procandidate and
            // ProInitValue.
            for (int first_row = 0; first_row < 20; first_row++)
            {
                VPVPro_GridView.Rows.Add();
                for (int second_row = 0; second_row < VPVPro_GridView.Columns.Count; second_row++)
                {
                    //1列目はprogramの数字
                    if (second_row == 0)
                    {
                        // The row number is stored as an int from 1 to 20.
                        VPVPro_GridView.Rows[first_row].Cells[second_row].Value = first_row + 1;
                    }
                    //二次元配列(VPV)に値があれば処理
                    else if (Procandidate[second_row] != null)
                    {
                        VPVPro_GridView.Rows[first_row].Cells[second_row].Value = Procandidate[second_row];
                    }
                    else
                    {
                        VPVPro_GridView.Rows[first_row].Cells[second_row].Value = ProInitValue[second_row];
                    }
                }
            }

            // Same three-step lookup for the home grid: column 0 uses P477 bit 0, column 1 P478
            // bit 4, and columns 2 to 4 P479, P480 and P481 with bit 0.
            VPVHomelist_Init();
            HomeInitValue = new string[VPVHome_GridView.Columns.Count];
            HomecdValue = new string[VPVHome_GridView.Columns.Count];
            Homecandidate = new string[VPVHome_GridView.Columns.Count];
            int copyhome = 477;
            for (int second_row = 0; second_row < VPVHome_GridView.Columns.Count; second_row++)
            {
                if (second_row == 0)
                {
                    flag = "0";
                }
                else if (second_row == 1)
                {
                    copyhome++;
                    flag = "4";
                }
                else if (second_row == 2)
                {
                    copyhome++;
                    flag = "0";
                }
                else if (second_row == 3)
                {
                    copyhome++;
                    flag = "0";
                }
                else if (second_row == 4)
                {
                    copyhome++;
                    flag = "0";
                }
                HomeInitValue[second_row] = FunctionCall.VPVInit("P" + copyhome.ToString(),
                                                                 flag);

                HomecdValue[second_row] = FunctionCall.VPV_CandidateValue("P" + copyhome.ToString(),
                                                                          HomeInitValue[second_row],
                                                                          flag);
                Homecandidate[second_row] = this.ListCandidate("P" + copyhome.ToString(),
                                                               HomecdValue[second_row],
                                                               flag);
            }
            // The home grid has exactly one row; DeleteButton_Click and the right-click handler
            // rely on it being row 0.
            for (int first_row = 0; first_row < 1; first_row++)
            {
                VPVHome_GridView.Rows.Add();
                for (int second_row = 0; second_row < VPVHome_GridView.Columns.Count; second_row++)
                {
                    if (Homecandidate[second_row] != null)
                    {
                        VPVHome_GridView.Rows[first_row].Cells[second_row].Value = Homecandidate[second_row];
                    }
                    else
                    {
                        VPVHome_GridView.Rows[first_row].Cells[second_row].Value = HomeInitValue[second_row];
                    }
                }
            }
            #endregion
            // A fresh one-element record is created on every call, so a row pressed before a
            // reload is forgotten. Until a source row is pressed its COM is null, which VPVProgram
            // and VPVHome treat as nothing to drop.
            After_VPHPro = new After_Pro[1];
        }

        /// <summary>
        /// CellClickイベント
        /// </summary>
        /// <param name="sender">イベント発生元(VPH_Pro_GridView)</param>
        /// <param name="e">イベント</param>
        private void VPHPro_GridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            //選択行設定を解除
            VPHPro_GridView.ClearSelection();
        }

        /// <summary>
        /// MouseDownイベント
        /// 左クリックしたときの値の取得
        /// </summary>
        /// <param name="sender">イベント発生元(VPH_Pro_GridView)</param>
        /// <param name="e">イベント</param>
        private void VPHPro_GridView_MouseDown(object sender, MouseEventArgs e)
        {
            //左クリック以外の場合return
            if (e.Button != MouseButtons.Left)
            {
                // Only a left press starts a conversion drag.
                return;
            }

            //クリックした位置が、どこの行・列なのかを調べられるようにする
            DataGridView.HitTestInfo hitTest = this.VPHPro_GridView.HitTest(e.X, e.Y);
            // MouseEventArgs already gives client coordinates, so HitTest can use them directly,
            // unlike the drag handlers, which must convert screen coordinates first.
            int rowIndex = hitTest.RowIndex;
            int colIndex = hitTest.ColumnIndex;
            //ヘッダーをドラッグした場合はreturn
            if (rowIndex < 0 || colIndex < 0)
            {
                // A hit on a header or on empty space gives a negative index; returning keeps
                // VPHListSelect from indexing Rows with -1.
                return;
            }
            // The drag starts on MouseDown without a movement threshold, so even a plain left
            // click loads the row into After_VPHPro and resets the status box.
            this.VPHListSelect(rowIndex);
        }

        /// <summary>
        /// VPH_ProGridViewの列が選択された場合の処理
        /// </summary>
        /// <param name="rowIndex">GridView行</param>
        private void VPHListSelect(int rowIndex)
        {
            //指定行を選択状態に
            VPHPro_GridView.Rows[rowIndex].Selected = true;
            //GainNo取得
            int getGainNo = 0;
            //VPH_ProVPH単位取得
            string ProGetunit = "(" + VPHProgramUnit("units") + ")";
            // The unit texts for the POS/TRG and F headers come from the '|'-separated unit lists
            // at index ProSelectUnit; the F header uses the per-second list.
            string ProGetunitpermin = "(" + VPHProgramUnit("units_per_second") + ")";

            string proRetText = null;
            // The command decides both the headers and which target accepts a drop: POS and INDX
            // only the program grid, HOME only the home grid, NOP neither. Cells are read with
            // ToString, so they must be non-null, which proc_ShowData guarantees for NOP, POS,
            // HOME and INDX rows.
            switch (VPHPro_GridView.Rows[rowIndex].Cells[1].Value.ToString())
            {
                case "NOP":
                    After_VPHPro[0].COM = VPHPro_GridView.Rows[rowIndex].Cells[1].Value.ToString();
                    VPHPro_GridView.Columns[2].HeaderText = "";
                    VPHPro_GridView.Columns[3].HeaderText = "";
                    VPHPro_GridView.Columns[4].HeaderText = "";
                    VPHPro_GridView.Columns[5].HeaderText = "";
                    VPHPro_GridView.Columns[6].HeaderText = "";
                    VPHPro_GridView.Columns[7].HeaderText = "";
                    VPHPro_GridView.Columns[8].HeaderText = "";
                    VPVPro_GridView.AllowDrop = false;
                    VPVHome_GridView.AllowDrop = false;

                    break;
                case "POS":
                    // COM becomes POS-<A/I text>. That text is later written into program column 1
                    // and, on export, looked up in the P500.1 candidate list, so it must match an
                    // entry there to export as anything other than index 0.
                    After_VPHPro[0].COM = VPHPro_GridView.Rows[rowIndex].Cells[1].Value.ToString() + "-" +
                                          VPHPro_GridView.Rows[rowIndex].Cells[7].Value.ToString();
                    VPHPro_GridView.Columns[2].HeaderText = "POS" + ProGetunit;
                    VPHPro_GridView.Columns[3].HeaderText = "F" + ProGetunitpermin;
                    VPHPro_GridView.Columns[4].HeaderText = "TRG" + ProGetunit;
                    VPHPro_GridView.Columns[5].HeaderText = "OUT(bin)";
                    VPHPro_GridView.Columns[6].HeaderText = "";
                    VPHPro_GridView.Columns[7].HeaderText = "A/I";
                    VPHPro_GridView.Columns[8].HeaderText = "UPDN";
                    // AllowDrop is set again on every press; VPVProgram and VPVHome switch it off
                    // after a successful drop, so each press allows one conversion.
                    VPVPro_GridView.AllowDrop = true;
                    VPVHome_GridView.AllowDrop = false;
                    break;
                case "INDX":
                    After_VPHPro[0].COM = VPHPro_GridView.Rows[rowIndex].Cells[1].Value.ToString() + "-" +
                                          VPHPro_GridView.Rows[rowIndex].Cells[6].Value.ToString();
                    VPHPro_GridView.Columns[2].HeaderText = "POS" + ProGetunit;
                    VPHPro_GridView.Columns[3].HeaderText = "F" + ProGetunitpermin;
                    VPHPro_GridView.Columns[4].HeaderText = "";
                    VPHPro_GridView.Columns[5].HeaderText = "OUT(bin)";
                    VPHPro_GridView.Columns[6].HeaderText = "DIR";
                    VPHPro_GridView.Columns[7].HeaderText = "";
                    VPHPro_GridView.Columns[8].HeaderText = "UPDN";
                    VPVPro_GridView.AllowDrop = true;
                    VPVHome_GridView.AllowDrop = false;
                    break;
                case "HOME":
                    // For HOME, COM carries the TYPE text from column 6; VPVHome strips "HOME-"
                    // from it and ConversionJudge refuses SET ABS.
                    After_VPHPro[0].COM = VPHPro_GridView.Rows[rowIndex].Cells[1].Value.ToString() + "-" +
                                          VPHPro_GridView.Rows[rowIndex].Cells[6].Value.ToString();
                    VPHPro_GridView.Columns[2].HeaderText = "DIR";
                    VPHPro_GridView.Columns[3].HeaderText = "F" + ProGetunitpermin;
                    VPHPro_GridView.Columns[4].HeaderText = "";
                    VPHPro_GridView.Columns[5].HeaderText = "OUT(bin)";
                    VPHPro_GridView.Columns[6].HeaderText = "TYPE";
                    VPHPro_GridView.Columns[7].HeaderText = "";
                    VPHPro_GridView.Columns[8].HeaderText = "UPDN";
                    VPVPro_GridView.AllowDrop = false;
                    VPVHome_GridView.AllowDrop = true;
                    break;
                default:
                    break;
            }

            // Column 8 holds the SEL text. SEL.0 to SEL.7 pick gain entries 0 to 7, and an empty
            // or other text, as on a NOP row, keeps index 0.
            proRetText = VPHPro_GridView.Rows[rowIndex].Cells[8].Value.ToString();

            switch (proRetText)
            {
                case "SEL.0":
                    getGainNo = 0;
                    break;
                case "SEL.1":
                    getGainNo = 1;
                    break;
                case "SEL.2":
                    getGainNo = 2;
                    break;
                case "SEL.3":
                    getGainNo = 3;
                    break;
                case "SEL.4":
                    getGainNo = 4;
                    break;
                case "SEL.5":
                    getGainNo = 5;
                    break;
                case "SEL.6":
                    getGainNo = 6;
                    break;
                case "SEL.7":
                    getGainNo = 7;
                    break;
            }

            //VPHドラッグ変換ゲイン取得
            After_VPHPro[0].GainNo = FunctionCall.VPHPro[getGainNo].GainNo;
            // Acceleration and deceleration are taken from the gain entry as they are; speed and
            // position are the formatted cell texts, which the drop handlers scale back with
            // ProMul.
            After_VPHPro[0].ACC = FunctionCall.VPHPro[getGainNo].ACC;
            After_VPHPro[0].DCC = FunctionCall.VPHPro[getGainNo].DCC;
            After_VPHPro[0].VEL = VPHPro_GridView.Rows[rowIndex].Cells[3].Value.ToString();
            After_VPHPro[0].POS = VPHPro_GridView.Rows[rowIndex].Cells[2].Value.ToString();

            // The drag data is only the marker string "Convert". The drop handlers take everything
            // from After_VPHPro and the flags set here, so all of them must be set before
            // DoDragDrop.
            string dragfile = "Convert";
            // IXflag and Warnflag are recomputed from zero on every press, so flags from an
            // earlier row never carry over to this one.
            IXflag = 0;//間接位置・速度フラグ
            Warnflag = 0;
            for (int i = 0; i < VPHPro_GridView.ColumnCount; i++)
            {
                // Column 4 is the POS trigger. For POS, an IX text or any value parsing to
                // non-zero sets Warnflag 1, so 0.00 passes and 1.50 warns; for other commands any
                // non-empty text warns.
                if (i == 4)
                {
                    //POS-TRG
                    if (VPHPro_GridView.Rows[rowIndex].Cells[1].Value.ToString() == "POS")
                    {
                        if (VPHPro_GridView.Rows[rowIndex].Cells[i].Value.ToString().Contains("IX"))
                        {
                            Warnflag = 1;
                        }
                        else if (double.Parse(VPHPro_GridView.Rows[rowIndex].Cells[i].Value.ToString()) != 0)
                        {
                            Warnflag = 1;
                        }
                    }
                    else if (VPHPro_GridView.Rows[rowIndex].Cells[i].Value.ToString() != "")
                    {
                        Warnflag = 1;
                    }
                }
                else if (i == 5)
                {
                    //OUT
                    if (VPHPro_GridView.Rows[rowIndex].Cells[i].Value.ToString() != "")
                    {
                        // A non-empty OUT turns 0 into 2 and 1 into 3, so Warnflag 3 means both
                        // trigger and OUT were set; ConversionJudge treats every value above 0
                        // alike.
                        if (Warnflag == 0)
                        {
                            Warnflag = 2;
                        }
                        else if (Warnflag == 1)
                        {
                            Warnflag = 3;
                        }
                    }
                }
                else if (VPHPro_GridView.Rows[rowIndex].Cells[i].Value.ToString().Contains("IX"))
                {
                    // Every other column containing IX, including the address, command and comment
                    // columns, marks the row as indirect, and ConversionJudge then refuses the
                    // drop.
                    IXflag = 1;
                }
            }
            // The status box is reset before the drag starts, so it no longer shows the state of a
            // previous conversion.
            ProText.Text = FunctionCall.GetLanguage("Convert_ProgramVPHText1");
            ProText.BackColor = Color.White;

            //ドラッグ開始
            this.VPHPro_GridView.DoDragDrop(dragfile, DragDropEffects.Copy);
        }

        /// <summary>
        /// VPH変換時の条件対応判定
        /// </summary>
        /// <param name="Home">HOME変換情報</param>
        /// <returns>true:変換可 false:変換不可</returns>
        private bool ConversionJudge(string Home)
        {
            // Collects one message per reason: warnings, indirect values, and a HOME type of SET
            // ABS. Each of the first two texts is followed by Convert_ErrorMessage2-7 and a blank
            // line, so several reasons appear as separate paragraphs.
            string nonconformitytext = "";
            if (Warnflag > 0)
            {
                nonconformitytext = nonconformitytext + FunctionCall.GetLanguage("Convert_ProgramVPHText8") + FunctionCall.GetLanguage("Convert_ErrorMessage2-7") + "\r\n\r\n";
            }
            if (IXflag == 1)
            {
                nonconformitytext = nonconformitytext + FunctionCall.GetLanguage("Convert_ProgramVPHText9") + FunctionCall.GetLanguage("Convert_ErrorMessage2-7") + "\r\n\r\n";
            }
            if (Home == "SET ABS")
            {
                nonconformitytext = nonconformitytext + FunctionCall.GetLanguage("Convert_ProgramVPHText5");
            }

            // Any collected text refuses the conversion. One error box lists all reasons, and
            // clearing both target selections keeps the refused drop from looking applied.
            if (nonconformitytext != "")
            {
                System.Windows.Forms.MessageBox.Show(this, nonconformitytext,
                    FunctionCall.GetLanguage("Convert_MessageTitle"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                VPVPro_GridView.ClearSelection();
                VPVHome_GridView.ClearSelection();
                return false;
            }
            // No flag and no SET ABS: the caller goes on to write the row.
            return true;
        }

        #endregion

        #region VPV

        /// <summary>
        /// MouseDownイベント
        /// 左クリックしたときの値の取得
        /// </summary>
        /// <param name="sender">イベント発生元(VPV_Pro_GridView)</param>
        /// <param name="e">イベント</param>
        private void VPVPro_GridView_MouseDown(object sender, MouseEventArgs e)
        {
            //クリックした位置が、どこの行・列なのかを調べられるようにする
            DataGridView.HitTestInfo hitTest = this.VPVPro_GridView.HitTest(e.X, e.Y);
            // Client coordinates from MouseEventArgs feed HitTest directly; a header or empty area
            // gives a negative index.
            int rowIndex = hitTest.RowIndex;
            int colIndex = hitTest.ColumnIndex;

            //ヘッダーをクリックした場合はreturn
            if (rowIndex < 0 || colIndex < 0)
            {
                return;
            }

            // A left press only moves the visible selection from the home grid to this grid; the
            // target cells are read-only, so nothing else changes.
            if (e.Button == MouseButtons.Left)
            {
                //左クリック
                VPVHome_GridView.ClearSelection(); //HomeGridViewの解除をする
                return;
            }
            else if (e.Button == MouseButtons.Right)
            {
                //右クリック
                for (int column = 0; column < VPVPro_GridView.Columns.Count; column++)
                {
                    // A right press restores the row to its load-time defaults, including its
                    // number rowIndex + 1, and turns it white, which takes it out of the export in
                    // completion_Click.
                    if (column == 0)
                    {
                        VPVPro_GridView.Rows[rowIndex].Cells[column].Value = rowIndex + 1;

                    }
                    else if (Procandidate[column] != null)
                    {
                        VPVPro_GridView.Rows[rowIndex].Cells[column].Value = Procandidate[column];
                    }
                    else
                    {
                        VPVPro_GridView.Rows[rowIndex].Cells[column].Value = ProInitValue[column];
                    }
                }
                //行の色変更
                VPVPro_GridView.Rows[rowIndex].DefaultCellStyle.BackColor = Color.White;
                ProText.Text = FunctionCall.GetLanguage("Convert_ProgramVPHText1");
                ProText.BackColor = Color.White;
            }
        }

        /// <summary>
        /// DragEnterイベント
        /// </summary>
        /// <param name="sender">イベント発生元(VPV_Pro_GridView)</param>
        /// <param name="e">イベント</param>
        private void VPVPro_GridView_DragEnter(object sender, DragEventArgs e)
        {
            // Copy is accepted for any data; the DragDrop handler then filters out file drops. A
            // drop is only possible while AllowDrop is true, which VPHListSelect sets for POS and
            // INDX rows.
            e.Effect = DragDropEffects.Copy;

        }

        /// <summary>
        /// DragDropイベント
        /// </summary>
        /// <param name="sender">イベント発生元(VPV_Pro_GridView)</param>
        /// <param name="e">イベント</param>
        private void VPVPro_GridView_DragDrop(object sender, DragEventArgs e)
        {

            // Files dragged in from outside arrive as FileDrop data and are ignored; the internal
            // drag carries a plain string, so GetData returns null for it.
            string[] fileName =
                (string[])e.Data.GetData(DataFormats.FileDrop, false);

            if (fileName != null)
            {
                return;
            }

            //座標取得
            Point point = VPVPro_GridView.PointToClient(new Point(e.X, e.Y));

            //行取得
            int rowIndex = VPVPro_GridView.HitTest(point.X, point.Y).RowIndex;

            // DragEventArgs gives screen coordinates, hence PointToClient before HitTest. A drop
            // below the last row gives -1, which VPVProgram ignores, and no row is selected.
            VPVProgram(rowIndex);
            VPVHome_GridView.ClearSelection();
            //行外へのドロップは選択しない
            if (rowIndex >= 0)
            {
                VPVPro_GridView.Rows[rowIndex].Selected = true;
            }
        }

        /// <summary>
        /// VPVHomeの行クリック
        /// </summary>
        /// <param name="sender">クリックしたGridViewコントローラー</param>
        /// <param name="e">Mouseイベント</param>
        private void VPVHome_GridView_MouseDown(object sender, MouseEventArgs e)
        {
            //クリックした位置が、どこの行・列なのかを調べられるようにする
            DataGridView.HitTestInfo hitTest = this.VPVHome_GridView.HitTest(e.X, e.Y);
            int rowIndex = hitTest.RowIndex;
            int colIndex = hitTest.ColumnIndex;

            //行外をクリックした場合は先頭行とする
            if (rowIndex < 0 || colIndex < 0)
            {
                // Unlike the program grid, a press outside the row falls back to row 0, the only
                // row, so a right press anywhere on the grid resets it.
                rowIndex = 0;
            }
            // Control.MouseButtons reads the buttons held at this moment rather than e.Button;
            // left is tested first, so with both buttons held the press acts as a left press.
            if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
            {
                //左クリック
                VPVPro_GridView.ClearSelection(); //ProGridViewの解除をする
                return;
            }
            else if ((Control.MouseButtons & MouseButtons.Right) == MouseButtons.Right)
            {
                //右クリック
                for (int column = 0; column < VPVHome_GridView.Columns.Count; column++)
                {
                    // A right press restores the home row to its load-time defaults and turns it
                    // white, removing it from the export.
                    if (Homecandidate[column] != null)
                    {
                        VPVHome_GridView.Rows[rowIndex].Cells[column].Value = Homecandidate[column];
                    }
                    else
                    {
                        VPVHome_GridView.Rows[rowIndex].Cells[column].Value = HomeInitValue[column];
                    }
                }
                //行の色変更
                VPVHome_GridView.Rows[rowIndex].DefaultCellStyle.BackColor = Color.White;
                ProText.Text = FunctionCall.GetLanguage("Convert_ProgramVPHText1");
                ProText.BackColor = Color.White;
            }
        }

        /// <summary>
        /// VPVHomeのドラッグ開始時
        /// </summary>
        /// <param name="sender">Viewオブジェクト</param>
        /// <param name="e">DragEventArgs</param>
        private void VPVHome_GridView_DragEnter(object sender, DragEventArgs e)
        {
            //ドロップフラグ
            e.Effect = DragDropEffects.Copy;
        }
        /// <summary>
        /// VPVHomeの行にドラッグした際の処理
        /// </summary>
        /// <param name="sender">Viewオブジェクト</param>
        /// <param name="e">DragEventArgs</param>
        private void VPVHome_GridView_DragDrop(object sender, DragEventArgs e)
        {
            // Same file-drop rejection as on the program grid.
            string[] fileName =
                (string[])e.Data.GetData(DataFormats.FileDrop, false);
            if (fileName != null)
            {
                return;
            }

            //座標取得
            Point point = VPVHome_GridView.PointToClient(new Point(e.X, e.Y));

            //行取得
            int rowIndex = VPVHome_GridView.HitTest(point.X, point.Y).RowIndex;
            // VPVHome maps -1 to row 0 itself, and the selection below does the same, so a drop
            // anywhere on the grid fills the single home row.
            VPVHome(rowIndex);
            VPVPro_GridView.ClearSelection();
            //行外へのドロップは先頭行として扱う
            if (rowIndex < 0)
            {
                rowIndex = 0;
            }
            VPVHome_GridView.Rows[rowIndex].Selected = true;
        }

        /// <summary>
        /// VPVProGridViewの行にドラッグした際の処理
        /// </summary>
        /// <param name="row">クリックした行</param>
        private void VPVProgram(int row)
        {
            //何もしていないときもしくはNOPは処理がいらない
            if (row == -1 || After_VPHPro[0].COM == null)
            {
                // Returning here also skips starting the blink timer and switching AllowDrop off.
                return;
            }
            else
            {
                //HOME以外の変換
                if (!(After_VPHPro[0].COM.Contains("HOME")))
                {
                    //POS INDX行の変換
                    if (After_VPHPro[0].COM.Contains("POS") || After_VPHPro[0].COM.Contains("INDX"))
                    {
                        // ConversionJudge runs before any cell is written, so a refused row keeps
                        // its previous contents and color.
                        if (!ConversionJudge(""))
                        {
                            return;
                        }
                        // Column 1 gets COM as text, for example INDX-<direction text>;
                        // completion_Click converts it to an index in the P500.1 candidate list.
                        VPVPro_GridView.Rows[row].Cells[1].Value = After_VPHPro[0].COM;
                        //VPHの「ガイン番号」から「速度」に変換することでSPEED変換していることと同じ方法
                        this.VPVPro_GridView.Rows[row].Cells[2].Value =
                            this.ListCandidate("P500",
                                               FunctionCall.VPV_CandidateValue("P500", After_VPHPro[0].GainNo, "2"),
                                               "2");
                        // Column 2 has just received the P500 bit 2 text for the gain number,
                        // going from gain number to setting value to display text; acceleration
                        // and deceleration are then copied as they are.
                        VPVPro_GridView.Rows[row].Cells[3].Value = After_VPHPro[0].ACC;
                        VPVPro_GridView.Rows[row].Cells[4].Value = After_VPHPro[0].DCC;
                        // Speed and position undo the list_unit scaling: at precision 3 the text
                        // 1.500 becomes 1500. indirect_judge swaps an IX text for the column's
                        // initial value before double.Parse reads it.
                        VPVPro_GridView.Rows[row].Cells[5].Value = ProMul(double.Parse(indirect_judge("Pro", 5, After_VPHPro[0].VEL)), ProSelectPrecision).ToString();
                        VPVPro_GridView.Rows[row].Cells[6].Value = ProMul(double.Parse(indirect_judge("Pro", 6, After_VPHPro[0].POS)), ProSelectPrecision).ToString();

                        ProText.BackColor = Color.White;
                        // LightGreen is the marker that completion_Click exports.
                        VPVPro_GridView.Rows[row].DefaultCellStyle.BackColor = Color.LightGreen;
                    }
                }
            }
            // A refused drop returns before this point, so the grid keeps accepting drops; after a
            // written row the completion button starts blinking and dropping waits for the next
            // press in the source grid.
            timer_completion.Enabled = true;
            VPVPro_GridView.AllowDrop = false;
        }
        /// <summary>
        /// VPVHomeGridViewの行にドラッグした際の処理
        /// </summary>
        /// <param name="row">クリックした行</param>
        private void VPVHome(int row)
        {
            // Nothing has been pressed yet, so there is nothing to write.
            if (After_VPHPro[0].COM == null)
            {
                return;
            }
            if (row == -1)
            {
                row = 0;
            }
            if (After_VPHPro[0].COM.Contains("HOME"))
            {
                // Removing "HOME-" leaves just the TYPE text, so ConversionJudge can refuse SET
                // ABS.
                if (!ConversionJudge(After_VPHPro[0].COM.Replace("HOME-", "")))
                {
                    return;
                }
                // Column 0 takes the TYPE text, and column 1, written last, takes the DIR text
                // that VPHListSelect stored in POS; completion_Click maps both back to candidate
                // indexes.
                VPVHome_GridView.Rows[row].Cells[0].Value = After_VPHPro[0].COM.Replace("HOME-", "");
                VPVHome_GridView.Rows[row].Cells[2].Value = After_VPHPro[0].ACC;
                VPVHome_GridView.Rows[row].Cells[3].Value = After_VPHPro[0].DCC;
                // A direct speed has its list_unit scaling undone, so 25.0 at precision 1 gives
                // 250; an IX speed uses the home speed column's initial value without scaling.
                double speedval = double.Parse(indirect_judge("Home", 4, After_VPHPro[0].VEL));
                if (!After_VPHPro[0].VEL.Contains("IX"))
                {
                    speedval = ProMul(speedval, ProSelectPrecision);
                }
                VPVHome_GridView.Rows[row].Cells[4].Value = speedval.ToString();
                VPVHome_GridView.Rows[row].Cells[1].Value = After_VPHPro[0].POS;
                ProText.BackColor = Color.White;
                VPVHome_GridView.Rows[row].DefaultCellStyle.BackColor = Color.LightGreen;
            }
            // As in VPVProgram, blinking starts and dropping stops; a refused drop returns earlier
            // and leaves the grid accepting drops.
            timer_completion.Enabled = true;
            VPVHome_GridView.AllowDrop = false;
        }

        /// <summary>
        /// 書き込み内容削除
        /// </summary>
        /// <param name="sender">DelecteButton</param>
        /// <param name="e">Button操作</param>
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            //初期値で上書き(VPV_Pro)
            for (int row = 0; row < 20; row++)
            {
                // Resets all 20 program rows and the home row to their load-time defaults and
                // white, so nothing is exported until new drops; it uses the same fallback from
                // candidate text to initial value as proc_ShowData.
                for (int column = 0; column < VPVPro_GridView.Columns.Count; column++)
                {
                    if (column == 0)
                    {
                        VPVPro_GridView.Rows[row].Cells[column].Value = row + 1;
                    }
                    else if (Procandidate[column] != null)
                    {
                        VPVPro_GridView.Rows[row].Cells[column].Value = Procandidate[column];
                    }
                    else
                    {
                        VPVPro_GridView.Rows[row].Cells[column].Value = ProInitValue[column];
                    }
                }
                //行の色変更
                VPVPro_GridView.Rows[row].DefaultCellStyle.BackColor = Color.White;
            }
            //初期値で上書き(VPV_Home)
            for (int row = 0; row < 1; row++)
            {
                for (int column = 0; column < VPVHome_GridView.Columns.Count; column++)
                {
                    if (Homecandidate[column] != null)
                    {
                        VPVHome_GridView.Rows[row].Cells[column].Value = Homecandidate[column];
                    }
                    else
                    {
                        VPVHome_GridView.Rows[row].Cells[column].Value = HomeInitValue[column];
                    }
                }
                //行の色変更
                VPVHome_GridView.Rows[row].DefaultCellStyle.BackColor = Color.White;
            }
            //状態欄
            ProText.Text = FunctionCall.GetLanguage("Convert_ProgramVPHText1");
            ProText.BackColor = Color.White;
        }

        #endregion

        #region Common

        /// <summary>
        /// ユーザ設定単位選択
        /// </summary>
        /// <param name="UnitTypr">単位</param>
        /// <returns>変換文字列</returns>
        private string VPHProgramUnit(string UnitTypr)
        {
            string retTxt = null;
            if (UnitTypr == "units")
            {
                // ProSelectUnit, set in the constructor from ProFileSettingUnit, indexes the
                // '|'-separated unit list. Any UnitTypr other than the two handled returns null,
                // which the caller's string concatenation shows as "()".
                retTxt = FunctionCall.GetLanguage("settings.common_unit_setting_units").Split('|')[ProSelectUnit];
            }
            else if (UnitTypr == "units_per_second")
            {
                retTxt = FunctionCall.GetLanguage("settings.common_unit_setting_units_per_second").Split('|')[ProSelectUnit];
            }

            return retTxt;
        }

        /// <summary>
        /// 小数点による換算
        /// </summary>
        /// <param name="calcvalue">演算する値</param>
        /// <param name="Precision">小数点単位</param>
        /// <returns>演算された値</returns>
        private double ProDiv(double calcvalue, int Precision)
        {
            // Divides by 10 to the power Precision for values 1 to 7, so 12345 with 3 gives
            // 12.345; 0 and any other value return the input unchanged.
            switch (Precision)
            {
                case 1:
                    calcvalue /= 10;
                    break;
                case 2:
                    calcvalue /= 100;
                    break;
                case 3:
                    calcvalue /= 1000;
                    break;
                case 4:
                    calcvalue /= 10000;
                    break;
                case 5:
                    calcvalue /= 100000;
                    break;
                case 6:
                    calcvalue /= 1000000;
                    break;
                case 7:
                    calcvalue /= 10000000;
                    break;
                default:
                    break;
            }
            return calcvalue;
        }

        /// <summary>
        /// 小数点による換算
        /// </summary>
        /// <param name="calcvalue">演算する値</param>
        /// <param name="Precision">小数点単位</param>
        /// <returns>演算された値</returns>
        public double ProMul(double calcvalue, int Precision)
        {
            // Inverse of ProDiv: multiplies by 10 to the power Precision for 1 to 7, turning a
            // displayed value back into the raw count, so 12.345 with 3 gives about 12345 in
            // double arithmetic; 0 or any other value leaves it unchanged.
            switch (Precision)
            {
                case 1:
                    calcvalue *= 10;
                    break;
                case 2:
                    calcvalue *= 100;
                    break;
                case 3:
                    calcvalue *= 1000;
                    break;
                case 4:
                    calcvalue *= 10000;
                    break;
                case 5:
                    calcvalue *= 100000;
                    break;
                case 6:
                    calcvalue *= 1000000;
                    break;
                case 7:
                    calcvalue *= 10000000;
                    break;
                default:
                    break;
            }
            return calcvalue;
        }

        /// <summary>
        /// 単位[pulse]変換
        /// </summary>
        /// <param name="value">変換値</param>
        /// <param name="Precision">小数点単位</param>
        /// <returns>変換文字列</returns>
        public string list_unit(string value, int Precision)
        {
            // value must be numeric text for double.Parse. beforeCount is the raw length without a
            // dot; after scaling, zeros are appended so the result keeps that many characters. For
            // example, 123000 at precision 4 becomes 12.3, and three zeros then make 12.3000.
            int beforeCount = 0;
            //小数点なしの桁数取得
            beforeCount = value.Replace(".", "").Length;

            //小数点を変換
            value = ProDiv(double.Parse(value), Precision).ToString();

            int afterCount = 0;
            //小数点なしの桁数取得
            afterCount = value.Replace(".", "").Length;

            //小数点以下合わせ
            if (Precision != 0)
            {
                //例：123000→123→12.3
                if (value.Contains("."))
                {
                    // When scaling dropped no trailing zeros, the difference is zero or negative
                    // and nothing is appended, so 5 at precision 3 stays 0.005.
                    for (int i = 0; i < beforeCount - afterCount; i++)
                    {
                        //0を足す
                        value += "0";
                    }
                }
                //0を小数点以下/Precise足して、小数点を以下に入れる
                else
                {
                    //小数点を置く
                    value += ".";
                    // A whole-number result gets a dot and Precision zeros, so 1200 at precision 2
                    // becomes 12 and then 12.00.
                    for (int i = 0; i < Precision; i++)
                    {
                        //0を足す
                        value += "0";
                    }
                }
            }
            // At precision 0 the plain double text is returned, so 1200 stays 1200.
            return value;
        }

        /// <summary>
        /// 10進法2進化
        /// </summary>
        /// <param name="value">出力値(string)</param>
        /// <returns>OUT表示変換値(string)</returns>
        public string list_decimal(string value)
        {
            // Builds an 8-character binary text with the most significant bit first: 5 gives
            // 00000101, and non-numeric text parses to 0. The do-while writes at least one digit,
            // so 0 also yields eight zeros; values 0 to 255 fit the eight slots.
            const int Length = 7;
            int.TryParse(value, out int decimal2);
            string[] txt = new string[Length + 1];
            string retTxt = "";
            int i = 0;

            do
            {
                // Repeated division by 2 collects the bits least significant first, starting at
                // txt[0].
                txt[i] = (decimal2 % 2).ToString();
                decimal2 = decimal2 / 2;
                i++;
            } while (decimal2 != 0);

            // The remaining slots up to index 7 are padded with "0"; after three bits, slots 3 to
            // 7 are filled.
            if (i <= Length)
            {
                for (int j = i; j <= Length; j++)
                {
                    txt[j] = "0";
                }
            }
            // Reading from index 7 down reverses the order, so the highest bit comes first.
            for (int j = Length; 0 <= j; j--)
            {
                retTxt += txt[j];
            }
            return retTxt;
        }

        /// <summary>
        /// 間接位置番号
        /// </summary>
        /// <param name="GetValue">変換値</param>
        /// <returns>変換文字列</returns>
        public string indirect(string GetValue)
        {
            string retTxt = "";

            // GetValue must parse as double. Numbers below 10 get a leading zero so they show two
            // digits: 3 gives IX03, and 12 gives IX12.
            if (double.Parse(GetValue) < 10)
            {
                retTxt = "IX0" + GetValue;
            }
            else
            {
                retTxt = "IX" + GetValue;
            }

            return retTxt;
        }

        /// <summary>
        /// 間接位置を数値に戻す
        /// </summary>
        /// <param name="Method">変換Methodタイプ(Program or Home)</param>
        /// <param name="column">指定列</param>
        /// <param name="GetValue">変換値</param>
        /// <returns>変換文字列</returns>
        public string indirect_judge(string Method, int column, string GetValue)
        {
            string retTxt = "";
            // An IX text is replaced by the initial value of the given target column, taken from
            // ProInitValue for "Pro", HomeInitValue for "Home" and "0" otherwise. Any other text
            // is returned unchanged for the caller's double.Parse.
            if (GetValue.Contains("IX"))
            {
                if (Method == "Pro")
                {
                    retTxt = ProInitValue[column];
                }
                else if (Method == "Home")
                {
                    retTxt = HomeInitValue[column];
                }
                else
                {
                    retTxt = "0";
                }
            }
            else
            {
                retTxt = GetValue;
            }
            return retTxt;
        }

        /// <summary>
        /// CANDIDATES候補配列の取得用メソッド
        /// </summary>
        /// <param name="GetValue">文字列</param>
        /// <param name="Key">文言登録Key</param>
        /// <returns>文言配列から取得した文言を元に整数値に置き換えて文字列にしたもの</returns>
        private string GetCandidateValue(string GetValue, string Key)
        {
            // Reverse of ListCandidate: returns, as text, the position of the exact match in the
            // '|'-separated list, so the third entry gives "2"; no match gives "0".
            string[] candidateKeys = FunctionCall.GetLanguage(Key).Split('|');
            for (int i = 0; i < candidateKeys.Length; i++)
            {
                if (GetValue == candidateKeys[i])
                {
                    return i.ToString();
                }
            }
            return 0.ToString();
        }

        /// <summary>
        /// VPVの単位を取得して文字列で返すメソッド
        /// 指定Keyの文言を区切り文字で分割し、候補値番目の文字列を返す。
        /// </summary>
        /// <param name="GetCandidateValue">VPVの候補値</param>
        /// <param name="Key">文言登録(language.xml)Key</param>
        /// <returns>単位文字列(例：inch/s , sec , mm/min)</returns>
        private string GetVPVUnit(int GetCandidateValue, string Key)
        {
            // GetCandidateValue indexes the split list directly, so it must be below the number of
            // entries.
            return FunctionCall.GetLanguage(Key).Split('|')[GetCandidateValue];
        }

        #endregion

        #region プログラム変換完了

        /// <summary>
        /// 変換完了ボタン処理
        /// </summary>
        /// <param name="sender">イベント発生元(completion button)</param>
        /// <param name="e">操作</param>
        private void completion_Click(object sender, EventArgs e)
        {
            // Cancel in the confirmation leaves the form open and writes nothing.
            if (System.Windows.Forms.MessageBox.Show(FunctionCall.GetLanguage("Convert_ProgramClose1"), FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            // CloseFlag 1 lets FormClosing skip the cancel confirmation for the Close at the end.
            CloseFlag = 1;
            // count is the next free slot in FunctionCall's conversion arrays. Entries are
            // appended there, the home row first and then program rows in order, and the advanced
            // count is stored back at the end.
            int count = FunctionCall.count;
            string paraNo = "";
            string startPos = "";
            string paraValue = "";
            string paraUnit = "";
            int vpvIndex = 0;
            int copyhome = 477;
            int copyprogram;


            #region VPV_HOME
            //VPV_Home処理
            for (int row = 0; row < VPVHome_GridView.Rows.Count; row++)
            {
                for (int column = 0; column < VPVHome_GridView.Columns.Count; column++)
                {
                    //変換対象行以外は処理しない
                    if (VPVHome_GridView.Rows[row].DefaultCellStyle.BackColor
                        != Color.LightGreen)
                    {
                        // Only a LightGreen home row is exported; break skips all of its columns
                        // otherwise.
                        break;
                    }
                    if (column == 0)
                    {
                        // Column 0 writes P477 bit 0, with the TYPE text turned into its index in
                        // the P477.0 candidate list; copyhome then moves on to 478 for column 1,
                        // and so on up to P481 for column 4.
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyhome.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "0";
                        FunctionCall.A_ConversionDatas[count].value =
                            GetCandidateValue(VPVHome_GridView.Rows[row].Cells[column].Value.ToString(),
                                              "parameter.A_DISC_candidate_P477.0");

                        // B_ConversionDatas receives only the value; every other field is filled
                        // on A_ConversionDatas.
                        FunctionCall.B_ConversionDatas[count].value =
                            GetCandidateValue(VPVHome_GridView.Rows[row].Cells[column].Value.ToString(),
                                              "parameter.A_DISC_candidate_P477.0");

                        FunctionCall.A_ConversionDatas[count].candidate =
                            VPVHome_GridView.Rows[row].Cells[column].Value.ToString();
                        copyhome++;
                    }
                    else if (column == 1)
                    {
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyhome.ToString();
                        // Column 1 is bit 4 of P478: the DIR text becomes its index in the P478.4
                        // list.
                        FunctionCall.A_ConversionDatas[count].start_pos = "4";
                        FunctionCall.A_ConversionDatas[count].value =
                            GetCandidateValue(VPVHome_GridView.Rows[row].Cells[column].Value.ToString(),
                                              "parameter.A_DISC_candidate_P478.4");
                        FunctionCall.B_ConversionDatas[count].value =
                            GetCandidateValue(VPVHome_GridView.Rows[row].Cells[column].Value.ToString(),
                                              "parameter.A_DISC_candidate_P478.4");

                        FunctionCall.A_ConversionDatas[count].candidate =
                            VPVHome_GridView.Rows[row].Cells[column].Value.ToString();
                        copyhome++;
                    }
                    else if (column == 2)
                    {
                        // Columns 2 to 4 (acceleration, deceleration and speed) are exported as
                        // the cell text itself at P479, P480 and P481.
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyhome.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "0";
                        FunctionCall.A_ConversionDatas[count].value =
                            VPVHome_GridView.Rows[row].Cells[column].Value.ToString();
                        FunctionCall.B_ConversionDatas[count].value =
                            VPVHome_GridView.Rows[row].Cells[column].Value.ToString();

                        copyhome++;
                    }
                    else if (column == 3)
                    {
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyhome.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "0";
                        FunctionCall.A_ConversionDatas[count].value =
                            VPVHome_GridView.Rows[row].Cells[column].Value.ToString();
                        FunctionCall.B_ConversionDatas[count].value =
                            VPVHome_GridView.Rows[row].Cells[column].Value.ToString();

                        copyhome++;
                    }
                    else if (column == 4)
                    {
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyhome.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "0";
                        FunctionCall.A_ConversionDatas[count].value =
                            VPVHome_GridView.Rows[row].Cells[column].Value.ToString();
                        FunctionCall.B_ConversionDatas[count].value =
                            VPVHome_GridView.Rows[row].Cells[column].Value.ToString();

                        copyhome++;
                    }

                    // Common tail for each exported cell: VPV_Count finds the row for this
                    // parameter and bit in parameterDataTableVPV, which supplies unit, hidden and
                    // initial value, and VPV_CandidateValue derives candidate values for both the
                    // new and the initial value.
                    paraNo = FunctionCall.A_ConversionDatas[count].parameter_no;
                    startPos = FunctionCall.A_ConversionDatas[count].start_pos;
                    paraValue = FunctionCall.A_ConversionDatas[count].value;
                    vpvIndex = FunctionCall.VPV_Count(paraNo, startPos);
                    paraUnit = FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.unit].ToString();
                    // A unit containing @ is a language key wrapped in "_@_"; removing the marker
                    // and indexing that list with FunctionCall.VPVUnit gives the unit text.
                    if (paraUnit.Contains("@"))
                    {
                        paraUnit = GetVPVUnit(FunctionCall.VPVUnit, paraUnit.Replace("_@_", ""));
                    }
                    FunctionCall.A_ConversionDatas[count].unit = paraUnit;
                    FunctionCall.A_ConversionDatas[count].candidate_value = FunctionCall.VPV_CandidateValue(paraNo, paraValue, startPos);
                    FunctionCall.A_ConversionDatas[count].hidden = FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.hidden].ToString();
                    FunctionCall.A_ConversionDatas[count].VPVinit = FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.init_value].ToString();
                    FunctionCall.A_ConversionDatas[count].candidate_value_init = FunctionCall.VPV_CandidateValue(paraNo, FunctionCall.A_ConversionDatas[count].VPVinit, startPos);
                    // flag is set to 3 on every entry written by this method.
                    FunctionCall.A_ConversionDatas[count].flag = 3;
                    // One array slot per exported cell, so a converted home row takes 5 slots and
                    // a program row 6.
                    count = count + 1;
                }
            }
            #endregion

            #region VPV_PRO

            //VPV_Program処理
            copyprogram = 500;
            for (int row = 0; row < VPVPro_GridView.Rows.Count; row++)
            {
                for (int column = 1; column < VPVPro_GridView.Columns.Count; column++)
                {
                    //変換対象行以外は処理しない
                    if (VPVPro_GridView.Rows[row].DefaultCellStyle.BackColor != Color.LightGreen)
                    {
                        // A skipped row still advances the numbering by 5, so row r always writes
                        // P(500+5r) bits 1 and 2 and then P(501+5r) to P(504+5r); row 2, for
                        // example, uses P510 to P514.
                        copyprogram = copyprogram + 5;
                        break;
                    }
                    if (column == 1)
                    {
                        // Column 1 (COM text) and column 2 (gain text) both use the row's first
                        // parameter, at bits 1 and 2; only column 2 advances copyprogram.
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyprogram.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "1";
                        FunctionCall.A_ConversionDatas[count].value = GetCandidateValue(VPVPro_GridView.Rows[row].Cells[column].Value.ToString(),
                                                                                       "parameter.A_DISC_candidate_P500.1");
                        FunctionCall.B_ConversionDatas[count].value = GetCandidateValue(VPVPro_GridView.Rows[row].Cells[column].Value.ToString(),
                                                                                        "parameter.A_DISC_candidate_P500.1");
                        FunctionCall.A_ConversionDatas[count].candidate = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                    }
                    else if (column == 2)
                    {
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyprogram.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "2";
                        // Every non-digit character is removed from the gain text, so only its
                        // digits are exported; a text such as "A1-2" would become "12".
                        FunctionCall.A_ConversionDatas[count].value = System.Text.RegularExpressions.Regex.Replace(VPVPro_GridView.Rows[row].Cells[column].Value.ToString(), @"[^0-9]", "");
                        FunctionCall.B_ConversionDatas[count].value = System.Text.RegularExpressions.Regex.Replace(VPVPro_GridView.Rows[row].Cells[column].Value.ToString(), @"[^0-9]", "");
                        FunctionCall.A_ConversionDatas[count].candidate = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                        copyprogram++;
                    }
                    else if (column == 3)
                    {
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyprogram.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "0";
                        // Columns 3 to 6 export the cell text unchanged: acceleration,
                        // deceleration, scaled speed and scaled position.
                        FunctionCall.A_ConversionDatas[count].value = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                        FunctionCall.B_ConversionDatas[count].value = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                        copyprogram++;
                    }
                    else if (column == 4)
                    {
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyprogram.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "0";
                        FunctionCall.A_ConversionDatas[count].value = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                        FunctionCall.B_ConversionDatas[count].value = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                        copyprogram++;
                    }
                    else if (column == 5)
                    {
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyprogram.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "0";
                        FunctionCall.A_ConversionDatas[count].value = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                        FunctionCall.B_ConversionDatas[count].value = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                        copyprogram++;
                    }
                    else if (column == 6)
                    {
                        FunctionCall.A_ConversionDatas[count].parameter_no = "P" + copyprogram.ToString();
                        FunctionCall.A_ConversionDatas[count].start_pos = "0";
                        FunctionCall.A_ConversionDatas[count].value = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                        FunctionCall.B_ConversionDatas[count].value = VPVPro_GridView.Rows[row].Cells[column].Value.ToString();
                        copyprogram++;
                    }
                    // Same lookup tail as for the home row.
                    paraNo = FunctionCall.A_ConversionDatas[count].parameter_no;
                    startPos = FunctionCall.A_ConversionDatas[count].start_pos;
                    paraValue = FunctionCall.A_ConversionDatas[count].value;
                    vpvIndex = FunctionCall.VPV_Count(paraNo, startPos);
                    paraUnit = FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.unit].ToString();
                    if (paraUnit.Contains("@"))
                    {
                        paraUnit = GetVPVUnit(FunctionCall.VPVUnit, paraUnit.Replace("_@_", ""));
                    }
                    FunctionCall.A_ConversionDatas[count].unit = paraUnit;
                    FunctionCall.A_ConversionDatas[count].candidate_value = FunctionCall.VPV_CandidateValue(paraNo, paraValue, startPos);
                    FunctionCall.A_ConversionDatas[count].hidden = FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.hidden].ToString();
                    FunctionCall.A_ConversionDatas[count].VPVinit = FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.init_value].ToString();
                    FunctionCall.A_ConversionDatas[count].candidate_value_init = FunctionCall.VPV_CandidateValue(paraNo, FunctionCall.A_ConversionDatas[count].VPVinit, startPos);
                    FunctionCall.A_ConversionDatas[count].flag = 3;

                    count = count + 1;
                }
            }
            #endregion
            // Storing count back lets a later conversion append after these entries; programflag
            // becomes true only here.
            FunctionCall.count = count;
            programflag = true;
            // Close raises FormClosing, which sees CloseFlag 1, resets it and lets the form close.
            this.Close();
        }

        /// <summary>
        /// キャンセルボタン処理
        /// </summary>
        /// <param name="sender">CancelButton</param>
        /// <param name="e">Button操作</param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Close goes through FormClosing with CloseFlag 0, so the cancel confirmation decides
            // whether the form closes.
            this.Close();
        }

        /// <summary>
        /// オプション説明ボタン処理
        /// </summary>
        /// <param name="sender">イベント発生元(オプション説明ボタン)</param>
        /// <param name="e">イベント</param>
        private void helpButton_Click(object sender, EventArgs e)
        {
            // Shows the Convert_ProgramHelp text in an information box.
            System.Windows.Forms.MessageBox.Show(FunctionCall.GetLanguage("Convert_ProgramHelp"),
                                     FunctionCall.GetLanguage("Convert_MessageTitle"),
                                     MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Program閉じる処理
        /// </summary>
        /// <param name="sender">イベント発生元(this)</param>
        /// <param name="e">イベント</param>
        private void Program_VPH_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every close except the one from completion_Click, including the cancel button and
            // the window's close box, shows the cancel confirmation first.
            if (CloseFlag == 0)
            {
                //キャンセル確認画面の表示処理＋キャンセル確認画面
                if (ProgramCancelWindow == null || ProgramCancelWindow.IsDisposed)
                {
                    // ShowDialog blocks until the confirmation window closes. It is disposed right
                    // after, so the static field then holds a disposed window and the next closing
                    // creates a new one.
                    ProgramCancelWindow = new ProgramCancelWindow();
                    ProgramCancelWindow.ShowDialog(this);
                    ProgramCancelWindow.Dispose();
                }
                else
                {
                    // An instance that is still open is brought to the front instead, and the flag
                    // check below runs at once.
                    ProgramCancelWindow.Activate();
                }
                //確認画面の結果により閉じる処理を中止する
                if (FunctionCall.ProCancelFlag == 0 || FunctionCall.ProCancelFlag == 3)
                {
                    FunctionCall.ProCancelFlag = 0;
                    e.Cancel = true;
                }
            }
            else
            {
                // The completion path clears CloseFlag, so any later close of this instance asks
                // again.
                CloseFlag = 0;
            }
        }
        #endregion

        #region 変換イベント

        /// <summary>
        /// 「変換完了」ボタンの点滅
        /// </summary>
        /// <param name="sender">イベント発生元(timer_completion)</param>
        /// <param name="e">イベント</param>
        private void timer_completion_Tick(object sender, EventArgs e)
        {
            // Alternates between yellow and transparent on each 800 ms tick, so the completion
            // button blinks once a conversion has been dropped.
            if (completion_Timer)
            {
                this.completion.BackColor = System.Drawing.Color.Yellow;
                completion_Timer = false;
            }
            else
            {
                this.completion.BackColor = System.Drawing.Color.Transparent;
                completion_Timer = true;
            }
        }

        /// <summary>
        /// F1ボタンによるヘルプ呼び出し
        /// </summary>
        /// <param name="sender">イベント発生元(this)</param>
        /// <param name="e">イベント</param>
        private void Program_VPH_KeyDown(object sender, KeyEventArgs e)
        {
            // Masking with Keys.KeyCode drops modifier bits, so Shift+F1 and Ctrl+F1 also open
            // help; KeyPreview, set in the designer, lets the form see the key before the focused
            // grid does.
            if ((e.KeyData & Keys.KeyCode) == Keys.F1)
            {
                HelpControl.ShowHelp(FunctionCall.LanguageValue, FunctionCall.GetLanguage("Convert_ProgramHelpKeyWord"));
            }
        }

        /// <summary>
        /// 単位変換ボタンのクリック
        /// </summary>
        /// <param name="sender">イベント発生元(ChangeUnitButton)</param>
        /// <param name="e">イベント</param>
        private void ChangeUnitButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 単位変換ボタンのタイマーイベント
        /// </summary>
        /// <param name="sender">イベント発生元(ChangeUnitTimer)</param>
        /// <param name="e">イベント</param>
        private void ChangeUnitTimer_Tick(object sender, EventArgs e)
        {
        }
        #endregion

        #region フォーム構成

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container holding both timers, then lets the base class dispose the
            // form and its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// コントロールの初期化
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Program_VPH));
            this.VPHPro_GridView = new System.Windows.Forms.DataGridView();
            this.VPVPro_GridView = new System.Windows.Forms.DataGridView();
            this.completion = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.VPVHome_GridView = new System.Windows.Forms.DataGridView();
            this.ProText = new System.Windows.Forms.TextBox();
            this.VPHLabel = new System.Windows.Forms.Label();
            this.VPVLavel = new System.Windows.Forms.Label();
            this.VPVHOMELabel = new System.Windows.Forms.Label();
            this.FigureLabel = new System.Windows.Forms.Label();
            this.VPVpanel = new System.Windows.Forms.Panel();
            this.helpButton = new System.Windows.Forms.Button();
            this.Toolpanel = new System.Windows.Forms.Panel();
            this.DeleteButton = new System.Windows.Forms.Button();
            this.Deletepanel = new System.Windows.Forms.Panel();
            this.DeleteLabel = new System.Windows.Forms.Label();
            this.DeleteBox = new System.Windows.Forms.ComboBox();
            this.timer_completion = new System.Windows.Forms.Timer(this.components);
            this.VPHPanel = new System.Windows.Forms.Panel();
            this.ChangeUnitButton = new System.Windows.Forms.Button();
            this.ChangeUnitTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.VPHPro_GridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.VPVPro_GridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.VPVHome_GridView)).BeginInit();
            this.VPVpanel.SuspendLayout();
            this.Toolpanel.SuspendLayout();
            this.Deletepanel.SuspendLayout();
            this.VPHPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // VPHPro_GridView
            // 
            this.VPHPro_GridView.BackgroundColor = System.Drawing.SystemColors.Control;
            this.VPHPro_GridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.VPHPro_GridView.Location = new System.Drawing.Point(1, 23);
            this.VPHPro_GridView.Name = "VPHPro_GridView";
            this.VPHPro_GridView.RowTemplate.Height = 21;
            this.VPHPro_GridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.VPHPro_GridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.VPHPro_GridView.Size = new System.Drawing.Size(530, 639);
            this.VPHPro_GridView.TabIndex = 1;
            this.VPHPro_GridView.TabStop = false;
            this.VPHPro_GridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.VPHPro_GridView_CellClick);
            this.VPHPro_GridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.VPHPro_GridView_MouseDown);
            // 
            // VPVPro_GridView
            // 
            this.VPVPro_GridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.VPVPro_GridView.BackgroundColor = System.Drawing.SystemColors.Control;
            this.VPVPro_GridView.ColumnHeadersHeight = 32;
            this.VPVPro_GridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.VPVPro_GridView.Location = new System.Drawing.Point(0, 24);
            this.VPVPro_GridView.Name = "VPVPro_GridView";
            this.VPVPro_GridView.RowTemplate.Height = 21;
            this.VPVPro_GridView.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.VPVPro_GridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.VPVPro_GridView.Size = new System.Drawing.Size(465, 454);
            this.VPVPro_GridView.TabIndex = 2;
            this.VPVPro_GridView.TabStop = false;
            this.VPVPro_GridView.DragDrop += new System.Windows.Forms.DragEventHandler(this.VPVPro_GridView_DragDrop);
            this.VPVPro_GridView.DragEnter += new System.Windows.Forms.DragEventHandler(this.VPVPro_GridView_DragEnter);
            this.VPVPro_GridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.VPVPro_GridView_MouseDown);
            // 
            // completion
            // 
            this.completion.Location = new System.Drawing.Point(334, 50);
            this.completion.Name = "completion";
            this.completion.Size = new System.Drawing.Size(130, 37);
            this.completion.TabIndex = 5;
            this.completion.Text = "変換完了";
            this.completion.UseVisualStyleBackColor = true;
            this.completion.Click += new System.EventHandler(this.completion_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.Location = new System.Drawing.Point(199, 50);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(130, 37);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "変換中止";
            this.cancelButton.UseVisualStyleBackColor = false;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // VPVHome_GridView
            // 
            this.VPVHome_GridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.VPVHome_GridView.BackgroundColor = System.Drawing.SystemColors.Control;
            this.VPVHome_GridView.ColumnHeadersHeight = 32;
            this.VPVHome_GridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.VPVHome_GridView.Location = new System.Drawing.Point(0, 505);
            this.VPVHome_GridView.Name = "VPVHome_GridView";
            this.VPVHome_GridView.RowTemplate.Height = 21;
            this.VPVHome_GridView.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.VPVHome_GridView.Size = new System.Drawing.Size(423, 55);
            this.VPVHome_GridView.TabIndex = 3;
            this.VPVHome_GridView.TabStop = false;
            this.VPVHome_GridView.DragDrop += new System.Windows.Forms.DragEventHandler(this.VPVHome_GridView_DragDrop);
            this.VPVHome_GridView.DragEnter += new System.Windows.Forms.DragEventHandler(this.VPVHome_GridView_DragEnter);
            this.VPVHome_GridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.VPVHome_GridView_MouseDown);
            // 
            // ProText
            // 
            this.ProText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ProText.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ProText.Location = new System.Drawing.Point(0, 0);
            this.ProText.Multiline = true;
            this.ProText.Name = "ProText";
            this.ProText.ShortcutsEnabled = false;
            this.ProText.Size = new System.Drawing.Size(463, 40);
            this.ProText.TabIndex = 7;
            this.ProText.TabStop = false;
            this.ProText.Text = "test";
            // 
            // VPHLabel
            // 
            this.VPHLabel.AutoSize = true;
            this.VPHLabel.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.VPHLabel.ForeColor = System.Drawing.Color.Black;
            this.VPHLabel.Location = new System.Drawing.Point(8, 3);
            this.VPHLabel.Name = "VPHLabel";
            this.VPHLabel.Size = new System.Drawing.Size(38, 16);
            this.VPHLabel.TabIndex = 8;
            this.VPHLabel.Text = "VPH";
            // 
            // VPVLavel
            // 
            this.VPVLavel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.VPVLavel.AutoSize = true;
            this.VPVLavel.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.VPVLavel.ForeColor = System.Drawing.Color.Black;
            this.VPVLavel.Location = new System.Drawing.Point(4, 3);
            this.VPVLavel.Name = "VPVLavel";
            this.VPVLavel.Size = new System.Drawing.Size(38, 16);
            this.VPVLavel.TabIndex = 9;
            this.VPVLavel.Text = "VPV";
            // 
            // VPVHOMELabel
            // 
            this.VPVHOMELabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.VPVHOMELabel.AutoSize = true;
            this.VPVHOMELabel.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.VPVHOMELabel.ForeColor = System.Drawing.Color.Black;
            this.VPVHOMELabel.Location = new System.Drawing.Point(4, 486);
            this.VPVHOMELabel.Name = "VPVHOMELabel";
            this.VPVHOMELabel.Size = new System.Drawing.Size(50, 16);
            this.VPVHOMELabel.TabIndex = 10;
            this.VPVHOMELabel.Text = "HOME";
            // 
            // FigureLabel
            // 
            this.FigureLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.FigureLabel.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FigureLabel.ForeColor = System.Drawing.Color.Black;
            this.FigureLabel.Location = new System.Drawing.Point(207, 2);
            this.FigureLabel.Name = "FigureLabel";
            this.FigureLabel.Size = new System.Drawing.Size(323, 16);
            this.FigureLabel.TabIndex = 11;
            this.FigureLabel.Text = ">>>";
            this.FigureLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.FigureLabel.Visible = false;
            // 
            // VPVpanel
            // 
            this.VPVpanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.VPVpanel.Controls.Add(this.helpButton);
            this.VPVpanel.Controls.Add(this.VPVLavel);
            this.VPVpanel.Controls.Add(this.VPVHome_GridView);
            this.VPVpanel.Controls.Add(this.VPVPro_GridView);
            this.VPVpanel.Controls.Add(this.VPVHOMELabel);
            this.VPVpanel.Location = new System.Drawing.Point(535, 0);
            this.VPVpanel.Name = "VPVpanel";
            this.VPVpanel.Size = new System.Drawing.Size(467, 564);
            this.VPVpanel.TabIndex = 12;
            // 
            // helpButton
            // 
            this.helpButton.FlatAppearance.BorderSize = 0;
            this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.helpButton.Image = ((System.Drawing.Image)(resources.GetObject("helpButton.Image")));
            this.helpButton.Location = new System.Drawing.Point(437, 0);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(25, 24);
            this.helpButton.TabIndex = 1;
            this.helpButton.TabStop = false;
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Visible = false;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // Toolpanel
            // 
            this.Toolpanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Toolpanel.Controls.Add(this.DeleteButton);
            this.Toolpanel.Controls.Add(this.cancelButton);
            this.Toolpanel.Controls.Add(this.ProText);
            this.Toolpanel.Controls.Add(this.completion);
            this.Toolpanel.Controls.Add(this.Deletepanel);
            this.Toolpanel.Location = new System.Drawing.Point(535, 570);
            this.Toolpanel.Name = "Toolpanel";
            this.Toolpanel.Size = new System.Drawing.Size(467, 92);
            this.Toolpanel.TabIndex = 2;
            // 
            // DeleteButton
            // 
            this.DeleteButton.Location = new System.Drawing.Point(0, 50);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.Size = new System.Drawing.Size(130, 37);
            this.DeleteButton.TabIndex = 3;
            this.DeleteButton.Text = "全項目リセット";
            this.DeleteButton.UseVisualStyleBackColor = true;
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // Deletepanel
            // 
            this.Deletepanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Deletepanel.Controls.Add(this.DeleteLabel);
            this.Deletepanel.Controls.Add(this.DeleteBox);
            this.Deletepanel.Enabled = false;
            this.Deletepanel.Location = new System.Drawing.Point(1, 125);
            this.Deletepanel.Name = "Deletepanel";
            this.Deletepanel.Size = new System.Drawing.Size(191, 45);
            this.Deletepanel.TabIndex = 10;
            this.Deletepanel.Visible = false;
            // 
            // DeleteLabel
            // 
            this.DeleteLabel.AutoSize = true;
            this.DeleteLabel.Enabled = false;
            this.DeleteLabel.Location = new System.Drawing.Point(3, 2);
            this.DeleteLabel.Name = "DeleteLabel";
            this.DeleteLabel.Size = new System.Drawing.Size(35, 12);
            this.DeleteLabel.TabIndex = 10;
            this.DeleteLabel.Text = "label1";
            this.DeleteLabel.Visible = false;
            // 
            // DeleteBox
            // 
            this.DeleteBox.BackColor = System.Drawing.Color.White;
            this.DeleteBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeleteBox.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.DeleteBox.FormattingEnabled = true;
            this.DeleteBox.Location = new System.Drawing.Point(1, 17);
            this.DeleteBox.Name = "DeleteBox";
            this.DeleteBox.Size = new System.Drawing.Size(70, 24);
            this.DeleteBox.TabIndex = 2;
            // 
            // timer_completion
            // 
            this.timer_completion.Interval = 800;
            this.timer_completion.Tick += new System.EventHandler(this.timer_completion_Tick);
            // 
            // VPHPanel
            // 
            this.VPHPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.VPHPanel.Controls.Add(this.ChangeUnitButton);
            this.VPHPanel.Controls.Add(this.VPHPro_GridView);
            this.VPHPanel.Controls.Add(this.FigureLabel);
            this.VPHPanel.Controls.Add(this.VPHLabel);
            this.VPHPanel.Location = new System.Drawing.Point(0, 0);
            this.VPHPanel.Name = "VPHPanel";
            this.VPHPanel.Size = new System.Drawing.Size(532, 660);
            this.VPHPanel.TabIndex = 15;
            // 
            // ChangeUnitButton
            // 
            this.ChangeUnitButton.BackColor = System.Drawing.Color.Transparent;
            this.ChangeUnitButton.Enabled = false;
            this.ChangeUnitButton.FlatAppearance.BorderColor = System.Drawing.Color.LightBlue;
            this.ChangeUnitButton.FlatAppearance.BorderSize = 0;
            this.ChangeUnitButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Yellow;
            this.ChangeUnitButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Yellow;
            this.ChangeUnitButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ChangeUnitButton.Image = global::ConvertTool_VPHtoVPV.Properties.Resources.cnvicon;
            this.ChangeUnitButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ChangeUnitButton.Location = new System.Drawing.Point(450, 0);
            this.ChangeUnitButton.Name = "ChangeUnitButton";
            this.ChangeUnitButton.Size = new System.Drawing.Size(80, 23);
            this.ChangeUnitButton.TabIndex = 12;
            this.ChangeUnitButton.Text = "単位変換";
            this.ChangeUnitButton.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            this.ChangeUnitButton.UseVisualStyleBackColor = false;
            this.ChangeUnitButton.Visible = false;
            this.ChangeUnitButton.Click += new System.EventHandler(this.ChangeUnitButton_Click);
            // 
            // ChangeUnitTimer
            // 
            this.ChangeUnitTimer.Interval = 1000;
            this.ChangeUnitTimer.Tick += new System.EventHandler(this.ChangeUnitTimer_Tick);
            // 
            // Program_VPH
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.PaleTurquoise;
            this.ClientSize = new System.Drawing.Size(1004, 661);
            this.Controls.Add(this.VPHPanel);
            this.Controls.Add(this.Toolpanel);
            this.Controls.Add(this.VPVpanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(1020, 700);
            this.Name = "Program_VPH";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Program_VPH";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Program_VPH_FormClosing);
            this.Load += new System.EventHandler(this.Program_VPH_Load);
            this.Shown += new System.EventHandler(this.Program_VPH_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Program_VPH_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.VPHPro_GridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.VPVPro_GridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.VPVHome_GridView)).EndInit();
            this.VPVpanel.ResumeLayout(false);
            this.VPVpanel.PerformLayout();
            this.Toolpanel.ResumeLayout(false);
            this.Toolpanel.PerformLayout();
            this.Deletepanel.ResumeLayout(false);
            this.Deletepanel.PerformLayout();
            this.VPHPanel.ResumeLayout(false);
            this.VPHPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
