/*
 * Service contract that computes notch-filter settings from parameters, sends one filter, and
 * fills a caller-supplied list passed by reference.
 */
using System.Collections.Generic;

namespace ZalroRo.Service.Frequency
{
    /// <summary>
    /// ノッチフィルタの演算サービスのインターフェース。
    /// </summary>
    public interface IMeasureFrequencyService : IService
    {
        NotchFilterCalculateResult CalculateNotchFilter(NotchFilterCalculateParameter parameter);

        void SendNotchFilter(NotchFilter notchFilter);

        void RecieveNotchFilter(ref List<NotchFilter> notchFilters);
    }
}
