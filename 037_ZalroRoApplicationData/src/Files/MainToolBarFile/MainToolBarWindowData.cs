/*
 * Root window_info settings for the main tool bar. It holds unit and precision parameter keys,
 * device addresses for communication mode and mode switching, a device mode list, a restart check
 * flag and USB status display settings. Either XmlSerializer fills the properties, or
 * InitMainToolBarWindowData sets built-in defaults for all of them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
  /// <summary>
  /// MainToolBarWindowDataクラス
  /// </summary>
  [XmlRoot("window_info")]
  public class MainToolBarWindowData: ConfigBase
  {
    #region ■ メソッド

    /// <summary>
    /// All properties stay null after construction until deserialization or
    /// InitMainToolBarWindowData fills them.
    /// </summary>
    public MainToolBarWindowData() { }

    /// <summary>
    /// MainToolBarWindowDataを初期化する
    /// </summary>
    public void InitMainToolBarWindowData()
    {
      // Each step replaces its property with a new object, so calling this after loading
      // overwrites what was read.
      this.InitCommonUnit();
      this.InitCommonUnitPrecision();
      this.DeviceCommunicationMode = new DeviceAddress("D224", 2);
      this.InitDeviceModes();
      this.SwitchFlag = new DeviceAddress("D979", 1);
      this.InitRestartCheckFlag();
      this.InitUsbStatus();
    }

    /// <summary>
    /// 共通単位パラメータを初期化する
    /// </summary>
    private void InitCommonUnit()
    { 
      // Unit and precision read the same parameter P161 and differ only in StartPos: 2 here, 3 for
      // precision.
      this.CommonUnit = new ParameterKey("P161");
      this.CommonUnit.StartPos = 2;
    }

    /// <summary>
    /// 共通単位少数パラメータを初期化する
    /// </summary>
    private void InitCommonUnitPrecision()
    {
      this.CommonPrecision = new ParameterKey("P161");
      this.CommonPrecision.StartPos = 3;
    }

    /// <summary>
    /// デバイスモードを初期化する
    /// </summary>
    private void InitDeviceModes()
    {
      // Entries are added in the order 1, 4, 2, 5, 3, 6, not by number. Modes 1, 4 and 6 share the
      // same icon and tooltip key.
      this.DeviceModes = new List<DeviceMode>();
      DeviceMode deviceMode = null;
      deviceMode = new DeviceMode(1, "Maintenance.png","_@_mainToolBarMainteModeNotSwitchableTooltip");
      this.DeviceModes.Add(deviceMode);
      deviceMode = new DeviceMode(4, "Maintenance.png","_@_mainToolBarMainteModeNotSwitchableTooltip");
      this.DeviceModes.Add(deviceMode);
      deviceMode = new DeviceMode(2, "CommunicationSwitchable.png","_@_mainToolBarComModeSwitchable");
      this.DeviceModes.Add(deviceMode);
      deviceMode = new DeviceMode(5, "CommunicationNotSwitchable.png","_@_mainToolBarComModeNotSwitchable");
      this.DeviceModes.Add(deviceMode);
      deviceMode = new DeviceMode(3, "MaintenanceDES.png","_@_mainToolBarMainteModeSwitchableTooltip");
      this.DeviceModes.Add(deviceMode);
      deviceMode = new DeviceMode(6, "Maintenance.png","_@_mainToolBarMainteModeNotSwitchableTooltip");
      this.DeviceModes.Add(deviceMode);
    }

    /// <summary>
    /// 再起動チェックフラグを初期化する
    /// </summary>
    private void InitRestartCheckFlag()
    {
      // Defaults are address D953 of size 1, previous-restart value 1, success value 0, and a
      // check interval of 100 in the milliseconds named by the property's own comment.
      this.RestartCheckFlag = new RestartCheckFlag();
      this.RestartCheckFlag.Address = "D953";
      this.RestartCheckFlag.Size = 1;
      this.RestartCheckFlag.PreviousRestartValue = 1;
      this.RestartCheckFlag.RestartSuccessValue = 0;
      this.RestartCheckFlag.CheckIntervel = 100;    
    }

    private void InitUsbStatus()
    {
      // 10000 overrides the 5000 default that UsbStatusData keeps when built without an argument.
      this.UsbStauts = new UsbStatusData(10000);
    }
    #endregion メソッド

    #region ■ プロパティ

    /// <summary>
    /// 共通単位パラメータ
    /// </summary>
    [XmlElement("common_unit")]
    public ParameterKey CommonUnit { get; set; }

    /// <summary>
    /// 共通単位少数パラメータ
    /// </summary>
    [XmlElement("common_precision")]
    public ParameterKey CommonPrecision { get; set; }

    /// <summary>
    /// 通信モードデバイスアドレス
    /// </summary>
    [XmlElement("device_communication_mode")]
    public DeviceAddress DeviceCommunicationMode { get; set; }

    /// <summary>
    /// デバイスモードリスト
    /// </summary>
    [XmlArray("device_modes")]
    [XmlArrayItem("device_mode")]
    public List<DeviceMode> DeviceModes { get; set; }

    /// <summary>
    /// モード切替デバイスアドレス
    /// </summary>
    [XmlElement("mode_switch_flag")]
    public DeviceAddress SwitchFlag { get; set; }

    /// <summary>
    /// 再起動チェックフラグ
    /// </summary>
    [XmlElement("restart_check_flag")]
    public RestartCheckFlag RestartCheckFlag { get; set; }


    [XmlElement("usb_status")]
    public UsbStatusData UsbStauts { get; set; }
    #endregion プロパティ
  }
}
