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
    }
}
