/*
 * Edits a free-protocol network configuration in a Windows Forms user control, covering serial
 * port, frame format, timeouts, start/stop characters and buffer mode. The constructor fills the
 * choice lists from XNetConfigParams key sets. DataToUI copies an XNetworkConfig_Free into the
 * controls, and UIToData writes the controls back into one. Choosing a port passes its name
 * through the NameChanged event, which can replace it with the text the control then shows.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

#endregion

namespace XNetSocketClient
{
    internal class UIConfig_Network_Free : UserControl, IUIDataConv
    {
        #region Method

        public UIConfig_Network_Free()
        {
            InitializeComponent();


            // These lists come from the XNetConfigParams key collections rather than the items the
            // designer adds.
            UIHelper.InitCombox(combCom, XNetConfigParams.SupportComNum.Keys);
            UIHelper.InitCombox(combBaudrate, XNetConfigParams.SupportBaudRates_Free_Network.Keys);
            UIHelper.InitCombox(combCheckbits, XNetConfigParams.SupportCheckBits.Keys);
            UIHelper.InitCombox(combDatabits, XNetConfigParams.SupportDataBits.Keys);
            UIHelper.InitCombox(combStopbits, XNetConfigParams.SupportStopBits.Keys);
        }

        public void UIToData(object obj)
        {
            // obj must be an XNetworkConfig_Free; otherwise the as-cast yields null and the first
            // assignment throws.
            XNetworkConfig_Free config = obj as XNetworkConfig_Free;
            config.ComNum = combCom.Text;
            config.BaudRate_Free = combBaudrate.Text;
            config.DataBits = combDatabits.Text;
            config.CheckBits = combCheckbits.Text;
            config.StopBits = combStopbits.Text;

            // Frame timeout is stored as a byte and response timeout as a ushort, so the typed
            // text should parse within 0–255 and 0–65535 respectively.
            config.FrameTimeout = (byte)XNetUtility.Parse(txtFrameTimeout.Text);

            config.ResponseTimeout = (ushort)XNetUtility.Parse(txtResponseTimeout.Text);

            config.StartChar = txtStartChar.Text;
            config.StopChar = txtStopChar.Text;
            config.StartCharEnable = chkStartChar.Checked;
            config.StopCharEnable = chkStopChar.Checked;
            // Stores the item's position, 0 or 1 for the two designer items, not its text.
            config.BufferBit = (byte)combBufferBit.SelectedIndex;
        }

        public void DataToUI(object obj)
        {
            // Rebuilds the port list first so the saved port name is matched against the current
            // set of ports.
            UIHelper.InitCombox(combCom, XNetConfigParams.SupportComNum.Keys);
            XNetworkConfig_Free config = obj as XNetworkConfig_Free;
            // Assigning Text raises TextChanged, so a NameChanged handler may rewrite the port
            // name while the config loads.
            combCom.Text = config.ComNum;
            combBaudrate.Text = config.BaudRate_Free;
            combDatabits.Text = config.DataBits;
            combCheckbits.Text = config.CheckBits;
            combStopbits.Text = config.StopBits;
            txtFrameTimeout.Text = config.FrameTimeout.ToString();
            txtResponseTimeout.Text = config.ResponseTimeout.ToString();
            txtStartChar.Text = config.StartChar;
            txtStopChar.Text = config.StopChar;
            chkStartChar.Checked = config.StartCharEnable;
            chkStopChar.Checked = config.StopCharEnable;
            // Called directly because setting Checked to the value it already has raises no
            // CheckedChanged, which would leave the text boxes' enabled state stale.
            StartChar_EndChar_CheckedChanged(null, null);
            // The index must lie within the two items, or the setter throws.
            combBufferBit.SelectedIndex = config.BufferBit;
        }

        #endregion

        #region UI_Function

        /// <summary>
        /// Shared by both check boxes; each text box is editable only while its check box is
        /// ticked.
        /// </summary>
        private void StartChar_EndChar_CheckedChanged(object sender, EventArgs e)
        {
            txtStartChar.Enabled = chkStartChar.Checked;
            txtStopChar.Enabled = chkStopChar.Checked;
        }

        private IContainer components = null;

        private void combCom_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A drop-down list under Mono raises no TextChanged when an item is chosen.
            combCom_TextChanged(sender, e);
        }

        private void combCom_TextChanged(object sender, EventArgs e)
        {
            // Nothing happens without a subscriber or with empty text, so clearing the box is
            // never sent to the handler.
            if (NameChanged != null)
                if (combCom.Text != "")
                {
                    // Unhooked during the assignment so writing the returned name does not
                    // re-enter this handler and call NameChanged again in a loop.
                    combCom.TextChanged -= combCom_TextChanged;
                    combCom.Text = NameChanged(combCom.Text);
                    combCom.TextChanged += combCom_TextChanged;
                }
        }

        #endregion
        #region Event

        /// <summary>
        /// Receives the chosen port text and returns the text the port box should show instead.
        /// </summary>
        public event Func<string, string> NameChanged;

        #endregion

        #region Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIConfig_Network_Free));
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.combDatabits = new System.Windows.Forms.ComboBox();
            this.combStopbits = new System.Windows.Forms.ComboBox();
            this.combCheckbits = new System.Windows.Forms.ComboBox();
            this.labelBRO = new System.Windows.Forms.Label();
            this.labelCOM = new System.Windows.Forms.Label();
            this.combBaudrate = new System.Windows.Forms.ComboBox();
            this.txtStopChar = new System.Windows.Forms.TextBox();
            this.txtStartChar = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.labelFrameTime = new System.Windows.Forms.Label();
            this.txtFrameTimeout = new System.Windows.Forms.TextBox();
            this.txtResponseTimeout = new System.Windows.Forms.TextBox();
            this.chkStopChar = new System.Windows.Forms.CheckBox();
            this.chkStartChar = new System.Windows.Forms.CheckBox();
            this.combCom = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.combBufferBit = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // combDatabits
            // 
            resources.ApplyResources(this.combDatabits, "combDatabits");
            this.combDatabits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combDatabits.FormattingEnabled = true;
            this.combDatabits.Items.AddRange(new object[] {
            resources.GetString("combDatabits.Items"),
            resources.GetString("combDatabits.Items1"),
            resources.GetString("combDatabits.Items2"),
            resources.GetString("combDatabits.Items3"),
            resources.GetString("combDatabits.Items4")});
            this.combDatabits.Name = "combDatabits";
            // 
            // combStopbits
            // 
            resources.ApplyResources(this.combStopbits, "combStopbits");
            this.combStopbits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combStopbits.FormattingEnabled = true;
            this.combStopbits.Items.AddRange(new object[] {
            resources.GetString("combStopbits.Items"),
            resources.GetString("combStopbits.Items1"),
            resources.GetString("combStopbits.Items2")});
            this.combStopbits.Name = "combStopbits";
            // 
            // combCheckbits
            // 
            resources.ApplyResources(this.combCheckbits, "combCheckbits");
            this.combCheckbits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combCheckbits.FormattingEnabled = true;
            this.combCheckbits.Items.AddRange(new object[] {
            resources.GetString("combCheckbits.Items"),
            resources.GetString("combCheckbits.Items1"),
            resources.GetString("combCheckbits.Items2"),
            resources.GetString("combCheckbits.Items3"),
            resources.GetString("combCheckbits.Items4")});
            this.combCheckbits.Name = "combCheckbits";
            // 
            // labelBRO
            // 
            resources.ApplyResources(this.labelBRO, "labelBRO");
            this.labelBRO.Name = "labelBRO";
            // 
            // labelCOM
            // 
            resources.ApplyResources(this.labelCOM, "labelCOM");
            this.labelCOM.Name = "labelCOM";
            // 
            // combBaudrate
            // 
            resources.ApplyResources(this.combBaudrate, "combBaudrate");
            this.combBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combBaudrate.FormattingEnabled = true;
            this.combBaudrate.Items.AddRange(new object[] {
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
            this.combBaudrate.Name = "combBaudrate";
            // 
            // txtStopChar
            // 
            resources.ApplyResources(this.txtStopChar, "txtStopChar");
            this.txtStopChar.Name = "txtStopChar";
            // 
            // txtStartChar
            // 
            resources.ApplyResources(this.txtStartChar, "txtStartChar");
            this.txtStartChar.Name = "txtStartChar";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // labelFrameTime
            // 
            resources.ApplyResources(this.labelFrameTime, "labelFrameTime");
            this.labelFrameTime.Name = "labelFrameTime";
            // 
            // txtFrameTimeout
            // 
            resources.ApplyResources(this.txtFrameTimeout, "txtFrameTimeout");
            this.txtFrameTimeout.Name = "txtFrameTimeout";
            // 
            // txtResponseTimeout
            // 
            resources.ApplyResources(this.txtResponseTimeout, "txtResponseTimeout");
            this.txtResponseTimeout.Name = "txtResponseTimeout";
            // 
            // chkStopChar
            // 
            resources.ApplyResources(this.chkStopChar, "chkStopChar");
            this.chkStopChar.Name = "chkStopChar";
            this.chkStopChar.UseVisualStyleBackColor = true;
            this.chkStopChar.CheckedChanged += new System.EventHandler(this.StartChar_EndChar_CheckedChanged);
            // 
            // chkStartChar
            // 
            resources.ApplyResources(this.chkStartChar, "chkStartChar");
            this.chkStartChar.Name = "chkStartChar";
            this.chkStartChar.UseVisualStyleBackColor = true;
            this.chkStartChar.CheckedChanged += new System.EventHandler(this.StartChar_EndChar_CheckedChanged);
            // 
            // combCom
            // 
            resources.ApplyResources(this.combCom, "combCom");
            this.combCom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combCom.FormattingEnabled = true;
            this.combCom.Items.AddRange(new object[] {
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
            this.combCom.Name = "combCom";
            this.combCom.SelectedIndexChanged += new System.EventHandler(this.combCom_SelectedIndexChanged);
            this.combCom.TextChanged += new System.EventHandler(this.combCom_TextChanged);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.combBufferBit, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelCOM, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.combStopbits, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.txtStopChar, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.combDatabits, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.txtStartChar, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.combCheckbits, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.txtResponseTimeout, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtFrameTimeout, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.label6, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.chkStopChar, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelFrameTime, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.chkStartChar, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelBRO, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label5, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.combBaudrate, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.combCom, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 2, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // combBufferBit
            // 
            resources.ApplyResources(this.combBufferBit, "combBufferBit");
            this.combBufferBit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combBufferBit.FormattingEnabled = true;
            this.combBufferBit.Items.AddRange(new object[] {
            resources.GetString("combBufferBit.Items"),
            resources.GetString("combBufferBit.Items1")});
            this.combBufferBit.Name = "combBufferBit";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.tableLayoutPanel1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // UIConfig_Network_Free
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "UIConfig_Network_Free";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Controls built in InitializeComponent; their captions and layout come from the resource
        /// file through ApplyResources.
        /// </summary>
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox combDatabits;
        private System.Windows.Forms.ComboBox combStopbits;
        private System.Windows.Forms.ComboBox combCheckbits;
        private System.Windows.Forms.Label labelBRO;
        private System.Windows.Forms.Label labelCOM;
        private System.Windows.Forms.ComboBox combBaudrate;
        private System.Windows.Forms.TextBox txtStopChar;
        private System.Windows.Forms.TextBox txtStartChar;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelFrameTime;
        private System.Windows.Forms.TextBox txtFrameTimeout;
        private System.Windows.Forms.TextBox txtResponseTimeout;
        private System.Windows.Forms.CheckBox chkStopChar;
        private System.Windows.Forms.CheckBox chkStartChar;
        private System.Windows.Forms.ComboBox combCom;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox combBufferBit;
        private System.Windows.Forms.Label label1;

        #endregion
    }

}
