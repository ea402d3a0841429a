/*
 * Gives window view models a shared base that delegates work to one CommonMethods instance and
 * adds a few dialog-based checks, alongside an application exception type that carries a
 * language-file key. The ModelBase constructor creates the helper, then asks the virtual get*
 * hooks which function and file types to use and passes each answer into the helper, so later
 * calls such as the visibility-file check and the settings-file lookup depend on those values.
 * Subclasses steer this by overriding the hooks, and they can change the function or product
 * classification later through the protected setters. ZalroRoException stores its key as the
 * exception Message and exposes it as MessageKey. Its non-default constructors never leave Args
 * null, and the string-only ones set the type to Error. ButtonType stays at the enum default OK
 * unless the constructor taking a button type is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.ViewModel;

using ZalroRo.Application.Usb;

using ResourceUtil = ZalroRo.Application.Windows.ResourceUtility;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// ウインドウビューモデルクラス
    /// </summary>
    public abstract class ModelBase : NotificationObject
    {
        /// <summary>
        /// 共通メソッド
        /// </summary>
        private CommonMethods cm;

        /// <summary>
        /// ソフトウェア名
        /// </summary>
        public string SoftwareName { set; get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ModelBase()
        {
            //メソッド共通化変数初期化
            cm = new CommonMethods();

            //FunctionNameの選択
            cm.SetFunction(getFunction());
            // These hooks are virtual calls made from the base constructor, so an override runs
            // before the derived constructor body and must not depend on state set there; each one
            // returns Unknown unless a subclass overrides it.
            cm.SetFileTypeDAT(getFileTypeDAT());
            cm.SetFileTypeGUI(getFileTypeGUI());
            cm.SetFileTypeSTD(getFileTypeSTD());
            cm.SetFileTypeVIS(getFileTypeVIS());

            // The software name is read from the language settings once, at construction; the
            // public setter lets callers replace it afterwards.
            SoftwareName = Xml.LanguageXmlSettings.getValue("softwereName");
        }

        /// <summary>
        /// VISファイルの存在をチェックする
        /// </summary>
        /// <returns> VIS ファイルの存在をチェックし、戻り値を返す</returns>
        private bool CheckVisibilityFileExistence()
        {
            // Private forwarder whose only caller here is CheckVisibilityAndLanguageFile, which
            // adds the user-facing error message.
            return cm.CheckVisibilityFileExistence();
        }

        #region GetWindowByType
        /// <summary>
        /// 指定クラスのウィンドウを取得するメソッド
        /// </summary>
        /// <param name="type">ウィンドウのクラス</param>
        protected WindowBase GetWindowByType(Type type)
        {
            // The lookup itself happens in the shared helper; this protected wrapper only exposes
            // it to derived view models.
            return cm.GetWindowByType(type);
        }

        /// <summary>
        /// 指定クラスのウィンドウを取得するメソッド
        /// </summary>
        /// <param name="type">ウィンドウのクラス</param>
        /// <param name="offWin">対象外のウィンドウ</param>
        protected WindowBase GetWindowByType(Type type, Window offWin)
        {
            // This overload passes a window to leave out of the search, so a window can look for
            // another instance of its own type without matching itself.
            return cm.GetWindowByType(type, offWin);
        }
        #endregion

        /// <summary>
        /// 指定された名前の要素を返す
        /// </summary>
        /// <param name="ctrl">親の要素</param>
        /// <param name="name">要素名</param>
        protected FrameworkElement GetFwElementByName(FrameworkElement ctrl, string name)
        {
            // Forwards the parent element and name unchanged, so the search rules are whatever the
            // helper implements.
            return cm.GetFwElementByName(ctrl, name);
        }

        /// <summary>
        /// 可視性ファイルのURIを返す
        /// </summary>
        /// <returns>ファイルのURI</returns>
        public Uri getVisibilityFile()
        {
            // The returned URI depends on the function and file types given to the helper in the
            // constructor or through the setters.
            return cm.getVisibilityFile();
        }

        /// <summary>
        /// 設定値ファイルを返す
        /// </summary>
        /// <returns>ファイル</returns>
        protected string getSettingsFile()
        {
            // Like the visibility file, the settings file comes from the helper state configured
            // by the constructor hooks.
            return cm.getSettingsFile();
        }

        /// <summary>
        /// FunctionNameの選択
        /// </summary>
        /// <returns>ResourceUtil.Function</returns>
        protected virtual ResourceUtil.Function getFunction()
        {
            // Default for view models that do not choose a function; override to return a specific
            // one.
            return ResourceUtil.Function.Unknown;
        }

        /// <summary>
        /// FileTypeGUIの選択
        /// </summary>
        /// <returns>ResourceUtil.FileType</returns>
        protected virtual ResourceUtil.FileType getFileTypeGUI()
        {
            // Each file-type hook below follows the same pattern: Unknown unless a subclass
            // overrides it.
            return ResourceUtil.FileType.Unknown;
        }

        /// <summary>
        /// FileTypeSTDの選択
        /// </summary>
        /// <returns>ResourceUtil.FileType</returns>
        protected virtual ResourceUtil.FileType getFileTypeSTD()
        {
            return ResourceUtil.FileType.Unknown;
        }

        /// <summary>
        /// FileTypeDATの選択
        /// </summary>
        /// <returns>ResourceUtil.FileType</returns>
        protected virtual ResourceUtil.FileType getFileTypeDAT()
        {
            return ResourceUtil.FileType.Unknown;
        }

        /// <summary>
        /// FileTypeVISの選択
        /// </summary>
        /// <returns>ResourceUtil.FileType</returns>
        protected virtual ResourceUtil.FileType getFileTypeVIS()
        {
            return ResourceUtil.FileType.Unknown;
        }

        /// <summary>
        /// 製品形式変数の設定
        /// </summary>
        /// <param name="value">製品形式</param>
        public void SetFileTypeMotorClassification(string value)
        {
            // Public entry point for setting the product classification on the helper;
            // SetClassification below makes the same call for derived classes.
            cm.SetFileTypeMotorClassification(value);
        }

        /// <summary>
        /// コントロールのメッセージ内の「"」を除去する
        /// </summary>
        /// <param name="ctrl">コントロール</param>
        public static void UnQuoteControlHeader(FrameworkElement ctrl)
        {
            // Static, so it can be used without a view model instance; it only forwards the
            // control to the helper.
            CommonMethods.UnQuoteControlHeader(ctrl);
        }

        /// <summary>
        /// Static forwarder that builds the "already open" message for the given window type
        /// through the helper.
        /// </summary>
        public static string GetMessageAlreadyOpend(Type windowType)
        {
            return CommonMethods.GetMessageAlreadyOpend(windowType);
        }

        /// <summary>
        /// ユーザが終了ボタンをクリックしたとき、確認メッセージの表示が必要な画面の処理
        /// を行う場合はオーバーライド
        /// </summary>
        public virtual bool ForcedQuit()
        {
            // The base returns true unconditionally; screens that must ask the user to confirm
            // before quitting override this.
            return true;
        }

        /// <summary>
        /// キーコードを文字に変換
        /// </summary>
        /// <param name="key">キーコード</param>
        /// <returns>変換した文字</returns>
        protected char KeyToChar(Key key)
        {
            // Uses the instance helper rather than a static call, unlike the combo box and header
            // utilities.
            return cm.KeyToChar(key);
        }

        /// <summary>
        /// コンボボックスで選択しているIndexが0より大きいか
        /// </summary>
        /// <param name="cmb">コンボボックス</param>
        /// <param name="index">選択してるIndex</param>
        /// <returns>大きいかどうか</returns>
        public static bool CheckComboBoxIndex(ComboBox cmb, int index)
        {
            // Static forwarder; the comparison of the selected index is done entirely in the
            // helper.
            return CommonMethods.CheckComboBoxIndex(cmb, index);
        }

        /// <summary>
        /// VISファイルの存在をチェックする
        /// </summary>
        /// <returns>リターン値</returns>
        public bool CheckVisibilityAndLanguageFile()
        {
            // VISファイルの存在をチェック
            if (!CheckVisibilityFileExistence())
            {
                // The URI is appended on a new line inside parentheses; if getVisibilityFile
                // returns null, the ?. makes the text empty, so the message ends with "()".
                MessageBox.Show(cm.MESSAGE_VISIBILITY_SETTING_ERROR + "\r\n(" + getVisibilityFile()?.ToString() + ")");
                // Returning false after the message box lets the caller stop opening the screen
                // when the visibility file is missing.
                return false;
            }

            // The name mentions a language file, but only the visibility file is checked here.
            return true;
        }

        /// <summary>
        /// 機能制限がかかっていた場合にメッセージを出力
        /// </summary>
        /// <param name="usb">USB通信クラス</param>
        /// <param name="title">メッセージのタイトル</param>
        /// <returns>機能制限がかかっている場合にはfalseを返す</returns>
        protected bool CheckFunctionRestrictionVPH(Usb.Usb usb, string title)
        {
            // Starts as true, so the method reports no restriction unless the USB query says
            // otherwise.
            bool ret = true;
            // Filled by the out parameter below; it is only read when the query returns true.
            Usb.Usb.NetworkModes functionRestrictionVPH;
            // A true result means a restriction is active, and the out value tells which kind.
            if (usb.IsFunctionRestrictionVPH(out functionRestrictionVPH))
            {
                // If the mode matches neither branch below, the message stays empty and an empty
                // message box is still shown.
                string message = "";
                // ExceptCommunication selects the device-function restriction text.
                if (Usb.Usb.NetworkModes.ExceptCommunication == functionRestrictionVPH)
                {
                    message = Xml.LanguageXmlSettings.getValue("commonDeviceFunctionRestrictionMessage");
                }
                else if (Usb.Usb.NetworkModes.Communication == functionRestrictionVPH)
                {
                    // Communication selects the communication restriction text.
                    message = Xml.LanguageXmlSettings.getValue("commonCommunicationFunctionRestrictionMessage");
                }
                // Shows the message with the caller's title, an OK button and the Hand icon.
                MessageBox.Show(message, title,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                // Any active restriction makes the method return false, whichever message was
                // chosen.
                ret = false;
            }
            // Callers continue the operation only when this is true.
            return ret;
        }

        /// <summary>
        /// FunctionNameの設定
        /// </summary>
        /// <param name="value">ResourceUtil.Function</param>
        protected void SetFunction(ResourceUtil.Function value)
        {
            // Lets a subclass change the function after construction; it overwrites the value
            // taken from getFunction in the constructor.
            cm.SetFunction(value);
        }

        /// <summary>
        /// 製品形式の設定
        /// </summary>
        /// <param name="motorClassification">製品形式</param>
        protected void SetClassification(string motorClassification)
        {
            // Same helper call as SetFileTypeMotorClassification, exposed as protected under a
            // different name.
            cm.SetFileTypeMotorClassification(motorClassification);
        }
    }

    /// <summary>
    /// データ編集ソフト 独自例外 クラス
    /// </summary>
    internal class ZalroRoException : ApplicationException
    {
        ///<summary>ボタンタイプ</summary>
        public enum ButtonTypes
        {
            ///<summary>「OK」ボタンを表示する</summary>
            OK = 0,
            ///<summary>「OK」「キャンセル」ボタンを表示する</summary>
            OKCancel = 1,
            ///<summary>「はい」「いいえ」「キャンセル」ボタンを表示する</summary>
            YesNoCancel = 3,
            ///<summary>「はい」 「いいえ」ボタンを表示する</summary>
            YesNo = 4
        }

        ///<summary>エラータイプ</summary>
        public enum ExceptionType
        {
            ///<summary>Error</summary>
            Error,
            ///<summary>Warning</summary>
            Warning,
            ///<summary>Information</summary>
            Information
        }

        /// <summary>
        /// メッセージ出力する時の引数
        /// </summary>
        public object[] Args { get; private set; }

        /// <summary>
        /// Error Warning Infomation
        /// </summary>
        public ExceptionType ExType { get; private set; }

        /// <summary>
        /// ButtonType
        /// </summary>
        public ButtonTypes ButtonType { get; private set; }

        /// <summary>
        /// メッセージ変数パス（言語ファイルのキー）
        /// </summary>
        public string MessageKey { get { return Message; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZalroRoException() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="exType">エラータイプ</param>
        /// <param name="exPath">メッセージ変数パス</param>
        /// <param name="args">可変文字列（文字列変換）</param>
        public ZalroRoException(ExceptionType exType, string exPath,
            params object[] args)
            : base(exPath)
        {
            // Args
            Args = args ?? new object[] { };

            // 型
            ExType = exType;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="exType">エラータイプ</param>
        /// <param name="exPath">メッセージ変数パス</param>
        /// <param name="bType">ボタンタイプ</param>
        /// <param name="args">可変文字列（文字列変換）</param>
        public ZalroRoException(ExceptionType exType, string exPath, ButtonTypes bType,
            params object[] args)
            : base(exPath)
        {
            // Args
            Args = args ?? new object[] { };

            // 型
            ExType = exType;

            // ボタンタイプ
            ButtonType = bType;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="exType">エラータイプ</param>
        /// <param name="exPath">メッセージ変数パス</param>
        public ZalroRoException(ExceptionType exType, string exPath)
            : base(exPath)
        {
            // Args
            Args = new object[] { };

            // 型
            ExType = exType;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="exPath">メッセージ変数パス</param>
        /// <param name="args">可変文字列（文字列変換）</param>
        public ZalroRoException(string exPath, params object[] args) : base(exPath)
        {
            // Args
            Args = args ?? new object[] { };

            // 型
            ExType = ExceptionType.Error;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="exPath">メッセージ変数パス</param>
        public ZalroRoException(string exPath) : base(exPath)
        {
            // Args
            Args = new object[] { };

            // 型
            ExType = ExceptionType.Error;
        }
    }
}
