using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace XNetSocketClient.Tests
{
    public class ConfigScreenTests
    {
        static XNetworkConfig_Modbus Modbus(string com)
        {
            return new XNetworkConfig_Modbus { ComNum = com, BaudRate = "115200", DataBits = "7", CheckBits = "Odd", StopBits = "2", ResponseTimeout = 500, StationNum = 17, Mode = "ASCII", SendDelayTime = 4, RetryTimes = 2 };
        }

        static XNetworkConfig_Free Free(string com)
        {
            return new XNetworkConfig_Free { ComNum = com, BaudRate_Free = "38400", DataBits = "8", CheckBits = "None", StopBits = "1.5", FrameTimeout = 20, ResponseTimeout = 1000, StartChar = "02", StopChar = "03", StartCharEnable = true, BufferBit = 1 };
        }

        static ConfigDataList Names(params string[] names)
        {
            var list = new ConfigDataList();
            list.AddRange(names.Select(n => new ConfigData { Name = n }));
            return list;
        }

        static string Fields(object o)
        {
            return o.GetType().Name + ":" + string.Join(",", o.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(o)));
        }

        /// <summary>Runs act and closes each message box it opens; returns their captions.</summary>
        static List<string> CloseMessageBoxes(Form owner, Action act)
        {
            var captions = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f != owner).ToList())
                    {
                        captions.Add(box.Text);
                        box.Close();
                    }
                };
                timer.Start();
                act();
            }
            return captions;
        }

        [Fact]
        public void WriteToPlc_ThenReadFromPlc()
        {
            var comm = new XNetComm(Server.Find(Server.Start()));
            using (var form = new Form())
            {
                var ui = UI.Open(form);
                ui.DataToTempData(new ConfigDataList { Modbus("COM1"), Free("COM2") });
                ui.WriteToPLC(comm, true, 9);

                var list = Names("COM1", "COM2");
                ui.DataToTempData(list);
                ui.ReadFromPLC(comm, 9);
                Assert.True(ui.TempDataToData());
                Assert.Equal(Fields(Modbus("COM1")), Fields(list[0]));
                Assert.Equal(Fields(Free("COM2")), Fields(list[1]));
                Assert.Equal(new[] { "COM1", "COM2" }, ui.GetUsedSerial());
            }
        }

        [Fact]
        public void WriteToPlc_OnlyActive()
        {
            var xnet = Server.Find(Server.Start());
            using (var form = new Form())
            {
                var ui = UI.Open(form);
                ui.DataToTempData(new ConfigDataList { Modbus("COM1"), Free("COM2") });
                ui.WriteToPLC(new XNetComm(xnet), false, 9);
            }
            var block = new byte[1];
            xnet.ConfigNetworkType_Read(1, true, 1, block);
            Assert.Equal((byte)SupportNetType.Modbus, block[0]);
            block[0] = 0;
            xnet.ConfigNetworkType_Read(1, true, 2, block);
            Assert.Equal(0, block[0]);
        }

        [Fact]
        public void DroppedEntries_AreReported()
        {
            var xnet = Server.Find(Server.Start());
            var comm = new XNetComm(xnet);
            xnet.ConfigNetworkType_Write(1, true, 3, new byte[] { (byte)SupportNetType.XNet });
            XNetUtility.CheckSerial_ComStart0 = () => false;
            try
            {
                using (var form = new Form())
                {
                    var ui = UI.Open(form);
                    ui.DataToTempData(new ConfigDataList { XNetworkConfig.Create(), Modbus("COM0"), Modbus("COM5"), Modbus("COM1") });
                    Assert.Equal(new[] { "提示信息" }, CloseMessageBoxes(form, () => ui.WriteToPLC(comm, true, 4)));
                    Assert.Equal(new[] { "COM1" }, ui.GetUsedSerial());

                    ui.DataToTempData(Names("COM0", "COM7", "COM3", "COM1"));
                    Assert.Equal(2, CloseMessageBoxes(form, () => ui.ReadFromPLC(comm, 5)).Count);
                    Assert.Equal(new[] { "COM1" }, ui.GetUsedSerial());

                    ui.DataToTempData(new ConfigDataList());
                    Assert.Single(CloseMessageBoxes(form, () => ui.ReadFromPLC(comm, 5)));
                }
            }
            finally
            {
                XNetUtility.CheckSerial_ComStart0 = null;
            }
        }

        [Fact]
        public void Editors_ReachTheConfigs()
        {
            using (var form = new Form())
            {
                var ui = UI.Open(form);
                var origin = new ConfigDataList { Modbus("COM1"), Free("COM2") };
                ui.DataToTempData(origin);
                var modbusUI = UI.Find<Control>(form, "uiConfig_Network_Modbus1");
                var freeUI = UI.Find<Control>(form, "uiConfig_Network_Free1");
                var list = UI.Find<ListBox>(form, "lstConfig");

                UI.Find<TextBox>(modbusUI, "txtRetryTimes").Text = "9";
                UI.Find<ComboBox>(modbusUI, "combBaudrate").Text = "57600";
                list.SelectedIndex = 1;
                Assert.True(freeUI.Visible);
                UI.Find<TextBox>(freeUI, "txtStartChar").Text = "AB";
                UI.Find<CheckBox>(freeUI, "chkStopChar").Checked = true;
                list.SelectedIndex = 0;
                Assert.Equal("9", UI.Find<TextBox>(modbusUI, "txtRetryTimes").Text);
                // RTU takes 8 data bits
                UI.Find<ComboBox>(modbusUI, "combMode").Text = "RTU";
                Assert.Equal("8", UI.Find<ComboBox>(modbusUI, "combDatabits").Text);

                // a new config takes a free port; a port another config holds is refused
                UI.Find<Button>(form, "btnAdd").PerformClick();
                var combCom = UI.Find<ComboBox>(modbusUI, "combCom");
                combCom.Text = "COM3";
                Assert.Equal("COM3", list.Items[2]);
                combCom.Text = "COM1";
                Assert.Equal("COM3", combCom.Text);

                ui.TempDataToData();
                var modbus = (XNetworkConfig_Modbus)origin[0];
                Assert.Equal(new object[] { "57600", (byte)9, "RTU", "8" }, new object[] { modbus.BaudRate, modbus.RetryTimes, modbus.Mode, modbus.DataBits });
                var free = (XNetworkConfig_Free)origin[1];
                Assert.Equal(new object[] { "AB", true }, new object[] { free.StartChar, free.StopCharEnable });
                Assert.Equal("COM3", ((XNetworkConfig_Modbus)origin[2]).ComNum);
            }
        }
    }
}
