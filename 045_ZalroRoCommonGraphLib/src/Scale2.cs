namespace ZalroRo.Common.Graph.Lib
{
    /// <summary>
    /// 軸スケール2
    /// </summary>
    public class Scale2 : Scale
    {
        /// <summary>
        /// 目盛り線のラベルを作る
        /// </summary>
        /// <param name="value"></param>
        /// <param name="delta"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        override protected string tickStrig(double value, double delta, string option)
        {
            // The digit count follows the tick spacing, so finer spacing gives labels with more
            // decimal places.
            string format = "F" + Scale.calcFractionLength(delta).ToString();
            // The factor 1 leaves the value as it is, so the label is the raw tick value in the
            // fixed-point format.
            double d = 1d;
            return (d * value).ToString(format);
        }
    }
}
