/*
 * Lets the user pick the P180 S-curve time from one of two source parameters, which are the first
 * two rule-7 entries of the standard rule book, or from the first entry's initial value, and keeps
 * the choice in static fields. Load finds each entry's row in the shared parameter table through
 * VPHCount and fills the toggle buttons with name, value and unit. A button is disabled when its
 * row is missing or when P180Value renders its value with the IX prefix. Each click stores the
 * value, shows it in the VPV panel, highlights the choice through ButtonColorChange and starts the
 * finish button blinking, and closing is refused until some choice is made.
 */
using System;
using System.Windows.Forms;

namespace ConvertTool_VPHtoVPV
{
    public partial class S_curveTime1 : Form
    {
        private static FunctionCall FunctionCall = new FunctionCall();
        /// <summary>
        /// One rule-7 entry; its parameter number and start position together select a single row
        /// of the parameter table.
        /// </summary>
        public struct Rule7Para
        {
            public string parameter_no;
            public string start_pos;
        }
        /// <summary>
        /// Slot 0 feeds P470Button and slot 1 feeds P522Button.
        /// </summary>
        private Rule7Para[] Rule7_Para;
        /// <summary>
        /// Bracketed unit from the first entry's row, appended to both value buttons, the
        /// initial-value button and the selected value.
        /// </summary>
        private string Unit;
        /// <summary>
        /// Stays 0 until a value button is clicked, and FormClosing cancels every close while it is
        /// 0.
        /// </summary>
        private static int S_curveCancelFlag = 0;
        /// <summary>
        /// Selected value text; being static it can still be read after the form closes, and it
        /// holds "10.0" until a choice is made.
        /// </summary>
        public static string S_curveTime1_value = "10.0";
        public static string S_curveTime1_parameter_no;
        /// <summary>
        /// Initial value from the first entry's row, left empty when that row is not found.
        /// </summary>
        private string InitValue = "";
        /// <summary>
        /// Blink phase: true means the next tick paints the finish button yellow.
        /// </summary>
        private bool FinBottun_Timer = true;

        //コンストラクタ
        public S_curveTime1()
        {
            InitializeComponent();
            // The flag is static, so it is reset here or a value left by an earlier form would let
            // this one close without a choice.
            S_curveCancelFlag = 0;
            //言語対応
            this.Text = FunctionCall.GetLanguage("Convert_S-curveForm");

            //ウインドウのサイズ固定
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            // Box picks the form font by index; 0 and 1 give the same face, and any other value
            // keeps the designer font.
            switch (ConvertTool_VPHtoVPV.Properties.Settings.Default.Box)
            {
                case 0:
                    this.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 9);
                    break;

                case 1:
                    this.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 9);
                    break;

                case 2:
                    this.Font = new System.Drawing.Font("SimSun", 9);
                    break;

                case 3:
                    this.Font = new System.Drawing.Font("PMingLiU", 9);
                    break;

                case 4:
                    this.Font = new System.Drawing.Font("Gulim", 9);
                    break;

                default:
                    break;
            }
        }

        private void S_curveTime1_Load(object sender, EventArgs e)
        {
            ControlBox = false;
            // Manual placement is needed so the Location computed by InitScreen is used instead of
            // the default start position.
            StartPosition = FormStartPosition.Manual;
            Location = ConvertTool_VPHtoVPV.FunctionCall.InitScreen(Width, Height, "Center");

            //言語対応
            VPHLabel.Text = FunctionCall.GetLanguage("Convert_S_curveTime2");
            VPVlabel.Text = FunctionCall.GetLanguage("Convert_S_curveTime3");
            P180Text.Text= FunctionCall.GetLanguage("Convert_S_curveTime1");

            // Collects the first two rule-7 entries in rule-book order and stops scanning once
            // both are found; a slot with no match keeps null fields.
            Rule7_Para = new Rule7Para[2];
            int j = 0;
            for (int i = 0; i < FunctionCall.ruleBooks_std.Length; i++)
            {
                if (FunctionCall.ruleBooks_std[i].rule_no == "7")
                {
                    Rule7_Para[j].parameter_no = FunctionCall.ruleBooks_std[i].parameter_no;
                    Rule7_Para[j].start_pos = FunctionCall.ruleBooks_std[i].start_pos;
                    j++;
                    if (j == 2) break;
                }
            }

            string all;
            int currentRow;
            all = "";
            currentRow = 0;

            // VPHCount returns 9999 when no row matches, and that case disables the button.
            currentRow = VPHCount(Rule7_Para[0].parameter_no, Rule7_Para[0].start_pos);
            if (currentRow == 9999) P470Button.Enabled = false;
            else
            {
                // Header line in the form "[number：name]", written with a full-width colon.
                all = "[" + Rule7_Para[0].parameter_no + "：" + FunctionCall.parameterDataTable.Rows[currentRow][(int)FunctionCall.ParaData.name].ToString() + "]";
                Unit = "[" + FunctionCall.parameterDataTable.Rows[currentRow][(int)FunctionCall.ParaData.unit].ToString() + "]";
                InitValue = FunctionCall.parameterDataTable.Rows[currentRow][(int)FunctionCall.ParaData.init_value].ToString();
                P470Button.Text = all + "\r\n" + P180Value(Rule7_Para[0].parameter_no, Rule7_Para[0].start_pos);
                // A value shown with IX cannot be chosen, so the button stays disabled with no
                // unit and no white background.
                if (P180Value(Rule7_Para[0].parameter_no, Rule7_Para[0].start_pos).Contains("IX")) P470Button.Enabled = false;
                else
                {
                    P470Button.Text += Unit;
                    P470Button.BackColor = System.Drawing.Color.White;
                }
            }


            // Same steps for the second entry, except that Unit and InitValue are not read from
            // its row.
            currentRow = VPHCount(Rule7_Para[1].parameter_no, Rule7_Para[1].start_pos);
            if (currentRow == 9999) P522Button.Enabled = false;
            else
            {
                all = "[" + Rule7_Para[1].parameter_no + "：" + FunctionCall.parameterDataTable.Rows[currentRow][(int)FunctionCall.ParaData.name].ToString() + "]";
                P522Button.Text = all + "\r\n" + P180Value(Rule7_Para[1].parameter_no, Rule7_Para[1].start_pos);
                if (P180Value(Rule7_Para[1].parameter_no, Rule7_Para[1].start_pos).Contains("IX")) P522Button.Enabled = false;
                else
                {
                    P522Button.Text += Unit;
                    P522Button.BackColor = System.Drawing.Color.White;
                }
            }

            InutButton.Text = FunctionCall.GetLanguage("commonInitialValue") + "\r\n" + InitValue + Unit;
            P180Text.ReadOnly = true;
            InutButton.BackColor = System.Drawing.Color.White;

            P180Label.Text = "[P180：" + FunctionCall.GetLanguage("testOperationSShapedTime1") + "]";
            P180Setting.Text = "   " + Unit;

            FinBottun.Text = FunctionCall.GetLanguage("selectDeviceDecisionButtonTxt");
            // Stays disabled until one of the three buttons sets a value.
            FinBottun.Enabled = false;

            VPHpanel.Focus();
            
        }
        /// <summary>
        /// Linear search for the first row whose parameter number and start position both equal the
        /// arguments, returning its index, or 9999 when none matches.
        /// </summary>
        private int VPHCount(string GetPara, string GetPos)
        {
            for (int i = 0; i < FunctionCall.parameterDataTable.Rows.Count; i++)
            {
                if (GetPara == FunctionCall.parameterDataTable.Rows[i][(int)FunctionCall.ParaData.para_No].ToString()
                          && GetPos == FunctionCall.parameterDataTable.Rows[i][(int)FunctionCall.ParaData.start_Pos_No].ToString())
                {
                    return i;
                }
            }
            return 9999;
        }
        /// <summary>
        /// Formats the value of the matching row: zero or positive values are returned as stored,
        /// and negative values are turned into IX text.
        /// </summary>
        public string P180Value(string GetPara, string GetPos)
        {
            int currentNo;
            string valueText;
            
            currentNo = VPHCount(GetPara, GetPos);
            if (double.Parse(FunctionCall.parameterDataTable.Rows[currentNo][(int)FunctionCall.ParaData.value].ToString()) < 0)
            {
                valueText = "IX";

                // Example: a stored -0.5 gives 5 after scaling by -10, and the inserted "0" makes
                // "IX05"; a stored -1.5 gives "IX15".
                if (double.Parse(FunctionCall.parameterDataTable.Rows[currentNo][(int)FunctionCall.ParaData.value].ToString()) > -1) valueText += "0";
                valueText += (double.Parse(FunctionCall.parameterDataTable.Rows[currentNo][(int)FunctionCall.ParaData.value].ToString()) * -10).ToString();
            }
            else valueText = FunctionCall.parameterDataTable.Rows[currentNo][(int)FunctionCall.ParaData.value].ToString();
            return valueText;
        }
        private void P470Button_Click(object sender, EventArgs e)
        {
            // Marks a choice as made so that FormClosing lets the form close.
            S_curveCancelFlag = 1;
            S_curveTime1_value = P180Value(Rule7_Para[0].parameter_no, Rule7_Para[0].start_pos);
            P180Setting.Text = S_curveTime1_value + Unit;
            FinBottun.Enabled = true;
            ButtonColorChange(Rule7_Para[0].parameter_no);
        }
        private void P522Button_Click(object sender, EventArgs e)
        {
            S_curveCancelFlag = 1;
            S_curveTime1_value = P180Value(Rule7_Para[1].parameter_no, Rule7_Para[1].start_pos);
            P180Setting.Text = S_curveTime1_value + Unit;
            FinBottun.Enabled = true;
            ButtonColorChange(Rule7_Para[1].parameter_no);
        }
        private void InutButton_Click(object sender, EventArgs e)
        {
            S_curveCancelFlag = 1;
            // The initial value is used as stored and is not passed through P180Value.
            S_curveTime1_value = InitValue;
            P180Setting.Text = S_curveTime1_value + Unit;
            FinBottun.Enabled = true;
            // An empty string matches neither entry's parameter number, so ButtonColorChange takes
            // the initial-value branch.
            ButtonColorChange("");
        }
        private void FinBottun_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Paints the chosen button yellow and the others white, but only while they are enabled,
        /// so disabled ones keep their look; it then turns the VPV panel green and starts the
        /// blink.
        /// </summary>
        private void ButtonColorChange(string GetPara)
        {
            if (GetPara == Rule7_Para[0].parameter_no)
            {
                P470Button.BackColor = System.Drawing.Color.Yellow;
                if (P522Button.Enabled) P522Button.BackColor = System.Drawing.Color.White;
                InutButton.BackColor = System.Drawing.Color.White;
            }
            else if (GetPara == Rule7_Para[1].parameter_no)
            {
                if (P470Button.Enabled) P470Button.BackColor = System.Drawing.Color.White;
                P522Button.BackColor = System.Drawing.Color.Yellow;
                InutButton.BackColor = System.Drawing.Color.White;
            }
            else
            {
                if (P522Button.Enabled) P522Button.BackColor = System.Drawing.Color.White;
                if (P470Button.Enabled) P470Button.BackColor = System.Drawing.Color.White;
                InutButton.BackColor = System.Drawing.Color.Yellow;
            }
            VPVpanel.BackColor = System.Drawing.Color.LightGreen;
            P180Setting.BackColor = System.Drawing.Color.LightGreen;
            timer_FinBottun.Enabled = true;
        }
        /// <summary>
        /// Switches colour on each tick of the designer's 800 ms interval, so each colour shows for
        /// one interval.
        /// </summary>
        private void timer_FinBottun_Tick(object sender, EventArgs e)
        {
            if (FinBottun_Timer == true)
            {
                FinBottun.BackColor = System.Drawing.Color.Yellow;
                FinBottun_Timer = false;
            }
            else
            {
                FinBottun.BackColor = System.Drawing.Color.Transparent;
                FinBottun_Timer = true;
            }
        }

        private void S_curveTime1_KeyDown(object sender, KeyEventArgs e)
        {
            // Masking with KeyCode drops modifier bits, so Shift+F1 or Ctrl+F1 also opens help,
            // and KeyPreview lets the form see the key while a child control has focus.
            if ((e.KeyData & Keys.KeyCode) == Keys.F1)
            {
                HelpControl.ShowHelp(ConvertTool_VPHtoVPV.FunctionCall.LanguageValue, FunctionCall.GetLanguage("Convert_S-curveHelpKeyWord"));
            }
        }

        private void S_curveTime1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused until a value button has been clicked; after that it proceeds.
            if (S_curveCancelFlag == 0) e.Cancel = true;
            else
            {
                return;
            }
            
        }
    }
}
