/*
 * Fills a ComboBox from strings and wraps a CheckBox, ComboBox or TextBox in a BindFuncObj that
 * holds a getter and a setter for the control's value.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.ServiceProcess;

namespace XNetSocketClient
{
    class UIHelper
    {
        public static void InitCombox(ComboBox box, IEnumerable<string> ie)
        {
            box.Items.Clear();
            foreach (string info in ie)
            {
                box.Items.Add(info);
            }
        }
        public static BindObj ToBind(CheckBox chk)
        {
            // The delegates capture the control, so reads and writes go to it directly; the setter
            // casts, so a value that is not a bool throws InvalidCastException.
            return new BindFuncObj(delegate
            {
                return chk.Checked;
            }, delegate(object val) { chk.Checked = (bool)val; });
        }
        public static BindObj ToBind(ComboBox comb)
        {
            return new BindFuncObj(delegate
            {
                return comb.Text;
            }, delegate(object val) { comb.Text = (string)val; });
        }
        public static BindObj ToBind(TextBox txt)
        {
            return new BindFuncObj(delegate
            {
                return txt.Text;
            }, delegate(object val) { txt.Text = (string)val; });
        }
    }
}
