/*
 * Builds data file names from a file type and an extension looked up in the definition file
 * settings.xxext. Initialize loads that file and the global variable set into static fields and
 * must run before GetFileName or GetExtension, which read them. An AUTO drive series or AUTO drive
 * classification is replaced by a value from the global variable set when one is present; other
 * values pass through unchanged.
 */
using System;
using System.Linq;

namespace ZalroRo.Application.Data.Files.ExtensionDefinition
{
  /// <summary>
  /// 拡張子リストソース管理クラス
  /// </summary>
  public class ExtensionManager
  {
    /// <summary>
    /// ドライブシリーズ
    /// </summary>
    public class DriverSeries
    {
      /// <summary>
      /// Plain string constants. AUTO is resolved by GetDriverSeries, while ALL gets no special
      /// handling in this class and must appear literally in the definition file to match.
      /// </summary>
      public const string AUTO = "AUTO";
      public const string ALL = "ALL";
      public const string VPH = "VPH";
    }

    /// <summary>
    /// ドライブ機種
    /// </summary>
    public class DriverClassification
    {
      public const string AUTO = "AUTO";
      public const string ALL = "ALL";
      public const string HA = "HA";
      public const string HB = "HB";
      public const string HD = "HD";
    }

    /// <summary>
    /// モータ機種
    /// </summary>
    public class MotorClassification
    {
      public const string ALL = "ALL";
      public const string DISC = "DISC";
      public const string LINER = "LINER";
      public const string SERVO_COMPASS = "SERVO COMPASS";
    }

    /// <summary>
    /// ファイルタイプ
    /// </summary>
    public enum FileTypes
    {
      /// <summary>
      /// 初期化ファイル
      /// </summary>
      Default = 0x00,

      /// <summary>
      /// 設定ファイル
      /// </summary>
      Setting,

      /// <summary>
      /// ビジビリティファイル
      /// </summary>
      Visibility,

      /// <summary>
      /// 未定義
      /// </summary>
      Unknown,

      /// <summary>
      /// 標準データ（機種固定用）ファイル
      /// </summary>
      Std,
      /// <summary>
      /// Driver is an alias with the same value as Std, so GetFileName handles it through the Std
      /// case.
      /// </summary>
      Driver = Std,
    }

    private const int LOG_EVENT_ID = 102020304;

    public static ExtensionManager Instance
    {
      get
      {
        return instance_;
      }
    }

    private ExtensionManager()
    {
    }

    /// <summary>
    /// Reads the global variable set and loads the definition file from the common data folder;
    /// calling it again reloads the file.
    /// </summary>
    public static void Initialize()
    {
      global_ = GlobalVariableSet.Instance;
      extDefConfig_ = FileBase.Load<ExtensionDefinitionConfig>(System.IO.Path.Combine(GlobalVariableSet.getCommonDataRelativePath(), "settings.xxext"));
    }


    /// <summary>
    /// 指定したファイルタイプ、ドライブシリーズ、ドライブ種、ファイルキー、モータ機種から
    /// ファイル名を取得する
    /// </summary>
    /// <param name="fileType">ファイルタイプ</param>
    /// <param name="deviceSeries">ドライブシリーズ</param>
    /// <param name="fileKey">格納ファイルを一意に識別するキー</param>
    /// <param name="driverClassification">ドライブ機種</param>
    /// <param name="motorClassification">モータ機種</param>
    /// <param name="suffix">拡張子に付加する文字列</param>
    /// <returns>ファイル名</returns>
    public static string GetFileName(FileTypes fileType, string deviceSeries, string fileKey, string driverClassification, string motorClassification, string suffix = "")
    {
      var fileNameWithoutExtension = string.Empty;
      // Each file type maps to a fixed base name. Unknown and any value outside the enum both give
      // unknown.
      switch (fileType)
      {
        case FileTypes.Default:
          fileNameWithoutExtension = "default";
          break;
        case FileTypes.Setting:
          fileNameWithoutExtension = "settings";
          break;
        case FileTypes.Visibility:
          fileNameWithoutExtension = "visibility";
          break;
        case FileTypes.Std:
          fileNameWithoutExtension = "std";
          break;
        case FileTypes.Unknown:
        default:
          fileNameWithoutExtension = "unknown";
          break;
      }
      var extension = GetExtension(deviceSeries, fileKey, driverClassification, motorClassification, suffix);
      // Example: Setting with extension abc and suffix 1 gives settings.abc1. With no matching
      // entry and no suffix, the result is settings. with a trailing dot.
      return string.Format("{0}.{1}", fileNameWithoutExtension, extension);
    }

    /// <summary>
    /// 拡張子取得
    /// </summary>
    /// <param name="driverSeries">ドライブシリーズ</param>
    /// <param name="fileKey">格納ファイルを一意に識別するキー</param>
    /// <param name="driverClassification">ドライブ機種</param>
    /// <param name="motorClassification">モータ機種</param>
    /// <param name="suffix">拡張子に付加する文字列</param>
    /// <returns>拡張子</returns>
    public static string GetExtension(string driverSeries, string fileKey, string driverClassification, string motorClassification, string suffix)
    {
      string extension = string.Empty;
      var ds = GetDriverSeries(driverSeries);
      var dc = GetDriverClassification(driverClassification);
      // Only the series and the drive classification are resolved from AUTO; the motor
      // classification goes to the lookup unchanged.
      extension = extDefConfig_.GetExtension(ds, fileKey, dc, motorClassification);

      // The suffix is appended even when the lookup found nothing, so the result can be the suffix
      // alone.
      if (!string.IsNullOrEmpty(suffix))
      {
        extension += suffix;
      }

      return extension;
    }

    private static string GetDriverSeries(string driverSeries)
    {
      // AUTO is replaced by the DeviceSeriesEng global only when that key exists and holds a
      // non-empty string; otherwise the literal AUTO is looked up.
      if (driverSeries == DriverSeries.AUTO && global_.Contains(GlobalVariableSet.GlobalKeys.DeviceSeriesEng))
      {
        string devSeriesEng = global_.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
        if (!string.IsNullOrEmpty(devSeriesEng))
        {
          return devSeriesEng;
        }
      }
      return driverSeries;
    }

    private static string GetDriverClassification(string function)
    {
      // Same rule as GetDriverSeries, using the SwicthType global: a missing key, a non-string
      // value or an empty string leaves AUTO in place.
      if (function == DriverClassification.AUTO && global_.Contains(GlobalVariableSet.GlobalKeys.SwicthType))
      {
        string switchType = global_.GetValue(GlobalVariableSet.GlobalKeys.SwicthType) as string;
        if (!string.IsNullOrEmpty(switchType))
        {
          return switchType;
        }
      }
      return function;
    }

    private static ExtensionManager instance_ = new ExtensionManager();
    private static GlobalVariableSet global_ = null;
    private static ExtensionDefinitionConfig extDefConfig_ = null;
  }
}
