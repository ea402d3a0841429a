/*
 * Same shape as PaketDAccessArray: fourteen AccessArray slots, all null at first, and the setter
 * swaps in a whole new array of any length.
 */
namespace ZalroRo.Application.Data
{
    /// <summary>
    /// パケットR用アクセス配列(14パケット分)
    /// </summary>
    public class PaketRAccessArray
    {
        #region プロパティ
        public AccessArray[] AccessArrayList
        {
            get { return accessArrayList; }
            set { accessArrayList = value; }
        }
        /// <summary>
        /// アクセスデータ
        /// </summary>
        private AccessArray[] accessArrayList = new AccessArray[14];
        #endregion
    }
}
