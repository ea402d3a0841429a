/*
 * Holds the view state for the select menu: a group box header text and a visibility file path,
 * each raising a property-change notification when set. One shared instance is reached through
 * Instance. The overrides tell the base ModelBase which file types and function this model uses.
 * SetGroupBoxHeader picks a localized header string according to the start mode.
 */
using System.Linq.Expressions;
using ZalroRo.Resource;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Windows
{
    public class SelectMenuModel : ModelBase
    {
        private string selectMenuGroupBoxHeaderString;

        public string SelectMenuGroupBoxHeaderString
        {
            get { return selectMenuGroupBoxHeaderString; }
            set
            {
                selectMenuGroupBoxHeaderString = value;
                RaisePropertyChanged(() => SelectMenuGroupBoxHeaderString);
            }
        }

        /// <summary>
        /// Created when the type loads. The setter lets callers swap it, and code that kept the
        /// earlier reference keeps the old object.
        /// </summary>
        private static SelectMenuModel instance_ = new SelectMenuModel();
        public static SelectMenuModel Instance
        {
            get { return instance_; }
            set { instance_ = value; }
        }

        private string visibilityFilePath = null;
        public string VisibilityFilePath
        {
            get { return visibilityFilePath; }
            set { visibilityFilePath = value; RaisePropertyChanged(()=>VisibilityFilePath); }
        }

        public enum START_MODE
        {
          PARAMETER_EDIT_MODE = 0,
          PROGRAM_EDIT_MODE = 1,
          INDIRECT_EDIT_MODE = 2,
        }

        /// <summary>
        /// Reports no specific GUI file type; only the VIS type below is specific to the select
        /// menu.
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.Unknown;
        }

        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_SelectMenu;
        }
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// Forwards to the base class check so callers can reach it through this type.
        /// </summary>
        public bool CheckVisibilityAndLanguageFile()
        {
            return base.CheckVisibilityAndLanguageFile();
        }

        public void GetVisibilityFilePath()
        {
            // Assigning through the property rather than the field raises the change notification
            // for bound views.
            VisibilityFilePath = getVisibilityFile().ToString();
        }

        public void SetGroupBoxHeader(START_MODE mode)
        {
            switch(mode)
            {
                case START_MODE.PARAMETER_EDIT_MODE:
                    SelectMenuGroupBoxHeaderString = LanguageXmlSettings.getValue("selectMenuParameterGroupBoxHeader");
                    break;
                case START_MODE.PROGRAM_EDIT_MODE:
                    SelectMenuGroupBoxHeaderString = LanguageXmlSettings.getValue("selectMenuProgramGroupBoxHeader");
                    break;
                case START_MODE.INDIRECT_EDIT_MODE:
                    SelectMenuGroupBoxHeaderString = LanguageXmlSettings.getValue("selectMenuIndirectGroupBoxHeader");
                    break;
                // Any other mode value leaves the current header unchanged.
                default:
                    break;
            }
        } 

    }
}
