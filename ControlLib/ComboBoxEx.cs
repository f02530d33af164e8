using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Combo box whose selection change can be refused. SelectedIndexChanging is raised before
    /// SelectedIndexChanged, with SelectedIndex and SelectedItem already showing the new item;
    /// when a handler cancels it, the old index comes back and SelectedIndexChanged is not raised.
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
        private int acceptedIndex = -1;
        private bool reverting = false;

        public event CancelEventHandler SelectedIndexChanging;

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (reverting) return;
            if (SelectedIndex != acceptedIndex)
            {
                CancelEventArgs ce = new CancelEventArgs();
                if (SelectedIndexChanging != null) SelectedIndexChanging(this, ce);
                // The old index is put back only while it still names an item.
                if (ce.Cancel && acceptedIndex < Items.Count)
                {
                    reverting = true;
                    try
                    {
                        SelectedIndex = acceptedIndex;
                    }
                    finally
                    {
                        reverting = false;
                    }
                    return;
                }
                acceptedIndex = SelectedIndex;
            }
            base.OnSelectedIndexChanged(e);
        }
    }
}
