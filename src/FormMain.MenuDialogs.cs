using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MW3
{
    public partial class FormMain
    {
        /// <summary>
        /// File > Import: the conversion wizard turns an old script into a script for the device
        /// chosen in it, built for unit -1 (no unit). It is opened the way File > Open opens a
        /// script whose unit is unknown: as the offline script of that device, which can then be
        /// assigned to a connected unit or saved. The device's PID is the first value of the
        /// script's device descriptor line.
        /// </summary>
        private void ImporttoolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!RemoveOfflineDevices(null))
                return;

            string script = ScriptConverter.ShowConverter(this);
            if (string.IsNullOrEmpty(script))
                return;

            Match m = Regex.Match(script, @"Dim MyDevice As Integer\(\) = \{([0-9]+),");
            if (m.Success)
                InitializeDevice_Offline(System.Convert.ToInt32(m.Groups[1].Value), -1, script);
        }

        /// <summary>
        /// Tools > Large Key Wizard. largeKeySetMode keeps key presses away from the scripts while
        /// the wizard reads the held keys; the wizard clears it when it closes.
        /// </summary>
        private void LargeKeyWizardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            largeKeySetMode = true;
            _oFormLargeKeyWizard = new largeKeyWizard(this);
            _oFormLargeKeyWizard.ShowDialog(this);
        }

        private void MyPrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            e.HasMorePages = MyDataGridViewPrinter.DrawDataGridView(e.Graphics);
        }

        /// <summary>
        /// File > Print Preview of the macro list.
        /// </summary>
        private void pPreviewtoolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetupPrinting();
            PrintPreviewDialog preview = new PrintPreviewDialog();
            preview.Document = MyPrintDocument;
            preview.ShowDialog(this);
        }

        /// <summary>
        /// File > Print of the macro list, on the printer chosen in the print dialog.
        /// </summary>
        private void printStripMenuItem_Click(object sender, EventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
            printDialog.Document = MyPrintDocument;
            printDialog.AllowSomePages = false;
            if (printDialog.ShowDialog(this) != DialogResult.OK)
                return;
            SetupPrinting();
            MyPrintDocument.Print();
        }

        /// <summary>
        /// A new printer of the list view's grid, titled with the active device.
        /// </summary>
        private void SetupPrinting()
        {
            MyPrintDocument.DocumentName = APPNAME + " Macros - " + IM.actDevName;
            // Mono's preview leaves its own controller in the document and keeps one that is there.
            MyPrintDocument.PrintController = new StandardPrintController();
            MyDataGridViewPrinter = new DataGridViewPrinter(dgw, MyPrintDocument, MyPrintDocument.DocumentName);
        }
    }
}
