/*
 * Defines the XML-serializable settings tree for channels, graphs, line colors, device addresses,
 * measuring targets, logging and measurement timing. The types nest: a channel holds a graph and
 * measuring targets, and a measuring target can hold units, device addresses and further measuring
 * targets. Classes with XxxSpecified flags have a CopyTo that writes a source value into the
 * destination only where the destination's flag is false. Collection CopyTo methods deep-copy
 * every item into an empty destination list, and otherwise merge each source item into the
 * destination items with the same No. MeasuringTarget.CopyTo recurses through nested target lists
 * by way of MeasuringTargets.CopyTo.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
	public class Channel
	{
		[XmlAttribute("no")]
		public byte No { get; set; }

		[XmlAttribute("caption")]
		public string Caption { get; set; }

		[XmlAttribute("is_valid")]
		public bool IsValid { get; set; }

		[XmlElement("graph")]
		public Graph Graph { get; set; }

		[XmlElement("measuring_targets")]
		public MeasuringTargets MeasuringTargetList { get; set; }

		/// <summary>
		/// Makes a channel valid by default when a serializer that honours OnDeserializing reads
		/// one with no is_valid attribute.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.IsValid = true;
		}

		public Channel()
		{
		}
	}
	public class Channels
	{
		[XmlAttribute("init_no")]
		public byte InitNo { get; set; }

		[XmlElement("channel")]
		public List<Channel> ValueList { get; set; }

		[XmlElement("scales")]
		public Scales ScaleList { get; set; }

		[XmlElement("offsets")]
		public Offsets OffsetList { get; set; }

		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.InitNo = 0;
		}

		public Channels()
		{
		}
	}
	public class Cursor
	{
		[XmlAttribute("type")]
		public byte Type { get; set; }

		[XmlElement("line_colors")]
		public LineColors LineColorList { get; set; }

		public Cursor()
		{
		}
	}
	public class DataResolution
	{
		[XmlAttribute("no")]
		public byte No { get; set; }

		[XmlAttribute("value")]
		public double Value { get; set; }

		[XmlAttribute("device_value")]
		public int DeviceValue { get; set; }

		[XmlAttribute("caption")]
		public string Caption { get; set; }

		public DataResolution()
		{
		}
	}
	public class DataResolutions
	{
		[XmlAttribute("init_no")]
		public byte InitNo { get; set; }

		[XmlAttribute("init_osc_frequency")]
		public int InitOscFrequency { get; set; }

		[XmlElement("data_resolution")]
		public List<DataResolution> ValueList { get; set; }

		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.InitNo = 0;
		}

		public DataResolutions()
		{
		}
	}
	public class DeviceStatus
	{
		[XmlArray("items")]
		[XmlArrayItem("item", typeof(Item))]
		public List<Item> ItemList { get; set; }

		public DeviceStatus()
		{

		}
	}
	/// <summary>
	/// XmlSerializer sets each XxxSpecified flag to true when the matching attribute is present in
	/// the input, and omits the attribute on write while the flag is false.
	/// </summary>
	public class DeviceAddress
	{
		[XmlAttribute("no")]
		public byte No { get; set; }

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

		[XmlAttribute("min_value")]
		public int MinValue { get; set; }

		[XmlIgnore()]
		public bool MinValueSpecified { get; set; }

		[XmlAttribute("max_value")]
		public int MaxValue { get; set; }

		[XmlIgnore()]
		public bool MaxValueSpecified { get; set; }

		[XmlAttribute("init_value")]
		public int InitValue { get; set; }

		[XmlIgnore()]
		public bool InitValueSpecified { get; set; }

		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.InitValue = 0;
		}

		/// <summary>
		/// Fills only the destination fields whose flags are false, so a freshly constructed
		/// destination receives all six values. The deviceAddress argument must not be null.
		/// </summary>
		public void CopyTo(DeviceAddress deviceAddress)
		{
			if (!deviceAddress.NoSpecified)
			{
				deviceAddress.No = this.No;
			}

			if (!deviceAddress.CaptionSpecified)
			{
				deviceAddress.Caption = this.Caption;
			}

			if (!deviceAddress.InitValueSpecified)
			{
				deviceAddress.InitValue = this.InitValue;
			}

			if (!deviceAddress.MaxValueSpecified)
			{
				deviceAddress.MaxValue = this.MaxValue;
			}

			if (!deviceAddress.MinValueSpecified)
			{
				deviceAddress.MinValue = this.MinValue;
			}

			if (!deviceAddress.TypeSpecified)
			{
				deviceAddress.Type = this.Type;
			}
		}
	}
	public class DeviceAddresses
	{
		[XmlAttribute("init_no")]
		public byte InitNo { get; set; }

		[XmlIgnore()]
		public bool InitNoSpecified { get; set; }

		[XmlElement("device_address")]
		public List<DeviceAddress> ValueList { get; set; }

		/// <summary>
		/// Merges this list into deviceAddresses, matching items by No. A null target is ignored,
		/// and this.ValueList must be non-null because it is enumerated without a check.
		/// </summary>
		public void CopyTo(DeviceAddresses deviceAddresses)
		{
			if (deviceAddresses == null)
			{
				return;
			}

			if (!deviceAddresses.InitNoSpecified)
			{
				deviceAddresses.InitNo = this.InitNo;
			}

			var dstList = deviceAddresses.ValueList;
			if (dstList == null)
			{
				dstList = new List<DeviceAddress>();
			}

			// Empty or missing destination list: every source address is copied into a new
			// DeviceAddress, and the new list is attached to the target.
			if (dstList.Count == 0)
			{
				foreach (var srcDeviceAddress in this.ValueList)
				{
					var dstDeviceAddress = new DeviceAddress();
					srcDeviceAddress.CopyTo(dstDeviceAddress);
					dstList.Add(dstDeviceAddress);
				}
				deviceAddresses.ValueList = dstList;
				return;
			}

			// For example, with source Nos 1 and 2 and destination Nos 2 and 3, only destination 2
			// takes the unspecified values of source 2. Destination 3 is unchanged, and source 1
			// is not added.
			for (int i = 0; i < dstList.Count; i++)
			{
				foreach (var srcDeviceAddress in this.ValueList)
				{
					if (dstList[i].No != srcDeviceAddress.No)
					{
						continue;
					}
					srcDeviceAddress.CopyTo(dstList[i]);
				}
			}
		}

		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.InitNo = 0;
		}
	}
	public class DisplayCondition
	{
		[XmlAttribute("ref_unit_caption")]
		public string RefUnitCaption { get; set; }

		[XmlIgnore()]
		public bool RefUnitCaptionSpecified { get; set; }

		/// <summary>
		/// Copies the caption only when the destination did not read a ref_unit_caption attribute
		/// of its own.
		/// </summary>
		public void CopyTo(DisplayCondition displayCondition)
		{
			if (!displayCondition.RefUnitCaptionSpecified)
			{
				displayCondition.RefUnitCaption = this.RefUnitCaption;
			}
		}
	}
	public class Graph
	{
		[XmlElement("scales")]
		public Scales ScaleList { get; set; }

		[XmlElement("offsets")]
		public Offsets OffsetList { get; set; }

		[XmlElement("line_colors")]
		public LineColors LineColorList { get; set; }

		public Graph()
		{

		}
	}
	public class GraphBorder
	{
		[XmlAttribute("color_r")]
		public byte ColorR { get; set; }

		[XmlAttribute("color_g")]
		public byte ColorG { get; set; }

		[XmlAttribute("color_b")]
		public byte ColorB { get; set; }

		/// <summary>
		/// Default border color components, set before a serializer that honours OnDeserializing
		/// reads the attributes.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.ColorR = 192;
			this.ColorG = 255;
			this.ColorB = 255;
		}

		public GraphBorder()
		{

		}
	}
	public class IOChannels
	{
		[XmlAttribute("init_no")]
		public byte InitNo { get; set; }


		[XmlElement("channel")]
		public List<Channel> ValueList { get; set; }

		[XmlElement("scales")]
		public Scales ScaleList { get; set; }

		[XmlElement("offsets")]
		public Offsets OffsetList { get; set; }

		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.InitNo = 0;
		}

		public IOChannels()
		{
		}
	}
	public class Item
	{
		[XmlAttribute("no")]
		public byte No { get; set; }

		[XmlAttribute("caption")]
		public string Caption { get; set; }

		[XmlElement("status_colors")]
		public StatusColors StatusColorList { get; set; }

		public Item()
		{
		}
	}
	public class LineColor
	{
		[XmlAttribute("no")]
		public byte No { get; set; }

		[XmlIgnore()]
		public bool NoSpecified { get; set; }

		[XmlAttribute("color_r")]
		public byte ColorR { get; set; }

		[XmlIgnore()]
		public bool ColorRSpecified { get; set; }

		[XmlAttribute("color_g")]
		public byte ColorG { get; set; }

		[XmlIgnore()]
		public bool ColorGSpecified { get; set; }

		[XmlAttribute("color_b")]
		public byte ColorB { get; set; }

		[XmlIgnore()]
		public bool ColorBSpecified { get; set; }

		[XmlAttribute("caption")]
		public string Caption { get; set; }

		[XmlIgnore()]
		public bool CaptionSpecified { get; set; }

		/// <summary>
		/// Resets No to 0 before a serializer that honours OnDeserializing fills the color.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			No = 0;
		}

		/// <summary>
		/// For example, a destination read with only color_r="10" keeps red 10 and takes No,
		/// caption, green and blue from this color. The lineColor argument must not be null.
		/// </summary>
		public void CopyTo(LineColor lineColor)
		{
			if (!lineColor.NoSpecified)
			{
				lineColor.No = this.No;
			}

			if (!lineColor.CaptionSpecified)
			{
				lineColor.Caption = this.Caption;
			}

			if (!lineColor.ColorRSpecified)
			{
				lineColor.ColorR = this.ColorR;
			}

			if (!lineColor.ColorGSpecified)
			{
				lineColor.ColorG = this.ColorG;
			}

			if (!lineColor.ColorBSpecified)
			{
				lineColor.ColorB = this.ColorB;
			}
		}
	}
	public class LineColors
	{
		[XmlAttribute("init_no")]
		public byte InitNo { get; set; }

		[XmlIgnore()]
		public bool InitNoSpecified { get; set; }

		[XmlElement("line_color")]
		public List<LineColor> ValueList { get; set; }

		/// <summary>
		/// Merges this list into lineColors by No, in the same way as the other list CopyTo
		/// methods. A null target is ignored, and this.ValueList must be non-null.
		/// </summary>
		public void CopyTo(LineColors lineColors)
		{
			if (lineColors == null)
			{
				return;
			}

			if (!lineColors.InitNoSpecified)
			{
				lineColors.InitNo = this.InitNo;
			}

			var dstList = lineColors.ValueList;
			if (dstList == null)
			{
				dstList = new List<LineColor>();
			}

			// New LineColor instances have every flag false, so each one becomes a full copy of
			// its source color.
			if (dstList.Count == 0)
			{
				foreach (var srcLineColor in this.ValueList)
				{
					var dstLineColor = new LineColor();
					srcLineColor.CopyTo(dstLineColor);
					dstList.Add(dstLineColor);
				}
				lineColors.ValueList = dstList;
				return;
			}

			// Only destination colors whose No matches a source color change; if two sources share
			// a No, the later one overwrites whatever fields the earlier one filled.
			for (int i = 0; i < dstList.Count; i++)
			{
				foreach (var srcLineColor in this.ValueList)
				{
					if (dstList[i].No != srcLineColor.No)
					{
						continue;
					}
					srcLineColor.CopyTo(dstList[i]);
				}
			}
		}

		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this.InitNo = 0;
		}
	}
	public class Logging
	{
		[XmlAttribute("is_valid")]
		public bool IsValid { get; set; }

		[XmlAttribute("log_folder_path")]
		public string LogFolderPath { get; set; }

		[XmlAttribute("storage_time_per_file")]
		public double StorageTimePerFile { get; set; }

		/// <summary>
		/// XmlSerializer calls this parameterless constructor, so logging stays off and the folder
		/// stays the user's personal folder unless the XML supplies is_valid or log_folder_path.
		/// </summary>
		public Logging()
		{
			this.IsValid = false;
			this.LogFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}
	}
	public class MeasurementCondition
	{
		[XmlAttribute("quiet_interval")]
		public int QuietInterval { get; set; }

		[XmlAttribute("rush_interval")]
		public int RushInterval { get; set; }

		[XmlAttribute("wait_interval_coefficient")]
		public double WaitIntervalCoefficient { get; set; }

		[XmlAttribute("empty_interval")]
		public int EmptyInterval { get; set; }

		[XmlAttribute("max_storage_time")]
		public double MaxStorageTime { get; set; }

		[XmlAttribute("draw_timer_interval")]
		public int DrawTimerInterval { get; set; }

		public MeasurementCondition()
		{

		}
	}
	public class MeasuringTarget
	{
		[XmlAttribute("no")]
		public int No { get; set; }

		[XmlIgnore()]
		public bool NoSpecified { get; set; }

		[XmlAttribute("group_no")]
		public int GroupNo { get; set; }

		[XmlIgnore()]
		public bool GroupNoSpecified { get; set; }

		[XmlAttribute("device_address")]
		public string DeviceAddress { get; set; }

		[XmlIgnore()]
		public bool DeviceAddressSpecified { get; set; }

		[XmlAttribute("is_word_access")]
		public bool IsWordAccess { get; set; }

		[XmlIgnore()]
		public bool IsWordAccessSpecified { get; set; }

		[XmlAttribute("min_value")]
		public int MinValue { get; set; }

		[XmlIgnore()]
		public bool MinValueSpecified { get; set; }


		[XmlAttribute("max_value")]
		public int MaxValue { get; set; }

		[XmlIgnore()]
		public bool MaxValueSpecified { get; set; }

		[XmlAttribute("init_value")]
		public int InitValue { get; set; }

		[XmlIgnore()]
		public bool InitValueSpecified { get; set; }

		[XmlAttribute("caption")]
		public string Caption { get; set; }

		[XmlIgnore()]
		public bool CaptionSpecified { get; set; }

		[XmlAttribute("type")]
		public byte Type { get; set; }

		[XmlIgnore()]
		public bool TypeSpecified { get; set; }

		[XmlAttribute("is_valid")]
		public bool IsValid { get; set; }

		[XmlIgnore()]
		public bool IsValidSpecified { get; set; }

		[XmlAttribute("is_inversion")]
		public bool IsInversion { get; set; }

		[XmlIgnore()]
		public bool IsInversionSpecified { get; set; }

		[XmlAttribute("can_calculate_load_factor")]
		public bool CanCalculateLoadFactor { get; set; }

		[XmlIgnore()]
		public bool CanCalculateLoadFactorSpecified { get; set; }

		[XmlElement("support_flag")]
		public SupportFlag SupportFlag { get; set; }

		[XmlElement("units")]
		public Units UnitList { get; set; }

		[XmlElement("device_addresses")]
		public DeviceAddresses DeviceAddressList { get; set; }

		[XmlElement("measuring_targets")]
		public MeasuringTargets MeasuringTargetList { get; set; }

		/// <summary>
		/// These defaults stay when the XML omits the attributes. A copy into a new instance
		/// replaces them, because all of its flags start false.
		/// </summary>
		public MeasuringTarget()
		{
			InitValue = 1;
			MaxValue = 100;

			IsValid = true;
			IsInversion = false;
			IsWordAccess = false;
		}

		/// <summary>
		/// Copies every scalar value whose destination flag is false, then merges the nested parts.
		/// The measuringTarget argument must not be null.
		/// </summary>
		public void CopyTo(MeasuringTarget measuringTarget)
		{
			if (!measuringTarget.NoSpecified)
			{
				measuringTarget.No = this.No;
			}

			if (!measuringTarget.CaptionSpecified)
			{
				measuringTarget.Caption = this.Caption;
			}

			if (!measuringTarget.DeviceAddressSpecified)
			{
				measuringTarget.DeviceAddress = this.DeviceAddress;
			}

			if (!measuringTarget.IsWordAccessSpecified)
			{
				measuringTarget.IsWordAccess = this.IsWordAccess;
			}

			if (!measuringTarget.GroupNoSpecified)
			{
				measuringTarget.GroupNo = this.GroupNo;
			}

			if (!measuringTarget.InitValueSpecified)
			{
				measuringTarget.InitValue = this.InitValue;
			}

			if (!measuringTarget.IsInversionSpecified)
			{
				measuringTarget.IsInversion = this.IsInversion;
			}

			if (!measuringTarget.CanCalculateLoadFactorSpecified)
			{
				measuringTarget.CanCalculateLoadFactor = this.CanCalculateLoadFactor;
			}

			if (!measuringTarget.IsValidSpecified)
			{
				measuringTarget.IsValid = this.IsValid;
			}

			if (!measuringTarget.MaxValueSpecified)
			{
				measuringTarget.MaxValue = this.MaxValue;
			}

			if (!measuringTarget.MinValueSpecified)
			{
				measuringTarget.MinValue = this.MinValue;
			}

			if (!measuringTarget.TypeSpecified)
			{
				measuringTarget.Type = this.Type;
			}

			// Each nested copy is skipped when this target lacks that part. When the destination
			// lacks it, an empty part is created, filled and attached.
			this.CopySupportFlagTo(measuringTarget);
			this.CopyUnitsTo(measuringTarget);
			this.CopyDeviceAddressesTo(measuringTarget);
			this.CopyMeasuringTargetListTo(measuringTarget);
		}

		private void CopySupportFlagTo(MeasuringTarget measuringTarget)
		{
			if (this.SupportFlag == null)
			{
				return;
			}

			var dst = measuringTarget.SupportFlag;
			if (dst == null)
			{
				dst = new SupportFlag();
			}
			this.SupportFlag.CopyTo(dst);
			measuringTarget.SupportFlag = dst;
		}

		private void CopyUnitsTo(MeasuringTarget measuringTarget)
		{
			if (this.UnitList == null)
			{
				return;
			}

			var dst = measuringTarget.UnitList;
			if (dst == null)
			{
				dst = new Units();
			}
			this.UnitList.CopyTo(dst);
			measuringTarget.UnitList = dst;
		}

		private void CopyDeviceAddressesTo(MeasuringTarget measuringTarget)
		{
			if (this.DeviceAddressList == null)
			{
				return;
			}

			var dst = measuringTarget.DeviceAddressList;
			if (dst == null)
			{
				dst = new DeviceAddresses();
			}
			this.DeviceAddressList.CopyTo(dst);
			measuringTarget.DeviceAddressList = dst;
		}

		/// <summary>
		/// Recurses through MeasuringTargets.CopyTo, which copies nested targets with
		/// MeasuringTarget.CopyTo, so the depth of the recursion matches the depth of the nested
		/// measuring_targets elements.
		/// </summary>
		private void CopyMeasuringTargetListTo(MeasuringTarget measuringTarget)
		{
			if (this.MeasuringTargetList == null)
			{
				return;
			}

			var dst = measuringTarget.MeasuringTargetList;
			if (dst == null)
			{
				dst = new MeasuringTargets();
			}
			this.MeasuringTargetList.CopyTo(dst);
			measuringTarget.MeasuringTargetList = dst;
		}
	}
	public class MeasuringTargets
	{
		[XmlAttribute("init_no")]
		public int InitNo { get; set; }

		[XmlIgnore()]
		public bool InitNoSpecified { get; set; }

		[XmlElement("measuring_target")]
		public List<MeasuringTarget> ValueList { get; set; }

		[XmlElement("units")]
		public Units UnitList { get; set; }

		[XmlElement("device_addresses")]
		public DeviceAddresses DeviceAddressList { get; set; }

		/// <summary>
		/// Copies InitNo if unspecified, then units, device addresses and finally the targets
		/// themselves. A null destination is ignored.
		/// </summary>
		public void CopyTo(MeasuringTargets measuringTargets)
		{
			if (measuringTargets == null)
			{
				return;
			}

			if (!measuringTargets.InitNoSpecified)
			{
				measuringTargets.InitNo = this.InitNo;
			}

			CopyUnitsTo(measuringTargets);
			CopyDeviceAddressesTo(measuringTargets);
			CopyTargetListTo(measuringTargets);
		}

		/// <summary>
		/// this.ValueList must be non-null, because both branches enumerate it unguarded.
		/// </summary>
		private void CopyTargetListTo(MeasuringTargets measuringTargets)
		{
			var dstList = measuringTargets.ValueList;
			if (dstList == null)
			{
				dstList = new List<MeasuringTarget>();
			}

			// Empty destination: each source target is deep-copied into a new MeasuringTarget,
			// including its nested units, addresses and sub-targets.
			if (dstList.Count == 0)
			{
				foreach (var srcMeasuringTarget in this.ValueList)
				{
					var dstMeasuringTarget = new MeasuringTarget();
					srcMeasuringTarget.CopyTo(dstMeasuringTarget);
					dstList.Add(dstMeasuringTarget);
				}
				measuringTargets.ValueList = dstList;
				return;
			}

			// Destination targets are matched by No; source targets without a match are not added,
			// and unmatched destination targets keep their own values.
			for (int i = 0; i < dstList.Count; i++)
			{
				foreach (var srcMeasuringTarget in this.ValueList)
				{
					if (dstList[i].No != srcMeasuringTarget.No)
					{
						continue;
					}
					srcMeasuringTarget.CopyTo(dstList[i]);
				}
			}
			measuringTargets.ValueList = dstList;
		}

		/// <summary>
		/// Units are merged only when this list has them; a missing destination Units is created,
		/// so an empty one takes a full copy of the source units.
		/// </summary>
		private void CopyUnitsTo(MeasuringTargets measuringTargets)
		{
			if (this.UnitList == null)
			{
				return;
			}

			var dstList = measuringTargets.UnitList;
			if (dstList == null)
			{
				dstList = new Units();
			}

			this.UnitList.CopyTo(dstList);
			measuringTargets.UnitList = dstList;
		}

		private void CopyDeviceAddressesTo(MeasuringTargets measuringTargets)
		{
			if (this.DeviceAddressList == null)
			{
				return;
			}

			var dstList = measuringTargets.DeviceAddressList;
			if (dstList == null)
			{
				dstList = new DeviceAddresses();
			}

			this.DeviceAddressList.CopyTo(dstList);
			measuringTargets.DeviceAddressList = dstList;
		}
	}
	public class MeasuringTime
	{
		[XmlAttribute("no")]
		public byte No { get; set; }

		[XmlAttribute("value")]
		public double Value { get; set; }

		[XmlAttribute("caption")]
		public string Caption { get; set; }

		public MeasuringTime()
		{
		}
	}
}
