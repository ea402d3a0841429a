/*
 * Holds the settings and state of a positioning test move as a DataSet subclass: direction, start
 * and motion-start positions, distance, speeds, acceleration, stop time, S-curve timing, servo
 * gain, status, command unit and the state recorded at USB disconnect. Every property follows one
 * pattern: the setter stores the value in its private field, then calls the inherited
 * FireDataChangedEvent with that field. No setter validates, clamps or compares values. No
 * property derives another, so related pairs such as StopTime and OldStopTime, or CommandUnit and
 * CommandUnitInv, are kept consistent only by whoever sets them.
 */
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Usb;
using ZalroRo.DeviceValue;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 位置決めテスト動作用データセットクラスです。
    /// </summary>
    public class PositioningTestOperationDataSet : DataSet
    {
        /// <summary>
            /// 動作方向
            /// </summary>
        private int operationDirection;

        /// <summary>
        /// 開始位置
        /// </summary>
        private int startPosition;

        /// <summary>
        /// 運動開始位置
        /// </summary>
        private int motionStartPosition;

        /// <summary>
        /// 開始位置移動速度
        /// </summary>
        private int startPositionMovementSpeed;

        /// <summary>
        /// 移動距離
        /// </summary>
        private int distance;

        /// <summary>
        /// 移動速度
        /// </summary>
        private int speed;

        /// <summary>
        /// 移動加減速
        /// </summary>
        private int accelerationAndDeceleration;

        /// <summary>
        /// 位置決め幅（停止時間）（[停止時間]と同じ値）
        /// </summary>
        private int stopTime;


        /// <summary>
        /// 旧位置決め幅（旧停止時間）
        /// </summary>
        private int oldStopTime;

        /// <summary>
        /// Ｓ字制御加減速時間反映値
        /// </summary>
        private int accellerationTime;

        /// <summary>
        /// Ｓ字制御減速時間反映値
        /// </summary>
        private int decelerationTime;

        /// <summary>
        /// S字時移動時の角速度パラメタ
        /// </summary>
        private int sShapeAccelDecelTime;

        /// <summary>
        /// S字時移動終了時の角速度パラメタ
        /// </summary>
        private int sShapeAccelDecelIncreaeTime;

        /// <summary>
        /// サーボゲイン設定値
        /// </summary>
        private int operationGain;

        /// <summary>
        /// 状態
        /// </summary>
        private int status;

        /// <summary>
        /// 機械システムの指令単位
        /// </summary>
        private double commandUnit;

        /// <summary>
        /// 機械システムの指令単位の逆数
        /// </summary>
        private double commandUnitInv;

        /// <summary>
        /// USB 切断時の動作状態
        /// </summary>
        private int usbDisconnectOperationStatus_;

        /// <summary>
            /// 動作方向プロパティ
            /// </summary>
        public int OperationDirection
        {
            get { return operationDirection; }

            // The field is assigned before FireDataChangedEvent is called, so the value passed on
            // is the one just stored. The setter does not compare it with the previous value, so
            // assigning an unchanged value still makes the call.
            set { operationDirection = value; FireDataChangedEvent(operationDirection); }
        }

        /// <summary>
        /// 開始位置プロパティ
        /// </summary>
        public int StartPosition
        {
            get { return startPosition; }

            // StartPosition and MotionStartPosition are separate fields, and setting one leaves
            // the other as it was.
            set { startPosition = value; FireDataChangedEvent(startPosition); }
        }
        
        /// <summary>
        /// 運動開始位置プロパティ
        /// </summary>
        public int MotionStartPosition
        {
            get { return motionStartPosition; }

            set { motionStartPosition = value; FireDataChangedEvent(motionStartPosition); }
        }
        
        /// <summary>
        /// 開始位置移動速度プロパティ
        /// </summary>
        public int StartPositionMovementSpeed
        {
            get { return startPositionMovementSpeed; }

            set { startPositionMovementSpeed = value; FireDataChangedEvent(startPositionMovementSpeed); }
        }
        
        /// <summary>
        /// 移動距離プロパティ
        /// </summary>
        public int Distance
        {
            get { return distance; }

            // Any int is accepted, including zero and negative distances, and it is passed on
            // unchanged.
            set { distance = value; FireDataChangedEvent(distance); }
        }
        
        /// <summary>
        /// 移動速度プロパティ
        /// </summary>
        public int Speed
        {
            get { return speed; }

            set { speed = value; FireDataChangedEvent(speed); }
        }
        
        /// <summary>
        /// 移動加減速プロパティ
        /// </summary>
        public int AccelerationAndDeceleration
        {
            get { return accelerationAndDeceleration; }

            set { accelerationAndDeceleration = value; FireDataChangedEvent(accelerationAndDeceleration); }
        }
        
        /// <summary>
        /// 停止時間プロパティ
        /// </summary>
        public int StopTime
        {
            get { return stopTime; }

            // The previous StopTime is not copied into OldStopTime here. To keep the old value,
            // set OldStopTime before overwriting StopTime.
            set { stopTime = value; FireDataChangedEvent(stopTime); }
        }

        /// <summary>
        /// 旧停止時間プロパティ
        /// </summary>
        public int OldStopTime
        {
            get { return oldStopTime; }

            // This only records the saved value and does not restore StopTime. Setting it raises
            // its own FireDataChangedEvent call.
            set { oldStopTime = value; FireDataChangedEvent(oldStopTime); }
        }

        /// <summary>
        /// Ｓ字制御加減速時間反映値
        /// </summary>
        public int AccelerationTime
        {
            // The property reads and writes the field accellerationTime, spelled with a double l,
            // so a search for the property name alone will not find the field.
            get { return accellerationTime; }

            set { accellerationTime = value; FireDataChangedEvent(accellerationTime); }
        }

        /// <summary>
        /// Ｓ字制御減速時間反映値
        /// </summary>
        public int DecelerationTime
        {
            get { return decelerationTime; }

            // DecelerationTime has its own field, and setting AccelerationTime does not change it.
            set { decelerationTime = value; FireDataChangedEvent(decelerationTime); }
        }

        /// <summary>
        /// Ｓ字制御加減速時間値
        /// </summary>
        public int SShapeAccelDecelTime
        {
            get { return sShapeAccelDecelTime; }

            set { sShapeAccelDecelTime = value; FireDataChangedEvent(sShapeAccelDecelTime); }
        }

        /// <summary>
        /// Ｓ字制御の加減速時間の増加割合
        /// </summary>
        public int SShapeAccelDecelIncreaeTime
        {
            get { return sShapeAccelDecelIncreaeTime; }

            // This is stored independently of SShapeAccelDecelTime, and the two are not checked
            // against each other.
            set { sShapeAccelDecelIncreaeTime = value; FireDataChangedEvent(sShapeAccelDecelIncreaeTime); }
        }

        /// <summary>
        /// サーボゲイン設定値プロパティ
        /// </summary>
        public int OperationGain
        {
            get { return operationGain; }

            set { operationGain = value; FireDataChangedEvent(operationGain); }
        }

        /// <summary>
        /// 状態プロパティ
        /// </summary>
        public int Status
        {
            get { return status; }

            // Status is a plain int with no range check, and any value is stored and passed on.
            set { status = value; FireDataChangedEvent(status); }
        }

        /// <summary>
        /// 機械システムの指令単位プロパティ
        /// </summary>
        public double CommandUnit
        {
            get { return commandUnit; }

            // Setting CommandUnit does not recompute CommandUnitInv. For example, changing
            // CommandUnit to 0.5 leaves CommandUnitInv at its old value until 2.0 is set
            // separately. No division happens here, so a zero unit raises no error at this point.
            set { commandUnit = value; FireDataChangedEvent(commandUnit); }
        }

        /// <summary>
        /// 機械システムの指令単位の逆数プロパティ
        /// </summary>
        public double CommandUnitInv
        {
            get { return commandUnitInv; }

            // The value is taken as given and is not checked against CommandUnit.
            set { commandUnitInv = value; FireDataChangedEvent(commandUnitInv); }
        }

        /// <summary>
        /// USB 切断時の動作状態のプロパティ
        /// </summary>
        public int UsbDisconnectOperationStatus
        {
            get { return usbDisconnectOperationStatus_; }

            // Unlike the other fields, the backing field carries a trailing underscore, but it
            // follows the same store-then-notify order.
            set { usbDisconnectOperationStatus_ = value; FireDataChangedEvent(usbDisconnectOperationStatus_); }
        }
    }
}
