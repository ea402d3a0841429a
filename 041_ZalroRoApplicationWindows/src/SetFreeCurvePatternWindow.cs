using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Data;
using ZalroRo.Common.Xml;
using System.Windows.Media;
using ZalroRo.Application.Windows.Properties;
using ZalroRo.Common.Usb;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Windows
{
    public partial class SetFreeCurvePatternWindow : WindowBase
    {
        /// <summary>
        /// グラフの色のセット構造体
        /// </summary>
        private struct ExpSetGraphColors
        {
            /// <summary>
            /// 位置系の値の色タイトル名称
            /// </summary>
            public System.Windows.Media.Color[] slavePos_value;
            /// <summary>
            /// 位置系の値の色タイトル名称
            /// </summary>
            public string[] slavePos_caption;
            /// <summary>
            /// 位置系の値の色初期設定タイトル番号
            /// </summary>
            public int slavePos_initialValue;
            /// <summary>
            /// 位置系の値の色タイトル名称（補正量）
            /// </summary>
            public System.Windows.Media.Color[] slavePosComplement_value;
            /// <summary>
            /// 位置系の値の色タイトル名称（補正量）
            /// </summary>
            public string[] slavePosComplement_caption;
            /// <summary>
            /// 位置系の値の色初期設定タイトル番号（補正量）
            /// </summary>
            public int slavePosComplement_initialValue;
            /// <summary>
            /// スピード系の値の色タイトル名称
            /// </summary>
            public System.Windows.Media.Color[] slaveSpeed_value;
            /// <summary>
            /// スピード系の値の色タイトル名称
            /// </summary>
            public string[] slaveSpeed_caption;
            /// <summary>
            /// スピード系の値の色初期設定タイトル番号
            /// </summary>
            public int slaveSpeed_initialValue;
            /// <summary>
            /// 加速度系の値の色タイトル名称
            /// </summary>
            public System.Windows.Media.Color[] slaveAcceleration_value;
            /// <summary>
            /// 加速度系の値の色タイトル名称
            /// </summary>
            public string[] slaveAcceleration_caption;
            /// <summary>
            /// 加速度系の値の色初期設定タイトル番号
            /// </summary>
            public int slaveAcceleration_initialValue;
            /// <summary>
            /// 加加速度系の値の色タイトル名称
            /// </summary>
            public System.Windows.Media.Color[] slaveThrob_value;
            /// <summary>
            /// 加加速度系の値の色タイトル名称
            /// </summary>
            public string[] slaveThrob_caption;
            /// <summary>
            /// 加加速度系の値の色初期設定タイトル番号
            /// </summary>
            public int slaveThrob_initialValue;
        }

        /// <summary>
        /// 親デバイスの値を格納する構造体
        /// </summary>
        private struct ExpSetMasters
        {
            /// <summary>
            /// マスタ親局の接続設定が入っているDevice No
            /// </summary>
            public string masterSettingDeviceNo;

            /// <summary>
            /// マスタ親局の接続モード（0～8）が入っているデバイス番号
            /// </summary>
            public string masterUnitDeviceNo;

            /// <summary>
            /// 1周期あたりの移動量デバイス設定値(固定値)
            /// </summary>
            public string convertMovementPerCycle_deviceNo;
            /// <summary>
            /// Value written with convertMovementPerCycle_deviceNo; the struct keeps each device
            /// number and its value as a pair, and this value is held as a fixed setting rather
            /// than one read back per pattern.
            /// </summary>
            public int convertMovementPerCycle_value;

            /// <summary>
            /// 1周期あたりのパルス数設定値(固定値)
            /// </summary>
            public string convertPulsePerCycle_deviceNo;
            /// <summary>
            /// Paired with convertPulsePerCycle_deviceNo as a fixed value; together with the
            /// movement per cycle it relates distance to pulse count, so both should be changed as
            /// one pair.
            /// </summary>
            public int convertPulsePerCycle_value;

            /// <summary>
            /// 位置情報 １回転あたりの分解能(固定値)
            /// </summary>
            public string resolutionPerCycle_deviceNo;
            /// <summary>
            /// Fixed resolution per revolution for position data, paired with
            /// resolutionPerCycle_deviceNo; as an int it holds whole counts only.
            /// </summary>
            public int resolutionPerCycle_value;

            /// <summary>
            /// 補正量チェックボックスで標準位置１にチェックが入った時のデバイスとデバイス値
            /// </summary>
            public string standardPos1_deviceNo;
            /// <summary>
            /// Value written to standardPos1_deviceNo when standard position 1 is checked in the
            /// compensation check box; each standard position keeps its own device number and value
            /// pair.
            /// </summary>
            public int standardPos1_value;

            /// <summary>
            /// 補正量チェックボックスで標準位置２にチェックが入った時のデバイスとデバイス値
            /// </summary>
            public string standardPos2_deviceNo;
            /// <summary>
            /// Value written to standardPos2_deviceNo when standard position 2 is checked; kept
            /// separate from positions 1 and 3 so each check box maps to exactly one device and
            /// value.
            /// </summary>
            public int standardPos2_value;

            // From 2.0 手先位置補正対応
            /// <summary>
            /// 補正量チェックボックスで標準位置３にチェックが入った時のデバイスとデバイス値
            /// </summary>
            public string standardPos3_deviceNo;
            /// <summary>
            /// Value for standard position 3, used for hand position compensation; it follows the
            /// same device number and value pairing as positions 1 and 2, so code handling those
            /// two should handle this one alike.
            /// </summary>
            public int standardPos3_value;
        }

        /// <summary>
        /// スレーブ情報の格納する構造体
        /// </summary>
        private struct ExpSetSlaves {
            /// <summary>
            /// スレーブn接続設定のデバイス番号
            /// </summary>
            public string settingDeviceNo;

            /// <summary>
            /// スレーブn接続モードのデバイス番号
            /// </summary>
            public string unitDeviceNo;

            // 変位（位置）
            /// <summary>
            /// 数値入力範囲の上限値
            /// </summary>
            public int displacement_upperValue;

            /// <summary>
            /// 数値入力範囲の下限値
            /// </summary>
            public int displacement_lowerValue;

            // スピード
            /// <summary>
            /// 数値入力範囲の上限値
            /// </summary>
            public int speed_upperValue;

            /// <summary>
            /// 数値入力範囲の下限値
            /// </summary>
            public int speed_lowerValue;

            /// <summary>
            /// 単位候補名称
            /// </summary>
            public string[] speed_unitCandidate;

            /// <summary>
            /// 単位候補の値
            /// </summary>
            public int[] speed_unitCandidateValue;

            // 加速度
            /// <summary>
            /// 数値入力範囲の上限値
            /// </summary>
            public int acceleration_upperValue;

            /// <summary>
            /// 数値入力範囲の下限値
            /// </summary>
            public int acceleration_lowerValue;

            /// <summary>
            /// 単位候補名称
            /// </summary>
            public string[] acceleration_unitCandidate;

            /// <summary>
            /// 単位候補の値
            /// </summary>
            public int[] acceleration_unitCandidateValue;

            // 加加速度

            /// <summary>
            /// 数値入力範囲の上限値
            /// </summary>
            public int throb_upperValue;

            /// <summary>
            /// 数値入力範囲の下限値
            /// </summary>
            public int throb_lowerValue;

            /// <summary>
            /// 単位候補名称
            /// </summary>
            public string[] throb_unitCandidate;

            /// <summary>
            /// 単位候補の値
            /// </summary>
            public int[] throb_unitCandidateValue;
        }

        /// <summary>
        /// グラフの設定情報を格納する構造体
        /// </summary>
        private struct GraphSetting
        {
            /// <summary>
            /// フレームの線の色
            /// </summary>
            public Color frameColor;

            /// <summary>
            /// 線の太さ
            /// </summary>
            public double lineThickness;

            /// <summary>
            /// 散布点の線の色
            /// </summary>
            public Color pointsGraph_lineColor;

            /// <summary>
            /// 散布点の線の種類（0:細線 1:実線 2:点線 3:整点線 4:破線）
            /// </summary>
            public int pointsGraph_lineType;

            /// <summary>
            /// 読出しグラフの線の色
            /// </summary>
            public Color readGraph_lineColor;

            /// <summary>
            /// 読出しグラフの線の種類（0:細線 1:実線 2:点線 3:整点線 4:破線）
            /// </summary>
            public int readGraph_lineType;

            /// <summary>
            /// 補間線(スプライン曲線)の線の種類（0:細線 1:実線 2:点線 3:整点線 4:破線）
            /// </summary>
            public int splineGraphs_interpolationLineType;

            /// <summary>
            /// 速度線(スプライン曲線)の線の種類（0:細線 1:実線 2:点線 3:整点線 4:破線）
            /// </summary>
            public int splineGraphs_velocityLineType;

            /// <summary>
            /// 加速度線(スプライン曲線)の線の種類（0:細線 1:実線 2:点線 3:整点線 4:破線）
            /// </summary>
            public int splineGraphs_accelerationLineType;

            /// <summary>
            /// 躍度線(スプライン曲線)の線の種類（0:細線 1:実線 2:点線 3:整点線 4:破線）
            /// </summary>
            public int splineGraphs_jerkLineType;
        }

        /// <summary>
        /// 補間種別の構造体
        /// </summary>
        private struct InterpolationSetting
        {
            /// <summary>
            /// コンボボックスの候補
            /// </summary>
            public string[] InterpolationCandidate;

            /// <summary>
            /// 初期値の候補番号
            /// </summary>
            public int InitIndex;
        }

        /// <summary>
        /// 書込みパラメータ用の構造体
        /// </summary>
        private struct WriteSetting
        {
            /// <summary>
            /// 書込みサポートフラグのデバイス番号
            /// </summary>
            public string write_support_flag_device_no;

            /// <summary>
            /// 書込みサポートフラグのデバイス区分
            /// </summary>
            public string write_support_flag_device_type;
        }

        // From v2.0 Write all pattern data at once
        private delegate void dispatch();
    }
}
