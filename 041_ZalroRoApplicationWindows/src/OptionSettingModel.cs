/*
 * Holds the option that turns the absolute-data-loss check on or off for waveform and oscilloscope
 * graphs. The option is shown as two opposite bindable flags, ValidCheck and InvalidCheck. It is
 * mirrored into GlobalVariableSet as an int, 1 or 0, under AbsDataIsValid. LoadAppconfig reads the
 * AbsDataCheckValid entry from the application settings and sets both the flags and the global.
 * SetAbsDataCheckIsValid pushes the current ValidCheck to the global, and SaveAppconfig writes it
 * back to the settings. The overridden resource members give ModelBase the GUI and VIS file types
 * and the function category for this screen.
 */
using ZalroRo.Application.Data;
using ZalroRo.Common.Config;
using System.Linq.Expressions;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// オプション設定データ
    /// </summary>
    public class OptionSettingModel : ModelBase
    {
        /// <summary>インスタンス</summary>
        private static OptionSettingModel instance_;

        /// <summary>システム情報ファイル名</summary>
        private string visibilityFilePath;

        /// <summary>データ検証設定</summary>
        private bool validCheck;
        /// <summary>
        /// The constructor and LoadAppconfig keep this flag as the opposite of validCheck; the
        /// setters themselves don't enforce that.
        /// </summary>
        private bool invalidCheck;

        /// <summary>
        /// インスタンスの取得及び生成
        /// </summary>
        /// <returns>OptionSettingModelのインスタンス</returns>
        public OptionSettingModel Instance
        {
            // An instance property that reads and writes a static field, so a set replaces the
            // object every later get returns.
            get
            {
                // The lazily created instance is held in a static field, so every model shares it.
                if (instance_ == null)
                {
                    instance_ = new OptionSettingModel();
                }

                return instance_;
            }

            set
            {
                instance_ = value;
            }
        }

        /// <summary>
        /// システム情報ファイル名を取得します
        /// </summary>
        public string VisibilityFilePath
        {
            get { return visibilityFilePath; }
            set
            {
                visibilityFilePath = value;
                RaisePropertyChanged(() => this.VisibilityFilePath);
            }
        }

        /// <summary>
        /// データ検証設定
        /// </summary>
        public bool ValidCheck
        {
            get { return validCheck; }
            set
            {
                validCheck = value;
                RaisePropertyChanged(() => this.ValidCheck);
            }
        }

        /// <summary>
        /// データ検証設定
        /// </summary>
        public bool InvalidCheck
        {
            get { return invalidCheck; }
            set
            {
                invalidCheck = value;
                RaisePropertyChanged(() => this.InvalidCheck);
            }
        }

        /// <summary>グローバル変数</summary>
        private GlobalVariableSet global = GlobalVariableSet.Instance;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OptionSettingModel()
        {
            // By default the check is on.
            this.validCheck = true;
            this.invalidCheck = false;
        }

        /// <summary>
        /// GUI仮想パスを取得
        /// </summary>
        /// <returns>ファイルパス</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_OptionSetting;
        }

        /// <summary>
        /// VIS仮想パスを取得
        /// </summary>
        /// <returns>ファイルパス</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_OptionSetting;
        }

        /// <summary>
        /// 機能区分を取得
        /// </summary>
        /// <returns>機能区分</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// GUI仮想パス、VIS仮想パスの取得
        /// </summary>
        public void GetVisibilityFilePath()
        {
            // システム情報ファイル名を取得する。
            VisibilityFilePath = this.getVisibilityFile().ToString();
        }

        /// <summary>
        /// 波形表示若しくはオシロ解析グラフの絶対データ欠損チェックに関する設定値セット
        /// </summary>
        public void SetAbsDataCheckIsValid()
        {
            // Only ValidCheck is read: true maps to 1, false to 0. InvalidCheck plays no part.
            int value = 0;
            if (this.ValidCheck == true)
            {
                value = 1;
            }
            else
            {
                value = 0;
            }

            // An int is stored because GetAbsDataCheckIsValid unboxes the value with an (int)
            // cast.
            global.SetValue(GlobalVariableSet.GlobalKeys.AbsDataIsValid, value);
        }

        /// <summary>
        /// 波形表示若しくはオシロ解析グラフの絶対データ欠損チェックに関する設定値取得
        /// </summary>
        /// <returns>データ検証が有効：True/無効：False></returns>
        public bool GetAbsDataCheckIsValid()
        {
            // The unboxing cast throws if the key holds anything but a boxed int.
            int value = (int)global.GetValue(GlobalVariableSet.GlobalKeys.AbsDataIsValid);

            // Only exactly 1 means valid; 0 or any other int gives false.
            if (value == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// アプリケーション設定ファイルの読み込み処理
        /// </summary>
        public void LoadAppconfig()
        {
            string validCheckString = "";
            // When the entry is missing, the string stays empty, which TryParse rejects.
            if (Settings.ContainsName("AbsDataCheckValid"))
            {
                validCheckString = (string)Settings.GetValue("AbsDataCheckValid");
            }

            bool validCheck = false;
            // bool.TryParse accepts "True" or "false" in any letter case. If parsing fails, both
            // flags keep their current values and only the global is set to 1.
            if (bool.TryParse(validCheckString, out validCheck))
            {
                // データ検証の設定値
                if (validCheck == true)
                {
                    // The chosen flag is set to true and the other one to false.
                    this.ValidCheck = true;
                    this.InvalidCheck = false;
                    global.SetValue(GlobalVariableSet.GlobalKeys.AbsDataIsValid, 1);
                }
                else
                {
                    this.ValidCheck = false;
                    this.InvalidCheck = true;
                    global.SetValue(GlobalVariableSet.GlobalKeys.AbsDataIsValid, 0);
                }
            }
            else
            {
                // 検証なしのAppconfig読み込み時のデフォルトは、データ検証ありにする
                global.SetValue(GlobalVariableSet.GlobalKeys.AbsDataIsValid, 1);
            }
        }

        /// <summary>
        /// アプリケーション設定ファイルの書き込み処理
        /// </summary>
        public void SaveAppconfig()
        {
            // The value is written only if the entry already exists; no new entry is created.
            // ToString gives "True" or "False", which LoadAppconfig can parse back.
            if (Settings.ContainsName("AbsDataCheckValid"))
            {
                Settings.SetValue("AbsDataCheckValid", this.ValidCheck.ToString());
            }
            // Save is called even when the entry was absent and nothing changed.
            Settings.Save();
        }
    }
}
