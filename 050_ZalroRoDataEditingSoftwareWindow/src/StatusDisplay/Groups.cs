using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    ///     実データ表示するdeviceアドレスなどの情報を個別に保持するクラスです。
    /// </summary>
    public class Groups
    {
        /// <summary>
        ///     情報を取得、または設定するグループのリストを取得します。
        /// </summary>
        [XmlElement("group")]
        public List<Group> GroupList { get; set; }
        /// <summary>
        ///     初期表示グループの番号を取得・設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public int InitNo { get; set; }

        /// <summary>
        ///     指定された値の設定内容を、このインスタンスにコピーします。
        /// </summary>
        /// <param name="src">コピー元とする Group クラスのインスタンス</param>
        public void CopyFrom(Group src)
        {
            // Pushes the parent group's defaults into every subgroup, which then pushes them on to
            // its own subgroups. GroupList must not be null here.
            foreach (var dst in GroupList) src.CopyTo(dst);
        }
    }
}
