/*
 * Backs a menu dialog that opens a parameter, program or indirect-data editor, chosen by
 * StartMode. It offers three ways to open the editor: new from defaults, from a file the user
 * picks, or read from the device. Each command branches on StartMode and raises the close request
 * for this menu only when the editor is shown; failures leave the menu open for another choice.
 * OnInitialize must run before the commands because it sets the group-box header and caches the
 * region flag passed to parameter editors. The interaction-request fields are created lazily by
 * their public getters, which the view reads when it binds.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using System;
using System.Windows;
using ZalroRo.Application.Windows.Model;
using System.ComponentModel;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Application.Windows.ViewModel
{
    public class SelectMenuViewModel : ViewModelBase
    {
        #region 列挙定義

        /// <summary>
        /// OnInitialize converts this enum to SelectMenuModel.START_MODE by numeric cast, so
        /// members match by position. Adding or reordering members here without the same change in
        /// the model would select the wrong header.
        /// </summary>
        public enum START_MODE
        {
            // 記述定義順厳守
            /// <summary>
            /// パラメータ編集モードを表す
            /// </summary>
            PARAMETER_EDIT_MODE,
            /// <summary>
            /// プログラム編集モードを表す
            /// </summary>
            PROGRAM_EDIT_MODE,
            /// <summary>
            /// 間接データ編集モードを表す
            /// </summary>
            INDIRECT_EDIT_MODE,
        }

        #endregion

        #region メッセージ

        /// <summary>
        /// Fail Read File
        /// </summary>
        private readonly string MESSAGE_READ_ERROR_XML =
            LanguageXmlSettings.getValue("commonDialogErrorReadXml");

        /// <summary>
        /// Not Exists Help File
        /// </summary>
        private readonly string NOT_EXISTS_HELP_FILE_MESSAGE =
            LanguageXmlSettings.getValue("commonDialogNotExistsHelpFileMessage");

        #endregion

        #region 起動モード定義

        /// <summary>
        /// 編集モード
        /// </summary>
        public START_MODE StartMode { get; set; }

        #endregion

        #region フィールド

        /// <summary>
        /// 新規作成コマンド
        /// </summary>
        DelegateCommand openNewCreateCommand_;

        /// <summary>
        /// ファイル読込コマンド
        /// </summary>
        DelegateCommand openFileCommand_;

        /// <summary>
        /// デバイス値読込コマンド
        /// </summary>
        DelegateCommand readFromDeviceValueCommand_;

        /// <summary>
        /// 以前のアプリケーションで設定した内容と異なっているので反映しますか？ 要求
        /// </summary>
        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;

        /// <summary>
        /// ウィンドウ終了要求
        /// </summary>
        private InteractionRequest<CloseWindowNotification> closeRequest_;

        /// <summary>
        /// エラーメッセージボックス要求
        /// </summary>
        private InteractionRequest<ShowMessageNotification> showMessageRequest_;

        /// <summary>
        /// メニューウインドウ要求
        /// </summary>
        private InteractionRequest<SelectMenuConfirmation> getSelectMenuWindowRequest_;

        /// <summary>
        /// 海外地域判定フラグ
        /// </summary>
        private bool isSpMode_;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public SelectMenuViewModel()
        {
            // Subscribes to the SelectMenuModel singleton, whose property changes are re-raised
            // here under the same names.
            SelectMenuModel.Instance.PropertyChanged += new
                 PropertyChangedEventHandler(this.ModelPropertyChanged);
        }

        #endregion

        #region Initialize/Uninitialize

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnInitialize(object parameter)
        {
            // StartMode must be set before initialization, because the header is chosen from it
            // here.
            base.OnInitialize(parameter);

            // グループボックスのヘッダを指定された起動モードから変更する
            SelectMenuModel.Instance.SetGroupBoxHeader((SelectMenuModel.START_MODE)this.StartMode);

            // Cached once per initialize. Every ParameterSettingWindow this menu creates receives
            // this value rather than querying MainToolBarModel again.
            isSpMode_ = MainToolBarModel.Instance.IsSpMode();
        }
        
        #endregion

        #region Event

        /// <summary>
        /// ModelPropertyChangedEvent
        /// </summary>
        /// <param name="sender">イベントを起動したオブジェクト</param>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the name unchanged, so bindings to SelectMenuGroupBoxHeaderString,
            // SoftwareName and VisibilityFilePath refresh when the model announces those names.
            this.RaisePropertyChanged(e.PropertyName);
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Visibilityファイルのパス
        /// </summary>
        public string VisibilityFilePath
        {
            get
            {
                return SelectMenuModel.Instance.VisibilityFilePath;
            }
        }

        public string SelectMenuGroupBoxHeaderString
        {
            get
            {
                // Holds the text chosen by SetGroupBoxHeader in OnInitialize, delivered to the
                // view through the forwarded PropertyChanged.
                return SelectMenuModel.Instance.SelectMenuGroupBoxHeaderString;
            }
        }


        /// <summary>
        /// ソフト名
        /// </summary>
        public string SoftwareName
        {
            get
            {
                return SelectMenuModel.Instance.SoftwareName;
            }
        }

        /// <summary>
        /// Owner
        /// </summary>
        public Window Owner
        {
            get;
            set;
        }

        #endregion

        #region デリゲートコマンド

        /// <summary>
        /// 新規作成コマンド
        /// </summary>
        public DelegateCommand OpenNewCreateCommand
        {
            get
            {
                // Created on first read and reused; the same pattern applies to the other two
                // commands.
                if (this.openNewCreateCommand_ == null)
                {
                    this.openNewCreateCommand_ = new DelegateCommand(this.OpenNewCreateExecute);
                }
                return this.openNewCreateCommand_;
            }
        }

        /// <summary>
        /// 新規作成コマンド向けメソッド
        /// </summary>
        private void OpenNewCreateExecute()
        {
            // Each mode builds its editor with default contents, shows it and then asks this menu
            // to close. Any exception is swallowed and nothing is reported to the user. A
            // StartMode outside the three members does nothing.
            if (this.StartMode == START_MODE.PARAMETER_EDIT_MODE)
            {
                try
                {
                    // インスタンスを作成し、デフォルト値ファイルを開く
                    ParameterSettingWindow newEditWindow
                        = new ParameterSettingWindow(
                            this.Connection, false, false, true, false, isSpMode_);

                    // The constructor flags differ from those used in OpenParameterWindow and
                    // ReadFromDeviceParameter. The editor is shown before the menu's close is
                    // requested, so the user always has a window on screen.
                    newEditWindow.Show();
                    CloseWindowNotification closeNotification
                        = new CloseWindowNotification();
                    // closeRequest_ exists only after the view has read CloseRequest. With no
                    // handler attached, Raise does nothing and the menu stays open.
                    this.closeRequest_.Raise(closeNotification, (CloseWindowNotification n) =>
                    {
                    });
                } // try ..
                catch
                {
                    // No Operation
                } // catch
            }
            else if (this.StartMode == START_MODE.PROGRAM_EDIT_MODE)
            {
                try
                {
                    // インスタンスを作成し、デフォルト値ファイルを開く
                    ProgramSettingWindow newEditWindow
                        = new ProgramSettingWindow();
                    // Unlike the parameter editor, the program editor is built with no connection
                    // or region flag.
                    newEditWindow.Show();
                    CloseWindowNotification closeNotification
                        = new CloseWindowNotification();
                    this.closeRequest_.Raise(closeNotification, (CloseWindowNotification n) =>
                    {
                    });
                } // try ..
                catch
                {
                    // No Operation
                } // catch
            }
            else if (this.StartMode == START_MODE.INDIRECT_EDIT_MODE)
            {
                try
                {
                    // インスタンスを作成し、デフォルト値ファイルを開く
                    IndirectDataSettingWindow newEditWindow
                        = new IndirectDataSettingWindow();
                    // The indirect-data editor follows the same show-then-close order as the other
                    // two modes.
                    newEditWindow.Show();
                    CloseWindowNotification closeNotification
                        = new CloseWindowNotification();
                    this.closeRequest_.Raise(closeNotification, (CloseWindowNotification n) =>
                    {
                    });
                } // try ..
                catch
                {
                    // No Operation
                } // catch
            }

        }

        /// <summary>
        /// ファイル読込コマンド
        /// </summary>
        public DelegateCommand OpenFileCommand
        {
            get
            {
                if (this.openFileCommand_ == null)
                {
                    this.openFileCommand_ = new DelegateCommand(this.OpenFileExecute);
                }
                return this.openFileCommand_;
            }
        }

        /// <summary>
        /// ファイル読込コマンド向けメソッド
        /// ・オープンファイルダイアログを表示
        /// ・正常終了判定/エラーメッセージ表示
        /// </summary>
        private void OpenFileExecute()
        {
            // Closes the menu only when the helper reports that the editor opened. A cancelled
            // file dialog, a failed read or an exception returns false and keeps the menu open so
            // the user can choose again.
            if (this.StartMode == START_MODE.PARAMETER_EDIT_MODE)
            {
                if (this.OpenParameterWindow())
                {
                    CloseWindowNotification closeNotification
                        = new CloseWindowNotification();
                    this.closeRequest_.Raise(closeNotification, (CloseWindowNotification n) =>
                    {
                    });
                }
            }
            else if(this.StartMode == START_MODE.PROGRAM_EDIT_MODE)
            {
                // OpenProgramWindow follows the same select, read and show sequence for the
                // program editor.
                if (this.OpenProgramWindow())
                {
                    CloseWindowNotification closeNotification
                        = new CloseWindowNotification();
                    this.closeRequest_.Raise(closeNotification, (CloseWindowNotification n) =>
                    {
                    });
                }
            }
            else if (this.StartMode == START_MODE.INDIRECT_EDIT_MODE)
            {
                if (this.OpenIndirectDataWindow())
                {
                    CloseWindowNotification closeNotification
                        = new CloseWindowNotification();
                    this.closeRequest_.Raise(closeNotification, (CloseWindowNotification n) =>
                    {
                    });
                }
            }
        }

        /// <summary>
        /// デバイス値読込コマンド
        /// </summary>
        public DelegateCommand ReadFromDeviceValueCommand
        {
            get
            {
                if (this.readFromDeviceValueCommand_ == null)
                {
                    this.readFromDeviceValueCommand_ =
                        new DelegateCommand(this.ReadFromDeviceValueExecute);
                }
                return this.readFromDeviceValueCommand_;
            }
        }

        /// <summary>
        /// デバイス値読込コマンド向けメソッド
        /// ・タスクウインドウを表示
        /// </summary>
        public void ReadFromDeviceValueExecute()
        {
            // Uses the same pattern as OpenFileExecute but with the device-read helpers. The menu
            // closes only when the editor was read and shown.
            if (this.StartMode == START_MODE.PARAMETER_EDIT_MODE)
            {
                if (this.ReadFromDeviceParameter())
                {
                    CloseWindowNotification closeNotification
                        = new CloseWindowNotification();
                    this.closeRequest_.Raise(closeNotification, (CloseWindowNotification n) =>
                    {
                    });
                }
            }
            else if(this.StartMode == START_MODE.PROGRAM_EDIT_MODE)
            {
                // ReadFromDeviceProgram mirrors the parameter read but builds a program editor.
                if (this.ReadFromDeviceProgram())
                {
                    CloseWindowNotification closeNotification
                        = new CloseWindowNotification();
                    this.closeRequest_.Raise(closeNotification, (CloseWindowNotification n) =>
                    {
                    });
                }
            }
            else if (this.StartMode == START_MODE.INDIRECT_EDIT_MODE)
            {
                if (this.ReadFromDeviceIndirectData())
                {
                    CloseWindowNotification closeNotification
                        = new CloseWindowNotification();
                    this.closeRequest_.Raise(closeNotification, (CloseWindowNotification n) =>
                    {
                    });
                }
            }
        }

        #endregion

        #region レスポンス

        /// <summary>
        /// VisibilityFilePath設定変更確認要求
        /// </summary>
        public IInteractionRequest VisibilityFileReflectRequest
        {
            // Created on first read. The Raise calls in this class use the fields directly, so the
            // view must bind each request before a command that raises it runs.
            get
            {
                if (this.visibilityFileReflectRequest_ == null)
                {
                    this.visibilityFileReflectRequest_ =
                        new InteractionRequest<Confirmation>();
                }

                return this.visibilityFileReflectRequest_;
            }
        }

        /// <summary>
        /// クローズ要求
        /// </summary>
        public IInteractionRequest CloseRequest
        {
            get
            {
                if (this.closeRequest_ == null)
                {
                    this.closeRequest_ = new InteractionRequest<CloseWindowNotification>();
                }

                return this.closeRequest_;
            }
        }

        /// <summary>
        /// エラーメッセージ要求
        /// </summary>
        public IInteractionRequest ShowMessageRequest
        {
            get
            {
                if (this.showMessageRequest_ == null)
                {
                    // Used only by ShowErrorMessageBox, which passes a custom notification that
                    // this request accepts as a ShowMessageNotification.
                    this.showMessageRequest_ =
                        new InteractionRequest<ShowMessageNotification>();
                }

                return this.showMessageRequest_;
            }
        }

        /// <summary>
        /// メニューウインドウ要求
        /// </summary>
        public IInteractionRequest GetSelectMenuWindowRequest
        {
            get
            {
                if (this.getSelectMenuWindowRequest_ == null)
                {
                    // Lets the view supply a window instance for device reads through the
                    // SelfWindow property of the confirmation.
                    this.getSelectMenuWindowRequest_ =
                        new InteractionRequest<SelectMenuConfirmation>();
                }

                return this.getSelectMenuWindowRequest_;
            }
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// ファイルを選択して開き、パラメータ編集画面を表示する
        /// </summary>
        /// <returns>
        /// true: ファイルが開かれた。
        /// false: ファイルを開くことができなかった。
        /// </returns>
        private bool OpenParameterWindow()
        {
            // retStatus starts true, but every path below assigns it. The result is true only when
            // a path was chosen, OpenFile succeeded and the window was shown.
            bool retStatus = true;
            try
            {
                // インスタンスを作成し、ファイルダイアログを開く
                ParameterSettingWindow openEditWindow
                        = new ParameterSettingWindow(
                            this.Connection, false, true, false, false, isSpMode_);

                string selectedFilePath = "";
                // SelectFile shows the file dialog. A null or empty result is treated as
                // cancellation and returns false without an error message.
                selectedFilePath = openEditWindow.SelectFile();

                if (selectedFilePath != null && selectedFilePath != "")
                {
                    // The path must be set on the window before OpenFile reads it.
                    openEditWindow.SetFile(selectedFilePath);

                    // ファイルの読み込み処理を行う
                    if (openEditWindow.OpenFile())
                    {
                        openEditWindow.Show();
                        retStatus = true;
                    } // if ..
                    else
                    {
                        // Only a failed read shows the XML read-error box; cancellation stays
                        // silent.
                        ShowErrorMessageBox(this.MESSAGE_READ_ERROR_XML);
                        retStatus = false;
                    } // else..
                }
                else
                {
                    retStatus = false;
                }

                // 閉じられている場合は破棄する※正常に読込できなかった場合は閉じている
                if (!openEditWindow.IsVisible)
                {
                    openEditWindow.Close();
                }
            }
            catch (Exception)
            {
                // Any exception, from construction through reading, counts as failure and shows no
                // message.
                retStatus = false;

            }// try .. catch

            return retStatus;
        }


        /// <summary>
        /// Program Created Window Create
        /// </summary>
        /// <returns></returns>
        private bool OpenProgramWindow()
        {
            // Same sequence as OpenParameterWindow, for the program editor, which takes no
            // connection or region flag.
            bool retStatus = true;
            try
            {
                // インスタンスを作成し、ファイルダイアログを開く
                ProgramSettingWindow openEditWindow
                        = new ProgramSettingWindow();

                string selectedFilePath = "";
                selectedFilePath = openEditWindow.SelectFile();

                if (selectedFilePath != null && selectedFilePath != "")
                {
                    openEditWindow.SetFile(selectedFilePath);

                    // ファイルの読み込み処理を行う
                    if (openEditWindow.OpenFile())
                    {
                        openEditWindow.Show();
                        retStatus = true;
                    } // if ..
                    else
                    {
                        // A failed program file read shows the same XML read-error message as the
                        // parameter editor.
                        ShowErrorMessageBox(this.MESSAGE_READ_ERROR_XML);
                        retStatus = false;
                    } // else..
                }
                else
                {
                    retStatus = false;
                }

                // 閉じられている場合は破棄する※正常に読込できなかった場合は閉じている
                if (!openEditWindow.IsVisible)
                {
                    openEditWindow.Close();
                }
            }
            catch (Exception)
            {
                retStatus = false;

            }// try .. catch

            return retStatus;
        }


        /// <summary>
        /// Indirect Data Created Window
        /// </summary>
        /// <returns></returns>
        private bool OpenIndirectDataWindow()
        {
            // Same sequence again for the indirect-data editor; true only when a file was chosen,
            // read and shown.
            bool retStatus = true;
            try
            {
                // インスタンスを作成し、ファイルダイアログを開く
                IndirectDataSettingWindow openEditWindow
                        = new IndirectDataSettingWindow();

                string selectedFilePath = "";
                selectedFilePath = openEditWindow.SelectFile();

                if (selectedFilePath != null && selectedFilePath != "")
                {
                    openEditWindow.SetFile(selectedFilePath);

                    // ファイルの読み込み処理を行う
                    if (openEditWindow.OpenFile())
                    {
                        openEditWindow.Show();
                        retStatus = true;
                    } // if ..
                    else
                    {
                        ShowErrorMessageBox(this.MESSAGE_READ_ERROR_XML);
                        retStatus = false;
                    } // else..
                }
                else
                {
                    retStatus = false;
                }

                // 閉じられている場合は破棄する※正常に読込できなかった場合は閉じている
                if (!openEditWindow.IsVisible)
                {
                    openEditWindow.Close();
                }
            }
            catch (Exception)
            {
                retStatus = false;

            }// try .. catch

            return retStatus;
        }

        /// <summary>
        /// デバイス値読込(パラメータ)
        /// </summary>
        private bool ReadFromDeviceParameter()
        {
            // The result comes from ReadFromDeviceValue, but the visibility check below can still
            // turn it into false.
            bool retStatus = true;
            try
            {

                // ウインドウ操作のためインスタンス化を依頼
                SelectMenuConfirmation notice = new SelectMenuConfirmation();
                // The handler is expected to fill notice.SelfWindow before Raise returns. That
                // window is passed to ReadFromDeviceValue along with false. The request field
                // exists only after the view has read GetSelectMenuWindowRequest.
                this.getSelectMenuWindowRequest_.Raise(notice, (SelectMenuConfirmation n) =>
                {
                    // No Operation
                });

                // インスタンスを作成し、デバイスから読み込む
                ParameterSettingWindow readEditWindow = new
                    ParameterSettingWindow(this.Connection, false, false, false, false, isSpMode_);

                // For example, a read result of true leads to Show, the window becomes visible and
                // the method returns true. A result of false means the window is never shown, is
                // closed below and the method returns false.
                retStatus = readEditWindow.ReadFromDeviceValue(notice.SelfWindow, false);
                if (retStatus)
                {
                    readEditWindow.Show();
                }

                // 読み込むことができなかった場合
                if (!readEditWindow.IsVisible)
                {
                    readEditWindow.Close();
                    retStatus = false;
                }

            } // try ..
            catch
            {
                // Any exception, including one from the window request, is reported as failure
                // with no message, and the menu stays open.
                retStatus = false;
            } // catch

            return retStatus;
        }
        
        /// <summary>
        /// Read From Device Program
        /// </summary>
        /// <returns></returns>
        private bool ReadFromDeviceProgram()
        {
            // Same flow as ReadFromDeviceParameter for the program editor, using the window
            // supplied by the view.
            bool retStatus = true;
            try
            {

                // ウインドウ操作のためインスタンス化を依頼
                SelectMenuConfirmation notice = new SelectMenuConfirmation();
                this.getSelectMenuWindowRequest_.Raise(notice, (SelectMenuConfirmation n) =>
                {
                    // No Operation
                });

                // インスタンスを作成し、デバイスから読み込む
                ProgramSettingWindow readEditWindow = new ProgramSettingWindow();

                // The read uses the window the view returned through the request as its first
                // argument.
                retStatus = readEditWindow.ReadFromDeviceValue(notice.SelfWindow, false);
                if (retStatus)
                {
                    readEditWindow.Show();
                }

                // 読み込むことができなかった場合
                if (!readEditWindow.IsVisible)
                {
                    readEditWindow.Close();
                    retStatus = false;
                }

            } // try ..
            catch
            {
                retStatus = false;
            } // catch

            return retStatus;
        }


        /// <summary>
        /// Read From Device Indirect Data
        /// </summary>
        /// <returns></returns>
        private bool ReadFromDeviceIndirectData()
        {
            // Same flow again for the indirect-data editor. It returns true only when the read
            // succeeded and the editor is visible.
            bool retStatus = true;
            try
            {

                // ウインドウ操作のためインスタンス化を依頼
                SelectMenuConfirmation notice = new SelectMenuConfirmation();
                this.getSelectMenuWindowRequest_.Raise(notice, (SelectMenuConfirmation n) =>
                {
                    // No Operation
                });

                // インスタンスを作成し、デバイスから読み込む
                IndirectDataSettingWindow readEditWindow = new IndirectDataSettingWindow();

                // The read result decides whether the editor is shown; the check below closes it
                // otherwise.
                retStatus = readEditWindow.ReadFromDeviceValue(notice.SelfWindow, false);
                if (retStatus)
                {
                    readEditWindow.Show();
                }

                // 読み込むことができなかった場合
                if (!readEditWindow.IsVisible)
                {
                    readEditWindow.Close();
                    retStatus = false;
                }

            } // try ..
            catch
            {
                retStatus = false;
            } // catch

            return retStatus;
        }

        /// <summary>
        /// エラーメッセージの表示
        /// </summary>
        /// <param name="message">メッセージ</param>
        private void ShowErrorMessageBox(string message)
        {
            // Only the message, an OK button and an error icon are set on the custom notification;
            // no title is set here.
            ShowMessageCustumNotification messageNotification
                = new ShowMessageCustumNotification();
            messageNotification.Message = message;
            messageNotification.ButtonStyle = MessageBoxButton.OK;
            messageNotification.IconStyle = MessageBoxImage.Error;

            // Requires the view to have bound ShowMessageRequest. The empty callback means nothing
            // is read back from the box.
            this.showMessageRequest_.Raise(
                messageNotification, (ShowMessageNotification n) =>
                {
                    //No Operation
            });
        }

        #endregion
    }
}
