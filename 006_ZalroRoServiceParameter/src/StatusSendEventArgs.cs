/*
 * Shared base for status-send event arguments: each subclass supplies the Status value, while the
 * target address, unit number and send-completion count are common to both kinds.
 */
using System;
using ZalroRo.DeviceValue;

namespace ZalroRo.Service.Parameter
{
    /// <summary>パラメータ送信集約３Ｅイベント引数</summary>
    public abstract class StatusSendEventArgs<T> : EventArgs
    {

        /// <summary>
        /// Abstract, so each subclass declares its own storage for Status.
        /// </summary>
        public abstract T Status { get; set; }

        /// <summary>通信先アドレス</summary>
        public DeviceAddress Address { get; set; }
        /// <summary>ユニット番号</summary>
        public int Unit { get; set; } = 0;

        /// <summary>パラメータ送信完了数SV値</summary>
        public int sendStatusNum { get; set; }

    }
}
