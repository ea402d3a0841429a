/*
 * Holds the display and measurement settings of a frequency response graph and reports changes
 * through the inherited DataSet event, wrapped by FireDataChanged overloads that send a string id
 * plus optional indexes. Many property setters store a value and fire an id named after the
 * property, while the display Set methods (colours, line and graph type, auto flags) fire the same
 * id with a 2 suffix, and the NonFire methods, SetScaleValue and SetPhaseValue change state
 * silently. Scale and phase are each kept as an auto flag plus an int, and their string properties
 * translate between those and the text "Auto" or a number. Measurement parameters are doubled:
 * external Set methods write a staged copy, SetMeasurePrepare copies live values into it, and
 * SetForMeasure copies the staged values back into the live fields.
 */
using ZalroRo.Common.Data;
using System.Windows.Media;
using ZalroRo.Application.Xml;
using System;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 周波数応答測定専用データ保持クラス。
    /// </summary>
    public class FrequencyResponseMeasurementDataSet : ZalroRo.Common.Data.DataSet, IFireDataChanged
    {

        /// <summary>
        /// スコープコンポーネント専用イベント発行インターフェース
        /// </summary>
        /// <param name="id">識別ID</param>
        public void FireDataChanged(string id)
        {
            // Each overload wraps the id and zero, one or two indexes in a DataIndex and hands it
            // to the inherited FireDataChangedEvent; the setters of this class use the
            // one-argument form.
            FireDataChangedEvent(new DataIndex(id));
        }
        /// <summary>
        /// スコープコンポーネント専用イベント発行インターフェース
        /// </summary>
        public void FireDataChanged(string id, int ix1)
        {
            FireDataChangedEvent(new DataIndex(id, ix1));
        }
        /// <summary>
        /// スコープコンポーネント専用イベント発行インターフェース
        /// </summary>
        public void FireDataChanged(string id, int ix1, int ix2)
        {
            FireDataChangedEvent(new DataIndex(id, ix1, ix2));
        }

        #region フィールド

        /// <summary>
        /// カーソル変化等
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

        #region 位相

        /// <summary>
        /// 位相状態
        /// </summary>
        private bool isAutoPhase;

        /// <summary>
        /// 位相値
        /// </summary>
        private int phaseValue;

        #endregion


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
        /// 上限周波数
        /// </summary>
        private double maxFrequency;

        /// <summary>
        /// 周波数単位（非表示）
        /// </summary>
        private double freqBase;

        /// <summary>
        /// 定格値。
        /// </summary>
        private double dCurrentRatedValue;

        /// <summary>
        /// Each measurement value has a Max and Min companion that are only stored and returned
        /// here; the value setters never compare against them, so keeping a value inside its range
        /// is left to the caller.
        /// </summary>
        private int maxAddAmpSpeed;
        private int minAddAmpSpeed;
        private int addAmpSpeed;
        private int maxAddAmpOffset;
        private int minAddAmpOffset;
        private int addAmpOffSet;
        private int maxAddAmpTime;
        private int minAddAmpTime;
        private int addAmpTime;
        private int maxMaxAmp;
        private int minMaxAmp;
        private int maxAmp;
        private int maxMeasuringTimes;
        private int minMeasuringTimes;
        private int measuringTimes;

        /// <summary>
        /// 上限周波数
        /// </summary>
        private double maxFrequency2;

        /// <summary>
        /// Staged copies of maxFrequency and the five measurement values. The external Set methods
        /// write only these, so a change reaches the live field and its getter only after
        /// SetForMeasure copies it over.
        /// </summary>
        private int addAmpSpeed2;
        private int addAmpOffSet2;
        private int addAmpTime2;
        private int maxAmp2;
        private int measuringTimes2;

        /// <summary>
        /// Matched after Trim, case-sensitively, in the ScaleString and PhaseString setters, and
        /// returned by their getters while the matching auto flag is set.
        /// </summary>
        private const string autoString = "Auto";

        private int gainNo_;


        /// <summary>
        /// Fixed at five entries, each filled by the constructor, so callers can index 0 to 4
        /// without a null check; the getter hands out this same array, so element writes by callers
        /// change this object's state.
        /// </summary>
        private PrintNotchFilterItem[] printNotchItems_ = new PrintNotchFilterItem[5];
        #endregion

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
            /// Aliases sharing LineThin's value, so Enum.Parse with "Thin" or "THIN" yields
            /// LineThin; LineBold and LineThick have no aliases.
            /// </summary>
            Thin = LineThin, THIN = LineThin,
        }

        /// <summary>
        /// グラフの表示形式。
        /// </summary>
        public enum GraphTypes
        {
            /// <summary>
            /// 振幅位相
            /// </summary>
            GraphAmplitudePhase,
            /// <summary>
            /// 振幅
            /// </summary>
            GraphAmplitude
            , AmpPhase = GraphAmplitudePhase, AmpAndPhase = GraphAmplitudePhase, Bode = GraphAmplitudePhase, Amplitude = GraphAmplitude
        }


        public FrequencyResponseMeasurementDataSet()
            : base()
        {
            // Created once here and exposed by CursorData, which never replaces it.
            graphCursorData = new GraphCursorData(this,2);

            for (int i = 0; i < printNotchItems_.Length; i++)
            {
                printNotchItems_[i] = new PrintNotchFilterItem();

            }

            // freqBase is the only numeric field given a non-zero start; the rest stay 0, both
            // auto flags start off, and the enum fields start at LineThin and GraphAmplitudePhase.
            freqBase = 1.0;
        }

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
            get
            {
                return printNotchItems_;
            }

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
                    // With auto on, the stored number is ignored; with auto off, a value of 25
                    // comes back as "25".
                    return autoString;
                }

                // 固定値の場合
                return scaleValue.ToString();
            }
            set
            {
                // Autoの場合
                if (value.Trim() == autoString)
                {
                    // Trim lets " Auto " count as auto, but the match is case-sensitive, so "auto"
                    // falls to the numeric branch, fails to parse and leaves scale fixed at 0; a
                    // null value throws at Trim.
                    isAutoScale = true;
                    scaleValue = 0;
                }
                else
                {
                    // 数値に変換
                    isAutoScale = false;
                    // A trimmed integer such as " 40 " parses to 40, since TryParse accepts
                    // surrounding white space, while "12.5" or an empty string turns auto off and
                    // stores 0.
                    if (!int.TryParse(value, out scaleValue))
                    {
                        scaleValue = 0;
                    }
                }
                // Fires on every assignment, including one whose text failed to parse.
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
            // Only the flag changes and the stored scale value stays, so turning auto off again
            // makes ScaleString show the previous number.
            this.isAutoScale = isAutoScale;

            FireDataChanged("ScaleString2");    // ２番目のコンボボックスに使ってるので。
        }

        /// <summary>
        /// スケール状態を設定(外部向け）。
        /// </summary>
        /// <param name="isAutoScale">スケール状態。</param>
        public void SetIsAutoScaleNonFire(bool isAutoScale)
        {
            // Same flag change as SetIsAutoScale, but listeners are not told.
            this.isAutoScale = isAutoScale;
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
            // Stores the number without firing and without clearing the auto flag, so after
            // SetScaleValue(5) with auto on, ScaleString still returns "Auto" while ScaleValue
            // returns 5.
            this.scaleValue = scaleValue;
        }

        #endregion

        #region 位相

        /// <summary>
        /// 位相値。Autoの場合は0。
        /// </summary>
        public string PhaseString
        {
            get
            {
                // Autoの場合
                if (isAutoPhase)
                {
                    return autoString;
                }

                // 固定値の場合
                return phaseValue.ToString();
            }
            set
            {
                // Autoの場合
                if (value.Trim() == autoString)
                {
                    // Same rules as the scale setter: "Auto" sets the flag and zeroes phaseValue,
                    // any other text clears the flag and is parsed, giving 0 on failure.
                    isAutoPhase = true;
                    phaseValue = 0;
                }
                else
                {
                    // 数値に変換
                    isAutoPhase = false;
                    if (!int.TryParse(value, out phaseValue))
                    {
                        phaseValue = 0;
                    }
                }
                FireDataChanged("PhaseString");
            }
        }

        /// <summary>
        /// 位相の状態をboolで取得
        /// </summary>
        public bool IsAutoPhase
        {
            get
            {
                return isAutoPhase;
            }
        }

        /// <summary>
        /// 位相状態を設定(外部向け）。
        /// </summary>
        /// <param name="isAutoPhase">位相状態。</param>
        public void SetIsAutoPhase(bool isAutoPhase)
        {
            // Leaves phaseValue untouched, so switching auto off shows the last stored phase
            // number again.
            this.isAutoPhase = isAutoPhase;

            FireDataChanged("PhaseString2");    // ２番目のコンボボックスに使ってるので。
        }

        /// <summary>
        /// 位相の状態を設定(外部向け）。
        /// </summary>
        /// <param name="isAutoPhase">位相状態。</param>
        public void SetIsAutoPhaseNonFire(bool isAutoPhase)
        {
            this.isAutoPhase = isAutoPhase;
        }

        /// <summary>
        /// 位相値を取得
        /// </summary>
        public int PhaseValue
        {
            get
            {
                return phaseValue;
            }
        }

        /// <summary>
        /// 位相値を設定(外部向け）。
        /// </summary>
        /// <param name="phaseValue">位相値。</param>
        public void SetPhaseValue(int phaseValue)
        {
            // No event and no change to isAutoPhase, so PhaseString keeps returning "Auto" while
            // the flag is set.
            this.phaseValue = phaseValue;
        }

        #endregion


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
                // The property fires "GraphColor" while SetGraphColor fires "GraphColor2", so
                // listeners can tell the two write paths apart by id; the same split holds for
                // area colour, line type and graph type.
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
                // Returns the member name of the window type; a value outside the four listed
                // members gives an empty string. SetFftWindowType reads these same strings back.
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
            // Starts at Square, so an unknown, differently cased or null string selects the square
            // window rather than keeping the current one; for example "fftwindowhamming" gives
            // Square.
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

            // Assigns the auto-property directly, so no change event is raised.
            this.FftWindowType = newFftWindowType;
        }

        public void SetForMeasure()
        {
            // Copies staged values into the live fields without firing any event. On a new object
            // where only SetMaxFrequency(1000) was called and SetMeasurePrepare never ran, this
            // leaves maxFrequency at 1000 and addAmpSpeed, like the other unstaged values, at 0.
            maxFrequency = maxFrequency2;
            addAmpSpeed = addAmpSpeed2;
            addAmpOffSet = addAmpOffSet2;
            addAmpTime = addAmpTime2;
            maxAmp = maxAmp2;
            measuringTimes = measuringTimes2;
        }

        public void SetMeasurePrepare()
        {
            // Seeds the staged copies from the live values, so later external Set calls change
            // only the values they name; calling this after those Set calls overwrites them with
            // the live values.
            maxFrequency2 = maxFrequency;
            addAmpSpeed2 = addAmpSpeed;
            addAmpOffSet2 = addAmpOffSet;
            addAmpTime2 = addAmpTime;
            maxAmp2 = maxAmp;
            measuringTimes2 = measuringTimes;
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

        /// <summary>
        /// Plain stored factor with no event; it starts at 1.0 and no computation in this class
        /// reads it.
        /// </summary>
        public double FreqBase
        {
            get
            {
                return freqBase;
            }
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
            // Writes only the staged copy; MaxFrequency keeps returning the old value until
            // SetForMeasure runs.
            maxFrequency2 = maxFrequency;
        }

        /// <summary>
        /// 定格値。
        /// </summary>
        public double CurrentRatedValue
        {
            get
            {
                return dCurrentRatedValue;
            }
            // Stored and returned as is, without an event.
            set
            {
                dCurrentRatedValue = value;
            }
        }

        public int MaxAddAmpSpeed
        {
            get { return maxAddAmpSpeed; }
            set
            {
                maxAddAmpSpeed = value;
            }
        }

        public int MinAddAmpSpeed
        {
            get { return minAddAmpSpeed; }
            set
            {
                minAddAmpSpeed = value;
            }
        }
        
        public int AddAmpSpeed
        {
            get { return addAmpSpeed; }
            set
            {
                addAmpSpeed = value;
                // Fires on each assignment, even of the same value.
                FireDataChanged("AddAmpSpeed");
            }
        }

        /// <summary>
        /// 加算速度の表示用文字列を取得する。
        /// </summary>
        public string AddAmpSpeedText
        {
            get
            {
                // Formats the live value, not the staged one, passing DegitsAddAmpSpeed, which is
                // 0 until set, as the digit count for UnitUtility.GetRoundedString.
                int value = AddAmpSpeed;
                return Common.Utility.UnitUtility.GetRoundedString(value, DegitsAddAmpSpeed);
            }
        }

        /// <summary>
        /// 加算速度の小数点以下桁数を取得または設定する。
        /// </summary>
        public int DegitsAddAmpSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// 加算速度(外部向け）。
        /// </summary>
        /// <param name="addAmpSpeed">加算速度。</param>
        public void SetAddAmpSpeed(int addAmpSpeed)
        {
            // Staged only; AddAmpSpeed and AddAmpSpeedText keep the previous value until
            // SetForMeasure.
            addAmpSpeed2 = addAmpSpeed;
        }

        public int MaxAddAmpOffset
        {
            get { return maxAddAmpOffset; }
            set
            {
                maxAddAmpOffset = value;
            }
        }

        public int MinAddAmpOffset
        {
            get { return minAddAmpOffset; }
            set
            {
                minAddAmpOffset = value;
            }
        }

        public int AddAmpOffset
        {
            get { return addAmpOffSet; }
            set
            {
                addAmpOffSet = value;
                FireDataChanged("AddAmpOffset");
            }
        }

        /// <summary>
        /// 加算オフセットの表示用文字列を取得する。
        /// </summary>
        public string AddAmpOffsetText
        {
            get
            {
                int value = AddAmpOffset;
                // Same pattern as AddAmpSpeedText: the live offset, with DegitsAddAmpOffset as the
                // digit count.
                return Common.Utility.UnitUtility.GetRoundedString(value, DegitsAddAmpOffset);
            }
        }

        /// <summary>
        /// 加算オフセットの小数点以下桁数を取得または設定する。
        /// </summary>
        public int DegitsAddAmpOffset
        {
            get;
            set;
        }

        /// <summary>
        /// 加算オフセット(外部向け）。
        /// </summary>
        /// <param name="addAmpOffset">加算オフセット。</param>
        public void SetAddAmpOffset(int addAmpOffset)
        {
            // Writes only the staged offset, like SetAddAmpSpeed.
            addAmpOffSet2 = addAmpOffset;
        }

        public int MaxAddAmpTime
        {
            get { return maxAddAmpTime; }
            set
            {
                maxAddAmpTime = value;
            }
        }

        public int MinAddAmpTime
        {
            get { return minAddAmpTime; }
            set
            {
                minAddAmpTime = value;
            }
        }
        public int AddAmpTime
        {
            get { return addAmpTime; }
            set
            {
                addAmpTime = value;
                FireDataChanged("AddAmpTime");
            }
        }
        /// <summary>
        /// 加算時間(外部向け）。
        /// </summary>
        /// <param name="addAmpTime">加算時間。</param>
        public void SetAddAmpTime(int addAmpTime)
        {
            // SetAddAmpTime, SetMaxAmp and SetMeasuringTimes all write staged fields and fire
            // nothing; their properties change only through SetForMeasure or a direct assignment.
            addAmpTime2 = addAmpTime;
        }

        public int MaxMaxAmp
        {
            get { return maxMaxAmp; }
            set
            {
                maxMaxAmp = value;
            }
        }

        public int MinMaxAmp
        {
            get { return minMaxAmp; }
            set
            {
                minMaxAmp = value;
            }
        }
        public int MaxAmp
        {
            get { return maxAmp; }
            set
            {
                maxAmp = value;
                FireDataChanged("MaxAmp");
            }
        }

        /// <summary>
        /// 最大振幅(外部向け）。
        /// </summary>
        /// <param name="maxAmp">最大振幅。</param>
        public void SetMaxAmp(int maxAmp)
        {
            maxAmp2 = maxAmp;
        }

        public int MaxMeasuringTimes
        {
            get { return maxMeasuringTimes; }
            set
            {
                maxMeasuringTimes = value;
            }
        }

        public int MinMeasuringTimes
        {
            get { return minMeasuringTimes; }
            set
            {
                minMeasuringTimes = value;
            }
        }
        public int MeasuringTimes
        {
            get { return measuringTimes; }
            set
            {
                measuringTimes = value;
                FireDataChanged("MeasuringTimes");
            }
        }
        /// <summary>
        /// 平均回数(外部向け）。
        /// </summary>
        /// <param name="measuringTimes">平均回数。</param>
        public void SetMeasuringTimes(int measuringTimes)
        {
            measuringTimes2 = measuringTimes;
        }

        /// <summary>
        /// 選択されているゲインプロットNo。
        /// </summary>
        public int GainNo
        {
            get { return gainNo_; }
            // Accepts any int and fires on every assignment.
            set { gainNo_ = value;
            FireDataChanged("GainNo");
            }
        }

        #endregion
    }
}
