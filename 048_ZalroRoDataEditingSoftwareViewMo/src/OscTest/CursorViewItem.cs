/*
 * Holds one value shown at a cursor: a raw number, a precision and a validity flag. DisplayValue
 * is computed from these on demand, which is why the Value and IsValid setters also notify for it.
 */
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.DeviceValue;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
  /// <summary>
  /// カーソルビューアイテム
  /// </summary>
  public class CursorViewItem : ViewModelBase
  {
    //--------------------
    // プロパティ（ビュー用）
    //--------------------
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
        RaisePropertyChanged(() => DisplayValue);
      }
    }
    private bool isValid_;

    /// <summary>
    /// 表示文字列
    /// </summary>
    public string DisplayValue
    {
      get
      {
        // When valid, the raw value is formatted with Precision; when invalid, InvalidDisplayValue
        // is shown, which is null unless it was assigned.
        return IsValid ? DeviceValue.DisplayValueToText(value_, Precision) : InvalidDisplayValue;
      }
    }
    private string displayValue_ = string.Empty;

    /// <summary>
    /// 生の値
    /// </summary>
    public double Value
    {
      get { return value_; }
      set
      {
        value_ = value;
        RaisePropertyChanged(() => Value);
        RaisePropertyChanged(() => DisplayValue);
      }
    }
    private double value_ = 0.0;

    /// <summary>
    /// 値の精度
    /// </summary>
    public double Precision { get; set; }

    /// <summary>
    /// 無効時の表示文字列
    /// </summary>
    public string InvalidDisplayValue { get; set; }

    //--------------------
    // メソッド
    //--------------------
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CursorViewItem()
    {
    }

    /// <summary>
    /// 二カーソル情報の差分を取得する
    /// </summary>
    /// <param name="item">カーソル情報</param>
    /// <returns>差分</returns>
    public double ToDifference(CursorViewItem item)
    {
      // An invalid side counts as 0. This valid at 5.0 against an invalid item gives 5.0, and two
      // invalid items give 0.
      var my = 0.0;
      if (IsValid)
      {
        my = Value;
      }

      var itm = 0.0;
      if (item.IsValid)
      {
        itm = item.Value;
      }

      return my - itm;
    }
  }
}
