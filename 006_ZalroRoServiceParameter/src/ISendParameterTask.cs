using System.Collections.Generic;
namespace ZalroRo.Service.Parameter
{
    using DeviceControlTask;
    using ZalroRo.DeviceValue;

    /// <summary>パラメータ送信タスクのインターフェースを表します</summary>
    public interface ISendParameterTask : ITask
    {
        /// <summary>ワードステータス送信イベント。</summary>
        event WordStatusSendEventHandler WordStatusSend;

        /// <summary>Dワードステータス送信イベント。</summary>
        event LongStatusSendEventHandler LongStatusSend;

        /// <summary>7セグパラメータをセットする</summary>
        void SetSendParameter(List<int> valueList);
    }
}
