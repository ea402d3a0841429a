namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// NiEAT予兆データ取得画面のViewModel
    /// </summary>
    public class ObdeLorGetPredictiveViewModel : ViewModelBase
    {
        public static ObdeLorGetPredictiveViewModel CreateInstance()
        {
            return new ObdeLorGetPredictiveViewModel();
        }
    }
}
