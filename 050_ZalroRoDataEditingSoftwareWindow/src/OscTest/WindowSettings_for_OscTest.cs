/*
 * Defines XML-serializable settings for triggers, time scales, target channels, status colors and
 * units, with XmlSerializer attributes mapping each property to an element or attribute. Each list
 * wrapper pairs its items with an init_no attribute, and TimeScales turns that number into a list
 * index. Unit and Units carry XxxSpecified flags, which XmlSerializer sets to true for attributes
 * present in the input. Their CopyTo methods fill only the destination values whose flags are
 * false, so values read from XML are kept and the rest come from the source object.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest
{
	public class StatusColors
	{
		[XmlAttribute("min_value")]
		public double MinValue { get; set; }

		[XmlAttribute("max_value")]
		public double MaxValue { get; set; }

		[XmlElement("status_color")]
		public List<StatusColor> ValueList { get; set; }

		public StatusColors()
		{
		}
	}
	public class TargetChannel
	{
		[XmlAttribute("no")]
		public byte No { get; set; }

		[XmlAttribute("caption")]
		public string Caption { get; set; }

		public TargetChannel()
		{
		}
	}
	public class TargetChannels
	{
		[XmlAttribute("init_no")]
		public byte InitNo { get; set; }

		[XmlElement("target_channel")]
		public List<TargetChannel> ValueList { get; set; }

		/// <summary>
		/// Resets InitNo to 0 before a serializer that honours OnDeserializing fills the object, so
		/// a missing init_no reads as 0.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.InitNo = 0;
		}

		public TargetChannels()
		{
		}
	}
	public class Threshold
	{
		[XmlAttribute("init_value")]
		public int InitValue { get; set; }

		[XmlElement("line_colors")]
		public LineColors LineColorList { get; set; }

		public Threshold()
		{
		}
	}
	public class TimeScale
	{
		[XmlAttribute("no")]
		public byte No { get; set; }

		[XmlAttribute("value")]
		public double Value { get; set; }

		[XmlAttribute("caption")]
		public string Caption { get; set; }

		public TimeScale()
		{
		}
	}
	public class TimeScales
	{
		[XmlAttribute("init_no")]
		public byte InitNo { get; set; }

		[XmlElement("time_scale")]
		public List<TimeScale> ValueList { get; set; }

		/// <summary>
		/// Index of the first time scale whose No equals InitNo, or -1 when the list is null or
		/// nothing matches; e.g. Nos 1, 2, 5 with InitNo 5 give 2, and InitNo 3 gives -1.
		/// </summary>
		[XmlIgnore]
		public int InitIndex
		{
			get
			{
				if (this.ValueList == null)
				{
					return -1;
				}
				return this.ValueList.FindIndex((TimeScale s) => s.No == this.InitNo);
			}
		}

		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.InitNo = 0;
		}

		public TimeScales()
		{
		}
	}
	public class Trigger
	{
		[XmlAttribute("line_thickness")]
		public double LineThickness { get; set; }

		[XmlAttribute("is_valid")]
		public bool IsValid { get; set; }

		[XmlAttribute("delay_time")]
		public double DelayTime { get; set; }

		[XmlAttribute("is_on")]
		public bool IsOn { get; set; }

		[XmlElement("target_channels")]
		public TargetChannels TargetChannelList { get; set; }

		[XmlElement("threshold")]
		public Threshold Threshold { get; set; }

		/// <summary>
		/// Defaults applied before a serializer that honours OnDeserializing fills the trigger:
		/// thickness 1, delay 100, not valid and off.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.LineThickness = 1;
			this.IsValid = false;
			this.DelayTime = 100;
			this.IsOn = false;
		}

		public Trigger()
		{

		}
	}
	public class Unit
	{
		[XmlAttribute("no")]
		public byte No { get; set; }

		/// <summary>
		/// XmlSerializer sets this to true when it reads the no attribute, and leaves the attribute
		/// out on write while it is false; CopyTo relies on it.
		/// </summary>
		[XmlIgnore()]
		public bool NoSpecified { get; set; }

		[XmlAttribute("caption")]
		public string Caption { get; set; }

		[XmlIgnore()]
		public bool CaptionSpecified { get; set; }

		[XmlAttribute("type")]
		public byte Type { get; set; }

		[XmlIgnore()]
		public bool TypeSpecified { get; set; }

		[XmlAttribute("precision")]
		public double Precision { get; set; }

		[XmlIgnore()]
		public bool PrecisionSpecified { get; set; }

		[XmlAttribute("ref_precision")]
		public string RefPrecision { get; set; }

		[XmlIgnore()]
		public bool RefPrecisionSpecified { get; set; }

		[XmlAttribute("suffix")]
		public string Suffix { get; set; }

		[XmlIgnore()]
		public bool SuffixSpecified { get; set; }

		[XmlAttribute("ref_unit_no")]
		public byte RefUnitNo { get; set; }

		[XmlIgnore()]
		public bool RefUnitNoSpecified { get; set; }

		[XmlArray("display_conditions")]
		[XmlArrayItem("display_condition", typeof(DisplayCondition))]
		public List<DisplayCondition> DisplayConditionList { get; set; }

		/// <summary>
		/// Copies each scalar value only where the destination's flag is false. For example, a
		/// destination read with only caption="V" keeps "V" and takes every other value from this
		/// unit. The unit argument must not be null.
		/// </summary>
		public void CopyTo(Unit unit)
		{
			if (!unit.NoSpecified)
			{
				unit.No = this.No;
			}

			if (!unit.CaptionSpecified)
			{
				unit.Caption = this.Caption;
			}

			if (!unit.TypeSpecified)
			{
				unit.Type = this.Type;
			}

			if (!unit.PrecisionSpecified)
			{
				unit.Precision = this.Precision;
			}

			if (!unit.RefPrecisionSpecified)
			{
				unit.RefPrecision = this.RefPrecision;
			}

			if (!unit.SuffixSpecified)
			{
				unit.Suffix = this.Suffix;
			}

			if (!unit.RefUnitNoSpecified)
			{
				unit.RefUnitNo = this.RefUnitNo;
			}

			this.CopyDisplayConditionListTo(unit);
		}

		/// <summary>
		/// Appends a copy of every source condition to the destination's existing list without
		/// matching, so calling this twice adds each condition twice; a null source list leaves the
		/// destination untouched.
		/// </summary>
		private void CopyDisplayConditionListTo(Unit unit)
		{
			if (this.DisplayConditionList == null)
			{
				return;
			}

			var dstList = unit.DisplayConditionList;
			if (dstList == null)
			{
				dstList = new List<DisplayCondition>();
			}

			foreach (var srcDisplayCondition in this.DisplayConditionList)
			{
				var dstDisplayCondition = new DisplayCondition();
				srcDisplayCondition.CopyTo(dstDisplayCondition);
				dstList.Add(dstDisplayCondition);
			}
			unit.DisplayConditionList = dstList;
		}
	}

	public class Units
	{
		[XmlAttribute("init_no")]
		public byte InitNo { get; set; }

		[XmlIgnore()]
		public bool InitNoSpecified { get; set; }

		[XmlElement("unit")]
		public List<Unit> ValueList { get; set; }

		/// <summary>
		/// Merges this list into units. A null target is ignored, and this.ValueList must be
		/// non-null because both branches enumerate it unguarded.
		/// </summary>
		public void CopyTo(Units units)
		{
			if (units == null)
			{
				return;
			}

			if (!units.InitNoSpecified)
			{
				units.InitNo = this.InitNo;
			}

			var dstList = units.ValueList;
			if (dstList == null)
			{
				dstList = new List<Unit>();
			}

			// Empty destination: each new Unit has all flags false, so it takes every value from
			// its source, and the filled list is attached to units.
			if (dstList.Count == 0)
			{
				foreach (var srcUnit in this.ValueList)
				{
					var dstUnit = new Unit();
					srcUnit.CopyTo(dstUnit);
					dstList.Add(dstUnit);
				}
				units.ValueList = dstList;
				return;
			}

			// Non-empty destination: every destination unit gets the values of each source unit
			// with the same No. Sources with no match are not added, destination units with no
			// match stay as they are, and when several sources share a No the last one wins.
			for (int i = 0; i < dstList.Count; i++)
			{
				foreach (var srcUnit in this.ValueList)
				{
					if (dstList[i].No != srcUnit.No)
					{
						continue;
					}
					srcUnit.CopyTo(dstList[i]);
				}
			}
		}

		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.InitNo = 0;
		}
	}
}
