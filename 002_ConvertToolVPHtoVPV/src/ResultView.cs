/*
 * Shows the conversion results in a read-only six-column grid and lets the user switch among five
 * filtered views with toggle-style radio buttons. A button click passes a view number from 1 to 5
 * to proc_ButtonSelect. It recolours the buttons and, when the number differs from the static
 * ViewSelect, clears and rebuilds the grid with DataResultGridView_Init followed by Result. Result
 * reads the shared FunctionCall.A_ConversionDatas and B_ConversionDatas arrays by the same index,
 * resolves display texts through FunctionCall.GetLanguage, and finally sorts the rows by a hidden
 * key column. The Load handler picks view 2 or 5 from FunctionCall.ChangeValue, and the Shown
 * handler focuses the matching button.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace ConvertTool_VPHtoVPV
{
    public partial class ResultView : Form
    {
        // ヘルプ表示用
        static HelpMessageBox HelpMessage;
        /// <summary>
        /// Number of the view now shown in the grid (1 to 5). It is static, so its value is shared
        /// by every ResultView instance and is kept after a form closes. proc_ButtonSelect skips
        /// the rebuild when a click asks for this same number.
        /// </summary>
        private static int ViewSelect;

        /// <summary>コンストラクタ（ボタン色・タイトル・フォントの初期化）</summary>
        public ResultView()
        {
            // Must run first, because the lines below change the colours and the font of controls
            // that it creates.
            InitializeComponent();

            // ボタン清掃
            NotValueChangeButton.BackColor = Color.White;
            ValueChangeButton.BackColor = Color.White;
            ProgramButton.BackColor = Color.White;
            InitButton.BackColor = Color.White;
            // テキスト適用
            Text = FunctionCall.GetLanguage("Convert_ResultForm");
            // Picks the font family from the saved Box setting. Values 0 and 1 give the same font,
            // and any value outside 0 to 4 keeps the font set by the designer.
            switch (Properties.Settings.Default.Box)
            {
                case 0:
                    Font = new Font("ＭＳ Ｐゴシック", 9f);
                    break;
                case 1:
                    Font = new Font("ＭＳ Ｐゴシック", 9f);
                    break;
                case 2:
                    Font = new Font("SimSun", 9f);
                    break;
                case 3:
                    Font = new Font("PMingLiU", 9f);
                    break;
                case 4:
                    Font = new Font("Gulim", 9f);
                    break;
            }
        }

        /// <summary>フォーム読み込み時の処理</summary>
        private void ResultView_Load(object sender, EventArgs e)
        {
            // フォームの座標指定
            StartPosition = FormStartPosition.Manual;

            // 座標取得
            Location = FunctionCall.InitScreen(Width, Height, "Result");

            // Button captions are looked up from the language table by key each time the form
            // loads.
            NotValueChangeButton.Text = FunctionCall.GetLanguage("Convert_ResultViewButton1");
            ValueChangeButton.Text = FunctionCall.GetLanguage("Convert_ResultViewButton2");
            ProgramButton.Text = FunctionCall.GetLanguage("Convert_ResultViewButton3");
            InitButton.Text = FunctionCall.GetLanguage("compareInitData");
            AllButton.Text = FunctionCall.GetLanguage("parameterSettingAllContents");

            // Chooses the first view: view 2 when ChangeValue is set, otherwise view 5. The grid
            // is set up before Result writes into its six columns. ViewSelect is set afterwards,
            // so a later click on a different button rebuilds the grid.
            if(FunctionCall.ChangeValue) // チェック有：変更値が存在する
            {
                // Setting Checked in code does not raise the Click handler, so the grid is filled
                // by the direct calls below instead.
                ValueChangeButton.Checked = true;
                DataResultGridView_Init();
                Result(2); // 変更
                ViewSelect = 2;
            }
            else // チェック無：変更値が存在しない
            {
                AllButton.Checked = true;
                DataResultGridView_Init();
                Result(5); // 全部
                ViewSelect = 5;
            }

            // In the designer, DeleteButton shares the panel position (0,0) with
            // NotValueChangeButton and has no Click handler wired. It is hidden once the first
            // view is built.
            DeleteButton.Visible = false;
        }

        /// <summary>フォーカスを移動</summary>
        private void ResultView_Shown(object sender, EventArgs e)
        {
            // フォーカスを移動
            if(FunctionCall.ChangeValue)
            {
                // Focus goes to the same button that Load checked. This runs in Shown, after the
                // form has become visible.
                ValueChangeButton.Focus();
            }
            else
            {
                AllButton.Focus();
            }
        }

        /// <summary>GridView初期化処理</summary>
        private void DataResultGridView_Init()
        {
            // サイズ
            DataResultGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // すべてクリア
            DataResultGridView.Columns.Clear();

            // 行をクリア
            DataResultGridView.Rows.Clear();
            // サイズ変更を抑止（行）
            DataResultGridView.AllowUserToResizeRows = false;
            // 読み取り専用
            DataResultGridView.ReadOnly = true;
            // フォーム呼び出し時における結果GridViewの列数
            DataResultGridView.ColumnCount = 6;
            // 行ヘッダの無効化
            DataResultGridView.RowHeadersVisible = false;
            // 行追加を抑止
            DataResultGridView.AllowUserToAddRows = false; // 最終行を追加しない

            // ヘッダー設定（表示したい文字列に書き換え）
            DataResultGridView.Columns[0].HeaderText = FunctionCall.GetLanguage("printParameterNumber");
            // Clearing the columns and then setting ColumnCount to 6 recreates every column, so
            // each header, width and flag below is set again on every view switch. These indexes
            // must match the ones Result writes: 0 number, 1 item name, 2 value, 3 initial value,
            // 4 unit, 5 sort key.
            DataResultGridView.Columns[0].Width = 100;
            DataResultGridView.Columns[1].HeaderText = FunctionCall.GetLanguage("commonItem");
            DataResultGridView.Columns[1].Width = 300;
            DataResultGridView.Columns[2].HeaderText = FunctionCall.GetLanguage("commonSettingValue");
            DataResultGridView.Columns[2].Width = 200;
            // This header is a fixed string rather than a language lookup, so it stays the same
            // whatever the language setting.
            DataResultGridView.Columns[3].HeaderText = "初期値";
            DataResultGridView.Columns[3].Width = 150;
            DataResultGridView.Columns[4].HeaderText = FunctionCall.GetLanguage("commonUnit");
            DataResultGridView.Columns[4].Width = 9999;
            // Column 5 only carries the sort key built by Result. It stays hidden, and Result
            // sorts the rows by it.
            DataResultGridView.Columns[5].HeaderText = "";
            DataResultGridView.Columns[5].Width = 100;
            DataResultGridView.Columns[5].Visible = false;  // 列を未表示
            // 罫線の色を黒に設定
            DataResultGridView.GridColor = Color.Black;

            // 項目の順位指定不可
            foreach (DataGridViewColumn column in DataResultGridView.Columns)
            {
                // Header clicks cannot reorder rows, so the order from Result's final sort on
                // column 5 stays.
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // 1行選択を有効
            DataResultGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 行の複数選択を無効
            DataResultGridView.MultiSelect = false;
            // 列幅の最小値を指定
            DataResultGridView.Columns[0].MinimumWidth = 40;
            DataResultGridView.Columns[1].MinimumWidth = 40;
            DataResultGridView.Columns[2].MinimumWidth = 40;
            DataResultGridView.Columns[3].MinimumWidth = 40;
            DataResultGridView.Columns[4].MinimumWidth = 40;
            // 行ヘッダーの固定
            DataResultGridView.Columns[0].Frozen = true;
            DataResultGridView.Columns[1].Frozen = true;
            DataResultGridView.Columns[2].Frozen = true;
            DataResultGridView.Columns[3].Frozen = true;
            // ヘッダーの文字列を途中で改行しない
            DataResultGridView.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
        }

        /// <summary>結果一覧の表示</summary>
        private void Result(int flag)
        {
            // 変数を初期化
            FunctionCall functionCall = new FunctionCall();
            // The result file extension becomes the language-key prefix. Item names are then
            // looked up under keys made of the prefix, "name_", the parameter number, a dot and
            // the start position.
            functionCall.ParameterLanguageCommon = FunctionCall.ResultFileExt;

            string language = functionCall.ParameterLanguageCommon + "name_";   // 翻訳用
            string SmallLanguage = "";  // 翻訳用
            string parameter_no = "";   // Language用
            string value = "";
            string start_pos = "";

            // 行のカウント
            int RowCount = 0;
            // 値の設定
            for (int i = 0; i < FunctionCall.count; i++)
            {
                // Views 1 to 3 keep only records whose flag equals the view number. Views 4 and 5
                // start from every record, and view 4 drops rows later. FunctionCall.count bounds
                // the loop over A_ConversionDatas, and view 2 also reads B_ConversionDatas at the
                // same index.
                if (FunctionCall.A_ConversionDatas[i].flag == flag || flag == 4 || flag == 5)
                {
                    parameter_no = FunctionCall.A_ConversionDatas[i].parameter_no;
                    value = FunctionCall.A_ConversionDatas[i].value;
                    start_pos = FunctionCall.A_ConversionDatas[i].start_pos;

                    // 隠し要素以外はスキップ ※もし「19999」が来たら、「0」or「1」が来る可能性があっても回避
                    if (FunctionCall.A_ConversionDatas[i].hidden == "0" || (FunctionCall.A_ConversionDatas[i].hidden == "1" && FunctionCall.A_ConversionDatas[0].value == "19999"))
                    {

                        // Only records with hidden "0", or with hidden "1" when the first record's
                        // value is "19999", get here; any other hidden value is not shown.
                        // SmallLanguage is reset to the bare prefix for each row, because column 1
                        // appends the parameter and position to it.
                        SmallLanguage = language;

                        // RowCount is the index of this newly appended row, because rows are only
                        // appended at the end and sorting waits until the loop ends.
                        DataResultGridView.Rows.Add();
                        // Columns are filled in order 0 to 5. Columns 2 and 3 rely on
                        // SmallLanguage already holding the full key built in column 1.
                        for (int j = 0; j < DataResultGridView.Columns.Count; j++)
                        {
                            if (j == 0)
                            {
                                // パラメータNo.
                                DataResultGridView.Rows[RowCount].Cells[j].Value = parameter_no;
                            }
                            else if (j == 1)
                            {
                                // 共通項目
                                SmallLanguage = SmallLanguage + parameter_no + "." + start_pos;
                                // Example: for parameter "P670" at start position "2", the key
                                // ends in "name_P670.2". If the lookup throws, the cell shows the
                                // Convert_ErrorMessage4 text instead, and the row is still kept.
                                try
                                {
                                    DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.GetLanguage(SmallLanguage);
                                }
                                catch (Exception)
                                {
                                    DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.GetLanguage("Convert_ErrorMessage4");
                                }
                            }
                            else if (j == 2)
                            {
                                // 共通設定値
                                if (flag == 1) // 変更不要な値
                                {
                                    // A candidate_value selects one entry of a '|'-separated list,
                                    // looked up under the same key with "name" replaced by
                                    // "candidate". For example, the list "Off|On" with
                                    // candidate_value "1" shows "On". Without a candidate_value,
                                    // decimalValue is shown, and if that is null the raw value is.
                                    if (FunctionCall.A_ConversionDatas[i].candidate_value != null)
                                    {
                                        // 候補書き換え用
                                        string[] Candidate = FunctionCall.GetLanguage(SmallLanguage.Replace("name", "candidate")).Split('|');
                                        // int.Parse throws on a non-numeric candidate_value, and
                                        // an index past the end of the list throws too. Only the
                                        // column 1 lookup is inside a try block.
                                        DataResultGridView.Rows[RowCount].Cells[j].Value = Candidate[int.Parse(FunctionCall.A_ConversionDatas[i].candidate_value)];
                                        // IOnegative may append an asterisk to the candidate text
                                        // just written, judging by the raw value.
                                        IOnegative(parameter_no, value, j, RowCount);
                                    }
                                    else if (FunctionCall.A_ConversionDatas[i].decimalValue != null)
                                    {
                                        DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.A_ConversionDatas[i].decimalValue;
                                    }
                                    else
                                    {
                                        DataResultGridView.Rows[RowCount].Cells[j].Value = value;
                                    }
                                }
                                else if (flag == 2) // 一致しない値（変更値表示）
                                {
                                    if (FunctionCall.A_ConversionDatas[i].candidate_value != null)
                                    {
                                        string[] Candidate = FunctionCall.GetLanguage(SmallLanguage.Replace("name", "candidate")).Split('|');
                                        // Changed values show as "old  →   new", with the old one
                                        // read from B_ConversionDatas at the same index i.
                                        DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.B_ConversionDatas[i].candidate + "  →   " + Candidate[int.Parse(FunctionCall.A_ConversionDatas[i].candidate_value)];
                                        IOnegative(parameter_no, value, j, RowCount);
                                    }
                                    else if (FunctionCall.A_ConversionDatas[i].decimalValue != null)
                                    {
                                        DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.A_ConversionDatas[i].decimalValue;
                                    }
                                    else
                                    {
                                        // Example: B value "10[mm]", A value "20" and unit "mm"
                                        // give "10[mm]  →   20[mm]". When the B value has no "[",
                                        // the unit is not appended.
                                        DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.B_ConversionDatas[i].value + "  →   " + value;
                                        // VPH側の単位に"["があれば変更処理
                                        // 文字列が”[”という記号で始まるか
                                        // ※テンキーからは”[”が入力不可なので、現状Excel側の記入を単純にDefaultと残すことでの対応
                                        if (FunctionCall.B_ConversionDatas[i].value.Contains("["))
                                        {
                                            // 追加
                                            DataResultGridView.Rows[RowCount].Cells[j].Value += "[" + FunctionCall.A_ConversionDatas[i].unit + "]";
                                        }
                                    }
                                }
                                else if (flag == 3) // 個別変更の値
                                {
                                    // When value is null, column 2 stays empty but the row is
                                    // still shown. View 5 below follows the same rule.
                                    if (value != null)
                                    {
                                        if (FunctionCall.A_ConversionDatas[i].candidate_value != null)
                                        {
                                            string[] Candidate = FunctionCall.GetLanguage(SmallLanguage.Replace("name", "candidate")).Split('|');
                                            DataResultGridView.Rows[RowCount].Cells[j].Value = Candidate[int.Parse(FunctionCall.A_ConversionDatas[i].candidate_value)];
                                            IOnegative(parameter_no, value, j, RowCount);
                                        }
                                        else if (FunctionCall.A_ConversionDatas[i].decimalValue != null)
                                        {
                                            DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.A_ConversionDatas[i].decimalValue;
                                        }
                                        else
                                        {
                                            DataResultGridView.Rows[RowCount].Cells[j].Value = value;
                                        }
                                    }
                                }
                                else if (flag == 4) // 個別変更のみ
                                {
                                    // VPV固有値がVPHの値と等しいとき、行を削除
                                    int vpvIndex = functionCall.VPV_Count(parameter_no, start_pos);
                                    // vpvIndex is used as a row index into parameterDataTableVPV, and
                                    // its column 5 is compared as a number. A null or non-numeric
                                    // value cannot be compared, so its row is kept.
                                    if (!double.TryParse(value, out double valueNum) || !double.TryParse(FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.init_value].ToString(), out double vpvNum) || valueNum != vpvNum)
                                    {
                                        // Reached only when the two values are not numerically
                                        // equal or one of them is not a number. The cell is then
                                        // filled by the same rules as view 5.
                                        if (FunctionCall.A_ConversionDatas[i].candidate_value != null)
                                        {
                                            string[] Candidate = FunctionCall.GetLanguage(SmallLanguage.Replace("name", "candidate")).Split('|');
                                            DataResultGridView.Rows[RowCount].Cells[j].Value = Candidate[int.Parse(FunctionCall.A_ConversionDatas[i].candidate_value)];
                                            IOnegative(parameter_no, value, j, RowCount);
                                        }
                                        else if (FunctionCall.A_ConversionDatas[i].decimalValue != null)
                                        {
                                            DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.A_ConversionDatas[i].decimalValue;
                                        }
                                        else
                                        {
                                            DataResultGridView.Rows[RowCount].Cells[j].Value = value;
                                        }
                                    }
                                    else
                                    {
                                        // Equal numbers, such as "1.0" and "1", remove the row
                                        // just added. RowCount-- cancels the RowCount++ after the
                                        // column loop, and j = 999 ends that loop, so columns 3 to
                                        // 5 are not written to the removed row.
                                        DataResultGridView.Rows.RemoveAt(RowCount);
                                        RowCount--; // 1行増えてしまうためマイナス
                                        j = 999;
                                    }
                                }
                                else if (flag == 5) // 全て確認
                                {
                                    if (value != null)
                                    {
                                        if (FunctionCall.A_ConversionDatas[i].candidate_value != null)
                                        {
                                            string[] Candidate = FunctionCall.GetLanguage(SmallLanguage.Replace("name", "candidate")).Split('|');
                                            DataResultGridView.Rows[RowCount].Cells[j].Value = Candidate[int.Parse(FunctionCall.A_ConversionDatas[i].candidate_value)];
                                            IOnegative(parameter_no, value, j, RowCount);
                                        }
                                        else if (FunctionCall.A_ConversionDatas[i].decimalValue != null)
                                        {
                                            DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.A_ConversionDatas[i].decimalValue;
                                        }
                                        else
                                        {
                                            DataResultGridView.Rows[RowCount].Cells[j].Value = value;
                                        }
                                    }
                                }
                            }
                            else if (j == 3)
                            {
                                // 初期値
                                if (FunctionCall.A_ConversionDatas[i].candidate_value_init != null)
                                {
                                    // 候補書き換え用
                                    string[] Candidate = FunctionCall.GetLanguage(SmallLanguage.Replace("name", "candidate")).Split('|');
                                    // Column 3 shows the VPV initial value, mapped through the
                                    // same candidate list when candidate_value_init is set. The
                                    // asterisk check then uses VPVinit rather than value.
                                    DataResultGridView.Rows[RowCount].Cells[j].Value = Candidate[int.Parse(FunctionCall.A_ConversionDatas[i].candidate_value_init)];
                                    IOnegative(parameter_no, FunctionCall.A_ConversionDatas[i].VPVinit, j, RowCount);
                                }
                                else
                                {
                                    DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.A_ConversionDatas[i].VPVinit;
                                }
                            }
                            else if (j == 4)
                            {
                                // 単位
                                DataResultGridView.Rows[RowCount].Cells[j].Value = FunctionCall.A_ConversionDatas[i].unit;
                            }
                            else if (j == 5)
                            {
                                // The key joins the parameter number and start position, for
                                // example "P670_2". The keys are compared as text, so "P10_0"
                                // sorts before "P9_0".
                                DataResultGridView.Rows[RowCount].Cells[j].Value = parameter_no + "_" + start_pos; // ソート用
                            }
                        }

                        RowCount++; // 1行追加するための準備

                    } // 名称正常

                }
            }

            // 以下から順番がソートされます
            ListSortDirection direction = ListSortDirection.Ascending;
            // Sorting runs once, after all rows exist, so RowCount stays a valid row index while
            // the cells are filled.
            DataResultGridView.Sort(DataResultGridView.Columns[5], direction);
            // Clears any row selection, so the view opens with no row highlighted.
            DataResultGridView.ClearSelection();

        }

        /// <summary>マイナス値入力が必要な項目にアスタリスクを表示する</summary>
        private void IOnegative(string GetPara, string GetValue, int ColumnID, int RowCount)
        {
            // 対象パラメータの値が49を超えるとき
            if (int.TryParse(GetPara.Replace("P", ""), out int paraNumber))
            {
                // Example: "P672" becomes 672, which lies in the range 670 to 677. A parameter
                // text that is still not an integer after every "P" is removed gets no asterisk.
                if (670 <= paraNumber && paraNumber <= 677)
                {
                    // Value "50" gets an asterisk and "49" does not. A non-integer such as "50.5",
                    // or a null value, fails TryParse and gets none. The asterisk is appended to
                    // whatever text the cell already holds, such as a candidate name.
                    if (int.TryParse(GetValue, out int intValue))
                    {
                        if (intValue > 49)
                        {
                            // アスタリスクを付ける
                            DataResultGridView.Rows[RowCount].Cells[ColumnID].Value += "*";
                        }
                    }
                }
            }
        }

        /// <summary>ボタンを選択させる</summary>
        /// <param name="num">ボタン選択ので生成させる項目の番号</param>
        private void proc_ButtonSelect(int num)
        {
            // All five buttons are reset to white before the chosen one is tinted Azure, so only
            // one stays highlighted.
            NotValueChangeButton.BackColor = Color.White;
            ValueChangeButton.BackColor = Color.White;
            ProgramButton.BackColor = Color.White;
            InitButton.BackColor = Color.White;
            AllButton.BackColor = Color.White;

            // Numbers 1 to 5 match Result's views: 1 NotValueChange, 2 ValueChange, 3 Program, 4
            // Init and 5 All. The number 0, or any other number, tints no button.
            switch (num)
            {
                case 1:
                    NotValueChangeButton.BackColor = Color.Azure;
                    break;
                case 2:
                    ValueChangeButton.BackColor = Color.Azure;
                    break;
                case 3:
                    ProgramButton.BackColor = Color.Azure;
                    break;
                case 4:
                    InitButton.BackColor = Color.Azure;
                    break;
                case 5:
                    AllButton.BackColor = Color.Azure;
                    break;
                case 0: // 処理しない
                default:
                    break;
            }

            // 前の表示から変更がある場合、以下処理
            if (ViewSelect != num)
            {
                // Clicking the button of the view already shown leaves the grid as it is. The
                // click handlers set ViewSelect only after this call; set first, it would always
                // equal num and the grid would never change.
                DataResultGridView_Init();
                Result(num); // Viewの切り替え
            }
        }

        /// <summary>変更不要な値</summary>
        private void NotValueChangeButton_Click(object sender, EventArgs e)
        {
            // ViewSelect is updated after the rebuild, and every button handler keeps this same
            // order.
            proc_ButtonSelect(1);
            ViewSelect = 1;
        }

        /// <summary>一致しない値</summary>
        private void ValueChangeButton_Click(object sender, EventArgs e)
        {
            proc_ButtonSelect(2);
            ViewSelect = 2;
        }

        /// <summary>個別変更必要数値</summary>
        private void ProgramButton_Click(object sender, EventArgs e)
        {
            proc_ButtonSelect(3);
            ViewSelect = 3;
        }

        /// <summary>「初期値」と異なる設定</summary>
        private void InitButton_Click(object sender, EventArgs e)
        {
            proc_ButtonSelect(4);
            ViewSelect = 4;
        }

        /// <summary>全ての項目</summary>
        private void AllButton_Click(object sender, EventArgs e)
        {
            proc_ButtonSelect(5);
            ViewSelect = 5;
        }

        /// <summary>ヘルプ表示処理</summary>
        private void helpButton_Click(object sender, EventArgs e)
        {
            // ヘルプが表示されていない場合
            if (HelpMessage == null || HelpMessage.IsDisposed)
            {
                // ヘルプフォームを生成
                HelpMessage = new HelpMessageBox();
                // ヘルプフォームを表示
                HelpMessage.Show(this);
            }
            else
            {
                // The static HelpMessage still holds an open help window here, so that window is
                // brought to the front instead of a second one opening. A null or disposed window
                // is replaced by a new one above.
                HelpMessage.Activate();
            }
        }

        /// <summary>F1キー押下でヘルプ表示（特定の項目で特定の内容を示すヘルプへ遷移）</summary>
        private void ResultView_KeyDown(object sender, KeyEventArgs e)
        {
            // Masking with Keys.KeyCode drops Shift, Ctrl and Alt, so F1 with any modifier also
            // opens help. KeyPreview is set in the designer, so the form receives keys before the
            // focused control does.
            switch (e.KeyData & Keys.KeyCode)
            {
                case Keys.F1:
                    // Opens help in the current language at the entry named by the
                    // Convert_ResultHelpKeyWord text.
                    HelpControl.ShowHelp(FunctionCall.LanguageValue, FunctionCall.GetLanguage("Convert_ResultHelpKeyWord"));
                    break;
            }
        }
    }
}
