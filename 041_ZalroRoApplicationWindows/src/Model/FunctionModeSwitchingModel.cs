/*
 * Keeps the visibility file path for the function mode switching screen in one shared instance.
 * The three overrides give ModelBase the GUI and VIS file types and the function scope.
 * SetVisibilityFilePath stores the string form of getVisibilityFile() and notifies bindings.
 */
using ZalroRo.Common.Windows;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Windows.Model
{
    /// <summary>
    /// FunctionModeSwitchingModel（機種機能切替モデル）を表します。
    /// </summary>
    public class FunctionModeSwitchingModel : ModelBase
    {
        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static FunctionModeSwitchingModel Instance
        {
            get { return instance_; }
        }

        /// <summary>
        /// Created during static initialization; the private constructor makes this the only
        /// instance.
        /// </summary>
        private static FunctionModeSwitchingModel instance_ = new FunctionModeSwitchingModel();

        private string visibilityFilePath_ = string.Empty;

        /// <summary>
        /// 可視性ファイルパス
        /// </summary>
        public string VisibilityFilePath
        { 
            get
            {
                return this.visibilityFilePath_;
            }
            private set
            {
                this.visibilityFilePath_ = value;
                // Raised on every assignment, even when the new path equals the old one.
                this.RaisePropertyChanged(() => this.VisibilityFilePath);
            }
        }

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        private FunctionModeSwitchingModel()
        {
        }

        /// <summary>ファイル種別を取得します。</summary>
        /// <returns></returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_FunctionalModeSwitching;
        }

        /// <summary>ファイル種別を取得します。</summary>
        /// <returns></returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_FunctionalModeSwitching;
        }

        /// <summary>
        /// 機能を取得します。
        /// </summary>
        /// <returns></returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// 可視性ファイルパスを設定します。
        /// </summary>
        public void SetVisibilityFilePath()
        {
            // VisibilityFilePath stays an empty string until this is called, because its setter is
            // private.
            this.VisibilityFilePath = this.getVisibilityFile().ToString();
        }
    }
}
