using System.Collections.Generic;
using System.Xml.Linq;

namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// Manage Tableテーブルクラスです。
    /// </summary>
    public class ManageTable
    {
        /// <summary>
        /// バージョン情報取得、設定を行います。
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// アップデートバージョン情報取得、設定を行います。
        /// </summary>
        public List<string> UseVersions { get; set;}

        /// <summary>
        /// アクション情報取得、設定を行います。
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// XML:Element情報取得、設定を行います。
        /// </summary>
        public XElement Element { get; set; }

        /// <summary>
        /// パス情報取得、設定を行います。
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public ManageTable()
        {
            // Version, Action, Element and Path stay null until a caller sets them.
            Version = null;
            // UseVersions starts as an empty list, so callers can add to it without a null check.
            UseVersions = new List<string>();
            Action = null;
            Element = null;
            Path = null;
        }
    }
}
