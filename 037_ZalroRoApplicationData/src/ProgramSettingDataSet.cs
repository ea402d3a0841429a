/*
 * Holds the command rows of a program for a data grid, together with a list of command templates
 * that rows are matched against. Each CommandDataGridItem row keeps nine argument slots keyed 0 to
 * 8. SetCommandDataGridItem fills a row from an XML command element, building an InputableArgument
 * or a SelectableArgument per child element, and GetXmlString writes the row back as XML text.
 * Argument values always pass through the Value setter: the subclass CheckValue accepts or rejects
 * the text, then FormatValue normalises it, and change events keep bound grid cells current.
 * ConvertCommandUnit walks every row, finds its template by name and rescales unit-dependent
 * values, collecting the ones that cannot be converted.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml;
using ZalroRo.Common.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// Keeps two separate collections. DataGridCommandList holds templates that are only searched,
    /// and DataGridItemList holds the rows the user edits. The dirty flag and title decide what
    /// name is shown for the loaded program.
    /// </summary>
    public class ProgramSettingDataSet : DataSet
    {
        /// <summary>
        /// Template rows. GetCommandItem searches them by Name or CommandNo, and ConvertCommandUnit
        /// reads their argument values as fallbacks when a conversion fails.
        /// </summary>
        public ObservableCollection<CommandDataGridItem> DataGridCommandList;
        /// <summary>
        /// Edited rows in grid order. They are filled by AddDataGridItem and InsertDataGridView,
        /// and ConvertCommandUnit processes them in this order.
        /// </summary>
        public ObservableCollection<CommandDataGridItem> DataGridItemList;
        /// <summary>
        /// Set and cleared only by callers through IsDirty; while it is true, Title reports an
        /// empty string.
        /// </summary>
        private bool isDirty;
        private string title = "";
        /// <summary>
        /// Fallback name used by FileNameInCompare when no title has been stored.
        /// </summary>
        private string noFileName = "";

        #region *** Constructor ***

        public ProgramSettingDataSet()
        {
            DataGridCommandList = new ObservableCollection<CommandDataGridItem>();
            DataGridItemList = new ObservableCollection<CommandDataGridItem>();
        }

        public void AddDataGridItem(CommandDataGridItem item)
        {
            DataGridItemList.Add(item);
        }

        /// <summary>
        /// Follows ObservableCollection.Insert, so index must lie between 0 and Count inclusive;
        /// any other index throws ArgumentOutOfRangeException.
        /// </summary>
        public void InsertDataGridView(CommandDataGridItem item, int index)
        {
            DataGridItemList.Insert(index, item);
        }

        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        /// <summary>
        /// The getter hides the stored title while the set is dirty but never clears it, so the
        /// title reappears as soon as IsDirty goes back to false.
        /// </summary>
        public string Title
        {
            get
            {
                if (isDirty)
                {
                    return string.Empty;
                }
                return title;
            }
            set { title = value; }
        }

        /// <summary>
        /// Reads the title field directly, so the dirty flag has no effect here. An empty or null
        /// title falls back to NoFileName.
        /// </summary>
        public string FileNameInCompare
        {
            get
            {
                if (string.IsNullOrEmpty(title)) return noFileName;
                return title;
            }
        }

        public string NoFileName
        {
            get { return noFileName; }
            set { noFileName = value; }
        }

        #endregion

        /// <summary>
        /// Linear search that returns the first template whose Name or CommandNo equals the
        /// argument, so a text such as "0A" matches either field. It returns null when nothing
        /// matches or the list is empty.
        /// </summary>
        public CommandDataGridItem GetCommandItem(string commandName)
        {
            CommandDataGridItem found = null;
            foreach (CommandDataGridItem command in DataGridCommandList)
            {
                if (command.Name == commandName || command.CommandNo == commandName)
                {
                    found = command;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Converts every row, even after one has failed, and returns false if any row failed. Each
        /// row's template must exist, because the row's ConvertUnit reads the template's arguments.
        /// failedDatas must be non-null and is appended to, never cleared.
        /// </summary>
        public bool ConvertCommandUnit(string commandUnit, ref List<string> failedDatas)
        {
            bool result = true;
            List<string> failedArguments = new List<string>();
            foreach (CommandDataGridItem item in DataGridItemList)
            {
                // The list is reused across rows, so it is cleared first; otherwise a row's
                // message would also list earlier rows' failures.
                failedArguments.Clear();
                CommandDataGridItem orgCmd = GetCommandItem(item.Name);
                if (!item.ConvertUnit(commandUnit, orgCmd, ref failedArguments))
                {
                    string argumentText = "";
                    foreach (string failedArgument in failedArguments)
                    {
                        argumentText = argumentText + failedArgument + " ";
                    }
                    // One entry per failed row, e.g. a row at address 3 with one failed argument
                    // gives "ADDR3 POS=1.5 " with a trailing space.
                    failedDatas.Add("ADDR" + item.CommandAddress.ToString() + " " + argumentText);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// One grid row. The constructor fills argument slots 0 to 8 with EmptyArgument.
        /// INotifyPropertyChanged supports binding, and IEditableObject lets a grid begin, end or
        /// cancel an edit of the command name.
        /// </summary>
        public class CommandDataGridItem : INotifyPropertyChanged, IEditableObject
        {
            #region *** Command ***

            /// <summary>
            /// Attribute names read by SetCommandDataGridItem. GetXmlString writes its own literal
            /// names instead.
            /// </summary>
            public readonly string COMMAND_TAG_NAME = "command";
            public readonly string COMMAND_ATTR_NAME = "name";
            public readonly string COMMAND_ATTR_COMMAND_NO = "command_no";
            public readonly string COMMAND_ATTR_INDEX = "index";
            public readonly string COMMAND_ATTR_VISIBILITY = "visibility";
            public readonly string COMMAND_ATTR_INSERT = "insert";
            public readonly string COMMAND_ATTR_EXPLANATION = "explanation";

            /// <summary>
            /// Error levels are ordered by severity. ErrorLevel keeps the largest one reported, so
            /// 2 outranks 1, which outranks 0.
            /// </summary>
            private readonly int CORRECT = 0;
            private readonly int OPTION__ATTRIBUTE_ERROR = 1;
            private readonly int REQUIRED_ATTRIBUTE_ERROR = 2;

            #endregion

            #region *** Fields ***

            private string name = "";
            private bool isSelected = false;
            private int commandAddress = 0;
            private string explanation = "";
            private string commandNo = "";
            private int errorLevel = 0;
            private List<string> candidate = null;
            private List<string> candidateValue = null;
            private List<bool> candidateVisibility = null;
            private bool isEditing = false;
            /// <summary>
            /// Byte limit for Explanation, counted by CheckInputLength rather than in characters.
            /// </summary>
            private const int COMMAND_COMMENT_MAX_LENGTH = 149;
            /// <summary>
            /// Slots keyed by argument column. The ArgN properties expose keys 0 to 8 to bindings.
            /// </summary>
            private Dictionary<int, Argument> arguments = new Dictionary<int, Argument>();
            /// <summary>
            /// Maps a candidate value to its candidate name. It is filled only by
            /// MakeCandidateDictionary and read by GetCommandFromCandidate.
            /// </summary>
            private Dictionary<string, string> candidateDictionary = new Dictionary<string, string>();
            private Brush fontCollor = Brushes.Black;
            private double fontSize = 10;

            #endregion
                                
            #region *** Accessor ***

            /// <summary>
            /// Raises a change event on every assignment, even when the value is unchanged.
            /// </summary>
            public bool IsSelected
            {
                get { return isSelected; }
                set { isSelected = value; FirePropertyChanged("IsSelected"); }
            }

            //Set In XML
            public string Name
            {
                get { return name; }
                // Assigning the same text does nothing. Other text is resolved through
                // GetCommandFromCandidate, and an empty result is rejected silently, leaving the
                // old name with no event. On success the stored name may differ from the input:
                // with Candidate ["CMDA"] and CandidateValue ["01"], setting "01" stores "CMDA",
                // and ComboBoxChanged carries the raw "01".
                set
                {
                    if (name != value)
                    {
                        string commandName = GetCommandFromCandidate(value);
                        if (!string.IsNullOrEmpty(commandName))
                        {
                            name = commandName;
                            this.FirePropertyChanged("Name");
                            this.FireComboBoxChanged(value);
                        }
                    }
                }
            }

            //ゼロから始まる通し番号
            public int CommandAddress
            {
                // Written into the address attribute by GetXmlString and into failure messages by
                // ConvertCommandUnit.
                get { return commandAddress; }
                set { commandAddress = value; FirePropertyChanged("CommandAddress"); }
            }

            public string Explanation
            {
                get { return explanation; }
                // Text over the byte limit is dropped and InputOutOfValue is raised, but the
                // change event still fires so a bound cell shows the kept text again. A null value
                // throws inside the encoder.
                set
                {
                    if (this.CheckInputLength(value, COMMAND_COMMENT_MAX_LENGTH))
                    {
                        explanation = value;
                    }
                    FirePropertyChanged("Explanation");
                }
            }

            public string CommandNo
            {
                get { return commandNo; }
                set { commandNo = value; FirePropertyChanged("CommandNo"); }
            }

            public int Index { get; set; }

            public bool Visibility { get; set; }

            public bool Insert { get; set; }

            public int MasterRefMax { get; set; }

            public int MasterRefMin { get; set; }

            /// <summary>
            /// The setter only ever raises the level, so callers can assign each attribute's result
            /// in turn: setting 2 and then 0 leaves 2. Nothing in this class lowers it again.
            /// </summary>
            public int ErrorLevel
            {
                set
                {
                    if (errorLevel < value)
                    {
                        errorLevel = value;
                    }
                }
                get
                {
                    return errorLevel;
                }
            }

            public Dictionary<int, Argument> Arguments
            {
                get { return arguments; }
            }

            /// <summary>
            /// Candidate and CandidateValue are parallel lists: entry i of one pairs with entry i
            /// of the other. Both can stay null, and then any name is accepted.
            /// </summary>
            public List<string> Candidate
            {
                get { return candidate; }
                set { candidate = value; }
            }

            public List<string> CandidateValue
            {
                get { return candidateValue; }
                set { candidateValue = value; }
            }

            public List<bool> CandidateVisibility
            {
                get { return candidateVisibility; }
                set { candidateVisibility = value; }
            }

            public Dictionary<string, string> CandidateDictionary
            {
                get { return candidateDictionary; }
                set { candidateDictionary = value; }
            }

            /// <summary>
            /// Requires Candidate to be set and CandidateValue to have at least as many entries.
            /// Dictionary.Add throws ArgumentException on a repeated value, including when this is
            /// called a second time on the same dictionary.
            /// </summary>
            public void MakeCandidateDictionary()
            {
                for (int i = 0; i < Candidate.Count; i++)
                {
                    candidateDictionary.Add(candidateValue[i], candidate[i]);
                }
            }

            /// <summary>
            /// Set by BeginEdit and cleared by EndEdit and CancelEdit; nothing in this class reads
            /// it.
            /// </summary>
            public bool IsEditing
            {
                get { return isEditing; }
                set { isEditing = value; }
            }

            /// <summary>
            /// Display settings carried along by CopyFrom; they do not affect validation or XML.
            /// </summary>
            public Brush FontCollor
            {
                get { return fontCollor; }
                set { fontCollor = value; }
            }

            public double FontSize
            {
                get { return fontSize; }
                set { fontSize = value; }
            }
            #endregion

            #region *** Accesor for Binding ***

            /// <summary>
            /// Binding properties for the nine slots. Each returns the slot or null when the key is
            /// missing; since the constructor fills every key, an unused slot returns its
            /// EmptyArgument. arg_PropertyChanged raises "Arg" plus the index to refresh these.
            /// </summary>
            public Argument Arg0
            {
                get
                {
                    if (Arguments.Keys.Contains(0))
                    {
                        return Arguments[0];
                    }
                    return null;
                }
            }
            public Argument Arg1
            {
                get
                {
                    if (Arguments.Keys.Contains(1))
                    {
                        return Arguments[1];
                    }
                    return null;
                }
            }
            public Argument Arg2
            {
                get
                {
                    if (Arguments.Keys.Contains(2))
                    {
                        return Arguments[2];
                    }
                    return null;
                }
            }
            public Argument Arg3
            {
                get
                {
                    if (Arguments.Keys.Contains(3))
                    {
                        return Arguments[3];
                    }
                    return null;
                }
            }
            public Argument Arg4
            {
                get
                {
                    if (Arguments.Keys.Contains(4))
                    {
                        return Arguments[4];
                    }
                    return null;
                }
            }
            public Argument Arg5
            {
                get
                {
                    if (Arguments.Keys.Contains(5))
                    {
                        return Arguments[5];
                    }
                    return null;
                }
            }
            public Argument Arg6
            {
                get
                {
                    if (Arguments.Keys.Contains(6))
                    {
                        return Arguments[6];
                    }
                    return null;
                }
            }
            public Argument Arg7
            {
                get
                {
                    if (Arguments.Keys.Contains(7))
                    {
                        return Arguments[7];
                    }
                    return null;
                }
            }
            /// <summary>
            /// Highest slot exposed to bindings; arguments stored under keys above 8 have no such
            /// property.
            /// </summary>
            public Argument Arg8
            {
                get
                {
                    if (Arguments.Keys.Contains(8))
                    {
                        return Arguments[8];
                    }
                    return null;
                }
            }

            #endregion

            #region *** Constructor ***

            /// <summary>
            /// Filling all nine keys makes index lookups in CopyFrom, ConvertUnit and
            /// arg_PropertyChanged succeed for 0 to 8 before any XML is read.
            /// </summary>
            public CommandDataGridItem()
            {
                for (int i = 0; i < 9; i++)
                {
                    arguments.Add(i, new EmptyArgument());
                }
            }

            #endregion

            //コマンドの文字列を求める
            public string GetXmlString()
            {
                // Builds a command element with only name, address and explanation attributes;
                // only the explanation passes through ReplaceXmlString. Child elements come from
                // each non-empty slot in the dictionary's enumeration order, so EmptyArgument
                // slots leave no trace. The element line ends with CRLF while argument lines end
                // with LF.
                string xmlStr = "";

                xmlStr += "  <command"
                    + " " + "name" + "=\"" + this.Name + "\""
                    + " " + "address" + "=\"" + this.commandAddress + "\""
                    + " " + "explanation" + "=\"" + ZalroRo.Common.Xml.XmlDocuments.ReplaceXmlString(this.Explanation) + "\"" + ">\r\n";

                foreach (Argument arg in this.Arguments.Values)
                {
                    if (!(arg is EmptyArgument))
                    {
                        xmlStr += arg.GetXmlString();
                    }
                }
                xmlStr += "  </command>";

                return xmlStr;
            }

            /// <summary>
            /// Copies scalar settings, then gives this row fresh argument copies. Name is assigned
            /// before the candidate lists, so it is checked against this row's current lists; on a
            /// new row, where they are null, any name is accepted. The candidate lists and
            /// dictionary are assigned by reference, so both rows then share the same objects.
            /// </summary>
            public void CopyFrom(CommandDataGridItem src, bool inInputCheck = true)
            {
                this.Name = src.Name;
                this.CommandNo = src.CommandNo;
                this.Index = src.Index;
                this.Visibility = src.Visibility;
                this.Insert = src.Insert;
                this.Explanation = src.Explanation;
                this.MasterRefMax = src.MasterRefMax;
                this.MasterRefMin = src.MasterRefMin;
                this.Candidate = src.Candidate;
                this.CandidateValue = src.CandidateValue;
                this.CandidateVisibility = src.CandidateVisibility;
                this.CandidateDictionary = src.CandidateDictionary;
                this.FontCollor = src.FontCollor;
                this.FontSize = src.FontSize;

                // Each slot receives a copy from GetCopy; with inInputCheck false the copied value
                // is stored without CheckValue. The copy then takes this row's master reference
                // limits, which were just copied from src.
                for (int i = 0; i < src.Arguments.Count; i++)
                {
                    this.Arguments[i] = src.Arguments[i].GetCopy(inInputCheck);
                    this.Arguments[i].ArgumentRefMax = this.MasterRefMax;
                    this.arguments[i].ArgumentRefMin = this.MasterRefMin;
                    this.Arguments[i].FontCollor = src.Arguments[i].FontCollor;
                    this.Arguments[i].FontSize = src.Arguments[i].FontSize;
                    FirePropertyChanged("Argument");
                    FirePropertyChanged("Arg" + i);
                }
            }

            /// <summary>
            /// Resolves typed text to a command name, in this order: no candidate list, so the text
            /// is kept; a known name is kept; a known value is mapped through candidateDictionary,
            /// which MakeCandidateDictionary must have filled; otherwise a hex number from 0 to
            /// 0xFF is kept as typed. Example: "1F" is 31 and is kept, "100" is 256 and yields
            /// empty, which the Name setter treats as a rejection.
            /// </summary>
            private string GetCommandFromCandidate(string val)
            {
                string retVal = "";
                if (candidate == null) return val;
                if (candidate.Contains(val))
                {
                    retVal = val;
                }
                else if (candidateValue.Contains(val))
                {
                    retVal = candidateDictionary[val];
                }
                else if (val.Length < 8 && HexCheck(val))
                {
                    // Length below 8 allows at most seven hex digits, at most 0xFFFFFFF, so
                    // Convert.ToInt32 cannot overflow here.
                    int value = Convert.ToInt32(val, 16);
                    if (0 <= value && value <= 0xff)
                    {
                        retVal = val;
                    }
                }

                return retVal;
            }

            /// <summary>
            /// True only when the whole string matches the character class; an empty string fails
            /// because + needs at least one character.
            /// </summary>
            private bool HexCheck(string input)
            {
                bool chkret = false;
                if (Regex.IsMatch(input, @"^[0-9,a-f,A-F]+$"))
                    chkret = true;
                else
                    chkret = false;
                return chkret;
            }

            #region *** Event ***

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// ComboBoxChanged is raised only by the Name setter, with the raw input text in
            /// PropertyName rather than a property name.
            /// </summary>
            public event PropertyChangedEventHandler ComboBoxChanged;
            /// <summary>
            /// Raised by CheckInputLength with the rejected text in PropertyName.
            /// </summary>
            public event PropertyChangedEventHandler InputOutOfValue;

            private void FirePropertyChanged(string info)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            private void FireComboBoxChanged(string info)
            {
                if (ComboBoxChanged != null)
                {
                    ComboBoxChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            private void FireInputOutOfValue(string inputVal)
            {
                if (InputOutOfValue != null)
                {
                    InputOutOfValue(this, new PropertyChangedEventArgs(inputVal));
                }
            }

            #endregion

            /// <summary>
            /// Returns the translated attribute text. The level is 2 when the attribute is missing
            /// or translates to an empty string, and 0 otherwise.
            /// </summary>
            private string CheckRequiredStringAttribute(XmlElement node, string attrName, out int errorLevel)
            {
                string rtnString = "";
                errorLevel = this.CORRECT;

                if (node.HasAttribute(attrName))
                {
                    rtnString = LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName]);
                    if (rtnString == "")
                    {
                        errorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                    }
                }
                else
                {
                    errorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                }

                return rtnString;
            }

            /// <summary>
            /// Counts bytes under code page 932 rather than characters, so characters the encoding
            /// stores in two bytes use up the limit twice as fast. For single-byte characters, 149
            /// pass and 150 are rejected with InputOutOfValue.
            /// </summary>
            private bool CheckInputLength(string inputValue, int length)
            {
                bool rtn = true;

                if (Encoding.GetEncoding(932).GetBytes(inputValue).Length <= length)
                {
                    rtn = true;
                }
                else
                {
                    this.FireInputOutOfValue(inputValue);
                    rtn = false;
                }

                return rtn;
            }

            /// <summary>
            /// Converts every slot by index, using the template's value at the same index as the
            /// fallback. It keeps going after a failure so that all failed arguments are reported
            /// together.
            /// </summary>
            public bool ConvertUnit(string commandUnit, CommandDataGridItem orgCmd, ref List<string> failedDatas)
            {
                bool result = true;
                for (int i = 0; i < Arguments.Count; i++)
                {
                    // The current value is captured before conversion because a failed conversion
                    // overwrites it with the fallback, and the message must show what the user
                    // had.
                    string currentValue = Arguments[i].Value;
                    string initVal = orgCmd.Arguments[i].Value;
                    if (!Arguments[i].ConvertUnit(commandUnit, initVal))
                    {
                        failedDatas.Add(Arguments[i].Name + "=" + currentValue);
                        result = false;
                    }
                }
                return result;
            }

            public readonly string PRM_NAME_POS = "POS";
            public readonly string PRM_NAME_TIME = "TIME";
            public readonly string PRM_NAME_RPM = "RPM";
            public readonly string PRM_NAME_F = "F";
            public readonly string PRM_NAME_TRG = "TRG";
            public readonly string PRM_NAME_LENG = "LENG";
            public readonly string PRM_NAME_WPOS = "WPOS";
            public readonly string PRM_NAME_M = "M";
            public readonly string PRM_NAME_CADR = "CADR";
            public readonly string PRM_NAME_REPT = "REPT";
            public readonly string PRM_NAME_DST = "DST";
            public readonly string PRM_NAME_DST1 = "DST1";
            public readonly string PRM_NAME_DST2 = "DST2";
            public readonly string PRM_NAME_SOC = "SOC";
            public readonly string PRM_NAME_SOC1 = "SOC1";
            public readonly string PRM_NAME_SOC2 = "SOC2";
            public readonly string PRM_NAME_JADR = "JADR";
            public readonly string PRM_NAME_AorI = "A/I";
            public readonly string PRM_NAME_UPDN = "UPDN";
            public readonly string PRM_NAME_TYPE = "TYPE";
            public readonly string PRM_NAME_DIR = "DIR";
            public readonly string PRM_NAME_DOWN = "DOWN";
            public readonly string PRM_NAME_SEL = "SEL";
            public readonly string PRM_NAME_PATN = "PATN";
            public readonly string PRM_NAME_OUT = "OUT";
            public readonly string PRM_NAME_ROUT = "ROUT";

            #region *** Methode ***

            /// <summary>
            /// Reads the command attributes and then its child argument elements, raising
            /// ErrorLevel on each problem. Name, explanation, command_no, index and visibility are
            /// required (level 2 when bad), insert is optional (level 1). The row is always filled
            /// as far as possible; callers judge success by ErrorLevel.
            /// </summary>
            public void SetCommandDataGridItem(XmlElement node)
            {
                int attrErrorLevel = this.CORRECT;
                int value = 0;
                // Goes through the Name setter, so an empty translated name leaves the old name in
                // place, and a name unknown to already-set candidate lists is dropped.
                this.Name = this.CheckRequiredStringAttribute(node, this.COMMAND_ATTR_NAME, out attrErrorLevel);
                this.ErrorLevel = attrErrorLevel;
                // Text over the byte limit is dropped by the setter with an InputOutOfValue event,
                // but the level here reflects only presence.
                this.Explanation = this.CheckRequiredStringAttribute(node, this.COMMAND_ATTR_EXPLANATION, out attrErrorLevel);
                this.ErrorLevel = attrErrorLevel;
                int intValue=0;

                if (node.HasAttribute(this.COMMAND_ATTR_COMMAND_NO))
                {
                    try
                    {
                        // The attribute is read as hex, but the stored CommandNo is the translated
                        // text, not the number. Parse errors, such as "G1", are caught and give
                        // level 2.
                        intValue = Convert.ToInt32(node.Attributes[this.COMMAND_ATTR_COMMAND_NO].Value, 16);
                        // Since && binds tighter than ||, this accepts 0 to 0xFF or exactly
                        // 0xFFFF: "1A" is 26 and accepted, "FFFF" is accepted, "100" is 256 and
                        // rejected.
                        if (0x00 <= intValue && intValue <= 0xff || intValue==0xFFFF )
                        {
                            this.CommandNo = LanguageXmlSettings.getTranslatedValue(node.Attributes[this.COMMAND_ATTR_COMMAND_NO]);
                        }
                        else
                        {
                            this.ErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                        }
                    }
                    catch
                    {
                        this.ErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                    }
                }
                else
                {
                    this.ErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                }

                if (node.HasAttribute(this.COMMAND_ATTR_INDEX))
                {
                    // Index is decimal, unlike command_no; text such as "1A" fails and gives level
                    // 2.
                    if (int.TryParse(node.Attributes[this.COMMAND_ATTR_INDEX].Value, out value))
                    {
                        this.Index = value;
                    }
                    else
                    {
                        this.ErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                    }
                }
                else
                {
                    this.ErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                }

                if (node.HasAttribute(this.COMMAND_ATTR_VISIBILITY))
                {
                    // Case-insensitive, so "TRUE" and "False" work; any other text, including
                    // empty, gives level 2 and keeps the current Visibility.
                    switch(node.Attributes[this.COMMAND_ATTR_VISIBILITY].Value.ToLower())
                    {
                        case "true":
                            this.Visibility = true;
                            break;
                        case "false":
                            this.Visibility = false;
                            break;
                        default:
                            this.ErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                            break;
                    }
                }
                else
                {
                    this.ErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                }

                if (node.HasAttribute(this.COMMAND_ATTR_INSERT))
                {
                    // Missing or empty insert means false with no error; unknown text also means
                    // false but raises level 1.
                    switch (node.Attributes[this.COMMAND_ATTR_INSERT].Value.ToLower())
                    {
                        case "true":
                            this.Insert = true;
                            break;
                        case "false":
                            this.Insert = false;
                            break;
                        case "":
                            this.Insert = false;
                            break;
                        default:
                            this.Insert = false;
                            this.ErrorLevel = this.OPTION__ATTRIBUTE_ERROR;
                            break;
                    }
                }
                else
                {
                    //対応するAttributeが見当たらない場合
                    this.Insert = false;
                }

                // Set when any child element has position "8". It is passed only to arguments with
                // position "3", letting an empty value there count as valid.
                bool generalFlg = false;
                #region フラグが立っているかを確認
                foreach (XmlElement argNode in node.SelectNodes("*"))
                {
                    if (argNode.HasAttribute("position") && argNode.Attributes["position"].Value == "8")
                    {
                        generalFlg = true;
                    }
                }
                #endregion

                // A non-empty candidate attribute makes a SelectableArgument; otherwise an
                // InputableArgument is built. Reference limits are set on an InputableArgument
                // before SetArgument because SetArgument assigns Value, whose CheckValue tests IX
                // numbers against those limits.
                foreach (XmlElement argNode in node.SelectNodes("*"))
                {
                    Argument arg = null;
                    if (argNode.HasAttribute("candidate"))
                    {
                        if(string.IsNullOrEmpty(argNode.Attributes["candidate"].Value))
                        {
                            arg = new InputableArgument();
                            arg.ArgumentRefMax = this.MasterRefMax;
                            arg.ArgumentRefMin = this.MasterRefMin;
                            // The position attribute must be present here; the attribute indexer
                            // gives null for a missing one and the comparison would then throw.
                            if (argNode.Attributes["position"].Value == "3")
                            {
                                arg.SetArgument(argNode, generalFlg);
                            }
                            else
                            {
                                arg.SetArgument(argNode);
                            }
                        }
                        else
                        {
                            // No limits are needed first: a selectable value is checked against
                            // its candidate lists, not the reference limits.
                            arg = new SelectableArgument();
                            arg.SetArgument(argNode);
                        }
                    }
                    //候補欄が存在しない場合
                    else
                    {
                        arg = new InputableArgument();
                        arg.ArgumentRefMax = this.MasterRefMax;
                        arg.ArgumentRefMin = this.MasterRefMin;
                        if (argNode.Attributes["position"].Value == "3")
                        {
                            arg.SetArgument(argNode, generalFlg);
                        }
                        else
                        {
                            arg.SetArgument(argNode);
                        }
                    }
                    if (arg != null)
                    {
                        arg.ArgumentRefMax = this.MasterRefMax;
                        arg.ArgumentRefMin = this.MasterRefMin;
                        // Folds the argument's own parse errors into the row's level, so one bad
                        // argument marks the whole row.
                        this.ErrorLevel = arg.AttrErrorLevel;
                        // Lets value changes inside an argument refresh the matching ArgN binding
                        // through arg_PropertyChanged.
                        arg.PropertyChanged += new PropertyChangedEventHandler(arg_PropertyChanged);
                        // Stored by Column, not by position or document order. A later element
                        // with the same column replaces the earlier one, and a column of 9, which
                        // parsing flags but still returns, adds a key no ArgN property exposes.
                        arguments[arg.Column] = arg;
                    }
                }
            }
            /// <summary>
            /// Finds the slot holding the sender by reference and raises "Arg" plus its index. The
            /// index loop runs from 0 to Count-1, so it finds only arguments stored under
            /// contiguous keys.
            /// </summary>
            void arg_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                for (int i = 0; i < Arguments.Count; i++)
                {
                    if (Arguments[i] == sender)
                    {
                        FirePropertyChanged("Arg" + i);
                        break;
                    }
                }
            }
            #endregion

            #region *** IEditableObject Members ***
            //  Implements IEditableObject
            private string tmpName = "";
            /// <summary>
            /// Saves the name so CancelEdit can restore it.
            /// </summary>
            public void BeginEdit()
            {
                this.IsEditing = true;
                tmpName = this.name;
            }

            /// <summary>
            /// Restores the name field directly, bypassing the setter, so no candidate check or
            /// change event runs. A name that was empty at BeginEdit is not restored, because empty
            /// is taken to mean nothing was saved.
            /// </summary>
            public void CancelEdit()
            {
                this.IsEditing = false;
                if (tmpName != "")
                {
                    this.name = tmpName;
                    tmpName = "";
                }
            }

            public void EndEdit()
            {
                this.IsEditing = false;
                //コマンドは常に何らかの値が入っている状態が正しいので、EndEdit時にコマンドにはイベントが通知されないようにしている。
            }
            #endregion
        }        

        /// <summary>
        /// Base of every argument cell. It holds the attributes parsed from XML, the displayed
        /// value and edit events. Subclasses decide type, enablement, validation, copying and, when
        /// they override them, formatting and unit conversion.
        /// </summary>
        public abstract class Argument : INotifyPropertyChanged, IEditableObject
        {
            //プロパティ名
            public readonly string ARGMENT_TAG = "argument";
            public readonly string ARGUMENT_ATTR_NAME = "name";
            public readonly string ARGUMENT_ATTR_POSITION = "position";
            public readonly string ARGUMENT_ATTR_VALUE = "value";
            public readonly string ARGUMENT_ATTR_VALMAX = "val_max";
            public readonly string ARGUMENT_ATTR_VALMIN = "val_min";
            public readonly string ARGUMENT_ATTR_VALUE_TYPE = "value_type";
            public readonly string ARGUMENT_ATTR_INDIRECTION = "indirection";
            public readonly string ARGUMENT_ATTR_COLUMN = "column";
            public readonly string ARGUMENT_ATTR_UNIT = "unit";
            public readonly string ARGUMENT_ATTR_UNITREF = "unit_ref";
            public readonly string ARGUMENT_ATTR_PRECISION = "precision";
            public readonly string ARGUMENT_ATTR_CANDIDATE = "candidate";
            public readonly string ARGUMENT_ATTR_CANDIDATE_VAL = "candidate_val";
            public readonly string ARGUMENT_ATTR_EXPLANATION = "explanation";

            /// <summary>
            /// "IX" marks an indirect value inside Value. SetArgument adds it to the XML number for
            /// indirect arguments, and InputableArgument.GetXmlString removes it again.
            /// </summary>
            public readonly string VALUE_TYPE_DIRECT = "direct";
            public readonly string VALUE_TYPE_INDIRECT = "indirect";
            public readonly string VALUE_INDIRECT = "IX";
            public readonly string UNIT_BIN="bin";

            /// <summary>
            /// Same ordering as in CommandDataGridItem: AttrErrorLevel keeps the largest level
            /// reported.
            /// </summary>
            private readonly int CORRECT = 0;
            private readonly int OPTION__ATTRIBUTE_ERROR = 1;
            private readonly int REQUIRED_ATTRIBUTE_ERROR = 2;

            /// <summary>
            /// The Value setter reads Type so that only Select values skip upper-casing.
            /// </summary>
            public enum ArgumentType{
                Undefined = 0,
                Input = 1,
                Select = 2,
                Empty = 3
            }

            //属性
            private string name = "";
            private int position = 0;
            private string unit = "";
            private string unitRef = "";
            private double precision = 0;
            private string candidate = "";
            private string candidateValue = "";
            private double valueMin = 0;
            private double valueMax = 0;
            private int indirection = 0;
            private int column = 0;
            private string valueType = "";
            private bool hasGeneralOutPut = false;
            private int argumentRefMax = 0;
            private int argumentRefMin = 0;
            private int attrErrorLevel = 0;
            private string tmpValue = "";
            /// <summary>
            /// When false, the shown CheckValue overrides accept any text; GetCopy switches it off
            /// only while copying a value.
            /// </summary>
            private bool isInputCheck = true;
            private Brush fontCollor = Brushes.Black;
            private double fontSize = 10;

            /// <summary>
            /// Subclasses write this field directly in FormatValue and ConvertValue, bypassing the
            /// validation done by the Value setter.
            /// </summary>
            protected string value = "";

            //定数
            public abstract ArgumentType Type
            {
                get;
            }

            public abstract bool IsEnabled
            {
                get;
            }

            public abstract bool CheckValue(string val);

            public abstract Argument GetCopy(bool inInputCheck = true);

            #region *** Accesor ***

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public int Position
            {
                get { return position; }
                set { position = value; }
            }

            //表示用単位(bit/等)
            public string Unit
            {
                get { return unit; }
                set { unit = value; }
            }

            //実装単位用設定項目名
            public string UnitRef
            {
                get { return unitRef; }
                set { unitRef = value; }
            }

            //小数点を変換するための値
            public double Precision
            {
                get { return precision; }
                set { precision = value; }
            }

            public string Candidate
            {
                get { return candidate; }
                set { candidate = value; }
            }

            public string CandidateValue
            {
                get { return candidateValue; }
                set { candidateValue = value; }
            }

            public double ValueMin
            {
                get { return valueMin; }
                set { valueMin = value; }
            }

            public double ValueMax
            {
                get { return valueMax; }
                set { valueMax = value; }
            }

            public string ValueType
            {
                get { return valueType; }
                set { valueType = value; }
            }

            public int Indirection
            {
                get { return indirection; }
                set { indirection = value; }
            }

            public int Column
            {
                get { return column; }
                set { column = value; }
            }

            public bool HasGeneralOutPut
            {
                get { return hasGeneralOutPut; }
                set { hasGeneralOutPut = value; }
            }

            /// <summary>
            /// Input other than a selection is upper-cased, then checked. CheckValue may switch
            /// valueType as it runs, so the old type is restored when the input is rejected.
            /// FormatValue and the change event run even on rejection, so a bound control shows
            /// the kept value again.
            /// </summary>
            public string Value
            {
                get { return value; }
                set
                {
                    // Upper-casing lets a typed "ix5" match the "IX" prefix tests in CheckValue
                    // and FormatValue; selection captions keep their case because they are
                    // compared exactly.
                    string inVal = (this.Type == ArgumentType.Select) ? value : value.ToUpper();
                    string orgType = this.valueType;
                    bool ret = CheckValue(inVal);
                    if (ret)
                    {
                        this.value = inVal;
                    }
                    else
                    {
                        valueType = orgType;
                    }
                    // Runs on rejection too, so the kept value is reformatted and the change event
                    // makes a bound cell redraw it.
                    FormatValue();
                    this.FirePropertyChanged("Value");
                }
            }

            //定数(説明欄)
            public string Explanation
            {
                get;
                set;
            }

            /// <summary>
            /// Default alignment; InputableArgument right-aligns direct numbers.
            /// </summary>
            public virtual TextAlignment TextAlignment
            {
                get { return TextAlignment.Left; }
            }

            //パラメタの上下限値  
            public int ArgumentRefMax
            {
                get { return argumentRefMax; }
                set { argumentRefMax = value; }
            }

            public int ArgumentRefMin
            {
                get { return argumentRefMin; }
                set { argumentRefMin = value; }
            }

            /// <summary>
            /// Only raises the level, the same rule as CommandDataGridItem.ErrorLevel, so later
            /// good attributes cannot hide an earlier error.
            /// </summary>
            public int AttrErrorLevel
            {
                set 
                { 
                    if(attrErrorLevel < value)
                    {
                        attrErrorLevel = value;
                    }
                }
                get { return attrErrorLevel; }
            }

            public bool IsInputCheck
            {
                get { return this.isInputCheck; }
                set { isInputCheck = value; }
            }

            public Brush FontCollor
            {
                get { return fontCollor; }
                set { fontCollor = value; }
            }

            public double FontSize
            {
                get { return fontSize; }
                set { fontSize = value; }
            }
            #endregion

            //コンストラクタ XMLベースで作成する
            public Argument()
            {

            }

            //パラメータの文字列を求める
            public virtual string GetXmlString()
            {
                // Generic output with name, value, indirection and precision; both subclasses that
                // are written out override it, and EmptyArgument slots are skipped by the row.
                string xmlStr = "";

                xmlStr += "    <"
                    + this.ARGMENT_TAG + " "
                    + this.ARGUMENT_ATTR_NAME + "=\"" + this.Name + "\" ";

                xmlStr += this.ARGUMENT_ATTR_VALUE + "=\"" + this.Value + "\" ";

                xmlStr += this.ARGUMENT_ATTR_INDIRECTION + "=\"" + this.Indirection.ToString()+ "\" ";

                xmlStr += this.ARGUMENT_ATTR_PRECISION + "=\"" + this.Precision.ToString() + "\" ";

                xmlStr += "/>\n";

                return xmlStr;
            }

            #region *** Set Argument *** 

            /// <summary>
            /// 取得したXMLを、Argumentに反映
            /// </summary>
            /// <param name="node"></param>

            public void SetArgument(XmlElement node, bool generalFlg = false)
            {
                // The order matters: ValueType, Indirection, limits, Precision and the candidate
                // lists are set before Value, because assigning Value runs CheckValue and
                // FormatValue, which read all of them.
                try
                {   
                    int errorLevel = CORRECT;
                    //一般出力用Argument判定フラグ
                    this.HasGeneralOutPut = generalFlg;

                    // Name and explanation are required; a missing or empty attribute gives level
                    // 2 and an empty string.
                    this.Name = this.CheckRequiredStringAttribute(node, this.ARGUMENT_ATTR_NAME, out errorLevel);
                    this.AttrErrorLevel = errorLevel;

                    this.Explanation = this.CheckRequiredStringAttribute(node, this.ARGUMENT_ATTR_EXPLANATION, out errorLevel);
                    this.AttrErrorLevel = errorLevel;

                    // Position must be 0 to 8. An out-of-range number is still stored, with level
                    // 2; unparsable text stores 0.
                    this.Position = this.CheckRequiredIntegerAttribute(node, this.ARGUMENT_ATTR_POSITION, 0, 8, out errorLevel);
                    this.AttrErrorLevel = errorLevel;

                    // Optional limits default to 0, so an argument without them accepts only
                    // direct values that round to 0. Non-empty text that is not an integer gives
                    // level 1.
                    this.ValueMax = this.CheckOptionalIntegerAttribute(node, this.ARGUMENT_ATTR_VALMAX, int.MinValue, int.MaxValue, 0, out errorLevel);
                    this.AttrErrorLevel = errorLevel;

                    this.ValueMin = this.CheckOptionalIntegerAttribute(node, this.ARGUMENT_ATTR_VALMIN, int.MinValue, int.MaxValue, 0, out errorLevel);
                    this.AttrErrorLevel = errorLevel;

                    // Case-insensitive "indirect" or "direct"; missing or empty means direct with
                    // no error, and any other text means direct with level 1. Emptiness is judged
                    // on the raw attribute, but the type on its translated text.
                    if (this.CheckRequiredAttributeValue(node, this.ARGUMENT_ATTR_VALUE_TYPE))
                    {
                        string valType = LanguageXmlSettings.getTranslatedValue(node.Attributes[this.ARGUMENT_ATTR_VALUE_TYPE]);

                        if (valType.ToLower() == this.VALUE_TYPE_INDIRECT)
                        {
                            this.ValueType = this.VALUE_TYPE_INDIRECT;
                        }
                        else if (valType.ToLower() == this.VALUE_TYPE_DIRECT)
                        {
                            this.ValueType = this.VALUE_TYPE_DIRECT;
                        }
                        else
                        {
                            this.ValueType = this.VALUE_TYPE_DIRECT;
                            this.AttrErrorLevel = OPTION__ATTRIBUTE_ERROR;
                        }
                    }
                    else
                    {
                        this.ValueType = this.VALUE_TYPE_DIRECT;
                    }

                    // Indirection must be 0 to 2. CheckValue treats 0 as direct only, 1 as IX only
                    // and 2 as both.
                    this.Indirection = this.CheckRequiredIntegerAttribute(node, this.ARGUMENT_ATTR_INDIRECTION, 0, 2, out errorLevel);
                    this.AttrErrorLevel = errorLevel;

                    // Column chooses the row's slot key; out-of-range numbers are stored with
                    // level 2.
                    this.Column = this.CheckRequiredIntegerAttribute(node, this.ARGUMENT_ATTR_COLUMN, 0, 8, out errorLevel);
                    this.AttrErrorLevel = errorLevel;

                    this.Unit = this.CheckOptionalStringAttribute(node, this.ARGUMENT_ATTR_UNIT, "", out errorLevel);
                    this.AttrErrorLevel = errorLevel;
                    // Assigned to the field directly; an empty unit_ref leaves GetHeader and
                    // ConvertUnit treating the unit as fixed.
                    this.unitRef = this.CheckOptionalStringAttribute(node, this.ARGUMENT_ATTR_UNITREF, "", out errorLevel);
                    this.AttrErrorLevel = errorLevel;
                    // Precision must parse from the raw text as a number from 1e-07 to 1.0. For
                    // example "0.1" is kept, while "2" or "abc" falls back to 1.0 with level 1; a
                    // missing or empty attribute falls back silently.
                    if (this.CheckAttributeValue(node, this.ARGUMENT_ATTR_PRECISION, 1e-07, 1.0, true))
                    {
                        this.Precision = StringManipulations.ToDoubleValue(LanguageXmlSettings.getTranslatedValue(node.Attributes[this.ARGUMENT_ATTR_PRECISION]), 1.0);
                    }
                    else
                    {
                        this.Precision = 1.0;
                        if (node.HasAttribute(this.ARGUMENT_ATTR_PRECISION) && !string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(node.Attributes[this.ARGUMENT_ATTR_PRECISION])))
                        {
                            this.AttrErrorLevel = OPTION__ATTRIBUTE_ERROR;
                        }
                    }
                    
                    
                    this.Candidate = this.CheckOptionalStringAttribute(node, this.ARGUMENT_ATTR_CANDIDATE, "", out errorLevel);
                    this.AttrErrorLevel = errorLevel;

                    //共通候補欄(int)の変換
                    List<int> candidateValueList = null;
                    // candidate_val must be integers separated by '|', e.g. "0|1|2"; anything else
                    // gives level 1 but the text is still kept.
                    if (node.HasAttribute(this.ARGUMENT_ATTR_CANDIDATE_VAL))
                    {
                        this.CandidateValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[this.ARGUMENT_ATTR_CANDIDATE_VAL]);
                        if (!string.IsNullOrEmpty(this.CandidateValue))
                        {
                            if (!StringManipulations.ToIntValueList(this.CandidateValue, out candidateValueList, '|'))
                            {
                                this.AttrErrorLevel = this.OPTION__ATTRIBUTE_ERROR;
                            }
                        }
                        else
                        {
                            this.CandidateValue = "";
                        }
                    }
                    else
                    {
                        this.CandidateValue = "";
                    }

                    // Candidate captions and values pair by index, so their counts must match:
                    // captions "Off|On" with values "0|1|2" give level 2.
                    List<string> candidateList = null;
                    StringManipulations.ToStringValueList(this.CandidateValue, out candidateList, '|');
                    //listは一度列挙して生成しなおさないとたまに競合が発生するので保存する
                    List<string> candidates = null;
                    StringManipulations.ToStringValueList(this.Candidate, out candidates, '|');

                    //対応するXMLがない場合
                    if (candidateList.Count != candidates.Count)
                    {
                        this.AttrErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                    }

                    // The raw value must be an integer in int range. An indirect argument stores
                    // "IX" plus the number, so "5" becomes "IX5", and FormatValue turns that into
                    // "IX05" when within the reference limits. Text such as "1.5" is rejected with
                    // level 2.
                    if (node.HasAttribute(this.ARGUMENT_ATTR_VALUE))
                    {
                        string val = LanguageXmlSettings.getTranslatedValue(node.Attributes[this.ARGUMENT_ATTR_VALUE]);

                        if (CheckAttributeValue(node, this.ARGUMENT_ATTR_VALUE, int.MinValue, int.MaxValue, false))
                        {
                            if (this.ValueType == this.VALUE_TYPE_INDIRECT)
                            {
                                this.Value = this.VALUE_INDIRECT + val;
                            }
                            else
                            {
                                this.Value = val;
                            }
                        }
                        else
                        {
                            if (val == "")
                            {
                                // Only a position-3 argument of a command with a position-8
                                // argument may have an empty value; everywhere else an empty value
                                // is a required-attribute error.
                                if (this.Position == 3 && generalFlg != false)
                                {
                                    this.Value = "";
                                }
                                else
                                {
                                    this.AttrErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                                }
                            }
                            else
                            {
                                this.AttrErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                            }
                        }
                    }
                    else
                    {
                        this.AttrErrorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                    }


                }
                catch (Exception ex)
                {
                    // Any exception ends parsing here without raising the error level; attributes
                    // read so far stay, and later ones keep their defaults.
                    ex.ToString();
                }
            }
            #endregion

            #region *** IEditableObject Members ***
            // Implements IEditableObject
            public void BeginEdit()
            {
                // Saves the raw value so CancelEdit can put it back.
                tmpValue = value;
            }

            /// <summary>
            /// Reachable only through the IEditableObject interface, as a grid calls it. It formats
            /// the value and announces it with both the binding event and InputValueChanged.
            /// </summary>
            void IEditableObject.EndEdit()
            {
                FormatValue();
                this.FirePropertyChanged("Value");
                FireInputValueChanged(value);
            }

            /// <summary>
            /// Restores the field without validation or events, then forgets the saved value.
            /// </summary>
            public void CancelEdit()
            {
                value = tmpValue;
                tmpValue = "";
            }
            #endregion

            #region *** PropertyChanged ***
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// InputValueChanged is raised only by EndEdit, with the value text in PropertyName;
            /// the other two carry the rejected input the same way.
            /// </summary>
            public event PropertyChangedEventHandler InputValueChanged;
            public event PropertyChangedEventHandler InputOutOfValue;
            public event PropertyChangedEventHandler InputForbiddenValue;
            private void FirePropertyChanged(string info)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }
            private void FireInputValueChanged(string info)
            {
                if (InputValueChanged != null)
                {
                    InputValueChanged(this, new PropertyChangedEventArgs(info));
                }
            }
            public void FireInputOutOfValue(string info)
            {
                if (InputOutOfValue != null)
                {
                    InputOutOfValue(this, new PropertyChangedEventArgs(info));
                }
            }
            public void FireInputForbiddenValue(string info)
            {
                if (InputForbiddenValue != null)
                {
                    InputForbiddenValue(InputForbiddenValue, new PropertyChangedEventArgs(info));
                }
            }
            #endregion

            /// <summary>
            /// Hook called after each Value assignment; the base leaves the value as it is.
            /// </summary>
            public virtual void FormatValue()
            {

            }

            /// <summary>
            /// Copies attributes field by field and assigns Value last, so the target's CheckValue
            /// and FormatValue run with every other setting in place. ValueType is not copied; for
            /// InputableArgument it is derived again from the value text when checks are on.
            /// </summary>
            protected void CopyTo(Argument target)
            {
                target.Name = this.Name;
                target.Position = this.Position;
                target.Candidate = Candidate;
                target.CandidateValue = CandidateValue;
                target.ValueMax = this.ValueMax;
                target.ValueMin = this.ValueMin;
                target.Indirection = this.Indirection;
                target.Column = Column;
                target.Unit = this.Unit;
                target.UnitRef = this.UnitRef;
                target.Precision = this.Precision;
                target.Explanation = this.Explanation;
                target.HasGeneralOutPut = this.HasGeneralOutPut;

                target.ArgumentRefMax = this.ArgumentRefMax;
                target.ArgumentRefMin = this.ArgumentRefMin;
                target.Value = this.Value;
            }


            #region *** Common ***

            /// <summary>
            /// True only when the attribute exists and its raw text is non-empty; the translated
            /// text is not consulted.
            /// </summary>
            private bool CheckRequiredAttributeValue(XmlElement node, string attrName)
            {
                bool retVal = true;
                if (node.HasAttribute(attrName))
                {
                    if (string.IsNullOrEmpty(node.Attributes[attrName].Value))
                    {
                        retVal = false;
                    }
                    else
                    {
                        retVal = true;
                    }
                }
                else
                {
                    retVal = false;
                }
                return retVal;
            }

            /// <summary>
            /// True when the raw text parses, as a double or an int as chosen, and lies within min
            /// and max inclusive. With isDouble false, "0.5" fails to parse and returns false.
            /// </summary>
            private bool CheckAttributeValue(XmlElement node, string attrName, double min, double max, bool isDouble)
            {
                bool retVal = true;
                double val = 0;
                int iVal = 0;

                if (node.HasAttribute(attrName))
                {
                    if (isDouble)
                    {
                        if (double.TryParse(node.Attributes[attrName].Value, out val))
                        {
                            if (val < min || max < val)
                            {
                                retVal = false;
                            }
                        }
                        else
                        {
                            retVal = false;
                        }
                    }
                    else
                    {
                        if (int.TryParse(node.Attributes[attrName].Value, out iVal))
                        {
                            if (iVal < min || max < iVal)
                            {
                                retVal = false;
                            }
                        }
                        else
                        {
                            retVal = false;
                        }
                    }
                }
                else
                {
                    retVal = false;
                }

                return retVal;
            }

            /// <summary>
            /// Level 2 when the attribute is missing or empty, otherwise its translated text with
            /// level 0.
            /// </summary>
            private string CheckRequiredStringAttribute(XmlElement node, string attrName, out int errorLevel)
            {
                string rtnString = "";
                errorLevel = CORRECT;

                if (this.CheckRequiredAttributeValue(node, attrName))
                {
                    rtnString = LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName]);
                    errorLevel = CORRECT;
                }
                else
                {
                    errorLevel = this.REQUIRED_ATTRIBUTE_ERROR;
                }

                return rtnString;
            }

            /// <summary>
            /// Never reports an error: a missing or empty attribute simply yields defaultVal.
            /// </summary>
            private string CheckOptionalStringAttribute(XmlElement node, string attrName, string defaultVal, out int errorLevel)
            {
                string rtnString = "";
                errorLevel = 0;

                if(this.CheckRequiredAttributeValue(node, attrName))
                {
                    rtnString = LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName]);
                }
                else
                {
                    rtnString = defaultVal;
                }

                return rtnString;
            }

            /// <summary>
            /// Returns the parsed number even when it is out of range, flagging level 2; a missing
            /// or unparsable attribute returns 0 with level 2.
            /// </summary>
            private int CheckRequiredIntegerAttribute(XmlElement node, string attrName, int minVal, int maxVal, out int errorLevel)
            {
                int rtnVal = 0;
                errorLevel = CORRECT;

                if (node.HasAttribute(attrName))
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName]), out rtnVal))
                    {
                        if (minVal > rtnVal || rtnVal > maxVal)
                        {
                            errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                        }
                    }
                    else
                    {
                        errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    }
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                }

                return rtnVal;
            }

            /// <summary>
            /// An out-of-range or unparsable value is replaced by defaultVal with level 1, except
            /// that empty text is replaced silently; a missing attribute gives defaultVal with
            /// level 0.
            /// </summary>
            private int CheckOptionalIntegerAttribute(XmlElement node, string attrName, int minVal, int maxVal, int defaultVal, out int errorLevel)
            {
                int rtnVal = 0;
                errorLevel = CORRECT;

                if (node.HasAttribute(attrName))
                {
                    //対応するAttributeが見当たった場合
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName]), out rtnVal))
                    {
                        //正常に値を格納できた場合
                        if (minVal > rtnVal || rtnVal > maxVal)
                        {
                            //読み取った値が良からぬ値だった場合
                            rtnVal = defaultVal;
                            errorLevel = OPTION__ATTRIBUTE_ERROR;
                        }
                    }
                    else
                    {
                        //正常に値を格納できなかった場合
                        rtnVal = defaultVal;
                        if (!string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName])))
                        {
                            errorLevel = OPTION__ATTRIBUTE_ERROR;
                        }
                    }
                }
                else
                {
                    rtnVal = defaultVal;
                    //対応するAttributeが見当たらなかった場合
                }

                return rtnVal;
            }
            #endregion

            /// <summary>
            /// 単位変換時の処理
            /// </summary>
            /// <param name="commandUnit">選択した単位</param>
            /// <param name="initVal">変換できなかった場合に戻す値</param>
            public bool ConvertUnit(string commandUnit, string initVal)
            {
                // Only arguments whose UnitRef is "P161" react; all others return true unchanged.
                // The new precision comes from double.Parse, which throws on non-numeric unit
                // text. Indirect values keep their text while only the precision changes; direct
                // values are rescaled by ConvertValue.
                bool result = true;
                //単位が有効な値だった場合
                if ("P161" == this.UnitRef)
                {
                    this.Precision = double.Parse(commandUnit);
                    if (this.VALUE_TYPE_DIRECT == this.ValueType)
                    {
                        if (!ConvertValue(initVal))
                        {
                            result = false;
                        }
                        //単位が設定変更につられて変更された場合には再Valueのセットを行う
                        FirePropertyChanged("Value");
                    }
                }

                return result;
            }

            /// <summary>
            /// When UnitRef is set, Unit holds '|'-separated choices and the index picks one: Unit
            /// "mm|inch" with index 1 gives "Name(inch)". An index out of range falls back to the
            /// whole Unit text, "Name(mm|inch)", and an empty unit adds no brackets.
            /// </summary>
            public string GetHeader(int unitIndex)
            {
                string header = Name;
                string unit = Unit;
                if (!string.IsNullOrEmpty(UnitRef))
                {
                    List<string> units = null;
                    StringManipulations.ToStringValueList(this.Unit, out units, '|');
                    if (0 <= unitIndex && unitIndex < units.Count)
                    {
                        unit = units[unitIndex];
                    }
                }
                if (!string.IsNullOrEmpty(unit))
                {
                    header += "(" + unit + ")";
                }
                return header;
            }


            /// <summary>
            /// 単位が変更されたことにともなって値を再編集
            /// </summary>
            /// <returns></returns>
            public virtual bool ConvertValue(string initVal)
            {
                // Base conversion leaves the value alone and reports success.
                return true;
            }
        }

        /// <summary>
        /// Placeholder for an unused slot. CheckValue always refuses, so Value never changes; it is
        /// disabled and left out of the XML.
        /// </summary>
        public class EmptyArgument : Argument
        {
            public override bool CheckValue(string val)
            {
                return false;
            }

            public override ArgumentType Type
            {
                get
                {
                    return ArgumentType.Empty;
                }
            }

            public override bool IsEnabled
            {
                get { return false; }
            }

            public override  Argument GetCopy(bool inInputChech = true)
            {
                return new EmptyArgument();
            }
        }

        /// <summary>
        /// Free-text argument holding a direct number, an IX-prefixed reference, or for general
        /// output a binary string or an empty value.
        /// </summary>
        public class InputableArgument : Argument
        {
            public override ArgumentType Type
            {
                get
                {
                    return ArgumentType.Input;
                }
            }

            public InputableArgument(XmlElement node, bool generalFlg = false)
                :base()
            {
            }

            public InputableArgument()
                : base()
            {

            }

            /// <summary>
            /// Returns true when the text fits the argument's rules and sets ValueType to match. On
            /// refusal it raises InputForbiddenValue for text of the wrong kind or InputOutOfValue
            /// for a number outside the limits.
            /// </summary>
            public override bool CheckValue(string val)
            {
                //値によって、ValueType を選択するのでなく、選択された ValueType によって値を確認
                if (!this.IsInputCheck)
                {
                    // Used while copying, so a stored value is taken as it is and ValueType is
                    // left unchanged.
                    return true;
                }

                bool check = false;
                bool isIndirect = true;

                // The IX prefix alone decides the type. With Indirection 0 an IX value, and with
                // Indirection 1 a plain value, is forbidden. ValueType is switched before this
                // refusal, which is why the Value setter restores the old type.
                if (val.IndexOf(VALUE_INDIRECT) == 0)
                {
                    isIndirect = true;
                    this.ValueType = VALUE_TYPE_INDIRECT;
                    if (this.Indirection == 0)
                    {
                        FireInputForbiddenValue(val);
                        return false;
                    }                    
                }
                else
                {
                    isIndirect = false;
                    this.ValueType = VALUE_TYPE_DIRECT;
                    if (this.Indirection == 1)
                    {
                        FireInputForbiddenValue(val);
                        return false;
                    }
                }

                // General-output arguments get rules of their own before the normal numeric
                // checks; values these rules do not settle continue to those checks.
                if (this.HasGeneralOutPut)
                {
                    #region 一般出力表記
                    //2進数使用の可否をUnitで判定
                    if (this.Unit == this.UNIT_BIN)
                    {
                        // A binary text within the limits, or an empty one, is accepted as direct.
                        // Example with ValueMax 255: "101" is 5 and accepted.
                        if (this.CheckGeneralOutPutValue(val))
                        {
                            this.ValueType = VALUE_TYPE_DIRECT;
                            return true;
                        }
                        else
                        {
                            if (!isIndirect)
                            {
                                double inVal = 0;
                                //CheckGeneralOutPutValueで10進数の判定を行っているので、
                                //ここでは2進数以外の数値の有無が
                                //10進数として認識できるかの有無だけを判断する
                                if (double.TryParse(val, out inVal))
                                {
                                    // Decimal digits that are not binary, such as "12", count as
                                    // out of range, while text that is not a number at all is
                                    // forbidden.
                                    FireInputOutOfValue(val);
                                }
                                else
                                {
                                    FireInputForbiddenValue(val);
                                }
                                return false;
                            }
                        }
                    }
                    else if (this.Position == 3)
                    {
                        #region Position 3 の場合は、0サスペンド項目とする。
                        //Argumentの中で、一般出力の0サスペンド項目だけ、指定されたフラグがありえるので、
                        //Positionの情報の3（一般出力の0サスペンド）を見て、チェックをクリアする。
                        if (val == "")
                        {
                            // An empty value is valid only for the position-3 argument; non-empty
                            // text there continues to the normal checks.
                            this.ValueType = VALUE_TYPE_DIRECT;
                            return true;
                        }
                    }
                        #endregion
                    #endregion
                }

                //判定用処理
                if (this.Indirection == 0 || this.Indirection == 2)
                {
                    //DirectValueとして有効な値かどうか
                    double res = 0;
                    // The typed number is divided by Precision and rounded to the nearest integer,
                    // to even on a tie, before the limit check. With Precision 0.1 and limits 0 to
                    // 100, "5.04" gives 50.4, then 50, and is accepted, while "12" gives 120 and
                    // is out of range. With Indirection 0, non-numeric text reaches the final
                    // return false without an event.
                    if (double.TryParse(val, out res))
                    {
                        res /= Precision;
                        //小数点以下を四捨五入
                        res = Math.Round(res);

                        if (this.ValueMin <= res && res <= this.ValueMax)
                        {
                            this.ValueType = VALUE_TYPE_DIRECT;
                            return true;
                        }
                        //値が不正な場合
                        else
                        {
                            this.FireInputOutOfValue(val);
                            return false;
                        }
                    }
                }

                if (this.Indirection == 1 || this.Indirection == 2)
                {
                    //IndirectValueとして有効かどうか
                    int res = 0;
                    if (isIndirect)
                    {
                        // "IX07" yields 7, which must lie between ArgumentRefMin and
                        // ArgumentRefMax; an IX with no number after it is forbidden.
                        if (StringManipulations.GetIntValueFromStartsByStr(VALUE_INDIRECT, val, out res))
                        {
                            if (this.ArgumentRefMin <= res && res <= this.ArgumentRefMax)
                            {
                                this.ValueType = VALUE_TYPE_INDIRECT;
                                return true;
                            }
                            //値が不正な場合
                            else
                            {
                                this.FireInputOutOfValue(val);
                                return false;
                            }
                        }
                        else
                        {
                            this.FireInputForbiddenValue(val);
                            return false;
                        }
                        
                    }
                    else
                    {
                        //indirectもdirectも許可している時に、indirectではないのにtryParseが成功して下に落ちていたので、
                        //ここでちゃんとリターンするように変更。
                        double res2 = 0;
                        // Direct text that is not a number reaches this point and is refused as
                        // forbidden.
                        if (double.TryParse(val, out res2))
                        {
                            this.ValueType = VALUE_TYPE_DIRECT;
                            return true;
                        }
                        this.FireInputForbiddenValue(val);
                        return false;
                    }
                }
                return check;
            }

            /// <summary>
            /// Empty text always passes. With the binary unit, text that GetRegPattern finds free
            /// of characters other than 0 and 1 is parsed in base 2 and checked against the limits.
            /// More than 32 digits overflows and returns false, and any other unit returns false.
            /// </summary>
            private bool CheckGeneralOutPutValue(string val)
            {
                bool check = false;

                //空がある一般出力
                if (val == "")
                {
                    return true;
                }
                if (this.Unit == this.UNIT_BIN)
                {
                    if (StringManipulations.GetRegPattern(val, @"[^0-1]") == "")
                    {
                        try
                        {
                            double value = Convert.ToInt32(val, 2);
                            if (this.ValueMin <= value && value <= this.ValueMax)
                            {
                                return true;
                            }
                        }
                        catch (OverflowException)
                        {
                            return false;
                        }
                    }
                }

                return check;
            }

            public override bool IsEnabled
            {
                get { return true; }
            }

            /// <summary>
            /// Direct numbers are right-aligned and IX references use the base left alignment.
            /// </summary>
            public override TextAlignment TextAlignment
            {
                get 
                {
                    if (this.Value.IndexOf(VALUE_INDIRECT) < 0)
                    { 
                        return TextAlignment.Right; 
                    }
                    else
                    { 
                        return base.TextAlignment; 
                    }
                }
            }

            /// <summary>
            /// The check switch applies only while CopyTo assigns the value; it is then restored to
            /// true so later edits of the copy are checked again.
            /// </summary>
            public override Argument GetCopy(bool inInputCheck = true)
            {
                InputableArgument arg = new InputableArgument();
                arg.IsInputCheck = inInputCheck;
                CopyTo(arg);
                arg.IsInputCheck = true;
                return arg;
            }

            /// <summary>
            /// Rewrites the value in display form: decimal places derived from Precision, a
            /// two-digit IX number, or an eight-digit binary string.
            /// </summary>
            public override void FormatValue()
            {

                //小数点を求める
                if (Precision != 0)
                {
                    // Decimal places are the rounded magnitude of log10 of Precision: 0.01 gives
                    // 2, so "3" becomes "3.00"; 1.0 gives 0, so "3.7" becomes "4". IX text does
                    // not parse and is left as it is.
                    if (Precision <= 1)
                    {
                        //Precision : 0.033 -> Log(0.033, 10) = -1.4814 -> 1.4814 -> 1
                        int decimalPlace = Convert.ToInt32(Math.Abs(Math.Log(this.Precision, 10)));
                        double inVal = 0;
                        if (double.TryParse(this.Value, out inVal))
                        {
                            //桁数(Precision)を表にして取得し、文字列に変換
                            value = String.Format("{0:f" + decimalPlace.ToString() + "}", inVal);
                        }
                    }
                    else
                    {
                        // Precision above 1 throws here. SetArgument never stores such a value,
                        // but ConvertUnit can.
                        throw new NotImplementedException("there's no implementation for precision less than 1.0");
                    }
                }

                //Indirectの整形
                if (value.IndexOf(this.VALUE_INDIRECT) == 0)
                {
                    // "IX5" becomes "IX05" only when 5 is within the reference limits; otherwise
                    // the text stays as typed.
                    int index = StringManipulations.GetIntValueFromStartsByStr(VALUE_INDIRECT, this.Value);
                    if (this.ArgumentRefMin <= index && index <= this.ArgumentRefMax)
                    {
                        value = VALUE_INDIRECT + index.ToString("00");
                    }
                }
                else if (this.Unit == UNIT_BIN)
                {
                    // The binary string is read as a decimal integer only to pad it: "101" becomes
                    // "00000101". A value already given decimal places by the precision step no
                    // longer parses and stays as it is.
                    int val = 0;
                    if (int.TryParse(Value, out val))
                    {
                        value = val.ToString("00000000");
                    }
                }

                base.FormatValue();
            }


            /// <summary>
            /// 単位が変更="P161" されたことにともなって値を再編集
            /// </summary>
            /// <returns></returns>
            public override bool ConvertValue(string initVal)
            {
                // Rounds the value to the new decimal places and compares it with ValueMin and
                // ValueMax scaled by Precision, since the limits are in device units. With
                // ValueMax 1000 and Precision 0.01 the top is 10.00, so "12.5" is out of range:
                // the value becomes the template's initVal formatted to 2 places and false is
                // returned. initVal must parse as a number, or double.Parse throws.
                bool result = true;
                //小数点を求める
                if (Precision != 0)
                {
                    if (Precision <= 1)
                    {
                        //Precision : 0.033 -> Log(0.033, 10) = -1.4814 -> 1.4814 -> 1
                        int decimalPlace = Convert.ToInt32(Math.Abs(Math.Log(this.Precision, 10)));
                        double doubleVal = 0;
                        if (double.TryParse(Value, out doubleVal))
                        {
                            string roundedValue = UnitUtility.GetRoundedString(doubleVal, decimalPlace);
                            if ((ValueMax * Precision) < double.Parse(roundedValue) ||
                            (ValueMin * Precision) > double.Parse(roundedValue))
                            {
                                value = String.Format("{0:f" + decimalPlace.ToString() + "}", double.Parse(initVal));
                                result = false;
                            }
                            else
                            {
                                value = roundedValue;
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException("there's no implementation for precision less than 1.0");
                    }
                }

                base.ConvertValue(initVal);
                return result;
            }

            /// <summary>
            /// Writes device units rather than display text. A direct value is divided by
            /// Precision, so "2.5" with 0.5 gives 5; a binary value is read in base 2, so
            /// "00000101" gives "5"; an IX value loses its prefix. Text fitting none of these is
            /// written as an empty value. This element carries value_type instead of indirection.
            /// </summary>
            public override string GetXmlString()
            {
                string val = "";

                int intValue = 0;
                double doubleValue = 0;
                if (this.ValueType == VALUE_TYPE_DIRECT)
                {
                    if (Unit == this.UNIT_BIN)
                    {
                        //空白は空白で
                        if(Value == "")
                        {
                            val = "";
                        }
                        else
                        {
                            val =Convert.ToInt32(this.Value, 2).ToString();
                        }
                    }
                    else
                    {
                        if (double.TryParse(this.Value, out doubleValue))
                        {
                            val = (doubleValue / this.Precision).ToString();
                        }                        
                    }
                }
                else if (value.IndexOf(this.VALUE_INDIRECT) == 0)
                {
                    if (StringManipulations.GetIntValueFromStartsByStr(VALUE_INDIRECT, value, out intValue))
                    {
                        val = intValue.ToString();
                    }
                }

                string xmlStr = "";

                xmlStr += "    <"
                    + this.ARGMENT_TAG + " "
                    + this.ARGUMENT_ATTR_NAME + "=\"" + this.Name + "\" ";

                xmlStr += this.ARGUMENT_ATTR_VALUE + "=\"" + val + "\" ";

                xmlStr += this.ARGUMENT_ATTR_VALUE_TYPE + "=\"" + this.ValueType + "\" ";

                xmlStr += this.ARGUMENT_ATTR_PRECISION + "=\"" + this.Precision.ToString() + "\" ";

                xmlStr += "/>\n";

                return xmlStr;
            }
        }

        /// <summary>
        /// Argument chosen from a candidate list: the value shown is a caption, while the XML holds
        /// the matching integer from CandidateValue.
        /// </summary>
        public class SelectableArgument : Argument
        {
            public override ArgumentType Type
            {
                get
                {
                    return ArgumentType.Select;
                }
            }

            /// <summary>
            /// Maps the current caption back to its integer; null when the caption has no integer
            /// partner.
            /// </summary>
            public int? DeviceValue
            {
                get
                {
                    string deviceValue = this.GetDeviceValueText(this.Value);
                    if (string.IsNullOrEmpty(deviceValue))
                    {
                        return null;
                    }
                    else
                    {
                        return int.Parse(deviceValue);
                    }
                }
            }

            public SelectableArgument(XmlElement node, bool generalFlg = false)
                : base()
            {
            }

            public SelectableArgument()
                : base()
            {

            }

            /// <summary>
            /// Accepts either an integer that has a caption or a caption text itself. With
            /// Candidate "Off|On" and CandidateValue "0|1", both "1" and "On" pass, while "2"
            /// raises InputOutOfValue.
            /// </summary>
            public override bool CheckValue(string val)
            { 
                if (!this.IsInputCheck)
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(this.GetCaption(val)))
                {
                    return true;
                }
                List<string> candidateList = null;
                StringManipulations.ToStringValueList(this.Candidate, out candidateList, '|');
                if (candidateList.Contains(val))
                {
                    return true;
                }
                else
                {
                    this.FireInputOutOfValue(val);
                    return false;
                }
            }

            /// <summary>
            /// Replaces an integer value by its caption, so "1" shows as "On"; text that is already
            /// a caption stays as it is.
            /// </summary>
            public override void FormatValue()
            {
                string text = this.GetCaption(value);
                if (!string.IsNullOrEmpty(text))
                {
                    value = text;
                }
                base.FormatValue();
            }

            public override bool IsEnabled
            {
                get { return true; }
            }

            public override Argument GetCopy(bool inInputCheck = true)
            {
                SelectableArgument arg = new SelectableArgument();
                arg.IsInputCheck = inInputCheck;
                this.CopyTo(arg);
                arg.IsInputCheck = true;
                return arg;
            }
            public override string GetXmlString()
            {
                // Caption back to device value, so "On" is written as 1; an unmatched caption
                // writes an empty value.
                string val = GetDeviceValueText(this.Value);

                string xmlStr = "";

                xmlStr += "    <" + 
                    this.ARGMENT_TAG + " " + 
                    this.ARGUMENT_ATTR_NAME + "=\"" + this.Name + "\" ";
                xmlStr += this.ARGUMENT_ATTR_VALUE + "=\"" + val + "\" ";
                xmlStr += this.ARGUMENT_ATTR_INDIRECTION + "=\"" + this.Indirection.ToString() + "\" ";
                xmlStr += this.ARGUMENT_ATTR_PRECISION + "=\"" + this.Precision.ToString() + "\" ";
                xmlStr += "/>\n";

                return xmlStr;
            }

            /// <summary>
            /// Reports the caption for an integer value and, independently, the last caption in the
            /// list. With "Off|On" and "0|1", value 5 returns false with caption "" and lastCaption
            /// "On".
            /// </summary>
            public bool GetCaption(int deviceValue, out string caption, out string lastCaption)
            {
                bool ret = false;
                caption = string.Empty;
                lastCaption = string.Empty;
                List<int> candidateValueList = null;
                StringManipulations.ToIntValueList(this.CandidateValue, out candidateValueList, '|');
                int index = candidateValueList.IndexOf(deviceValue);
                List<string> candidateList = null;
                StringManipulations.ToStringValueList(this.Candidate, out candidateList, '|');
                int candidateCount = candidateList.Count;
                if (0 <= index && index < candidateCount)
                {                    
                    caption = candidateList[index];
                    ret = true;
                }
                if (0 < candidateCount)
                {
                    lastCaption = candidateList[candidateCount - 1];
                }
                return ret;
            }

            /// <summary>
            /// deviceValueに対応する候補欄を返す
            /// </summary>
            /// <param name="deviceValue"></param>
            /// <returns></returns>
            private string GetCaption(string deviceValue)
            {
                int dev = 0;
                if (!int.TryParse(deviceValue, out dev))
                {
                    return string.Empty;
                }

                List<string> candidateTextList = null;
                StringManipulations.ToStringValueList(this.Candidate, out candidateTextList, '|');

                List<string> candidateValueList = null;
                StringManipulations.ToStringValueList(this.CandidateValue, out candidateValueList, '|');

                int index = candidateValueList.IndexOf(deviceValue);
                if (index < 0 || candidateTextList.Count <= index)
                {
                    return string.Empty;
                }
                else
                {
                    return candidateTextList[index];
                }
            }

            /// <summary>
            /// Finds the caption's position and returns the value at that position, but only when
            /// it is integer text; otherwise an empty string.
            /// </summary>
            private string GetDeviceValueText(string caption)
            {
                List<string> candidateTextList = null;
                StringManipulations.ToStringValueList(this.Candidate, out candidateTextList, '|');

                List<string> candidateValueList = null;
                StringManipulations.ToStringValueList(this.CandidateValue, out candidateValueList, '|');

                int index = candidateTextList.IndexOf(caption);
                if (index < 0 || candidateValueList.Count <= index)
                {
                    return string.Empty;
                }

                string text = candidateValueList[index];
                int dev = 0;
                if (!int.TryParse(text, out dev))
                {
                    return string.Empty;
                }

                return text;
            }
        }
    }
}
