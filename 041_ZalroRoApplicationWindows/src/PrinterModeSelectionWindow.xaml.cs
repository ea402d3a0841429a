/*
 * A modal dialog where the user picks between printing the whole area or only the displayed range.
 * The caller sets the two radio-button captions before showing it and reads their checked states
 * after it closes. The OK and Cancel handlers set DialogResult, which closes the window and
 * becomes the return value of ShowDialog. The remaining overrides give the base window its data
 * set, extension-character key, visibility file and Function.xml categories.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ZalroRo.Common.Controls;
using ZalroRo.Common.Data;

using ZalroRo.Application.Data;
using ZalroRo.Application.Controls;

using ZalroRo.Application.Xml;
using ZalroRo.Common.Windows;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Documents;


namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// プリンタ出力モード選択ウィンドウ
    /// </summary>
    public partial class PrinterModeSelectionWindow : WindowBase
    {
        /// <summary>
        /// 全体用Displayリストを取得する
        /// </summary>
        private List<UserControl> displaysAllArea = new List<UserControl>();

        /// <summary>
        /// 選択範囲用Displayリストを取得する
        /// </summary>
        private List<UserControl> displaysSelectedArea = new List<UserControl>();

        /// <summary>
        /// 全体用印刷ページ(UserControl) のリストを取得する
        /// </summary>
        private List<UserControl> printPagesAllArea = new List<UserControl>();

        /// <summary>
        /// 選択範囲用印刷ページ(UserControl) のリストを取得する
        /// </summary>
        private List<UserControl> printPagesSelectedArea = new List<UserControl>();

        /// <summary>
        /// CTOR処理
        /// </summary>
        public PrinterModeSelectionWindow()
        {
            // Builds the XAML-defined controls, including radioButtonAllArea and
            // radioButtonSelectArea, so the caption setters and state getters can only be used
            // after construction.
            this.InitializeComponent();
        }

        #region ウィンドウ指定クラスメンバ

        /// <summary>
        /// OKボタンをクリックしたとき
        /// </summary>
        /// <param name="sender">イベントの発生元</param>
        /// <param name="e">イベントの引数</param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // OKならダイアログの結果はOK
            DialogResult = true;
        }

        /// <summary>
        /// Cancelボタンをクリックしたとき
        /// </summary>
        /// <param name="sender">イベントの発生元</param>
        /// <param name="e">イベントの引数</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // キャンセルならば終了
            DialogResult = false;
        }

        /// <summary>
        /// ラジオボタン「全体印刷」の状態取得
        /// </summary>
        /// <returns>チェック状態</returns>
        public bool RadioButtonAllAreaIsChecked()
        {
            // IsChecked is a nullable bool, and Value throws InvalidOperationException when it is
            // null, which happens for a three-state button left indeterminate. The state can still
            // be read after the dialog has closed, so callers check it once ShowDialog returns
            // true.
            return this.radioButtonAllArea.IsChecked.Value;
        }

        /// <summary>
        /// ラジオボタン「表示範囲分印刷」の状態取得
        /// </summary>
        /// <returns>チェック状態</returns>
        public bool RadioButtonSelectAreaIsChecked()
        {
            // Read in the same way as the whole-area button. Because this method and the previous
            // one each return a separate flag, the caller decides which one wins if both are true.
            return this.radioButtonSelectArea.IsChecked.Value;
        }

        /// <summary>
        /// ラジオボタン「全体印刷」の表示ラベル文字列の設定
        /// </summary>
        /// <param name="caption">ラベル文字列</param>
        public void SetRadioButtonAllAreaCaption(string caption)
        {
            // Content takes any object, and a string is shown as the button's label. Call this
            // before the dialog is shown so the user sees the caption when the window opens.
            this.radioButtonAllArea.Content = caption;
        }

        /// <summary>
        /// ラジオボタン「表示範囲分印刷」の表示ラベル文字列の設定
        /// </summary>
        /// <param name="caption">ラベル文字列</param>
        public void SetRadioButtonSelectAreaCaption(string caption)
        {
            // Same as the whole-area caption setter, but for the displayed-range option, for
            // example a caption such as "Print visible range" passed in by the caller.
            this.radioButtonSelectArea.Content = caption;
        }

        #endregion

        #region ウィンドウ指定メンバメソッド

        /// <summary>
        /// DataSetオブジェクトを生成して返します。
        /// </summary>
        /// <returns>DataSetオブジェクトを返します</returns>
        protected override DataSet CreateDataSetInstance()
        {
            // Returns a fresh instance on every call, so the base window's data is never shared
            // with another window.
            return new PrinterModeSelectionDataSet();
        }

        /// <summary>
        /// DataSetの初期化を行います。
        /// </summary>
        /// <param name="data">DataSetオブジェクト</param>
        protected override void InitializeDataSet(DataSet data)
        {
        }

        /// <summary>
        /// データ変更時に発生するイベントハンドラ(運用で使用しない変更通知名を除外する)
        /// </summary>
        /// <param name="data">DataSetインスタンスオブジェクト</param>
        /// <param name="chgVar">変更された変数名</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
        }

        /// <summary>
        /// コントロール変更通知ハンドラ(運用で使用しない変更通知名を除外する)
        /// </summary>
        /// <param name="data">DataSetインスタンスオブジェクト</param>
        /// <param name="chgCtrl">変更されたControlオブジェクト</param>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {
        }

        /// <summary>
        /// 拡張文字のリソースキー名を返却します。
        /// </summary>
        /// <returns>拡張文字キー名</returns>
        protected override string getExtWindowKey()
        {
            // Key the base window uses to look up extension-character resources for this dialog.
            return "extCharForPrinterModeSelection";
        }

        /// <summary>
        /// 可視制御ファイル名を取得する
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            get
            {
                // A relative URI that is rebuilt on every read of this property.
                return new Uri("./Visibilities/PrinterModeSelectionWindowVisibilities.xml", UriKind.Relative);
            }
        }

        /// <summary>
        /// Function.xmlの機能名を返す
        /// </summary>
        /// <returns>Function.xmlの機能名</returns>
        protected override ResourceUtility.Function getFunction()
        {
            // ALL selects the Function.xml entry shared by every function, rather than one tied to
            // a specific screen.
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// Function.xmlのGUI種別を返す
        /// </summary>
        /// <returns>Function.xmlのGUI種別</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            // GUI_Print pairs with VIS_Print below, so both the GUI and the visibility lookups use
            // the print category.
            return ResourceUtility.FileType.GUI_Print;
        }

        /// <summary>
        /// Function.xmlのVISCTRL種別を返す
        /// </summary>
        /// <returns>Function.xmlのVISCTRL種別</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // Visibility-control category that matches the visibility file named above.
            return ResourceUtility.FileType.VIS_Print;
        }
        #endregion
    }
}
