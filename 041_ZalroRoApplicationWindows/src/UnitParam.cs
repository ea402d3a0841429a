/*
 * Stores one parameter as a number, a read-only flag and a string setting value. Unit.GetUnitParam
 * uses the number as the lookup key. All three are set once in the constructor and exposed only
 * through getters.
 */
namespace ZalroRo.Application.Windows {
  internal class UnitParam {
    //==========================================================
    // インスタンス変数宣言
    //==========================================================
    #region インスタンス変数

    // インデックス
    private int no_;
    // 読み取り専用かどうか
    private bool isReadOnly_;
    // 設定値
    private string autoSettingValue_;

    #endregion

    //==========================================================
    // インスタンスプロパティ  
    //==========================================================
    #region インスタンスプロパティ

    /// <summary>
    /// No取得
    /// </summary>
    public int No { get { return no_; } }

    /// <summary>
    /// 読み取り専用かどうか取得
    /// </summary>
    public bool IsReadOnly { get { return isReadOnly_; } }

    /// <summary>
    /// 設定値取得
    /// </summary>
    public string AutoSettingValue { get { return autoSettingValue_; } }

    #endregion

    //==========================================================
    // インスタンスメソッド  
    //==========================================================
    #region インスタンスメソッド

    // コンストラクタ
    public UnitParam(int no, bool isReadOnly, string autoSettingValue) {
      // The number is not checked for uniqueness. Duplicates within one Unit resolve to the first
      // one added.
      no_ = no;
      isReadOnly_ = isReadOnly;
      // The value is kept exactly as passed, including null or empty, with no validation.
      autoSettingValue_ = autoSettingValue;
    }

    #endregion
  }
}
