using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using PIETools.UI.Input;

namespace MW3
{
    public partial class FormMain
    {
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

        private void HandleKeyEvent(object sender, PIKeyEventArgs e)
        {
            // PENDING
        }

        private void HelpMeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void ImporttoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void KeyboardGlobalHook_KeyDown(object sender, PIKeyEventArgs e)
        {
            // PENDING
        }

        private void KeyboardGlobalHook_KeyPress(object sender, PIKeyEventArgs e)
        {
            // PENDING
        }

        private void KeyboardGlobalHook_KeyUp(object sender, PIKeyEventArgs e)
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

        private void ReadDevicetoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void RecPause_CheckedChanged(object sender, EventArgs e)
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

        private void buttonClearAll_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void changeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PENDING
        }

        private void comboBoxApps_DropDown(object sender, EventArgs e)
        {
            // PENDING
        }

        private void comboBoxApps_DropDownClosed(object sender, EventArgs e)
        {
            // PENDING
        }

        private void comboBoxApps_MouseDown(object sender, MouseEventArgs e)
        {
            // PENDING
        }

        private void comboBoxApps_SelectedIndexChanged(object sender, EventArgs e)
        {
            // PENDING
        }

        private void comboBoxApps_SelectedIndexChanging(object sender, CancelEventArgs e)
        {
            // PENDING
        }

        private void comboBoxLayers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // PENDING
        }

        private void comboBoxLayers_SelectedIndexChanging(object sender, CancelEventArgs e)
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

        private void pPreviewtoolStripMenuItem_Click(object sender, EventArgs e)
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

        private void printStripMenuItem_Click(object sender, EventArgs e)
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

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // PENDING
        }

        private void textBox_press_Enter(object sender, EventArgs e)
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

        private void treeComboScope_DataFill(object sender, TreeNodeCollection nodes)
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
