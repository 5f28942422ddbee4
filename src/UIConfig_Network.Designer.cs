namespace XNetSocketClient
{
    partial class UIConfig_Network
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {


            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UIConfig_Network));
            this.panel1 = new System.Windows.Forms.Panel();
            this.uiConfig_Network_Modbus1 = new XNetSocketClient.UIConfig_Network_Modbus();
            this.uiConfig_Network_Free1 = new XNetSocketClient.UIConfig_Network_Free();
            this.lblNotice = new System.Windows.Forms.Label();
            this.lblNotice1 = new System.Windows.Forms.Label();
            this.uiConfigList1 = new XNetSocketClient.UIConfigList();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.uiConfig_Network_Modbus1);
            this.panel1.Controls.Add(this.uiConfig_Network_Free1);
            this.panel1.Name = "panel1";
            // 
            // uiConfig_Network_Modbus1
            // 
            resources.ApplyResources(this.uiConfig_Network_Modbus1, "uiConfig_Network_Modbus1");
            this.uiConfig_Network_Modbus1.Name = "uiConfig_Network_Modbus1";
            // 
            // uiConfig_Network_Free1
            // 
            resources.ApplyResources(this.uiConfig_Network_Free1, "uiConfig_Network_Free1");
            this.uiConfig_Network_Free1.Name = "uiConfig_Network_Free1";
            // 
            // lblNotice
            // 
            resources.ApplyResources(this.lblNotice, "lblNotice");
            this.lblNotice.ForeColor = System.Drawing.Color.Blue;
            this.lblNotice.Name = "lblNotice";
            // 
            // lblNotice1
            // 
            resources.ApplyResources(this.lblNotice1, "lblNotice1");
            this.lblNotice1.ForeColor = System.Drawing.Color.Blue;
            this.lblNotice1.Name = "lblNotice1";
            // 
            // uiConfigList1
            // 
            resources.ApplyResources(this.uiConfigList1, "uiConfigList1");
            this.uiConfigList1.BackColor = System.Drawing.SystemColors.Control;
            this.uiConfigList1.Name = "uiConfigList1";
            // 
            // UIConfig_Network
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblNotice1);
            this.Controls.Add(this.lblNotice);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.uiConfigList1);
            this.Name = "UIConfig_Network";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private UIConfig_Network_Modbus uiConfig_Network_Modbus1;
        private UIConfig_Network_Free uiConfig_Network_Free1;
        private UIConfigList uiConfigList1;
        private System.Windows.Forms.Label lblNotice;
        private System.Windows.Forms.Label lblNotice1;
    }
}
