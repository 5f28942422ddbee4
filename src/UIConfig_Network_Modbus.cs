/*
 * Edits an XNetworkConfig_Modbus in a user control. The constructor fills the combo boxes from
 * XNetConfigParams key lists. DataToUI copies a config into the controls, and UIToData writes the
 * control values back. Changing the COM selection lets the NameChanged handler rewrite the text,
 * and changing the mode narrows the data-bits choices.
 */
using System;
using System.Windows.Forms;

namespace XNetSocketClient {
    internal class UIConfig_Network_Modbus : UserControl, IUIDataConv {
        /// <summary>
        /// Raised with the selected COM text; the string the handler returns is written back into
        /// combCom.
        /// </summary>
        public event Func<string, string> NameChanged;

        private TableLayoutPanel tableLayoutPanel1;
        private Label labelCOM;
        private ComboBox combStopbits;
        private ComboBox combCheckbits;
        private TextBox txtResponseTimeout;
        private TextBox txtSendDelayTime;
        private Label label2;
        private Label label6;
        private Label labelFrameTime;
        private Label labelBRO;
        private Label label5;
        private Label label4;
        private ComboBox combBaudrate;
        private ComboBox combCom;
        private GroupBox groupBox1;
        private Label label1;
        private Label label3;
        private ComboBox combMode;
        private NumericUpDown numStationNum;
        private TextBox txtRetryTimes;
        private Label label7;
        private ComboBox combDatabits;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent has to run first so the combo boxes exist before InitCombox fills
        /// them.
        /// </summary>
        public UIConfig_Network_Modbus() {
            InitializeComponent();
            UIHelper.InitCombox(combCom, XNetConfigParams.SupportComNum.Keys);
            UIHelper.InitCombox(combBaudrate, XNetConfigParams.SupportBaudRates.Keys);
            UIHelper.InitCombox(combCheckbits, XNetConfigParams.SupportCheckBits.Keys);
            UIHelper.InitCombox(combDatabits, XNetConfigParams.SupportDataBits.Keys);
            UIHelper.InitCombox(combStopbits, XNetConfigParams.SupportStopBits.Keys);
            UIHelper.InitCombox(combMode, XNetConfigParams.SupportModbusMode.Keys);
        }
        /// <summary>
        /// data must be an XNetworkConfig_Modbus, since the as-cast yields null for other types.
        /// </summary>
        public void UIToData(object data) {
            var netcfg = data as XNetworkConfig_Modbus;
            netcfg.ComNum = combCom.Text;
            netcfg.BaudRate = combBaudrate.Text;
            netcfg.DataBits = combDatabits.Text;
            netcfg.CheckBits = combCheckbits.Text;
            netcfg.StopBits = combStopbits.Text;
            // Parse gives 0 for text it cannot read, and the cast truncates; for example, 70000
            // becomes 4464.
            netcfg.ResponseTimeout = (ushort)XNetUtility.Parse(txtResponseTimeout.Text);
            // Station 0 is raised to 1 in the control itself, so the control shows the value that
            // is stored.
            if (numStationNum.Value == 0)
                numStationNum.Value = 1;
            netcfg.StationNum = (byte)numStationNum.Value;
            netcfg.Mode = combMode.Text;
            // The byte casts wrap large values; for example, 300 becomes 44.
            netcfg.SendDelayTime = (byte)XNetUtility.Parse(txtSendDelayTime.Text);
            netcfg.RetryTimes = (byte)XNetUtility.Parse(txtRetryTimes.Text);
        }
        public void DataToUI(object data) {
            // Reloads the COM list before its text is assigned below.
            UIHelper.InitCombox(combCom, XNetConfigParams.SupportComNum.Keys);
            var cfg = data as XNetworkConfig_Modbus;
            combCom.Text = cfg.ComNum;
            combBaudrate.Text = cfg.BaudRate;
            combCheckbits.Text = cfg.CheckBits;
            combStopbits.Text = cfg.StopBits;
            txtResponseTimeout.Text = cfg.ResponseTimeout.ToString();
            numStationNum.Value = cfg.StationNum;
            combMode.Text = cfg.Mode;
            txtSendDelayTime.Text = cfg.SendDelayTime.ToString();
            txtRetryTimes.Text = cfg.RetryTimes.ToString();
            // Data bits are set last because assigning combMode above fires combMode_TextChanged,
            // which reloads combDatabits with a single entry.
            combDatabits.Text = cfg.DataBits;
        }
        private void combCom_TextChanged(object sender, EventArgs e) {
            // Empty text is skipped. The handler is detached while the returned name is written so
            // the assignment does not re-enter this method.
            if (NameChanged != null && combCom.Text != "") {
                combCom.TextChanged -= combCom_TextChanged;
                combCom.Text = NameChanged(combCom.Text);
                combCom.TextChanged += combCom_TextChanged;
            }
        }
        private void combMode_TextChanged(object sender, EventArgs e) {
            if (combMode.Text == "") return;

            // An exact, case-sensitive "RTU" leaves 8 as the only data-bits choice, and any other
            // mode leaves only 7.
            UIHelper.InitCombox(combDatabits, new[] { string.Equals(combMode.Text, "RTU", StringComparison.Ordinal) ? "8" : "7" });
            combDatabits.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout, texts and default items come from resources. numStationNum is capped at 255,
        /// which matches the byte cast in UIToData.
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(UIConfig_Network_Modbus));
            tableLayoutPanel1 = new TableLayoutPanel();
            label7 = new Label();
            txtRetryTimes = new TextBox();
            labelCOM = new Label();
            combStopbits = new ComboBox();
            combCheckbits = new ComboBox();
            label6 = new Label();
            labelBRO = new Label();
            label5 = new Label();
            label4 = new Label();
            combBaudrate = new ComboBox();
            combCom = new ComboBox();
            txtSendDelayTime = new TextBox();
            labelFrameTime = new Label();
            txtResponseTimeout = new TextBox();
            label2 = new Label();
            label1 = new Label();
            label3 = new Label();
            combMode = new ComboBox();
            numStationNum = new NumericUpDown();
            groupBox1 = new GroupBox();
            combDatabits = new ComboBox();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numStationNum).BeginInit();
            groupBox1.SuspendLayout();
            SuspendLayout();
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label7, 2, 4);
            tableLayoutPanel1.Controls.Add(txtRetryTimes, 3, 4);
            tableLayoutPanel1.Controls.Add(labelCOM, 0, 0);
            tableLayoutPanel1.Controls.Add(combStopbits, 1, 4);
            tableLayoutPanel1.Controls.Add(combDatabits, 1, 2);
            tableLayoutPanel1.Controls.Add(combCheckbits, 1, 3);
            tableLayoutPanel1.Controls.Add(label6, 0, 4);
            tableLayoutPanel1.Controls.Add(labelBRO, 0, 1);
            tableLayoutPanel1.Controls.Add(label5, 0, 3);
            tableLayoutPanel1.Controls.Add(label4, 0, 2);
            tableLayoutPanel1.Controls.Add(combBaudrate, 1, 1);
            tableLayoutPanel1.Controls.Add(combCom, 1, 0);
            tableLayoutPanel1.Controls.Add(txtSendDelayTime, 3, 2);
            tableLayoutPanel1.Controls.Add(labelFrameTime, 2, 2);
            tableLayoutPanel1.Controls.Add(txtResponseTimeout, 3, 3);
            tableLayoutPanel1.Controls.Add(label2, 2, 3);
            tableLayoutPanel1.Controls.Add(label1, 2, 0);
            tableLayoutPanel1.Controls.Add(label3, 2, 1);
            tableLayoutPanel1.Controls.Add(combMode, 3, 1);
            tableLayoutPanel1.Controls.Add(numStationNum, 3, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // label7
            //
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            //
            // txtRetryTimes
            //
            resources.ApplyResources(txtRetryTimes, "txtRetryTimes");
            txtRetryTimes.Name = "txtRetryTimes";
            //
            // labelCOM
            //
            resources.ApplyResources(labelCOM, "labelCOM");
            labelCOM.Name = "labelCOM";
            //
            // combStopbits
            //
            resources.ApplyResources(combStopbits, "combStopbits");
            combStopbits.DropDownStyle = ComboBoxStyle.DropDownList;
            combStopbits.FormattingEnabled = true;
            combStopbits.Items.AddRange(new object[] {
                resources.GetString("combStopbits.Items"),
                resources.GetString("combStopbits.Items1"),
                resources.GetString("combStopbits.Items2")});
            combStopbits.Name = "combStopbits";
            //
            // combCheckbits
            //
            resources.ApplyResources(combCheckbits, "combCheckbits");
            combCheckbits.DropDownStyle = ComboBoxStyle.DropDownList;
            combCheckbits.FormattingEnabled = true;
            combCheckbits.Items.AddRange(new object[] {
                resources.GetString("combCheckbits.Items"),
                resources.GetString("combCheckbits.Items1"),
                resources.GetString("combCheckbits.Items2"),
                resources.GetString("combCheckbits.Items3"),
                resources.GetString("combCheckbits.Items4")});
            combCheckbits.Name = "combCheckbits";
            //
            // label6
            //
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            //
            // labelBRO
            //
            resources.ApplyResources(labelBRO, "labelBRO");
            labelBRO.Name = "labelBRO";
            //
            // label5
            //
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            //
            // label4
            //
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            //
            // combBaudrate
            //
            resources.ApplyResources(combBaudrate, "combBaudrate");
            combBaudrate.DropDownStyle = ComboBoxStyle.DropDownList;
            combBaudrate.FormattingEnabled = true;
            combBaudrate.Items.AddRange(new object[] {
                resources.GetString("combBaudrate.Items"),
                resources.GetString("combBaudrate.Items1"),
                resources.GetString("combBaudrate.Items2"),
                resources.GetString("combBaudrate.Items3"),
                resources.GetString("combBaudrate.Items4"),
                resources.GetString("combBaudrate.Items5"),
                resources.GetString("combBaudrate.Items6"),
                resources.GetString("combBaudrate.Items7"),
                resources.GetString("combBaudrate.Items8"),
                resources.GetString("combBaudrate.Items9"),
                resources.GetString("combBaudrate.Items10"),
                resources.GetString("combBaudrate.Items11"),
                resources.GetString("combBaudrate.Items12"),
                resources.GetString("combBaudrate.Items13"),
                resources.GetString("combBaudrate.Items14"),
                resources.GetString("combBaudrate.Items15"),
                resources.GetString("combBaudrate.Items16"),
                resources.GetString("combBaudrate.Items17"),
                resources.GetString("combBaudrate.Items18"),
                resources.GetString("combBaudrate.Items19"),
                resources.GetString("combBaudrate.Items20"),
                resources.GetString("combBaudrate.Items21"),
                resources.GetString("combBaudrate.Items22")});
            combBaudrate.Name = "combBaudrate";
            //
            // combCom
            //
            resources.ApplyResources(combCom, "combCom");
            combCom.DropDownStyle = ComboBoxStyle.DropDownList;
            combCom.FormattingEnabled = true;
            combCom.Items.AddRange(new object[] {
                resources.GetString("combCom.Items"),
                resources.GetString("combCom.Items1"),
                resources.GetString("combCom.Items2"),
                resources.GetString("combCom.Items3"),
                resources.GetString("combCom.Items4"),
                resources.GetString("combCom.Items5"),
                resources.GetString("combCom.Items6"),
                resources.GetString("combCom.Items7"),
                resources.GetString("combCom.Items8"),
                resources.GetString("combCom.Items9")});
            combCom.Name = "combCom";
            combCom.TextChanged += combCom_TextChanged;
            combCom.SelectedIndexChanged += combCom_TextChanged;
            //
            // txtSendDelayTime
            //
            resources.ApplyResources(txtSendDelayTime, "txtSendDelayTime");
            txtSendDelayTime.Name = "txtSendDelayTime";
            //
            // labelFrameTime
            //
            resources.ApplyResources(labelFrameTime, "labelFrameTime");
            labelFrameTime.Name = "labelFrameTime";
            //
            // txtResponseTimeout
            //
            resources.ApplyResources(txtResponseTimeout, "txtResponseTimeout");
            txtResponseTimeout.Name = "txtResponseTimeout";
            //
            // label2
            //
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            //
            // label3
            //
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            //
            // combMode
            //
            resources.ApplyResources(combMode, "combMode");
            combMode.DropDownStyle = ComboBoxStyle.DropDownList;
            combMode.FormattingEnabled = true;
            combMode.Items.AddRange(new object[] {
                resources.GetString("combMode.Items"),
                resources.GetString("combMode.Items1")});
            combMode.Name = "combMode";
            combMode.TextChanged += combMode_TextChanged;
            combMode.SelectedIndexChanged += combMode_TextChanged;
            //
            // numStationNum
            //
            resources.ApplyResources(numStationNum, "numStationNum");
            numStationNum.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            numStationNum.Name = "numStationNum";
            numStationNum.Value = new decimal(new int[] { 1, 0, 0, 0 });
            //
            // groupBox1
            //
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(tableLayoutPanel1);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            //
            // combDatabits
            //
            resources.ApplyResources(combDatabits, "combDatabits");
            combDatabits.DropDownStyle = ComboBoxStyle.DropDownList;
            combDatabits.FormattingEnabled = true;
            combDatabits.Items.AddRange(new object[] {
                resources.GetString("combDatabits.Items"),
                resources.GetString("combDatabits.Items1"),
                resources.GetString("combDatabits.Items2"),
                resources.GetString("combDatabits.Items3"),
                resources.GetString("combDatabits.Items4")});
            combDatabits.Name = "combDatabits";
            //
            // UIConfig_Network_Modbus
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBox1);
            Name = "UIConfig_Network_Modbus";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numStationNum).EndInit();
            groupBox1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
