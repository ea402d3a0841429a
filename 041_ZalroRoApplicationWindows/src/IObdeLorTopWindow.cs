namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// ObdeLor(NiEAT)トップ画面。開いている間は競合する画面を開かない（CommonMethods.IsWindowDisplayed）。
    /// </summary>
    public interface IObdeLorTopWindow
    {
    }

    /// <summary>
    /// ウィザード画面（ObdeLorトップ画面）
    /// </summary>
    public interface IWizardWindow : IObdeLorTopWindow
    {
    }

    /// <summary>
    /// デッドマン画面
    /// </summary>
    public interface IObdeLorDeadMans
    {
    }
}
