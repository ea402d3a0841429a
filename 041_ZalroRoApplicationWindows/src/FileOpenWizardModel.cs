/*
 * Holds the bindable state of a file-open wizard. An XML settings file supplies units, ranges,
 * precisions, initial values, tooltips, headers and marker images, and a plain-text measurement
 * file then supplies target positions and deviations. The settings must be read before the import,
 * because the import checks its derived stroke and interval against the limits and precisions the
 * settings set. The import infers the marker position from the order and sign of the targets, then
 * fills stroke, interval and, for the INC encoder, the starting offset. A final step copies the
 * choices and both value lists into DataSet, which must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows.Media.Imaging;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Log;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using static ZalroRo.Application.Data.SetFreeCurvePatternDataSet;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// ファイルオープンウィザード用のModelクラス
    /// </summary>
    public class FileOpenWizardModel : ModelBase
    {
        #region フィールド

        /// <summary>
        /// Unit labels are looked up once per instance, at construction. The settings reader falls
        /// back to them when a node's unit attribute is missing or translates to an empty string.
        /// The stroke and interval labels come from the same key.
        /// </summary>
        private readonly string ENCODER_RESOLUTION_UNIT = LanguageXmlSettings.getTranslatedValue("_@_settings.common_unit_um");
        private readonly string IPU_MAGNIFICATION_UNIT = LanguageXmlSettings.getTranslatedValue("_@_settings.common_unit_magnification");
        private readonly string MEASUREMENT_STROKE_UNIT = LanguageXmlSettings.getTranslatedValue("_@_settings.common_unit_mm");
        private readonly string MEASUREMENT_INTERVAL_UNIT = LanguageXmlSettings.getTranslatedValue("_@_settings.common_unit_mm");
        /// <summary>
        /// Column headers for the two encoder types, filled from the marker_position node.
        /// TargetPositionHeader picks one of them by EncoderINCIsCheck. They stay empty if the node
        /// lacks these attributes.
        /// </summary>
        private string incHeader_ = "";
        private string absHeader_ = "";
        /// <summary>
        /// Six full image paths filled by the settings reader. Indexes 0 to 2 hold the INC middle,
        /// start and end images, and 3 to 5 hold the ABS ones in the same order;
        /// GetCurrentMarkerPositionImagePaths relies on this layout. Until the settings are read
        /// every entry is null, and LoadBitmapSource then uses the placeholder because File.Exists
        /// returns false for null.
        /// </summary>
        private string[] markerPositionImagePaths = new string[6];
        /// <summary>
        /// Element and attribute names that the settings reader matches exactly by name. Each
        /// element kind is searched for anywhere in the document, not only under a fixed parent.
        /// </summary>
        private const string XML_MARKER_POSITION_NODE = "marker_position";
        private const string XML_ENCODER_RESOLUTION_NODE = "encoder_resolution";
        private const string XML_IPU_MAGNIFICATION_NODE = "ipu_magnification";
        private const string XML_MESUREMENT_STROKE_NODE = "measurement_stroke";
        private const string XML_MESUREMENT_INTERVAL_NODE = "measurement_interval";
        private const string XML_ENCODER_TYPE_NODE = "encoder_type";
        private const string XML_INC_HEADER_ATTRIBUTE = "inc_header";
        private const string XML_ABS_HEADER_ATTRIBUTE = "abs_header";
        private const string XML_INC_START_POSITION_IMAGE_ATTRIBUTE = "inc_start_position_image";
        private const string XML_INC_MIDDLE_POSITION_IMAGE_ATTRIBUTE = "inc_middle_position_image";
        private const string XML_INC_END_POSITION_IMAGE_ATTRIBUTE = "inc_end_position_image";
        private const string XML_ABS_START_POSITION_IMAGE_ATTRIBUTE = "abs_start_position_image";
        private const string XML_ABS_MIDDLE_POSITION_IMAGE_ATTRIBUTE = "abs_middle_position_image";
        private const string XML_ABS_END_POSITION_IMAGE_ATTRIBUTE = "abs_end_position_image";
        private const string XML_MIDDLE_TOOLTIP_ATTRIBUTE = "middle_tooltip";
        private const string XML_START_TOOLTIP_ATTRIBUTE = "start_tooltip";
        private const string XML_END_TOOLTIP_ATTRIBUTE = "end_tooltip";
        private const string XML_INIT_VALUE_ATTRIBUTE = "init_value";
        private const string XML_UNIT_ATTRIBUTE = "unit";
        private const string XML_PRECISION_ATTRIBUTE = "precision";
        private const string XML_MIN_VALUE_ATTRIBUTE = "min_value";
        private const string XML_MAX_VALUE_ATTRIBUTE = "max_value";
        private const string XML_TOOLTIP_ATTRIBUTE = "tooltip";
        private const string XML_INC_TOOLTIP_ATTRIBUTE = "inc_tooltip";
        private const string XML_ABS_TOOLTIP_ATTRIBUTE = "abs_tooltip";

        /// <summary>
        /// Filled by the import: the targets in file order, and the deviations from lines whose
        /// first token is "1". Both lists are cleared at the start of each import. The starting
        /// offset is computed from the smallest target.
        /// </summary>
        private List<double> targetsValues = new List<double>();
        private List<double> deviationsValues = new List<double>();

        /// <summary>
        /// Placeholder file name used when a marker image attribute is absent, or when the selected
        /// image file does not exist.
        /// </summary>
        private const string NO_IMAGE_PATH = "noImage.png";

        /// <summary>
        /// Event id passed with every log entry in this class except two debug messages in the
        /// import's count checks.
        /// </summary>
        public const Int32 LOG_EVENT_ID = 2060004;

        #endregion

        #region プロパティ

        private static FileOpenWizardModel instance_;
        public FileOpenWizardModel Instance
        {
            get
            {
                // Creates a separate model on first access and keeps it in a static field, so
                // every model shares it. This is not the instance the getter is read from.
                if (instance_ == null)
                {
                    instance_ = new FileOpenWizardModel();
                }
                return instance_;
            }
            // Assigning replaces the shared static instance, so every model's getter returns the
            // new one. Assigning null makes the next read create a fresh model.
            set
            {
                instance_ = value;
            }
        }

        /// <summary>
        /// Returns the INC header when EncoderINCIsCheck is true and the ABS header otherwise, so
        /// only the INC flag decides. Both encoder setters raise a change for this property so that
        /// bindings read it again.
        /// </summary>
        public string TargetPositionHeader
        {
            get
            {
                if (EncoderINCIsCheck)
                {
                    return incHeader_;
                }

                return absHeader_;
            }
        }

        /// <summary>
        /// Picks the tooltip in priority order middle, start, end. When no marker flag is set it
        /// still returns the end tooltip. All three marker setters raise a change for this
        /// property.
        /// </summary>
        public string MarkerToolTip
        {
            get
            {
                if (MiddleMarkerPositionIsCheck)
                {
                    return MiddleMarkerToolTip;
                }

                if (StartMarkerPositionIsCheck)
                {
                    return StartMarkerToolTip;
                }

                return EndMarkerToolTip;
            }
        }

        private BitmapSource markerPositionImage_;
        /// <summary>
        /// Assigned only by the marker and encoder setters when one of them turns on. It becomes
        /// null if neither the chosen image nor the placeholder can be loaded.
        /// </summary>
        public BitmapSource MarkerPositionImage
        {
            get
            {
                return markerPositionImage_;
            }
            set
            {
                markerPositionImage_ = value;
                RaisePropertyChanged(() => MarkerPositionImage);
            }
        }

        private bool middleMarkerPositionIsCheck_;
        public bool MiddleMarkerPositionIsCheck
        {
            get
            {
                return middleMarkerPositionIsCheck_;
            }
            set
            {
                middleMarkerPositionIsCheck_ = value;
                // The image is reloaded only when the flag turns on; turning it off leaves
                // MarkerPositionImage as it was. The other marker flags are not cleared here, so
                // when several are true the image follows the middle, start, end priority in
                // GetCurrentMarkerPositionImagePaths.
                if (middleMarkerPositionIsCheck_)
                {
                    MarkerPositionImage = LoadBitmapSource(GetCurrentMarkerPositionImagePaths());
                }
                RaisePropertyChanged(() => MiddleMarkerPositionIsCheck);
                RaisePropertyChanged(() => MarkerToolTip);
            }
        }

        private string middleMarkerToolTip_;
        public string MiddleMarkerToolTip
        {
            get
            {
                return middleMarkerToolTip_;
            }
            set
            {
                middleMarkerToolTip_ = value;
                RaisePropertyChanged(() => MiddleMarkerToolTip);
            }
        }

        private bool startMarkerPositionIsCheck_;
        public bool StartMarkerPositionIsCheck
        {
            get
            {
                return startMarkerPositionIsCheck_;
            }
            set
            {
                startMarkerPositionIsCheck_ = value;
                // Same pattern as the middle flag. The start image is shown only if the middle
                // flag is false, because the path lookup tests middle first.
                if (startMarkerPositionIsCheck_)
                {
                    MarkerPositionImage = LoadBitmapSource(GetCurrentMarkerPositionImagePaths());
                }
                RaisePropertyChanged(() => StartMarkerPositionIsCheck);
                RaisePropertyChanged(() => MarkerToolTip);
            }
        }

        private string startMarkerToolTip_;
        public string StartMarkerToolTip
        {
            get
            {
                return startMarkerToolTip_;
            }
            set
            {
                startMarkerToolTip_ = value;
                RaisePropertyChanged(() => StartMarkerToolTip);
            }
        }

        private bool endMarkerPositionIsCheck_;
        public bool EndMarkerPositionIsCheck
        {
            get
            {
                return endMarkerPositionIsCheck_;
            }
            set
            {
                endMarkerPositionIsCheck_ = value;
                // Same pattern again. The end image is chosen only when both the middle and start
                // flags are false.
                if (endMarkerPositionIsCheck_)
                {
                    MarkerPositionImage = LoadBitmapSource(GetCurrentMarkerPositionImagePaths());
                }
                RaisePropertyChanged(() => EndMarkerPositionIsCheck);
                RaisePropertyChanged(() => MarkerToolTip);
            }
        }

        private string endMarkerToolTip_;
        public string EndMarkerToolTip
        {
            get
            {
                return endMarkerToolTip_;
            }
            set
            {
                endMarkerToolTip_ = value;
                RaisePropertyChanged(() => EndMarkerToolTip);
            }
        }

        /// <summary>
        /// Starts true, so before any user choice the INC header and INC images are selected, and
        /// the import computes a starting offset.
        /// </summary>
        private bool encoderINCIsCheck_ = true;
        public bool EncoderINCIsCheck
        {
            get
            {
                return encoderINCIsCheck_;
            }
            set
            {
                encoderINCIsCheck_ = value;
                // The path lookup tests INC before ABS, so if both encoder flags are true the INC
                // image is shown even after ABS was turned on.
                if (encoderINCIsCheck_)
                {
                    MarkerPositionImage = LoadBitmapSource(GetCurrentMarkerPositionImagePaths());
                }
                RaisePropertyChanged(() => EncoderINCIsCheck);
                RaisePropertyChanged(() => TargetPositionHeader);
            }
        }

        private string encoderINCToolTip_;
        public string EncoderINCToolTip
        {
            get
            {
                return encoderINCToolTip_;
            }
            set
            {
                encoderINCToolTip_ = value;
                RaisePropertyChanged(() => EncoderINCToolTip);
            }
        }

        private bool encoderABSIsCheck_;
        public bool EncoderABSIsCheck
        {
            get
            {
                return encoderABSIsCheck_;
            }
            set
            {
                encoderABSIsCheck_ = value;
                // Turning ABS on reloads the image, but the ABS image appears only when
                // EncoderINCIsCheck is already false.
                if (encoderABSIsCheck_)
                {
                    MarkerPositionImage = LoadBitmapSource(GetCurrentMarkerPositionImagePaths());
                }
                RaisePropertyChanged(() => EncoderABSIsCheck);
                RaisePropertyChanged(() => TargetPositionHeader);
            }
        }

        private string encoderABSToolTip_;
        public string EncoderABSToolTip
        {
            get
            {
                return encoderABSToolTip_;
            }
            set
            {
                encoderABSToolTip_ = value;
                RaisePropertyChanged(() => EncoderABSToolTip);
            }
        }

        /// <summary>
        /// Numeric copy of the last accepted resolution text. The import's starting-offset
        /// calculation reads this field rather than parsing the text again.
        /// </summary>
        private double encoderResolution_;
        private string encoderResolutionValue_;
        public string EncoderResolutionValue
        {
            get
            {
                return encoderResolutionValue_;
            }
            set
            {
                double dblTemp = 0;
                // Text that fails to parse or falls outside the min–max range is dropped, and both
                // backing fields keep their previous values. The change is still raised, so a
                // binding reads back the last valid text. Example with range 0.00001 to 100 and
                // precision 0.00001: "0.5" is stored as "0.50000", while "200" leaves the old
                // value.
                if (double.TryParse(value, out dblTemp) && CheckMinMaxValue(dblTemp, EncoderResolutionMinValue, EncoderResolutionMaxValue))
                {
                    encoderResolution_ = dblTemp;
                    encoderResolutionValue_ = FormatString(dblTemp, EncoderResolutionPrecision);
                }
                RaisePropertyChanged(() => EncoderResolutionValue);
            }
        }

        /// <summary>
        /// The default of 0.00001 makes FormatString produce five decimals until the settings file
        /// supplies a precision. Changing the precision does not reformat text already stored.
        /// </summary>
        private double encoderResolutionPrecision_ = 0.00001;
        public double EncoderResolutionPrecision
        {
            get
            {
                return encoderResolutionPrecision_;
            }
            set
            {
                encoderResolutionPrecision_ = value;
            }
        }

        /// <summary>
        /// The min and max are read by the text setter at the moment of each assignment. Changing
        /// them does not validate again the text already stored.
        /// </summary>
        private double encoderResolutionMinValue_;
        public double EncoderResolutionMinValue
        {
            get
            {
                return encoderResolutionMinValue_;
            }
            set
            {
                encoderResolutionMinValue_ = value;
                RaisePropertyChanged(() => EncoderResolutionMinValue);
            }
        }

        private double encoderResolutionMaxValue_;
        public double EncoderResolutionMaxValue
        {
            get
            {
                return encoderResolutionMaxValue_;
            }
            set
            {
                encoderResolutionMaxValue_ = value;
                RaisePropertyChanged(() => EncoderResolutionMaxValue);
            }
        }

        private string encoderResolutionUnit_;
        public string EncoderResolutionUnit
        {
            get
            {
                return encoderResolutionUnit_;
            }
            set
            {
                encoderResolutionUnit_ = value;
                RaisePropertyChanged(() => EncoderResolutionUnit);
            }
        }

        private string encoderResolutionToolTip_;
        public string EncoderResolutionToolTip
        {
            get
            {
                return encoderResolutionToolTip_;
            }
            set
            {
                encoderResolutionToolTip_ = value;
                RaisePropertyChanged(() => EncoderResolutionToolTip);
            }
        }

        private string startingOffsetValue_;
        public string StartingOffsetValue
        {
            get
            {
                return startingOffsetValue_;
            }
            set
            {
                double dblTemp = 0;
                // Accepted values are formatted with precision 1, which FormatString maps to the
                // "0" format, so the stored text is a whole number: 12.6 becomes "13". That keeps
                // the text readable by int.TryParse when it is copied to DataSet.
                if (double.TryParse(value, out dblTemp) && CheckMinMaxValue(dblTemp, StartingOffsetMinValue, StartingOffsetMaxValue))
                {
                    startingOffsetValue_ = FormatString(dblTemp, 1);
                }
                RaisePropertyChanged(() => StartingOffsetValue);
            }
        }

        /// <summary>
        /// Set from the ipu_magnification node by the settings reader, after the double limits read
        /// there are truncated to int.
        /// </summary>
        private int startingOffsetMinValue_;
        public int StartingOffsetMinValue
        {
            get
            {
                return startingOffsetMinValue_;
            }
            set
            {
                startingOffsetMinValue_ = value;
                RaisePropertyChanged(() => StartingOffsetMinValue);
            }
        }

        private int startingOffsetMaxValue_;
        public int StartingOffsetMaxValue
        {
            get
            {
                return startingOffsetMaxValue_;
            }
            set
            {
                startingOffsetMaxValue_ = value;
                RaisePropertyChanged(() => StartingOffsetMaxValue);
            }
        }

        private string startingOffsetUnit_;
        public string StartingOffsetUnit
        {
            get
            {
                return startingOffsetUnit_;
            }
            set
            {
                startingOffsetUnit_ = value;
                RaisePropertyChanged(() => StartingOffsetUnit);
            }
        }

        private string startingOffsetToolTip_;
        public string StartingOffsetToolTip
        {
            get
            {
                return startingOffsetToolTip_;
            }
            set
            {
                startingOffsetToolTip_ = value;
                RaisePropertyChanged(() => StartingOffsetToolTip);
            }
        }

        private string measurementStrokeValue_;
        public string MeasurementStrokeValue
        {
            get
            {
                return measurementStrokeValue_;
            }
            set
            {
                double dblTemp = 0;
                // Unlike the resolution setter, a rejected text here raises no change, so the
                // stored text stays and bindings are not told to read it again.
                if (double.TryParse(value, out dblTemp) && CheckMinMaxValue(dblTemp, MeasurementStrokeMinValue, MeasurementStrokeMaxValue))
                {
                    measurementStrokeValue_ = FormatString(dblTemp, MeasurementStrokePrecision);
                    RaisePropertyChanged(() => MeasurementStrokeValue);
                }
            }
        }

        /// <summary>
        /// FormatString turns this value into a count of decimals for the stroke text; for example,
        /// 0.01 gives two decimals.
        /// </summary>
        private double measurementStrokePrecision_;
        public double MeasurementStrokePrecision
        {
            get
            {
                return measurementStrokePrecision_;
            }
            set
            {
                measurementStrokePrecision_ = value;
            }
        }

        private double measurementStrokeMinValue_;
        public double MeasurementStrokeMinValue
        {
            get
            {
                return measurementStrokeMinValue_;
            }
            set
            {
                measurementStrokeMinValue_ = value;
                RaisePropertyChanged(() => MeasurementStrokeMinValue);
            }
        }

        private double measurementStrokeMaxValue_;
        public double MeasurementStrokeMaxValue
        {
            get
            {
                return measurementStrokeMaxValue_;
            }
            set
            {
                measurementStrokeMaxValue_ = value;
                RaisePropertyChanged(() => MeasurementStrokeMaxValue);
            }
        }

        private string measurementStrokeUnit_;
        public string MeasurementStrokeUnit
        {
            get
            {
                return measurementStrokeUnit_;
            }
            set
            {
                measurementStrokeUnit_ = value;
                RaisePropertyChanged(() => MeasurementStrokeUnit);
            }
        }

        private string measurementStrokeToolTip_;
        public string MeasurementStrokeToolTip
        {
            get
            {
                return measurementStrokeToolTip_;
            }
            set
            {
                measurementStrokeToolTip_ = value;
                RaisePropertyChanged(() => MeasurementStrokeToolTip);
            }
        }

        private string measurementIntervalValue_;
        public string MeasurementIntervalValue
        {
            get
            {
                return measurementIntervalValue_;
            }
            set
            {
                double dblTemp = 0;
                // There are three outcomes. A parsed value within range is stored formatted and
                // raises a change for this property; an out-of-range or unparsable text leaves the
                // stored text and calls the parameterless RaisePropertyChanged overload instead.
                if (double.TryParse(value, out dblTemp))
                {  // Doubleにパースできる場合
                    if (CheckMinMaxValue(dblTemp, MeasurementIntervalMinValue, MeasurementIntervalMaxValue))
                    { // 数値が最小値以上かつ最大値以下の場合
                        measurementIntervalValue_ = FormatString(dblTemp, MeasurementIntervalPrecision);
                        RaisePropertyChanged(() => MeasurementIntervalValue);
                    }
                    else
                    {
                        RaisePropertyChanged();
                    }
                }
                else
                {
                    RaisePropertyChanged();
                }
            }
        }

        private double measurementIntervalPrecision_;
        public double MeasurementIntervalPrecision
        {
            get
            {
                return measurementIntervalPrecision_;
            }
            set
            {
                measurementIntervalPrecision_ = value;
            }
        }

        private double measurementIntervalMinValue_;
        public double MeasurementIntervalMinValue
        {
            get
            {
                return measurementIntervalMinValue_;
            }
            set
            {
                measurementIntervalMinValue_ = value;
                RaisePropertyChanged(() => MeasurementIntervalMinValue);
            }
        }

        private double measurementIntervalMaxValue_;
        public double MeasurementIntervalMaxValue
        {
            get
            {
                return measurementIntervalMaxValue_;
            }
            set
            {
                measurementIntervalMaxValue_ = value;
                RaisePropertyChanged(() => MeasurementIntervalMaxValue);
            }
        }

        private string measurementIntervalUnit_;
        public string MeasurementIntervalUnit
        {
            get
            {
                return measurementIntervalUnit_;
            }
            set
            {
                measurementIntervalUnit_ = value;
                RaisePropertyChanged(() => MeasurementIntervalUnit);
            }
        }

        private string measurementIntervalToolTip_;
        public string MeasurementIntervalToolTip
        {
            get
            {
                return measurementIntervalToolTip_;
            }
            set
            {
                measurementIntervalToolTip_ = value;
                RaisePropertyChanged(() => MeasurementIntervalToolTip);
            }
        }
        #endregion

        #region プロパティ
        // テーブルアダプタとして動的に使用するデータセット
        private SetFreeCurvePatternDataSet dataSet_;
        /// <summary>
        /// Must be assigned before the copy step, which writes its fields directly.
        /// </summary>
        public SetFreeCurvePatternDataSet DataSet
        {
            get { return dataSet_; }
            set { dataSet_ = value; }
        }
        #endregion

        /// <summary>
        ///設定ファイルを読み込む
        /// </summary>
        /// <returns>true:成功/false:失敗</returns>
        public bool ReadSettingFile()
        {
            //戻り値
            Boolean boolResult = true;

            //設定ファイル読み込み
            if (ReadSettingFile(getSettingsFile()) != 0)
            {
                //読み込み失敗
                boolResult = false;
            }

            //戻り値を返す
            return boolResult;
        }

        /// <summary>
        /// Returns 0 on success, 2 when a numeric attribute doesn't parse, 3 when one lies outside
        /// its allowed range, and 4 when any exception is thrown, such as for an unreadable or
        /// malformed file. A numeric error returns at once, so sections already applied keep their
        /// new values and later sections keep their old ones. The public overload turns only 0 into
        /// true.
        /// </summary>
        private int ReadSettingFile(string path)
        {
            int intResult = 0;
            try
            {
                // Each tag is collected from the whole document. If a tag occurs more than once,
                // each occurrence is applied in turn and the last one wins; if it is absent, that
                // section leaves its properties as they were.
                XmlDocument doc = XmlDocuments.GetXmlDocument(path);
                XmlNodeList markerPositionNodeList = doc.GetElementsByTagName(XML_MARKER_POSITION_NODE);
                XmlNodeList encoderResolutionNodeList = doc.GetElementsByTagName(XML_ENCODER_RESOLUTION_NODE);
                XmlNodeList ipuMagnificationNodeList = doc.GetElementsByTagName(XML_IPU_MAGNIFICATION_NODE);
                XmlNodeList messurementIntervalNodeList = doc.GetElementsByTagName(XML_MESUREMENT_INTERVAL_NODE);
                XmlNodeList messurementStrokeNodeList = doc.GetElementsByTagName(XML_MESUREMENT_STROKE_NODE);
                XmlNodeList encoderTypeNodeList = doc.GetElementsByTagName(XML_ENCODER_TYPE_NODE);

                // マーカー位置ラジオボタン情報初期化
                string incStartImagePath = NO_IMAGE_PATH;
                // Every image starts as the placeholder name, so a missing attribute still yields
                // a path that can be loaded.
                string incMiddleImagePath = NO_IMAGE_PATH;
                string incEndImagePath = NO_IMAGE_PATH;
                string absStartImagePath = NO_IMAGE_PATH;
                string absMiddleImagePath = NO_IMAGE_PATH;
                string absEndImagePath = NO_IMAGE_PATH;

                // Working values shared by all sections: valueTemp2 carries the initial value
                // text, valueTemp6 the unit, dblInitTemp the precision, and dblMinTemp and
                // dblMaxTemp the limits.
                string valueTemp2 = "";

                string valueTemp6 = "";
                double dblInitTemp = 0.0;
                double dblMinTemp = 0.0;
                double dblMaxTemp = 0.0;
                double dblResultTemp = 0.0;

                // Attributes are matched by name, and unknown names are ignored. Every value,
                // image names included, passes through LanguageXmlSettings.getTranslatedValue
                // before use.
                foreach (XmlNode node in markerPositionNodeList)
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        switch (attr.Name)
                        {
                            // インクリメンタル小ボタンヘッダ
                            case XML_INC_HEADER_ATTRIBUTE:
                                incHeader_ = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // アブソリュート小ボタンヘッダ
                            case XML_ABS_HEADER_ATTRIBUTE:
                                absHeader_ = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // インクリメンタル始点位置
                            case XML_INC_START_POSITION_IMAGE_ATTRIBUTE:
                                incStartImagePath = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // インクリメンタル中央位置
                            case XML_INC_MIDDLE_POSITION_IMAGE_ATTRIBUTE:
                                incMiddleImagePath = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // インクリメンタル終点位置
                            case XML_INC_END_POSITION_IMAGE_ATTRIBUTE:
                                incEndImagePath = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // アブソリュート始点位置
                            case XML_ABS_START_POSITION_IMAGE_ATTRIBUTE:
                                absStartImagePath = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // アブソリュート中央位置
                            case XML_ABS_MIDDLE_POSITION_IMAGE_ATTRIBUTE:
                                absMiddleImagePath = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // アブソリュート終点位置
                            case XML_ABS_END_POSITION_IMAGE_ATTRIBUTE:
                                absEndImagePath = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // ツールチップ
                            // マーカー中央位置
                            case XML_MIDDLE_TOOLTIP_ATTRIBUTE:
                                MiddleMarkerToolTip = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // マーカー始点位置
                            case XML_START_TOOLTIP_ATTRIBUTE:
                                StartMarkerToolTip = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // マーカー終点位置
                            case XML_END_TOOLTIP_ATTRIBUTE:
                                EndMarkerToolTip = LanguageXmlSettings.getTranslatedValue(attr);
                                break;
                        }
                    }
                }

                //位置図情報を保持する
                string markerImageDirPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath());
                // Images are resolved against the executing assembly's folder plus the configured
                // relative image path. The index order here must match
                // GetCurrentMarkerPositionImagePaths. No image is loaded yet; loading happens when
                // a marker or encoder flag is next set to true.
                markerPositionImagePaths[0] = Path.Combine(markerImageDirPath, incMiddleImagePath);
                markerPositionImagePaths[1] = Path.Combine(markerImageDirPath, incStartImagePath);
                markerPositionImagePaths[2] = Path.Combine(markerImageDirPath, incEndImagePath);
                markerPositionImagePaths[3] = Path.Combine(markerImageDirPath, absMiddleImagePath);
                markerPositionImagePaths[4] = Path.Combine(markerImageDirPath, absStartImagePath);
                markerPositionImagePaths[5] = Path.Combine(markerImageDirPath, absEndImagePath);

                #region エンコーダー分解能初期化

                foreach (XmlNode node in encoderResolutionNodeList)
                {
                    // Defaults are reset for each node: text "1.00000", the fallback unit,
                    // precision 0.00001 and range 0.00001 to 100. The attribute pass below may
                    // overwrite any of them.
                    valueTemp2 = "1.00000";
                    valueTemp6 = ENCODER_RESOLUTION_UNIT;
                    dblInitTemp = 0.00001;
                    dblMinTemp = 0.00001;
                    dblMaxTemp = 100;
                    int intMinMaxTemp = 0;
                    XmlAttributeCollection attributeCollection = node.Attributes;
                    foreach (XmlAttribute attr in attributeCollection)
                    {
                        switch (attr.Name)
                        {
                            // 単位属性
                            case XML_UNIT_ATTRIBUTE:
                                valueTemp6 = string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr)) ? ENCODER_RESOLUTION_UNIT : LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // 精度属性
                            case XML_PRECISION_ATTRIBUTE:
                                // The precision must lie between 0.0000001 and 1, and an empty
                                // attribute keeps the current default. A non-zero code (2 or 3)
                                // ends the whole read with that code.
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblInitTemp, 0.0000001, 1, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblInitTemp = dblResultTemp;
                                break;

                            // 最小値属性
                            case XML_MIN_VALUE_ATTRIBUTE:
                                // The min and max attributes are each checked only against the
                                // Int32 span before they become the limits for init_value.
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblMinTemp, -2147483648, 2147483647, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblMinTemp = dblResultTemp;
                                break;

                            // 最大値属性
                            case XML_MAX_VALUE_ATTRIBUTE:
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblMaxTemp, -2147483648, 2147483647, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblMaxTemp = dblResultTemp;
                                break;

                            // ツールチップ
                            case XML_TOOLTIP_ATTRIBUTE:
                                EncoderResolutionToolTip = LanguageXmlSettings.getTranslatedValue(attr);
                                break;
                        }
                    }
                    // init_value is read in a second pass so that its range test uses the final
                    // min and max, whatever the attribute order in the file. Example: with
                    // init_value="0.05" written before min_value="0.1", a single pass would have
                    // tested 0.05 against the default minimum 0.00001; here it returns 3.
                    foreach (XmlAttribute attr in attributeCollection)
                    {
                        if (attr.Name == XML_INIT_VALUE_ATTRIBUTE)
                        {
                            // An empty init_value falls back to 1, which is not range-checked
                            // here; the EncoderResolutionValue setter checks it again and keeps
                            // the old text if it is out of range. The "0.###############" format
                            // drops trailing zeros, so "0.50" becomes "0.5" before the setter
                            // formats it to the precision.
                            dblResultTemp = CheckAndConvertFileValue(attr.Value, 1, dblMinTemp, dblMaxTemp, out intMinMaxTemp);
                            if (intMinMaxTemp == 0)
                            {
                                valueTemp2 = dblResultTemp.ToString("0.###############");
                            }
                            else
                            {
                                return intMinMaxTemp;
                            }
                        }
                    }

                    //エンコーダー分解能設定
                    EncoderResolutionUnit = valueTemp6;
                    // Precision, min and max are assigned before the value, because the value
                    // setter validates and formats with them. In the other order the value would
                    // be checked against the previous limits.
                    EncoderResolutionPrecision = dblInitTemp;
                    EncoderResolutionMinValue = dblMinTemp;
                    EncoderResolutionMaxValue = dblMaxTemp;
                    EncoderResolutionValue = valueTemp2;
                }

                #endregion

                #region IPU倍率初期化

                // This section fills the StartingOffset properties: unit, limits, tooltip and
                // initial value all come from the ipu_magnification node, with defaults of text
                // "1" and range 1 to 99999999. It reads no precision attribute, because the offset
                // is always formatted as a whole number.
                foreach (XmlNode node in ipuMagnificationNodeList)
                {
                    valueTemp2 = "1";
                    valueTemp6 = IPU_MAGNIFICATION_UNIT;
                    dblMinTemp = 1;
                    dblMaxTemp = 99999999;

                    int intMinMaxTemp = 0;
                    XmlAttributeCollection attributeCollection = node.Attributes;
                    foreach (XmlAttribute attr in attributeCollection)
                    {
                        switch (attr.Name)
                        {
                            // 単位属性
                            case XML_UNIT_ATTRIBUTE:
                                valueTemp6 = string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr)) ? IPU_MAGNIFICATION_UNIT : LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // 最小値属性
                            case XML_MIN_VALUE_ATTRIBUTE:
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblMinTemp, -2147483648, 2147483647, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblMinTemp = dblResultTemp;
                                break;

                            // 最大値属性
                            case XML_MAX_VALUE_ATTRIBUTE:
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblMaxTemp, -2147483648, 2147483647, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblMaxTemp = dblResultTemp;
                                break;

                            // ツールチップ
                            case XML_TOOLTIP_ATTRIBUTE:
                                StartingOffsetToolTip = LanguageXmlSettings.getTranslatedValue(attr);
                                break;
                        }
                    }
                    foreach (XmlAttribute attr in attributeCollection)
                    {
                        if (attr.Name == XML_INIT_VALUE_ATTRIBUTE)
                        {
                            // An empty init_value gives 0. With the default minimum of 1, the
                            // StartingOffsetValue setter then rejects it and keeps its earlier
                            // text.
                            dblResultTemp = CheckAndConvertFileValue(attr.Value, 0, dblMinTemp, dblMaxTemp, out intMinMaxTemp);
                            if (intMinMaxTemp == 0)
                            {
                                valueTemp2 = dblResultTemp.ToString("0.###############");
                            }
                            else
                            {
                                return intMinMaxTemp;
                            }
                        }
                    }

                    //IPU倍率設定
                    StartingOffsetUnit = valueTemp6;
                    // The casts truncate toward zero, so a min of 1.9 becomes 1 and a max of -0.5
                    // becomes 0.
                    StartingOffsetMinValue = (int)dblMinTemp;
                    StartingOffsetMaxValue = (int)dblMaxTemp;
                    StartingOffsetValue = valueTemp2;
                }

                #endregion

                #region 測長ストローク初期化

                // Defaults are reset for each node: text "0", the fallback unit and range 1 to
                // 99999999. Attributes are handled as in the resolution section, with the same
                // return codes and the same second pass for init_value.
                foreach (XmlNode node in messurementStrokeNodeList)
                {
                    valueTemp2 = "0";
                    valueTemp6 = MEASUREMENT_STROKE_UNIT;
                    dblMinTemp = 1;
                    dblMaxTemp = 99999999;
                    int intMinMaxTemp = 0;

                    XmlAttributeCollection attributeCollection = node.Attributes;
                    foreach (XmlAttribute attr in attributeCollection)
                    {
                        switch (attr.Name)
                        {
                            // 単位属性
                            case XML_UNIT_ATTRIBUTE:
                                valueTemp6 = string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr)) ? MEASUREMENT_STROKE_UNIT : LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // 精度属性
                            case XML_PRECISION_ATTRIBUTE:
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblInitTemp, 0.0000001, 1, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblInitTemp = dblResultTemp;
                                break;

                            // 最小値属性
                            case XML_MIN_VALUE_ATTRIBUTE:
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblMinTemp, -2147483648, 2147483647, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblMinTemp = dblResultTemp;
                                break;

                            // 最大値属性
                            case XML_MAX_VALUE_ATTRIBUTE:
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblMaxTemp, -2147483648, 2147483647, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblMaxTemp = dblResultTemp;
                                break;

                            // ツールチップ
                            case XML_TOOLTIP_ATTRIBUTE:
                                MeasurementStrokeToolTip = LanguageXmlSettings.getTranslatedValue(attr);
                                break;
                        }
                    }
                    foreach (XmlAttribute attr in attributeCollection)
                    {
                        if (attr.Name == XML_INIT_VALUE_ATTRIBUTE)
                        {
                            // With the default minimum of 1, an empty init_value yields "0". The
                            // MeasurementStrokeValue setter rejects it without raising a change,
                            // so the stroke text stays as it was, which is null on the first read.
                            dblResultTemp = CheckAndConvertFileValue(attr.Value, 0, dblMinTemp, dblMaxTemp, out intMinMaxTemp);
                            if (intMinMaxTemp == 0)
                            {
                                valueTemp2 = dblResultTemp.ToString("0.###############");
                            }
                            else
                            {
                                return intMinMaxTemp;
                            }
                        }
                    }

                    //測定ストローク設定
                    MeasurementStrokeUnit = valueTemp6;
                    // As for the resolution, the limits and precision are assigned first, then the
                    // value that is validated against them.
                    MeasurementStrokePrecision = dblInitTemp;
                    MeasurementStrokeMinValue = dblMinTemp;
                    MeasurementStrokeMaxValue = dblMaxTemp;
                    MeasurementStrokeValue = valueTemp2;
                }

                #endregion

                #region 測定間隔初期化

                // Mirrors the stroke section, with defaults of text "0" and range 1 to 99999999,
                // and feeds the MeasurementInterval properties. Its unit later becomes
                // DataSet.CorrectRangeUnit.
                foreach (XmlNode node in messurementIntervalNodeList)
                {
                    valueTemp2 = "0";
                    valueTemp6 = MEASUREMENT_INTERVAL_UNIT;
                    dblMinTemp = 1;
                    dblMaxTemp = 99999999;
                    int intMinMaxTemp = 0;
                    XmlAttributeCollection attributeCollection = node.Attributes;
                    foreach (XmlAttribute attr in attributeCollection)
                    {
                        switch (attr.Name)
                        {
                            // 単位属性
                            case XML_UNIT_ATTRIBUTE:
                                valueTemp6 = string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr)) ? MEASUREMENT_INTERVAL_UNIT : LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // 精度属性
                            case XML_PRECISION_ATTRIBUTE:
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblInitTemp, 0.0000001, 1, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblInitTemp = dblResultTemp;
                                break;

                            // 最小値属性
                            case XML_MIN_VALUE_ATTRIBUTE:
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblMinTemp, -2147483648, 2147483647, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblMinTemp = dblResultTemp;
                                break;

                            // 最大値属性
                            case XML_MAX_VALUE_ATTRIBUTE:
                                dblResultTemp = CheckAndConvertFileValue(attr.Value, dblMaxTemp, -2147483648, 2147483647, out intMinMaxTemp);
                                if (intMinMaxTemp != 0)
                                {
                                    return intMinMaxTemp;
                                }
                                dblMaxTemp = dblResultTemp;
                                break;

                            // ツールチップ
                            case XML_TOOLTIP_ATTRIBUTE:
                                MeasurementIntervalToolTip = LanguageXmlSettings.getTranslatedValue(attr);
                                break;
                        }
                    }
                    foreach (XmlAttribute attr in attributeCollection)
                    {
                        if (attr.Name == XML_INIT_VALUE_ATTRIBUTE)
                        {
                            dblResultTemp = CheckAndConvertFileValue(attr.Value, 0, dblMinTemp, dblMaxTemp, out intMinMaxTemp);
                            if (intMinMaxTemp == 0)
                            {
                                valueTemp2 = dblResultTemp.ToString("0.###############");
                            }
                            else
                            {
                                return intMinMaxTemp;
                            }
                        }
                    }

                    //測定間隔設定
                    MeasurementIntervalUnit = valueTemp6;
                    MeasurementIntervalPrecision = dblInitTemp;
                    MeasurementIntervalMinValue = dblMinTemp;
                    MeasurementIntervalMaxValue = dblMaxTemp;
                    MeasurementIntervalValue = valueTemp2;
                }

                #endregion

                #region タイプ

                // Only the two encoder tooltips come from this node. The encoder choice itself is
                // not read from the file and stays at the current flags.
                foreach (XmlNode node in encoderTypeNodeList)
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        switch (attr.Name)
                        {
                            // インクリメンタルツールチップ
                            case XML_INC_TOOLTIP_ATTRIBUTE:
                                EncoderINCToolTip = LanguageXmlSettings.getTranslatedValue(attr);
                                break;

                            // アブソリュートツールチップ
                            case XML_ABS_TOOLTIP_ATTRIBUTE:
                                EncoderABSToolTip = LanguageXmlSettings.getTranslatedValue(attr);
                                break;
                        }
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception, including one from a property setter, is logged and mapped to
                // code 4. Values assigned before the failure remain.
                Logger.ErrorException(LOG_EVENT_ID, ex);
                //ファイル解析エラー
                intResult = 4;
            }

            //戻り値を返す
            return intResult;
        }

        // ファイル読み込み時の値チェック後の値を返す。
        private double CheckAndConvertFileValue(string val, double init, double minVal, double maxVal, out int result)
        {
            // Returns the parsed number with result 0 when it lies in minVal..maxVal inclusive,
            // and the parsed number with result 3 when it does not. It returns init with result 0
            // for a null or empty string, and 0 with result 2 otherwise. Examples with range 1 to
            // 10: "5" gives 5/0, "12" gives 12/3, "" gives init/0, and "abc" or a blank "  " gives
            // 0/2. Parsing uses the current culture.
            double dblResult = 0;

            result = 0;

            if (double.TryParse(val, out dblResult))
            {
                if (CheckMinMaxValue(dblResult, minVal, maxVal))
                {
                    result = 0;
                }
                else
                {
                    // 最大値、最小値チェック
                    result = 3;
                }
            }
            else if (string.IsNullOrEmpty(val))
            {
                result = 0;
                dblResult = init;
            }
            else
            {
                result = 2;
            }

            return dblResult;
        }

        /// <summary>
        /// 指定パスのビットマップ画像を読み込む
        /// </summary>
        /// <param name="path">ビットマップ画像パス</param>
        /// <returns>ビットマップ画像</returns>
        private static BitmapSource LoadBitmapSource(string path)
        {
            //最初にビットマップ画像読み込み
            if (!File.Exists(path))
            {
                //引数.pathの配置が誤っている場合の対応
                path = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath()), NO_IMAGE_PATH);
            }

            // A path that does not exist, including null or the empty string from the path lookup,
            // was replaced above by the placeholder in the image folder. So the catch below
            // handles files that exist but can't be read or decoded, and a placeholder that is
            // missing from that folder.
            BitmapSource bitmapSource = null;
            try
            {
                // The whole file is read into memory and the frame is built from a MemoryStream,
                // so no file handle stays open after the call.
                bitmapSource = BitmapFrame.Create(new MemoryStream(File.ReadAllBytes(path)));
            }
            catch (Exception e)
            {
                // After a failure the placeholder is tried by its bare file name, which
                // File.ReadAllBytes resolves against the current working directory. If that also
                // fails, the method returns null.
                Logger.ErrorException(LOG_EVENT_ID, e);
                //読み込みに失敗した場合
                try
                {
                    //noImage画像を読み込む
                    bitmapSource = BitmapFrame.Create(new MemoryStream(File.ReadAllBytes(NO_IMAGE_PATH)));
                }
                catch (Exception ex)
                {
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    //noImage画像の読み込みに失敗した場合
                    bitmapSource = null;
                }
            }

            return bitmapSource;
        }

        /// <summary>
        /// Usbデバイスのファイルパス保存
        /// </summary>
        public void GetVisibilityFilePath()
        {
            // Stores the text form of getVisibilityFile's result. The property setter raises a
            // change so that bindings pick up the new path.
            VisibilityFilePath = getVisibilityFile().ToString();
        }
        private string visibilityFilePath;
        public string VisibilityFilePath { get =>visibilityFilePath; set { visibilityFilePath = value; RaisePropertyChanged(() => VisibilityFilePath); } }

        /// <summary>
        ///  レニショー形式データ取込み
        /// </summary>
        /// <param name="path">取込ファイルパス</param>
        public bool ReadRenishawFile(string path,out string errorMessage)
        {
            StreamReader streamReader = null;
            errorMessage = "";
            try
            {
                streamReader = new StreamReader(path, Encoding.Default);
                // The lists are cleared before parsing. A failed import therefore leaves whatever
                // was gathered before the failure, while flags, stroke and interval set by an
                // earlier import are not reset.
                targetsValues.Clear();
                deviationsValues.Clear();
                string text = "";
                // flagsFlag is true inside the block of target lines, from after a "Targets" line
                // until a "Flags" line. targetsFlag is true inside the deviation block, from after
                // "Run Target Data" until "ENVIRONMENT".
                Boolean flagsFlag = false;
                Boolean targetsFlag = false;
                int decimalDigits = 0;

                Logger.Debug(LOG_EVENT_ID, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "変数の初期化完了", string.Empty);

                // ターゲット値、偏差値取得
                while ((text = streamReader.ReadLine()) != null)
                {
                    // Marker lines are recognised by the trimmed text before their first colon, so
                    // "Targets:" and "  Targets : 5" both match.
                    var txtList = text.Split(':');
                    // The end test runs before the data test and the start test after it, so
                    // neither the "Targets" line nor the "Flags" line is read as data. The same
                    // ordering keeps the "Run Target Data" and "ENVIRONMENT" lines out of the
                    // deviation block.
                    if (txtList[0].Trim() == "Flags")
                    {
                        flagsFlag = false;
                    }
                    if (flagsFlag)
                    {
                        // Target lines are split on single spaces, and tokens that don't parse,
                        // including the empty ones from repeated spaces, are skipped. Example:
                        // "0.000 5.000  10.000" adds 0, 5 and 10.
                        var targets = text.Split(' ');
                        for (int i = 0; i < targets.Length; i++)
                        {
                            double val = 0;
                            if (double.TryParse(targets[i], out val))
                            {
                                // A single target whose magnitude is 999999999.999999 or more
                                // rejects the whole file.
                                if (Math.Abs(val) >= 999999999.999999)
                                {
                                    errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileTargetError");
                                    return false;
                                }
                                targetsValues.Add(val);
                            }
                        }
                        // decimalDigits counts the characters after the first "." in the line's
                        // first token, so "12.345" gives 3. A token without "." gives its full
                        // length, and a line starting with a space gives 0. Each target line
                        // overwrites the value, so the last line decides the rounding used in the
                        // interval check.
                        decimalDigits = targets[0].Substring(targets[0].IndexOf(".") + 1).Length;
                    }

                    if (txtList[0].Trim() == "Targets")
                    {
                        flagsFlag = true;
                    };

                    if (txtList[0].Trim() == "ENVIRONMENT")
                    {
                        targetsFlag = false;
                    }

                    if (targetsFlag)
                    {
                        var Deviations = text.Split(' ');
                        // A deviation line counts only when its first space-separated token is
                        // exactly "1", and its last token is the deviation. Example: "1 3 -0.0021"
                        // adds -0.0021, while "2 3 -0.0019" is ignored. A line whose last token
                        // doesn't parse is skipped.
                        if ("1" == Deviations[0])
                        {
                            double val = 0;
                            if (double.TryParse(Deviations[Deviations.Length - 1], out val))
                            {
                                deviationsValues.Add(val);
                            }
                        }
                    }

                    if (txtList[0].Trim() == "Run Target Data")
                    {
                        targetsFlag = true;
                    }

                }
                // From here the checks run in a fixed order: counts, target order and sign,
                // stroke, interval, starting offset. The first failure returns false with a
                // translated message and leaves any property set by earlier steps. At least two
                // targets and one deviation are required.
                Logger.Debug(LOG_EVENT_ID, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "ファイルの読み込み完了", string.Empty);

                // 値のチェック
                if (targetsValues.Count < 2)
                {
                    Logger.Debug(1645, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "Targetsのデータが2件よりすくない", string.Empty);
                    errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileError");
                    return false;
                }
                if (deviationsValues.Count == 0)
                {
                    Logger.Debug(1654, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "Deviationsのデータが1件もない", string.Empty);
                    errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileError");
                    return false;
                }
                // ターゲット位置判定
                // 中央始動
                Boolean blmTemp = true;
                // Tests for strictly ascending targets, so equal neighbours count as not
                // ascending. Example: 0, 5, 5, 10 fails here and goes to the descending branch,
                // which then rejects it.
                for (int i = 0; i < targetsValues.Count - 1; i++)
                {
                    if (!(targetsValues[i] < targetsValues[i + 1]))
                    {
                        blmTemp = false;
                        break;
                    }
                }
                Logger.Debug(LOG_EVENT_ID, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "Targetsの昇順確認完了", blmTemp);

                if (blmTemp)
                {
                    // 測定値の大小確認
                    if (targetsValues[0] < 0 && targetsValues[targetsValues.Count - 1] > 0)
                    { // 最小値が0未満かつ最大値が0より大きい
                        MiddleMarkerPositionIsCheck = true;
                    }
                    else if (targetsValues[0] == 0)
                    { // 最小値が0
                        StartMarkerPositionIsCheck = true;
                    }
                    else
                    { // 上記以外
                        errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileError");
                        return false;
                    }
                }
                else
                {
                    // 終点始動
                    Boolean smaller = true;
                    // In this branch any break in strict descent is an error. A non-zero first
                    // target returns at once, and a zero first target sets smaller to false, which
                    // is rejected below. Only a strictly descending run starting at exactly 0,
                    // such as 0, -5, -10, selects the end marker; runs from a positive or negative
                    // start are rejected.
                    for (int i = 0; i < targetsValues.Count - 1; i++)
                    {
                        if (!(targetsValues[i] > targetsValues[i + 1]))
                        {
                            if (targetsValues[0] != 0)
                            {
                                errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileError");
                                return false;
                            }
                            else
                            {
                                smaller = false;
                                break;
                            }
                        }
                    }
                    Logger.Debug(LOG_EVENT_ID, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "Targetsの降順確認完了", smaller);

                    // 測定値の大小確認
                    if (smaller)
                    {
                        if (targetsValues[0] < 0)
                        {
                            errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileError");
                            return false;
                        }
                        else if (targetsValues[0] == 0)
                        { // 最大値が0
                            EndMarkerPositionIsCheck = true;
                        }
                        else
                        { // 上記以外
                            errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileError");
                            return false;
                        }
                    }
                    else
                    {
                        errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileError");
                        return false;
                    }
                }
                // 測定ストローク算出
                double dblTemp;
                // The stroke is the span between the first and last target, positive in both
                // directions: -10 to 10 gives 20, and 0 down to -10 gives 10. It must lie within
                // the stroke limits from the settings, and the stored text uses the stroke
                // precision.
                if (blmTemp)
                { //昇順の場合
                    dblTemp = targetsValues[targetsValues.Count - 1] - targetsValues[0];
                }
                else
                { //降順の場合
                    dblTemp = targetsValues[0] - targetsValues[targetsValues.Count - 1];
                }
                Logger.Debug(LOG_EVENT_ID, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "測定ストローク算出", dblTemp);

                if (MeasurementStrokeMinValue <= dblTemp && dblTemp <= MeasurementStrokeMaxValue)
                {
                    MeasurementStrokeValue = FormatString(dblTemp, MeasurementStrokePrecision);
                }
                else
                {
                    Logger.Debug(LOG_EVENT_ID, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "測定ストローク範囲外", string.Empty);
                    // The message template receives the computed stroke and both limits as
                    // arguments 0, 1 and 2.
                    errorMessage = string.Format(LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileMeasurementStrokeError"), dblTemp, MeasurementStrokeMinValue, MeasurementStrokeMaxValue);
                    return false;
                }
                // 測定間隔計算
                Boolean dblTempInterval = true; //測定間隔算出可否
                // Every neighbouring difference must equal the first one after rounding to one
                // decimal more than the digits seen in the file, which absorbs binary floating
                // error. Example with targets 0.1, 0.2, 0.3: as doubles the raw differences are
                // not all exactly -0.1, but rounded to two places they are, so the interval
                // becomes 0.1. The loop starts at i = 0, so its first comparison always matches.
                double dblTempInterval0 = Math.Round(targetsValues[0] - targetsValues[1], decimalDigits + 1);
                for (int i = 0; i < targetsValues.Count - 1; i++)
                {
                    if (dblTempInterval0 != Math.Round(targetsValues[i] - targetsValues[i + 1], decimalDigits + 1))
                    { //差分値が異なる場合->測定間隔が一定に変化していない
                        dblTempInterval = false;
                        break;
                    }
                }
                Logger.Debug(LOG_EVENT_ID, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "測定間隔計測", dblTempInterval);

                if (dblTempInterval == true)
                { //測定間隔が一定に変化している場合
                    // The absolute difference is used, so ascending and descending runs give the
                    // same positive interval; for example, 0, -5, -10 gives 5. It must lie within
                    // the interval limits from the settings.
                    if (MeasurementIntervalMinValue <= Math.Abs(dblTempInterval0) && Math.Abs(dblTempInterval0) <= MeasurementIntervalMaxValue)
                    {
                        MeasurementIntervalValue = FormatString(Math.Abs(dblTempInterval0), MeasurementIntervalPrecision);
                    }
                    else
                    {
                        Logger.Debug(LOG_EVENT_ID, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "測定間隔範囲外", dblTempInterval0);
                        errorMessage = string.Format(LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileMeasurementIntervalError"), Math.Abs(dblTempInterval0), MeasurementIntervalMinValue, MeasurementIntervalMaxValue);
                        return false;
                    }
                }
                else
                {
                    errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardRENISHAWFileError");
                    return false;
                }

                // 始点オフセットの値を更新
                if (EncoderINCIsCheck)
                {
                    // エンコーダ:INC
                    int? content = GetStartingPointOffset(encoderResolution_);
                    // A starting offset is computed only for the INC encoder, from the smallest
                    // target and the last accepted numeric resolution. A null result, when
                    // UnitUtility.IsInRange rejects the offset, fails the import. With ABS the
                    // offset text is left unchanged.
                    if (content != null)
                    {
                        StartingOffsetValue = content.ToString();
                    }
                    else
                    {
                        errorMessage = LanguageXmlSettings.getTranslatedValue("_@_fileOpenWizardStartingPointOffsetError");
                        return false;
                    }
                }
                Logger.Debug(LOG_EVENT_ID, "FileOpenWizardModel/ReadRenishawFile/{0}/{1}", "始点オフセット更新完了", string.Empty);

            }
            catch (Exception ex)
            {
                // Any exception is logged and reported with the generic open-file message, and the
                // lists keep whatever was added before it.
                Logger.ErrorException(LOG_EVENT_ID, ex);
                errorMessage = LanguageXmlSettings.getTranslatedValue("_@_commonOpenFileError");
                return false;
            }
            finally
            {
                // The reader is closed on every path, including the early returns inside the try
                // block.
                if (streamReader != null)
                {
                    streamReader.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// レニショーデータを保持する
        /// </summary>
        public void SetRenishawDatas()
        {

            // Marker and encoder choices are copied by priority: middle, then start, then end, and
            // INC before ABS. When no flag of a group is set, that DataSet value is left as it
            // was.
            if (MiddleMarkerPositionIsCheck)
            {
                DataSet.MarkerPosition = MarkerPositions.Middle;
            }
            else if (StartMarkerPositionIsCheck)
            {
                DataSet.MarkerPosition = MarkerPositions.Start;
            }
            else if (EndMarkerPositionIsCheck)
            {
                DataSet.MarkerPosition = MarkerPositions.End;
            }

            if (EncoderINCIsCheck)
            {
                DataSet.EncoderType = EncoderTypes.INC;
            }
            else if (EncoderABSIsCheck)
            {
                DataSet.EncoderType = EncoderTypes.ABS;
            }

            double dblResult = 0;

            // Numeric texts are parsed back with TryParse. A text that doesn't parse, such as a
            // stroke that was never set and is still null, leaves that DataSet field unchanged.
            // Units are copied as they are.
            if (double.TryParse(EncoderResolutionValue, out dblResult))
            {
                DataSet.EncoderResolution = dblResult;
            }

            DataSet.EncoderResolutionUnit = EncoderResolutionUnit;

            if (double.TryParse(MeasurementStrokeValue, out dblResult))
            {
                DataSet.MeasurementStroke = dblResult;
            }

            if (double.TryParse(MeasurementIntervalValue, out dblResult))
            {
                DataSet.MeasurementInterval = dblResult;
            }

            DataSet.CorrectRangeUnit = MeasurementIntervalUnit;

            int intResult = 0;

            // Once set, the offset text is always a whole number, because its setter formats with
            // "0" and the import writes an int. So int.TryParse succeeds for any accepted value.
            if (int.TryParse(StartingOffsetValue, out intResult))
            {
                DataSet.StartingOffset = intResult;
            }

            DataSet.StartingOffsetUnit = StartingOffsetUnit;
            DataSet.TargetsValues = targetsValues;
            DataSet.DeviationsValues = deviationsValues;
        }

        /// <summary>
        /// 強制終了
        /// </summary>
        /// <returns>true固定</returns>
        public override bool ForcedQuit()
        {
            // Always returns true, so this model never blocks a forced quit.
            return true;
        }

        /// <summary>
        /// 指定数値が最小値から最大値の範囲に収まっているかをチェックする
        /// </summary>
        /// <param name="value">指定値</param>
        /// <param name="minValue">最小値</param>
        /// <param name="maxValue">最大値</param>
        /// <returns>true:最小値以上かつ最大値以内、false:上記以外</returns>
        public bool CheckMinMaxValue(double value, double minValue, double maxValue)
        {
            Boolean blmResult = false;

            // Inclusive at both ends, so 5 in the range 1 to 5 is true. NaN fails every
            // comparison, so a NaN value or bound yields false.
            if (minValue <= value && value <= maxValue)
            {//数値が最小値以上かつ最大値以下の場合
                blmResult = true;
            }
            else
            {
                blmResult = false;
            }

            return blmResult;
        }

        /// <summary>
        /// 数値を精度に応じてフォーマットに変換する
        /// </summary>
        /// <param name="value">指定数値</param>
        /// <param name="precision">指定精度</param>
        /// <returns>数値文字列</returns>
        public string FormatString(double value, double precision)
        {
            string strResult = "";

            // Precisions above 0.1 format as whole numbers with "0". Otherwise the precision is
            // printed with up to fifteen decimals and every "1" becomes "0", which builds a mask
            // of zeros. Example: 0.001 becomes "0.001", then "0.000", giving three fixed decimals,
            // so 2.5 prints as "2.500". A precision of exactly 0.1 gives "0.0".
            if (precision > 0.1)
            {
                strResult = value.ToString("0");
            }
            else
            {
                string strFormat = precision.ToString("0.###############").Replace("1", "0");
                strResult = value.ToString(strFormat);
            }

            return strResult;
        }

        /// <summary>
        /// エンコーダー分解能を適用する前にValidation処理を行う
        /// </summary>
        /// <param name="encoderResolution"></param>
        /// <returns></returns>
        public bool IsInRangeEncoderResolution(double encoderResolution)
        {
            // Delegates to UnitUtility.IsInRange with the current resolution limits and precision.
            // Nothing is stored, and the resolution text is left as it is.
            return UnitUtility.IsInRange(
                encoderResolution,
                EncoderResolutionMinValue,
                EncoderResolutionMaxValue,
                EncoderResolutionPrecision);
        }

        /// <summary>
        /// エンコーダー分解能に基づいて始点オフセットを再計算し、画面の値を更新
        /// </summary>
        /// <param name="encoderResolution"></param>
        public bool UpdateStartingPointOffset(double encoderResolution)
        {
            // Recomputes the offset from the given resolution and the targets of the last import,
            // whatever the encoder flags. On null it returns false and the current offset text
            // stays.
            int? content = GetStartingPointOffset(encoderResolution);

            if (content != null)
            {
                StartingOffsetValue = content.ToString();
                return true;
            }

            return false;
        }

        #region プライベートメソッド

        /// <summary>
        /// 始点オフセットを返す
        /// </summary>
        /// <param name="encoderResolution"></param>
        private int? GetStartingPointOffset(double encoderResolution)
        {
            // With no imported targets the result is null. Otherwise the offset is the smallest
            // target divided by resolution/1000, rounded to the nearest whole number with ties to
            // even. Example: a smallest target of -50 and a resolution of 0.5 give -50 / 0.0005 =
            // -100000, which is returned if it lies within the StartingOffset limits.
            if (targetsValues.Count > 0)
            {
                double offsetDoubleVal = Math.Round(targetsValues.Min() / (encoderResolution / 1000));

                if (UnitUtility.IsInRange(offsetDoubleVal, StartingOffsetMinValue, StartingOffsetMaxValue, 1))
                {
                    return (int)offsetDoubleVal;
                }
            }

            return null;
        }

        /// <summary>
        /// 現在のマーカー位置とエンコーダー種別に対応する位置図のパスを返す
        /// </summary>
        /// <returns>位置図のパス</returns>
        private string GetCurrentMarkerPositionImagePaths()
        {
            string fullPath = "";

            // The marker flag selects the position (middle 0/3, start 1/4, end 2/5) and the
            // encoder flag selects INC or ABS. Marker flags are tested middle first, and INC
            // before ABS. With no matching flag the empty string is returned, which
            // LoadBitmapSource replaces with the placeholder.
            if (MiddleMarkerPositionIsCheck)
            {
                if (EncoderINCIsCheck)
                {
                    fullPath = markerPositionImagePaths[0];
                }
                else if (EncoderABSIsCheck)
                {
                    fullPath = markerPositionImagePaths[3];
                }
            }
            else
                if (StartMarkerPositionIsCheck)
            {
                if (EncoderINCIsCheck)
                {
                    fullPath = markerPositionImagePaths[1];
                }
                else if (EncoderABSIsCheck)
                {
                    fullPath = markerPositionImagePaths[4];
                }
            }
            else
                if (EndMarkerPositionIsCheck)
            {
                if (EncoderINCIsCheck)
                {
                    fullPath = markerPositionImagePaths[2];
                }
                else if (EncoderABSIsCheck)
                {
                    fullPath = markerPositionImagePaths[5];
                }
            }
            return fullPath;
        }
        /// <summary>
        /// GUIファイル種別を返す
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            // This override and the two below return fixed identifiers to the base class and hold
            // no state.
            return ResourceUtility.FileType.GUI_FileOpenWizard;
        }

        /// <summary>
        /// VISファイル種別を返す
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_FileOpenWizard;
        }

        /// <summary>
        /// 機能コードを返す
        /// </summary>
        /// <returns>機能コード</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        #endregion
    }
}
