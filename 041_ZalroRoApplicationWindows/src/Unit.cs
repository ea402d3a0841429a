/*
 * Holds an integer value and a list of UnitParam entries, and finds an entry by its No. The list
 * starts empty and is handed out through UnitParamList as the same instance, so callers fill it
 * directly. GetUnitParam then scans it in insertion order.
 */
using System.Collections.Generic;

namespace ZalroRo.Application.Windows {
  internal class Unit {
    //==========================================================
    // インスタンス変数宣言
    //==========================================================
    #region インスタンス変数

    // UNITの値
    private int unitValue_;
    // パラメータリスト
    private List<UnitParam> unitParamList_;

    #endregion

    //==========================================================
    // インスタンスプロパティ  
    //==========================================================
    #region インスタンスプロパティ

    /// <summary>
    /// UNIT値取得
    /// </summary>
    public int UnitValue { get { return unitValue_; } }

    /// <summary>
    /// UNITパラメータリスト取得
    /// </summary>
    public List<UnitParam> UnitParamList { get { return unitParamList_; } }

    #endregion

    //==========================================================
    // インスタンスメソッド  
    //==========================================================
    #region インスタンスメソッド

    // コンストラクタ
    public Unit(int unitValue) {
      unitValue_ = unitValue;
      // Creating the list here means UnitParamList never returns null, and GetUnitParam on a fresh
      // Unit simply finds nothing.
      unitParamList_ = new List<UnitParam>();
    }

    /// <summary>
    /// UNITパラメータ取得
    /// </summary>
    /// <param name="index">パラメータNo</param>
    /// <returns>該当するパラメータ(無い場合はnull)</returns>
    public UnitParam GetUnitParam(int index) {
      UnitParam ret = null;
      foreach (UnitParam unitParam in unitParamList_) {
        // The first match wins. If entries with No 3 are added twice, a lookup for 3 returns the
        // earlier one and the break skips the rest.
        if (unitParam.No == index) {
          ret = unitParam;
          break;
        }
      }
      // This is null when no entry has the requested No, so callers must check before use.
      return ret;
    }

    #endregion
  }
}
