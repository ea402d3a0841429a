/*
 * Defines the nested data types and static lookup tables that the frequency response measurement
 * window uses for its settings and measurements. A nested class keeps a list of speed command
 * integers and a list of speed feedback integers. Structs group the display, graph-image and
 * measurement-condition settings as caption arrays, initial selection indices and ValueRangeStruct
 * values holding min, max, initial value and digit count. The static dictionaries are shared by
 * every instance of the window: colour tables map 0–5 to six line colours and 0–1 to white and
 * black, line-type and graph-type tables map each key to itself, and the maximum-frequency and
 * base-time tables start empty.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Data;
using ZalroRo.Service;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using ZalroRo.Application.Controls;
using Number = ZalroRo.Application.Windows.Properties.Resources;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    ///周波数応答測定ウィンドウ
    /// </summary>
    public partial class FrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// 指令先
        /// </summary>
        private class FrequencyResponceMeasurementData
        {
            /// <summary>
            /// 速度指令値
            /// </summary>
            public List<int> SpeedCommandValueList
            {
                // The property has no setter and returns the field itself, so it never hands out a
                // copy. Every caller therefore works on the one list created with this object. If
                // one piece of code adds 1000 and another then reads the property, the reader sees
                // 1000 as the last element. Replacing the list from outside is not possible, only
                // changing its contents.
                get { return speedCommandValueList_; }
            }
            /// <summary>
            /// The list is created when the object is built, so a new measurement-data object
            /// starts with a count of zero rather than null. This class holds no other assignment,
            /// so the property returns a non-null list for the object's whole life. As an instance
            /// field it gives each object its own list, so two measurement-data objects never share
            /// command values.
            /// </summary>
            private List<int> speedCommandValueList_ = new List<int>();
            /// <summary>
            /// 速度Feedback値
            /// </summary>
            public List<int> SpeedFeedbackValueList
            {
                // This getter works the same way as the command-value property. It returns the
                // live feedback list, so any change a caller makes shows up for every other reader
                // of this object. Nothing in this class ties the length of this list to the length
                // of the command list. Code that pairs command and feedback values by index must
                // keep the two counts equal itself, or an index valid in one list can fall outside
                // the other.
                get { return speedFeedbackValueList_; }
            }
            /// <summary>
            /// The list is created empty with each object and owned by that object alone, like the
            /// command list. Reading its Count before any value is added gives zero, not an error.
            /// </summary>
            private List<int> speedFeedbackValueList_ = new List<int>();
        }
        #region 定数・変数定義
        /// <summary>
        /// 周波数MAX設定
        /// </summary>
        private static Dictionary<int, int> maxFrequencyDictionary = new Dictionary<int, int>();
        /// <summary>
        /// 周波数応答測定計算時定数格納リスト
        /// </summary>
        private static Dictionary<int, int> baseTimesDictionary = new Dictionary<int, int>();
        /// <summary>
        /// グラフカラー格納リスト
        /// </summary>
        private static Dictionary<int, System.Windows.Media.Color> graphColorDictionary = new Dictionary<int, System.Windows.Media.Color>()
        {
            { 0,System.Windows.Media.Colors.Red },
            { 1,System.Windows.Media.Colors.Green },
            { 2,System.Windows.Media.Colors.Blue },
            { 3,System.Windows.Media.Colors.Yellow },
            { 4,System.Windows.Media.Colors.Cyan },
            { 5,System.Windows.Media.Colors.Magenta }
        };
        /// <summary>
        /// グラフエリアカラー設定格納リスト
        /// </summary>
        private static Dictionary<int, System.Windows.Media.Color> graphAreaColorDictionary = new Dictionary<int, System.Windows.Media.Color>()
        {
            { 0,System.Windows.Media.Colors.White },
            { 1,System.Windows.Media.Colors.Black }
        };
        /// <summary>
        /// 線種格納リスト
        /// </summary>
        private static Dictionary<int, int> lineTypeDictionary = new Dictionary<int, int>()
        {
            { 0,0 },
            { 1,1 },
            { 2,2 }
        };
        /// <summary>
        /// 読込グラフ種類格納リスト
        /// </summary>
        private static Dictionary<int, int> graphTypeDictionary = new Dictionary<int, int>() 
        {
            { 0,0 },
            { 1,1 }
        };

        /// <summary>
        /// Display画面の設定項目格納構造体定義
        /// </summary>
        private struct DisplaySettingStruct
        {
            #region Variables
            /// <summary>
            /// 画面表示_振幅コンテント名
            /// </summary>
            public string[] amplitude_ContentCaption;
            /// <summary>
            /// 画面表示_振幅コンテント値
            /// </summary>
            public int amplitude_InitContentNo;
            /// <summary>
            /// 画面表示_位相コンテント名
            /// </summary>
            public string[] phase_ContentCaption;
            /// <summary>
            /// 画面表示_位相コンテント値
            /// </summary>
            public int phase_InitContentNo;

            /// <summary>
            /// 画面表示_線色コンテント値
            /// </summary>
            public System.Windows.Media.Color[] lineColor_Value;
            /// <summary>
            /// 画面表示_線色名称
            /// </summary>
            public string[] lineColor_Caption;
            /// <summary>
            /// 画面表示_線色初期値
            /// </summary>
            public int lineColor_InitialValue;

            /// <summary>
            /// 画面表示_背景色コンテント値
            /// </summary>
            public System.Windows.Media.Color[] background_Value;
            /// <summary>
            /// 画面表示_背景色名称
            /// </summary>
            public string[] background_Caption;
            /// <summary>
            /// 画面表示_背景色初期値
            /// </summary>
            public int background_InitialValue;

            /// <summary>
            /// 画面表示_線太さコンテント値
            /// </summary>
            public int[] thickness_ContentCaption;
            /// <summary>
            /// 画面表示_線太さ初期値名称
            /// </summary>
            public string[] thickness_Caption;
            /// <summary>
            /// 画面表示_線太さ初期値
            /// </summary>
            public int thickness_InitContentNo;
            
            /// <summary>
            /// 画面表示_画面上のグラフ切替コンテント名
            /// </summary>
            public string[] screenSwitch_ContentCaption;
            /// <summary>
            /// 画面表示_画面上のグラフ切替名称
            /// </summary>
            public string[] screenSwitch_Caption;
            /// <summary>
            /// 画面表示_画面上のグラフ切替初期値
            /// </summary>
            public int screenSwitch_InitContentNo;

            #endregion

        }

        /// <summary>
        /// グラフ画面の設定項目格納構造体定義
        /// </summary>
        private struct GraphSettingStruct
        {
            #region Variables
            /// <summary>
            /// グラフ画像出力フレームカラー(振幅+位相)
            /// </summary>
            public System.Windows.Media.Color frameSwitch_FrameColorAmplitudePhase;
            /// <summary>
            /// グラフ画像出力フレームカラー(振幅)
            /// </summary>
            public System.Windows.Media.Color frameSwitch_FrameColorAmplitude;
            /// <summary>
            /// グラフ画像サイズID
            /// </summary>
            public int frameSwitch_ContentValue;
            /// <summary>
            /// 画像周波数範囲
            /// </summary>
            public double frameSwitch_FrequencyRange;

            #endregion
        }

        /// <summary>
        /// 測定条件の設定項目格納構造体定義
        /// </summary>
        private struct MeasurementContidionStruct
        {
            #region Variables
            /// <summary>
            /// 測定ゲインNo.コンテント名
            /// </summary>
            public int[] measurementGainNo_ContentCaption;
            /// <summary>
            /// 測定ゲインNo.コンテント値
            /// </summary>
            public int[] measurementGainNo_ContentValue;
            /// <summary>
            /// 測定ゲインNo.初期値
            /// </summary>
            public int measurementGainNo_InitContentNo;
            /// <summary>
            /// 測定ゲインNo.デバイスタイプ
            /// </summary>
            public Usb.Usb.DeviceTypes measurementGainNo_DeviceType;
            /// <summary>
            /// 測定ゲインNo.デバイス番号
            /// </summary>
            public int measurementGainNo_DeviceNo;

            /// <summary>
            /// 測定周波数_コンテント名
            /// </summary>
            public int[] measurementFrequency_ContentCaption;
            /// <summary>
            /// 測定周波数_初期値
            /// </summary>
            public int measurementFrequency_InitContentNo;

            /// <summary>
            /// 速度指令量(Peak)
            /// </summary>
            public ValueRangeStruct speedInstructionAmount;
            /// <summary>
            /// オフセット量(Peak)
            /// </summary>
            public ValueRangeStruct offsetAmount;

            /// <summary>
            /// 加振時間(sec)
            /// </summary>
            public ValueRangeStruct excitationTime;

            /// <summary>
            /// 最大振幅許可(%)
            /// </summary>
            public ValueRangeStruct maxSwingingPermit;

            /// <summary>
            /// 測定周波数_初期値
            /// </summary>
            public ValueRangeStruct measurementFreq;
            #endregion
        }

        /// <summary>
        /// 測定条件のテキストボックスの範囲指定格納構造体定義
        /// </summary>
        private struct ValueRangeStruct
        {
            #region Variables

            /// <summary>
            /// 設定値テキストボックスの最小値
            /// </summary>
            public int minValue;
            /// <summary>
            /// 設定値テキストボックスの最大値
            /// </summary>
            public int maxValue;
            /// <summary>
            /// 設定値テキストボックスの初期値
            /// </summary>
            public int initValue;
            /// <summary>
            /// 設定値テキストボックスの設定桁数
            /// </summary>
            public int degits;
            #endregion
        }
        #endregion

    }

}
