// Finds the PLC through the XNet server, writes and reads back a few D registers, then opens the
// serial-port settings screen, whose buttons read the settings from the PLC and write them to it.
// Start: mono Example.exe [ip=127.0.0.1] [port=2323]
using System;
using System.Windows.Forms;
using XNetSocketClient;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // English texts; the library's own default is Chinese
            XNetUtility.SetCultureInfo("en-US");
            string ip = args.Length > 0 ? args[0] : "127.0.0.1";
            int port = args.Length > 1 ? int.Parse(args[1]) : 2323;
            string errmsg;
            XNet xnet = XNet.FindLocalDevice(ip, port, DeviceType.PLC_XD, out errmsg);
            if (xnet == null)
            {
                Console.WriteLine(errmsg);
                return;
            }

            var comm = new XNetComm(xnet);
            comm.Write(PLCRegType.D, 0, new short[] { 10, 20, 30 });
            var words = new short[3];
            comm.Read(PLCRegType.D, 0, words);
            Console.WriteLine("D0..D2: " + string.Join(", ", words));

            var ui = new UIConfig_Network { Dock = DockStyle.Fill };
            ui.DataToTempData(new ConfigDataList());
            // 9 is the highest port of XNetConfigParams.SupportComNum
            var read = new Button { Text = "Read from PLC", Dock = DockStyle.Bottom };
            read.Click += (s, e) => ui.ReadFromPLC(comm, 9);
            var write = new Button { Text = "Write to PLC", Dock = DockStyle.Bottom };
            write.Click += (s, e) => ui.WriteToPLC(comm, true, 9);

            var form = new Form { Text = "Serial-port settings", Width = 640, Height = 400 };
            form.Controls.AddRange(new Control[] { ui, read, write });
            Application.Run(form);
            xnet.Disconnect();
        }
    }
}
