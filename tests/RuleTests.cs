/*
 * Checks library rules that need no network: SLP config block packing, device ID parsing and
 * formatting in both byte layouts, dotted address strings, language choice in NationString, error
 * tables and value binding. The file ends with a Windows Forms check of the network config screen.
 * NationString_PicksTheLanguage changes the shared Nation and the UI culture and restores both in
 * a finally block, which matters because the assembly runs its tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace XNetSocketClient.Tests
{
    public class RuleTests
    {
        [Fact]
        public void SlpBlock_RoundTrip()
        {
            // With eth 5, save 2, three names, two user names, an IP and a server name, the buffer
            // comes out exactly TOTAL_LEN long.
            var buf = XNetConfig_SLP.ToBuf(true, 5, 2, "user", "upsw", "dpsw", new List<string> { "alice", "bob" }, "192.168.1.20", "relay.local");
            Assert.Equal(XNetConfig_SLP.TOTAL_LEN, buf.Length);
            // remote enable is bit 7 of the first byte, the ethernet number the bits below it
            Assert.Equal(0x85, buf[0]);

            bool enable; int eth, save; string name, upsw, dpsw, ip, server; List<string> users;
            // FromBuf must return every field, with the user list in its original order.
            XNetConfig_SLP.FromBuf(buf, out enable, out eth, out save, out name, out upsw, out dpsw, out users, out ip, out server);
            Assert.True(enable);
            Assert.Equal(5, eth);
            Assert.Equal(2, save);
            Assert.Equal(new[] { "user", "upsw", "dpsw" }, new[] { name, upsw, dpsw });
            Assert.Equal(new[] { "alice", "bob" }, users);
            Assert.Equal("192.168.1.20", ip);
            Assert.Equal("relay.local", server);
        }

        [Fact]
        public void DeviceIdStrings_BothLayouts()
        {
            // The nine leading digits may come without dashes. They pack as 0,3 for 003, then one
            // zero byte for each 000 group, 1A2B as two hex bytes and 0042 as decimal 42, followed
            // by two zero bytes.
            var buf = new XNetConnectParams(0, DeviceType.PLC_XD, "003000000-1A2B-0042", null).DevID;
            Assert.Equal(new byte[] { 0, 3, 0, 0, 0x1A, 0x2B, 0, 42, 0, 0 }, buf);
            string id;
            // true selects the big-endian layout, and formatting puts the dashes back.
            XNetUtility.ToDevIDString(true, buf, out id);
            Assert.Equal("003-000-000-1A2B-0042", id);
            // the other layout is little-endian with the model before the serial
            XNetUtility.ToDevIDString(false, new byte[] { 20, 0, 2, 1, 0x2B, 0x1A, 42, 0, 0, 0 }, out id);
            // Trace: 20,0 gives 020, byte 2 gives the third group 002 and byte 3 the second group
            // 001. Then 0x2B,0x1A gives 1A2B and 42,0 gives 0042.
            Assert.Equal("020-001-002-1A2B-0042", id);

            // An ID with too few groups is refused, and the message echoes the whole input.
            var ex = Assert.Throws<Exception>(() => new XNetConnectParams(0, DeviceType.PLC_XD, "003-000-1A2B", null));
            Assert.Equal("dev id invalid:003-000-1A2B", ex.Message);
        }

        [Fact]
        public void ConnectParams_FromAddress()
        {
            // Each dotted part is one byte: 1 and 2 form NetAddr 0x0102, and 3 and 4 form DevAddr
            // 0x0304. PLC_XE stores Type 4.
            var p = new XNetConnectParams("1.2.3.4", DeviceType.PLC_XE);
            Assert.Equal(0x0102, p.NetAddr);
            Assert.Equal(0x0304, p.DevAddr);
            Assert.Equal(4, p.Type);
            // Only two parts are not enough, so the constructor throws.
            Assert.Equal("invalid address:1.2", Assert.Throws<Exception>(() => new XNetConnectParams("1.2", DeviceType.PLC_XD)).Message);
        }

        [Fact]
        public void NationString_PicksTheLanguage()
        {
            // With Nation as zh, the text before _en: is chosen.
            Assert.Equal("中文", XNetUtility.NationString("中文_en:English"));
            var culture = Thread.CurrentThread.CurrentUICulture;
            // SetCultureInfo switches the thread's UI culture, after which NationString picks the
            // part after _en:.
            XNetUtility.SetCultureInfo("en-US");
            try
            {
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("English", XNetUtility.NationString("中文_en:English"));
                // Text without the marker comes back whole.
                Assert.Equal("plain", XNetUtility.NationString("plain"));
            }
            finally
            {
                // Both the shared Nation and the thread culture are put back, so later tests start
                // from zh again.
                XNetUtility.Nation = "zh";
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void ErrTables_HiddenAndUnknownCodes()
        {
            // a code the table does not show passes quietly
            XNetErr.Check(XNetErr.Common_find_device, 0x03);
            // Code 0x30 in the BitWord table throws, and the message is the table prefix plus
            // "Unknow Error:48". GetErrInfo(ErrNo) gives the text without the prefix, and code 0
            // gives no text at all.
            var ex = Assert.Throws<XNetException>(() => XNetErr.Check(XNetErr.Common_BitWord, 0x30));
            Assert.Equal("BWO请求,Unknow Error:48!", ex.Message);
            Assert.Equal("Unknow Error:48", XNetException.GetErrInfo(ex.ErrNo));
            Assert.Equal("", XNetException.GetErrInfo(0));
        }

        [Fact]
        public void BindPairs_MoveConvertedValues()
        {
            // The converter sits on the dest side, so SourceToDest parses "21" and doubles it to
            // 42.
            object text = "21", number = null;
            var binds = new BindCollection { new BindPair(
                new BindFuncObj(() => text, v => text = v),
                new BindFuncObj(() => number, v => number = v).AddConverter(v => int.Parse((string)v) * 2)) };
            binds.SourceToDest();
            Assert.Equal(42, number);
            // No converter runs on the way back, so the int 42 itself lands in text.
            binds.DestToSource();
            Assert.Equal(42, text);
        }

        [Fact]
        public void ConfigScreen_OpensWithItsThreeParts()
        {
            // Disposing the form at the end of the block also disposes the config screen added to
            // it.
            using (var form = new Form())
            {
                var ui = UI.Open(form);
                // Loading one network config shows the list and the Modbus panel and hides the
                // Free panel. The Modbus panel offers 23 baud rates with RTU preset.
                ui.DataToTempData(new ConfigDataList { XNetworkConfig.Create() });

                Assert.True(UI.Find<Control>(form, "uiConfigList1").Visible);
                var modbus = UI.Find<Control>(form, "uiConfig_Network_Modbus1");
                Assert.True(modbus.Visible);
                Assert.False(UI.Find<Control>(form, "uiConfig_Network_Free1").Visible);
                Assert.Equal(23, UI.Find<ComboBox>(modbus, "combBaudrate").Items.Count);
                Assert.Equal("RTU", UI.Find<ComboBox>(modbus, "combMode").Text);
                Assert.Equal("Modbus", UI.Find<GroupBox>(modbus, "groupBox1").Text);
            }
        }
    }
}
