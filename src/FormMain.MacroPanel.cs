/*
 * Runs the macro-editing panel of the main form: it builds the function tree and the macro list
 * grid, copies macro lists into the per-button image data, and moves a key in and out of
 * programming mode. Most helpers first check InvokeRequired and, if set, call themselves again
 * through the form's Invoke, which blocks the calling thread until the UI thread has done the
 * work. SetMacroPanel is the entry point: it opens editing for a key, closes it, or saves or
 * cancels the open key and then calls itself again for the new one. The methods share form state
 * such as programming, currentButton, scope, Recorded, dgw, TWmacro and activeTextBox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Text;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ControlLib;
using Interfaces;
using Microsoft.VisualBasic;
namespace MW3 {
    public partial class FormMain : Form, PIEHid32Net.PIEDataHandler, PIEHid32Net.PIEErrorHandler, Interfaces.MW3 {

        private delegate void DisposeControlDelegate(Control c);

        private void DisposeControl(Control c)
        {
            if (c.InvokeRequired)
            {
                DisposeControlDelegate d = new DisposeControlDelegate(DisposeControl);
                // The check is made on c, but the call is queued through the form. Invoke waits,
                // so the control is disposed before the caller goes on.
                this.Invoke(d, new object[] { c });
            }
            else
            {
                c.Dispose();
            }
        }

        private delegate void AddNodeToTreeViewDelegate(TreeView tw, string s);

        private void AddNodeToTW(TreeView tw, string s)
        {
            if (tw.InvokeRequired)
            {
                AddNodeToTreeViewDelegate d = new AddNodeToTreeViewDelegate(AddNodeToTW);
                this.Invoke(d, new object[] { tw, s });
            }
            else
            {
                // Adds a root node whose text is s.
                tw.Nodes.Add(s);
            }

        }

        private delegate void ExpandFirstLevelTreeNodesDelegate();

        private void ExpandFirstLevelTreeNodes()
        {
            if (TWmacro.InvokeRequired)
            {
                ExpandFirstLevelTreeNodesDelegate d = new ExpandFirstLevelTreeNodesDelegate(ExpandFirstLevelTreeNodes);
                this.Invoke(d, new object[] { });
            }
            else
            {
                // This needs TWmacro to have at least one root node, because indexing an empty
                // node collection throws ArgumentOutOfRangeException.
                TWmacro.Nodes[0].Expand();
            }
        }

        private delegate void PopulateFunctionsTreeDelegate(TreeNode nodeParent, TreeNode nodeChild);

        private void AddTreeNode(TreeNode nodeParent, TreeNode nodeChild)
        {
            // The thread check is made on panelFunctionTreeView, while the node is added to
            // nodeParent. Both are expected to live on the form's UI thread.
            if (panelFunctionTreeView.InvokeRequired)
            {
                PopulateFunctionsTreeDelegate d = new PopulateFunctionsTreeDelegate(AddTreeNode);
                this.Invoke(d, new object[] { nodeParent, nodeChild });
            }
            else
            {
                nodeParent.Nodes.Add(nodeChild);
            }
        }

        private delegate void AddControlToContainerDelegate(string Name);

        private void AddTWToFunctionsPanel(string Name)
        {
            if (panelFunctionTreeView.InvokeRequired)
            {
                AddControlToContainerDelegate d = new AddControlToContainerDelegate(AddTWToFunctionsPanel);
                this.Invoke(d, new object[] { Name });
            }
            else
            {
                // Each call creates a new TreeView and overwrites TWmacro. Code that uses TWmacro
                // afterwards therefore works on this newest tree.
                TWmacro = new TreeView();
                TWmacro.Name = "TreeView_" + Name;
                TWmacro.Dock = DockStyle.Fill;
                TWmacro.ShowLines = false;
                TWmacro.AllowDrop = true;
                TWmacro.Enabled = true;
                // Wires up drag-and-drop between nodes, double-click on a node and the
                // BeforeSelect check, so the tree is usable as soon as it has been added to the
                // panel.
                TWmacro.ItemDrag += new ItemDragEventHandler(twMacro_ItemDrag);
                TWmacro.DragEnter += new DragEventHandler(twMacro_DragEnter);
                TWmacro.DragDrop += new DragEventHandler(twMacro_DragDrop);
                TWmacro.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(twMacro_DoubleClick);
                TWmacro.BeforeSelect += new TreeViewCancelEventHandler(twBeforeSelect);
                TWmacro.TabStop = true;
                TWmacro.TabIndex = 0;
                panelFunctionTreeView.Controls.Add(TWmacro);
            }
        }

        private delegate void AddDGWToListViewDelegate();

        private void AddDataGridViewToListView()
        {
            if (tabPageListView.InvokeRequired)
            {
                AddDGWToListViewDelegate d = new AddDGWToListViewDelegate(AddDataGridViewToListView);
                this.Invoke(d, new object[] { });
            }
            else
            {
                // Replaces dgw with a fresh grid bound to the table that LoadMacroTable returns.
                // ListView_SelectRow later casts DataSource back to a DataTable.
                dgw = new DataGridView();
                dgw.Dock = DockStyle.Fill;

                dgw.Name = "dataGridView1";

                dgw.Font = ff;
                dgw.DataSource = LoadMacroTable();

                dgw.BorderStyle = BorderStyle.Fixed3D;
                dgw.BackgroundColor = Color.LightSteelBlue;
                dgw.AllowUserToAddRows = false;
                dgw.AllowUserToDeleteRows = false;
                dgw.AllowUserToOrderColumns = true;
                // The grid is read-only and selects one full row at a time. Rows are picked by
                // double-clicking a row header or by clicking a cell.
                dgw.ReadOnly = true;

                dgw.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
                dgw.MultiSelect = false;

                dgw.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
                dgw.AllowUserToResizeColumns = true;
                dgw.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

                dgw.AllowUserToResizeRows = false;
                dgw.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.EnableResizing;
                dgw.RowHeadersWidth = 21;
                dgw.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

                dgw.RowsDefaultCellStyle.BackColor = Color.Bisque;
                dgw.AlternatingRowsDefaultCellStyle.BackColor = Color.Beige;

                dgw.RowHeaderMouseDoubleClick += new DataGridViewCellMouseEventHandler(dataGridView_RowHeaderMouseDoubleClick);
                // Type.GetType("Mono.Runtime") is non-null only when running on Mono. Only in that
                // case is an extra grid-wide MouseDoubleClick handler attached.
                if (Type.GetType("Mono.Runtime") != null) dgw.MouseDoubleClick += new MouseEventHandler(dataGridView_MouseDoubleClick);
                dgw.CellMouseClick += new DataGridViewCellMouseEventHandler(dataGridView_CellMouseClick);

                tabPageListView.Controls.Add(dgw);
            }
        }

        private void UpdateGraphicsWithHW_scr(int CiD, ControlLib.ButtonData.Macro ButtonMacro)
        {
            if (ButtonMacro == null) return;

            // Looks for the first entry in IM whose CID matches and writes the same index in
            // IMFull. This relies on IMFull being at least as long and holding the same button at
            // each index.
            for (int i = 0; i < IM.ImageDataList.Count(); i++)
            {
                if (IM.ImageDataList[i].CID == CiD)
                {
                    // IM and IMFull each get their own one-element list, both holding the same
                    // macro object.
                    IM.ImageDataList[i].MacroLibHW_scr = new List<ControlLib.ButtonData.Macro>() { ButtonMacro };
                    IMFull.ImageDataList[i].MacroLibHW_scr = new List<ControlLib.ButtonData.Macro>() { ButtonMacro };
                    break;
                }
            }
        }

        private void UpdateGraphicsWithHW_dev(int CiD, List<ControlLib.ButtonData.Macro> macroList)
        {
            if (macroList == null) return;

            for (int i = 0; i < IM.ImageDataList.Count(); i++)
            {
                if (IM.ImageDataList[i].CID == CiD)
                {
                    // Here, unlike the single-macro overload, IM and IMFull end up sharing one
                    // list instance. A later change to that list is seen through both.
                    IM.ImageDataList[i].MacroLibHW_dev = macroList;
                    IMFull.ImageDataList[i].MacroLibHW_dev = macroList;
                    break;
                }
            }
        }

        private void UpdateGraphicsWithHW_scr(int CiD, List<ControlLib.ButtonData.Macro> macroList)
        {
            // This overload also ignores an empty list and keeps the previous one. The _dev and SW
            // versions store an empty list as given.
            if (macroList == null || macroList.Count() == 0) return;

            for (int i = 0; i < IM.ImageDataList.Count(); i++)
            {
                if (IM.ImageDataList[i].CID == CiD)
                {
                    IM.ImageDataList[i].MacroLibHW_scr = macroList;
                    IMFull.ImageDataList[i].MacroLibHW_scr = macroList;
                    break;
                }
            }
        }

        private void UpdateGraphicsWithSW(int CiD, List<ControlLib.ButtonData.Macro> macroList, XKButton xkb)
        {
            if (macroList == null) return;

            for (int i = 0; i < IM.ImageDataList.Count(); i++)
            {

                if (IM.ImageDataList[i].CID == CiD)
                {
                    IM.ImageDataList[i].MacroLibSW = macroList;
                    // MultiKey is copied from xkb only when a button is passed in. With a null
                    // xkb, only the macro list changes.
                    if (xkb != null) IM.ImageDataList[i].MultiKey = xkb.MultiKey;

                    IMFull.ImageDataList[i].MacroLibSW = macroList;
                    if (xkb != null) IMFull.ImageDataList[i].MultiKey = xkb.MultiKey;
                    break;
                }
            }
        }

        private delegate bool FormHasFocus(Form form);

        private bool isFormFocused(Form form)
        {
            if (form.InvokeRequired)
            {
                FormHasFocus d = new FormHasFocus(isFormFocused);
                // Invoke returns object, so the Focused value read on the UI thread is cast back
                // to bool.
                return (bool)this.Invoke(d, new object[] { form });
            }
            else
            {
                return form.Focused;
            }
        }

        // Threadsafe
        private delegate void SetCursorCallback(Control c, Cursor type);
        public void SetMouseCursor(Control c, Cursor type)
        {
            if (c.InvokeRequired)
            {
                SetCursorCallback d = new SetCursorCallback(SetMouseCursor);
                this.Invoke(d, new object[] { c, type });
            }
            else
            {
                c.Cursor = type;
            }
        }
        #region Public/Private Methods

        public void UpdateButtonData(int pid, int uid, int devid, string buttoName, bool progWndOpen)
        {
            XKDevice XKdevice = GetXKDevice(pid, uid, devid);
            // Buttons are matched by name only. Every ButtonData with that name in IM or IMFull
            // gets the flag, whichever device it belongs to.
            foreach (XKButton XKButton in XKdevice.XKControl.XKbutton)
            {
                if (XKButton.Name == buttoName)
                {
                    foreach (ButtonData bd in IM.ImageDataList)
                        if (bd.Name == buttoName)
                            bd.ProgWndOpen = progWndOpen;
                    foreach (ButtonData bd in IMFull.ImageDataList)
                        if (bd.Name == buttoName)
                            bd.ProgWndOpen = progWndOpen;
                }
            }
        }
        #endregion

        private bool CheckForWholeKeymacro()
        {
            // Scans every macro line recorded for the current scope and stops at the first
            // scriplet marked wholekey. With no recorded lines the result is false.
            foreach (KeyValuePair<string, List<MacroLine>> kvp in Recorded[scope])
            {
                foreach (MacroLine m in kvp.Value)
                {
                    if (m.Scriplet != null && m.Scriplet.wholekey) return true;
                }
            }
            return false;
        }

        private bool CheckForChangedMacro()
        {
            foreach (KeyValuePair<string, List<MacroLine>> kvp in Recorded[scope])
            {
                foreach (MacroLine m in kvp.Value)
                {
                    // Returns true at the first edited line. SetMacroPanel uses this to choose
                    // between saving and cancelling.
                    if (m.Edited) return true;
                }
            }
            return false;
        }

        private void ListView_SelectRow(string KeyName)
        {
            DataTable dt = (System.Data.DataTable)dgw.DataSource;
            // The grid has the table's rows only once it has been made (the list view shown), so
            // no row is selected before that.
            for (int i = 0; i < dt.Rows.Count && i < dgw.Rows.Count; i++)
            {
                // Compares the cells' text with the key and the default scope; the Application
                // column holds the process name, as LoadMacroTable fills it. The loop does not stop
                // at the first match, so the last matching row wins.
                if (dt.Rows[i][0].Equals(KeyName) &&
                    dt.Rows[i][1].Equals(scope_def.layer.DisplayName) &&
                    dt.Rows[i][2].Equals(scope_def.app.ProcessName))
                {
                    // Setting CurrentCell selects that row in the grid. dgwCurrRow keeps its index
                    // for later use.
                    dgw.CurrentCell = dgw.Rows[i].Cells[1];
                    dgwCurrRow = i;
                }
            }
        }

        // all button info passed to program
        public void SetMacroPanel(int pid, int uid, int devID, string keyName, string layer, string app)
        {
            if (this.InvokeRequired)
            {
                SetMacroPanelDelegate d = new SetMacroPanelDelegate(SetMacroPanel);
                this.Invoke(d, new object[] { pid, uid, devID, keyName, layer, app });
            }
            else
            {
                // In prohibited mode the call returns before the cursor changes, so nothing about
                // the panel is altered.
                if (ProhibitedMode)
                {
                    return;
                }
                SetMouseCursor(this, Cursors.WaitCursor);
                // There are three cases. Programming a different key saves or cancels first and
                // then calls again. Programming the same key closes editing. Not programming opens
                // editing for keyName.
                if (programming)
                    if (currentButton != keyName)
                    {
                        if (!CheckForChangedMacro())
                        {
                            // The repeated call reaches the opening branch only if BtnCancel_Click
                            // or BtnSave_Click has cleared programming. If programming is still
                            // set, the call takes this branch again.
                            BtnCancel_Click(null, null);
                            Thread.Sleep(50);
                            // The inner call restores the default cursor when it finishes. The
                            // outer call then sets the default cursor again at its end.
                            SetMacroPanel(pid, uid, devID, keyName, layer, app);
                        }
                        else
                        {
                            BtnSave_Click(null, null);
                            Thread.Sleep(50);
                            SetMacroPanel(pid, uid, devID, keyName, layer, app);
                        }
                    }
                    else
                    {
                        // Closing order: programming is cleared, the controls and recording are
                        // reset, the edit panel is hidden, and ProgWndOpen is cleared for this
                        // key. After that, the grid row selection and radio button tags are reset.
                        programming = false;
                        InitializeLayerAppComboBoxBGColors();
                        ResetControls(true);
                        Record(false);
                        panelMacroEditDefaultControls.Visible = false;
                        UpdateButtonData(pid, uid, devID, keyName, false);
                        IM.programming = false;
                        SetToolbar_EditMenu(false);
                        DGW_unselectRow();
                        ResetRadioButtonTags();
                    }
                else
                {
                    // currentButton is set before the layer and app lists are filled. The check
                    // below fails only if one of those calls changes currentButton.
                    currentButton = keyName;
                    PopulateLayers(pid, uid, devID, keyName);
                    PopulateApps(pid, uid, devID, keyName);
                    SelectLayerAndApp(layer, app);
                    if (currentButton == keyName)
                    {
                        programming = true;
                        ResetControls(false);
                        SetTextBoxBackColor();
                        ActivateTextBox(textBox_press);
                        // The button's macros are loaded before CheckLastMacroLine and
                        // InitializeTextBox run. InitializeTextBox then works on whatever text
                        // textBox_press holds at that point.
                        LoadButtonMacros(pid, uid, devID);
                        CheckLastMacroLine();
                        InitializeTextBox();
                        Record(true);
                        panelMacroEditDefaultControls.Visible = true;
                        UpdateButtonData(pid, uid, devID, keyName, true);
                        IM.programming = true;
                        // Enabling ends by selecting the key's grid row for the default scope and
                        // restoring focus.
                        ListView_SelectRow(keyName);
                        FocusActiveControl();
                    }
                }
                SetMouseCursor(this, Cursors.Default);
            }
        }

        private void FocusActiveControl()
        {
            if (controlFocused != null)
            {
                // A stored control is focused only if it is enabled and visible. Any exception
                // from setting ActiveControl is swallowed.
                if (controlFocused.Enabled && controlFocused.Visible)
                {
                    try
                    {
                        this.ActiveControl = controlFocused;
                    }
                    catch { }
                }
            }

            if (controlFocused == null)
            {
                // When nothing is stored, focus passes through labelButtonName before landing on
                // textBox_press, so ActiveControl really changes even if textBox_press already had
                // it.
                this.ActiveControl = labelButtonName;
                this.ActiveControl = textBox_press;
            }
            if (controlFocused == textBox_press)
            {
                this.ActiveControl = labelButtonName;
                this.ActiveControl = textBox_press;
            }
        }

        private void SetTextBoxBackColor()
        {
            textBox_press.BackColor = Color.White;
            textBox_release.BackColor = Color.White;

            textBox_press_descriptor.BackColor = Color.White;
            textBox_release_descriptor.BackColor = Color.White;
        }

        private void ActivateTextBox(MWRichTextBox rtb)
        {
            // activeTextBox records which box, press or release, is being edited.
            activeTextBox = rtb;
        }

        public void InitializeTextBox()
        {
            // Lines is empty for empty text, which gives index -1 and skips the selection step.
            int index = textBox_press.Lines.Count() - 1;

            if (index >= 0)
            {
                int lineLength = textBox_press.Lines[index].Length;
                // onur is set only while the selection below is being moved.
                onur = true;
                // This selects the last line, then collapses the caret to the end of the text. For
                // example, with text "A\nB", Lines is ["A","B"], lineLength is 1 and
                // SelectionStart is 3-1=2.
                textBox_press.SelectionStart = textBox_press.Text.Length - lineLength;
                textBox_press.SelectionLength = lineLength;
                textBox_press.HideSelection = true;
                textBox_press.Select(textBox_press.Text.Length, 0);
                onur = false;
            }
            // Clears the remembered last key down and last key press, so the next keystroke is not
            // compared with keys from before.
            lastDown = Keys.None;
            lastPress = Keys.None;
        }

        private string ReplaceDQwSQ(ref String source)
        {
            // Turns each doubled quote into one, so a""b becomes a"b. The string passed by ref is
            // not changed; the result is only returned.
            return source.Replace("\"\"", "\"");
        }

        private string ReplaceSQwDQ(ref String source)
        {
            // This is the inverse of ReplaceDQwSQ: a"b becomes a""b.
            return source.Replace("\"", "\"\"");
        }

        /// <summary>
        /// The greedy pattern captures everything from the first quote to the last. For x "say
        /// ""hi""", group 1 is say ""hi"", which becomes say "hi".
        /// </summary>
        private string CleanInput(string strIn)
        {
            // Replace specific double-double quotes with one quote.
            String strInCleaned = Regex.Match(strIn, "\"(.+)\"").Groups[1].Value;
            // If the input has no pair of quotes with at least one character between them, the
            // group is empty and the original input is returned unchanged.
            strInCleaned = ReplaceDQwSQ(ref strInCleaned);

            // If nothing left, should just use original input.
            if (!String.IsNullOrEmpty(strInCleaned)) return strInCleaned;
            else return strIn;
        }

    }//End Of FormMain
}
