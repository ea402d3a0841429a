/*
 * Bundles one live device connection with the scheduler that runs its communication tasks and the
 * motor setting it was opened with, plus a restart flag and a restart-check task that callers set
 * during a restart. The two connection-state properties read straight through to the wrapped
 * connection, so they report its current state rather than a stored copy. Dispose drops only the
 * scheduler and connection references; DeviceSetting stays set.
 */
using System;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceControls;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service
{
    /// <summary>
    /// 接続しているデバイスの情報
    /// </summary>
    public class ConnectingDevice : IDisposable
    {
        /// <summary>
        /// 通信タスクを制御するSchedulerを取得
        /// </summary>
        public TaskScheduler DeviceControlTaskScheduler { get; private set; }

        /// <summary>
        /// デバイスへの接続情報を取得
        /// </summary>
        public ZalroRo.DeviceControls.DeviceConnection DeviceConnection { get; private set; }

        /// <summary>
        /// 接続中のデバイス情報を取得
        /// </summary>
        public DeviceMotorSetting DeviceSetting { get; private set; }

        /// <summary>
        ///  接続中かどうかを取得
        /// </summary>
        public bool IsConnecting { get { return DeviceConnection.IsConnecting; } }

        /// <summary>
        /// 接続中端子台と使用する端子台が異なるかどうかを取得
        /// </summary>
        public bool IsConnnectingDifferentDevice { get { return DeviceConnection.IsConnnectingDifferentDevice; } }

        /// <summary>
        /// リスタートを実行したか
        /// </summary>
        public bool IsExecutedRestart { get; set; }

        #region Check restart.

        /// <summary>
        /// 復帰完了チェック用タスク
        /// </summary>
        public RestartCheckTask RestartChecker { get; set; }

        #endregion Check restart.

        private const int LOG_EVENT_ID = 1030101;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="deviceConnection">デバイスへの接続情報</param>
        /// <param name="taskScheduler">通信タスクを制御するオブジェクト</param>
        /// <param name="deviceSetting">接続中のデバイス情報</param>
        public ConnectingDevice(ZalroRo.DeviceControls.DeviceConnection deviceConnection, TaskScheduler taskScheduler, DeviceMotorSetting deviceSetting)
        {
            // The arguments are stored as given, without null checks; a null deviceConnection
            // surfaces only when IsConnecting is first read.
            this.DeviceConnection = deviceConnection;
            this.DeviceControlTaskScheduler = taskScheduler;
            this.DeviceSetting = deviceSetting;
        }

        /// <summary>
        /// デバイスとの接続の情報を破棄する
        /// </summary>
        public void Dispose()
        {
            // Once these are null, IsConnecting and IsConnnectingDifferentDevice dereference a
            // null connection and throw, so they should not be queried after Dispose.
            this.DeviceControlTaskScheduler = null;
            this.DeviceConnection = null;
        }
    }
}
