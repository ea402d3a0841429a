/*
 * A named group of GroupSetting entries, with control name and caption attributes and each entry
 * as a repeated group_setting element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Data.Files.ParameterSetting
{
  public class GroupSettings
  {
    /// <summary>
    /// Leaves the list null. AddGroupSetting needs the list from the two-argument constructor or
    /// one assigned through GroupSettingList.
    /// </summary>
    public GroupSettings() { }
    public GroupSettings(string ctrName, string caption)
    {
      this.ctrName_ = ctrName;
      this.caption_ = caption;
      this.groupSettingList_ = new List<GroupSetting>();
    }

    [XmlAttribute("ctr_name")]
    public string CtrName
    {
      get { return ctrName_; }
      set { ctrName_ = value; }
    }

    [XmlAttribute("caption")]
    public string Caption
    {
      get { return this.caption_; }
      set { this.caption_ = value; }
    }

    [XmlElement("group_setting")]
    public List<GroupSetting> GroupSettingList
    {
      get { return this.groupSettingList_; }
      set { this.groupSettingList_ = value; }
    }
    
    public void AddGroupSetting(GroupSetting item)
    {
      // Appends in call order, and duplicates are kept.
      this.groupSettingList_.Add(item);
    }

    private List<GroupSetting> groupSettingList_;
    private string ctrName_ = string.Empty;
    private string caption_ = string.Empty;
  }
}
