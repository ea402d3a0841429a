/*
 * Reads a window_info settings file into SettingFileData with XmlSerializer. SettingFileData holds
 * the tab group settings, two candidate word lists, the reflection values with translated
 * captions, parameter detail and communication speed, and looks up a caption by reflection value.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using ZalroRo.Application.Xml;
using System.IO;

namespace ZalroRo.Application.Data.Files.ParameterSetting
{
  public class SettingFile : FileBase
  {
    public void Load(string path, ref SettingFileData data)
    {
      // A new serializer is built on each call. The file must be well-formed XML with a
      // window_info root, or Deserialize throws InvalidOperationException.
      XmlSerializer serializer = new XmlSerializer(typeof(SettingFileData));
      // Read as UTF-8. StreamReader still honours a byte order mark if the file has one, and the
      // using block closes the file even when parsing fails.
      using ( StreamReader stream = new StreamReader(path, new System.Text.UTF8Encoding(false)) )
      {
        // The caller's variable is replaced by the new object; on failure it keeps its previous
        // value.
        data = (SettingFileData)serializer.Deserialize(stream);
      }
    }
  }


  [XmlRoot("window_info")]
  public class SettingFileData
  {
    /// <summary>
    /// The group list, both candidates and the reflection list start non-null, while
    /// ParameterDetail and CommunicationSpeend stay null unless their elements are present.
    /// </summary>
    public SettingFileData()
    {
      this.groupSettingsList_ = new List<GroupSettings>();
    }

    /// <summary>
    /// タブ情報
    /// </summary>
    [XmlElement("group_settings")]
    public List <GroupSettings> GroupSettingsList
    {
      get 
      { return this.groupSettingsList_; }
      set
      { this.groupSettingsList_ = value; }
    }

    /// <summary>
    /// TWINKLE特定アドレス(特定ワードのみ使用)
    /// </summary>
    [XmlElement("special_motor")]
    public Candidate SpecialMotorCandidate
    {
      get { return specialMotorCandidate_; }
      set { specialMotorCandidate_ = value; }
    }

    /// <summary>
    /// 単位変換機能パラメータ(特定ワードのみ使用)
    /// </summary>
    [XmlElement("unit_e_gear_parameter")]
    public Candidate UnitEGearParameterCandidate
    {
      get { return unitEGearParameterCandidate_; }
      set { unitEGearParameterCandidate_ = value; }
    }

    /// <summary>
    /// 設定反映値リスト
    /// </summary>
    [XmlArray("reflections")]
    [XmlArrayItem("reflection")]
    public List<Reflection> Reflections
    {
      get { return reflections_; }
      set { reflections_ = value; }
    }

    /// <summary>
    /// パラメータ詳細
    /// </summary>
    [XmlElement("parameter_detail")]
    public ParameterDetail ParameterDetail { get; set; }

    /// <summary>
    /// 通信速度
    /// </summary>
    [XmlElement("communication_speed")]
    public CommunicationSpeed CommunicationSpeend { get; set; }

    /// <summary>
    /// 設定反映値からcaption取得
    /// </summary>
    /// <param name="reflectionValue">設定反映値(キー)</param>
    public string GetReflectionCaption(int reflectionValue)
    {
      string caption = string.Empty;
      // The first reflection with an equal value supplies the caption; no match gives an empty
      // string.
      Reflection reflection = Reflections.Find(
        delegate(Reflection r)
        {
          return r.Value == reflectionValue;
        }
        );
      if (reflection != null)
      {
        caption = reflection.Caption;
      }
      return caption;
    }

    private List<GroupSettings> groupSettingsList_;
    private Candidate specialMotorCandidate_ = new Candidate();
    private Candidate unitEGearParameterCandidate_ = new Candidate();
    private List<Reflection> reflections_ = new List<Reflection>();

    private const int INIT_QUIET_INTERVAL = 30;
    private const int INIT_RUSH_INTERVAL = 150;
  }
}
