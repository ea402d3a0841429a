/*
 * Wraps a 14-slot AccessArray array whose slots start null; the setter may replace it with an
 * array of any length.
 */
namespace ZalroRo.Application.Data
{
    public class PaketDAccessArray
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
