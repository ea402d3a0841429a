/*
 * Holds logging settings: an on flag, a log folder and the time stored per file.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// ロギングの情報を保持する
    /// </summary>
    public class Logging {

        /// <summary>
        /// ロギング設定を取得設定する値を取得・設定します
        /// </summary>
        [XmlAttribute("is_valid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// ログ保存フォルダを取得・設定します
        /// </summary>
        [XmlAttribute("log_folder_path")]
        public String LogFolderPath { get; set; }

        /// <summary>
        /// 1つのファイルに保存する時間を取得設定します
        /// </summary>
        [XmlAttribute("storage_time_per_file")]
        public double StorageTimePerFile { get; set; }

        /// <summary>
        /// XmlSerializer calls this constructor before reading attributes. When the attributes are
        /// absent, logging defaults to off and the folder to the user's documents folder, and
        /// StorageTimePerFile stays 0.
        /// </summary>
        public Logging() {
            IsValid = false;
            LogFolderPath = System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.Personal);
        }
    }
}
