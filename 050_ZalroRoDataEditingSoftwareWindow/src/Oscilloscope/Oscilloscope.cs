/*
 * Models the oscilloscope window settings and, on load, pushes shared list-level settings down
 * into each item that uses them. OscilloscopeReader.LoadSettingsFile first deserializes the file
 * and spreads units and device addresses through the measuring target tree. It then gives every
 * channel and IO channel graph the shared scales, offsets and line colors, and gives the channel
 * itself the measuring targets. Cursors and the trigger threshold receive the line colors. IO
 * channels missing from the file are taken from a second, default file. TimeScales reports the
 * list position of its startup entry.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 共通設定のオシロスコープ全体設定クラスです。
    /// </summary>
    [XmlRoot("oscilloscope")]
    public class Oscilloscope : WindowSettingsBase
    {
        /// <summary>
        /// 測定条件を取得、または設定します。
        /// </summary>
        [XmlElement("measurement_condition")]
        public MeasurementCondition Condition { get; set; }

        /// <summary>
        /// グラフのボーダー設定を取得、または設定します。
        /// </summary>
        [XmlElement("graph_border")]
        public GraphBorder GraphBorder { get; set; }

        /// <summary>
        /// ラインの色設定を取得、または設定します。
        /// </summary>
        [XmlElement("line_colors")]
        public LineColors LineColorList { get; set; }

        /// <summary>
        /// 測定対象設定を取得、または設定します。
        /// </summary>
        [XmlElement("measuring_targets")]
        public MeasuringTargets MeasuringTargetList { get; set; }

        /// <summary>
        /// チャンネル設定を取得、または設定します。
        /// </summary>
        [XmlElement("channels")]
        public Channels ChannelList { get; set; }

        /// <summary>
        /// IO設定を取得、または設定します。
        /// </summary>
        [XmlElement("iochannels")]
        public IOChannels IOChannelList { get; set; }

        /// <summary>
        /// カーソル設定の一覧を取得、または設定します。
        /// </summary>
        [XmlArray("cursors")]
        [XmlArrayItem("cursor")]
        public List<Cursor> CursorList { get; set; }

        /// <summary>
        /// 波形表示用のデータ表示分解能設定を取得、または設定します。
        /// </summary>
        [XmlElement("data_resolutions")]
        public DataResolutions DataResolutionList { get; set; }

        /// <summary>
        /// 計測時間設定を取得、または設定します。
        /// </summary>
        [XmlElement("measurement_times")]
        public MeasuringTimes MeasuringTimeList { get; set; }

        /// <summary>
        /// ロギング設定を取得、または設定します。
        /// </summary>
        [XmlElement("logging")]
        public Logging Logging { get; set; }

        /// <summary>
        /// 時間軸設定を取得、または設定します。
        /// </summary>
        [XmlElement("time_scales")]
        public TimeScales TimeScaleList { get; set; }

        /// <summary>
        /// トリガ設定を取得、または設定します。
        /// </summary>
        [XmlElement("trigger")]
        public Trigger Trigger { get; set; }

        /// <summary>
        /// デバイスの動作状態パターンとラベルのマッピング定義を取得、または設定します。
        /// </summary>
        [XmlElement("device_status")]
        public DeviceStatus DeviceStatus { get; set; }
    }

    /// <summary>
    /// オシロスコープ全体設定の読み込みクラスです。
    /// </summary>
    public class OscilloscopeReader : WindowSettingsReader
    {
        /// <summary>
        /// Loads filePath, and loads defaultPath only when that file has no iochannels element. The
        /// channels, line colors, cursors, trigger and threshold sections are dereferenced without
        /// checks below, so the file must contain them.
        /// </summary>
        public static Oscilloscope LoadSettingsFile(string filePath, string defaultPath)
        {
            var result = LoadSettingsFile<Oscilloscope>(filePath);

            var targetList = result.MeasuringTargetList;
            // Units and device addresses are spread through the target tree first, so targetList
            // is complete by the time it is copied into each channel below.
            CopyUnitAndDeviceAddressTo(targetList);

            var channelList = result.ChannelList;
            var lineColorList = result.LineColorList;
            // For each channel, the shared scale, offset and line color objects are copied into
            // the channel's graph, and the top-level measuring targets are copied into the
            // channel; each copy goes from the shared object into the per-channel one.
            foreach (var channel in channelList.ValueList)
            {
                var graph = channel.Graph;
                channelList.ScaleList.CopyTo(graph.ScaleList);
                channelList.OffsetList.CopyTo(graph.OffsetList);
                lineColorList.CopyTo(graph.LineColorList);
                targetList.CopyTo(channel.MeasuringTargetList);
            }

            // IOチャンネル設定が無い場合はデフォルトパスから読み込む
            if (result.IOChannelList == null)
            {
                // The whole default file is parsed, but only its IOChannelList is kept. If that
                // file lacks iochannels too, the property stays null.
                var defaultResult = LoadSettingsFile<Oscilloscope>(defaultPath);
                result.IOChannelList = defaultResult.IOChannelList;
            }

            var ioChannelList = result.IOChannelList;
            // Covers the case where neither file defines IO channels: the IO step is skipped and
            // the rest of the loading goes on.
            if (ioChannelList != null)
            {
                // IO channels get the same treatment as channels, using their own scale and offset
                // lists but the top-level line colors and targets.
                foreach (var ioChannel in ioChannelList.ValueList)
                {
                    var graph = ioChannel.Graph;
                    ioChannelList.ScaleList.CopyTo(graph.ScaleList);
                    ioChannelList.OffsetList.CopyTo(graph.OffsetList);
                    lineColorList.CopyTo(graph.LineColorList);
                    targetList.CopyTo(ioChannel.MeasuringTargetList);
                }
            }

            // Cursors and, after them, the trigger threshold take only the line colors.
            foreach (var cursor in result.CursorList)
            {
                lineColorList.CopyTo(cursor.LineColorList);
            }

            lineColorList.CopyTo(result.Trigger.Threshold.LineColorList);

            return result;
        }

        /// <summary>
        /// Walks the measuring target tree depth first, and every target takes its parent group's
        /// units and device addresses. A nested group then has its own UnitList and
        /// DeviceAddressList replaced by the parent's objects before the recursion goes into it.
        /// </summary>
        private static void CopyUnitAndDeviceAddressTo(MeasuringTargets targetList)
        {
            foreach (var target in targetList.ValueList)
            {
                targetList.UnitList.CopyTo(target.UnitList);
                targetList.DeviceAddressList.CopyTo(target.DeviceAddressList);

                // ネストする測定対象にも適用する
                var children = target.MeasuringTargetList;
                if (children == null)
                {
                    continue;
                }

                // Assigning the parent's objects instead of copying them discards whatever the
                // nested group declared there. All depths then share one instance, so a change to
                // it appears at every depth.
                children.UnitList = targetList.UnitList;
                children.DeviceAddressList = targetList.DeviceAddressList;
                CopyUnitAndDeviceAddressTo(children);
            }
        }

        private static void CopyUnitData(List<Unit> from, List<Unit> to)
        {
            for (var m = 0; m < to.Count; m++)
            {
                foreach (var unit in from)
                {
                    if (to[m].No == unit.No)
                    {
                        unit.CopyTo(to[m]);
                    }
                }
            }
        }

        private static void CopyDeviceAddressData(List<DeviceAddress> from, List<DeviceAddress> to)
        {
            for (var m = 0; m < to.Count; m++)
            {
                foreach (var deviceAddress in from)
                {
                    if (to[m].No == deviceAddress.No)
                    {
                        deviceAddress.CopyTo(to[m]);
                    }
                }
            }
        }

        private static void CopyScaleData(List<Scale> from, List<Scale> to)
        {
            for (var m = 0; m < to.Count; m++)
            {
                foreach (var unit in from)
                {
                    if (to[m].No == unit.No)
                    {
                        unit.CopyTo(to[m]);
                    }
                }
            }
        }

        private static void CopyOffsetData(List<Offset> from, List<Offset> to)
        {
            for (var m = 0; m < to.Count; m++)
            {
                foreach (var unit in from)
                {
                    if (to[m].No == unit.No)
                    {
                        unit.CopyTo(to[m]);
                    }
                }
            }
        }

        private static void CopyLineColorData(List<LineColor> from, List<LineColor> to)
        {
            for (var m = 0; m < to.Count; m++)
            {
                foreach (var lineColor in from)
                {
                    if (to[m].No == lineColor.No)
                    {
                        lineColor.CopyTo(to[m]);
                    }
                }
            }
        }

        private static void CopyMeasuringTargetData(List<MeasuringTarget> from, List<MeasuringTarget> to)
        {
            for (var m = 0; m < to.Count; m++)
            {
                foreach (var measuringTarget in from)
                {
                    if (to[m].No == measuringTarget.No)
                    {
                        measuringTarget.CopyTo(to[m]);
                        to[m].UnitList.ValueList = new List<Unit>();
                        to[m].DeviceAddressList.ValueList = new List<DeviceAddress>();
                        CopyUnitData(measuringTarget.UnitList.ValueList, to[m].UnitList.ValueList);
                        CopyDeviceAddressData(measuringTarget.DeviceAddressList.ValueList, to[m].DeviceAddressList.ValueList);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 時間軸設定を定義しているクラスです。
    /// </summary>
    public class TimeScale
    {
        /// <summary>
        /// 固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        /// <summary>
        /// 値を取得、または設定します。
        /// </summary>
        [XmlAttribute("value")]
        public double Value { get; set; }

        /// <summary>
        /// 表示captionを取得、または設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }
    }

    /// <summary>
    /// 時間軸設定の一覧クラスです。
    /// </summary>
    public class TimeScales
    {
        /// <summary>
        /// 起動時に使用される設定の固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 時間軸設定の一覧を取得、または設定します。
        /// </summary>
        [XmlElement("time_scale")]
        public List<TimeScale> ValueList { get; set; }

        /// <summary>
        /// Position of the time scale whose No equals InitNo, or -1 when there is no list or no
        /// match. For entries numbered 1 and 3 with InitNo 3, it is 1.
        /// </summary>
        [XmlIgnore]
        public int InitIndex
        {
            get
            {
                if (ValueList == null) { return -1; }

                return ValueList.FindIndex(s => s.No == InitNo);
            }
        }

        /// <summary>
        /// Resets InitNo to 0 before members are read when a serializer that honors OnDeserializing
        /// is used.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            this.InitNo = 0;
        }
    }
}
