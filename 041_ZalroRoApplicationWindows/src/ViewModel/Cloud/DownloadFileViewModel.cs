/*
 * Checks a motor type and serial entered in the cloud download window, asks for a target folder,
 * runs a content command and then a log command, and reports the outcome in a dialog.
 * DownloadFileCommand calls DownloadFileExecute. It validates the input, shows progress, reads
 * values from the static CommandExec.CmdResult dictionary and passes result and response code to
 * DownloadFileEndProc. That method picks the message by response code and may close the window
 * through CloseWindowAction. Every backing field is static, so the inputs, the window, the close
 * action and the list of rejected type/serial pairs are shared by all instances.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Common.Command;
using ZalroRo.Common.Command.Const;
using ZalroRo.Common.Command.Utility;
using ZalroRo.Common.Mvvm.View.Actions.Dialog;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalroRo.Application.Windows.ViewModel.Cloud
{
    /// <summary>
    /// DownloadFileViewModel（VPH利用状況ダウンロード）を表します。
    /// </summary>
    internal class DownloadFileViewModel : ViewModelBase
    {
        /// <summary>
        /// One executor per instance, used for both the content request and the log request.
        /// </summary>
        private CommandExec cmdExec = new CommandExec();

        /// <summary>
        /// Each text is looked up once during static initialization and kept for the life of the
        /// process.
        /// </summary>
        private static readonly string MessageDownloadFileInfoEmpty = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileInfoEmpty");
        private static readonly string MessageDownloadFileInfoTwoByte = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileInfoTwoByte");
        private static readonly string MessageDownloadFileInfoNoChange = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileInfoNoChange");
        private static readonly string MessageDownloadFileSucceed = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileSucceed");
        private static readonly string MessageDownloadFileFailed = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileFailed");
        private static readonly string MessageIDLimit = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudIDLimit");

        /// <summary>
        /// Texts for an unknown motor type or serial: the main message, a remaining-count line
        /// formatted with one value, and a caution text used instead of that line.
        /// </summary>
        private static readonly string MessageDownloadFileMotorInfoInvalid = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileMotorInfoInvalid");
        private static readonly string MessageDownloadFileMotorInfoInvalid_Rest = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileMotorInfoInvalid_Rest");
        private static readonly string MessageDownloadFileMotorInfoInvalid_Caution = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileMotorInfoInvalid_Caution");
        private static readonly string MessageDownloadFileNoSeries = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileNoSeries");
        private static readonly string MessageDownloadFileIDInvalid = Xml.LanguageXmlSettings.getTranslatedValue("_@_cloudDownloadFileIDInvalid");

        /// <summary>
        /// Reset before each request and then filled from CmdResult. TryGetValue leaves it null
        /// when the key is absent. A non-empty value sends the motor errors to the ID-limit
        /// message.
        /// </summary>
        private static string RemoveCode = "";
        /// <summary>
        /// Keys of type/serial pairs already rejected as unknown. A pair found here is refused
        /// before any request, and nothing in this class removes entries.
        /// </summary>
        private static List<string> ErrorMotorInfo = new List<string>();
        /// <summary>
        /// Key format for ErrorMotorInfo: type "AB" and serial "42" give "AB|42". The untrimmed
        /// field values are used both when adding and when checking.
        /// </summary>
        private static string MotorInfoCheck = "{0}|{1}";

        /// <summary>
        /// Remaining counts read from CmdResult as strings and passed to GetLowerNumber in
        /// DownloadFileEndProc.
        /// </summary>
        private static string RestRepError = "";
        private static string RestTimeError = "";

        /// <summary>
        /// ウィンドウを閉じるアクション
        /// </summary>
        public static Action CloseWindowAction
        {
            get;
            set;
        }

        /// <summary>
        /// Static, so a value set through one instance's property is seen by every instance; the
        /// same holds for the fields below.
        /// </summary>
        private static string _windowTitle;

        /// <summary>
        /// WindowTitle
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                _windowTitle = value;
            }
        }

        private static string _motorTypeValue;

        /// <summary>
        /// MotorTypeValue
        /// </summary>
        public string MotorTypeValue
        {
            get
            {
                return _motorTypeValue;
            }
            set
            {
                _motorTypeValue = value;
            }
        }

        private static string _motorSerialValue;

        /// <summary>
        /// MotorSerialValue
        /// </summary>
        public string MotorSerialValue
        {
            get
            {
                return _motorSerialValue;
            }
            set
            {
                _motorSerialValue = value;
            }
        }

        private static Window _windowInstance;

        /// <summary>
        /// WindowInstance
        /// </summary>
        public Window WindowInstance
        {
            get
            {
                return _windowInstance;
            }
            set
            {
                _windowInstance = value;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DownloadFileViewModel()
        {
        }

        /// <summary>
        /// Created on first access and reused afterwards, so bindings always get the same command
        /// object.
        /// </summary>
        private DelegateCommand _downloadFile = null;
        /// <summary>
        /// ダウンロードボタンコマンド
        /// </summary>
        public DelegateCommand DownloadFileCommand
        {
            get
            {
                return this._downloadFile
                    ?? (this._downloadFile = new DelegateCommand(this.DownloadFileExecute));
            }
        }

        private DelegateCommand _downloadClose = null;
        /// <summary>
        /// 閉じるボタンコマンド
        /// </summary>
        public DelegateCommand DownloadCloseCommand
        {
            get
            {
                return this._downloadClose
                    ?? (this._downloadClose = new DelegateCommand(this.CloseForm));
            }
        }

        /// <summary>
        /// VPH利用状況を取得し
        /// ダウンロードボタン押下時の処理を実行する
        /// </summary>
        private async void DownloadFileExecute()
        {
            // The checks run in order: empty input, non-ASCII characters, then an already rejected
            // pair. Each shows a warning and returns before the folder dialog opens.
            if (string.IsNullOrEmpty(MotorTypeValue) || string.IsNullOrEmpty(MotorSerialValue))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(
                        MessageDownloadFileInfoEmpty,
                        COMMON_MESSAGE_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                });
                return;
            }

            // Matches any run of characters outside U+0001–U+007F, so one non-ASCII character,
            // such as a full-width letter, fails the input. NUL also matches.
            string pattern = @"[^\u0001-\u007F]+";

            if (Regex.IsMatch(MotorTypeValue, pattern) || Regex.IsMatch(MotorSerialValue, pattern))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(
                        MessageDownloadFileInfoTwoByte,
                        COMMON_MESSAGE_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                });
                return;
            }

            // Compares the exact untrimmed input, so "AB |42" does not match a rejected "AB|42".
            if (ErrorMotorInfo.Contains(string.Format(MotorInfoCheck, MotorTypeValue, MotorSerialValue)))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(
                        MessageDownloadFileInfoNoChange,
                        COMMON_MESSAGE_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                });
                return;
            }

            // フォルダ保存先選択
            string folderPath = Common.Mvvm.View.Actions.Dialog.CommonOpenFileDialogAction.SelectFolderProc();

            // An empty or null path ends the operation without sending a request.
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }

            View.Cloud.DownloadFileWindow.ActivateForm();

            string result = "";
            string resCode = "";

            // Cleared so that values from an earlier download cannot reach this one's message,
            // even when the request throws.
            RemoveCode = "";
            RestRepError = "";
            RestTimeError = "";

            try
            {
                View.Cloud.DownloadFileWindow.ShowProgress();

                // Returns control to the dispatcher for 100 ms after ShowProgress, before the
                // commands start.
                await Task.Delay(100);

                // CommandExec settings are static and are assigned right before each call. The log
                // command overwrites them, so each group of assignments must stay next to its
                // call.
                CommandExec.CmdType = (int)CmdTypeKind.SET_CONTENTS_INFO;
                CommandExec.CmdStep = 1;
                CommandExec.DataType = "AbsData";

                string vrType = MotorTypeValue.Trim();

                // Type and serial are trimmed for the request, unlike the values used in the
                // ErrorMotorInfo key.
                await cmdExec.GetContentCmdProc("VPH", folderPath, vrType, MotorSerialValue.Trim());

                // Read right after the content command, before the log command runs. A missing key
                // leaves the variable null.
                CommandExec.CmdResult.TryGetValue("result", out result);
                CommandExec.CmdResult.TryGetValue("response_code", out resCode);
                CommandExec.CmdResult.TryGetValue("remove_code", out RemoveCode);
                CommandExec.CmdResult.TryGetValue("repeated_error_rest", out RestRepError);
                CommandExec.CmdResult.TryGetValue("time_error_rest", out RestTimeError);

                CommandExec.CmdType = (int)CmdTypeKind.SET_LOG_PV_ACQUISITION;
                CommandExec.CmdStep = 1;
                CommandExec.DataType = ConstCmdInfo.content_log_data;

                await cmdExec.SetLogCmdProc();

                // The log command's outcome is not used; the message depends only on result and
                // resCode from the content command.
                DownloadFileEndProc(result, resCode);
            }
            catch (Exception ex)
            {
                Common.Command.SaveLog.AddLogInfo("DownloadFileExecute", "", "", ex.Message);
                Common.Command.SaveLog.SaveLogInfo();

                // If the exception came before the results were read, resCode is still empty.
                // Unless result equals res_succeed, this leads to the default failure message.
                DownloadFileEndProc(result, resCode);
            }
            finally
            {
                // Runs however the try block ends, so the progress display is closed on success,
                // failure or exception.
                View.Cloud.DownloadFileWindow.CloseProgress();
            }
        }

        /// <summary>
        /// Shows exactly one message: success when result equals res_succeed, otherwise one chosen
        /// by resCode.
        /// </summary>
        private void DownloadFileEndProc(string result, string resCode)
        {
            View.Cloud.DownloadFileWindow.CloseProgress();

            if (result == ConstCmdInfo.res_succeed)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(
                        MessageDownloadFileSucceed,
                        COMMON_MESSAGE_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.None);
                });
            }
            else
            {
                switch (resCode)
                {
                    case "ERROR_REG_GET_VALUE_FAILED":
                    case "ERROR_REG_GET_EXCEPTION":
                    case "ERROR_COM_NO_ID":

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(
                                MessageDownloadFileIDInvalid,
                                COMMON_MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        });

                        break;

                    // The limit message is formatted with RemoveCode, which is null if remove_code
                    // was missing. MessageBox.Show is modal, so the window closes only after the
                    // user dismisses it.
                    case "ERROR_COM_LIMIT_ID":

                        string msgLimit = string.Format(MessageIDLimit, RemoveCode);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(
                                msgLimit,
                                COMMON_MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        });

                        CloseForm();

                        break;

                    case "ERROR_DB_NO_MOTOR_SERIAL":
                    case "ERROR_DB_NO_MOTOR_TYPE":

                        string msgNoMotor = "";

                        // A non-empty RemoveCode comes first: the ID-limit message is shown, the
                        // window is closed, and the pair is not recorded as rejected.
                        if (!string.IsNullOrEmpty(RemoveCode))
                        {
                            msgNoMotor = string.Format(MessageIDLimit, RemoveCode);

                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(
                                    msgNoMotor,
                                    COMMON_MESSAGE_TITLE,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                            });

                            CloseForm();

                            break;
                        }

                        // After this, the same input stops at the no-change warning without
                        // sending a request.
                        ErrorMotorInfo.Add(string.Format(MotorInfoCheck, MotorTypeValue, MotorSerialValue));

                        msgNoMotor = MessageDownloadFileMotorInfoInvalid;
                        // If GetLowerNumber returns "3", the extra line is
                        // MessageDownloadFileMotorInfoInvalid_Rest formatted with "3". A return of
                        // "1" uses the caution text instead.
                        string lowerNumber = UtilityGeneral.GetLowerNumber(RestRepError, RestTimeError);
                        string addMsg = string.Format(MessageDownloadFileMotorInfoInvalid_Rest, lowerNumber);

                        if (lowerNumber == "1")
                        {
                            addMsg = MessageDownloadFileMotorInfoInvalid_Caution;
                        }

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Unlike the other outcomes, this uses SimpleDialog with
                            // Colors.Crimson and the stored WindowInstance.
                            SimpleDialog.Show(
                                COMMON_MESSAGE_TITLE,
                                msgNoMotor,
                                addMsg,
                                Colors.Crimson,
                                SimpleDialogType.OK,
                                WindowInstance
                                );
                        });

                        break;

                    case "ERROR_DB_NO_SERIES":

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(
                                MessageDownloadFileNoSeries,
                                COMMON_MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        });

                        break;

                    // Any other code, an empty one included, gets the generic failure message.
                    default:

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(
                                MessageDownloadFileFailed,
                                COMMON_MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        });

                        break;
                }
            }
        }

        /// <summary>
        /// ウィンドウ終了を行います。
        /// </summary>
        private void CloseForm()
        {
            // With no close action assigned, the limit cases leave the window open.
            if (CloseWindowAction != null)
            {
                CloseWindowAction.Invoke();
            }
        }
    }
}
