/*
 * Two-value setting selector whose default value 0 is Auto.
 */
namespace ZalroRo.Application.Windows
{
    public enum SettingMode
    {
        Auto,
        Manual,
    }
}
