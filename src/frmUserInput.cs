using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class frmUserInput : Form
    {
        public void textBox_DragDrop(object sender, DragEventArgs e) { }
        public void textBox_DragOver(object sender, DragEventArgs e) { }
        public void trackBar_Scroll(object sender, EventArgs e) { }
        public void radioButton_CheckedChanged(object sender, EventArgs e) { }
    }
}
