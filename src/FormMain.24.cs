using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MW3
{
    public partial class FormMain
    {
        // PENDING: skeletons for the owner to fill in.
        private void AppInfoDisplay() { }
        private string GetPathToDelete() { return ""; }
        private void SaveFilePathToDelete(string path) { }
        private void PowerModeChanged(object sender, PowerModeChangedEventArgs e) { }
        private void SessionEnding(object sender, SessionEndingEventArgs e) { }
        private void AutoStartGUI() { }

        private void AppytoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void CheckUpdateStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // PENDING
        }

        private void FormMain_Resize(object sender, EventArgs e)
        {
            // PENDING
        }

        private void FormMain_Shown(object sender, EventArgs e)
        {
            // PENDING
        }

        private void FormMain_VisibleChanged(object sender, EventArgs e)
        {
            // PENDING
        }

        private void HelpMeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void ReadDevicetoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void WriteTotoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void ZoomViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void aboutMacroworks3ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void advancedHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void changeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void defaultFontToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void deviceModeConverterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void fontDialog1_Apply(object sender, EventArgs e)
        {
            // PENDING
        }

        private void functionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void hardwareModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void labelGUIMode_DoubleClick(object sender, EventArgs e)
        {
            // PENDING
        }

        private void layoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void listToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void panelForm_DoubleClick(object sender, EventArgs e)
        {
            // PENDING
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void softwareModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void statusStrip1_DoubleClick(object sender, EventArgs e)
        {
            // PENDING
        }

        private void sysTrayIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // PENDING
        }

        private void sysTrayIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // PENDING
        }

        private void tabControlViews_SelectedIndexChanged(object sender, EventArgs e)
        {
            // PENDING
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void toolStripMenuItem_About_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void toolStripMenuItem_Exit_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void toolStripStatusLabelKeyboardLanguage_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void unitIDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }
    }
}
