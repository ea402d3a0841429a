/*
 * Signals that data under a key changed, optionally narrowed by one or two integer indexes.
 */
using System;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// データ取得の契機ハンドリング
    /// </summary>
    public interface IFireDataChanged
    {
        void FireDataChanged(String key);
        void FireDataChanged(String key, int ix1);
        void FireDataChanged(String key, int ix1, int ix2);
    }
}
