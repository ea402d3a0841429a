/*
 * Defines the nested types used by the automatic frequency response measurement window: an enum of
 * adjustment states, a flag enum for debugging, an enum for torque command filter order, and plain
 * data structs that group detection, gain restore, display, graph and measurement condition
 * settings. The types hold no logic and only shape data for the rest of the partial class.
 * ValueRangeStruct bundles a minimum, maximum, initial value and digit count, and
 * MeasurementContidionStruct nests five of them. Every struct here is a value type, so assigning
 * one copies its fields. Its array fields are still references, so a copied struct shares those
 * arrays with the original, and changing an element through one copy changes it in both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ZalroRo.Application.Controls;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;

using ZalroRo.DeviceValue;


namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Interaction logic for AutoFrequencyResponseMeasurementWindow.xaml
    /// </summary>
    public partial class AutoFrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// 調整モード
        /// </summary>
        private enum AdjustmentMode
        {
            /// <summary>
            /// Members take implicit values 0 through 10 in declaration order, which is why they
            /// match the numbers in the trailing comments. Inserting, removing or reordering a
            /// member shifts every later value, so any comparison or cast against these numbers
            /// would change meaning. None is 0, so default(AdjustmentMode) and an unassigned field
            /// of this type both start as None.
            /// </summary>
            None,             //0：なし
            Start,            //1：測定開始
            WindowWait,       //2：測定開始ウィンドウ待ち
            /// <summary>
            /// Stop is 3 only because of where it sits in the list. The numeric order of the
            /// members does not enforce any order of transitions between them; the enum only names
            /// the states.
            /// </summary>
            Stop,             //3：連続調整手動停止
            /// <summary>
            /// In the declared sequence, each adjustment member is followed directly by its
            /// matching check member: AdjustmentLv (4) then CheckLv (5), and AdjustmentFilter (6)
            /// then CheckFilter (7).
            /// </summary>
            AdjustmentLv,     //4：調整ゲイン調整
            CheckLv,          //5：調整ゲイン確認
            AdjustmentFilter, //6：制振制御ゲイン調整
            CheckFilter,      //7：制振制御ゲイン確認
            /// <summary>
            /// SetTrqCmdFilter takes 8, between the filter check at 7 and Done at 9.
            /// </summary>
            SetTrqCmdFilter,  //8：軸ごとのフィルタ
            /// <summary>
            /// Done (9) and Failure (10) are the last two values, so a test such as mode &gt;= Done
            /// would match both end states. That test would stop matching both if a member were
            /// added after them.
            /// </summary>
            Done,             //9：完了
            Failure           //10：失敗
        }

        /// <summary>
        /// 不感帯検出設定構造体
        /// </summary>
        private struct AtTuneDetectionSettingStruct
        {
            // 設定値(Parameter No.38)
            public int value;
            // ピーク値(Parameter No.39)
            public int peakLevel;
            // Q値(Parameter No.41)
            public int q;
        }

        /// <summary>
        /// A-Tuneゲイン調整関連設定
        /// </summary>
        private struct AtTuneLvRestoreSettingStruct
        {
            // デバイスアドレス
            public string devAddress;
            // AT-Tune ゲイン調整設定初期値
            public int[] gainInitLvData;
            // AT-Tune ゲイン調整設定更新値
            public int gainLvRefresh;
        }

        /// <summary>
        /// 表示設定構造体
        /// </summary>
        private struct DisplaySettingStruct
        {
            // ゲイン・位相ラジオボタンの文言
            public string[] amplitude_ContentCaption;
            // ゲイン・位相ラジオボタンの初期選択値
            public int amplitude_InitContentNo;
            // 位相ラジオボタンの文言
            public string[] phase_ContentCaption;
            // 位相ラジオボタンの初期選択値
            public int phase_InitContentNo;
            // 線の色ラジオボタンの値
            public Color[] lineColor_Value;
            // 線の色ラジオボタンの文言
            public string[] lineColor_Caption;
            // 線の色ラジオボタンの初期選択値
            public int lineColor_InitialValue;
            // 背景色ラジオボタンの値
            public Color[] background_Value;
            // 背景色ラジオボタンの文言
            public string[] background_Caption;
            // 背景色ラジオボタンの初期選択値
            public int background_InitialValue;
            // 線の太さ選択ラジオボタンの文言
            public int[] thickness_ContentCaption;
            // 線の太さラジオボタンのラベル文言
            public string[] thickness_Caption;
            // 線の太さラジオボタンの初期選択値
            public int thickness_InitContentNo;
            // 画面切替スイッチ実行ボタンの文言
            public string[] screenSwitch_ContentCaption;
            // 画面切替スイッチ実行ボタンのラベル文言
            public string[] screenSwitch_Caption;
            // 画面切替スイッチ実行ボタンの初期選択値
            public int screenSwitch_InitContentNo;
        }

        /// <summary>
        /// グラフ設定構造体
        /// </summary>
        private struct GraphSettingStruct
        {
            /// <summary>
            /// 枠線スイッチの枠線(ゲイン・位相)の色
            /// </summary>
            public Color frameSwitch_FrameColorAmplitudePhase;

            /// <summary>
            /// 枠線スイッチの枠線(ゲイン)の色
            /// </summary>
            public Color frameSwitch_FrameColorAmplitude;

            /// <summary>
            /// 周波数応答の枠の中の数値を表示する
            /// </summary>
            public int frameSwitch_ContentValue;

            /// <summary>
            /// 周波数応答の周波数の表示幅
            /// </summary>
            public double frameSwitch_FrequencyRange;
        }

        /// <summary>
        /// 測定条件設定構造体
        /// </summary>
        private struct MeasurementContidionStruct
        {
            // 測定条件アナログ感度の文言
            public int[] measurementGainNo_ContentCaption;
            // 測定条件アナログ感度の値
            public int[] measurementGainNo_ContentValue;
            // 測定条件アナログ感度の初期選択値
            public int measurementGainNo_InitContentNo;
            // 測定条件アナログ感度のデバイスタイプ
            public Usb.Usb.DeviceTypes measurementGainNo_DeviceType;
            // 測定条件アナログ感度のデバイスNo
            public int measurementGainNo_DeviceNo;
            // 測定条件測定周波数の文言
            public Int32[] measurementFrequency_ContentCaption;
            // 測定条件測定周波数の初期選択値
            public int measurementFrequency_InitContentNo;
            // 測定条件速度指令振幅
            public ValueRangeStruct speedInstructionAmount;
            // 測定条件オフセット
            public ValueRangeStruct offsetAmount;
            // 測定条件 加振時間
            public ValueRangeStruct excitationTime;
            // 測定条件 最大スイング許容
            public ValueRangeStruct maxSwingingPermit;
            // 測定条件開始、終了周波数
            public ValueRangeStruct measurementFreq;
        }

        /// <summary>
        /// トルク指令フィルタ設定順序
        /// </summary>
        private enum TrqCmdOrder
        {
            /// <summary>
            /// 1件目に設定
            /// </summary>
            First = 0,

            /// <summary>
            /// 2件目に設定
            /// </summary>
            Second = 1,
        }

        /// <summary>
        /// 値の上限下限が存在するデータ構造体
        /// </summary>
        private struct ValueRangeStruct
        {
            //最小値
            public int minValue;
            //最大値
            public int maxValue;
            //初期値
            public int initValue;
            //小数点桁数
            public int degits;
        }

        /// <summary>
        /// デバッグ用フラグ
        /// </summary>
        private enum debugFlag
        {
            /// <summary>
            /// none is set explicitly to 0, so it is the default value of this enum and the value
            /// of any field of this type that is never assigned. stop and restart follow implicitly
            /// as 1 and 2.
            /// </summary>
            none = 0,
            stop,
            /// <summary>
            /// restart is 2 only because it follows stop; adding a member between them would
            /// renumber it.
            /// </summary>
            restart
        }
    }
}
