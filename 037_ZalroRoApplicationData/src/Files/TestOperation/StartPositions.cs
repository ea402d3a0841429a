using System.Collections.Generic;

namespace ZalroRo.Application.Data.Files.TestOperation
{
  /// <summary>
  /// One addressed device value for the test run and the start positions it can be set to.
  /// </summary>
  public class StartPositions
  {
    /// <summary>
    /// デバイスアドレス
    /// </summary>
    public string DeviceAddress { get; set; }
    /// <summary>
    /// デバイスサイズ
    /// </summary>
    public byte DeviceDataSizeValue { get; set; }
    /// <summary>
    /// DeviceDataSizeValue is cast straight to the enum without a range check, so an undefined byte
    /// gives an unnamed enum value rather than an error.
    /// </summary>
    public DeviceValue.DeviceValueTypes DeviceDataSize
    {
      get { return (DeviceValue.DeviceValueTypes)this.DeviceDataSizeValue; }
    }
    /// <summary>
    /// 初期値
    /// </summary>
    public int InitValue { get; set; }
    /// <summary>
    /// 桁数(開始位置)
    /// </summary>
    public byte StartDigit { get; set; }
    /// <summary>
    /// 桁数(終了位置)
    /// </summary>
    public byte EndDigit { get; set; }
    /// <summary>
    /// アドレスリストのコメント
    /// </summary>
    public string Tooltip { get; set; }
    /// <summary>
    /// 開始位置リスト
    /// </summary>
    public List<StartPosition> StartPositionList { get; set; }
  }

  /// <summary>
  /// One selectable start position; the constructor makes it valid unless a caller or the XML sets
  /// otherwise.
  /// </summary>
  public class StartPosition
  {
    public StartPosition()
    {
      // IsValid starts true so an entry deserialized without that field stays usable.
      this.IsValid = true;
    }
    /// <summary>
    /// 表示名
    /// </summary>
    public string Caption { get; set; }
    /// <summary>
    /// シーケンス値
    /// </summary>
    public int DeviceValue { get; set; }
    /// <summary>
    /// HCPフラグ
    /// </summary>
    public bool IsCheckHcp { get; set; }
    /// <summary>
    /// 有効フラグ
    /// </summary>
    public bool IsValid { get; set; }
  }
}
