/*
 * Defines plain data holders for a test operation: colours, operation states, groups of states
 * tied to a device value, and the group collection with its device address and size. A struct
 * gathers the settings of one test operation. Each enum-typed property is computed by casting a
 * raw byte property stored beside it, so the byte holds the state and the enum cannot be set
 * directly. The only logic is the range-checked SEL lookup in TestOperationStruct.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using ZalroRo.Common.Data;
using ZalroRo.DeviceValue;
using ZalroRo.Application.Usb;

namespace ZalroRo.Application.Data.Files.TestOperation
{
    /// <summary>
    /// One colour entry: a byte number plus red, green and blue channels, each limited to 0 to 255
    /// by the byte type.
    /// </summary>
    public class Color
    {
        public byte No { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    public class OperationStatus
    {
        /// <summary>動作状態</summary>
        public string Caption { get; set; }

        /// <summary>CSTP(1)/ATPP(0)</summary>
        public bool IsCycleStop { get; set; }

        /// <summary>
        /// Casts on every read. A byte with no matching AbnoramlStopTypes member gives an unnamed
        /// enum value rather than an exception.
        /// </summary>
        public AbnoramlStopTypes AbnormalStopType
        {
            get { return (AbnoramlStopTypes)AbnormalStopTypeValue; }
        }

        /// <summary>異常停止種類</summary>
        public byte AbnormalStopTypeValue { get; set; }

        /// <summary>動作回数を表示する</summary>
        public bool DisplaysExecuteCount { get; set; }

        /// <summary>到達時の色番号</summary>
        public byte ColorNo { get; set; }
        public Color Color { get; set; }
        /// <summary>
        /// Only DisplaysExecuteCount gets a non-default starting value. Color stays null,
        /// IsCycleStop false and the numbers 0 until assigned.
        /// </summary>
        public OperationStatus()
        {
            DisplaysExecuteCount = true;
        }
    }

    public class OperationStatusGroup
    {
        /// <summary>動作状態（グループ）ID</summary>
        public byte No { get; set; }
        /// <summary>デバイスの値</summary>
        public int DeviceValue { get; set; }
        /// <summary>切替種別</summary>
        public OperationStatusSwitchTypes SwitchType
        {
            // Same cast-on-read pattern as AbnormalStopType; GroupType reads GroupeTypeValue the
            // same way.
            get { return (OperationStatusSwitchTypes)SwitchTypeValue; }
        }
        public byte SwitchTypeValue { get; set; }
        /// <summary>種別</summary>
        public OperationStatusGroupTypes GroupType
        {
            get { return (OperationStatusGroupTypes)GroupeTypeValue; }
        }
        public byte GroupeTypeValue { get; set; }
        /// <summary>動作状態リスト</summary>
        public List<OperationStatus> StatusList { get; set; }
    }

    public class OperationStatusGroups
    {
        public string DeviceAddress { get; set; }

        /// <summary>
        /// Derived from DeviceSizeValue by a cast on each read, so only the byte needs to be
        /// stored.
        /// </summary>
        public DeviceValueTypes DeviceSize
        {
            get { return (DeviceValueTypes)DeviceSizeValue; }
        }

        public byte DeviceSizeValue { get; set; }
        /// <summary>色リスト</summary>
        public List<Color> ColorList { get; set; }
        /// <summary>グループリスト</summary>
        public List<OperationStatusGroup> GroupList { get; set; }
    }

    /// <summary>
    /// テスト動作の定義
    /// </summary>
    public struct TestOperationStruct
    {
        /// <summary>
        /// The struct holds reference-type fields such as SelDic, StatusGroups and
        /// MotorMovementImages. Copying it copies those references, so both copies share the same
        /// objects.
        /// </summary>
        public SelectStruct OperationDirection;
        public StartPositions StartPositions;    //スタート位置
        public DeviceFlag HcpSignal;
        public SettingStruct MotionStartPosition;    //動作開始位置
        public SettingStruct StartPositionMovementSpeed;    //動作開始位置移動速度
        public SettingStruct Distance;    //移動距離
        public SettingStruct Speed;    //移動速度
        public SelectStruct SELSelection;   //SEL_(Selection code for ATPP/CSTP)
        public Dictionary<string, SELStruct> SelDic;
        public SettingStruct StopTime;   //停止時間
        public SettingStruct OldStopTime;   //停止時間//old
        public SettingStruct SShapeAccelDecelIncreaeTime;   //加減速増分時間
        public OperationStatusGroups StatusGroups;  //状態
        public DeviceStruct ReflectionDevice;   //反映デバイス
        public DeviceStruct CurrentPositionDevice;   //位置情報デバイス
        public DeviceStruct TargetPositionDevice1;   //目標位置デバイス1
        public DeviceStruct TargetPositionDevice2;   //目標位置デバイス2
        public DeviceStruct CurrentSpeedDevice;   //速度情報
        public DisconnectionSettingStruct DisconnectionSettings;    //断線検知設定など
        public OperationStruct CycleStop;   //サイクルストップ
        public OperationStruct DecelerationStop;   //減速停止
        public List<string> MotorMovementImages; // モーター動作方向画像コレクション
        public string MotorMovementDirection; // モーター動作方向個別画像
        public string MotorMovementDirectionSp; // モーター動作方向個別画像（戻り方向）

        /// <summary>
        /// 入力された番号の SEL 値を取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetSelValue(int index)
        {
            // Example: with candidate values 10 and 20, index 1 gives "20", while index 2 or -1
            // gives an empty string.
            List<int> vals = this.SELSelection.candidate_value_list;
            if (index < 0 || vals.Count <= index)
            {
                return string.Empty;
            }

            return vals[index].ToString();

        }

    }

}
