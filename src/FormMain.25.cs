using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace MW3
{
    public partial class FormMain
    {
        private void ImporttoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void LargeKeyWizardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void MyPrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // PENDING
        }

        private void pPreviewtoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void printStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }
    }
}
