/*
 * One group entry with a caption, a group number and a parameter number kept as text in XML, with
 * an integer view for callers.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ParameterSetting
{
  public class GroupSetting
  {
    public GroupSetting() { }
    public GroupSetting(string caption, int group)
    {
      this.caption_ = caption;
      this.group_ = group;
    }

    [XmlAttribute("caption")]
    public string Caption
    {
      get { return this.caption_; }
      set { this.caption_ = value; }
    }

    [XmlAttribute("group")]
    public int Group
    {
      get { return this.group_; }
      set { this.group_ = value; }
    }

    [XmlIgnore]
    public int ParameterNo
    {
      get
      {
        // Null or empty text gives 0. Other text goes through int.Parse, which throws
        // FormatException if it is not an integer.
        if (string.IsNullOrEmpty(this.parameterNoStr_))
          return 0;
        return int.Parse(this.parameterNoStr_);
      }
    }

    [XmlAttribute("parameter_number")]
    public string ParameterNoStr
    {
      get { return this.parameterNoStr_; }
      set { this.parameterNoStr_ = value; }
    }

    public void SetParameterNo(int no)
    {
      // Stored as decimal text, so 12 becomes the text 12 and ParameterNo reads 12 back.
      this.parameterNoStr_ = no.ToString();
    }
    
    private int group_;
    private string parameterNoStr_;
    private string caption_ = string.Empty;
  }
}
