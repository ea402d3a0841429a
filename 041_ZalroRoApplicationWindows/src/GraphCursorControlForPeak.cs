/*
 * Ties a cursor-value table in a WPF Grid to the A/B cursor flags of a GraphCursorData. Initialize
 * indexes the grid children into an array by row and column once, and the painting and value
 * methods reach cells only through that array and the data stored with it. The instance given to
 * the constructor is read only by IsSync, which blocks selection changes while both cursors are
 * on. Selection methods update the selected cursor and validity flags, SetColors turns that state
 * into backgrounds and bold text, and SetValues and the min/max methods write text, so Initialize
 * must come first.
 */
namespace ZalroRo.Application.Windows
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using ZalroRo.Application.Data;

    /// <summary>
    /// グラフカーソル画面を操作するクラス
    /// </summary>
    public class GraphCursorControlForPeak
    {
        /// <summary>
        /// カーソル値の表示領域
        /// </summary>
        private System.Windows.UIElement[,] cursorItem;

        /// <summary>
        /// グラフカーソル領域の行数を格納
        /// </summary>
        private int rowCount;

        /// <summary>
        /// 選択されているカーソルの種類を保持
        /// </summary>
        private selectedCursorTypes selectedCursor;

        /// <summary>
        /// カーソル値の表示色
        /// </summary>
        private Brush offColor;

        /// <summary>
        /// カーソル値の表示色
        /// </summary>
        private Brush onColorA;

        /// <summary>
        /// カーソル値の表示色
        /// </summary>
        private Brush onColorB;

        /// <summary>
        /// カーソル値の表示色
        /// </summary>
        private Brush onColorD;

        /// <summary>
        /// グラフカーソルの値
        /// </summary>
        private GraphCursorData cursorData;

        /// <summary>
        /// グラフカーソルGrid領域列の開始位置
        /// </summary>
        private int gridRowStart;

        /// <summary>
        /// グラフカーソルの値
        /// </summary>
        private GraphCursorData ds;

        /// <summary>
        /// 同期設定
        /// </summary>
        private bool isSync;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphCursorControlForPeak"/> class.
        /// </summary>
        /// <param name="ds">グラフカーソルの値</param>
        public GraphCursorControlForPeak(GraphCursorData ds)
        {
            // Only IsSync reads this instance; selection and painting use the object passed later
            // to Initialize.
            this.ds = ds;

            // White marks an inactive cursor, and the three tints mark active A, active B and the
            // difference column when either cursor is on.
            this.offColor = new SolidColorBrush(System.Windows.Media.Colors.White);
            this.onColorA = new SolidColorBrush(System.Windows.Media.Colors.PaleGreen);
            this.onColorB = new SolidColorBrush(System.Windows.Media.Colors.PaleTurquoise);
            this.onColorD = new SolidColorBrush(System.Windows.Media.Colors.LemonChiffon);
        }

        /// <summary>
        /// Gets or sets 同期設定
        /// </summary>
        public bool IsSync
        {
            get
            {
                return this.isSync;
            }

            set
            {
                // Sync is stored as true only when true is asked for, ds is set and both its
                // cursors are valid; in every other case false is stored.
                var temp = false;
                if (this.ds != null)
                {
                    if (value && this.ds.CursorValidA && this.ds.CursorValidB)
                    {
                        temp = true;
                    }
                }

                this.isSync = temp;
            }
        }

        /// <summary>
        /// Gets or sets 選択されているカーソルの種類
        /// </summary>
        public selectedCursorTypes SelectedCursor
        {
            get { return this.selectedCursor; }
            set { this.selectedCursor = value; }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="cursorGrid">グラフカーソルGrid</param>
        /// <param name="cursorData">グラフカーソルの値</param>
        /// <param name="gridRowStart">グラフカーソルGrid領域列の開始位置</param>
        public void Initialize(Grid cursorGrid, GraphCursorData cursorData, int gridRowStart)
        {
            this.gridRowStart = gridRowStart;

            this.cursorData = cursorData;
            this.rowCount = cursorGrid.RowDefinitions.Count;
            // The array drops grid rows before gridRowStart and grid column 0. Example: 12 grid
            // rows, 6 columns and gridRowStart 3 give a 9 by 5 array, with columns 3 and 4 used
            // for the minimum and maximum.
            this.cursorItem = new UIElement[this.rowCount - this.gridRowStart, cursorGrid.ColumnDefinitions.Count - 1];

            foreach (UIElement child in cursorGrid.Children)
            {
                // Children in rows above gridRowStart produce a negative index and throw
                // IndexOutOfRangeException; a cell holding two children keeps the later one.
                int row = Grid.GetRow(child);
                int column = Grid.GetColumn(child);
                // Elements in grid column 0 are not indexed and are never touched again.
                if (column > 0)
                {
                    this.cursorItem[row - this.gridRowStart, (column - 1)] = child;
                }
            }
        }

        /// <summary>
        /// Aカーソルの選択時
        /// </summary>
        public void SelectionChangeA()
        {
            // No change is made to A while synced, so both cursors stay on.
            if (this.IsSync)
            {
                return;
            }

            // A click on the selected, valid A turns it off and falls back to B if B is valid,
            // otherwise to no selection.
            if (this.selectedCursor == selectedCursorTypes.selectedCursorA && this.cursorData.CursorValidA)
            {
                this.cursorData.CursorValidA = false;
                if (this.cursorData.CursorValidB)
                {
                    this.selectedCursor = selectedCursorTypes.selectedCursorB;
                }
                else
                {
                    this.selectedCursor = selectedCursorTypes.selectedCursorNone;
                }
            }
            else if (!this.cursorData.CursorValidA)
            {
                // An invalid A becomes valid and selected in one click; without a SetColors call
                // here, the caller repaints.
                this.selectedCursor = selectedCursorTypes.selectedCursorA;
                this.cursorData.CursorValidA = true;
            }
            else
            {
                // A is valid but not selected: the selection moves to A and the repaint is done
                // here since no flag changes.
                if (this.selectedCursor != selectedCursorTypes.selectedCursorA)
                {
                    this.selectedCursor = selectedCursorTypes.selectedCursorA;
                    this.SetColors();
                }
            }
        }

        /// <summary>
        /// Forces A to be selected and writes both flags from the arguments, by default A on and B
        /// off, without checking sync or repainting.
        /// </summary>
        public void SelectSingleAB(bool cursorA = true, bool cursorB = false)
        {
            this.selectedCursor = selectedCursorTypes.selectedCursorA;
            this.cursorData.CursorValidA = cursorA;
            this.cursorData.CursorValidB = cursorB;
        }
        /// <summary>
        /// Bカーソルの選択時
        /// </summary>
        public void SelectionChangeB()
        {
            // No change is made to B while synced.
            if (this.IsSync)
            {
                return;
            }

            // The selected, valid B is turned off; the selection goes to A when A is valid,
            // otherwise to none.
            if (this.selectedCursor == selectedCursorTypes.selectedCursorB && this.cursorData.CursorValidB)
            {
                if (this.cursorData.CursorValidA)
                {
                    this.selectedCursor = selectedCursorTypes.selectedCursorA;
                }
                else
                {
                    this.selectedCursor = selectedCursorTypes.selectedCursorNone;
                }

                this.cursorData.CursorValidB = false;
            }
            else if (!this.cursorData.CursorValidB)
            {
                // An invalid B is switched on and selected in one click, with repainting left to
                // the caller.
                this.selectedCursor = selectedCursorTypes.selectedCursorB;
                this.cursorData.CursorValidB = true;
            }
            else
            {
                // B is valid but A was selected, so only the selection moves and the cells are
                // repainted here.
                if (this.selectedCursor != selectedCursorTypes.selectedCursorB)
                {
                    this.selectedCursor = selectedCursorTypes.selectedCursorB;
                    this.SetColors();
                }
            }
        }

        /// <summary>
        /// カーソル値の表示色をセット
        /// </summary>
        public void SetColors()
        {
            // Only the selected cursor's column is drawn bold; with no selection, A and B are both
            // normal weight.
            FontWeight boldFontA = FontWeights.Normal;
            if (this.selectedCursor == selectedCursorTypes.selectedCursorA)
            {
                boldFontA = FontWeights.Bold;
            }

            FontWeight boldFontB = FontWeights.Normal;
            if (this.selectedCursor == selectedCursorTypes.selectedCursorB)
            {
                boldFontB = FontWeights.Bold;
            }

            // Colors depend on validity alone. Example: both valid gives green A, turquoise B and
            // yellow difference; only B valid gives white A, turquoise B and yellow difference.
            Brush newColorA = this.offColor;
            if (this.cursorData.CursorValidA)
            {
                newColorA = this.onColorA;
            }

            Brush newColorB = this.offColor;
            if (this.cursorData.CursorValidB)
            {
                newColorB = this.onColorB;
            }

            Brush newColorD = this.offColor;
            if (this.cursorData.CursorValidA || this.cursorData.CursorValidB)
            {
                newColorD = this.onColorD;
            }

            // All array rows are painted, starting at row 0, while columns 3 and 4 are not.
            for (int i = 0; i < this.cursorItem.GetLength(0); i++)
            {
                this.setBackground(this.cursorItem[i, 0], newColorA);
                this.setFontWeight(this.cursorItem[i, 0], boldFontA);

                this.setBackground(this.cursorItem[i, 1], newColorB);
                this.setFontWeight(this.cursorItem[i, 1], boldFontB);

                this.setBackground(this.cursorItem[i, 2], newColorD);
            }
        }

        /// <summary>
        /// カーソル値を表示
        /// </summary>
        public void SetValues()
        {
            // Each list supplies one column: A values, B values and their difference.
            List<string> values1 = this.cursorData.CursorA();
            List<string> values2 = this.cursorData.CursorB();
            List<string> values3 = this.cursorData.CursorDifference();
            // List index i goes to array row i+1, skipping row 0, so with 9 array rows values 0 to
            // 7 are written to rows 1 to 8; shorter lists throw ArgumentOutOfRangeException, and a
            // non-Label cell throws InvalidCastException.
            for (int i = 0; i < this.cursorItem.GetLength(0) - 1; i++)
            {
                ((Label) this.cursorItem[i + 1, 0]).Content = values1[i];
                ((Label) this.cursorItem[i + 1, 1]).Content = values2[i];
                ((Label) this.cursorItem[i + 1, 2]).Content = values3[i];
            }
        }

        /// <summary>
        /// 最大値、最少値を非表示化
        /// </summary>
        /// <param name="index">開始位置</param>
        public void InitMinMaxValues(int index)
        {
            ((Label) this.cursorItem[index + 2, 3]).Content = "-";
            ((Label) this.cursorItem[index + 2, 4]).Content = "-";
        }

        /// <summary>
        /// 最大値、最少値を表示
        /// </summary>
        /// <param name="index">開始位置</param>
        /// <param name="min">最少値</param>
        /// <param name="max">最大値</param>
        public void SetMinMaxValues(int index, double min, double max)
        {
            ((Label) this.cursorItem[index + 2, 3]).Content = min.ToString(this.cursorData.CursorFormats[index + 1]);
            ((Label) this.cursorItem[index + 2, 4]).Content = max.ToString(this.cursorData.CursorFormats[index + 1]);
        }

        /// <summary>
        /// カーソル値の背景色の変更
        /// </summary>
        /// <param name="obj">対象オブジェクト</param>
        /// <param name="newColor">新しい背景色</param>
        private void setBackground(UIElement obj, Brush newColor)
        {
            // Only the exact names Label and Button match, so other element types, including
            // subclasses with other names, keep their background; a null cell throws at GetType.
            switch (obj.GetType().Name)
            {
                case "Label":
                    (obj as Label).Background = newColor;

                    break;
                case "Button":
                    (obj as Button).Background = newColor;
                    break;
            }
        }

        /// <summary>
        /// カーソル値のフォント変更
        /// </summary>
        /// <param name="obj">対象オブジェクト</param>
        /// <param name="fontWeight">新しいフォント</param>
        private void setFontWeight(UIElement obj, FontWeight fontWeight)
        {
            // The same exact-name rule as setBackground decides which cells get the new weight.
            switch (obj.GetType().Name)
            {
                case "Label":
                    (obj as Label).FontWeight = fontWeight;
                    break;
                case "Button":
                    (obj as Button).FontWeight = fontWeight;
                    break;
            }
        }

        /// <summary>
        /// A valid Cursor.
        /// </summary>
        /// <returns>true:有効</returns>
        public bool GetValidCursorA()
        {
            // Reads the data passed to Initialize, which may not be the instance IsSync checks.
            return this.cursorData.CursorValidA;
        }

        /// <summary>
        /// B valid Cursor.
        /// </summary>
        /// <returns>true:有効</returns>
        public bool GetValidCursorB()
        {
            // Also reads the Initialize data, so it is only meaningful after Initialize has run.
            return this.cursorData.CursorValidB;
        }
    }
}
