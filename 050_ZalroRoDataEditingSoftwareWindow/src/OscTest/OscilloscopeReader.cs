/*
 * Loads the oscilloscope settings file and spreads the shared sections into the parts that use
 * them. Shared units and device addresses are first pushed down the measuring target tree. Then
 * each channel receives the channel-level scales and offsets, the global line colors and the
 * measuring targets. The line colors also go to each cursor and to the trigger threshold. Every
 * merge keeps values that the receiving part specified itself.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// ウィンドウ設定ファイルを読み込みの読み取りを行う
    /// </summary>
    public class OscilloscopeReader : WindowSettingsReader {
        /// <summary>
        /// 共通の情報を各部分にコピーしたオシロスコープ情報クラスを返却
        /// </summary>
        /// <param name="filePath">設定ファイルのパス</param>
        /// <returns>オシロスコープ情報クラス</returns>
        public static Oscilloscope LoadSettingsFile(string filePath) {
            // The generic loader returns the Oscilloscope. The code below dereferences its
            // channels, measuring targets, line colors, cursors and trigger threshold without null
            // checks, so the file must provide them.
            var oscilloscope = LoadSettingsFile<Oscilloscope>(filePath);
            var targetList = oscilloscope.MeasuringTargetList;
            // This must run before the channel loop, so that targets copied into channels already
            // carry units and device addresses.
            CopyUnitAndDeviceAddressTo(targetList);
            var channelList = oscilloscope.ChannelList;
            var colorList = oscilloscope.LineColorList;
            foreach (var channel in channelList.ValueList) {
                var graph = channel.Graph;
                // A graph whose scales, offsets or line colors section is null is left unchanged
                // by these calls, since each CopyTo returns on a null target.
                channelList.ScaleList.CopyTo(graph.ScaleList);
                channelList.OffsetList.CopyTo(graph.OffsetList);
                colorList.CopyTo(graph.LineColorList);
                targetList.CopyTo(channel.MeasuringTargetList);
            }
            foreach (var cursor in oscilloscope.CursorList) {
                colorList.CopyTo(cursor.LineColorList);
            }
            colorList.CopyTo(oscilloscope.Trigger.Threshold.LineColorList);

            return oscilloscope;
        }

        /// <summary>
        /// For each target, merges the list's shared units and device addresses into the target's
        /// own. It then makes any child list share the same Units and DeviceAddresses objects and
        /// recurses, so every depth receives the top-level shared data.
        /// </summary>
        private static void CopyUnitAndDeviceAddressTo(MeasuringTargets targetList) {
            foreach (var value in targetList.ValueList) {
                targetList.UnitList.CopyTo(value.UnitList);
                targetList.DeviceAddressList.CopyTo(value.DeviceAddressList);
                var children = value.MeasuringTargetList;
                if (children != null) {
                    // These assignments replace the child list's units and device addresses with
                    // references to the parent's objects.
                    children.UnitList = targetList.UnitList;
                    children.DeviceAddressList = targetList.DeviceAddressList;
                    CopyUnitAndDeviceAddressTo(children);
                }
            }
        }

        /// <summary>
        /// Merges each entry of to from every entry of from with the same No; entries present only
        /// in from are not added. The helpers below follow the same rule for their own types.
        /// </summary>
        private static void CopyUnitData(List<Unit> from, List<Unit> to) {
            for (var i = 0; i < to.Count; i++) {
                foreach (var f in from) {
                    if (to[i].No == f.No) {
                        f.CopyTo(to[i]);
                    }
                }
            }
        }

        private static void CopyDeviceAddressData(List<DeviceAddress> from, List<DeviceAddress> to) {
            for (var i = 0; i < to.Count; i++) {
                foreach (var f in from) {
                    if (to[i].No == f.No) {
                        f.CopyTo(to[i]);
                    }
                }
            }
        }

        private static void CopyScaleData(List<Scale> from, List<Scale> to) {
            for (var i = 0; i < to.Count; i++) {
                foreach (var f in from) {
                    if (to[i].No == f.No) {
                        f.CopyTo(to[i]);
                    }
                }
            }
        }

        private static void CopyOffsetData(List<Offset> from, List<Offset> to) {
            for (var i = 0; i < to.Count; i++) {
                foreach (var f in from) {
                    if (to[i].No == f.No) {
                        f.CopyTo(to[i]);
                    }
                }
            }
        }

        private static void CopyLineColorData(List<LineColor> from, List<LineColor> to) {
            for (var i = 0; i < to.Count; i++) {
                foreach (var f in from) {
                    if (to[i].No == f.No) {
                        f.CopyTo(to[i]);
                    }
                }
            }
        }

        private static void CopyMeasuringTargetData(List<MeasuringTarget> from, List<MeasuringTarget> to) {
            for (var i = 0; i < to.Count; i++) {
                foreach (var f in from) {
                    if (to[i].No == f.No) {
                        f.CopyTo(to[i]);
                        to[i].UnitList.ValueList = new List<Unit>();
                        to[i].DeviceAddressList.ValueList = new List<DeviceAddress>();
                        CopyUnitData(f.UnitList.ValueList, to[i].UnitList.ValueList);
                        CopyDeviceAddressData(f.DeviceAddressList.ValueList, to[i].DeviceAddressList.ValueList);
                    }
                }
            }
        }

    }
}
