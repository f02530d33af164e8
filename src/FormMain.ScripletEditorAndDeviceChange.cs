/*
 * Turns a dropped macro definition file into entries in the press or release text box, builds the
 * parameter editor controls for it, and reacts to device arrival and removal. HandleDragDrop loads
 * the definition into the shared scriplet field and checks it against what the selected button
 * already holds. For each section it then either builds an edit panel through
 * CreateScripletEditBox and the Add helpers, or inserts the macro text directly. The arrival and
 * removal handlers close every HID interface, reset device indices to -1, re-enumerate, and tell
 * each device script and generic script which unit came or went. A timer polls the keyboard
 * language and toggles menu features, and the remaining methods fill the macro tree from the
 * macros folder and keep its expand state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic.Devices;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Dynamic;
using Microsoft.Win32;

using PIEHid32Net;
using PInput;
using PInput.Keyboard;

using MW3.XML;

namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        /// <summary>
        /// Loads the macro definition at ScripletPath and programs it into the selected button. The
        /// checks run in order: a single-use macro already on the key, then a whole-key macro
        /// replacing existing ones, then an existing whole-key macro blocking any other. Each check
        /// may clear proceed. Only after all three is each section turned into editor controls or
        /// inserted text.
        /// </summary>
        public void HandleDragDrop(string ScripletPath)
        {
            string msg, rslt;
            // With programming off, the user is asked to pick a button first and nothing is
            // loaded.
            if (programming == false)
            {
                msg = "Please select a button for programming first, then double click the function!";
                rslt = ControlLib.MyMessageBox.ShowBox(msg, "No Button Selected", "", "OK", "", "");
            }
            else
            {
                List<CustomControl> ccList;
                // Deserialized into the form-wide scriplet field, which PopulateTree also
                // overwrites, so later code here reads this file's data only until the tree is
                // rebuilt.
                scriplet = ObjectXMLSerializer<Scriplet>.Load(ScripletPath);

                bool proceed = true;
                // A definition not marked multiallowed is refused when the same key already has it
                // in the current scope.
                if (!scriplet.multiallowed)
                {
                    if (KeyHasScriplet(scriplet))
                    {
                        msg = "This macro can only be used once in the current scope and you already have one programmed." +
                        Environment.NewLine + Environment.NewLine + "Macro is not allowed.";
                        rslt = ControlLib.MyMessageBox.ShowBox(msg, "Macro Not Allowed", "", "OK", "", "");
                        proceed = false;
                    }
                }

                if (scriplet.wholekey)
                {
                    if (KeyHasMacro())
                    {
                        msg = "You selected a 'whole-key' macro. This operation will remove all existing macros." +
                            Environment.NewLine + Environment.NewLine + "This button has macro(s) programmed! Would you like to proceed and remove all existing macro(s)?";
                        rslt = ControlLib.MyMessageBox.ShowBox(msg, "Remove Existing macro(s)?", "", "Remove", "Cancel", "");
                        // The code treats result "2" as the Remove button and "3" as Cancel; any
                        // other result leaves proceed true without clearing the key.
                        if (rslt.Equals("2"))
                        {
                            ResetControls(false);
                            // The tag is set before Checked changes so that it is already in place
                            // when the radio button raises its checked change.
                            rb_keycapture.Tag = "ignore";
                            rb_keycapture.Checked = true;
                        }
                        else if (rslt.Equals("3")) proceed = false;
                    }
                }
                // Runs after the whole-key branch, so a key just cleared by ResetControls above is
                // checked again here.
                if (KeyHasWholeKeyMacro())
                {
                    // proceed stays false even when Clear Key is chosen: the key is cleared but
                    // this drop inserts nothing, so the macro has to be dropped again.
                    proceed = false;
                    msg = "There is a 'whole-key' macro programmed for this button. You can not program another macro!" +
                        Environment.NewLine + Environment.NewLine + "You need to remove the whole-key macro to proceed...";
                    rslt = ControlLib.MyMessageBox.ShowBox(msg, "Remove Existing macro(s)?", "", "Clear Key", "Cancel", "");
                    if (rslt.Equals("2"))
                    {
                        ResetControls(false);
                    }
                }

                if (proceed)
                {
                    foreach (Section sec in scriplet.sections)
                    {
                        // Each section's edit box shows only that section's parameters.
                        ccList = new List<CustomControl>();
                        // Only parameters meant for the editor are returned; an empty list sends
                        // the section down the plain insert path below.
                        List<Parameter> pl = GetGUIParams(sec);

                        if (pl.Count() > 0)
                        {
                            foreach (Parameter p in pl)
                            {
                                // The GUIControl string picks the control kind, and an unmatched
                                // string adds no control for that parameter; TextBox MultiLine
                                // reuses TextBox and marks it through the option string.
                                if (p.GUIControl == "TrackBar")
                                    ccList.Add(new CustomControl(new TrackBar(), "", p.name, p.title, p.val, p.unit, p.min, p.max, p.order));
                                else if (p.GUIControl == "TextBox")
                                    ccList.Add(new CustomControl(new TextBox(), "", p.name, p.title, p.val, p.unit, p.min, p.max, p.order));
                                else if (p.GUIControl == "RadioButton")
                                    ccList.Add(new CustomControl(new RadioButton(), "", p.name, p.title, p.val, p.unit, p.min, p.max, p.order));
                                else if (p.GUIControl == "ListBox")
                                    ccList.Add(new CustomControl(new ListBox(), "", p.name, p.title, p.val, p.unit, p.min, p.max, p.order));
                                else if (p.GUIControl == "TextBox MultiLine")
                                    ccList.Add(new CustomControl(new TextBox(), "MultiLine", p.name, p.title, p.val, p.unit, p.min, p.max, p.order));
                            }
                            // Only button-type definitions build the edit panel; the panel is
                            // built before the text is inserted, and parameters are passed to the
                            // recording last.
                            if (scriplet.type == "button")
                            {
                                CreateScripletEditBox(ccList);
                                InsertScripletIntoTextBox(scriplet.macroname, scriplet.display, sec, pl);
                                UpdateRecorded(scriplet);
                                UpdateRecMode_All();
                                FocusActiveControl();
                                PassParamstoRecorded();                                
                            }
                            else if (scriplet.type == "device")
                            {
                            }
                        }
                        else
                        {
                            // Without editable parameters the section is inserted by name or
                            // display note and the recording is updated at once.
                            InsertScripletIntoTextBox(scriplet.macroname, scriplet.display, sec, null);
                            UpdateRecorded(scriplet);
                            UpdateRecMode_All();
                            UpdateRecorded_Scriplet(null, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes one entry for a section into the press or release box. A subsection of press or
        /// wholekey selects the press box and release selects the release box; any other value
        /// keeps the current active box. Text and Shortcut entries show their parameter values
        /// joined with no separator, so values "ab" and "cd" give "abcd". All other macros show the
        /// display note, and the entry is drawn on the function background colour.
        /// </summary>
        private void InsertScripletIntoTextBox(string macroname, string displayNote, Section sec, List<Parameter> OrigParams)
        {
            if (!string.IsNullOrEmpty(sec.subsection))
            {
                if (sec.subsection == "press" || sec.subsection == "wholekey")
                    activeTextBox = textBox_press;
                else if (sec.subsection == "release")
                    activeTextBox = textBox_release;
            }

            ControlLib.MWRichTextBox textbox = activeTextBox;
            int startLine = (textbox).GetLineFromCharIndex((textbox).GetFirstCharIndexOfCurrentLine());
            int textBoxSelStartPos = textbox.SelectionStart;
            int textBoxSelLength = textbox.SelectionLength;
            string txtFullDescription = "";

            // A null or empty parameter list falls back to the macro name.
            if (OrigParams != null && OrigParams.Count() > 0)
            {
                foreach (Parameter param in OrigParams)
                {
                    txtFullDescription += param.val;
                }
            }
            else
                txtFullDescription = macroname;

            // When the box already has text and not all of it is selected, the caret goes to the
            // end and a newline is added, so the new entry starts on its own line.
            if ((textbox.Text.Length > 0) && (textbox.SelectedText.Length != textbox.Text.Length))
            {
                // Each flag is raised only for its own selection change and dropped right after
                // it.
                evaluating = true;
                // Selecting the last character and then adding its length to SelectionStart leaves
                // the caret after the final character.
                textbox.Select((textbox.Text.Length) - 1, 1);
                evaluating = false;
                typing = true;
                textbox.SelectionStart += textbox.SelectionLength;
                typing = false;
                textbox.InsertTextAsRtf(Environment.NewLine, f, blackTxt, whiteBg);
            }

            if (macroname == "Text" || macroname == "Shortcut")
                textbox.InsertTextAsRtf(txtFullDescription, f, blackTxt, FuntionBG);
            else
                textbox.InsertTextAsRtf(displayNote, f, blackTxt, FuntionBG);
        }
        private void FormMain_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the macro panel for a double-clicked key of the shown device. Keys that are not
        /// found or are restricted only repaint both image maps. A key in a multi-key group opens
        /// the panel for the group's main key, and only when no key of that group is currently
        /// down.
        /// </summary>
        private void imageMapDevice_RegionDoubleClick(int index, string keyName, int activeDevPID, int activeDevUID, int activeDevID)
        {
            int CID = -1;
            // The loop does not stop on a match, so if two entries share a name the last one's CID
            // is used; with no match CID stays -1, which the ushort cast turns into 65535.
            foreach (ControlLib.ButtonData data in IM.ImageDataList)
            {
                if (data.Name ==  keyName)
                    CID = data.CID;
            }

            XKButton xkb = GetXKButtonByCID(activeDevPID, activeDevUID, activeDevID, (ushort)CID);
            
            if (xkb != null && !xkb.Restricted)
            {
                if (xkb.MultiKey == string.Empty)
                {
                    SetMacroPanel(activeDevPID, activeDevUID, activeDevID, keyName, "", "");
                }
                else if (Regex.IsMatch(xkb.MultiKey, "-m[0-9]+-") || Regex.IsMatch(xkb.MultiKey, "-m[0-9]+m-"))
                {
                    // A group tag has the form -m<digits>- for member keys or -m<digits>m- for the
                    // main key; for group 3 the scan below matches -m3- and -m3m- but not -m31-.
                    int multiKeyNum = Convert.ToInt16(ExtractNumbers(xkb.MultiKey));
                    bool av_multikey = false; XKButton lgkeyMain = null;

                    XKDevice xkd = GetXKDevice(activeDevPID, activeDevUID, activeDevID);
                    foreach (XKButton xkbtn in xkd.XKControl.XKbutton)
                    {
                        if (xkbtn.MultiKey.Contains("-m" + multiKeyNum + "-") ||
                            xkbtn.MultiKey.Contains("-m" + multiKeyNum + "m-"))
                        {
                            // A single held key in the group is enough to block opening the panel.
                            if (xkbtn.BS == ButtonState.Down)
                                av_multikey = true;
                            // The key tagged with the trailing m is taken as the group's main key,
                            // and its name is passed to the panel.
                            if (xkbtn.MultiKey.Contains("-m" + multiKeyNum + "m-"))
                                lgkeyMain = xkbtn;
                        }
                    }
                    if (!av_multikey)
                    {
                        SetMacroPanel(activeDevPID, activeDevUID, activeDevID, lgkeyMain.Name, "", "");
                    }
                }
            }
            else
            {
                IM.PaintUpdate();
                IMFull.PaintUpdate();                
            }
        }

        /// <summary>
        /// Works as a one-shot: the timer stops on its first tick with GUIDisplay set and then
        /// selects the pending device.
        /// </summary>
        private void timerGUI_Tick(object sender, EventArgs e)
        {
            if (GUIDisplay)
            {
                timerGUI.Stop();
                SimulateDevSelect(-1, -1, -1);
            }
        }
        /// <summary>
        /// True only for a non-null device with an empty name, PID 0, and UID and device index both
        /// -1; null or any other device gives false.
        /// </summary>
        public bool isEmptyDevice(XKDevice xkd)
        {
            bool proceed = false;
            if (xkd != null && String.IsNullOrEmpty(xkd.DeviceName) && xkd.PID == 0 && xkd.UID == -1 && xkd.DevID == -1)
                proceed = true;
            return proceed;
        }
        /// <summary>
        /// Selects the tray menu entry for a device, whose text must contain the device name and
        /// end with "| ID: " and the UID, e.g. "| ID: 2" for UID 2. When called with -1 and GUIDev
        /// is set, PID and UID are taken from GUIDev and GUIDev is cleared, so it is consumed once.
        /// With -1 and no GUIDev, nothing is selected.
        /// </summary>
        public void SimulateDevSelect(int pid, int uid, int devId)
        {
            //find the first device after startup or connect
            foreach (ToolStripItem item in contextMenuStripSysTray.Items)
            {
                if (item.GetType() == typeof(ToolStripMenuItem))
                {
                    if (GUIDev != null && pid == -1 && uid == -1)
                    {
                        // Slots 0 and 2 hold PID and UID, the same layout as the {PID, -1, UID}
                        // arrays sent to scripts on device change.
                        pid = GUIDev[0];
                        uid = GUIDev[2];
                        GUIDev = null;

                        if (item.Text.Contains(GetXKDevice(pid, uid, true).DeviceName) &&
                            item.Text.EndsWith("| ID: " + uid.ToString()))
                        {
                            SelectDevice_taskbar(item, null);
                        }
                    }
                    // Once pid and uid are set, including just above from GUIDev, every remaining
                    // menu item is matched here by name and ID.
                    if (pid >= 0 && uid >= 0)
                    {
                        string Name = GetXKDevice(pid, uid, true).DeviceName;
                        if (item.Text.Contains(Name) && item.Text.EndsWith("| ID: " + uid.ToString()))
                        {
                            SelectDevice_taskbar(item, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only shows an existing script form; nothing happens when none has been created.
        /// </summary>
        private void btnScriptForm_Click(object sender, EventArgs e)
        {
            if (_oFormScript != null)
            {
                _oFormScript.FormUnhide();
            }
        }
        private void advancedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_oFormScript != null)
            {
                // The script form is not brought up while it is in edit mode.
                if (!_oFormScript.editMode)
                    _oFormScript.FormUnhide();                    
            }
        }
        /// <summary>
        /// The handle exists only after base.OnHandleCreated, so registration must follow it; a
        /// recreated handle runs this again and is registered anew.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            usb.RegisterHandle(Handle);
        }

        protected override void WndProc(ref Message m)
        {
            // The single-instance show message brings up the GUI; the message still goes on to usb
            // and the base handler.
            if (m.Msg == SingleInstance.WM_SHOWFIRSTINSTANCE)
            {
                AutoStartGUI();
            }
            // Every message passes through usb before default processing.
            usb.ParseMessages(ref m);
            base.WndProc(ref m);
        }
        /// <summary>
        /// Handles a device arrival. sender carries an int that GetDeviceName turns into a name,
        /// and an empty or null name ends the handler. The PID/UID pairs known before are kept,
        /// then all HID interfaces are closed, device indices reset to -1 and devices enumerated
        /// again. Each pair missing from the old list is reported to every device script and
        /// generic script as {PID, -1, UID} with true. If (P,0) was known and enumeration gives
        /// (P,0) and (P,1), only (P,1) is reported.
        /// </summary>
        private void OnDeviceArrived(object sender, EventArgs e)
        {
            int val = (int)sender;
            string devName = GetDeviceName(val);
            if (devName == "" || devName == null) return;

            DeviceUpdate2(devName, true);
            ClearDeviceNames();
            List<int[]> ar = new List<int[]>();
            for (int i = 0; i < XKdevices.Count(); i++)
            {
                ar.Add(new[] { XKdevices[i].PID, XKdevices[i].UID }); // device, uid
            }
            foreach (PIEDevice dev in PIEdevices)
            {
                dev.CloseInterface();
                // Each close is followed by a 20 ms pause, so closing n devices blocks the UI
                // thread for at least n × 20 ms.
                Thread.Sleep(20);
            }
            //this is important, otherwise initHidDevice cannot drag out the info
            for (int i = 0; i < XKdevices.Count(); i++)
            {
                XKdevices[i].DevID = -1;
            }
            // The script tree view is cleared before enumeration rebuilds the device list.
            if (_oFormScript != null) _oFormScript.ClearScriptTreeTiew(true, true);

            EnumerateXKDevices();
            foreach (XKDevice xkd in XKdevices)
            {
                // A device with the remembered name but a different mode is taken as the converted
                // one. LastConvertedDevice is reset to a fresh object so the match does not
                // repeat, and only the first match is kept.
                if (LastConvertedDevice != null && xkd.DeviceName == LastConvertedDevice.DeviceName && LastConvertedDevice.DeviceMode != xkd.DeviceMode)
                {
                    LastConvertedDevice = new XKDevice();
                    NewConvertedDevice = xkd;
                    break;
                }
            }
            foreach (XKDevice xkd in XKdevices)
            {
                bool found = false;
                foreach (int[] a in ar)
                {
                    if (xkd.PID == a[0] && xkd.UID == a[1])
                    found = true;                    
                }
                if (!found)
                {
                    int[] dev = new[] { xkd.PID, -1, xkd.UID };
                    foreach (XKDevice xk in XKdevices)
                        if (xk.ScriptInterface != null)
                            xk.ScriptInterface.DeviceChange(dev, true);

                    foreach (GenericScript gs in GenericScripts)
                        gs.ScriptInterface.DeviceChange(dev, true);
                }
            }                        
        }
        /// <summary>
        /// Handles a device removal for the PID carried in sender. Each online unit of that PID is
        /// checked for reachability. A lost unit is reported offline, dropped from the list unless
        /// its script keeps a listener, and announced to the scripts as {PID, -1, UID} with false.
        /// The interface close, index reset and re-enumeration then run as on arrival, even when no
        /// unit was lost.
        /// </summary>
        private void OnDeviceRemoved(object sender, EventArgs e)
        {
            int val = (int)sender;
            string devName = GetDeviceName(val);
            if (devName == "" || devName == null) return;

            for (int i = 0; i < XKdevices.Count(); i++)
            {
                // Matching is by PID only, so several units of the same model are each checked;
                // GetUnitID returning -1 marks the one no longer reachable. A unit kept from an
                // earlier unplug has no device index and was told of then.
                if (XKdevices[i].PID == val && XKdevices[i].Online && XKdevices[i].DevID >= 0)
                {
                    if (GetUnitID(XKdevices[i]) == -1)
                    {
                        // The removal is reported by name before the list entry may be removed.
                        DeviceUpdate2(XKdevices[i].DeviceName, false);
                        int[] dev = new[] { XKdevices[i].PID, -1, XKdevices[i].UID };
                        // The entry is looked up again by PID and UID rather than taken from index
                        // i.
                        XKDevice xd = GetXKDevice(dev[0], dev[2], true);
                        if (xd != null)
                        {
                            if (xd.ScriptInterface != null)
                            {
                                //returns true if it has listener
                                bool unload = xd.ScriptInterface.ScriptUnload();
                                // The next unit moves up to i, so i is checked again.
                                if (!unload)
                                {
                                    XKdevices.Remove(xd);
                                    i--;
                                }
                            }
                            else
                            {
                                XKdevices.Remove(xd);
                                i--;
                            }
                        }

                        // Scripts are told after the removal, so the lost unit's own script hears
                        // of it only when the unit was kept.
                        foreach (XKDevice xk in XKdevices)
                            if (xk.ScriptInterface != null)
                                xk.ScriptInterface.DeviceChange(dev, false);

                        foreach (GenericScript gs in GenericScripts)
                            gs.ScriptInterface.DeviceChange(dev, false);
                    }
                }
            }            
                        
            // Runs after the loop whatever it found, so the device list is rebuilt from the
            // hardware still present.
            ClearDeviceNames();
            foreach (PIEDevice dev in PIEdevices)
            {
                dev.CloseInterface();
                Thread.Sleep(20);
            }
            //this is important, otherwise initHidDevice cannot drag out the info
            for (int i = 0; i < XKdevices.Count(); i++)
            {
                XKdevices[i].DevID = -1;
            }
            if (_oFormScript != null) _oFormScript.ClearScriptTreeTiew(true, true);
            EnumerateXKDevices();
        }
        /// <summary>
        /// Periodic UI refresh: shows the keyboard language in the status bar when it changes, and
        /// on every tick enables or disables menu features from the current state.
        /// </summary>
        private void timerMain_Tick(object sender, EventArgs e)
        {
            //monitor locale
            string KbLangName = InputLanguage.CurrentInputLanguage.Culture.Name;
            string KbLangDis = InputLanguage.CurrentInputLanguage.Culture.DisplayName;

            if (!string.IsNullOrEmpty(KbLangName) && !string.IsNullOrEmpty(KbLangDis))
            {
                // Compared by culture name, so the label is only rewritten on a change; the name
                // is shown upper case, e.g. en-US as EN-US, alongside the display name.
                if (CurrentKbLangName != KbLangName)
                {
                    CurrentKbLangName = KbLangName;
                    SetToolStrip(toolStripStatusLabelKeyboardLanguage, KbLangName.ToUpper(), KbLangDis);
                }
            }

            XKDevice curXKDevice = GetXKDevice(selecteDevPID, selecteDevUID, selecteDevID);
            // The large key wizard needs a selected device with a positive PID, a non-negative UID
            // and device index, and multi-key support.
            if (selecteDevPID > 0 && selecteDevUID >= 0 && selecteDevID >= 0 && curXKDevice != null && curXKDevice.MultiKey)
                EnableLargeKeyWizard(true);
            else
                EnableLargeKeyWizard(false);

            if (GetConnectedDevices().Count() > 0)
                EnableApply(true);
            else
                EnableApply(false);

            // New, Save, Save As and Print follow whether the image map has an active device.
            if (IM.actDevPID > 0)
                EnableNewSaveSaveAsPrint(true);
            else
                EnableNewSaveSaveAsPrint(false);

            //advnaced features
            if (ProhibitedMode || !AdvEditorEnabled)
                EnableAdvProgramming(false);
            else
                EnableAdvProgramming(true);

            //hw mode
            if (HWModeEnabled)
                EnableHWMode(true);
            else
                EnableHWMode(false);

            //wizards
            if (WizardsEnabled)
                EnableWizards(true);
            else
                EnableWizards(false);

            // Any other active box leaves the separator check box as it was.
            if (activeTextBox == textBox_release)
                checkBoxSeparator.Enabled = false;
            else if (activeTextBox == textBox_press)
                checkBoxSeparator.Enabled = true;
        }
        /// <summary>
        /// Returns the system keyboard repeat settings as {delay, interval}. The delay is 250 ×
        /// (setting + 1), so a setting of 1 gives 500. The interval is 1000 divided by 2.5 + 0.887
        /// × the speed setting, truncated: a setting of 0 gives 400, and 31 gives 1000 / 29.997,
        /// about 33.
        /// </summary>
        private int[] GetOSKeyboardRepeatData()
        {
            int[] returnVal;

            var repeatRate = (int)(1000d / (2.5 + (0.887) * WinKeyboardSettings.GetSysKeyboardRepeatRate()));
            var repeatDelay = (int)(250 * (WinKeyboardSettings.GetSysKeyboardDelay() + 1));

            returnVal = new int[2];
            returnVal[0] = repeatDelay;
            returnVal[1] = repeatRate;

            return returnVal;
        }

        /// <summary>
        /// Adds a list box of browsers, shown by Name, to the UI form or the detail panel. An empty
        /// defaultItem selects the item flagged as the default browser; otherwise it selects the
        /// item whose path contains defaultItem. The loops do not stop, so the last match wins, and
        /// nothing is selected if there is no match. The handler is hooked before items are added,
        /// so selecting the default raises SelectedIndexChanged.
        /// </summary>
        private void AddListbox(bool onForm, bool focusedControl, string name, List<Browser> items, string defaultItem, int locX, int LocY, Size size)
        {
            BorderStyle bs = BorderStyle.Fixed3D;
            Color clr = SystemColors.Window;

            ListBox lb = new System.Windows.Forms.ListBox();
            lb.Name = name;
            lb.Location = new System.Drawing.Point(locX, LocY);
            lb.Size = size;
            lb.BorderStyle = bs;
            lb.BackColor = clr;
            lb.SelectedIndexChanged += listBox_SelectedIndexChanged;
            lb.DisplayMember = "Name";
            lb.Items.AddRange(items.ToArray());
            if (defaultItem == "")
            {
                for (int i = 0; i < lb.Items.Count; i++)
                {
                    if (((Browser)lb.Items[i]).DefaultBrowser)
                        lb.SelectedItem = lb.Items[i];
                }
            }
            else
            {
                for (int i = 0; i < lb.Items.Count; i++)
                {
                    if (((Browser)lb.Items[i]).Path.Contains(defaultItem))
                        lb.SelectedItem = lb.Items[i];
                }
            }
            if (onForm)
                _oFormUI.Controls.Add(lb);
            else
                extendedPanelDetailView.Controls.Add(lb);

            // Stored in controlFocused only when asked; a later control added with the flag
            // replaces it.
            if (focusedControl) controlFocused = lb;
        }
        private int TextLength(string s)
        {
            // Pixel width of the string drawn in font f.
            return TextRenderer.MeasureText(s, f).Width;
        }
        /// <summary>
        /// Adds an editable, drop-enabled text box. Stored escape text is unescaped first: a
        /// backslash-n becomes a newline and a backslash-r becomes CR LF. The text is set before
        /// TextChanged is hooked, so the initial value raises no event. The drag handlers come from
        /// the UI form or this form, matching where the box is placed.
        /// </summary>
        private void AddTextbox(bool onForm, bool focusedControl, string name, string text, int locX, int LocY, Size size, bool multiLine)
        {
            text = text.Replace("\\n", "\n");
            text = text.Replace("\\r", "\r\n");

            BorderStyle bs = BorderStyle.Fixed3D;
            Color clr = SystemColors.Window;

            TextBox tb = new TextBox();
            tb.Font = ff;
            tb.Name = name;
            tb.Text = text;
            tb.Location = new System.Drawing.Point(locX, LocY);
            tb.Size = size;
            tb.AllowDrop = true;
            tb.ReadOnly = false;
            tb.TabStop = true;
            tb.AcceptsTab = true;
            tb.BorderStyle = bs;
            tb.BackColor = clr;
            tb.TextChanged += textBox_TextChanged;
            if (multiLine)
            {
                tb.Multiline = true;
                tb.ScrollBars = ScrollBars.Vertical;
            }
            if (onForm)
            {
                tb.DragDrop += _oFormUI.textBox_DragDrop;
                tb.DragOver += _oFormUI.textBox_DragOver;
                _oFormUI.Controls.Add(tb);
            }
            else
            {
                tb.DragDrop += textBox_DragDrop;
                tb.DragOver += textBox_DragOver;
                extendedPanelDetailView.Controls.Add(tb);
            }
            if (focusedControl) controlFocused = tb;
        }
        /// <summary>
        /// Adds an auto-sized label and returns its size, which callers use to move the next row
        /// down.
        /// </summary>
        private Size AddLabel(bool onForm, string name, string text, int locX, int LocY)
        {
            BorderStyle bs = BorderStyle.None;

            var size = TextRenderer.MeasureText(text, f);
            Label l = new Label();
            l.Name = name;
            l.Text = text;
            l.AutoSize = true;
            l.BorderStyle = bs;
            l.Location = new Point(locX, LocY);

            if (onForm)
                _oFormUI.Controls.Add(l);
            else
                extendedPanelDetailView.Controls.Add(l);
            return l.Size;
        }
        /// <summary>
        /// Adds a button to the detail panel only, with behaviour chosen by its text. OK or SAVE
        /// confirm, CANCEL cancels, File... and Dir... browse, and any other text gets no handler.
        /// </summary>
        private System.Windows.Forms.Button AddButton(string name, string text, int locX, int LocY, Size size)
        {
            System.Windows.Forms.Button b = new System.Windows.Forms.Button();
            b.Name = name;
            b.Text = text;
            b.UseVisualStyleBackColor = true;
            b.Location = new System.Drawing.Point(locX, LocY);
            b.Size = size;
            b.FlatStyle = FlatStyle.System;
            if (text == "OK" || text == "SAVE")
            {
                b.DialogResult = DialogResult.OK;
                b.Click += ConfirmButton_Click;
            }
            else if (text == "CANCEL")
            {
                b.DialogResult = DialogResult.Cancel;
                b.Click += CancelButton_Click;
            }
            else if (text == "File..." || text == "Dir...")
            {
                b.Click += BrowseButton_Click;
            }
            extendedPanelDetailView.Controls.Add(b);
            return b;
        }
        /// <summary>
        /// Adds a track bar with ticks every 5. Val is parsed as a 16-bit integer and clamped to
        /// the range, so min 0, max 100 and Val "150" give 100; a non-numeric Val makes
        /// Convert.ToInt16 throw.
        /// </summary>
        private void AddTrackbar(bool onForm, string name, int minVal, int maxVal, string Val, int locX, int LocY, Size size)
        {
            TrackBar trackBarFeedback = new TrackBar();
            trackBarFeedback.Maximum = maxVal;
            trackBarFeedback.Minimum = minVal;
            trackBarFeedback.Name = name;
            trackBarFeedback.TickFrequency = 5;
            trackBarFeedback.Location = new System.Drawing.Point(locX, LocY);
            trackBarFeedback.Size = size;
            int val = Convert.ToInt16(Val);
            if (val > maxVal)
                val = maxVal;
            if (val < minVal)
                val = minVal;
            // Clamping first keeps Value inside Minimum and Maximum, which TrackBar requires
            // before it accepts the value.
            trackBarFeedback.Value = val;

            if (onForm)
                trackBarFeedback.Scroll += _oFormUI.trackBar_Scroll;
            else
                trackBarFeedback.Scroll += trackBar_Scroll;
            if (onForm)
                _oFormUI.Controls.Add(trackBarFeedback);
            else
                extendedPanelDetailView.Controls.Add(trackBarFeedback);
        }
        /// <summary>
        /// Adds an auto-sized radio button; Checked is set before its handler is hooked, so the
        /// initial state raises no event.
        /// </summary>
        private void AddRadioButton(bool onForm, string name, string text, bool check, int locX, int LocY, Size size)
        {
            RadioButton rbFeedback = new RadioButton();
            rbFeedback.AutoSize = true;
            rbFeedback.Location = new System.Drawing.Point(locX, LocY);
            rbFeedback.Name = name;
            rbFeedback.Size = size;
            rbFeedback.Text = text;
            rbFeedback.UseVisualStyleBackColor = true;
            rbFeedback.Checked = check;
            if (onForm)
                rbFeedback.CheckedChanged += _oFormUI.radioButton_CheckedChanged;
            else
                rbFeedback.CheckedChanged += radioButton_CheckedChanged;
            if (onForm)
                _oFormUI.Controls.Add(rbFeedback);
            else
                extendedPanelDetailView.Controls.Add(rbFeedback);
        }
        /// <summary>
        /// Adds up the Location of each parent up to the top-level control, including that
        /// control's own Location. A control at (10,5) in a panel at (100,50) on a form at
        /// (200,300) gives (310,355). Borders and the title bar are not counted.
        /// </summary>
        private Point GetAbsoluteLocation(Control c)
        {
            // temp point to store location
            Point pt = c.Location;

            // loop thru controls to get location 
            for (; c.Parent != null; c = c.Parent)
            {
                pt.X += c.Parent.Location.X;
                pt.Y += c.Parent.Location.Y;
            }

            // return the absolute location
            return pt;
        }

        /// <summary>
        /// Builds the parameter editor in the detail panel from a list of custom controls, after
        /// removing the previous ones. locY is passed as the horizontal and locX as the vertical
        /// coordinate. locX grows row by row from 30, while locY stays at 20 between rows.
        /// </summary>
        private void CreateScripletEditBox(List<CustomControl> controls)
        {
            CleanUpScripletInputControls(false);

            Size sizeTextBox = new Size(300, 42);
            Size sizeTextBoxMultiline = new Size(300, 84);

            Size sizeTrackBar = new Size(130, 42);
            Size sizeRadioButton = new Size(85, 17);
            Size sizeButton = new Size(65, 23);
            Size sizeTextBoxNum = new Size(50, 42);
            Size sizeLabelUnit = new Size(45, 42);
            Size sizeLabel = new Size(50, 20);
            Size sizeMin = new Size(40, 42);
            Size sizeMax = new Size(22, 42);
            Size sizeListBox = new Size(120, 56);
            int locY = 20;
            int locX = 30;
            int spaceParams = 5;
            int spaceButton = 10;

            foreach (CustomControl embCont in controls)
            {
                if (embCont.control is TextBox)
                {
                    // Label first, then box: the row advances by the label height plus 5, then by
                    // 42, the same step for single-line and multi-line boxes.
                    Size size = AddLabel(false, SCRPLT_PARAM_NAME + embCont.name, embCont.title, locY, locX);
                    locX += size.Height + spaceParams;

                    if (embCont.controlOption == "MultiLine")
                        AddTextbox(false, true, SCRPLT_TXTINPUT + embCont.name, embCont.defaultVal, locY, locX, sizeTextBoxMultiline, true);
                    else
                        AddTextbox(false, true, SCRPLT_TXTINPUT + embCont.name, embCont.defaultVal, locY, locX, sizeTextBox, false);
                    locX += sizeTextBoxNum.Height;

                    // A parameter named Path also gets File... and Dir... buttons; the second sits
                    // 65 + 10 = 75 pixels right of the first.
                    if (embCont.name == "Path")
                    {
                        AddButton("BrowseFileButton", "File...", locY, locX, sizeButton);
                        AddButton("BrowseDirButton", "Dir...", locY + sizeButton.Width + spaceButton, locX, sizeButton);
                        locX += sizeButton.Height;
                    }
                }
                if (embCont.control is TrackBar)
                {
                    Size size = AddLabel(false, SCRPLT_PARAM_NAME + embCont.name, embCont.title, locY, locX);
                    locX += size.Height + spaceParams;

                    AddTrackbar(false, embCont.name, embCont.min, embCont.max, embCont.defaultVal, locY, locX, sizeTrackBar);
                    // Items on the track bar row move right: track bar at 20, value box at 20 +
                    // 140 = 160, unit label at 160 + 50 = 210. The subtraction below returns the
                    // horizontal position to 20, and the row takes 42 + 10 = 52 pixels.
                    locY += sizeTrackBar.Width + spaceButton;
                    AddTextbox(false, true, SCRPLT_TXTINPUT + embCont.name, embCont.defaultVal, locY, locX, sizeMin, false);
                    locY += sizeMin.Width + spaceButton;
                    AddLabel(false, SCRPLT_PARAM_UNIT + embCont.title, embCont.unit, locY, locX);
                    locX += sizeTrackBar.Height + spaceButton;
                    locY -= sizeTrackBar.Width + spaceButton + sizeMin.Width + spaceButton;
                }
                if (embCont.control is RadioButton)
                {
                    int locXrb = 0, radioCount = 0;

                    // The title is shown only when the UI form has no controls; otherwise the
                    // label is added with empty text.
                    if (_oFormUI.Controls.Count == 0)
                    {
                        AddLabel(false, SCRPLT_PARAM_NAME + embCont.name, embCont.title, locY, locX);
                        locXrb = locY + sizeLabel.Width + spaceParams;
                    }                       
                    else
                    {
                        AddLabel(false, SCRPLT_PARAM_NAME + embCont.name, "", locY, locX);
                        locXrb = locY + sizeLabel.Width + spaceParams;

                    }

                    foreach (Control c in extendedPanelDetailView.Controls)
                    {
                        if (c is RadioButton)
                            radioCount++;
                    }

                    // The name gets the count of radio buttons already in the panel, so the third
                    // one added ends in _2. The unit field gives the text; a default of 1 checks
                    // it and 0 leaves it clear.
                    AddRadioButton(false, embCont.name + '_' + radioCount, embCont.unit, Convert.ToBoolean(Convert.ToInt16(embCont.defaultVal)), locXrb, locX, sizeRadioButton);
                    locXrb += sizeRadioButton.Width + spaceButton;

                    locX += sizeRadioButton.Height + spaceButton;
                }
                if (embCont.control is ListBox)
                {
                    // Only list parameters whose name contains browser, in any case, get a
                    // control, filled with the installed browsers.
                    if (embCont.name.ToLower().Contains("browser"))
                    {
                        Size size = AddLabel(false, SCRPLT_PARAM_NAME + embCont.name, embCont.title, locY, locX);
                        locX += size.Height + spaceParams;

                        AddListbox(false, false, SCRPLT_TXTINPUT + embCont.name, GetInstalledWebBrowsers(), embCont.defaultVal, locY, locX, sizeListBox);
                        locX += sizeListBox.Height + spaceButton;
                    }
                }
            }
        }
        /// <summary>
        /// Recursively fills node from dir: subfolders first, each as a child node, skipping any
        /// named Hidden, then each .xml file as a leaf named without its extension. The extension
        /// test is case-sensitive, so .XML files are left out. Each file is loaded into the shared
        /// scriplet field. Entries not allowed in the current hardware or software GUI mode are
        /// shown in gray.
        /// </summary>
        public void PopulateTree(string dir, TreeNode node)
        {
            DirectoryInfo di = new DirectoryInfo(dir);
            foreach (DirectoryInfo dri in di.GetDirectories())
            {
                if (dri.Name != "Hidden")
                {
                    TreeNode tn = new TreeNode(dri.Name);
                    PopulateTree(dri.FullName, tn);

                    AddTreeNode(node, tn);
                }
            }
            foreach (FileInfo fi in di.GetFiles())
            {
                if (fi.Extension == ".xml")
                {
                    scriplet = ObjectXMLSerializer<Scriplet>.Load(fi.FullName);

                    bool hw = scriplet.HWMacroAllowed;
                    bool sw = scriplet.SWMacroAllowed;
                
                    TreeNode tn = new TreeNode(fi.Name.Replace(fi.Extension, ""));

                    if (ControlLib.ImageMap.guimode == ControlLib.GUIMode.Hardware)
                    {
                        if (!hw) tn.ForeColor = SystemColors.GrayText;
                    }

                    if (ControlLib.ImageMap.guimode == ControlLib.GUIMode.Software)
                    {
                        if (!sw) tn.ForeColor = SystemColors.GrayText;
                    }

                    node.Nodes.Add(tn);
                }
            }
        }

        /// <summary>
        /// Builds the function tree under a Functions root from the macros folder under STARTDIR,
        /// or tells the user the folder is missing. PopulateTree fills TWmacro.Nodes[0], so the
        /// root added just before must be the tree's first node.
        /// </summary>
        private void PopulateMacroList()
        {
            string pathToMacro = Path.Combine(STARTDIR, MACROS_FOLDER);
            if (Directory.Exists(Path.Combine(STARTDIR, MACROS_FOLDER)))
            {
                AddTWToFunctionsPanel(MACROS_FOLDER);
                AddNodeToTW(TWmacro, "Functions");
                PopulateTree(Path.Combine(STARTDIR, MACROS_FOLDER), TWmacro.Nodes[0]);
            }
            else
            {
                ControlLib.MyMessageBox.ShowBox("'Macros' Folder is missing. Please re-install the application!", APPNAME, "", "OK", "", "");
            }

        }

        private void CollapseAllNodes()
        {
            TWmacro.CollapseAll();
        }

        private void ExpandAllNodes()
        {
            TWmacro.ExpandAll();
        }

        private void buttonExpandCollapse_Click(object sender, EventArgs e)
        {
            // The button text holds the current state; any other text does nothing.
            if (buttonExpandCollapse.Text == "Expand")
            {
                ExpandAllNodes();
                buttonExpandCollapse.Text = "Collapse";
            }
            else if (buttonExpandCollapse.Text == "Collapse")
            {
                CollapseAllNodes();
                buttonExpandCollapse.Text = "Expand";
            }
        }
        /// <summary>
        /// Returns the first TreeView in the functions panel, or null if there is none.
        /// </summary>
        TreeView GetFuncTW()
        {
            TreeView activeTW = null;
            foreach (Control c in panelFunctionTreeView.Controls)
            {
                if (c is TreeView)
                {
                    activeTW = (TreeView)c;
                    break;
                }
            }
            return activeTW;
        }
        /// <summary>
        /// Records the expanded state of each child of the root that has children, keyed by its
        /// text; leaves are skipped. The tree must have a root node, since Nodes[0] is read. A
        /// duplicate text makes Add throw; the error is logged and the first entry is kept.
        /// </summary>
        private Dictionary<string, bool> SaveTreeState(TreeView tree)
        {
            System.Collections.Generic.Dictionary<string, bool> nodesState = new Dictionary<string, bool>();
            if (tree.Nodes[0].Nodes != null)
            {
                for (int i = 0; i < tree.Nodes[0].Nodes.Count; i++)
                {
                    if (tree.Nodes[0].Nodes[i].Nodes.Count > 0)
                    {
                        try
                        {
                            nodesState.Add(tree.Nodes[0].Nodes[i].Text, tree.Nodes[0].Nodes[i].IsExpanded);
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.ErrorRoutine(ErrLogType, ex, true);
                        }
                    }
                }
            }
            return nodesState;
        }
        /// <summary>
        /// Reapplies saved states to the root's children by text; nodes missing from the dictionary
        /// are left as they are.
        /// </summary>
        private void RestoreTreeState(TreeView tree, Dictionary<string, bool> treeState)
        {
            if (tree.Nodes[0].Nodes != null)
            {
                for (int i = 0; i < tree.Nodes[0].Nodes.Count; i++)
                {
                    if (treeState.ContainsKey(tree.Nodes[0].Nodes[i].Text))
                    {
                        if (treeState[tree.Nodes[0].Nodes[i].Text])
                            tree.Nodes[0].Nodes[i].Expand();
                        else
                            tree.Nodes[0].Nodes[i].Collapse();
                    }
                }
            }
        }
    }
}
