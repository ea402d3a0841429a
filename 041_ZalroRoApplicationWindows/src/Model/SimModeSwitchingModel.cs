using System;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using System.IO;
using System.Windows;
namespace ZalroRo.Application.Windows.Model
{
    /// <summary>
    /// SimModeSwitching Model
    /// </summary>
    public class SimModeSwitchingModel : ModelBase
    {
        /// <summary>
        /// The USB object.
        /// </summary>
        private Usb.Usb usb_;


        /// <summary>
        /// SIM-mode caption.
        /// </summary>
        private readonly string SIM_MODE_CAPTION = LanguageXmlSettings.getValue("simModeSwitchingNorSimModeCaption");

        /// <summary>
        /// Normal-mode switching button caption.
        /// </summary>
        private readonly string NORMAL_MODE_BUTTON_CAPTION = LanguageXmlSettings.getValue("simModeSwitchingNormalModeButtonCaption");

        /// <summary>
        /// SIM-mode switching button caption.
        /// </summary>
        private readonly string SIM_MODE_BUTTON_CAPTION = LanguageXmlSettings.getValue("simModeSwitchingsimulatorModeButtonCaption");

        /// <summary>
        /// Switching code caption.
        /// </summary>
        private readonly string SWITCHING_CODE_CAPTION = LanguageXmlSettings.getValue("simModeSwitchingSwitchingCodeCaption");

        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static SimModeSwitchingModel instance_ = new SimModeSwitchingModel();

        /// <summary>
        /// File path of visibility.
        /// </summary>
        private string visibilityFilePath_;

        /// <summary>
        /// Switching code.
        /// </summary>
        private int currentSwitchCode_;

        /// <summary>
        /// Input switching code.
        /// </summary>
        private int inputSwitchCode_;

        /// <summary>
        /// Gets instance of singleton object.
        /// </summary>
        public static SimModeSwitchingModel Instance
        {
            get
            {
                return SimModeSwitchingModel.instance_;
            }
        }

        /// <summary>
        /// Caption of screen.
        /// </summary>
        private string caption_ = "";

        /// <summary>
        /// Caption of switching code.
        /// </summary>
        private string switchCodeCaption_ = "";
        /// <summary>
        /// Caption of button.
        /// </summary>
        private string buttonCaption_ = "";

        /// <summary>
        /// Gets USB is open or not
        /// </summary>
        public bool IsUsbOpen
        {
            get
            {
                return this.usb_.IsOpen;
            }
        }

        /// <summary>
        /// Gets and sets path of visibility file.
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
                // PropertyChangedをViewModelへ通知
                this.RaisePropertyChanged(() => VisibilityFilePath);
            }
        }

        /// <summary>
        /// Gets and sets Caption.
        /// </summary>
        public string Caption
        {
            get
            {
                return this.caption_;
            }
                
            set
            {
                this.caption_ = value;
                // PropertyChangedをViewModelへ通知
                this.RaisePropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// Gets switching code.
        /// </summary>
        public int CurrentSwitchCode
        {
            get
            {
                return this.currentSwitchCode_;
            }
        }

        /// <summary>
        /// Gets and sets caption of switching code.
        /// </summary>
        public string SwitchCodeCaption
        {
            get
            {
                return this.switchCodeCaption_;
            }

            set
            {
                this.switchCodeCaption_ = value;
                // PropertyChangedをViewModelへ通知
                this.RaisePropertyChanged(() => SwitchCodeCaption);
            }
        }

        /// <summary>
        /// Gets and sets input switching code.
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
                // PropertyChangedをViewModelへ通知
                this.RaisePropertyChanged(() => InputSwitchCode);
            }
        }

        /// <summary>
        /// Gets and sets caption of button.
        /// </summary>
        public string ButtonCaption
        {
            get
            {
                return this.buttonCaption_;
            }
                
            set
            {
                this.buttonCaption_ = value;
                // PropertyChangedをViewModelへ通知
                this.RaisePropertyChanged(() => ButtonCaption);
            }

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SimModeSwitchingModel()
        {
            // All USB queries on this model go through this object. IsUsbOpen, SetCaption and the
            // mode getters use it with no null check.
            this.usb_ = ZalroRo.Application.Usb.Usb.GetUsbObjet();
        }


        /// <summary>
        /// Get GUI file type.
        /// </summary>
        /// <returns>GUI file type</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_SimModeSwitching;
        }

        /// <summary>
        /// Get visibility file type.
        /// </summary>
        /// <returns>Visibility file type</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_SimModeSwitching;
        }
        /// <summary>
        /// Get Function.
        /// </summary>
        /// <returns>Function</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }
        /// <summary>
        /// Check wether VisibilityFile and LanguageFile are true.
        /// </summary>
        /// <returns>Check wether file path is not NULL result</returns>
            public bool CheckVisibilityAndLanguageFile()
            {
                return base.CheckVisibilityAndLanguageFile();
            }

        /// <summary>
        /// Get file path of visibility.
        /// </summary>
        public void GetVisibilityFilePath()
        {
            // The visibility file value is stored as its string form, and setting the property
            // raises PropertyChanged.
            this.VisibilityFilePath = this.getVisibilityFile().ToString();

        }

        /// <summary>
        /// Set caption.
        /// </summary>
        /// <returns>true: Current mode is normal or simulator mode. false:Current mode is other.</returns>
        public bool SetCaption()
        {
            bool ret = true;

            // Only Normal and Sim set the button caption. Any other mode leaves the previous
            // ButtonCaption in place and makes the method return false.
            switch (this.usb_.GetSimMode())
            {
                case Usb.Usb.SimModes.Normal:

                    this.ButtonCaption = NORMAL_MODE_BUTTON_CAPTION;
                    break;

                case Usb.Usb.SimModes.Sim:
                    this.ButtonCaption = SIM_MODE_BUTTON_CAPTION;
                    break;

                default:
                    ret = false;
                    break;
            }

            // The screen caption and a new switching code are set even when the mode is
            // unrecognised, so the code on screen always matches the latest call.
            this.Caption = SIM_MODE_CAPTION;

            // A new code is made on every call, and callers compare InputSwitchCode against
            // CurrentSwitchCode. A code shown earlier stops matching once SetCaption runs again.
            this.currentSwitchCode_ = this.CreateSwitchingCode();

            // SWITCHING_CODE_CAPTION is used as a format string with the code as argument {0}.
            // Braces in that text that are not valid placeholders make string.Format throw.
            this.SwitchCodeCaption = string.Format(SWITCHING_CODE_CAPTION, this.currentSwitchCode_);

            return ret;
        }

        /// <summary>
        /// Get Sim Mode.
        /// </summary>
        /// <returns>Current Sim Mode</returns>
        public Usb.Usb.SimModes GetSimMode()
        {
            return this.usb_.GetSimMode();
        }

        /// <summary>
        /// Get function mode.
        /// </summary>
        /// <returns>Current function mode</returns>
        public Usb.Usb.NetworkModes GetFunctionMode()
        {
            return this.usb_.GetFunctionMode();
        }

        /// <summary>
        /// Whether reboot available or not
        /// </summary>
        /// <returns>result</returns>
        public bool IsAvailableReboot()
        {
            // リプートボタンの有効不可を取得する
            return this.usb_.IsAvailableReboot();
        }

        /// <summary>
        /// Whether MTON signal is ON or not
        /// </summary>
        /// <returns>result</returns>
        public bool IsMTONSignalOn()
        {
            return this.usb_.IsMTONSignalOn();
        }

        /// <summary>
        /// Create switching code.
        /// </summary>
        /// <returns>Switching code</returns>
        private int CreateSwitchingCode()
        {
            // Local time is used, so the code depends on the machine clock and time zone.
            DateTime date = System.DateTime.Now;
            // This is a plain sum of the six components, so it always lies between Year + 2 (month
            // 1, day 1, 0:00:00) and Year + 184 (12 + 31 + 23 + 59 + 59). Many different moments
            // give the same code, because a minute more and a second less leave the sum unchanged.
            int ret = date.Year + date.Month + date.Day + date.Hour + date.Minute + date.Second;
            return ret;
        }
    }
}
