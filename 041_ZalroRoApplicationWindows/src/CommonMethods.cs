using Microsoft.Win32;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.View;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.IOData;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DeviceValue;
using ZalroRo.Resource;
using ZalroRo.Service.Parameter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Xml;
using AutoAdjView = ZalroRo.Application.Windows.View.AutoAdjustmentWindow;


namespace ZalroRo.Application.Windows
{
	/// <summary>
	/// This class collects methods that is commonly used for windows in this program.
	/// </summary>
	public class CommonMethods
	{

        #region constant
        private static readonly string MESSAGE_OPENED_PARAMETER = LanguageXmlSettings.getValue("commonCantUseForOpenedParameterWindow");
        private static readonly string MESSAGE_OPENED_INDIRECT = LanguageXmlSettings.getValue("commonCantUseForOpenedIndirectWindow");
        private static readonly string MESSAGE_OPENED_PROGRAM = LanguageXmlSettings.getValue("commonCantUseForOpenedProgramWindow");
        private static readonly string MESSAGE_OPENED_FREE_CURVE = LanguageXmlSettings.getValue("commonCantUseForOpenedFreeCurvePatternWindow");
        private static readonly string MESSAGE_OPENED_OSCOLOSCOPE = LanguageXmlSettings.getValue("commonCantUseForOpenedOscilloscopeWindow");
        private static readonly string MESSAGE_OPENED_FREQUENCY_SPECTRUM = LanguageXmlSettings.getValue("commonCantUseForOpenedFrequencySpectrumWindow");
        private static readonly string MESSAGE_OPENED_FREQUENCY_RESPONSE = LanguageXmlSettings.getValue("commonCantUseForOpenedFrequencyResponseMeasurementWindow");
        private static readonly string MESSAGE_OPENED_STATUS_VIEW = LanguageXmlSettings.getValue("commonCantUseForOpenedStatusViewWindow");
        private static readonly string MESSAGE_OPENED_IOSTATUS_VIEW = LanguageXmlSettings.getValue("commonCantUseForOpenedIOStatusViewWindow");
        private static readonly string MESSAGE_OPENED_SWITCH_BOX = LanguageXmlSettings.getValue("commonCantUseForOpenedSwitchBoxWindow");
        private static readonly string MESSAGE_OPENED_RT_GAIN_ADJ = LanguageXmlSettings.getValue("commonCantUseForOpenedRealTimeGainAdjustmentWindow");
        private static readonly string MESSAGE_OPENED_AUTO_NOTCH = LanguageXmlSettings.getValue("commonCantUseForOpenedAutoNotchFilterWindow");
        private static readonly string MESSAGE_OPENED_AUTO_LEVEL_SET = LanguageXmlSettings.getValue("commonCantUseForOpenedAutoTuningLevelSettingWindow");
        private static readonly string MESSAGE_OPENED_AUTOMATIC_RESPONSE = LanguageXmlSettings.getValue("commonCantUseForOpenedAutomaticResponseAdjustmentWindow");
        private static readonly string MESSAGE_OPENED_AUTO_TUNING = LanguageXmlSettings.getValue("commonCantUseForOpenedAutoTuningWindow");
        private static readonly string MESSAGE_OPENED_POSITON_TEST = LanguageXmlSettings.getValue("commonCantUseForOpenedPositioningTestOperationWindow");
        private static readonly string MESSAGE_OPENED_SELF_DIAG = LanguageXmlSettings.getValue("commonCantUseForOpenedSelfDiagWindow");
        private static readonly string MESSAGE_OPENED_DEVICE_MONITOR = LanguageXmlSettings.getValue("commonCantUseForOpenedDeviceMonitorWindow");
        private static readonly string MESSAGE_OPENED_AUTO_TUNING_VIEW = LanguageXmlSettings.getValue("commonCantUseForOpenedAutoTuningWindowView");
        private static readonly string MESSAGE_OPENED_AUTO_ADJUSTMENT = LanguageXmlSettings.getValue("commonCantUseForOpenedAutoAdjustmentWindow");
        private static readonly string MESSAGE_OPENED_AUTO_ADJUSTMENT_VIEW = LanguageXmlSettings.getValue("commonCantUseForOpenedAutoAdjustmentWindowView");
        private static readonly string MESSAGE_OPENED_OBDELOR_VIEW = LanguageXmlSettings.getValue("commonCantUseForOpenedObdeLorWindow");

        private static readonly string ON_GOBACK_MESSAGE_OPENED_FREQUENCY_RESPONSE = LanguageXmlSettings.getValue("commonOnGobackCantUseForOpenedFrequencyResponseMeasurementWindow");
        private static readonly string ON_GOBACK_MESSAGE_OPENED_SELF_DIAG = LanguageXmlSettings.getValue("commonOnGobackCantUseForOpenedSelfDiagWindow");
        /// <summary>
        /// This reuses the normal already-open key rather than an on-goback key.
        /// </summary>
        private static readonly string ON_GOBACK_MESSAGE_OPENED_POSITON_TEST = LanguageXmlSettings.getValue("commonCantUseForOpenedPositioningTestOperationWindow");
        private static readonly string ON_GOBACK_MESSAGE_OPENED_AUTO_TUNING = LanguageXmlSettings.getValue("commonOnGobackCantUseForOpenedAutoTuningWindowView");
        private static readonly string ON_GOBACK_MESSAGE_OPENED_AUTO_ADJUSTMENT = LanguageXmlSettings.getValue("commonOnGobackCantUseForOpenedAutoAdjustmentWindowView");

        /// <summary>
        /// Value of Cvisibility setting file not found
        /// </summary>
        public readonly string MESSAGE_VISIBILITY_SETTING_ERROR = LanguageXmlSettings.getValue("visibilitySettingFileError");
        /// <summary>
        /// Value of Language setting file not found
        /// </summary>
        public readonly string MESSAGE_LANGUAGE_SETTING_EROR = LanguageXmlSettings.getValue("languageSettingFileError");

        private string DIALOG_TITLE = LanguageXmlSettings.getValue("softwereName");
        #endregion



        public bool IsInModal { get; set; }

        #region field

        private ResourceUtility.Function function = ResourceUtility.Function.Unknown;
        private ResourceUtility.FileType fileTypeGUI = ResourceUtility.FileType.Unknown;
        private ResourceUtility.FileType fileTypeSTD = ResourceUtility.FileType.Unknown;
        private ResourceUtility.FileType fileTypeDAT = ResourceUtility.FileType.Unknown;
        private ResourceUtility.FileType fileTypeVIS = ResourceUtility.FileType.Unknown;
        private string motorClassification = ResourceUtility.MOTORCLS_ALL;
        private int modalCount = 0;

        #endregion


        public CommonMethods()
        {
            // The title is read again at construction, so each instance takes the value current at
            // that time.
            DIALOG_TITLE = LanguageXmlSettings.getValue("softwereName");
        }

        /// <summary>
        /// Control Visibility Setting
        /// </summary>
        /// <param name="win">Subject window instance</param>
        /// <param name="fn"></param>
        /// <returns>Whether to set true / false to success</returns>
        /// <remarks></remarks>
        public bool SetUIVisibility(Window win, string fn)
        {
            bool ret = true;
            try
            {
                // Each Control element names a control and a visibility value. Both attributes
                // pass through getTranslatedValue before they are compared.
                foreach (XmlNode xn in XmlDocuments.GetXmlDocument(fn).GetElementsByTagName("Control"))
                {
                    FrameworkElement fn_ctrl = GetFwElementByName(win, LanguageXmlSettings.getTranslatedValue(xn.Attributes["name"]));
                    // Names with no matching control in the window are skipped silently. Any
                    // visibility value other than the three exact, case-sensitive strings leaves
                    // the control as it is.
                    if (fn_ctrl != null)
                    {
                        if (LanguageXmlSettings.getTranslatedValue(xn.Attributes["visibility"]) == "Hidden")
                        {
                            fn_ctrl.Visibility = Visibility.Hidden;
                        }
                        else if (LanguageXmlSettings.getTranslatedValue(xn.Attributes["visibility"]) == "Visible")
                        {
                            fn_ctrl.Visibility = Visibility.Visible;
                        }
                        else if (LanguageXmlSettings.getTranslatedValue(xn.Attributes["visibility"]) == "Collapsed")
                        {
                            fn_ctrl.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Check whether the visible setting of the control exists or not
        /// </summary>
        /// <returns>Whether file exist or not</returns>
        /// <remarks></remarks>
        public bool CheckVisibilityFileExistence()
        {
            // The existence check resolves through getVisibilityFile, so it depends on the current
            // function, VIS file type, series, data version and working directory.
            if (System.IO.File.Exists(getVisibilityFile().ToString()) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Acquire the type of the open target window.
        /// </summary>
        /// <param name="types">List of window types</param>
        /// <param name="offWin">Window which you do not want to check (Not display and is not in focus)</param>
        /// <returns>Window type which is type of the first window open</returns>
        /// <remarks></remarks>

        public static Type IsWindowDisplayed(List<Type> types, Window offWin)
        {
            return GetDisplayedWindowType(types, offWin);
        }

        /// <summary>
        /// Returns the matching window instance rather than its type, using the same search rules
        /// as GetDisplayedWindowType.
        /// </summary>
        public static Window GetWindowDisplayed(List<Type> types, Window offWin)
        {
            Tuple<Window, Type> result = FindDisplayedWindow(types, offWin);
            if (result != null)
            {
                return result.Item1;
            }
            return null;
        }
        private static Tuple<Window, Type> FindDisplayedWindow(List<Type> types, Window offWin)
        {
            // Windows are checked in Application.Current.Windows order, and the first visible
            // window matching any listed type wins. The order of the types list only decides which
            // entry is reported when one window matches several types.
            foreach (Window win in System.Windows.Application.Current.Windows)
            {
                if (win != offWin && win.IsVisible)
                {
                    IFileViewableWindow viewer = win as IFileViewableWindow;
                    // Windows that are only viewing a file are skipped. Such a window never blocks
                    // an operation, even when its type is in the list.
                    if (viewer != null && viewer.IsFileViewer)
                    {
                        continue;
                    }

                    Type type = win.GetType();
                    foreach (Type matched in types)
                    {
                        // A concrete type must match exactly, so subclasses are not matched. An
                        // interface entry matches any window that implements it. The returned Type
                        // is the list entry, not the window's runtime type, so callers can pass it
                        // straight to GetMessageAlreadyOpend, which compares against interface
                        // types such as IOscilloscopeWindow.
                        if (type == matched || matched.IsInterface && matched.IsInstanceOfType(win))
                        {
                            return new Tuple<Window, Type>(win, matched);
                        }
                    }
                }
            }
            // null means no visible matching window other than offWin. That includes an empty
            // types list.
            return null;
        }

        public static Type GetDisplayedWindowType(List<Type> types, Window offWin)
        {
            Tuple<Window, Type> result = FindDisplayedWindow(types, offWin);
            if (result != null)
            {
                return result.Item2;
            }
            return null;
        }


        /// <summary>
        /// オシロスコープ系のウィンドウかを判定する
        /// </summary>
        /// <param name="window">ウィンドウ</param>
        /// <returns>オシロスコープ系のウィンドウである場合は、true</returns>
        /// <remarks></remarks>
        public static bool IsOscilloscopeWindow(Window window)
        {
            IOscilloscopeWindow osciWin = window as IOscilloscopeWindow;
            if(osciWin == null)
            {
                return false;
            }
            // Oscilloscope windows that are only viewing a file are not counted. This matches the
            // file-viewer skip in FindDisplayedWindow.
            return !osciWin.IsFileViewer; // ファイル表示用は対象外とする
        }

        /// <summary>
        /// Acquire the type of the open target window.
        /// </summary>
        /// <param name="types">List of window types</param>
        /// <returns>Window type which is type of the first window open</returns>
        /// <remarks></remarks>
        public Type IsWindowDisplayed(List<Type> types)
        {
            // A null offWin excludes nothing, because no window equals null.
            return IsWindowDisplayed(types, null);
        }

        /// <summary>
        /// Acquire the type of the open target window.
        /// </summary>
        /// <param name="type">Window type</param>
        /// <param name="OffWin">Window which you do not want to check (Not display and is not in focus)</param>
        /// <returns>Window type which is type of the first window open</returns>
        /// <remarks></remarks>
        public static Type IsWindowDisplayed(Type type, Window offWin)
        {
            return IsWindowDisplayed(new List<Type>() { type }, offWin);
        }

        /// <summary>
        /// Acquire the type of the open target window.
        /// </summary>
        /// <param name="type">Window type</param>
        /// <returns>Window type which is type of the first window open</returns>
        /// <remarks></remarks>
        public static Type IsWindowDisplayed(Type type)
        {
            return IsWindowDisplayed(type, null);
        }

        /// <summary>
        /// Open the window of the target.
        /// </summary>
        /// <param name="type">Window type</param>
        /// <returns>Window class</returns>
        /// <remarks></remarks>
        public WindowBase GetWindowByType(Type type)
        {
            // Returns the first window whose exact type matches, visible or not. It returns null
            // when that window does not derive from WindowBase.
            foreach (Window win in System.Windows.Application.Current.Windows)
            {
                if (win.GetType() == type)
                {
                    return win as WindowBase;
                }
            }
            return null;
        }

        /// <summary>
        /// Open the window of the target.
        /// </summary>
        /// <param name="type">Window type</param>
        /// <param name="offWin ">Off Window</param>
        /// <returns>Window class</returns>
        /// <remarks></remarks>
        public WindowBase GetWindowByType(Type type, Window offWin)
        {
            foreach (Window win in System.Windows.Application.Current.Windows)
            {
                if (win.GetType() == type && win != offWin)
                {
                    return win as WindowBase;
                }
            }

            return null;
        }

        /// <summary>
        /// Get FrameworkElement control from specified window (looking forward to recursive call)
        /// </summary>
        /// <param name="ctrl">window instance</param>
        /// <param name="name">name of control to be searched (group, label, etc.)</param>
        /// <returns>FrameworkElement</returns>
        /// <remarks></remarks>
        public FrameworkElement GetFwElementByName(FrameworkElement ctrl, string name)
        {
            // The search is depth-first, and the first control whose Name equals the given name is
            // returned, so duplicate names resolve to the earliest one in tree order. Only the
            // branches listed below are followed. Controls reachable only through a template, a
            // Decorator such as Border, or a non-FrameworkElement content are never found.
            if (System.Convert.ToString(ctrl.Name) == name)
            {
                return ctrl;
            }
            else if (ctrl is ContentControl)
            {
                // Window and UserControl are ContentControls, so a window reaches its layout
                // through this branch.
                ContentControl cCtrl = ctrl as ContentControl;

                if ((cCtrl.Content is FrameworkElement))
                {
                    return this.GetFwElementByName( (cCtrl.Content as FrameworkElement) , name);
                }

                // A ContentControl whose content is not a FrameworkElement (for example plain
                // text) ends the search down this branch.
                return null;
            }
            else if (ctrl is System.Windows.Controls.ItemsControl)
            {
                // Only items that are themselves FrameworkElements are searched. Data-bound items
                // and item containers generated from them are not.
                foreach (var child in (ctrl as System.Windows.Controls.ItemsControl).Items)
                {
                    if (child is FrameworkElement)
                    {
                        FrameworkElement item = this.GetFwElementByName(child as FrameworkElement, name);
                        if(item != null)
                        {
                            return item;
                        }
                    }
                }

            }
            else if (ctrl is Page)
            {
                Page page = ctrl as Page;

                if ((page.Content is FrameworkElement))
                {
                    return this.GetFwElementByName(page.Content as FrameworkElement, name);
                }
                return null;
            }
            else if (ctrl is Panel)
            {
                // Each child is typed as FrameworkElement here. A Panel holding a UIElement that
                // is not a FrameworkElement throws InvalidCastException.
                foreach (FrameworkElement child in (ctrl as Panel).Children)
                {
                    FrameworkElement item = this.GetFwElementByName(child, name);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            else if (ctrl is ToolBarTray)
            {
                foreach (ToolBar child in (ctrl as ToolBarTray).ToolBars)
                {
                    FrameworkElement item = this.GetFwElementByName(child, name);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Acquire Visibility file - Visibility settings
        /// </summary>
        /// <returns>Uri of setting file</returns>
        /// <remarks>Function separation, File type, CommonData extension, Edit Mode separation, Target device enabled / disabled, Target motor disabling motor, Extended file version information</remarks>
        public Uri getVisibilityFile()
        {
            ResourceUtility.Function function = getFunction();
            ResourceUtility.FileType fileType = getFileTypeVIS();
            GlobalVariableSet gvs = GlobalVariableSet.Instance;
            string series = "";
            // The series stays empty unless the global SERIES value exists and is typed exactly as
            // String.
            if (gvs.Contains(GlobalVariableSet.GlobalKeys.SERIES) 
                && gvs.GetValueType(GlobalVariableSet.GlobalKeys.SERIES) == typeof(String))
            {
                series = gvs.GetValue(GlobalVariableSet.GlobalKeys.SERIES) as String;
            }

            return getVisibilityFile(series, function, fileType);
        }

        /// <summary>
        /// Acquire Visibility file - Visibility settings
        /// </summary>
        /// <param name="series">series name</param>
        /// <param name="function">function information</param>
        /// <param name="fileType">file type</param>
        /// <returns>Uri of setting file</returns>
        /// <remarks>Function separation, File type, CommonData extension, Edit Mode separation, Target device enabled / disabled, Target motor disabling motor, Extended file version information</remarks>
        public Uri getVisibilityFile(string series, ResourceUtility.Function function, ResourceUtility.FileType fileType)
        {
            // When no data version is set, the fixed default version string is used so that the
            // folder path can still be built.
            string version = GlobalVariableSet.getDataVersion();
            if (string.IsNullOrEmpty(version))
            {
                version = "A000_000";
            }
            string path = GlobalVariableSet.getMergedVisibilitiesRelativePath(version);
            string commonPath = GlobalVariableSet.getCommonDataRelativePath();
            string fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Visibility,
                                                          series,
                                                          ResourceUtility.ConvFunctionString(function),
                                                          fileType,
                                                          ResourceUtility.MOTORCLS_ALL, "", true);
            string executionPath = System.Environment.CurrentDirectory;
            string resultPath = System.IO.Path.Combine(executionPath, path, fileName);

            // These two visibility file types live in the common data folder rather than the
            // version-specific merged folder.
            if (fileType == ResourceUtility.FileType.VIS_SelectDeviceMotor
                || fileType == ResourceUtility.FileType.VIS_SelectMenu)
            {
                resultPath = System.IO.Path.Combine(executionPath, commonPath, fileName);
            }

            // The path is already absolute, because CurrentDirectory is combined in. Marking it
            // Relative just means ToString() returns the path text unchanged for File.Exists and
            // for callers.
            return new Uri(resultPath, UriKind.Relative);
        }

        /// <summary>
        /// Acquire view form setting file - UI settings
        /// </summary>
        /// <returns>Uri of setting file</returns>
        /// <remarks>Function separation, File type, CommonData extension, Edit Mode separation, Target device enabled / disabled, Target motor disabling motor, Extended file version information</remarks>
        public string getSettingsFile()
        {
            string version = GlobalVariableSet.getDataVersion();
            if (string.IsNullOrEmpty(version))
            {
                version = "A000_000";
            }
            string path = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(version);
            ResourceUtility.Function function = getFunction();
            ResourceUtility.FileType fileType = getFileTypeGUI();
            string motorClassification = getMotorClassification();
            GlobalVariableSet gvs = GlobalVariableSet.Instance;
            string series = "";
            if (gvs.Contains(GlobalVariableSet.GlobalKeys.SERIES)
                && gvs.GetValueType(GlobalVariableSet.GlobalKeys.SERIES) == typeof(String))
            {
                series = gvs.GetValue(GlobalVariableSet.GlobalKeys.SERIES) as String;
            }
            string fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting,
                                           series,
                                           ResourceUtility.ConvFunctionString(function),
                                           fileType, motorClassification, "", true);
            // Unlike the visibility file, this uses the current motor classification rather than
            // MOTORCLS_ALL, and it always uses the version folder.
            string resultPath = System.IO.Path.Combine(System.Environment.CurrentDirectory, path, fileName);
            return new Uri(resultPath, UriKind.Relative).ToString();
        }

        /// <summary>
        /// Set Function
        /// </summary>
        /// <param name="value">Function</param>
        /// <remarks></remarks>
        public void SetFunction(ResourceUtility.Function value)
        {
            function = value;
        }

        /// <summary>
        /// Acquire Function
        /// </summary>
        /// <returns>Function</returns>
        /// <remarks></remarks>
        public ResourceUtility.Function getFunction()
        {
            return function;
        }

        /// <summary>
        /// Set type of setting file (GUI)
        /// </summary>
        /// <param name="value">Type of setting file (GUI)</param>
        /// <remarks></remarks>
        public void SetFileTypeGUI(ResourceUtility.FileType value)
        {
            fileTypeGUI = value;
        }

        /// <summary>
        /// Acquire type of setting file (GUI)
        /// </summary>
        /// <returns>Type of setting file (GUI)</returns>
        /// <remarks></remarks>
        public ResourceUtility.FileType getFileTypeGUI()
        {
            return fileTypeGUI;
        }

        /// <summary>
        /// Set type of setting file (STD)
        /// </summary>
        /// <param name="value">Type of setting file (STD)</param>
        /// <remarks></remarks>
        public void SetFileTypeSTD(ResourceUtility.FileType value)
        {
            fileTypeSTD = value;
        }

        /// <summary>
        /// Acquire type of setting file (STD)
        /// </summary>
        /// <returns>Type of setting file (STD)</returns>
        /// <remarks></remarks>
        public ResourceUtility.FileType getFileTypeSTD()
        {
            return fileTypeSTD;
        }

        /// <summary>
        /// Set type of setting file (DAT)
        /// </summary>
        /// <param name="value">Type of setting file (DAT)</param>
        /// <remarks></remarks>
        public void SetFileTypeDAT(ResourceUtility.FileType value)
        {
            fileTypeDAT = value;
        }

        /// <summary>
        /// Acquire type of setting file (DAT)
        /// </summary>
        /// <returns>Type of setting file (DAT)</returns>
        /// <remarks></remarks>
        public ResourceUtility.FileType getFileTypeDAT()
        {
            return fileTypeDAT;
        }

        /// <summary>
        /// Set type of setting file (VIS)
        /// </summary>
        /// <param name="value">Type of setting file (VIS)</param>
        /// <remarks></remarks>
        public void SetFileTypeVIS(ResourceUtility.FileType value)
        {
            fileTypeVIS = value;
        }

        /// <summary>
        /// Acquire type of setting file (VIS)
        /// </summary>
        /// <returns>Type of setting file (VIS)</returns>
        /// <remarks></remarks>
        public ResourceUtility.FileType getFileTypeVIS()
        {
            return fileTypeVIS;
        }

        /// <summary>
        /// Set motor type
        /// </summary>
        /// <param name="value">Motor type</param>
        /// <remarks></remarks>
        public void SetFileTypeMotorClassification(string value)
        {
            motorClassification = value;
        }

        /// <summary>
        /// Acquire current motor type
        /// </summary>
        /// <returns>Motor type</returns>
        /// <remarks></remarks>
        public string getMotorClassification()
        {
            return motorClassification;
        }

		/// <summary>
		/// Remove the double quotation of the header (specify the string that was wrapped in double quotation because it is recognized as XmlAttribute object unintentionally to the contents of the header of MenuItem, TabItem, Button etc.)
		/// </summary>
		/// <param name="ctrl"></param>
		/// <remarks></remarks>
		public static void UnQuoteControlHeader(FrameworkElement ctrl)
        {
            XmlAttribute attr;

            // Only MenuItem and TabItem headers and Button content are unquoted here. A Button is
            // also a ContentControl, so it falls through to the recursion below as well.
            if (ctrl is MenuItem)
            {
                MenuItem menuItem = ctrl as MenuItem;
                if ((menuItem.Header is XmlAttribute))
                {
                    attr = menuItem.Header as XmlAttribute;
                    menuItem.Header = attr.Value;
                }
            }
            else if (ctrl is TabItem)
            {
                TabItem tabItem = ctrl as TabItem;
                if ((tabItem.Header is XmlAttribute))
                {
                    attr = tabItem.Header as XmlAttribute;
                    tabItem.Header = attr.Value;
                }
            }
            else if (ctrl is Button)
            {
                Button button = ctrl as Button;
                if ((button.Content is XmlAttribute))
                {
                    attr = button.Content as XmlAttribute;
                    button.Content = attr.Value;
                }
            }

            // This is a separate if, not else-if, so a MenuItem, TabItem or Button also has its
            // children walked, but only through the ItemsControl, Page or Panel branches and not
            // through ToolBarTray.
            if (ctrl is ContentControl)
            {
                ContentControl ContentControl = ctrl as ContentControl;

                if ((ContentControl.Content is FrameworkElement))
                {
                    UnQuoteControlHeader(ContentControl.Content as FrameworkElement);
                    return;
                }
            }
            else if (ctrl is System.Windows.Controls.ItemsControl)
            {
                foreach (var child in (ctrl as System.Windows.Controls.ItemsControl).Items)
                {

                    if (child is FrameworkElement)
                    {
                        UnQuoteControlHeader(child as FrameworkElement);
                    }
                }
            }
            else if (ctrl is Page)
            {
                Page page = ctrl as Page;

                if ((page.Content is FrameworkElement))
                {
                    UnQuoteControlHeader(page.Content as FrameworkElement);
                    return;
                }
            }
            else if (ctrl is Panel)
            {
                foreach (FrameworkElement child in (ctrl as Panel).Children)
                {
                    UnQuoteControlHeader(child);
                }
            }
        }
        //END OF- UnQuoteControlHeader()

        /// <summary>
        /// Get Conversion Message applicable to target window type
        /// </summary>
        /// <param name="windowType">target window type to be converted</param>
        /// <returns>Conversion Message</returns>
        /// <remarks></remarks>
        public static string GetMessageAlreadyOpend(Type windowType)
        {
            string ret = "";

            //type unspecified or not set

            if (windowType == null)
            {
                return ret;
            }

            // Types are compared by exact equality, not by inheritance. Interface entries match
            // only when the caller passes the interface type itself, as FindDisplayedWindow does.
            if (windowType == typeof(ParameterSettingWindow))
            {
                ret = MESSAGE_OPENED_PARAMETER;
            }
            else if (windowType == typeof(ProgramSettingWindow))
            {
                ret = MESSAGE_OPENED_PROGRAM;
            }
            else if (windowType == typeof(IndirectDataSettingWindow))
            {
                ret = MESSAGE_OPENED_INDIRECT;
            }
            else if (windowType == typeof(IStatusDisplayWindow))
            {
                ret = MESSAGE_OPENED_STATUS_VIEW;
            }
            else if (windowType == typeof(IOStatusViewWindowVPH))
            {
                ret = MESSAGE_OPENED_IOSTATUS_VIEW;
            }
            else if (windowType == typeof(DeviceMonitorWindow))
            {
                ret = MESSAGE_OPENED_DEVICE_MONITOR;
            }
            else if (windowType == typeof(IOscilloscopeWindow))
            {
                ret = MESSAGE_OPENED_OSCOLOSCOPE;
            }
            else if (windowType == typeof(FrequencySpectrumWindow))
            {
                ret = MESSAGE_OPENED_FREQUENCY_SPECTRUM;
            }
            else if (windowType == typeof(FrequencyResponseMeasurementWindow))
            {
                ret = MESSAGE_OPENED_FREQUENCY_RESPONSE;
            }
            else if (windowType == typeof(SelfDiagWindow))
            {
                ret = MESSAGE_OPENED_SELF_DIAG;
            }
            else if (windowType == typeof(AutoTuningLevelSettingWindow))
            {
                ret = MESSAGE_OPENED_AUTO_LEVEL_SET;
            }
            else if (windowType == typeof(RealTimeGainAdjustmentWindow))
            {
                ret = MESSAGE_OPENED_RT_GAIN_ADJ;
            }
            else if (windowType == typeof(PositioningTestOperationWindow))
            {
                ret = MESSAGE_OPENED_POSITON_TEST;
            }
            else if (windowType == typeof(SwitchBoxWindowVPH))
            {
                ret = MESSAGE_OPENED_SWITCH_BOX;
            }
            else if (windowType == typeof(AutoTuningWindow))
            {
                ret = MESSAGE_OPENED_AUTO_TUNING_VIEW;
            }
            else if (windowType == typeof(AutoAdjustmentWindow))
            {
                ret = MESSAGE_OPENED_AUTO_ADJUSTMENT_VIEW;
            }
            else if (windowType == typeof(IObdeLorTopWindow))
            {
                ret = MESSAGE_OPENED_OBDELOR_VIEW;
            }
            else
            {
                // An unlisted type gets a visible placeholder instead of an empty string, so a
                // missing mapping shows up in the dialog.
                ret = "<<<<<  Unknown Window Type  >>>>>";
            }

            // This is reached only when a listed type's localized message came back empty.
            if (ret == "")
            {
                ret = "<<<<<  Message Not Registed TYPE=" + windowType + "  >>>>>";
            }
            return ret;
        }

        /// <summary>
        /// 画面からGoBackする際に、GoBackを制限する対象の画面メッセージを取得
        /// </summary>
        /// <param name="windowType">変換する対象のウィンドウ型</param>
        /// <returns>変換されたメッセージ</returns>
        /// <remarks></remarks>
        public static string GetMessageAlreadyOpendOnGoback(Type windowType)
        {
            string ret = "";

            //型が不明かセットされていない

            if (windowType == null)
            {
                return ret;
            }

            // Only five window types can limit going back. Any other type gets the unknown-type
            // placeholder.
            if (windowType == typeof(FrequencyResponseMeasurementWindow))
            {
                ret = ON_GOBACK_MESSAGE_OPENED_FREQUENCY_RESPONSE;
            }
            else if (windowType == typeof(SelfDiagWindow))
            {
                ret = ON_GOBACK_MESSAGE_OPENED_SELF_DIAG;
            }
            else if (windowType == typeof(PositioningTestOperationWindow))
            {
                ret = ON_GOBACK_MESSAGE_OPENED_POSITON_TEST;
            }
            else if (windowType == typeof(AutoTuningWindow))
            {
                ret = ON_GOBACK_MESSAGE_OPENED_AUTO_TUNING;
            }
            else if (windowType == typeof(AutoAdjustmentWindow))
            {
                ret = ON_GOBACK_MESSAGE_OPENED_AUTO_ADJUSTMENT;
            }
            else
            {
                ret = "<<<<<  Unknown Window Type  >>>>>";
            }

            if (ret == "")
            {
                ret = "<<<<<  Message Not Registed TYPE=" + windowType + "  >>>>>";
            }
            return ret;
        }

        /// <summary>
        /// Confirm whether to allow forced termination (default True: forced termination allowed) Function that can be overridden, called only if closing is specified from the outside
        /// </summary>
        /// <returns>Whether to forcibly quit</returns>
        /// <remarks></remarks>
        public virtual bool ForcedQuit()
        {
            return true;
        }

        /// <summary>
        /// Get the first character of the specified value object
        /// </summary>
        /// <param name="candidate"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual int GetTargetIndex(string candidate, string input)
        {
            int index = 0;
            // Candidates are separated by "|". The result is the zero-based position of the first
            // exact, case-sensitive match. No match returns 0, so the caller cannot tell a missing
            // input from a match on the first entry. Example: "A|B|C" with "C" gives 2, and with
            // "X" gives 0.
            string[] arr = candidate.Split(Convert.ToChar("|"));
            if (arr.Contains(input))
            {
                for (int i = 0; i <= arr.Count() - 1; i++)
                {
                    if (arr[i] == input)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Convert from Enum Key to letter character
        /// </summary>
        /// <param name="key">Enum Key value</param>
        /// <returns>Character string</returns>
        /// <remarks></remarks>
        public char KeyToChar(Key key)
        {
            // Both the number row and the numeric keypad map to the same digits, and Subtract and
            // OemMinus both map to '-'. Letters are always uppercase because modifier keys are
            // ignored. Any other key returns '\0', which callers can test for.
            switch (key) {
                case Key.A:
                    return 'A';
                case Key.Add:
                    return '+';
                case Key.B:
                    return 'B';
                case Key.C:
                    return 'C';
                case Key.D:
                    return 'D';
                case Key.D0:
                    return '0';
                case Key.D1:
                    return '1';
                case Key.D2:
                    return '2';
                case Key.D3:
                    return '3';
                case Key.D4:
                    return '4';
                case Key.D5:
                    return '5';
                case Key.D6:
                    return '6';
                case Key.D7:
                    return '7';
                case Key.D8:
                    return '8';
                case Key.D9:
                    return '9';
                case Key.E:
                    return 'E';
                case Key.F:
                    return 'F';
                case Key.G:
                    return 'G';
                case Key.H:
                    return 'H';
                case Key.I:
                    return 'I';
                case Key.J:
                    return 'J';
                case Key.K:
                    return 'K';
                case Key.L:
                    return 'L';
                case Key.M:
                    return 'M';
                case Key.N:
                    return 'N';
                case Key.NumPad0:
                    return '0';
                case Key.NumPad1:
                    return '1';
                case Key.NumPad2:
                    return '2';
                case Key.NumPad3:
                    return '3';
                case Key.NumPad4:
                    return '4';
                case Key.NumPad5:
                    return '5';
                case Key.NumPad6:
                    return '6';
                case Key.NumPad7:
                    return '7';
                case Key.NumPad8:
                    return '8';
                case Key.NumPad9:
                    return '9';
                case Key.O:
                    return 'O';
                case Key.P:
                    return 'P';
                case Key.Q:
                    return 'Q';
                case Key.R:
                    return 'R';
                case Key.S:
                    return 'S';
                case Key.Subtract:
                    return '-';
                case Key.OemMinus:
                    return '-';
                case Key.T:
                    return 'T';
                case Key.U:
                    return 'U';
                case Key.V:
                    return 'V';
                case Key.W:
                    return 'W';
                case Key.X:
                    return 'X';
                case Key.Y:
                    return 'Y';
                case Key.Z:
                    return 'Z';
                default:
                    return '\0';
            }
        }

        /// <summary>
        /// コンボボックスの選択アイテム判定
        /// </summary>
        /// <param name="cmb">コンボボックスのインスタンス</param>
        /// <param name="index">判定する対象のインデックス</param>
        /// <returns>False:アイテムが未選択</returns>
        /// <remarks></remarks>
        public static bool CheckComboBoxIndex(ComboBox cmb, int index)
        {
            bool ret = false;

            // The check is true only when index is in 0..Count-1. A value of -1 marks nothing
            // selected. Other negative values below -1 pass the test.
            if (index != -1 && cmb.Items.Count > index)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Get (setting / speed) unit taking setting conversion into consideration
        /// </summary>
        /// <param name="settingUnit">setting unit</param>
        /// <param name="commandUnit">setting conversion value</param>
        /// <returns>Unit</returns>
        /// <remarks></remarks>
        public static string GetCurrentSettingUnit(string settingUnit, double commandUnit)
        {
            return settingUnit;
        }

        /// <summary>
        /// Display the specified window modal, close (hide) the window to control the parent window
        /// </summary>
        /// <param name="parent">parent window</param>
        /// <param name="dialog">subwindow (not closed)</param>
        /// <param name="closedAction">After modal</param>
        /// <remarks></remarks>
        public void ShowWinModalDialog(Window parent, Window dialog, Action<Window> closedAction)
        {
            // Back up current parent window Enable status
            bool oldIsEnabled = parent.IsEnabled;

            // Handler for control processing on subwindow close
            EventHandler dialog_closed = null;
            // Assigning the lambda to a variable that was declared first lets the handler refer to
            // itself, so it can unsubscribe on the first close. If the same dialog is shown again,
            // handlers from earlier calls cannot pile up.
            dialog_closed = (object sender, EventArgs e) =>
            {
                dialog.Closed -= dialog_closed;
                modalCount--;

                // IsInModal is one flag shared by every modal shown through this instance. If
                // outside code has already cleared it, this handler returns early. The parent
                // then keeps IsEnabled false, and closedAction is never invoked.
                if (IsInModal == false)
                {
                    return;
                }

                // modal cancellation
                dialog.Owner = null;

                // Restore parent window
                parent.IsEnabled = oldIsEnabled;
                // The parent's enabled state is restored to the value captured before it was
                // disabled, not forced to true. A parent that was already disabled stays disabled.
                IsInModal = modalCount > 0;

                // Processing after modal
                closedAction(dialog);
            };

            // Attach a handler that subscribes subwindow shutdown event
            dialog.Closed += dialog_closed;

            // Disabled parent window instance
            parent.IsEnabled = false;
            // The parent is disabled and the flag is set before Show(). Show() does not block, so
            // this is what makes the dialog behave as modal while the caller keeps running. The
            // owner is set after Show().
            modalCount++;
            IsInModal = true;

            // Show sub window
            dialog.Show();
            // Setting Owner keeps the dialog above the parent and ties it to the parent's minimise
            // and close. The close handler clears Owner again before the parent is re-enabled.
            dialog.Owner = parent;
        }

        /// <summary>
        /// int type value (Bit string)--Extract what type of Bit is in this string conversion order and return to Boolean
        /// </summary>
        /// <param name="value">int</param>
        /// <param name="pos">Position</param>
        /// <returns>Extracted value</returns>
        /// <remarks></remarks>
        public static bool GetBitDataFromInt(int value, int pos)
        {
            // Convert.ToString(value, 2) writes negative ints as their full 32-bit
            // two's-complement form, so every position 0..31 is readable for them. For
            // non-negative values leading zeros are dropped, which is why a short string needs the
            // length guard below. Example: value 5 gives "101"; pos 0 reads the last character "1"
            // (true), pos 1 reads "0" (false), pos 2 reads "1" (true), and pos 3 or more hits the
            // guard and returns false.
            string binStr = Convert.ToString(value, 2);
            // Extraction is also possible when data is short

            if (binStr.Length <= pos)
            {
                return false;
            }

            // Position counts from the right end of the string, so pos 0 is the least significant
            // bit. For "101" with pos 1 the start index is 3 - 1 - 1 = 1. A negative pos makes the
            // start index run past the end of the string and throws instead of returning false.
            if (binStr.Substring(binStr.Length - pos - 1,1) == "1")
            {
                return true;
            }

            return false;
        }

    }
}
