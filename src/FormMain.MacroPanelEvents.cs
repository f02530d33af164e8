/*
 * Handles the macro panel of the main form. File-system watchers rescan the plugin folder or
 * rebuild the macro tree. Tree, radio-button and menu handlers switch recMode between key capture,
 * text, shortcut and function, and turn menu items on or off. Scriptlet handlers copy values from
 * input controls created in extendedPanelDetailView into Recorded[scope][keyState], where keyState
 * is the active rich text box's Tag and the entry index is the caret's line, so a text line and
 * its entry must be added or removed together. The remaining menu handlers exit, hide the window,
 * or open a .mw3 script for an offline device.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices; // required for using "DllImport"
using System.IO.Ports;
using PIEHid32Net;
using System.IO;
using System.Linq;
using PInput;
using System.Security.Principal;
using PIETools.UI.Input;
using Microsoft.JScript;
using System.Text.RegularExpressions;
using System.Collections;
using System.Text;
using Microsoft.VisualBasic;

using ErrLog = MW3.ErrorLog;
using Microsoft.Win32;
using ControlLib;
using System.Xml.Linq;
using Interfaces;

namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler , Interfaces.MW3
    {

        #region FileSystemWatchers

        /// <summary>
        /// Any change in the plugin folder triggers a full rescan with PluginServices.FindPlugins,
        /// so Plugins is replaced as a whole, not patched per file.
        /// </summary>
        void fsw_plugin_Changed(object sender, FileSystemEventArgs e)
        {
            Plugins = PluginServices.FindPlugins(Path.Combine(STARTDIR, PLUGIN_FOLDER));
        }

        void fsw_plugin_Created(object sender, FileSystemEventArgs e)
        {
            Plugins = PluginServices.FindPlugins(Path.Combine(STARTDIR, PLUGIN_FOLDER));
        }

        void fsw_plugin_Deleted(object sender, FileSystemEventArgs e)
        {
            Plugins = PluginServices.FindPlugins(Path.Combine(STARTDIR, PLUGIN_FOLDER));
        }

        void fsw_plugin_Renamed(object sender, RenamedEventArgs e)
        {
            Plugins = PluginServices.FindPlugins(Path.Combine(STARTDIR, PLUGIN_FOLDER));
        }


        /// <summary>
        /// Changes to a macro file's contents need no tree rebuild, since the tree reflects only
        /// file names and folders.
        /// </summary>
        void fsw_macro_Changed(object sender, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// The expand state is saved before the tree is disposed, then the tree is rebuilt from the
        /// macros folder with its first level expanded before that state is reapplied.
        /// </summary>
        void fsw_macro_Renamed(object sender, RenamedEventArgs e)
        {
            System.Windows.Forms.TreeView item = GetFuncTW();
            var nodesState = SaveTreeState(item);
            DisposeControl(item);
            PopulateMacroList();
            ExpandFirstLevelTreeNodes();
            RestoreTreeState(item, nodesState);
        }

        void fsw_macro_Deleted(object sender, FileSystemEventArgs e)
        {
            System.Windows.Forms.TreeView item = GetFuncTW();
            var nodesState = SaveTreeState(item);
            DisposeControl(item);
            PopulateMacroList();
            ExpandFirstLevelTreeNodes();
            RestoreTreeState(item, nodesState);
        }

        void fsw_macro_Created(object sender, FileSystemEventArgs e)
        {
            System.Windows.Forms.TreeView item = GetFuncTW();
            var nodesState = SaveTreeState(item);
            DisposeControl(item);
            PopulateMacroList();
            ExpandFirstLevelTreeNodes();
            RestoreTreeState(item, nodesState);
        }

        #endregion

        #region TreeView Events

        /// <summary>
        /// Looks for "&lt;node text&gt;.xml" in every folder under the macros folder, and starts a
        /// drag carrying the full file path as a string only when exactly one file matches. No
        /// match, or several files with the same name, leaves path empty and nothing is dragged.
        /// </summary>
        private void twMacro_ItemDrag(object sender, ItemDragEventArgs e)
        {
            string path = "";
            TreeNode selNode = (TreeNode)e.Item;
            string nodeName = selNode.Text;
            string[] list = Directory.GetFiles(Path.Combine(STARTDIR, MACROS_FOLDER), nodeName + ".xml", SearchOption.AllDirectories);
            if (list.Count() > 0)
            {
                if (list.Count() > 1)
                {
                    
                }
                else if (list.Count() == 1)
                    path = list[0];
            }
            if (path != null && path.Length > 0)
            {
                DragDropEffects dragResult = DoDragDrop(path, DragDropEffects.All);

                if (dragResult == DragDropEffects.All)
                {
                }
            }
        }

        private void twMacro_DragEnter(object sender, DragEventArgs e)
        {
        }
        private void twMacro_DragDrop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the application list for the active device's PID, UID and ID and the button now
        /// being edited.
        /// </summary>
        private void buttonAppRefresh_Click(object sender, EventArgs e)
        {
            int devPID = IM.actDevPID;
            int devUID = IM.actDevUID;
            int devID = IM.actDevID;
            PopulateApps(devPID, devUID, devID, currentButton);
        }

        /// <summary>
        /// Nodes drawn in GrayText are treated as disabled: cancelling here stops them from being
        /// selected.
        /// </summary>
        private void twBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode tn = e.Node;
            if (tn.ForeColor == SystemColors.GrayText)
            {
                e.Cancel = true;
            }
        }
        
        #endregion


        #region Macro Library Events

        /// <summary>
        /// Unlike the drag search, this one looks only under the folder named by the parent node's
        /// text. A top-level node has no Parent, so tn.Parent.Text throws and the empty catch ends
        /// the call with no effect.
        /// </summary>
        private void twMacro_DoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            string path = Path.Combine(STARTDIR, MACROS_FOLDER);
            string fullpath = "";
            TreeNode tn = e.Node;
            if (tn.ForeColor == SystemColors.GrayText)
            {
                return;
            }
            else
            {
                try
                {
                    var list = Directory.GetFiles(Path.Combine(path, tn.Parent.Text), tn.Text + ".xml", SearchOption.AllDirectories);
                    if (list.Count() > 0)
                    {
                        if (list.Count() > 1)
                        {

                        }
                        else if (list.Count() == 1)
                            fullpath = list[0];
                    }
                    if (fullpath != null && fullpath.Length > 0)
                    {
                        // Checking rb_function runs rb_function_CheckedChanged, which sets recMode
                        // to Function before HandleDragDrop loads the macro file.
                        if (recMode != RecordingMode.Function) //Re-evaluate hook window
                        {
                            rb_function.Checked = true;
                            SetRadioButtonForRecMode(false);
                        }
                        HandleDragDrop(fullpath);
                    }
                }
                catch {/* never mind*/ }
            }
        }
        #endregion
        #region Toolbar Events

        /// <summary>
        /// Only the macro tree TWmacro is covered; the tree is turned on again whenever Record runs
        /// in Function mode.
        /// </summary>
        private void EnableTreeViews()
        {
            TWmacro.Enabled = true;
        }
        private void DisableTreeViews()
        {
            TWmacro.Enabled = false;
        }

        /// <summary>
        /// Turns every item in the Edit menu drop-down on or off together.
        /// </summary>
        private void SetToolbar_EditMenu(bool enabled)
        {
            foreach (ToolStripItem item in editToolStripMenuItem.DropDownItems)
            {
                item.Enabled = enabled;
            }
        }
        private void EnableDeviceRotation(bool enabled)
        {
            RotatetoolStripMenuItem.Enabled = enabled;
        }
        private void EnableLargeKeyWizard(bool enabled)
        {
            LargeKeyWizardToolStripMenuItem.Enabled = enabled;
        }
        private void EnableApply(bool enabled)
        {
            AppytoolStripMenuItem.Enabled = enabled;
        }
        /// <summary>
        /// Hides or shows the Advanced menu rather than disabling it, as do the HW-mode and wizard
        /// helpers below, while the other helpers only change Enabled.
        /// </summary>
        private void EnableAdvProgramming(bool enabled)
        {
            advancedToolStripMenuItem.Visible = enabled;
        }
        private void EnableHWMode(bool enabled)
        {
            ReadDevicetoolStripMenuItem.Visible = enabled;
            WriteTotoolStripMenuItem.Visible = enabled;
            gUIModeToolStripMenuItem.Visible = enabled;
            labelGUIMode.Visible = enabled;
        }
        private void EnableWizards(bool enabled)
        {
            deviceModeConverterToolStripMenuItem.Visible = enabled;
            unitIDToolStripMenuItem.Visible = enabled;
            LargeKeyWizardToolStripMenuItem.Visible = enabled;
        }
        /// <summary>
        /// Covers New, Save, Save As, Print Preview and Print as one group.
        /// </summary>
        private void EnableNewSaveSaveAsPrint(bool enabled)
        {
            newToolStripMenuItem.Enabled = enabled;
            SaveToolStripMenuItem.Enabled = enabled;
            saveAsToolStripMenuItem.Enabled = enabled;
            pPreviewtoolStripMenuItem.Enabled = enabled;
            printStripMenuItem.Enabled = enabled;
        }
        #endregion

        #region Radio Button Events


        /// <summary>
        /// When checked with a null Tag, the mode is set up fully: a Text or Shortcut placeholder
        /// on the current line is removed, the record and pause buttons appear and the Edit menu is
        /// turned off. A non-null Tag makes this one change skip that setup and then clears the
        /// Tag. On uncheck the scriptlet is reset and the keyboard hook is stopped through
        /// Record(false).
        /// </summary>
        private void rb_keycapture_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_keycapture.Checked)
            {
                recMode = RecordingMode.KeyCapture;
                Record(true);
                if (rb_keycapture.Tag == null)
                {
                    MacroExistsCurrLine();
                    rbPause.Visible = true;
                    rbRecord.Visible = true;
                    SetToolbar_EditMenu(false);
                }
                else
                {
                    rb_keycapture.Tag = null;
                }
            }
            else
            {
                scriplet = new Scriplet();
                Record(false);
                rb_keycapture.Tag = null;
            }
        }

        /// <summary>
        /// Unlike key capture, the scriptlet is reset before recording starts. Unless evaluating is
        /// set, the first Text.xml found under the macros folder is loaded through HandleDragDrop
        /// to build its input controls. Unchecking removes those controls and discards the
        /// scriptlet.
        /// </summary>
        private void rb_text_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_text.Checked)
            {
                scriplet = new Scriplet();
                recMode = RecordingMode.Text;
                Record(true);
                if (rb_text.Tag == null)
                {
                    MacroExistsCurrLine();
                    if (!evaluating)
                    {
                        string path = Path.Combine(STARTDIR, MACROS_FOLDER);
                        var list = Directory.GetFiles(path, "Text.xml", SearchOption.AllDirectories);
                        HandleDragDrop(list[0]);
                    }
                    SetToolbar_EditMenu(true);
                }
                else
                {
                    rb_text.Tag = null;
                }
            }
            else
            {
                CleanUpScripletInputControls(true);
                rb_text.Tag = null;
            }
        }

        /// <summary>
        /// Same flow as rb_text_CheckedChanged, but the template loaded is the first Shortcut.xml
        /// found under the macros folder.
        /// </summary>
        private void rb_shortcut_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_shortcut.Checked)
            {
                scriplet = new Scriplet();
                recMode = RecordingMode.Shortcut;
                Record(true);
                if (rb_shortcut.Tag == null)
                {
                    MacroExistsCurrLine();
                    if (!evaluating)
                    {
                        string path = Path.Combine(STARTDIR, MACROS_FOLDER);
                        var list = Directory.GetFiles(path, "Shortcut.xml", SearchOption.AllDirectories);
                        HandleDragDrop(list[0]);
                    }
                    SetToolbar_EditMenu(true);
                }
                else
                {
                    rb_shortcut.Tag = null;
                }
            }
            else
            {
                CleanUpScripletInputControls(true);
                rb_shortcut.Tag = null;
            }
        }

        /// <summary>
        /// rb_dummy has an empty handler, so checking it from code moves the check away from the
        /// mode buttons without running any mode setup.
        /// </summary>
        private void rb_dummy_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// On uncheck, if the key holds a whole-key macro, recMode is forced back to Function, the
        /// radio buttons are reset to match it, and the user is told no other macro may be added.
        /// </summary>
        private void rb_function_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_function.Checked)
            {
                scriplet = new Scriplet();
                recMode = RecordingMode.Function;
                Record(true);
                if (rb_function.Tag == null)
                {
                    MacroExistsCurrLine();
                    SetToolbar_EditMenu(false);
                }
                else
                {
                    rb_function.Tag = null;
                }
            }
            else
            {
                rb_function.Tag = null;
                if (CheckForWholeKeymacro())
                {
                    recMode = RecordingMode.Function;
                    SetRadioButtonForRecMode(true);
                    string msg = "This key contains a 'whole-key' macro." + Environment.NewLine + Environment.NewLine + "Adding another macro is not allowed.";
                    string confirmRes = ControlLib.MyMessageBox.ShowBox(msg, "Macro not allowed.", "", "OK", "", "");

                }
            }
        }
        #endregion


        /// <summary>
        /// Drops the current line when its Recorded entry is only a placeholder: Display empty,
        /// "Text" or "Shortcut". Then the newly chosen mode can take that line.
        /// </summary>
        private void MacroExistsCurrLine()
        {
            MWRichTextBox tb = activeTextBox;
            if (tb == null)
                return;

            string keyState;
            int linecount, startChIndx;

            // The box's Tag names the key state (press or release) and selects which Recorded list
            // the lines belong to.
            keyState = tb.Tag.ToString();



            linecount = tb.GetLineFromCharIndex(tb.GetFirstCharIndexOfCurrentLine());
            startChIndx = tb.GetFirstCharIndexOfCurrentLine(); //starting character index of the current line

            // Acts only when an entry exists for the caret's line. With 3 entries and the caret on
            // line index 3, Count() - 1 = 2 < 3, so nothing is removed.
            if (!(Recorded[scope][keyState].Count() - 1 < linecount))
                if (Recorded[scope][keyState][linecount].Display == string.Empty || Recorded[scope][keyState][linecount].Display == "Text" || Recorded[scope][keyState][linecount].Display == "Shortcut")
                {
                    RemoveCurrLineFromTextBox(tb);
                    // The entry is removed after the text line, keeping line N of the box and
                    // entry N of the list aligned.
                    Recorded[scope][keyState].RemoveAt(linecount);
                    UpdateRecMode_All();
                }
        }

        /// <summary>
        /// Applies recMode to the keyboard hook and the record/pause buttons. Only key capture uses
        /// the start flag both ways: the global hook runs and the key log shows while recording,
        /// and stopping turns both off. Text and Shortcut act only on start, hiding the controls
        /// and stopping the hook. Function does the same whatever start is, and also turns the
        /// macro tree on.
        /// </summary>
        private void Record(bool start)
        {
            if (recMode == RecordingMode.KeyCapture)
            {
                rbRecord.Visible = true;
                rbPause.Visible = true;
                if (start)
                {
                    KeyboardGlobalHook.Enabled = true;
                    if (!rbRecord.Checked)
                    {
                        // Tag is set to "ignore" before Checked changes, marking the change as
                        // made by code and not by the user; the pause button is marked the same
                        // way below.
                        rbRecord.Tag = "ignore";
                        rbRecord.Checked = true;
                    }
                    UnhideKeyLog();
                }
                else
                {
                    KeyboardGlobalHook.Enabled = false;
                    if (!rbPause.Checked)
                    {
                        rbPause.Tag = "ignore";
                        rbPause.Checked = true;
                    }
                    HideCleanKeyLog();
                }
            }
            else if (recMode == RecordingMode.Text)
            {
                if (start)
                {
                    KeyboardGlobalHook.Enabled = false;
                    rbRecord.Visible = false;
                    rbPause.Visible = false;
                    HideCleanKeyLog();

                }
                else
                {
                }
            }
            else if (recMode == RecordingMode.Shortcut)
            {
                if (start)
                {
                    KeyboardGlobalHook.Enabled = false;
                    rbRecord.Visible = false;
                    rbPause.Visible = false;
                    HideCleanKeyLog();
                }
                else
                {
                }
            }
            else if (recMode == RecordingMode.Function)
            {
                EnableTreeViews();
                KeyboardGlobalHook.Enabled = false;
                rbRecord.Visible = false;
                rbPause.Visible = false;
                HideCleanKeyLog();

            }
        }

        #region Scriplet Entry
        /// <summary>
        /// typing stays true while the text box is rewritten, and is cleared before the parameters
        /// are stored.
        /// </summary>
        public void textBox_TextChanged(object sender, EventArgs e)
        {
            typing = true;
            TextBox tb = (TextBox)sender;
            string strContent = tb.Text;
            // Backslashes are doubled and line breaks become " | ", so a multi-line entry fits one
            // line of the rich text box. For example a\b, then a new line, then c becomes a\\b |
            // c.
            strContent = strContent.Replace(@"\", @"\\");
            strContent = strContent.Replace("\r\n", " | ");
            MWRichTextBox rtb = activeTextBox;
            string keyState = rtb.Tag.ToString();
            int index = rtb.SelectionStart;
            int linecharidx = rtb.GetFirstCharIndexOfCurrentLine();
            int lineidx = rtb.GetLineFromCharIndex(linecharidx);
            // The typed text replaces the current line only while the entry's scriptlet has no
            // display text of its own; the line is selected and overwritten as RTF in the function
            // colours.
            if (Recorded[scope][keyState][lineidx].Scriplet.display == "")
            {
                int charchount = 0;
                if (rtb.Lines.Count() > 0)
                    charchount = rtb.Lines[lineidx].Length;
                int stopidx = linecharidx + charchount;
                rtb.Select(linecharidx, charchount);
                rtb.InsertTextAsRtf(strContent, f, blackTxt, FuntionBG);
            }


            typing = false;
            PassParamstoRecorded();

        }

        /// <summary>
        /// Gives focus to each scriptlet text box in turn. With several, the last one in control
        /// order keeps the focus.
        /// </summary>
        public void textBox_MouseDown(object sender, MouseEventArgs e)
        {
            foreach (Control ctrl in extendedPanelDetailView.Controls)
            {
                if (ctrl is TextBox && ctrl.Name.Contains(SCRPLT_TXTINPUT))
                {
                    ctrl.Focus();
                }
            }

        }

        /// <summary>
        /// Only the first dropped file is used. A path parsed as an MSI shortcut wins; otherwise
        /// ResolveShellLink follows a .lnk to its target and passes any other file through
        /// unchanged.
        /// </summary>
        public void textBox_DragDrop(object sender, DragEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (e.Data.GetDataPresent("FileNameW", false))
            {
                Array names = (Array)e.Data.GetData("FileNameW", false);
                string fullName = MsiShortcutParser.ParseShortcut((string)names.GetValue(0));
                if (fullName != null && fullName.Length > 0) //MSI shortcut file
                    textBox.Text = fullName;
                else    //All other shortcuts
                    textBox.Text = ResolveShellLink((string)names.GetValue(0));

            }
            else if (e.Data.GetDataPresent("UniformResourceLocator", true))
            {
                // A dropped URL arrives as a MemoryStream of bytes, decoded as ASCII. Any byte
                // above 127 becomes '?'.
                object data = e.Data.GetData("UniformResourceLocator");
                MemoryStream m = data as MemoryStream;
                byte[] bytes = m.ToArray();

                System.Text.Encoding enc = System.Text.Encoding.ASCII;
                string fileData;
                fileData = enc.GetString(bytes);
                if (fileData.Length > 0)
                    textBox.Text = fileData;
            }
        }

        /// <summary>
        /// The cursor effect matches what textBox_DragDrop accepts: Copy for files, Link for URLs,
        /// None for anything else.
        /// </summary>
        public void textBox_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("FileNameW", false))
                e.Effect = DragDropEffects.Copy;
            else if (e.Data.GetDataPresent("UniformResourceLocator", true))
                e.Effect = DragDropEffects.Link;
            else
                e.Effect = DragDropEffects.None;
        }

        private string ResolveShellLink(string name)
        {
            // The extension check ignores case, so ".LNK" is also resolved. The Shell32 folder of
            // the link is opened and the link target path is read from its item.
            if (String.Compare(Path.GetExtension(name), ".lnk", true) != 0)
                return name;  // it's not a shortcut
            else
            {
                // Using shell to locate shortcut file.

                Shell32.Shell shell = new Shell32.ShellClass();
                Shell32.Folder folder = shell.NameSpace(Path.GetDirectoryName(name));
                Shell32.FolderItem item = folder.Items().Item(Path.GetFileName(name));
                Shell32.ShellLinkObject link = (Shell32.ShellLinkObject)item.GetLink;
                return link.Path;
            }
        }


        #endregion

        /// <summary>
        /// int.TryParse accepts only whole numbers in the Int32 range, so "3.5" and "99999999999"
        /// both give false.
        /// </summary>
        public bool IsNumber(string s)
        {
            int number;
            bool isNum = false;

            try
            {
                isNum = int.TryParse(s, out number);
            }
            catch (Exception ex)
            {

            }

            if (isNum)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Rebuilds all scriptlet parameters from the detail panel on each call and hands them to
        /// UpdateRecorded_Scriplet. A SortedList throws ArgumentException on a duplicate key, so
        /// each input control must give a distinct key.
        /// </summary>
        private void PassParamstoRecorded()
        {
            SortedList<string, string> tmpscrpltPrms = new SortedList<string, string>();
            string key;
            string value;

            //loop through all controls once, to update for scriplet parameters
            foreach (Control ctrl in extendedPanelDetailView.Controls)
            {
                //TextBox
                if (ctrl is TextBox && ctrl.Name.Contains(SCRPLT_TXTINPUT))
                {
                    if (ctrl.Text != string.Empty)
                    {
                        // The SCRPLT_TXTINPUT prefix of the control name is skipped, so the
                        // remainder is the parameter key.
                        key = ctrl.Name.Substring(ctrl.Name.IndexOf(SCRPLT_TXTINPUT) + SCRPLT_TXTINPUT.Length);
                        value = ctrl.Text;
                        // Line breaks become a literal backslash-r, and ReplaceSQwDQ adjusts
                        // quotes before the value is wrapped in double quotes. For example, "a"
                        // then a new line then "b" is stored as "a\rb" in quotes.
                        value = value.Replace("\r\n", @"\r");
                        ReplaceSQwDQ(ref value);
                        value = "\"" + value + "\"";
                        tmpscrpltPrms.Add(key, value);
                    }
                }

                //ListBox
                if (ctrl is ListBox && ctrl.Name.Contains(SCRPLT_TXTINPUT))
                {
                    ListBox lbx = (ListBox)ctrl;
                    object selItem = lbx.SelectedItem;
                    if (selItem is Browser)
                    {
                        Browser item = (Browser)selItem;
                        key = ctrl.Name.Substring(ctrl.Name.IndexOf(SCRPLT_TXTINPUT) + SCRPLT_TXTINPUT.Length);
                        // The Browser path is stored as it is, since GetInstalledWebBrowsers
                        // already wrapped it in double quotes.
                        value = item.Path;
                        tmpscrpltPrms.Add(key, value);
                    }
                }
                //RadioButton
                if (ctrl is RadioButton)
                {
                    RadioButton rb = (RadioButton)ctrl;
                    if (rb.Checked)
                    {
                        // For a checked radio button, the key is the part of its name before the
                        // first underscore, so "Mode_Fast" gives "Mode". A name without an
                        // underscore makes Substring throw.
                        key = ctrl.Name.Substring(0, ctrl.Name.IndexOf('_'));
                        value = ctrl.Text;
                        tmpscrpltPrms.Add(key, value);
                    }

                }
            }
            UpdateRecorded_Scriplet(tmpscrpltPrms, false);
        }

        public void ConfirmButton_Click(object sender, EventArgs e)
        {
            PassParamstoRecorded();
        }

        /// <summary>
        /// Controls are first collected in a separate list, because removing them from the
        /// collection while enumerating it would throw. Only the navigation group, the key log,
        /// "CaptionCtrl" and "checkBoxSeparator" survive. Each removed control is disposed, and
        /// controlFocused is cleared because it may have pointed to one of them.
        /// </summary>
        private void CleanUpScripletInputControls(bool discardScriplet)
        {
            if (discardScriplet)
                scriplet = new Scriplet();
            Control.ControlCollection col = extendedPanelDetailView.Controls;
            List<Control> colRemove = new List<Control>();
            foreach (Control c in col)
            {
                if(c.Name != groupBoxNav.Name && c.Name != ListView_KeyLog.Name && c.Name != "CaptionCtrl" && c.Name != "checkBoxSeparator")
                    colRemove.Add(c);
            }
            foreach (Control c in colRemove)
            {
                extendedPanelDetailView.Controls.Remove(c);
                c.Dispose();
            }
            controlFocused = null;
        }

        public void CancelButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The button's name picks a file dialog or a folder dialog. The chosen path is written
        /// into every scriptlet text box. A cancelled dialog or any other button name leaves
        /// filePath empty.
        /// </summary>
        public void BrowseButton_Click(object sender, EventArgs e)
        {
            string filePath = "";
            System.Windows.Forms.Button btn = (System.Windows.Forms.Button)sender;
            if (btn.Name == "BrowseFileButton")
            {
                OpenFileDialog form = new OpenFileDialog();
                if (form.ShowDialog() == DialogResult.OK)
                {
                    filePath = Path.GetFullPath(form.FileName);
                }
            }
            else if (btn.Name == "BrowseDirButton")
            {
                FolderBrowserDialog dirDialog = new FolderBrowserDialog();
                if (dirDialog.ShowDialog() == DialogResult.OK)
                {
                    filePath = dirDialog.SelectedPath;
                }
            }
            // A cancelled dialog leaves the boxes as they are.
            foreach (Control ctrl in extendedPanelDetailView.Controls)
            {
                if (ctrl is TextBox && ctrl.Name.Contains(SCRPLT_TXTINPUT) && filePath != "")
                {
                    ctrl.Text = filePath;
                }
            }
            FocusActiveControl();

        }
        /// <summary>
        /// A new list selection, such as a browser, is stored at once through PassParamstoRecorded.
        /// </summary>
        public void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox lb = (ListBox)sender;
            string value = lb.Text.TrimEnd(new char[] { '*' });
            string tmp = lb.Name;
            PassParamstoRecorded();
        }
        /// <summary>
        /// Mirrors the slider value into its paired text box, named SCRPLT_TXTINPUT plus the
        /// slider's name.
        /// </summary>
        public void trackBar_Scroll(object sender, EventArgs e)
        {
            TrackBar tb = (TrackBar)sender;
            string value = tb.Value.ToString();
            foreach (Control ctrl in extendedPanelDetailView.Controls)
            {
                if (ctrl is TextBox && ctrl.Name == SCRPLT_TXTINPUT + tb.Name)
                {
                    ctrl.Text = value;
                }
            }
        }

        public void radioButton_CheckedChanged(object sender, EventArgs e)
        {

        }

        //------------------------------//
        //  END - Scriplet Region       //         
        //------------------------------//

        private int RemoveCurrLineFromTextBox(MWRichTextBox tb)
        {
            string keyState;
            int linecount, startChIndx;
            keyState = tb.Tag.ToString();
            // The index is taken from the first character of the caret's line, which also gives
            // the Recorded index used by the callers.
            linecount = tb.GetLineFromCharIndex(tb.GetFirstCharIndexOfCurrentLine());
            startChIndx = tb.GetFirstCharIndexOfCurrentLine(); //starting character index of the current line
            int charchount = 0;
            if(tb.Lines.Count() > 0)
                charchount = tb.Lines[linecount].Length;
            int stopindex = startChIndx + charchount;
            // When the line is not the first, the newline before it is included in the selection,
            // for the first line the newline after it, so removing it leaves no empty line behind.
            if (startChIndx > 0)
                if (tb.Text[startChIndx - 1] == '\n')
                    startChIndx--;
            if (startChIndx == 0 && stopindex < tb.Text.Length && tb.Text[stopindex] == '\n')
                stopindex++;
            // evaluating and editing are raised only around the replace, so other handlers can
            // tell this edit came from code.
            evaluating = true;
            tb.Select(startChIndx, stopindex - startChIndx);
            editing = true;
            tb.InsertTextAsRtf(string.Empty);
            editing = false;
            evaluating = false;
            return linecount;
        }
        /// <summary>
        /// The Alt and Windows ignore flags are reset first. The line is removed, and then its
        /// entry when one exists. Captured keystrokes without a scriptlet clear the key log;
        /// anything else clears the scriptlet input controls.
        /// </summary>
        private void buttonClearLine_Click(object sender, EventArgs e)
        {
            ignoreAlt = false;
            ignoreWin = false;
            MWRichTextBox tb = activeTextBox;
            string keyState = tb.Tag.ToString();
            /*Erase the current line of text and scriptstr line*/

            int linecount = RemoveCurrLineFromTextBox(tb);

            if (!(linecount > Recorded[scope][keyState].Count() - 1))
            {
                if (Recorded[scope][keyState][linecount].Scriplet == null && Recorded[scope][keyState][linecount].KeyboardCaptured )
                    HideCleanKeyLog();
                else
                    CleanUpScripletInputControls(true);
                Recorded[scope][keyState].RemoveAt(linecount);
            }
            UpdateRecMode_All();
            if (linecount == 0)
            {
                rb_dummy.Checked = true;
                SetRadioButtonForRecMode(false);
            }
        }

        /// <summary>
        /// Reads browsers registered under StartMenuInternet, trying the WOW6432Node key first and
        /// the plain key if that one is absent. Each entry's default value is its name,
        /// "shell\open\command" gives its command line and "DefaultIcon" an optional icon. Entries
        /// without a name are skipped.
        /// </summary>
        private List<Browser> GetInstalledWebBrowsers()
        {
            string defbrowser = getDefaultBrowser();

            List<Browser> items = new List<Browser>();
            RegistryKey browser_key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Clients\StartMenuInternet");
            if (browser_key == null) //OS-version is 32bit
                browser_key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet");

            var installedInternetApps = browser_key.GetSubKeyNames();
            for (int i = 0; i < installedInternetApps.Length; i++)
            {
                Browser b = new Browser();

                var internetApp = installedInternetApps[i];
                RegistryKey internetApp_key = browser_key.OpenSubKey(internetApp);
                b.Name = (string)internetApp_key.GetValue(null);


                RegistryKey appPathForCurrURL = internetApp_key.OpenSubKey(@"shell\open\command");
                b.Path = (string)appPathForCurrURL.GetValue(null);
                appPathForCurrURL.Close();


                RegistryKey iconPath_key = internetApp_key.OpenSubKey("DefaultIcon");
                if (iconPath_key != null)
                {
                    b.IconPath = (string)iconPath_key.GetValue(null);
                    iconPath_key.Close();
                }
                internetApp_key.Close();

                if (string.IsNullOrEmpty(b.Name))
                    continue;
                // The default browser is matched by its executable file name within the command
                // path, case aside, and marked with a trailing " *", which
                // listBox_SelectedIndexChanged trims off.
                if (b.Path.ToLower().Contains(defbrowser))
                {
                    b.DefaultBrowser = true;
                    b.Name += " *";
                }


                // The command line is wrapped in double quotes unless StringDoubleQuoted says it
                // already has them, so PassParamstoRecorded can store it as it is.
                if (!StringDoubleQuoted(b.Path))
                {
                    b.Path = b.Path.Insert(0, "\"");
                    b.Path = b.Path.Insert(b.Path.Length, "\"");
                }

                // The check uses the name after " *" may have been added, so only entries
                // identical in that final form are treated as duplicates.
                if (!CheckForDuplicate(items, b.Name))
                    items.Add(b);

            }
            browser_key.Close();

            return items;
        }

        /// <summary>
        /// Compares names exactly, case included, by a linear scan of the list.
        /// </summary>
        private static bool CheckForDuplicate(List<Browser> Browserlist, String nameToCheck)
        {
            foreach (Browser b in Browserlist)
            {
                if (b.Name == nameToCheck)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the lower-cased handler command for HTTP with quotes removed. When it doesn't
        /// end in "exe", it is cut after the last ".exe" and reduced to the file name:
        /// "c:\apps\web\app.exe -- %1" becomes "app.exe".
        /// </summary>
        private string getDefaultBrowser()
        {
            string value = string.Empty;
            RegistryKey RegKey = null;
            try
            {
                RegKey = Registry.ClassesRoot.OpenSubKey("HTTP\\shell\\open\\command", false);
                value = RegKey.GetValue(null).ToString().ToLower().Replace("\"", "");
                if (!value.EndsWith("exe"))
                {
                    value = value.Substring(0, value.LastIndexOf(".exe") + 4);
                    value = value.Substring(value.LastIndexOf(@"\") + 1);
                    value = value.Replace("\"", "");
                }
            }
            finally
            {
                if (RegKey != null)
                    RegKey.Close();
            }
            return value;
        }

        #region MWRicheTextBox Events

        /// <summary>
        /// Puts the caret at the end of the same line index in the press or release box chosen by
        /// the sender's Tag. A line index past the last line only moves the focus.
        /// </summary>
        private void textBoxDesc_MouseDown(object sender, MouseEventArgs e)
        {
            /*get the line in the textbox that was selected*/
            MWRichTextBox tb = (MWRichTextBox)sender;
            MWRichTextBox tb_open = null;
            int lineidx = tb.GetLineFromCharIndex(tb.GetFirstCharIndexOfCurrentLine());
            string keyState = tb.Tag.ToString();
            if (keyState == KeyState.Press.ToString())
                tb_open = textBox_press;
            else if (keyState == KeyState.Release.ToString())
                tb_open = textBox_release;
            tb_open.Focus();
            if (tb_open.Lines.Count() > 0 && lineidx < tb_open.Lines.Count())
            {

                int firstCharIdx = tb_open.GetFirstCharIndexFromLine(lineidx);
                int count = tb_open.Lines[lineidx].Length;
                tb_open.SelectionStart = firstCharIdx + count;
            }
        }
        #endregion
        void menuStripTop_MenuActivate(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            textBoxtest.Clear();
            int a = 1;
            int b = 0;
            try
            {
                // b is zero, so this throws DivideByZeroException, which the catch passes to
                // ErrLog.ErrorRoutine with ErrLogType.
                int c = a / b;
            }
            catch (Exception ex)
            {
                ErrLog.ErrorRoutine(ErrLogType, ex, true);
            }
            int d = a / b;

        }
        #region MenuStrip Events
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Software macros run only while the application is running, so exiting asks for
            // confirmation first.
            string msg = "Are you sure you want to exit?" + Environment.NewLine + APPNAME + " is required to run any software macros." + Environment.NewLine + "If you exit you must restart " + APPNAME + " for those macros to function again.";
            DialogResult res = MessageBox.Show(this, msg, "Confirm exit", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // On Yes, the form-closing handler is called directly with null sender and arguments.
            if (res == DialogResult.Yes) //DialogResult.Yes
                FormMain_FormClosing(null, null);
        }

        /// <summary>
        /// Refused while a button is being programmed. Otherwise recording stops, the window is
        /// hidden with GUIDisplay set to false, and timerGUI is started.
        /// </summary>
        private void CloseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (programming)
            {
                string msg = currentButton + " is currently being programmed." + Environment.NewLine + "Select Save or Cancel before closing MW3.";
                string confirmRes = ControlLib.MyMessageBox.ShowBox(msg, "Exit Programming Mode", "", "OK", "", "");
                return;
            }
            Record(false);
            // The taskbar flag changes first: Mono remakes the window for it and would map a
            // hidden one again.
            ShowInTaskbar = false;
            this.Hide();
            GUIDisplay = false;
            timerGUI.Start();
        }

        /// <summary>
        /// Stops early when RemoveOfflineDevices(null) returns false. The dialog opens in the My
        /// Scripts folder when no device is selected, or when the device has no folder and My
        /// Scripts exists; otherwise it opens in the device's folder.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!RemoveOfflineDevices(null))
                return;
            
            string scriptpath = "";
            XKDevice device = GetXKDevice(selecteDevPID, selecteDevUID, selecteDevID);

            OpenFileDialog form = new OpenFileDialog();
            form.Filter = "MW3 Script|*.mw3";
            if (device == null || (string.IsNullOrEmpty(device.DeviceFolderPath) && Directory.Exists(PATH_MYSCRIPTS)))
                form.InitialDirectory = PATH_MYSCRIPTS;
            else
                form.InitialDirectory = device.DeviceFolderPath;
            DialogResult result = form.ShowDialog();
            if (result == DialogResult.OK)
            {
                int devpid = -1;
                int devid = -1;

                scriptpath = Path.GetFullPath(form.FileName);


                //check if file name includes PID_ID...
                Match m = Regex.Match(Path.GetFileName(scriptpath), @"Script_([0-9]+)_([0-9]+).mw3");
                // The match is not anchored, so any file name containing "Script_<n>_<n>" followed
                // by any character and "mw3" matches: "Script_1089_0.mw3" gives PID 1089 and ID 0.
                // Convert.ToInt16 throws OverflowException for a number above 32767.
                if (m.Success)
                {
                    devpid = System.Convert.ToInt16(m.Groups[1].Value); // Pid
                    devid = System.Convert.ToInt16(m.Groups[2].Value);//Uid
                }


                
                // If the file name gives no device, the user picks one by name. Only a result of
                // "2" goes on to read the choice, and only the PID is filled in, so devid stays -1
                // when the name did not match.
                if (devpid < 0 || devid < 0)
                {
                    List<string> devs = GetAllDeviceNames();
                    string selecteditem = IM.actDevName;

                    string msg1 = "Unable to determine the device from the selected script file!" + "\r\n\r\n" + "Please select a device from the list!";
                    string confirmRes = ControlLib.MyMessageBox.ShowBox(msg1, "Select Device!", "", "Apply", "Cancel", "", devs, ref selecteditem);
                    if (confirmRes.Equals("2"))
                    {
                        if (!string.IsNullOrEmpty(selecteditem))
                        {
                            if (IM.actDevName == selecteditem)
                                devpid = IM.actDevPID;
                            else
                            {
                                devpid = System.Convert.ToInt16(GetDevicePID(selecteditem));
                            }
                        }
                    }
                }
                // The script is loaded for an offline device only once a PID is known, whether
                // from the file name or the list.
                if (devpid >= 0)
                {
                    InitializeDevice_Offline(devpid, devid, GetScriptSource(scriptpath));
                    
                }
            }
        }
        #endregion

    }
}
