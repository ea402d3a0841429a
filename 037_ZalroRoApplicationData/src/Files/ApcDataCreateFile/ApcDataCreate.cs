/*
 * Root of the apc_data_create XML configuration, holding one Renishaw and one Tau disc spreadsheet
 * layout. CreateInitialData fills both with their defaults, and FileOperation.Save writes those
 * defaults for a new file.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ApcDataCreateFile
{
    [XmlRoot("apc_data_create")]
    public class ApcDataCreate : ConfigDataBase
    {
        [XmlElement("xls_renishaw")]
        public XlsRenishaw XlsRenishawSetting { get; set; }

        [XmlElement("xls_tau_disc")]
        public XlsTauDisc XlsTauDisc { get; set; }

        public ApcDataCreate() { }

        public override void CreateInitialData()
        {
            CreateInitialXlsRenishawSetting();
            CreateInitialXlsTauDisc();
        }


        private void CreateInitialXlsRenishawSetting()
        {
            // Each nested layout is created and then fills its own defaults, so neither property
            // stays null after initialisation.
            XlsRenishawSetting = new XlsRenishaw();
            XlsRenishawSetting.CreateInitialData();
        }

        private void CreateInitialXlsTauDisc()
        {
            XlsTauDisc = new XlsTauDisc();
            XlsTauDisc.CreateInitialData();
        }
    }
}
