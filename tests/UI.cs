using System.Windows.Forms;
using Xunit;

// Windows Forms and the shared settings (Nation, CheckSerial_ComStart0) want one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XNetSocketClient.Tests
{
    static class UI
    {
        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }

        /// <summary>Shows a UIConfig_Network filling the form.</summary>
        public static UIConfig_Network Open(Form form)
        {
            var ui = new UIConfig_Network { Dock = DockStyle.Fill };
            form.Controls.Add(ui);
            form.Show();
            return ui;
        }
    }
}
