using ZalroRo.Common.Data;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 起動動画呼び画面用DataSet
    /// </summary>
    public class SplashWindowDataSet : DataSet
    {

    }
}
