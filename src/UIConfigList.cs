using System;
using System.Windows.Forms;

namespace XNetSocketClient
{
    /// <summary>
    /// The list of configs beside a settings editor: shows their names, adds new ones and reports
    /// every change of the selected config through RefreshUI(old, new).
    /// </summary>
    internal class UIConfigList : UserControl
    {
        private ListBox lstConfig;
        private Button btnAdd;

        private ConfigDataList _list;
        private ConfigData _active;
        private bool _updating;

        public Func<ConfigData> AddNewConfigData;
        public event Action<ConfigData, ConfigData> RefreshUI;

        public UIConfigList()
        {
            InitializeComponent();
        }

        public ConfigData ActiveConfigData
        {
            get { return _active; }
        }

        public ConfigData Find(string name)
        {
            return _list.Find(c => c.Name == name);
        }

        /// <summary>
        /// Shows the list and selects its first config, or none when it is empty.
        /// </summary>
        public void Init(ConfigDataList list)
        {
            _list = list;
            _updating = true;
            lstConfig.Items.Clear();
            foreach (var config in list)
                lstConfig.Items.Add(config.Name);
            lstConfig.SelectedIndex = list.Count > 0 ? 0 : -1;
            _updating = false;
            Select(list.Count > 0 ? list[0] : null);
        }

        public void UpdateName()
        {
            _updating = true;
            for (int i = 0; i < _list.Count; i++)
                lstConfig.Items[i] = _list[i].Name;
            lstConfig.SelectedIndex = _list.IndexOf(_active);
            _updating = false;
        }

        private void Select(ConfigData config)
        {
            if (config == _active) return;
            var old = _active;
            _active = config;
            if (RefreshUI != null) RefreshUI(old, config);
        }

        private void lstConfig_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_updating) return;
            Select(lstConfig.SelectedIndex >= 0 ? _list[lstConfig.SelectedIndex] : null);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            var config = AddNewConfigData();
            _list.Add(config);
            lstConfig.Items.Add(config.Name);
            lstConfig.SelectedIndex = _list.Count - 1;
        }

        private void InitializeComponent()
        {
            lstConfig = new ListBox();
            btnAdd = new Button();
            SuspendLayout();
            //
            // lstConfig
            //
            lstConfig.Dock = DockStyle.Fill;
            lstConfig.IntegralHeight = false;
            lstConfig.Name = "lstConfig";
            lstConfig.SelectedIndexChanged += lstConfig_SelectedIndexChanged;
            //
            // btnAdd
            //
            btnAdd.Dock = DockStyle.Bottom;
            btnAdd.Name = "btnAdd";
            btnAdd.Text = XNetUtility.NationString("添加_en:Add");
            btnAdd.Click += btnAdd_Click;
            //
            // UIConfigList
            //
            Controls.Add(lstConfig);
            Controls.Add(btnAdd);
            Name = "UIConfigList";
            ResumeLayout(false);
        }
    }
}
