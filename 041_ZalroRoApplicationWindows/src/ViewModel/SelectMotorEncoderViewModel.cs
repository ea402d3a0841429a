/*
 * Drives the motor and encoder selection window, keeping almost all of its state in the shared
 * SelectMotorEncoderModel.Instance rather than in this class. The motor flags and the chosen
 * encoder together decide IsGotoToolbar, which each selection setter announces again, while
 * SelectEncoder keeps the encoder check boxes to a single choice. Initialization checks the status
 * and language files, loads the common setting file and the motor device file, then asks whether
 * to apply the status file. Any failure or refusal along that path closes the window. The isOk
 * flag records that the window is leaving by OK or for a language restart; while it is false,
 * closing asks for confirmation and teardown shuts the application down.
 */
using ZalroRo.Application.Data.Files;
using ZalroRo.Common.Log;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.ViewModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MotorDeviceFile = ZalroRo.Application.Data.Files.MotorDeviceFile;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// モータ・エンコーダ選択画面用ViewModel
    /// </summary>
    public class SelectMotorEncoderViewModel : ZalroRo.Common.Mvvm.ViewModel.ViewModel
    {

        #region フィールド
        /// <summary>
        /// Held here rather than in the model; OnInitialize sets it at the very end from
        /// DecideWindowTitle.
        /// </summary>
        private String windowTitle;

        /// <summary>
        /// OKボタンが押されたどうかを表す
        /// </summary>
        private Boolean isOk;

        #endregion

        #region プロパティ

        /// <summary>
        /// モーター画像1
        /// </summary>
        public BitmapSource MotorImage1
        {
            // This and the other display properties read straight through to the singleton, so the
            // view sees new values only when the model raises PropertyChanged, which
            // ModelPropertyChanged relays.
            get { return SelectMotorEncoderModel.Instance.MotorImage1; }
        }

        /// <summary>
        /// モーター画像2
        /// </summary>
        public BitmapSource MotorImage2
        {
            get { return SelectMotorEncoderModel.Instance.MotorImage2; }
        }

        /// <summary>
        /// モーター画像3
        /// </summary>
        public BitmapSource MotorImage3
        {
            get { return SelectMotorEncoderModel.Instance.MotorImage3; }
        }

        /// <summary>
        /// モーターテキスト1
        /// </summary>
        public String MotorText1
        {
            get { return SelectMotorEncoderModel.Instance.MotorText1; }
        }

        /// <summary>
        /// モーターテキスト2
        /// </summary>
        public String MotorText2
        {
            get { return SelectMotorEncoderModel.Instance.MotorText2; }
        }

        /// <summary>
        /// モーターテキスト3
        /// </summary>
        public String MotorText3
        {
            get { return SelectMotorEncoderModel.Instance.MotorText3; }
        }

        /// <summary>
        /// モーター1のツールチップ
        /// </summary>
        public String MotorToolTip1
        {
            get { return SelectMotorEncoderModel.Instance.MotorToolTip1; }
        }

        /// <summary>
        /// モーター2のツールチップ
        /// </summary>
        public String MotorToolTip2
        {
            get { return SelectMotorEncoderModel.Instance.MotorToolTip2; }
        }

        /// <summary>
        /// モーター3のツールチップ
        /// </summary>
        public String MotorToolTip3
        {
            get { return SelectMotorEncoderModel.Instance.MotorToolTip3; }
        }

        /// <summary>
        /// 選択されているモーター1
        /// </summary>
        public Boolean IsMotorSelected1
        {
            get
            {
                return SelectMotorEncoderModel.Instance.IsMotorSelected1;
            }
            set
            {
                // Each selection setter also raises IsGotoToolbar, because that value is computed
                // on read and has no notification of its own; e.g. selecting motor 2 while an
                // encoder is already chosen turns it from false to true.
                SelectMotorEncoderModel.Instance.IsMotorSelected1 = value;
                this.RaisePropertyChanged(() => this.IsGotoToolbar);
            }
        }

        /// <summary>
        /// 選択されているモーター2
        /// </summary>
        public Boolean IsMotorSelected2
        {
            get
            {
                return SelectMotorEncoderModel.Instance.IsMotorSelected2;
            }
            set
            {
                SelectMotorEncoderModel.Instance.IsMotorSelected2 = value;
                this.RaisePropertyChanged(() => this.IsGotoToolbar);
            }
        }

        /// <summary>
        /// 選択されているモーター3
        /// </summary>
        public Boolean IsMotorSelected3
        {
            get
            {
                return SelectMotorEncoderModel.Instance.IsMotorSelected3;
            }
            set
            {
                SelectMotorEncoderModel.Instance.IsMotorSelected3 = value;
                this.RaisePropertyChanged(() => this.IsGotoToolbar);
            }
        }

        /// <summary>
        /// エンコーダーリスト
        /// </summary>
        public List<EncoderViewItem> EncoderList
        {
            get
            {
                return SelectMotorEncoderModel.Instance.EncoderList;
            }
        }

        /// <summary>
        /// 選択されているエンコーダ
        /// </summary>
        public EncoderViewItem SelectedEncoder
        {
            get
            {
                return SelectMotorEncoderModel.Instance.SelectedEncoder;
            }
            set
            {
                // Set both by binding and by SelectEncoder; a null value makes IsGotoToolbar false
                // whatever motors are selected.
                SelectMotorEncoderModel.Instance.SelectedEncoder = value;
                this.RaisePropertyChanged(() => this.IsGotoToolbar);
            }
        }

        /// <summary>
        /// 「ツールバーに行く」ボタン押下可能かどうかをあらわす
        /// モーター and エンコーダが選択されている場合のみ操作を許可する
        /// </summary>
        public Boolean IsGotoToolbar
        {
            get
            {
                // True only with at least one motor flag set and a non-null encoder, e.g. motor 3
                // alone gives false until an encoder is chosen; the three flags are or-ed, so
                // several may be true at once.
                return (
                    (this.IsMotorSelected1 || this.IsMotorSelected2 || this.IsMotorSelected3)
                    && this.SelectedEncoder != null
                    );
            }
        }

        /// <summary>
        /// 動作状況を表すファイルのパス
        /// </summary>
        public string VisibilityFilePath
        {
            get
            {
                return SelectMotorEncoderModel.Instance.VisibilityFilePath;
            }

        }

        /// <summary>
        /// ウィンドウのタイトルを表す
        /// </summary>
        public String WindowTitle
        {
            get
            {
                return this.windowTitle;
            }
            set
            {
                this.windowTitle = value;
                this.RaisePropertyChanged(() => this.WindowTitle);
            }
        }

        /// <summary>
        /// ソフト名
        /// </summary>
        public String SoftwareName
        {
            get { return SelectMotorEncoderModel.Instance.SoftwareName; }
        }

        /// <summary>
        /// 言語コンボボックスのIndex
        /// </summary>
        public int LanguageSelectedIndex
        {
            get { return SelectMotorEncoderModel.Instance.LanguageSelectedIndex; }
            set
            {
                // No notification is raised here; LanguageSelectionChangedExecute compares this
                // index with CurrentCulture to decide whether a restart is offered.
                SelectMotorEncoderModel.Instance.LanguageSelectedIndex = value;
            }
        }

        #endregion

        #region コマンド

        #region OKコマンド

        private DelegateCommand okCommand_;

        /// <summary>
        /// OKボタンが押されたときに動作するメソッド
        /// </summary>
        public DelegateCommand OkCommand
        {
            get
            {
                // Created on first read and then reused, with no CanExecute delegate, so the
                // command itself is always enabled.
                if (this.okCommand_ == null)
                {
                    this.okCommand_ = new DelegateCommand(
                        this.OkExecute);
                }
                return this.okCommand_;
            }
        }

        /// <summary>
        /// OKボタンが押されたあときの処理
        /// </summary>
        private void OkExecute()
        {
            // Set before anything else, so that a later OnClosing skips its prompt and
            // OnUninitialize does not shut the application down.
            this.isOk = true;
            // Commits the motor and encoder choice to the model before the next window is
            // requested.
            SelectMotorEncoderModel.Instance.SetMotorAndEncoderSetting();

            OpenNewWindowNotification repData = new OpenNewWindowNotification();
            // Uses the field directly, so the OkButtonClickRequest getter must have run first; the
            // empty callback takes no further action.
            this.okButtonClickRequest_.Raise(repData, n =>
        {
        });
        }

        #endregion

        /// <summary>
        /// 言語選択変更イベント
        /// </summary>
        private DelegateCommand languageSelectionChanged_;
        public DelegateCommand LanguageSelectionChanged
        {
            get
            {
                // Same create-once-and-reuse pattern as the other commands, written with the
                // null-coalescing operator.
                return this.languageSelectionChanged_ ?? (this.languageSelectionChanged_ = new DelegateCommand(this.LanguageSelectionChangedExecute));
            }
        }

        /// <summary>
        /// 言語選択の変更イベントが発生したときの処理
        /// </summary>
        private void LanguageSelectionChangedExecute()
        {

            // Nothing happens when the chosen index already equals the running culture; this also
            // prevents a second prompt if the command runs again after the Cancel revert below.
            if (SelectMotorEncoderModel.Instance.CurrentCulture == SelectMotorEncoderModel.Instance.LanguageSelectedIndex)
            {
                return;
            }


            var messageInfo = new ShowMessageNotification();
            //当試験機ソフトを停止して
            //表示する言語に切り替えます
            messageInfo.Message = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue("_@_selectMotorEncoderRebootSoft");
            messageInfo.ButtonStyle = MessageBoxButton.OKCancel;
            messageInfo.IconStyle = MessageBoxImage.Question;
            // Result is read right after Raise, so this relies on the view's handler showing the
            // box and storing the answer in messageInfo.Result before Raise returns.
            this.showMessageRequest_.Raise(
                messageInfo,
                n =>
                {
                });


            // Any answer other than Cancel, including OK, goes on to the restart.
            if (messageInfo.Result == MessageBoxResult.Cancel)
            {
                // Puts the selection back on the running culture, e.g. index 1 chosen while
                // CurrentCulture is 0 returns it to 0.
                this.LanguageSelectedIndex = SelectMotorEncoderModel.Instance.CurrentCulture;
                return;
            }

            //アプリケーションを再起動する
            try
            {
                // Marked as OK first, so closing neither asks for confirmation nor calls Shutdown,
                // and the restart is left to RebootApplication.
                this.isOk = true;
                this.CloseAction();


                // Any exception from closing or restarting is caught and dropped without logging,
                // so the user is told nothing if this step throws.
                SelectMotorEncoderModel.Instance.RebootApplication();
            }
            catch (Exception)
            {
            }
        }

        #region エンコーダーの選択イベント


        public ICommand SelectEncoderCommand
        {
            get
            {
                if (this.selectEncoderCommand_ == null)
                {
                    // Typed int? so the command parameter may also be null.
                    this.selectEncoderCommand_ = new DelegateCommand<int?>(this.SelectEncoder);
                }
                return this.selectEncoderCommand_;
            }
        }

        private DelegateCommand<int?> selectEncoderCommand_;
        /// <summary>
        /// Encoder Checkbox操作による、選択Encoderの切り替え
        /// </summary>
        /// <param name="no"></param>
        void SelectEncoder(int? no)
        {
            EncoderViewItem targetEncoder = null;
            // Unchecks every row whose No differs from the argument and remembers the matching
            // row, e.g. with rows 1, 2 and 3 and row 2 just checked, only row 2 stays selected.
            foreach (var row in this.EncoderList)
            {
                if (row.No == no)
                {
                    targetEncoder = row;
                    continue;
                }

                //選択Encoderは1つだけなので、それ以外は強制未選択にする
                //Functionでisselected変更はできないので親であるSelectMotorEncoderViewModelで対応する
                row.IsSelected = false;
            }
            // The matching row's own IsSelected decides the result: if the user has just unchecked
            // it, or no row matched, no encoder is selected.
            if (targetEncoder != null && targetEncoder.IsSelected)
            {
                this.SelectedEncoder = targetEncoder;
            }
            else
            {
                this.SelectedEncoder = null;
            }
        }


        #endregion



        #endregion

        #region 通知



        private InteractionRequest<OpenNewWindowNotification> okButtonClickRequest_;
        /// <summary>
        /// OKボタン選択時に、次画面を開く
        /// </summary>
        public IInteractionRequest OkButtonClickRequest
        {
            get
            {
                // Read through the field by OkExecute, so this getter must have run before OK is
                // pressed.
                if (this.okButtonClickRequest_ == null)
                {
                    this.okButtonClickRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.okButtonClickRequest_;
            }
        }

        private InteractionRequest<CloseWindowNotification> closeRequest_;
        /// <summary>
        /// Windowを閉じる
        /// </summary>
        public IInteractionRequest CloseRequest
        {
            get
            {
                if (this.closeRequest_ == null)
                {
                    // CloseAction uses this field directly, so the getter must have run before any
                    // close is requested.
                    this.closeRequest_ = new InteractionRequest<CloseWindowNotification>();
                }
                return this.closeRequest_;
            }
        }

        private InteractionRequest<ShowMessageNotification> showMessageRequest_;
        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        public IInteractionRequest ShowMessageRequest
        {
            get
            {
                if (this.showMessageRequest_ == null)
                {
                    // Both LanguageSelectionChangedExecute and OnInitialize raise this through the
                    // field.
                    this.showMessageRequest_ = new InteractionRequest<ShowMessageNotification>();
                }
                return this.showMessageRequest_;
            }
        }

        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;

        /// <summary>
        /// 動作状況ファイルの読込結果を通知し確認メッセージを表示する
        /// </summary>
        public IInteractionRequest VisibilityFileReflectRequest
        {
            get
            {
                if (this.visibilityFileReflectRequest_ == null)
                {
                    // Raised only from OnInitialize, which reads the field directly.
                    this.visibilityFileReflectRequest_ = new InteractionRequest<Confirmation>();
                }
                return this.visibilityFileReflectRequest_;
            }
        }

        #endregion



        #region 初期化処理関連

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectMotorEncoderViewModel()
        {
            //コンボボックスの初期値を現在の言語に合わせる
            SelectMotorEncoderModel.Instance.LanguageSelectedIndex = SelectMotorEncoderModel.Instance.CurrentCulture;

            // The model is a shared singleton, so this subscription ties the model's notifications
            // to this instance through ModelPropertyChanged.
            SelectMotorEncoderModel.Instance.PropertyChanged += this.ModelPropertyChanged;

        }

        protected override void OnInitialize(Object parameter)
        {

            base.OnInitialize(parameter);
            //線ごとのエンコーダテーブル、モータ情報がすでにロードされているのでここでは動作状況ファイルの分別と
            //Appconfigの情報のみ更新する
            if (SelectMotorEncoderModel.Instance.CheckVisibilityAndLanguageFile())
            {
                // The && short-circuits, so the motor device file is read only after the setting
                // file has loaded; a false result from either leads to the error message and a
                // close.
                if (SelectMotorEncoderModel.Instance.ReadSettingFile() && ReadMotorDeviceFile())
                {
                    // Called before the confirmation is raised, so whatever the model derives here
                    // is in place while the question is shown.
                    SelectMotorEncoderModel.Instance.GetVisibilityFilePath();
                    var temp = new Confirmation();
                    visibilityFileReflectRequest_.Raise(temp, n =>
                    {
                        // OKボタンが選択された場合動作状況を反映するそうでない場合閉じる
                        if (n.Confirmed)
                        {
                            SelectMotorEncoderModel.Instance.LoadAppconfig();
                            //Visibilityを設定しなおした時点でRaisePropertyするので
                            //異常なコントロールがないかを判定する
                            this.RaisePropertyChanged(() => this.IsGotoToolbar);
                        }
                        else
                        {
                            // Declining applies nothing and closes, and isOk stays false, which
                            // both OnClosing and OnUninitialize test.
                            this.CloseAction();
                        }
                    });
                }
                else
                {
                    var messageInfo = new ShowMessageNotification();
                    //共通項目ファイルの読み込みに失敗しました。
                    messageInfo.Message = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue("_@_commonControlSettingFileError");
                    messageInfo.ButtonStyle = MessageBoxButton.OK;
                    messageInfo.IconStyle = MessageBoxImage.Error;
                    // The error box is requested before CloseAction, so the message comes before
                    // the window is asked to close.
                    this.showMessageRequest_.Raise(
                        messageInfo,
                        n =>
                        {
                        });
                    this.CloseAction();
                }
            }
            else
            {
                // A failed file check closes the window without any message.
                this.CloseAction();
            }

            // Runs after every branch, including those that have already asked the window to
            // close.
            this.WindowTitle = SelectMotorEncoderModel.Instance.DecideWindowTitle();

        }

        /// <summary>
        /// 呼び元ウィンドウを閉じる
        /// </summary>
        private void CloseAction()
        {
            CloseWindowNotification repData = new CloseWindowNotification();
            this.closeRequest_.Raise(
                repData,
                CloseWindowConfirmation => { });
        }

        /// <summary>
        /// ウィンドウを閉じる際に表示要求を出す
        /// 親クラスの派生先で関数を使用するのでオーバーライドが必要
        /// </summary>
        protected override Boolean OnClosing()
        {
            // Allowing the close is the default; only a Cancel answer inside the callback turns it
            // to false, e.g. closing before OK and then choosing Cancel keeps the window open.
            Boolean ret = true;
            if (!this.isOk)
            {
                var messageInfo = new ShowMessageCustumNotification();
                //現在の画面を閉じると、モーター・エンコーダの選択画面に戻ります。
                messageInfo.Message = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue("_@_commonWindowCloseMessage");
                messageInfo.ButtonStyle = MessageBoxButton.OKCancel;
                messageInfo.IconStyle = MessageBoxImage.Question;
                messageInfo.ModalType = ShowMessageCustumNotification.MessageBoxModalType.APPLMODAL;
                // ret is captured by the callback and read after Raise, so the decision needs the
                // view to run the callback before Raise returns.
                this.showMessageRequest_.Raise(
                    messageInfo,
                    n =>
                    {
                        if (messageInfo.Result == MessageBoxResult.Cancel)
                        {
                            ret = false;
                            return;
                        }
                    });

            }

            return ret;

        }

        protected override void OnUninitialize(Object parameter)
        {
            if (!this.isOk)
            {
                // isOk still false means the window is going away without OK and without a
                // language restart, so the whole application is shut down.
                System.Windows.Application.Current.Shutdown();
            }

            // Set afterwards, so a repeated call neither shuts down again nor leads OnClosing to
            // prompt.
            this.isOk = true;

            // Saves on every path, including the shutdown one, before the base teardown.
            SelectMotorEncoderModel.Instance.SaveAppconfig();

            base.OnUninitialize(parameter);
        }
        #endregion

        #region "プロパティ変更通知"
        private void ModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Re-raised with the model's property name unchanged, so the model's names must match
            // the ones declared here for bindings to refresh.
            this.RaisePropertyChanged(e.PropertyName);
        }

        #endregion

        /// <summary>
        /// モータコントローラとエンコーダの情報をメモリに展開する
        /// </summary>
        private bool ReadMotorDeviceFile()
        {
            Boolean ret = false;

            // The path is relative, with Resources, CommonData and settings.cxmdi joined by the
            // platform separator, so where it is looked up is left to FileOperation.Load.
            try
            {
                //ファイルの読み込み
                var settingData = FileOperation.Load<MotorDeviceFile.MotorDeviceData>(System.IO.Path.Combine("Resources", "CommonData", "settings.cxmdi"));
                // Registers the loaded data with ConfigDataManager under its type; this line is
                // reached only if Load did not throw.
                ConfigDataManager.Instance.SetConfigData<MotorDeviceFile.MotorDeviceData>(settingData);

                ret = true;
            }
            catch (Exception ex)
            {
                // Any failure to load or register is logged with code 0 and reported to the caller
                // only as false.
                Logger.ErrorException(0, ex);
            }
            return ret;
        }

        /// <summary>
        /// 強制終了メソッドを呼び出す
        /// ※画面遷移時にMessageBoxを表示するWindowでは、OS右上×ボタンが効かないので、
        /// Windows側の裏メソッドfunctionでForceQuit実行
        /// </summary>
        public Boolean ForcedQuit()
        {
            // Has no logic of its own; the result is whatever the model's ForcedQuit returns.
            return SelectMotorEncoderModel.Instance.ForcedQuit();
        }
    }
}
