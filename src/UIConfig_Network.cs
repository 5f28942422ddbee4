/*
 * Edits the list of per-port network configurations on a working copy and moves it to and from the
 * PLC. DataToTempData clones the caller's list into a working list that the list control shows.
 * When the selection changes, RefreshUI saves the previous panel into its object and shows the
 * Free or Modbus panel for the new one; TempDataToData copies the working list back. WriteToPLC
 * and ReadFromPLC first drop entries whose port name is empty, a rejected COM0 or numbered above
 * the model's limit, then write or reread the rest and rebuild the list control. UIToData and
 * DataToUI act only on the panel currently held in _ui_config.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace XNetSocketClient
{
    public partial class UIConfig_Network : UserControl, IUIDataConv
    {
        /// <summary>
        /// The caller's list; only TempDataToData changes it.
        /// </summary>
        ConfigDataList _lst_origin;
        /// <summary>
        /// The working copy; all edits, removals and PLC reads act on it.
        /// </summary>
        ConfigDataList _lst_tmp;
        /// <summary>
        /// Null while no panel is shown, which turns UIToData and DataToUI into no-ops.
        /// </summary>
        IUIDataConv _ui_config;

        private XNetworkConfig _activeCfg
        {
            // Null when the selected entry is not an XNetworkConfig.
            get { return uiConfigList1.ActiveConfigData as XNetworkConfig; }
        }

        private List<UserControl> lstUICfg = new List<UserControl> { };

        public UIConfig_Network()
        {
            InitializeComponent();

            uiConfigList1.AddNewConfigData = XNetworkConfig.Create;
            uiConfigList1.RefreshUI += uiConfigList1_RefreshUI;

            Func<string, string> changed = (name) =>
            {
                var t = uiConfigList1.Find(name);
                // A name already used by another entry is refused. The active entry keeps its port
                // name, and that old name is returned to the panel. Example: renaming to COM2
                // while another entry is COM2 returns the current name.
                if (t != null && t != _activeCfg)
                {
                    return _activeCfg.ComNum;
                }
                else
                {
                    _activeCfg.ComNum = name;
                    uiConfigList1.UpdateName();
                    return name;
                }
            };

            uiConfig_Network_Free1.NameChanged += changed;
            uiConfig_Network_Modbus1.NameChanged += changed;

            lstUICfg.Add(uiConfig_Network_Free1);
            lstUICfg.Add(uiConfig_Network_Modbus1);
            lstUICfg.ForEach(ctl =>
            {
                ctl.Dock = DockStyle.Fill;
                ctl.Visible = false;
            });
        }

        private bool ShowUI(ConfigData obj)
        {
            var delegateShowUI = new Action<UserControl>((ctl) =>
            {
                //可能是null 用于换行
                _ui_config = ctl as IUIDataConv;
                lstUICfg.ForEach(c =>
                {
                    c.Visible = c == ctl;
                });
            });

            // The notice labels follow whether anything is selected, even for a type that has no
            // panel.
            lblNotice.Visible = lblNotice1.Visible = obj != null;

            if (obj is XNetworkConfig_Free)
            {
                delegateShowUI(uiConfig_Network_Free1);
            }
            else if (obj is XNetworkConfig_Modbus)
            {
                delegateShowUI(uiConfig_Network_Modbus1);
            }
            else
            {
                // For an unknown type or no selection, every panel is hidden and nothing is
                // loaded.
                delegateShowUI(null);

                return false;
            }

            DataToUI(obj);

            (_ui_config as UserControl).Enabled = true;

            return true;
        }

        private void uiConfigList1_RefreshUI(ConfigData oldobj, ConfigData newobj)
        {
            // Saves the outgoing panel into the entry being left, before the panel switches to the
            // new one.
            if (oldobj != null && oldobj != newobj)
                UIToData(oldobj);

            ShowUI(newobj);
        }

        public ConfigData TempData
        {
            get { return _activeCfg; }
        }

        public void UIToData(object data)
        {
            if (_ui_config == null)
                return;

            _ui_config.UIToData(data);
        }

        public void DataToUI(object data)
        {
            if (_ui_config == null)
                return;

            _ui_config.DataToUI(data);
        }


        public void DataToTempData(ConfigDataList lst)
        {
            _ui_config = null;
            _lst_origin = lst;
            _lst_tmp = new ConfigDataList();
            // Edits go to the clone, so the caller's list is unchanged until TempDataToData.
            _lst_origin.CloneTo(_lst_tmp);

            uiConfigList1.Init(_lst_tmp);
        }

        public bool TempDataToData()
        {
            // Flushes edits still in the visible panel, which otherwise exist only in its
            // controls.
            UIToData(_activeCfg);

            _lst_tmp.CloneTo(_lst_origin);

            return true;
        }

        public List<string> GetUsedSerial()
        {
            List<string> lstSerial = new List<string> { };

            // Before DataToTempData the working list is null, and an empty list is returned.
            if (_lst_tmp == null)
                return lstSerial;

            for (int i = 0; i < _lst_tmp.Count; i++)
                lstSerial.Add(_lst_tmp[i].Name);

            return lstSerial;
        }

        public void WriteToPLC(IXNetConfigReadWrite rw, bool isAll, int maxIndex)
        {
            //当前TempData是老的 先写进去
            UIToData(_activeCfg);

            string strDesc = string.Empty;

            // Runs from the end so that RemoveAt does not shift entries still to be checked.
            for (int i = _lst_tmp.Count - 1; i >= 0; i--)
            {
                if (_lst_tmp[i].Name == "" || (_lst_tmp[i].Name == "COM0" && XNetUtility.CheckSerial_ComStart0 != null && !XNetUtility.CheckSerial_ComStart0()))
                {
                    strDesc += Lang("不支持的串口号COM0，已被删除_en:has been deleted because of unsupport COM");

                    _lst_tmp.RemoveAt(i);
                }
                else if (int.TryParse(_lst_tmp[i].Name.Substring(3), out var comNum) && comNum > maxIndex)
                {
                    strDesc += string.Format("{0}{1}\r\n", _lst_tmp[i].Name, Lang("超过本机型支持的串口数量，已被删除_en: has been deleted because of more than this PLC's support Com Numbers,"));

                    _lst_tmp.RemoveAt(i);
                }
                else if (!isAll && _activeCfg != _lst_tmp[i])
                {
                    //单独写入网口配置
                    continue;
                }
                else
                    (_lst_tmp[i] as XNetworkConfig).Write(rw);
            }

            //写入完成后更新一次UI 以Offset作为Key的方式，会影响排序
            uiConfigList1.Init(_lst_tmp);

            if (!string.IsNullOrEmpty(strDesc))
                MessageBox.Show(strDesc, Lang("提示信息_en:Hint"));
        }

        public void ReadFromPLC(IXNetConfigReadWrite rw, short comNum)
        {
            // count follows every RemoveAt, so both loops stay within the shrinking list.
            int count = _lst_tmp.Count;
            if (count == 0)
            {
                MessageBox.Show(string.Format("{0}\r\n", Lang("请先配置串口_en:Please configure the serial port first.")), Lang("提示信息_en:Hint"));
                return;
            }

            string str = string.Empty;
            for (int i = count - 1; i >= 0; i--)
            {
                if (_lst_tmp[i].Name == "" || (_lst_tmp[i].Name == "COM0" && XNetUtility.CheckSerial_ComStart0 != null && !XNetUtility.CheckSerial_ComStart0()))
                {
                    str += Lang("不支持的串口号COM0，已被删除_en:has been deleted because of unsupport COM");

                    _lst_tmp.RemoveAt(i);
                    count--;
                }
                else if (int.TryParse(_lst_tmp[i].Name.Substring(3), out var num) && num > comNum)
                {
                    str += string.Format("{0}{1}\r\n", _lst_tmp[i].Name, Lang("超过本机型支持的串口数量，已被删除_en: has been deleted because of more than this PLC's support Com Numbers,"));

                    _lst_tmp.RemoveAt(i);
                    count--;
                }
            }

            if (!str.Equals(""))
                MessageBox.Show(str, Lang("提示信息_en:Hint"));

            str = string.Empty;
            for (int i = 0; i < count; i++)
            {
                // Each remaining entry is replaced by the configuration read from the PLC for its
                // port name.
                XNetworkConfig config = XNetworkConfig.Read(rw, _lst_tmp[i].Name);
                if (config == null)
                {
                    str += _lst_tmp[i].Name + " ";

                    // The i-- makes the next pass look at the same index, which now holds the
                    // following entry. Example: with COM1 and COM2 and COM1 unreadable, COM2 moves
                    // to index 0 and is read next.
                    _lst_tmp.RemoveAt(i--);
                    count--;
                }
                else
                    _lst_tmp[i] = config;
            }
            uiConfigList1.Init(_lst_tmp);

            if (!str.Equals(""))
                MessageBox.Show(Lang(string.Format("PLC {0}的网络类型为{1},软件无法读取，请使用配置工具读取_en: PLC {0} net type is {1},please use config tool to read", str, SupportNetType.XNet)), Lang("提示信息_en:Hint"));
        }

        private static string Lang(string str)
        {
            // Every message here holds two languages in one string, marked by _en:, and
            // XNetUtility.NationString resolves it to the text to show.
            return XNetUtility.NationString(str);
        }
    }
}
