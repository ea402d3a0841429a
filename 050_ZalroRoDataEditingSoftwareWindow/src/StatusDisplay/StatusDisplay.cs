/*
 * Root of the status display settings, holding the overall display setting and the top-level
 * groups. CopyToSubGroup pushes each top-level group into its subgroups, and Group.CopyTo carries
 * that on down every nested level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    ///     実データ表示の設定を保持するクラスです。
    /// </summary>
    [XmlRoot("status_display")]
    public class StatusDisplay : WindowSettingsBase
    {
        /// <summary>
        ///     実データ表示の全体設定を取得・設定します。
        /// </summary>
        [XmlElement("display_setting")]
        public DisplaySetting DisplaySetting { get; set; }

        /// <summary>
        ///     実データ表示の行を定義したリストを取得・設定します。
        /// </summary>
        [XmlElement("group")]
        public List<Group> GroupList { get; set; }

        public void CopyToSubGroup()
        {
            if (GroupList == null) return;

            foreach (var group in GroupList)
            {
                var groups = group.SubGroups;
                // Groups without nested groups are skipped.
                groups?.CopyFrom(group);
            }
        }
    }
}
