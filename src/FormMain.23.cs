using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using ControlLib;
using Microsoft.Win32;
using PIETools.UI.Input;

namespace MW3
{
    /// <summary>
    /// The macro panel's helpers and the small conversions the script code uses.
    /// </summary>
    public partial class FormMain
    {
        // PENDING: all bodies below are skeletons for the owner to fill in.
        private void FillScanHidMap() { }
        private string BinToHex(byte b) { return ""; }
        private byte HexToBin(string hex) { return 0; }
        private int BinaryToDecimal(string bin) { return 0; }
        private string GetLayerName(string line) { return ""; }
        private string TrimLeadingWhiteSpaces(string s) { return s; }
        private string TrimTrailingWhiteSpaces(string s) { return s; }
        private void UpdateRecorded(Scriplet s) { }
        private void UpdateRecMode_All() { }
        private void UpdateRecMode_Line(string textBoxName, int line) { }
        private void SetRadioButtonForRecMode(bool b) { }
        private void ResetControls(bool b) { }
        private void ResetRadioButtonTags() { }
        private void InitializeLayerAppComboBoxBGColors() { }
        private void PopulateLayers(int pid, int uid, int devID, string keyName) { }
        private void PopulateApps(int pid, int uid, int devID, string keyName) { }
        private void SelectLayerAndApp(string layer, string app) { }
        private void LoadButtonMacros(int pid, int uid, int devID) { }
        private void CheckLastMacroLine() { }
        private List<Layer> GetLayersForDevice(int pid, int uid, int devID) { return new List<Layer>(); }
        private void ClearAllGraphics() { }
        private void comboBoxSelectIndex(ComboBox comboBox, int index) { }
        private void comboBoxSelectValue(ComboBox comboBox, string value) { }
        private int CountMacro() { return 0; }
        private int CountMacro(SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>> macros) { return 0; }
        private List<string> AddHWMacroPi3(string hex, KeyState state, bool forScript) { return new List<string>(); }
        private void AddtoMacros(ref StringBuilder readable, ref StringBuilder writeable, ref string raw, bool forScript, ref List<string> lHWkeys) { }
        private void dataGridView_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e) { }
        private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e) { }

        private void HandleKeyEvent(object sender, PIKeyEventArgs e)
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

        private void RecPause_CheckedChanged(object sender, EventArgs e)
        {
            // PENDING
        }

        private void buttonClearAll_Click(object sender, EventArgs e)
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

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // PENDING
        }

        private void textBox_press_Enter(object sender, EventArgs e)
        {
            // PENDING
        }

        private void treeComboScope_DataFill(object sender, TreeNodeCollection nodes)
        {
            // PENDING
        }
    }
}
