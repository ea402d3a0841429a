/*
 * Points at a parameter by its number text and a start position. MainToolBarWindowData uses two of
 * these on the same parameter with different start positions.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
  /// <summary>
  /// ParameterKeyクラス
  /// </summary>
  public class ParameterKey
  {
    #region ■ メソッド

    public ParameterKey() { }

    /// <summary>
    /// 引数付きコンストラクタ
    /// </summary>
    /// <param name="paramNo">パラメータ番号</param>
    public ParameterKey(string paramNo)
    {
      this.parameterNo_ = paramNo;
    }
    #endregion メソッド

    #region ■ プロパティ

    /// <summary>
    /// パラメータ番号
    /// </summary>
    [XmlAttribute("parameter_no")]
    public string ParameterNo
    {
      get { return parameterNo_; }
      set { parameterNo_ = value; }
    }

    /// <summary>
    /// 開始位置
    /// </summary>
    [XmlAttribute("start_pos")]
    public int StartPos
    {
      get { return startPos_; }
      set { startPos_ = value; }
    }

    #endregion プロパティ

    #region ■ フィールド
    
    /// <summary>
    /// StartPos is 0 unless set, and the parameter number starts empty. The parameterless
    /// constructor is the one XmlSerializer calls.
    /// </summary>
    private int startPos_;
    private string parameterNo_ = string.Empty;
    #endregion フィールド
  }
}
