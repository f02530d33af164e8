using System;
using System.Windows.Forms;

namespace MW3
{
    /// <summary>
    /// A window that holds a function's parameter controls (FormMain's onForm branches); its
    /// handlers keep the controls in step as the macro panel's handlers do.
    /// </summary>
    public class frmUserInput : Form
    {
        /// <summary>
        /// A dropped file puts its path (an installer shortcut's target) into the text box.
        /// </summary>
        public void textBox_DragDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop, false))
                return;
            string name = ((string[])e.Data.GetData(DataFormats.FileDrop, false))[0];
            string target = MsiShortcutParser.ParseShortcut(name);
            ((TextBox)sender).Text = string.IsNullOrEmpty(target) ? name : target;
        }

        public void textBox_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop, false) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Shows the track bar's value in its value box, whose name ends with the track bar's name.
        /// </summary>
        public void trackBar_Scroll(object sender, EventArgs e)
        {
            TrackBar tb = (TrackBar)sender;
            foreach (Control ctrl in Controls)
            {
                if (ctrl is TextBox && ctrl.Name.EndsWith("_" + tb.Name))
                    ctrl.Text = tb.Value.ToString();
            }
        }

        /// <summary>
        /// The choice is read from Checked when the parameters are collected; nothing to do here.
        /// </summary>
        public void radioButton_CheckedChanged(object sender, EventArgs e)
        {
        }
    }
}
