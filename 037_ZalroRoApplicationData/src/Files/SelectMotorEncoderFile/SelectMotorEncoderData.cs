/*
 * Root of a window_info XML file listing the selectable motors and encoders. CreateInitialData
 * builds three of each, numbered 1 to 3. Each motor gets an image and each encoder a kind, and
 * every entry gets a button with caption and tooltip strings. Neither list sets InitSelectNo or
 * InitSelectNoSpecified, so a saved default file has no init_select_no attribute.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.SelectMotorEncoderFile
{
    [XmlRoot("window_info")]
    public class SelectMotorEncoderData : ConfigDataBase
    {
        [XmlElement("motors")]
        public MotorList Motors { get; set; }

        [XmlElement("encoders")]
        public EncoderList Encoders { get; set; }

        public SelectMotorEncoderData() { }

        public override void CreateInitialData()
        {
            CreateInitialMotors();
            CreateInitialEncoders();
        }

        private void CreateInitialMotors()
        {
            Motors = new MotorList();

            // Entries are collected in a local list and attached to Motors at the end, so the XML
            // lists them in the order 1, 2, 3.
            List<Motor> datalist = new List<Motor>();

            Motor motorData = new Motor();
            motorData.No = 1;
            // Each motor gets its own image file: the rotary motor, the disc and the linear motor
            // use different jpg names.
            motorData.Image = new Image("SM_NA80.jpg");
            motorData.Button = new Button("_@_selectMotorEncoderRotaryTypeMotor", "_@_selectMotorEncoderRotaryTooltip");
            datalist.Add(motorData);

            Motor discData = new Motor();
            discData.No = 2;
            discData.Image = new Image("DISC_ND_ND-C.jpg");
            discData.Button = new Button("_@_selectMotorEncoderDISC", "_@_selectMotorEncoderDiscTooltip");
            datalist.Add(discData);

            Motor linearData = new Motor();
            linearData.No = 3;
            linearData.Image = new Image("LINEAR_NLD-AM.jpg");
            linearData.Button = new Button("_@_selectMotorEncoderLinear", "_@_selectMotorEncoderLinearTooltip");
            datalist.Add(linearData);

            Motors.DataList = datalist;
        }

        private void CreateInitialEncoders()
        {
            // Encoders follow the same pattern with pulse, serial INC and serial ABS entries
            // numbered 1 to 3.
            Encoders = new EncoderList();

            List<Encoder> datalist = new List<Encoder>();

            Encoder pulseEncoder = new Encoder();
            pulseEncoder.No = 1;
            // The EncoderKind member is cast to byte because Encoder.Kind, and so the kind
            // attribute, is a byte.
            pulseEncoder.Kind = (byte)EncoderKind.PulseEncoder;
            pulseEncoder.Button = new Button("_@_selectMotorEncoderPulseEncoder", "_@_selectMotorEncoderPulseEncoderTooltip");
            datalist.Add(pulseEncoder);

            Encoder serialEncoder = new Encoder();
            serialEncoder.No = 2;
            serialEncoder.Kind = (byte)EncoderKind.SerialINCEncoder;
            serialEncoder.Button = new Button("_@_selectMotorEncoderSerialINCEncoder", "_@_selectMotorEncoderSerialINCEncoderTooltip");
            datalist.Add(serialEncoder);

            Encoder serialABSEncoder = new Encoder();
            serialABSEncoder.No = 3;
            serialABSEncoder.Kind = (byte)EncoderKind.SerialABSEncoder;
            serialABSEncoder.Button = new Button("_@_selectMotorEncoderSerialABSEncoder", "_@_selectMotorEncoderSerialABSEncoderTooltip");
            datalist.Add(serialABSEncoder);

            // Assigned only after all three entries are added, so Encoders.DataList never holds a
            // partial list.
            Encoders.DataList = datalist;
        }
    }
}
