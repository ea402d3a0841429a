/*
 * Backs the functional mode switching screen. It reads the control unit's current function mode
 * through the shared USB object and turns it into screen and button captions. It also produces a
 * switching code from the local clock for display. SetCaption fills Caption, ButtonCaption,
 * CurrentSwitchCode and SwitchCodeCaption, and every one of these except the code raises a
 * property-changed notification when set. The remaining queries pass straight through to the USB
 * object. Caption texts come from the language settings when an instance is created.
 */
using System;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Windows.Model
{
    public class FunctionalModeSwitchingModel : ModelBase
    {
        /// <summary>
        /// Each localized text is looked up once, when the instance is constructed, so a later
        /// language change does not reach an instance that already exists.
        /// </summary>
        private readonly string COMMUNICATION_MODE_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingCommunicationModeCaption");
        private readonly string MAINTENANCE_MODE_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingMaintenanceModeCaption");
        private readonly string COMMUNICATION_MODE_BUTTON_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingCommunicationModeButtonCaption");
        private readonly string MAINTENANCE_MODE_BUTTON_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingMaintenanceModeButtonCaption");
        private readonly string SWITCHING_CODE_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingSwitchingCodeCaption");

        /// <summary>
        /// Shared USB object from Usb.GetUsbObjet; every device query in this model goes through
        /// it.
        /// </summary>
        private Usb.Usb usb_;

        private string visibilityFilePath_;
        private string caption_ = "";
        private int currentSwitchCode_;
        private string switchCodeCaption_ = "";
        private int inputSwitchCode_;
        private string buttonCaption_ = "";

        /// <summary>
        /// Created when the type is initialized; Instance always returns this same object, though
        /// the public constructor still allows separate instances.
        /// </summary>
        private static FunctionalModeSwitchingModel instance_ = new FunctionalModeSwitchingModel();
        public static FunctionalModeSwitchingModel Instance
        {
            get
            {
                return instance_;
            }
        }

        public FunctionalModeSwitchingModel()
        {
            usb_ = Usb.Usb.GetUsbObjet();
        }

        /// <summary>
        /// These overrides tell the base class which GUI and visibility resource files belong to
        /// this screen and that it applies to all functions.
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_FunctionalModeSwitching;
        }

        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_FunctionalModeSwitching;
        }

        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// Visibilityファイルパス
        /// </summary>
        public string VisibilityFilePath
        {
            get
            {
                return this.visibilityFilePath_;
            }
            set
            {
                this.visibilityFilePath_ = value;
                RaisePropertyChanged(() => VisibilityFilePath);
            }
        }

        public string Caption
        {
            get
            {
                return this.caption_;
            }
            set
            {
                this.caption_ = value;
                RaisePropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// Read-only: only SetCaption changes it, and no change notification is raised for it;
        /// SwitchCodeCaption carries the displayed form.
        /// </summary>
        public int CurrentSwitchCode
        {
            get
            {
                return this.currentSwitchCode_;
            }
        }

        public string SwitchCodeCaption
        {
            get
            {
                return this.switchCodeCaption_;
            }
            set
            {
                this.switchCodeCaption_ = value;
                RaisePropertyChanged(() => SwitchCodeCaption);
            }
        }

        /// <summary>
        /// Stores the code entered through the binding and notifies; nothing in this class compares
        /// it with CurrentSwitchCode.
        /// </summary>
        public int InputSwitchCode
        {
            get
            {
                return this.inputSwitchCode_;
            }
            set
            {
                this.inputSwitchCode_ = value;
                RaisePropertyChanged(() => InputSwitchCode);
            }
        }

        public string ButtonCaption
        {
            get
            {
                return this.buttonCaption_;
            }
            set
            {
                this.buttonCaption_ = value;
                RaisePropertyChanged(() => ButtonCaption);
            }
        }

        /// <summary>
        /// Reads the USB object's state on every access, with no change notification.
        /// </summary>
        public bool IsUsbOpen 
        {
            get
            {
                return this.usb_.IsOpen;
            }
        }

        public bool CheckVisibilityAndLanguageFile()
        {
            return base.CheckVisibilityAndLanguageFile();
        }

        /// <summary>
        /// Visibilityファイルのパスを取得してフィールドに上書きする
        /// </summary>
        public void GetVisibilityFilePath()
        {
            // Converts whatever the base class getVisibilityFile returns to text; assigning
            // through the property raises the change notification.
            this.VisibilityFilePath = this.getVisibilityFile().ToString();
        }

        /// <summary>
        /// キャプションを設定する
        /// </summary>
        public bool SetCaption()
        {
            bool ret = true;

            // Only the two known modes set captions; for any other mode the previous Caption and
            // ButtonCaption stay and the method reports false.
            switch (this.usb_.GetFunctionMode())
            {
                case Usb.Usb.NetworkModes.CommunicationMode:
                    this.Caption = COMMUNICATION_MODE_CAPTION;
                    this.ButtonCaption = COMMUNICATION_MODE_BUTTON_CAPTION;
                    break;
                case Usb.Usb.NetworkModes.MaintenanceMode:
                    this.Caption = MAINTENANCE_MODE_CAPTION;
                    this.ButtonCaption = MAINTENANCE_MODE_BUTTON_CAPTION;
                    break;
                default:
                    ret = false;
                    break;
            }

            // A fresh code is generated even when the mode is unrecognized, so each call refreshes
            // the displayed code.
            this.currentSwitchCode_ = this.CreateSwitchingCode();
            // The caption text is used as a composite format string whose first argument is the
            // code.
            this.SwitchCodeCaption = String.Format(SWITCHING_CODE_CAPTION, this.currentSwitchCode_);

            return ret;
        }

        /// <summary>
        /// 機能切替のコードを生成する
        /// </summary>
        /// <returns>機能切替の認証コード</returns>
        private int CreateSwitchingCode()
        {
            // Adds the numeric year, month, day, hour, minute and second of local time, so the
            // code is the year plus a value from 2 (all date parts at their minimum) to 184
            // (12+31+23+59+59).
            DateTime now = DateTime.Now;
            return now.Year + now.Month + now.Day + now.Hour + now.Minute + now.Second;
        }

        /// <summary>
        /// コントロールユニットにセットされている通信モードを取得する
        /// </summary>
        /// <returns>通信モードの列挙型</returns>
        public Usb.Usb.NetworkModes GetFunctionMode()
        {
            // This and the two following queries forward directly to the USB object and cache
            // nothing.
            return this.usb_.GetFunctionMode();
        }

        /// <summary>
        /// 機能切替後にコントロールユニットをリブートしても良いかを判定する
        /// </summary>
        public bool IsAvailableReboot()
        {
            return this.usb_.IsAvailableReboot();
        }

        /// <summary>
        /// Motorコントロールユニットを接続できているか
        /// </summary>
        public bool IsMTONSignalOn()
        {
            return this.usb_.IsMTONSignalOn();
        }
    }
}
