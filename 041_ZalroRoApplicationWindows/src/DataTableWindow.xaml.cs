/*
 * Lets the user edit a table of curve pattern rows bound to `ds.PatternDataList`, validate each
 * edit, and keep the companion settings window's point graph and drawing in step with the table.
 * OnInitialized loads interpolation candidates from the control settings XML and stamps them onto
 * every row, then wires the grid, the eight contact-output check boxes and the buttons. Insert and
 * delete requests go through insertRow and deleteRow, which enforce fixed first and last rows and
 * then call SyncDataGrid. CellEditEnding validates each committed value, and the reinput flag set
 * on rejection tells the keyboard and selection handlers to stay on the failed cell instead of
 * moving on and redrawing. RedrawGraph rebuilds the point graph only when `ds.GraphDataChanged` is
 * set, loads the selected row's contact string into the check boxes, and redraws.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Xml;

using ZalroRo.Application.Data;
using ZalroRo.Application.Controls;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// DataTableウィンドウ
    /// </summary>
    public partial class DataTableWindow : WindowBase
    {
        // タイトルに使われる文言
        private string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwareName");

        // エラー系文面
        private readonly string ERROR_IMPORTROW = LanguageXmlSettings.getValue("dataTableErrorInportrow");

        /// <summary>
        /// Shown when a row cannot be deleted, and also when insertRow finds the two neighbouring X
        /// values too close to place a midpoint between them.
        /// </summary>
        private readonly string ERROR_DELETEROW = LanguageXmlSettings.getValue("dataTableErrorDeleterow");

        /// <summary>
        /// The first and last rows are fixed end points, so deleteRow refuses them with these
        /// messages.
        /// </summary>
        private readonly string ERROR_DEL_FIRSTROW = LanguageXmlSettings.getValue("dataTableErrorDelFirstrow");

        private readonly string ERROR_DEL_LASTROW = LanguageXmlSettings.getValue("dataTableErrorDelLastrow");

        private readonly string INPUT_ERROR_OVERSCOPE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        private readonly string INPUT_ERROR_NOT_INT = LanguageXmlSettings.getValue("commonNotIntegerMessage");

        /// <summary>
        /// Used when the first or last row's X cell is given a number other than its fixed value.
        /// </summary>
        private readonly string INPUT_ERROR_NOT_EDITABLE_DATA = LanguageXmlSettings.getValue("dataTableErrorNotEditableData");


        /// <summary>
        /// Shared pattern data set; rows, units, dirty flags and the selected table index are read
        /// and written through it.
        /// </summary>
        private SetFreeCurvePatternDataSet ds;

        // 設定画面
        private SetFreeCurvePatternWindow win;

        /// <summary>
        /// Interpolation candidate labels read in OnInitialized; every existing row and every
        /// inserted row receives this same array reference.
        /// </summary>
        private string[] candidate;

        private int[] value;

        /// <summary>
        /// Initial interpolation index from the settings file; it defaults to 1 when the attribute
        /// is absent.
        /// </summary>
        private int initVal;

        /// <summary>
        /// Set when a cell edit begins and cleared after a successful commit or a scroll-driven
        /// commit; it decides whether Tab, Enter, F2, Escape and Delete act on an open edit.
        /// </summary>
        private bool isCellEdit = false;

        /// <summary>
        /// Cell text captured when an edit begins, written back into the editor when a middle-row X
        /// value or a column 1 value is rejected.
        /// </summary>
        private string preparingCellString = String.Empty;

        /// <summary>
        /// Set by rejectCellInput; callers clear it before CommitEdit and check it afterwards to
        /// learn whether validation rejected the value.
        /// </summary>
        private bool reinput = false;

        // セル編集の確定処理中フラグ
        private bool onDecidingFlg_;

        // 接点出力のCheckBox
        private CheckBox[] outPutCheckBox;

        #region "ウインドウの基本メソッド"

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="win"></param>
        public DataTableWindow(SetFreeCurvePatternDataSet ds, SetFreeCurvePatternWindow win)
        {
            // The data set and owner window are stored before InitializeComponent so that anything
            // the XAML triggers during initialization can already reach them.
            this.ds = ds;
            this.win = win;
            // Named controls such as the grid and the check boxes exist only after this call,
            // which is why all handler wiring happens later in OnInitialized.
            InitializeComponent();
        }
        /// <summary>
        /// ウインドウが初期化されたとき (派生クラスで初期化を行いたいときはこのメソッドをオーバーライドする)
        /// </summary>
        /// <param name="e">イベントデータ</param>
        protected override void OnInitialized(EventArgs e)
        {
            // Replaces the title text read in the field initializer with the window's SoftwareName
            // value.
            COMMON_DIALOGTITLE = this.SoftwareName;

            // 補間、プロファイル関係設定ファイルを読み込む
            if (!getSettingFileData(out candidate, out value, out initVal))
            {

                // 設定ファイルが取得できなかった場合
                MessageBox.Show(LanguageXmlSettings.getValue("commonControlSettingFileError"), COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                // On a settings failure both this window and the owner window are closed and the
                // data set is marked as not having read its table file.
                this.Close();
                win.Close();
                ds.ReadDataTableFile = false;
            }
            else
            {
                //設定ファイルから本data関係を取得できた場合
                foreach (SetFreeCurvePatternDataSet.PatternData pattern in ds.PatternDataList)
                {
                    //候補をセット
                    pattern.InterpolationSelect = new string[2];
                    // Each row receives the same candidate array reference, so all rows share one
                    // set of labels.
                    pattern.InterpolationSelect = candidate;

                    //初期値をセット
                    pattern.InterpolationValue = initVal;

                }
            }

            // The grid is bound and all handlers are wired only after the base initialization has
            // run.
            base.OnInitialized(e);
            // DataGridの設定
            this.parameterSetting_DataGrid.DataContext = this.ds.PatternDataList;
            // SelectionChanged and CellEditEnding are attached here, and SyncDataGrid(int)
            // temporarily detaches and reattaches CellEditEnding.
            this.parameterSetting_DataGrid.SelectionChanged += this.parameterSetting_DataGrid_SelectionChanged;
            this.parameterSetting_DataGrid.CellEditEnding += this.parameterSetting_DataGrid_CellEditEnding;
            // ﾃﾞﾘｹｰﾄﾊﾝﾄﾞﾙ関数の登録
            this.parameterSetting_DataGrid.PreviewKeyDown += this.parameterSetting_DataGrid_PreviewKeyDown;
            // CheckBoxの配列にUI部品を代入
            outPutCheckBox = new CheckBox[8];
            // Element i of the array is check box number i+1; setContactString and
            // getContactString rely on this order to map bits to outputs.
            outPutCheckBox[0] = outPut_1_CheckBox;
            outPutCheckBox[1] = outPut_2_CheckBox;
            outPutCheckBox[2] = outPut_3_CheckBox;
            outPutCheckBox[3] = outPut_4_CheckBox;
            outPutCheckBox[4] = outPut_5_CheckBox;
            outPutCheckBox[5] = outPut_6_CheckBox;
            outPutCheckBox[6] = outPut_7_CheckBox;
            outPutCheckBox[7] = outPut_8_CheckBox;
            // Every box shares one click handler, which rebuilds the whole 8-character contact
            // string for the selected row.
            for (int iPs = 0; iPs < 8; iPs++)
            {
                outPutCheckBox[iPs].Click += outPutCheckBox_Click;
            }
            // 各ハンドル関数の登録
            this.insertRow_Button.Click += insertRow_Button_Click;
            this.deleteRow_Button.Click += deleteRow_Button_Click;
            this.clear_Button.Click += clear_Button_Click;

            this.close_Button.Click += close_Button_Click;

            // Column headers and the title use values from ds, so they are set once the window has
            // loaded rather than during initialization.
            this.Loaded += WindowBase_Loaded;
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Each header is a translated label followed by a unit taken from the data set,
            // separated by one space.
            MasterColumn.Header = LanguageXmlSettings.getValue("dataTableHeaderCorrectRange") + " " + ds.MasterSettingUnit;
            SlaveColumn.Header = LanguageXmlSettings.getValue("dataTableHeaderCorrectValue") + " " + ds.PositionUnit;

            // タイトル名に設定ファイルを付与
            Title = LanguageXmlSettings.getValue("dataTableTitle") + ds.OpenFileNameForTitle;
        }
        #endregion

        #region "ResourceActionの関数定义"
        /// <summary>
        /// Gets Visibilities File Uri.
        /// </summary>
        protected override System.Uri CtrlVisibilityFile
        {
            get
            {
                // Relative URI of the visibility definition that the base class reads for this
                // window.
                return new System.Uri("./Visibilities/SampleVisibilities.xml", System.UriKind.Relative);
            }
        }

        /// <summary>
        /// [Extension]
        ///		ウインドウ毎の拡張設定キーを作成
        /// </summary>
        /// <returns>設定キー</returns>
        protected override string getExtWindowKey()
        {
            // Null means this window adds no per-window extension key.
            return null;
        }

        /// <summary>
        ///	Returns function
        /// </summary>
        /// <returns>function</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        ///	Returns fileType of GUI file
        /// </summary>
        /// <returns>fileType of GUI file</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            // Resource file types: the GUI and VIS files are specific to this table window, and
            // Unknown marks that no STD or DAT file exists.
            return ResourceUtility.FileType.GUI_DataTable;
        }

        /// <summary>
        ///	Returns fileType of STD file
        /// </summary>
        /// <returns>other file is not exist</returns>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        ///	Returns fileType of DAT file
        /// </summary>
        /// <returns>other file is not exist</returns>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        ///	Returns fileType of VIS file
        /// </summary>
        /// <returns>fileType of VIS file</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_DataTable;
        }

        /// <summary>
        /// Overrides it and returns the instance of 'DataTableDataSet'.
        /// </summary>
        /// <returns>Instance of 'DataTableDataSet'</returns>
        protected override DataSet CreateDataSetInstance()
        {
            // The base class receives a new DataTableDataSet, which is a separate object from the
            // pattern data set passed to the constructor.
            return new DataTableDataSet();
        }

        /// <summary>
        /// 画面固有のデータ初期化処理
        /// </summary>
        /// <param name="data">変更されたDataSet</param>
        protected override void InitializeDataSet(DataSet data)
        {
        }

        /// <summary>
        /// 変更された画面共通のDataSetのｵﾌﾞｼﾞｪｸﾄを取得
        /// </summary>
        /// <param name="data">変更されたDataSet</param>
        /// <param name="chgVar">変更されたVariable</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
        }

        /// <summary>
        /// 変更された画面共通の Control のｵﾌﾞｼﾞｪｸﾄを取得
        /// </summary>
        /// <param name="data">変更されたDataSet</param>
        /// <param name="chgCtrl">変更された Control</param>
        protected override void OnControlChanged(DataSet data, System.Windows.Controls.Control chgCtrl)
        {
        }
        #endregion

        #region データグリッド関係

        /// <summary>
        /// 設定画面の検出点数テーブルとの同期を行う
        /// </summary>
        /// <param name="ix">新たに選択状態にする行</param>
        public void SyncDataGrid(int ix)
        {
            // Rebuilds the point graph, selects row ix and redraws before the pending edit is
            // committed.
            win.SetPointGraph();
            parameterSetting_DataGrid.SelectedIndex = ix;
            win.Draw();

            // つながりがあるCell編集イベントを断ち切る（空白セルをダブルクリック時誤書き換え防止）
            this.parameterSetting_DataGrid.CellEditEnding -= this.parameterSetting_DataGrid_CellEditEnding;
            // CellEditEnding is detached around this commit, so the value is committed without
            // being validated and without setting the dirty flags.
            this.parameterSetting_DataGrid.CommitEdit();
            // The selection is reapplied and the items refreshed only when the graph panel is not
            // busy; otherwise the earlier selection stands.
            if (!win.graphPanel.IsBusy)
            {
                parameterSetting_DataGrid.SelectedIndex = ix;
                parameterSetting_DataGrid.Items.Refresh();
            }
            // Reattaching here restores validation for later edits, so the detach and attach must
            // stay paired.
            this.parameterSetting_DataGrid.CellEditEnding += this.parameterSetting_DataGrid_CellEditEnding;
        }

        /// <summary>
        /// 設定画面の検出点数テーブルとの同期を行う
        /// 更新後、更新後のDataGrid位置を保持する
        /// </summary>
        public void SyncDataGrid()
        {
            //データ更新
            this.parameterSetting_DataGrid.DataContext = this.ds.PatternDataList;
            //設定画面分ともどもグラフ再描画
            win.SetPointGraph();
            // Rebinding the DataContext makes the grid show the list after an insert or remove;
            // the selection is left for the caller to set.
            win.Draw();
        }
        #endregion

        #region パラメータ設定

        #region ハンドル関数

        /// <summary>
        /// 選択された行の上に空行を挿入
        /// </summary>
        /// <param name="sender">イベント通知先</param>
        /// <param name="e">イベントデータ</param>
        private void insertRow_Button_Click(object sender, RoutedEventArgs e)
        {
           insertRow();
       }

        /// <summary>
        /// 選択されている行を削除
        /// </summary>
        /// <param name="sender">イベント通知先</param>
        /// <param name="e">イベントデータ</param>
        private void deleteRow_Button_Click(object sender, RoutedEventArgs e)
        {
            deleteRow();
        }

        /// <summary>
        /// 行挿入処理を行う（上部のコントローラボタン、右クリックのコンテキスト両方で使える）
        /// </summary>
        private void insertRow()
        {
            // ファイルに変更がある状態
            ds.IsDirty = true;

            // No selection gives -1, which is treated as row 0 and so ends in the first-row error
            // below.
            int index = parameterSetting_DataGrid.SelectedIndex;
            if (index < 0)
            {
                // データグリッドに何も選択されていない場合は先頭行を対象にする
                index = 0;
            }
            // A new row always goes above the selected one, and nothing may precede the first row,
            // so row 0 cannot be an insert target.
            if (index == 0)
            {
                MessageBox.Show(ERROR_IMPORTROW, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            double midVal;
            // The new X is the midpoint of the rows above and below the gap. For example, if row 1
            // has X 100 and the selected row 2 has X 200, the new row gets X 150 and is inserted
            // at position 2.
            if (!calcMidX(ds.PatternDataList[index - 1].X, ds.PatternDataList[index].X, out midVal))
            {
                MessageBox.Show(ERROR_DELETEROW, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // 選択された行の前に新しい要素を挿入
            SetFreeCurvePatternDataSet.PatternData pattern = new SetFreeCurvePatternDataSet.PatternData(this.ds, midVal, 0d, this.candidate);
            pattern.ContactPoints = "";

            //初期値をセット
            pattern.InterpolationValue = initVal;

            // Rows are added only while the count is below PointDataSize; at the limit the method
            // returns silently, although IsDirty has already been set.
            if (ds.PatternDataList.Count < ds.PointDataSize)
            {
                // データ件数が型の上限未満のときだけ行ｲﾝｻｰﾄ
                ds.PatternDataList.Insert(index, pattern);

                // The list is resynced before the selection moves, so index + 1 points at the row
                // that was selected before the insert and has shifted down by one.
                SyncDataGrid();
                // 選択行を更新
                // 行追加分移動させる
                parameterSetting_DataGrid.SelectedIndex = index + 1;
            }
            else
            {
                return;
            }

            // The new selection is copied to TableIndex for the rest of the code that reads it.
            int area = this.parameterSetting_DataGrid.SelectedIndex;
            this.ds.TableIndex = area;
        }

        /// <summary>
        /// 中間点のX位置を算出する
        /// </summary>
        /// <param name="x1">前パターン</param>
        /// <param name="x2">後パターン</param>
        /// <param name="midX">中間値</param>
        /// <returns>false:算出不可 true:算出可能</returns>
        private bool calcMidX(double x1, double x2, out double midX)
        {
            // midX is assigned even when the method returns false, so the out value always has a
            // defined value.
            midX = 0.5 * (x1 + x2);
            // 前のパターンと後のパターンの差が指令単位の1.8倍未満であれば中間点をつくれない
            if(Math.Abs(x1 - x2 ) < 1.8 * ds.MasterCommandUnit)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 行削除処理を行う（上部のコントローラボタン、右クリックのコンテキスト両方で使える）
        /// </summary>
        private void deleteRow()
        {
            // ファイルに変更がある状態
            ds.IsDirty = true;

            // A missing or out-of-range selection does nothing, although IsDirty has already been
            // set.
            int index = parameterSetting_DataGrid.SelectedIndex;
            if (index < 0 || index >= ds.PatternDataList.Count)
            {
                return;
            }
            // The first and last rows bound the pattern and must always remain, so only rows
            // strictly between them can be removed.
            if (index == 0)
            {
                MessageBox.Show(ERROR_DEL_FIRSTROW, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (index == ds.PatternDataList.Count - 1)
            {
                MessageBox.Show(ERROR_DEL_LASTROW, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return; 
            }
            // 選択されている要素を削除
            ds.PatternDataList.RemoveAt(index);
            // The grid is rebound after RemoveAt, then SyncDataGrid rebinds again and redraws the
            // graph without the removed point.
            parameterSetting_DataGrid.DataContext = this.ds.PatternDataList;

            // After the redraw, the selection moves to the row that preceded the deleted one. For
            // example, deleting row 3 selects row 2.
            SyncDataGrid();
            // 前にある要素を選択状態に
            if (index > 0)
            {
                // 行削除分移動させる
                parameterSetting_DataGrid.SelectedIndex = index - 1;
            }

            int area = this.parameterSetting_DataGrid.SelectedIndex;
            this.ds.TableIndex = area;
        }

        /// <summary>
        /// DataGridの選択が変更されたときの動作
        /// </summary>
        /// <param name="sender">イベント通知先</param>
        /// <param name="e">イベントデータ</param>
        private void parameterSetting_DataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // While a rejected value is being re-entered, the graph is not redrawn with the
            // uncommitted state; the commit still runs.
            if (!reinput)
            {
                RedrawGraph();
            }
            parameterSetting_DataGrid.CommitEdit();
        }

        /// <summary>
        /// Dataグリッドの編集終了のイベント関数
        /// </summary>
        /// <param name="sender">イベント通知先</param>
        /// <param name="e">イベントデータ</param>
        private void parameterSetting_DataGrid_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {

			// The flag stays set while validation runs, including while a modal error box is open,
			// so WindowBase_Deactivated will not start a second commit.
			onDecidingFlg_ = true;

            // 入力した値を取得する
            TextBox editTextBox = e.EditingElement as TextBox;
            // Only text editors are validated; any other editing element ends the edit unchecked.
            if (editTextBox == null)
            {
                onDecidingFlg_ = false;
                return;
            }
           
            String sValue = editTextBox.Text;
            DataGridColumn column = e.Column;
            // Validation rules depend on the row position: index 0, the last index, or a row in
            // between.
            int rowIndex = e.Row.GetIndex();
            bool isInputError = false;

            // DisplayIndex 0 is the X column and 1 is the second value column; other columns get
            // no validation.
            if (column.DisplayIndex == 0)
            {
                double inputValue;
                // The first row's X must parse to exactly 0, and a bad entry is reset to "0".
                if (rowIndex == 0)
                {
                    // 先頭行は0のみ入力可能
                    if (!double.TryParse(sValue, out inputValue))
                    {
                        isInputError = true;
                        rejectCellInput(e, INPUT_ERROR_NOT_INT, "0");
                    }
                    else if (inputValue != 0d)
                    {
                        isInputError = true;
                        rejectCellInput(e, INPUT_ERROR_NOT_EDITABLE_DATA, "0");
                    }
                }
                else if (rowIndex == ds.PatternDataList.Count - 1)
                {
                    // 最終行はマスタ1周期の移動量のみ入力可能
                    if (!double.TryParse(sValue, out inputValue))
                    {
                        isInputError = true;
                        // The last row's X must equal MasterCycleMovingValue, which is also the
                        // text written back on rejection.
                        rejectCellInput(e, INPUT_ERROR_NOT_INT, ds.MasterCycleMovingValue.ToString());
                    }
                    else if (inputValue != ds.MasterCycleMovingValue)
                    {
                        isInputError = true;
                        rejectCellInput(e, INPUT_ERROR_NOT_EDITABLE_DATA, ds.MasterCycleMovingValue.ToString());
                    }
                }
                else
                {
                    // 中間行は範囲内かつ前後の行の間の値のみ入力可能
                    if (!double.TryParse(sValue, out inputValue))
                    {
                        // A middle row's X must lie strictly inside (0, MasterCycleMovingValue)
                        // and strictly between its neighbours. For example, with neighbours at 100
                        // and 200, the value 150 is accepted, while 100 and 200 are rejected with
                        // the out-of-scope message.
                        isInputError = true;
                        rejectCellInput(e, INPUT_ERROR_NOT_INT, preparingCellString);
                    }
                    else if (inputValue <= 0d || inputValue >= ds.MasterCycleMovingValue
                        || ds.PatternDataList[rowIndex - 1].X >= inputValue || ds.PatternDataList[rowIndex + 1].X <= inputValue)
                    {
                        isInputError = true;
                        rejectCellInput(e, INPUT_ERROR_OVERSCOPE, preparingCellString);
                    }
                }
            }
            else if (column.DisplayIndex == 1)
            {
                // 数値以外は入力不可
                double inputValue;
                // Column 1 accepts any value that parses as a double, with no range check.
                if (!double.TryParse(sValue, out inputValue))
                {
                    isInputError = true;
                    rejectCellInput(e, INPUT_ERROR_NOT_INT, preparingCellString);
                }
            }

            // Only an accepted value marks the graph for rebuilding and the file as modified, and
            // ends the edit state.
            if (!isInputError)
            {
                // RedrawGraph checks this flag and rebuilds the point graph once on its next run.
                ds.GraphDataChanged = true;
                ds.IsDirty = true;
                isCellEdit = false;
            }

            // 編集確定処理中フラグを解除
            onDecidingFlg_ = false;
        }

        /// <summary>
        /// 入力エラーを表示し、編集中のセルの値を戻す
        /// </summary>
        /// <param name="e">イベントデータ</param>
        /// <param name="message">エラー文面</param>
        /// <param name="restoreText">戻す値</param>
        private void rejectCellInput(DataGridCellEditEndingEventArgs e, string message, string restoreText)
        {
            // The modal box takes activation from this window while CellEditEnding is still
            // running, which is why onDecidingFlg_ exists.
            MessageBox.Show(message, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            // The captured previous text is written into the editor, so the cell shows the last
            // good value instead of the rejected input.
            e.EditingElement.SetCurrentValue(TextBox.TextProperty, restoreText);
            // The restored text is pushed to the bound row at once, so the data source also holds
            // the previous value.
            e.EditingElement.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Callers such as the Tab and Enter handlers read this flag after CommitEdit to stay
            // on the cell instead of moving on.
            reinput = true;
        }

        /// <summary>
        /// 接点出力のCheckBoxがクリックされたときの動作
        /// </summary>
        /// <param name="sender">イベントの発信者</param>
        /// <param name="e">イベントデータ</param>
        private void outPutCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // 行が選択されていない場合は無視
            int index = this.parameterSetting_DataGrid.SelectedIndex;

            // With no valid selected row, the check box state changes on screen but is stored
            // nowhere.
            if (index < 0 || index >= this.ds.PatternDataList.Count)
            {
                return;
            }

            // 接点文字列を作成して現在行データに設定
            string message = getContactString();
            // The row receives the full 8-character string built from all boxes, not only the box
            // that was clicked.
            this.ds.PatternDataList[index].ContactPoints = message;
        }

        /// <summary>
        /// 接点出力をすべてクリアする
        /// </summary>
        /// <param name="sender">イベント通知先</param>
        /// <param name="e">イベントデータ</param>
        private void clear_Button_Click(object sender, RoutedEventArgs e)
        {
            // ファイルに変更がある状態
            this.ds.IsDirty = true;

            // CheckBoxをすべてOFFにする
            setContactString("");

            // 行が選択されていない場合はデータを更新しない
            int index = this.parameterSetting_DataGrid.SelectedIndex;
            // The boxes are cleared even with no row selected; the row data changes only when a
            // valid row is selected.
            if (index < 0 || index >= this.ds.PatternDataList.Count)
            {
                return;
            }

            // 現在の行データの接点をクリア
            this.ds.PatternDataList[index].ContactPoints = "";
        }

        /// <summary>
        /// Loads a contact string into the eight check boxes. The rightmost character drives output
        /// 1 and the leftmost drives output 8.
        /// </summary>
        private void setContactString(string mark)
        {

            // A blank string means all outputs off; a shorter string is left-padded with zeros to
            // 8 characters.
            if (mark.Trim() == "")
            {
                mark = "00000000";
            }
            else if (mark.Length < 8)
            {
                //8桁に満たない場合は先頭を0で埋める
                for (; mark.Length < 8; mark = "0" + mark) ;
            }

            // index walks the boxes upward while the loop walks the characters downward. For
            // example, "101" becomes "00000101", which checks outputs 1 and 3. Characters past the
            // eighth are never read.
            int index = 0;
            for (int ixkeleri = 7; ixkeleri >= 0; ixkeleri--)
            {
                if (mark.Substring(ixkeleri, 1) == "1")
                {
                    outPutCheckBox[index].IsChecked = true;
                }
                else
                {
                    outPutCheckBox[index].IsChecked = false;
                }
                index++;
            }
        }
        /// <summary>
        /// Builds the inverse of setContactString: box 8 gives the first character and box 1 the
        /// last, so a string round-trips unchanged.
        /// </summary>
        private string getContactString()
        {
            string mark = "";

            // For example, if only outputs 1 and 3 are checked, the result is "00000101".
            for (int i = 7; i >= 0; i--)
            {
                if (this.outPutCheckBox[i].IsChecked.Value)
                {
                    mark += "1";
                }
                else
                {
                    mark += "0";
                }
            }

            return mark;
        }

        /// <summary>
        /// Context menu entries share insertRow and deleteRow with the toolbar buttons, so the same
        /// row rules apply.
        /// </summary>
        private void contextInsert_Click(object sender, RoutedEventArgs e)
        {
            insertRow();
        }

        private void contextDelete_Click(object sender, RoutedEventArgs e)
        {
            deleteRow();
        }

        #endregion

        #region ウインドウクローズ制御systtem

        /// <summary>
        /// The window is hidden rather than closed, so the instance and its state stay available to
        /// be shown again.
        /// </summary>
        private void close_Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// ウィンドウが閉じるとき (派生クラスで終了処理を行いたいときはこのメソッドをオーバーライドする)
        /// </summary>
        /// <param name="e">イベントデータ</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // When the owner window marks that it uses this window, a close request only hides it
            // and is cancelled; otherwise the base closing logic runs.
            if (win.UsingDataWindow)
            {
                // 設定画面から開く場合
                Hide();
                e.Cancel = true;
            }
            else{
                base.OnClosing(e);
            }
        }
        /// <summary>
        /// ウィンドウが閉じられたとき (派生クラスで終了処理を行いたいときはこのメソッドをオーバーライドする)
        /// </summary>
        /// <param name="e">イベントデータ</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        #endregion

        #region 補間に関する設定を読み込む
        /// <summary>
        /// 補間、プロファイルに関する設定を読み込む
        /// </summary>
        /// <returns>true:正常 false:設定ファイル読み込み失敗</returns>
        private bool getSettingFileData(out string[] candidate, out int[] candidate_value, out int initValue)
        {
            // Any element that fails a check clears retCd, and nothing sets it back to true, so
            // one bad element makes the whole read fail.
            bool retCd = true;

            //ControlSettingファイルを取得
            string fileName = this.getSettingsFile();

            //Iniitalize
            candidate = null;
            candidate_value = null;
            // If the file has no matching element, these defaults stay in place, with null arrays
            // and initial index 1, and the method returns true.
            initValue = 1;

            //ControlSettingファイルを取得
            try
            {
                // Any exception while loading or reading the document, including the one thrown
                // for a bad initial index, is caught below and returns false.
                XmlNodeList xmlNodeList = XmlDocuments.GetXmlDocument(fileName).GetElementsByTagName("interpolation_commbobox");

                // Each matching element overwrites the out values, so the last element supplies
                // the final candidates while errors from every element are kept.
                foreach (XmlNode subNode in xmlNodeList)
                {
                    string candidateSet = "";
                    string candidate_valueSet = "";
                    Int32 init_candidate_noSet = 1;

                    //属性から候補、候補値、初期値を取得
                    foreach (XmlAttribute attrNode in subNode.Attributes)
                    {
                        if (attrNode.Name == "candidate")
                        {
                            // Attribute values go through the language translation before they are
                            // parsed or split.
                            candidateSet = LanguageXmlSettings.getTranslatedValue(attrNode);
                        }
                        else if (attrNode.Name == "candidate_value")
                        {
                            candidate_valueSet = LanguageXmlSettings.getTranslatedValue(attrNode);
                        }
                        else if (attrNode.Name == "init_candidate_no")
                        {
                            int initialvalue;
                            if (!Int32.TryParse(LanguageXmlSettings.getTranslatedValue(attrNode), out initialvalue))
                            {
                                // A non-integer initial index aborts the whole read through the
                                // catch block.
                                throw new Exception();
                            }
                            init_candidate_noSet = initialvalue;
                        }
                    }
                    //候補文字列、候補値文字列に空白があったら設定ファイル異常
                    if (string.IsNullOrEmpty(candidateSet) || string.IsNullOrEmpty(candidate_valueSet))
                    {
                        retCd = false;
                    }

                    //candidate
                    if (candidateSet.Length > 0)
                    {
                        // Candidates and their values are '|'-separated lists whose positions
                        // correspond. For example, "a|b|c" with "0|1|2" gives three labels with
                        // values 0, 1 and 2.
                        candidate = candidateSet.Split('|');
                    }
                    else
                    {
                        retCd = false;
                    }

                    //candidate_value
                    if (candidate_valueSet.Length > 0)
                    {
                        // The first entry that does not parse as an integer stops the loop and
                        // fails the read; slots after it stay 0.
                        string[] data = candidate_valueSet.Split('|');
                        candidate_value = new int[data.Length];
                        for (int j = 0; j < data.Length; j++)
                        {
                            int parsedValue;
                            if (!Int32.TryParse(data[j], out parsedValue))
                            {
                                retCd = false;
                                break;
                            }
                            else
                            {
                                candidate_value[j] = parsedValue;
                            }
                        }
                    }
                    else
                    {
                        retCd = false;
                    }

                    //init_candidate_no
                    initValue = init_candidate_noSet;





                    //補間候補要素数と補間候補値要素数の不一致時
                    if (candidate.Length != candidate_value.Length)
                    {
                        // The label list and the value list must have the same number of entries.
                        retCd = false;
                    }

                    //初期値項目が設定候補項目数より大きかったらおかしい
                    if (initValue > candidate.Length - 1)
                    {
                        // The initial index is zero-based, so it must be at most the label count
                        // minus 1. For example, with three labels an index of 3 fails.
                        retCd = false;
                    }

                }
            }
            catch
            {
                //読み込み失敗
                retCd = false;
            }


            // A false result makes OnInitialized report a settings file error and close both
            // windows.
            return retCd;
        }
        #endregion

        #region DataGrid操作コード

        /// <summary>
        /// Custom keyboard navigation for the grid. The key checks run in sequence, and each
        /// handled key sets Handled so the grid's default behaviour does not also run.
        /// </summary>
        private void parameterSetting_DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shiftキー押下時は逆方向に移動
            bool isBackward = (((int)Keyboard.GetKeyStates(Key.LeftShift) & (int)KeyStates.Down)
                    > 0 || ((int)Keyboard.GetKeyStates(Key.RightShift) & (int)KeyStates.Down) > 0);
            // The current cell is captured before any commit, so F2 can restore it afterwards.
            DataGridCellInfo currentCell = this.parameterSetting_DataGrid.CurrentCell;

            //delete
            if (e.Key == Key.Delete && !this.isCellEdit)
            {
                // Delete removes the selected row only when no cell is being edited; during an
                // edit the key goes to the text editor.
                this.contextDelete_Click(sender, null);
            }

            // Tab first commits an open edit. A rejected value keeps focus on the cell and
            // swallows the key; an accepted value moves to the next editable cell, opens it for
            // editing and redraws.
            if (e.Key == Key.Tab) {
                if (this.isCellEdit)
                {
                    // 編集中の値を確定
                    this.reinput = false;
                    // reinput is cleared before the commit so that a true value afterwards can
                    // only come from this commit's rejection.
                    this.parameterSetting_DataGrid.CommitEdit();

                    if (reinput)
                    {
                        e.Handled = true;
                        reinput = false;
                        return;
                    }

                    // 次の編集可能セルへ移動
                    MoveCell(isBackward);
                    // Without an open edit, Tab only moves and opens the next cell; no redraw is
                    // needed because nothing was committed.
                    this.parameterSetting_DataGrid.BeginEdit();

                    e.Handled = true;

                    RedrawGraph();
                }
                else
                {
                    // 次の編集可能セルへ移動
                    MoveCell(isBackward);
                    this.parameterSetting_DataGrid.BeginEdit();

                    e.Handled = true;
                }
            }
            
            // エンターキーが押下で動作する
            if (e.Key == Key.Return)
            {
                // 入力中でエンター
                if (this.isCellEdit)
                {
                    // エンターキーで値を確定
                    this.reinput = false;
                    // Enter follows the same commit, check, move and redraw sequence as Tab.
                    this.parameterSetting_DataGrid.CommitEdit();
                    if (this.reinput)
                    {
                        e.Handled = true;
                        this.reinput = false;
                        return;
                    }

                    // 次の編集可能セルへ移動
                    MoveCell(isBackward);
                    this.parameterSetting_DataGrid.BeginEdit();

                    e.Handled = true;

                    RedrawGraph();
                }
                else
                {
                    // 読み取り専用列は飛ばして進める
                    if (this.parameterSetting_DataGrid.CurrentColumn.IsReadOnly)
                    {
                        // Without an open edit, Enter moves past a read-only current column first,
                        // so BeginEdit opens an editable cell.
                        MoveCell(isBackward);
                    }
                    this.parameterSetting_DataGrid.BeginEdit();

                    e.Handled = true;
                }
            }

            // ファンクションキー２（編集の確定）
            if (e.Key == Key.F2 && this.isCellEdit)
            {
                this.reinput = false;

                // F2 commits without moving. On success, clearing CurrentItem and then setting
                // CurrentCell back to the captured cell keeps the same cell current before the
                // redraw.
                this.parameterSetting_DataGrid.CommitEdit();

                e.Handled = true;

                // 入力が確定した場合は再描画
                if (!this.reinput)
                {
                    this.parameterSetting_DataGrid.CurrentItem = null;
                    this.parameterSetting_DataGrid.CurrentCell = currentCell;
                    RedrawGraph();
                }
            }

            // Escキーでcell編集をキャンセル
            if (e.Key == Key.Escape && this.isCellEdit)
            {
                // Escape discards the pending text. isCellEdit is not reset here.
                this.parameterSetting_DataGrid.CancelEdit();

                e.Handled = true;
            }

        }

        /// <summary>
        /// Cell編集の開始と現在のCell情報保持（Enter時の編集文字列判別用）
        /// cf.https://msdn.microsoft.com/ja-jp/library/system.windows.controls.datagrid.beginningedit(v=vs.110).aspx
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void parameterSetting_DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The current cell decides which row property is remembered as the restore value for a
            // rejected entry.
            DataGridCellInfo cellInfo = parameterSetting_DataGrid.CurrentCell;

            // 列情報取得と何をするか指定
            if (cellInfo.Column == this.SlaveColumn)
            {
                // パターンデータ
                string slavePosition = ((SetFreeCurvePatternDataSet.PatternData)((DataGrid)sender).CurrentItem).SlavePosition;
                ((SetFreeCurvePatternDataSet.PatternData)((DataGrid)sender).CurrentItem).SlavePosition = slavePosition;
                // 現在の値を保持して入力エラー時に参照させる
                this.preparingCellString = slavePosition;
            }
            else if (cellInfo.Column == this.MasterColumn)
            {
                // パターンデータ
                string masterPosition = ((SetFreeCurvePatternDataSet.PatternData)((DataGrid)sender).CurrentItem).MasterPosition;
                // 現在の値を保持して入力エラー時に参照させる
                this.preparingCellString = masterPosition;
            }

            // Opening an editor can scroll the grid, so ScrollChanged is told to ignore that
            // scroll.
            this.DataGridBeginningEdit();

            // 編集中のフラグをON
            this.isCellEdit = true;
        }

        /// <summary>
        /// カレントセルが変更されたときの動作
        /// </summary>
        /// <param name="sender">イベント通知先</param>
        /// <param name="e">イベントデータ</param>
        private void parameterSetting_DataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Moving the current cell commits any open edit, and the graph is redrawn only if that
            // commit was not rejected.
            this.parameterSetting_DataGrid.CommitEdit();
            if (!this.reinput)
            {
                RedrawGraph();
            }
        }

        /// <summary>
        /// DataGridの表示位置が変わった場合にCell編集を中断させる
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">未使用</param>
        private void parameterSetting_DataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scrolls caused by starting an edit are ignored, so the new edit is not immediately
            // committed.
            if (this.IsBeginningEdit)
            {
                e.Handled = true;
                return;
            }

            // The current row is read before any commit, so the same cell can be made current
            // again afterwards.
            DataGridCellInfo cellInfo = this.parameterSetting_DataGrid.CurrentCell;
            SetFreeCurvePatternDataSet.PatternData pattern = cellInfo.Item as SetFreeCurvePatternDataSet.PatternData;


            // as演算子で DataGridCellInfo を  PatternData に代入できないなら処理に移らない
            // スクロールは垂直か水平で移動した場合
            // 値編集フラグが有効でイベント送信先がDataGridの場合
            if (pattern != null && this.IsScrolledVerticalOrHorizontal(e) && this.isCellEdit && this.IsTypeOfDataGrid(e))
            {
                // Scrolling the grid itself during an edit commits the value, ends the edit state
                // and re-selects the same cell, so the editor does not scroll away from its row.
                this.parameterSetting_DataGrid.CommitEdit();

                // カレントの情報を再設定する
                if (pattern != null)
                {
                    this.parameterSetting_DataGrid.CommitEdit();
                    this.parameterSetting_DataGrid.CurrentItem = null;
                    this.isCellEdit = false;
                    this.parameterSetting_DataGrid.CurrentCell = cellInfo;
                }
            }

            // The event is always marked handled, including when nothing was committed.
            e.Handled = true;
        }

        /// <summary>
        /// 編集開始の処理中か（編集開始で起きるスクロールで編集を中断させないため）
        /// </summary>
        private bool IsBeginningEdit { get; set; }

        /// <summary>
        /// 編集開始の処理中にする。編集開始で起きる処理が済んだ後（Background優先度）に解除する。
        /// </summary>
        private void DataGridBeginningEdit()
        {
            // Background priority is lower than input, layout and render, so the flag stays set
            // until the scrolling caused by opening the editor has been processed.
            this.IsBeginningEdit = true;
            // The reset runs once, asynchronously, on this window's dispatcher.
            this.Dispatcher.BeginInvoke((Action)(() => this.IsBeginningEdit = false), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// 垂直か水平に表示位置が移動したか
        /// </summary>
        private bool IsScrolledVerticalOrHorizontal(ScrollChangedEventArgs e)
        {
            // A change in either direction counts; events with both changes at zero, such as
            // size-only changes, are ignored.
            return e.VerticalChange != 0 || e.HorizontalChange != 0;
        }

        /// <summary>
        /// スクロールしたのがDataGrid自体か（セル内のコントロールではないか）
        /// </summary>
        private bool IsTypeOfDataGrid(ScrollChangedEventArgs e)
        {
            // Scroll events that bubble up from a scroller inside a cell are filtered out by
            // checking the source type.
            return e.Source is DataGrid;
        }

        /// <summary>
        /// カレントを次の編集可能セルに移動させる（行末では次の行に移動）
        /// </summary>
        /// <param name="bBackward">true:逆方向に移動</param>
        private void MoveCell(bool bBackward)
        {
            // newIndex stays -1 until an editable column is found; length bounds the column scan.
            int newIndex = -1, length = this.parameterSetting_DataGrid.Columns.Count;
            DataGridColumn currentCol = this.parameterSetting_DataGrid.CurrentColumn;
            if (bBackward)
            {
                // The scan compares DisplayIndex positions with indexes into the Columns
                // collection, so it assumes the two orders match.
                for (int ixColumn = currentCol.DisplayIndex - 1; ixColumn >= 0; ixColumn--)
                {
                    // 編集可能な列を探す
                    if (!this.parameterSetting_DataGrid.Columns[ixColumn].IsReadOnly)
                    {
                        newIndex = ixColumn;
                        break;
                    }
                }

                // 同じ行にない場合は前の行の末尾から探す
                if (newIndex == -1)
                {
                    // On the first row there is no earlier row to wrap to, so the current cell
                    // stays where it is.
                    if (this.parameterSetting_DataGrid.SelectedIndex == 0)
                    {
                        return;
                    }
                    // Wrapping backward picks the rightmost editable column and moves the
                    // selection up one row.
                    for (int displayIndex = length - 1; displayIndex >= 0; displayIndex--)
                    {
                        if (!this.parameterSetting_DataGrid.Columns[displayIndex].IsReadOnly)
                        {
                            newIndex = displayIndex;
                            break;
                        }
                    }
                    if (newIndex == -1)
                    {
                        return;
                    }
                    // The selection changes only after an editable target column has been found.
                    this.parameterSetting_DataGrid.SelectedIndex--;
                }
            }
            else
            {
                // Forward search starts right of the current column. For example, from column 0
                // with column 1 editable, the move stays on the same row.
                for (int ixCol = currentCol.DisplayIndex + 1; ixCol < length; ixCol++)
                {
                    if (!this.parameterSetting_DataGrid.Columns[ixCol].IsReadOnly)
                    {
                        newIndex = ixCol;
                        break;
                    }
                }
                if (newIndex == -1)
                {
                    // On the last row, a forward move past the final editable column does nothing.
                    if (this.parameterSetting_DataGrid.SelectedIndex == this.parameterSetting_DataGrid.Items.Count - 1)
                    {
                        return;
                    }
                    // Wrapping forward picks the leftmost editable column and moves the selection
                    // down one row.
                    for (int ixRow = 0; ixRow < length; ixRow++)
                    {
                        if (!this.parameterSetting_DataGrid.Columns[ixRow].IsReadOnly)
                        {
                            newIndex = ixRow;
                            break;
                        }
                    }
                    if (newIndex == -1)
                    {
                        return;
                    }
                    // With three columns where column 2 is read-only, Tab from column 1 lands on
                    // column 0 of the next row.
                    this.parameterSetting_DataGrid.SelectedIndex++;
                }
            }

            // The cell is built from SelectedItem, so the selection changes above are what carry
            // the move to another row.
            this.parameterSetting_DataGrid.CurrentCell = new DataGridCellInfo(this.parameterSetting_DataGrid.SelectedItem, this.parameterSetting_DataGrid.Columns[newIndex]);
        }

        /// <summary>
        /// 再描画メソッド:グラフデータの更新、選択行の接点表示、グラフの再描画
        /// </summary>
        private void RedrawGraph()
        {
            // The flag set by an accepted cell edit is consumed here, so SetPointGraph runs once
            // per batch of changes.
            if (this.ds.GraphDataChanged)
            {
                this.ds.GraphDataChanged = false;
                this.win.SetPointGraph();
            }

            // TableIndex follows the grid selection, and -1 is stored as-is when nothing is
            // selected.
            int area = this.parameterSetting_DataGrid.SelectedIndex;
            this.ds.TableIndex = area;
            if (area >= 0 && area < this.ds.PatternDataList.Count)
            {
                // The check boxes show the selected row's outputs, or are all cleared when no
                // valid row is selected.
                this.setContactString(this.ds.PatternDataList[area].ContactPoints);
            }
            else
            {
                this.setContactString("");
            }
            // The owner window redraws on every call, whether or not the point graph was rebuilt.
            this.win.Draw();
        }

        #region パラメータ設定_Deactive

        /// <summary>
        /// Leaving the window commits any open edit, unless the deactivation came from the error
        /// box that CellEditEnding itself opened.
        /// </summary>
        private void WindowBase_Deactivated(object sender, EventArgs e)
        {
            if (this.onDecidingFlg_)
            {
                return;
            }

            // When this commit is rejected, the rejection path shows a message and restores the
            // previous value.
            this.parameterSetting_DataGrid.CommitEdit();
        }

        #endregion


        #endregion

        #endregion
    }
}
