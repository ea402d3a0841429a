/*
 * Enumerates the function operating status values: communication and maintenance, each in a
 * switchable and a not-switchable form, numbered 0 to 3.
 */
namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
    /// <summary>
    /// 機能動作ステータスの値（Mode.No）。FunctionModeSwitching.FunctionStatuses と同じ並び。
    /// </summary>
    public enum FunctionModeValueType
    {
        VALUE_COMMUNICATION_SWITCHABLE = 0,
        VALUE_COMMUNICATION_NOT_SWITCHABLE = 1,
        VALUE_MAINTENANCE_SWITCHABLE = 2,
        VALUE_MAINTENANCE_NOT_SWITCHABLE = 3,
    }
}
