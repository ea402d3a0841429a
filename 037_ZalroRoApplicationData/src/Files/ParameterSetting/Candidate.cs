/*
 * Keeps a '|'-separated candidate string as an XML attribute and offers it as a word list derived
 * from that string.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Data.Files.ParameterSetting
{
  public class Candidate
  {
    public Candidate() { }
    public Candidate(string candidate)
    {
      candidateStr_ = candidate;
      candidateList_ = new List<string>();
      StringManipulations.ToStringValueList(candidate, out candidateList_, '|');
    }

    /// <summary>
    /// 候補文字列(|区切り)
    /// </summary>
    [XmlAttribute("candidate")]
    public string CandidateStr
    {
      get { return candidateStr_; }
      set { candidateStr_ = value; }
    }

    /// <summary>
    /// 特定ワード名セッター、ゲッター|繋げて複数の単語を
    /// </summary>
    [XmlIgnore]
    public List<string> CandidateList
    {
      get
      {
        // A new list is built from the current text on every read, so changes to CandidateStr show
        // up at once and edits to a returned list are not kept.
        candidateList_ = new List<string>();
        StringManipulations.ToStringValueList(candidateStr_, out candidateList_, '|');
        return candidateList_;
      }
    }
    
    private List<string> candidateList_;
    private string candidateStr_ = string.Empty;
  }
}
