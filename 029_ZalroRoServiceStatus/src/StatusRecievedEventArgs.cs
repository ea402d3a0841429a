/*
 * Base event arguments whose subclasses set the Status type (byte, short or int) and share
 * address, unit and list fields.
 */
namespace ZalroRo.Service.Status
{
    using System;
    using System.Collections.Generic;
    using ZalroRo.DeviceValue;

    public abstract class StatusRecievedEventArgs<T> : EventArgs
    {
        public abstract T Status { get; set; }

        public DeviceAddress Address { get; set; }

        public int Unit { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<DeviceAddress> addressList = new List<DeviceAddress>();

        public List<int> statusList = new List<int>();
    }
}
