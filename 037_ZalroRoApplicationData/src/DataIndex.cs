/*
 * Holds a data id together with up to two integer indexes; the values are set only by the
 * constructors and then read through the properties.
 */
namespace ZalroRo.Application.Data
{
    /// <summary>
    /// データId、一次元目のインデックス、二次元目のインデックスをまとめて保持するクラス
    /// </summary>
    public class DataIndex
    {
        string id;

        public string Id
        {
            get { return id; }
        }
        int ix1;

        public int Ix1
        {
            get { return ix1; }
        }
        int ix2;

        public int Ix2
        {
            get { return ix2; }
        }
        /// <summary>
        /// An omitted index is stored as 0, so new DataIndex("a", 3) has Ix1 3 and Ix2 0.
        /// </summary>
        public DataIndex(string id)
        {
            this.id = id;
            ix1 = 0;
            ix2 = 0;
        }
        public DataIndex(string id, int ix1)
        {
            this.id = id;
            this.ix1 = ix1;
            ix2 = 0;
        }
        public DataIndex(string id, int ix1, int ix2)
        {
            this.id = id;
            this.ix1 = ix1;
            this.ix2 = ix2;
        }
    }
}
