namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// NiEAT信号選択画面（慣性の原信号/フィルタ信号）のViewModel
    /// </summary>
    public class ObdeLorInertiaFilterCheckViewModel : ViewModelBase
    {
        public static ObdeLorInertiaFilterCheckViewModel CreateInstance()
        {
            return new ObdeLorInertiaFilterCheckViewModel();
        }
    }
}
