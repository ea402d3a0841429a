/*
 * Holds the settings and raw data of a frequency spectrum graph: display options, the
 * vertical-axis target, one rated value per target and a copied array of spectrum samples.
 * Localised target labels are read from LanguageXmlSettings as each instance is built and chosen
 * by TargetTypeString, while AmplitudeUnit derives the unit text from the graph type and target.
 * Display setters raise the inherited change event through the FireDataChanged wrappers, with a
 * 2-suffixed id from the matching Set methods, whereas rated values, the FFT window,
 * SetMaxFrequency and the spectrum array change without an event. SetSpectrumData must run before
 * DataCountOriginal or GetDataOriginal, since the array is null until then.
 */
using ZalroRo.Common.Data;
using System.Collections.Generic;
using System.Windows.Media;
using System;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 周波数スペクトラム測定専用データ保持クラス。
    /// </summary>
    public class FrequencySpectrumDataSet : ZalroRo.Common.Data.DataSet, IFireDataChanged
    {
        /// <summary>
        /// Field initializers, so the four lookups run for every new instance before the
        /// constructor body; a language change after construction does not reach an existing
        /// object.
        /// </summary>
        private readonly string LABEL_TORQ = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("frequencySpectrumMeasurementComboItemTorq");
        private readonly string LABEL_VELOCITY = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("frequencySpectrumMeasurementComboItemVelocity");
        private readonly string LABEL_DEVIATION = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("frequencySpectrumMeasurementComboItemDeviation");
        private readonly string LABEL_INH = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("frequencySpectrumLogINHLabel");

        /// <summary>
        /// スペクトルの縦軸の種別。
        /// </summary>
        public enum GraphTypes
        {
            /// <summary>
            /// 線型
            /// </summary>
            GraphLinear,
            /// <summary>
            /// 対数
            /// </summary>
            GraphLog
            , Linear = GraphLinear, Logarithm = GraphLog
        }

        /// <summary>
        /// グラフの線形式。
        /// </summary>
        public enum LineTypes
        {
            /// <summary>
            /// 細い
            /// </summary>
            LineThin,

            /// <summary>
            /// 太い
            /// </summary>
            LineBold,

            /// <summary>
            /// 極太
            /// </summary>
            LineThick,
            /// <summary>
            /// Aliases sharing the values of the three line widths; TargetTypes and GraphTypes
            /// carry aliases of the same kind.
            /// </summary>
            Thin_Line = LineThin, Bold_Line = LineBold, Thick_Yarn_Line = LineThick,
        }

        /// <summary>
        /// 縦軸値。
        /// </summary>
        public enum TargetTypes
        {
            /// <summary>
            /// トルク
            /// </summary>
            TargetTorq,
            /// <summary>
            /// 速度
            /// </summary>
            TargetVelocity,
            /// <summary>
            /// INH
            /// </summary>
            TargetINH,

            /// <summary>
            /// 偏差
            /// </summary>
            TargetDeviation
            , Torque = TargetTorq, Speed = TargetVelocity, Velocity = TargetVelocity, INH = TargetINH, Deviation = TargetDeviation
        }

        #region フィールド

        /// <summary>
        /// Created by the constructor and never replaced, so CursorData returns the same object for
        /// the data set's whole life.
        /// </summary>
        private GraphCursorData graphCursorData;

        /// <summary>
        /// スケール状態
        /// </summary>
        private bool isAutoScale;

        /// <summary>
        /// スケール値
        /// </summary>
        private int scaleValue;

        /// <summary>
        /// Printノッチフィルタ
        /// </summary>
        private PrintNotchFilterItem[] printNotchItems_ = new PrintNotchFilterItem[5];

        /// <summary>
        /// パスカラー
        /// </summary>
        private System.Windows.Media.Color graphColor;

        /// <summary>
        /// グラフエリアカラー
        /// </summary>
        private System.Windows.Media.Color graphAreaColor;

        /// <summary>
        /// ライン形式
        /// </summary>
        private LineTypes lineType;

        /// <summary>
        /// グラフ形式
        /// </summary>
        private GraphTypes graphType;

        /// <summary>
        /// 縦軸値
        /// </summary>
        private TargetTypes targetType;

        /// <summary>
        /// 上限周波数
        /// </summary>
        private double maxFrequency;

        /// <summary>
        /// 測定データ原本。
        /// </summary>
        private int[] spectrumDataOriginal;

        /// <summary>
        /// 周波数単位（非表示）
        /// </summary>
        private double freqBase;

        /// <summary>
        /// 定格値
        /// </summary>
        private Dictionary<TargetTypes, double> ratedValues;

        /// <summary>
        /// Matched after Trim in the ScaleString setter and returned by its getter while auto scale
        /// is on.
        /// </summary>
        private const string autoString = "Auto";

        #endregion

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public FrequencySpectrumDataSet()
            : base()
        {
            graphCursorData = new GraphCursorData(this,1);

            // Every TargetTypes member gets 0.0 up front, so GetRatedValue and CurrentRatedValue
            // can read any of the four before a rated value is set; a key outside these would
            // throw KeyNotFoundException.
            ratedValues = new Dictionary<TargetTypes, double>();
            ratedValues[TargetTypes.TargetTorq] = 0.0;
            ratedValues[TargetTypes.TargetVelocity] = 0.0;
            ratedValues[TargetTypes.TargetDeviation] = 0.0;
            ratedValues[TargetTypes.TargetINH] = 0.0;

            for (int i = 0; i < printNotchItems_.Length; i++)
            {
                printNotchItems_[i] = new PrintNotchFilterItem();

            }

            // Besides freqBase, the target starts at TargetTorq, the graph type at GraphLinear and
            // the line type at LineThin, being the first members.
            freqBase = 1.0;
        }

        /// <summary>
        /// 縦軸値文字列。
        /// </summary>
        public string TargetTypeString
        {
            get
            {
                // The torque label is the start value, so a target outside the four cases still
                // yields the torque label rather than null.
                string retVal = LABEL_TORQ;

                switch (targetType)
                {
                    case TargetTypes.TargetTorq:
                        retVal = LABEL_TORQ;
                        break;
                    case TargetTypes.TargetVelocity:
                        retVal = LABEL_VELOCITY;
                        break;
                    case TargetTypes.TargetINH:
                        retVal = LABEL_INH;
                        break;
                    case TargetTypes.TargetDeviation:
                        retVal = LABEL_DEVIATION;
                        break;
                }
                return retVal;
            }
        }

        public string AmplitudeUnit
        {
            get
            {
                // Logarithmic graphs give "dB" for any target, and linear graphs give "%" except
                // for deviation, which gives "Pulse". Example: GraphLinear with TargetVelocity
                // gives "%", and GraphLog with TargetDeviation gives "dB".
                string unit = "dB";
                if (graphType == GraphTypes.GraphLinear)
                {
                    unit = "%";
                    if (targetType == TargetTypes.TargetDeviation)
                    {
                        unit = "Pulse";
                    }
                }

                return unit;
            }
        }
        #region スコープコンポーネント専用

        /// <summary>
        /// Wraps the id and indexes in a DataIndex for the inherited FireDataChangedEvent; the
        /// setters of this class use the one-argument form.
        /// </summary>
        public void FireDataChanged(string id)
        {
            FireDataChangedEvent(new DataIndex(id));
        }
        public void FireDataChanged(string id, int ix1)
        {
            FireDataChangedEvent(new DataIndex(id, ix1));
        }
        public void FireDataChanged(string id, int ix1, int ix2)
        {
            FireDataChangedEvent(new DataIndex(id, ix1, ix2));
        }

        #endregion

        #region データ取得メソッド

        /// <summary>
        /// カーソルデータフィールド。
        /// </summary>
        public GraphCursorData CursorData
        {
            get
            {
                return graphCursorData;
            }
        }

        /// <summary>
        /// PrintNotchFilterItem配列
        /// </summary>
        public PrintNotchFilterItem[] PrintNotchItems
        {
            get { return printNotchItems_; }
        }

        #region スケール

        /// <summary>
        /// スケール値。Autoの場合は0。
        /// </summary>
        public string ScaleString
        {
            get
            {
                // Autoの場合
                if (isAutoScale)
                {
                    return autoString;
                }

                // 固定値の場合
                return scaleValue.ToString();
            }
            // A trimmed, case-sensitive match on "Auto" sets the flag and zeroes the value; other
            // text clears the flag and is parsed, giving 0 for text that is not a plain integer,
            // such as "1e3".
            set
            {
                // Autoの場合
                if (value.Trim() == autoString)
                {
                    isAutoScale = true;
                    scaleValue = 0;
                }
                else
                {
                    // 数値に変換
                    isAutoScale = false;
                    if (!int.TryParse(value, out scaleValue))
                    {
                        scaleValue = 0;
                    }
                }
                // Fires on every assignment, even when parsing failed.
                FireDataChanged("ScaleString");
            }
        }

        /// <summary>
        /// スケール状態。
        /// </summary>
        public bool IsAutoScale
        {
            get
            {
                return isAutoScale;
            }
        }

        /// <summary>
        /// スケール状態を設定(外部向け）。
        /// </summary>
        /// <param name="isAutoScale">スケール状態。</param>
        public void SetIsAutoScale(bool isAutoScale)
        {
            // Keeps scaleValue, so switching auto off makes ScaleString show the last stored
            // number again.
            this.isAutoScale = isAutoScale;

            FireDataChanged("ScaleString2");    // ２番目のコンボボックスに使ってるので。
        }

        /// <summary>
        /// スケール値を取得
        /// </summary>
        public int ScaleValue
        {
            get
            {
                return scaleValue;
            }
        }

        /// <summary>
        /// スケール値を設定(外部向け）。
        /// </summary>
        /// <param name="scaleValue">スケール値。</param>
        public void SetScaleValue(int scaleValue)
        {
            // Silent: no event and no change to the auto flag, so ScaleString keeps returning
            // "Auto" while auto is on.
            this.scaleValue = scaleValue;
        }

        #endregion

        #region ラインスタイル

        /// <summary>
        /// グラフの色。
        /// </summary>
        public System.Windows.Media.Color GraphColor
        {
            get
            {
                return graphColor;
            }
            set
            {
                graphColor = value;
                FireDataChanged("GraphColor");
            }
        }

        /// <summary>
        /// グラフの色を設定(外部向け）。
        /// </summary>
        /// <param name="graphColor">グラフの色。</param>
        public void SetGraphColor(System.Windows.Media.Color graphColor)
        {
            this.graphColor = graphColor;
            FireDataChanged("GraphColor2");    // ２番目のコンボボックスに使ってるので。
        }

        /// <summary>
        /// グラフエリアの色。
        /// </summary>
        public System.Windows.Media.Color GraphAreaColor
        {
            get
            {
                return graphAreaColor;
            }
            set
            {
                graphAreaColor = value;
                FireDataChanged("GraphAreaColor");
            }
        }

        /// <summary>
        /// グラフエリアの色を設定(外部向け）。
        /// </summary>
        /// <param name="graphAreaColor">グラフエリアの色。</param>
        public void SetGraphAreaColor(System.Windows.Media.Color graphAreaColor)
        {
            this.graphAreaColor = graphAreaColor;
            FireDataChanged("GraphAreaColor2");    // ２番目のコンボボックスに使ってるので。
        }

        /// <summary>
        /// ライン形式。
        /// </summary>
        public LineTypes LineType
        {
            get
            {
                return lineType;
            }
            set
            {
                lineType = value;
                FireDataChanged("LineType");
            }
        }

        /// <summary>
        /// ライン形式を設定(外部向け）。
        /// </summary>
        /// <param name="lineType">ライン形式。</param>
        public void SetLineType(LineTypes lineType)
        {
            this.lineType = lineType;
            FireDataChanged("LineType2");    // ２番目のコンボボックスに使ってるので。
        }

        /// <summary>
        /// グラフの形式。
        /// </summary>
        public GraphTypes GraphType
        {
            get
            {
                return graphType;
            }
            set
            {
                graphType = value;
                FireDataChanged("GraphType");
            }
        }

        /// <summary>
        /// グラフの形式を設定(外部向け）。
        /// </summary>
        /// <param name="graphType">グラフの形式。</param>
        public void SetGraphType(GraphTypes graphType)
        {
            this.graphType = graphType;
            FireDataChanged("GraphType2");    // ２番目のコンボボックスに使ってるので。
        }

        /// <summary>
        /// 縦軸の種別。
        /// </summary>
        public TargetTypes TargetType
        {
            get
            {
                return targetType;
            }
            set
            {
                // Changing the target also changes which rated value CurrentRatedValue reads and
                // what TargetTypeString and AmplitudeUnit return, yet only the "TargetType" id is
                // fired.
                targetType = value;

                FireDataChanged("TargetType");
            }
        }

        /// <summary>
        /// 縦軸の種別を設定(外部向け）。
        /// </summary>
        /// <param name="targetType">縦軸値。</param>
        public void SetTargetType(TargetTypes targetType)
        {
            // Has the same effect on CurrentRatedValue, TargetTypeString and AmplitudeUnit,
            // reported as "TargetType2".
            this.targetType = targetType;
            FireDataChanged("TargetType2");    // ２番目のコンボボックスに使ってるので。
        }

        /// <summary>
        /// 窓関数の形式。
        /// </summary>
        public GraphDataConverter.FftWindowTypes FftWindowType
        {
            get;
            set;
        }
        public string FftWindowTypeText
        {
            get
            {
                // Gives an empty string for a value outside the four members; SetFftWindowType
                // parses these same names.
                switch (FftWindowType)
                {
                    case GraphDataConverter.FftWindowTypes.FftWindowSquare:
                        return "FftWindowSquare";
                    case GraphDataConverter.FftWindowTypes.FftWindowHamming:
                        return "FftWindowHamming";
                    case GraphDataConverter.FftWindowTypes.FftWindowHanning:
                        return "FftWindowHanning";
                    case GraphDataConverter.FftWindowTypes.FftWindowBlackman:
                        return "FftWindowBlackman";
                    default:
                        return string.Empty;
                }
            }
        }
        public void SetFftWindowType(string strFftWindowType)
        {
            // Falls back to Square for unknown or differently cased text, and raises no event.
            GraphDataConverter.FftWindowTypes newFftWindowType = GraphDataConverter.FftWindowTypes.FftWindowSquare;
            if (strFftWindowType == "FftWindowSquare")
            {
                newFftWindowType = GraphDataConverter.FftWindowTypes.FftWindowSquare;
            }
            else if (strFftWindowType == "FftWindowHamming")
            {
                newFftWindowType = GraphDataConverter.FftWindowTypes.FftWindowHamming;
            }
            else if (strFftWindowType == "FftWindowHanning")
            {
                newFftWindowType = GraphDataConverter.FftWindowTypes.FftWindowHanning;
            }
            else if (strFftWindowType == "FftWindowBlackman")
            {
                newFftWindowType = GraphDataConverter.FftWindowTypes.FftWindowBlackman;
            }

            this.FftWindowType = newFftWindowType;
        }

        /// <summary>
        /// グラフの上限周波数。
        /// </summary>
        public double MaxFrequency
        {
            get
            {
                return maxFrequency;
            }
            set
            {
                maxFrequency = value;
                FireDataChanged("MaxFrequency");
            }
        }

        public double FreqBase
        {
            get
            {
                return freqBase;
            }
            // Starts at 1.0 and is stored without an event.
            set
            {
                freqBase = value;
            }
        }

        /// <summary>
        /// グラフの上限周波数を設定(外部向け）。
        /// </summary>
        /// <param name="maxFrequency">グラフの上限周波数。</param>
        public void SetMaxFrequency(double maxFrequency)
        {
            // Writes the live field directly but fires nothing, unlike the MaxFrequency setter, so
            // listeners of "MaxFrequency" are not told.
            this.maxFrequency = maxFrequency;
        }

        /// <summary>
        /// 定格値。
        /// </summary>
        public double CurrentRatedValue
        {
            get
            {
                // Reads the slot of the current target: after SetRatedValue(TargetTorq, 300) and a
                // switch to TargetVelocity this returns 0.0, and switching back returns 300 again.
                return this.GetRatedValue(this.targetType);
            }
            set
            {
                // Writes only the current target's slot; the other three keep their values.
                this.SetRatedValue(this.targetType, value);
            }
        }

        /// <summary>
        /// 定格値を取得。
        /// </summary>
        /// <param name="targetType">縦軸種別。</param>
        /// <returns>定格値。</returns>
        public double GetRatedValue(TargetTypes targetType)
        {
            return ratedValues[targetType];
        }

        /// <summary>
        /// 定格値を設定。
        /// </summary>
        /// <param name="targetType">縦軸種別。</param>
        /// <param name="ratedValue">定格値。</param>
        public void SetRatedValue(TargetTypes targetType, double ratedValue)
        {
            // The indexer adds or overwrites, so setting the same target twice keeps the last
            // value; no event is fired.
            ratedValues[targetType] = ratedValue;
        }

        /// <summary>
        /// スペクトルデータ原本を設定。
        /// </summary>
        /// <param name="sourceData">スペクトルデータ配列。</param>
        /// <param name="count">データ数。</param>
        public void SetSpectrumData(int[] sourceData, int count)
        {
            // A fresh array replaces any earlier data, so later changes to sourceData do not show
            // here. count must not exceed sourceData.Length or the copy loop throws
            // IndexOutOfRangeException, and count 0 leaves an empty array.
            spectrumDataOriginal = new int[count];
            for (int i = 0; i < count; i++)
            {
                spectrumDataOriginal[i] = sourceData[i];
            }
        }

        /// <summary>
        /// スペクトルデータ（原本）の数を取得。
        /// </summary>
        public int DataCountOriginal
        {
            get
            {
                // Length of the copied array; before the first SetSpectrumData the field is null
                // and this throws NullReferenceException.
                return spectrumDataOriginal.GetLength(0);
            }
        }

        /// <summary>
        /// スペクトルデータ（原本）をインデックス指定で取得。
        /// </summary>
        /// <param name="ix">インデックス。</param>
        /// <returns>データ値。</returns>
        public int GetDataOriginal(int ix)
        {
            // Out-of-range indexes return 0 instead of throwing: with 512 samples, ix 511 returns
            // the last value, and ix 512 or -1 returns 0.
            if (ix >= 0 && ix < DataCountOriginal)
            {
                return spectrumDataOriginal[ix];
            }
            else
            {
                return 0;
            }
        }

        #endregion

        #endregion
    }
}
