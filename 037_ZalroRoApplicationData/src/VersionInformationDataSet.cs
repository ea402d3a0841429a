using ZalroRo.Common.Data;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// バージョン情報データセット
    /// </summary>
    public class VersionInformationDataSet : DataSet
    {
    }
}
