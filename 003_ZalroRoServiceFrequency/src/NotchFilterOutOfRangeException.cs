/*
 * Service exception that carries a list of (filter, parameter, int) triples, stored as passed,
 * along with its message key and format arguments, which go to the base constructor.
 */
using System;
using System.Collections.Generic;

namespace ZalroRo.Service.Frequency
{
    public class NotchFilterOutOfRangeException : ServiceException
    {
        public List<Tuple<NotchFilter, NotchFilterParameter, int>> OutOfRangeParameters { get; set; }

        public NotchFilterOutOfRangeException(List<Tuple<NotchFilter, NotchFilterParameter, int>> outOfRangeParameters, string messageKey, params object[] messageArgs) 
            : base(messageKey, messageArgs) 
        {
            this.OutOfRangeParameters = outOfRangeParameters;
        }
    }
}
