/*
 * Helpers for hex dumps of buffers, running code on the UI thread, and byte swapping.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace XNetSocketClient
{
    class XNetHelper
    {
        public static string ToString<T>(T[] buf, int size)
        {
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < size; i++)
            {
                // Hex is padded to two digits and each value gets a trailing comma, so {0x0A,
                // 0xFF} gives "0A,FF,".
                string v = string.Format("{0:X}", buf[i]);
                if (v.Length == 1)
                {
                    v = "0" + v;
                }
                str.Append(v);
                str.Append(",");
            }
            return str.ToString();
        }

        public static void Invoke(Action act)
        {
            // Needs at least one open form; Invoke runs the action on that form's thread and waits
            // for it to finish.
            Application.OpenForms[0].Invoke(act);
        }

        public unsafe static ushort Swap(ushort val)
        {
            byte* p = (byte*)&val;
            // On a little-endian host this swaps the two bytes: 0x1234 becomes 0x3412.
            return (ushort)((*p << 8) | *(p + 1));
        }

    }
}
