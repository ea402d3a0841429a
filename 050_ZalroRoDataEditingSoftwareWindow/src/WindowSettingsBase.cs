namespace ZalroRo.DataEditingSoftware.WindowSettings
{
    /// <summary>
    /// DataEditingSoftwareの画面ごとの設定のベースとなるクラスです。
    /// </summary>
    public class WindowSettingsBase
    {
    }
}
