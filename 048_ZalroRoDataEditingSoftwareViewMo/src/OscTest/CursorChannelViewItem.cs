/*
 * Holds a cursor target channel's identifier and a validity flag, and raises a change notification
 * each time the flag is set.
 */
using ZalroRo.Application.Windows.ViewModel;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
  /// <summary>
  /// カーソル対象チャンネルビューアイテムクラス
  /// </summary>
  public class CursorChannelViewItem : ViewModelBase
  {
    /// <summary>
    /// 識別子
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// IsValidフラグ
    /// </summary>
    public bool IsValid
    {
      get { return isValid_; }
      set
      {
        isValid_ = value;
        RaisePropertyChanged(() => IsValid);
      }
    }
    private bool isValid_;
  }
}
