/*
 * Wraps 32 AccessBitArray slots, each a device-number and boolean pair, null until assigned; the
 * setter replaces the whole array.
 */
namespace ZalroRo.Application.Data
{
    public class PaketXAccessArray
    {
        #region プロパティ
        public AccessBitArray[] AccessArrayList
        {
            get { return accessArrayList; }
            set { accessArrayList = value; }
        }
        /// <summary>
        /// アクセスデータ
        /// </summary>
        private AccessBitArray[] accessArrayList = new AccessBitArray[32];
        #endregion
    }
}
