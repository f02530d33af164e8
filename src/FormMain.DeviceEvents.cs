/*
 * Turns raw HID input reports from X-keys devices into button, analog, scroller and string events,
 * and manages the device list, tray menu and main window that show those devices. HandlePIEHidData
 * compares each report with the device's stored previous report and builds a map of changed bytes
 * and bits. That map drives which buttons, analogs and strings are reported through XKeyHit,
 * XKeyAnalog and XKeyString. The same change also updates the pressed-key images of the active
 * device through UpdateControlStateforGUI. EnumerateXKDevices and the selection handlers share the
 * active-device fields on IM and IMFull, where -1 means no device. Most UI helpers re-invoke
 * themselves on the form's thread when called from a reader or worker thread.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using PIEHid32Net;
using PIETools.UI.Input;
using ControlLib;
using Interfaces;
using MW3;
using System.Text.RegularExpressions;

namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        #region Handle Data

        /// <summary>
        /// Runs for every input report read from a device. Reports from devices without a unit ID,
        /// or with no matching XKDevice, are dropped. In ignoreMe mode the report may only select
        /// and flash the sending device. Any exception thrown while decoding is logged rather than
        /// passed back to the reader.
        /// </summary>
        public void HandlePIEHidData(byte[] data, PIEDevice sourceDevice, int error)
        {
            // Reused as the scratch buffer for each analog, scroller or string value before it is
            // passed on.
            List<byte> bytes = new List<byte>();
            int pid = sourceDevice.Pid;

            // The unit ID and PID together pick the XKDevice, so a report whose unit ID can't be
            // read has nowhere to go.
            int Unitid = GetUnitID(pid, data);
            if (Unitid == -1) return; //Does not have unit ID enabled

            XKDevice device = GetXKDevice(pid, Unitid, true);
            if (device == null)
                return;

            // In this mode a report flags the sending device as selected and starts flashing its
            // LED instead of being decoded. Decoding still goes ahead when no detected entry has
            // the same DevID.
            if (ignoreMe)
            {
                // Position of the sending PIEDevice among the enumerated devices, compared below
                // against each detected entry's DevID.
                int xdid = PIEdevicesIndex(sourceDevice);
                if (GUIflashLedTimer != null)
                    GUIflashLedTimer.Dispose();
                // All entries are deselected first, so at most one stays selected once the loop
                // below finds a match.
                for (int j = 0; j < detecteDevices.Count(); j++)
                {
                    detecteDevices[j].selected = false;
                }
                for (int j = 0; j < detecteDevices.Count(); j++)
                {
                    if (detecteDevices[j].xkDevice.DevID == xdid)
                    {
                        detecteDevices[j].selected = true;
                        XKDevice flashDevice = detecteDevices[j].xkDevice;
                        // Any earlier flash timer was disposed above, so only one flashes at a
                        // time. The callback runs after 500 ms and then every 300 ms, with a
                        // Flasher carrying the device and 3002.
                        GUIflashLedTimer = new System.Threading.Timer(new TimerCallback(FlashLEDTimerEvent1), new Flasher(flashDevice, 3002), 500, 300);
                        return;
                    }
                }
            }

            try
            {
                Int64 timestamp = 0;
                InputReport rType = InputReport.None;

                // Keyed by byte index in the report, each value lists the bit positions (0 to 7)
                // that differ from the previous report. SortedList.Add throws on a duplicate key,
                // but each index is visited once.
                SortedList<int, List<int>> changeL = new SortedList<int, List<int>>();

                // Only general-data and device-state reports are decoded. Dump-EEPROM and
                // descriptor reports fall into empty branches.
                rType = GetInputReportType(device.InputType.InputReport, data);

                if (rType == InputReport.GeneralData || rType == InputReport.DeviceState)
                {
                    for (int i = 0; i < sourceDevice.ReadLength; i++)
                    {
                        if (data[i] != device.LastInputReport[i])
                        {
                            // XOR keeps just the flipped bits. Example: previous 0x05, new 0x06
                            // gives 0x03, so bits 0 and 1 are listed for that byte.
                            int newbit = data[i] ^ device.LastInputReport[i];
                            List<int> bitlist = new List<int>();

                            for (int j = 0; j < 8; j++)
                            {
                                int mask = 1 << j; //get testbit
                                int sum = mask & newbit;	// looks for the 1 in that bit postion
                                if (mask == sum)
                                {
                                    bitlist.Add(j);
                                }
                            }
                            changeL.Add(i, bitlist);
                        }
                    }

                    // The stored report is replaced only after changeL is built. Every decoder
                    // below works from changeL and data, never from the old report.
                    for (int i = 0; i < sourceDevice.ReadLength; i++)
                    {
                        device.LastInputReport[i] = data[i];
                    }

                    // Timestamp bytes are read least significant first, with byte j weighted
                    // 256^j. Example: BytesInOrder [5, 6] with data[5]=0x10 and data[6]=0x02 gives
                    // 16 + 2*256 = 528. Without a timestamp field, Environment.TickCount is used.
                    if (device.InputFields.TimeStampData.BytesInOrder != null && device.InputFields.TimeStampData.BytesInOrder.Count() > 0)
                    {
                        for (int j = 0; j < device.InputFields.TimeStampData.BytesInOrder.Count(); j++)
                        {
                            timestamp += (Int64)(Math.Pow((double)256, (double)j) * data[device.InputFields.TimeStampData.BytesInOrder[j]]);
                        }
                    }
                    else
                        timestamp += Environment.TickCount;

                    //Detect Button Press
                    foreach (XKButton button in device.XKControl.XKbutton)
                    {
                        // A button reacts only when its own bit changed. Its stored state, not the
                        // bit's new value, decides whether this is a press or a release.
                        if (changeL.ContainsKey(button.Byte))
                        {
                            foreach (int bit in changeL[button.Byte])
                            {
                                if (bit == button.Bit)
                                {
                                    // The button was down, so this change is a release. Only
                                    // general-data reports send key events; a device-state report
                                    // just updates the stored state and images.
                                    if (button.BS == ButtonState.Down)
                                    { //Button Up
                                        if (rType == InputReport.GeneralData)
                                        {
                                            // A button with an empty MultiKey reports itself.
                                            // Buttons tagged "-mN-" or "-mNm-" form group N, and
                                            // the group reports through its "-mNm-" member.
                                            if (button.MultiKey == String.Empty)
                                                XKeyHit(device, button.CID, false, timestamp);
                                            else if (Regex.IsMatch(button.MultiKey, "-m[0-9]+-") || Regex.IsMatch(button.MultiKey, "-m[0-9]+m-"))
                                            {
                                                // Every digit in the tag is joined into N. Example:
                                                // "-m12m-" gives "12", then 12.
                                                int index = Convert.ToInt16(ExtractNumbers(button.MultiKey));
                                                bool send = true;
                                                XKButton sendButton = null;
                                                foreach (XKButton btn in device.XKControl.XKbutton)
                                                {
                                                    // On release the group stays quiet while any other
                                                    // member is still down. Its own CID is skipped
                                                    // because its state is still Down at this point.
                                                    if (btn.MultiKey == ("-m" + index + "-") || btn.MultiKey == ("-m" + index + "m-"))
                                                    {
                                                        if (btn.BS == ButtonState.Down && btn.CID != button.CID)
                                                            send = false;
                                                        if (btn.MultiKey == ("-m" + index + "m-"))
                                                            sendButton = btn;
                                                    }

                                                }
                                                // The release is sent under the group's "-mNm-"
                                                // member's CID, so only the last release in a group
                                                // reaches XKeyHit.
                                                if (send)
                                                    XKeyHit(device, sendButton.CID, false, timestamp);

                                            }
                                        }
                                        else if (rType == InputReport.DeviceState)
                                        {
                                        }
                                        // Stored state changes after the group scan, so the scan
                                        // above still sees this button as down.
                                        button.BS = ButtonState.Up;
                                        // Key images are updated only when this is the device
                                        // shown in the GUI, matched on PID and unit ID.
                                        if (device.PID == IM.actDevPID && device.UID == IM.actDevUID)
                                            UpdateControlStateforGUI(button.Name, false);
                                    }
                                    else if (button.BS == ButtonState.Up)
                                    { //press
                                        // The button was up, so this change is a press. It is
                                        // handled like a release, but in the other direction.
                                        if (rType == InputReport.GeneralData)
                                        {
                                            if (button.MultiKey == String.Empty)
                                                XKeyHit(device, button.CID, true, timestamp);
                                            else if (Regex.IsMatch(button.MultiKey, "-m[0-9]+-") || Regex.IsMatch(button.MultiKey, "-m[0-9]+m-"))
                                            {
                                                // Same group lookup as on release. Example: "-m3-"
                                                // and "-m3m-" both fall into group 3.
                                                int index = Convert.ToInt16(ExtractNumbers(button.MultiKey));
                                                bool send = false;
                                                XKButton sendButton = null;
                                                foreach (XKButton btn in device.XKControl.XKbutton)
                                                {
                                                    if (btn.MultiKey == ("-m" + index + "-") || btn.MultiKey == ("-m" + index + "m-"))
                                                    {
                                                        // This button is still Up here, so send turns true
                                                        // only if another member of the group is already
                                                        // down.
                                                        if (btn.BS == ButtonState.Down)
                                                            send = true;
                                                        if (btn.MultiKey == ("-m" + index + "m-"))
                                                            sendButton = btn;
                                                    }

                                                }
                                                // Only the first press in a group is sent, under the
                                                // "-mNm-" member's CID. Later presses in the group
                                                // are absorbed until every member is released.
                                                if (!send)
                                                    XKeyHit(device, sendButton.CID, true, timestamp);
                                            }
                                        }
                                        else if (rType == InputReport.DeviceState)
                                        {
                                        }
                                        // Setting the state after the scan keeps this button out
                                        // of its own group check above.
                                        button.BS = ButtonState.Down;
                                        if (device.PID == IM.actDevPID && device.UID == IM.actDevUID)
                                            UpdateControlStateforGUI(button.Name, true);
                                    }
                                }
                            }
                        }
                    }

                    // Analogs whose byte changed are reported. An analog with Val above -1 is one
                    // byte of a value that spans every analog entry sharing its CID.
                    foreach (XKAnalog analog in device.XKControl.XKanalog)
                    {
                        if (changeL.ContainsKey(analog.Byte))
                        {
                            bytes = new List<byte>();
                            // The bytes are gathered in XKanalog list order, so that order sets
                            // how ByteArrayToIntArray combines them. Every entry with that CID
                            // gets the same combined Value.
                            if (analog.Val > -1) //find multiple byte analogs
                            {
                                foreach (XKAnalog a in device.XKControl.XKanalog)
                                {
                                    if (a.CID == analog.CID)
                                        bytes.Add(data[a.Byte]);
                                }
                                foreach (XKAnalog a in device.XKControl.XKanalog)
                                {
                                    if (a.CID == analog.CID)
                                        a.Value = ByteArrayToIntArray(bytes.ToArray());
                                }
                                XKeyAnalog(device, analog.CID, bytes.ToArray(), timestamp);
                                // The handled byte is removed from changeL, so the string decoder
                                // below no longer sees it as changed. Other bytes with the same
                                // CID keep their entries.
                                changeL.Remove(analog.Byte);
                            }
                            else //single byte analog
                            {
                                // Single-byte analog: its value is just that byte.
                                bytes.Add(data[analog.Byte]);
                                analog.Value = ByteArrayToIntArray(bytes.ToArray());
                                XKeyAnalog(device, analog.CID, bytes.ToArray(), timestamp);
                                changeL.Remove(analog.Byte);
                            }
                        }
                    }

                    // Scrollers don't use changeL. Any nonzero byte is reported on every report,
                    // while a zero byte is never reported.
                    foreach (XKScroller scroller in device.XKControl.XKscroller)
                    {
                        if (data[scroller.Byte] > 0)
                        {
                            bytes = new List<byte>();
                            bytes.Add(data[scroller.Byte]);
                            scroller.Value = data[scroller.Byte];
                            XKeyAnalog(device, scroller.CID, bytes.ToArray(), timestamp);
                        }
                    }

                    #region String
                    // Strings are framed by entries named "Message Length", "Message Start" and
                    // "Message Stop". Only the first string entry whose byte changed starts a
                    // decode, and the loop ends after it either way.
                    foreach (XKString str in device.XKControl.XKString)
                    {
                        if (changeL.ContainsKey(str.Byte))
                        {
                            bytes = new List<byte>();
                            // A value of -1 means the framing entry hasn't been met yet in the
                            // scan below, so the payload window stays empty until the length entry
                            // comes up.
                            int valStart = -1;
                            int valStop = -1;
                            int valLenByte = -1;
                            bool fullmessage = false;
                            int val = 0;
                            int stringcid = 0;
                            // The scan goes in list order, so the length and stop entries must
                            // come before the payload entries for those to be counted.
                            foreach (XKString s in device.XKControl.XKString)
                            {
                                if (s.Name == "Message Length")
                                {
                                    // The length is read from the entry named "Message Length",
                                    // whichever string entry changed.
                                    val = data[s.Byte];
                                    valLenByte = s.Byte;
                                }
                                else if (s.Name == "Message Start")
                                    valStart = s.Value;
                                else if (s.Name == "Message Stop")
                                    valStop = s.Value;

                                // The payload window is the val bytes after the length byte.
                                // Example: length byte at index 10 holding 4 gives indexes 11 to
                                // 14. A byte in the window equal to the stop entry's Value marks
                                // the message complete, and its entry's CID is reported.
                                if (data[s.Byte] == valStop && s.Byte > valLenByte && s.Byte < valLenByte + 1 + val)
                                {
                                    fullmessage = true;
                                    stringcid = s.CID;
                                }

                                // Payload bytes are collected even when no stop value turns up.
                                // They are sent only when fullmessage is set.
                                if (s.Byte < valLenByte + 1 + val && s.Byte > valLenByte)
                                    bytes.Add(data[s.Byte]);
                            }

                            if (fullmessage)
                            {
                                XKeyString(device, stringcid, bytes.ToArray(), timestamp);
                                break;
                            }
                            else
                                break; //bad message: either corrupt or no val within min/max
                        }
                    }
                    #endregion
                }
                else if (rType == InputReport.DumpEeprom)
                {
                }
                else if (rType == InputReport.Descriptor)
                {
                }
            }
            catch (Exception ex)
            {
                // The final true argument goes to ErrorLog.ErrorRoutine along with ErrLogType and
                // the exception.
                ErrorLog.ErrorRoutine(ErrLogType, ex, true);
            }
        }

        /// <summary>
        /// Error code 301 is never shown. Any other code replaces the status-strip text through
        /// SetToolStrip, so this handler works from the reader's thread.
        /// </summary>
        public void HandlePIEHidError(PIEDevice sourceDevice, int error)
        {
            if (error != 301)
                SetToolStrip(toolStripStatusLabelError, "Error: " + error.ToString(), "");

        }

        /// <summary>
        /// Sets Press on every image entry named keyname, in both the normal and the full-size
        /// view, and repaints that view once for each match. A view whose ImageDataList is null is
        /// skipped.
        /// </summary>
        private void UpdateControlStateforGUI(string keyname, bool state)
        {
            if (IM.ImageDataList != null)
            {
                foreach (ButtonData bd in IM.ImageDataList)
                {
                    if (bd.Name == keyname)
                    {
                        if (state)
                        {
                            bd.Press = true;
                            IM.PaintUpdate();
                        }
                        else
                        {
                            bd.Press = false;
                            IM.PaintUpdate();
                        }
                    }
                }
            }

            if (IMFull.ImageDataList != null)
            {
                foreach (ButtonData bd in IMFull.ImageDataList)
                {
                    if (bd.Name == keyname)
                    {
                        if (state)
                        {
                            bd.Press = true;
                            IMFull.PaintUpdate();
                        }
                        else
                        {
                            bd.Press = false;
                            IMFull.PaintUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the button's CID equals the static currentKeyHit.
        /// </summary>
        private bool MatchCID(XKButton xkbutton)
        {
            if (xkbutton.CID == FormMain.currentKeyHit)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Joins every character that Char.IsNumber accepts, in order, and ignores the rest.
        /// Returns null, not "", when the input has no digits.
        /// </summary>
        private string ExtractNumbers(string Expression)
        {
            String operand = null;

            char ch;
            for (int i = 0; i < Expression.Length; i++)
            {
                ch = Convert.ToChar(Expression.Substring(i, 1));
                if (Char.IsNumber(ch))
                    operand += ch;
            }

            return operand;
        }

        #endregion

        #region UI Functions
        /// <summary>
        /// The delegate/InvokeRequired pairs below let worker and reader threads call UI members:
        /// off the UI thread, each method re-invokes itself through Control.Invoke and blocks until
        /// the UI thread has run it.
        /// </summary>
        delegate void DisposeDGWDelegate();
        /// <summary>
        /// Marshals according to dgw's own InvokeRequired but invokes through the form, then
        /// disposes the grid.
        /// </summary>
        void DisposeDGW()
        {
            if (dgw.InvokeRequired)
            {
                DisposeDGWDelegate d =
                  new DisposeDGWDelegate(DisposeDGW);
                this.Invoke(d);
            }
            else
            {
                dgw.Dispose();
            }
        }

        #region Properties

        delegate void FormUnHideDelegate();
        /// <summary>
        /// Brings the window back into view and into the taskbar, then puts focus on the views tab.
        /// </summary>
        void FormUnhide()
        {
            // In invisible mode nothing is shown, and this check runs before any marshalling.
            if (InvisibleMode) return;
            if (this.InvokeRequired)
            {
                FormUnHideDelegate d =
                  new FormUnHideDelegate(FormUnhide);
                this.Invoke(d);
            }
            else
            {
                this.ShowInTaskbar = true;
                this.Show();

                // After Show, WinApi.ShowToFront brings the window to the top, and GUIDisplay is
                // set so EnumerateXKDevices will restore a device selection later.
                WinApi.ShowToFront(this.Handle);

                GUIDisplay = true;
                tabControlViews.Focus();
            }
        }

        delegate void WinStateDelegate(FormWindowState ws);
        /// <summary>
        /// Same marshalling pattern: the window state is always set on the UI thread.
        /// </summary>
        private void ChangeWinState(FormWindowState ws)
        {
            if (this.InvokeRequired)
                this.Invoke(new WinStateDelegate(ChangeWinState), new object[] { ws });
            else
                this.WindowState = ws;
        }

        delegate void HideFormDelegate();
        void HideForm()
        {
            if (this.InvokeRequired)
                this.Invoke(new HideFormDelegate(HideForm), new object[] { });
            else
                this.Hide();
        }


        delegate void TaskbarDelegate(bool state);
        void Taskbar(bool state)
        {
            if (this.InvokeRequired)
                this.Invoke(new TaskbarDelegate(Taskbar), new object[] { state });
            else
                this.ShowInTaskbar = state;
        }

        delegate void FormBorderStyleDelegate(FormBorderStyle fbs);
        void SetFormBorderStyle(FormBorderStyle fbs)
        {
            if (this.InvokeRequired)
                this.Invoke(new FormBorderStyleDelegate(SetFormBorderStyle), new object[] { fbs });
            else
                this.FormBorderStyle = fbs;
        }

        #endregion

        #region Status Strip
        delegate void SetProgressBarCallback(int min, int max, int val, bool visible);

        /// <summary>
        /// Off the UI thread, the call is repeated there through Invoke with the same four
        /// arguments.
        /// </summary>
        private void SetProgressBar(int min, int max, int val, bool visible)
        {
            if (this.InvokeRequired)
            {
                SetProgressBarCallback d = new SetProgressBarCallback(SetProgressBar);
                this.Invoke(d, new object[] { min, max, val, visible });
            }
            else
            {
                // A negative min, max or val leaves that property unchanged. Value is set after
                // Minimum and Maximum, so it is checked against the new range.
                toolStripProgressBar1.Visible = visible;
                if (min >= 0)
                    toolStripProgressBar1.Minimum = min;
                if (max >= 0)
                    toolStripProgressBar1.Maximum = max;
                if (val >= 0)
                    toolStripProgressBar1.Value = val;
            }
        }

        /// <summary>
        /// Public and thread-safe: it can be called from the HID error handler or other threads and
        /// still updates the label on the UI thread.
        /// </summary>
        public void SetToolStrip(ToolStripLabel toolStripLabel, string text, string tooltiptext)
        {
            if (this.InvokeRequired)
            {
                SetStripBarTextCallback d =
                  new SetStripBarTextCallback(SetToolStrip);
                this.Invoke(d, new object[] { toolStripLabel, text, tooltiptext });
            }
            else
            {
                toolStripLabel.Text = text;
                toolStripLabel.ToolTipText = tooltiptext;
            }
        }
        #endregion
        #endregion

        #region Main Functions


        /// <summary>
        /// Rebuilds the device set from a fresh enumeration, then updates the tray icon, starts the
        /// main timer and, if the window is shown, restores or picks a device selection.
        /// </summary>
        public void EnumerateXKDevices()
        {
            // Replaces the whole PIEdevices array. The loop index a is passed to InitializeDevice,
            // so it is the enumeration position.
            PIEdevices = PIEDevice.EnumeratePIE();
            if (PIEdevices.Length < 1)
            {
                toolStripStatusLabelError.Text = "No Devices Found";
                SetNotifyIcon("noDevice");
            }
            else
            {
                SetNotifyIcon("loading");
                SetMouseCursor(this, Cursors.WaitCursor);

                for (int a = 0; a < PIEdevices.Length; a++)
                {
                    // Devices on HID usage page 12 are set up only when DeviceExists knows their
                    // PID. SetupInterface runs before InitializeDevice.
                    if (PIEdevices[a].HidUsagePage == 12)
                    {
                        if (DeviceExists(PIEdevices[a].Pid))
                        {
                            PIEdevices[a].SetupInterface();

                            this.InitializeDevice(PIEdevices[a].Pid, a);
                        }
                    }
                    else
                    {
                        // Other interfaces count only when their write length is 2 and
                        // isMW2HWModeDev accepts the PID. They are initialized without
                        // SetupInterface.
                        if (PIEdevices[a].WriteLength == 2) //find MW2 devices in hardware mode!
                        {
                            if (isMW2HWModeDev(PIEdevices[a].Pid))
                            {
                                this.InitializeDevice(PIEdevices[a].Pid, a);
                            }
                        }
                    }
                }
            }
            SetMouseCursor(this, Cursors.Default);

            // A DevID of 0 or more marks a device found connected in this enumeration.
            int z = 0; // confirm if there are any online
            foreach (var item in XKdevices)
            {
                if (item.DevID >= 0) z++;
            }

            // With no connected device the tray menu gets the "no device" placeholder, the icon
            // shows no device and any open script form is hidden.
            if (z < 1)
            {
                CreateTaskBarItem(null);
                SetNotifyIcon("noDevice");
                if (_oFormScript != null)
                    _oFormScript.FormHide();
            }
            else
                SetNotifyIcon("normal");

            // The current foreground window's title is recorded.
            LastActiveWindowTitle = PIETools.UI.Input.PIWindow.ActiveWindow.Text;

            // timerMain is turned on by the first enumeration and stays on after later ones.
            if (!timerMain.Enabled)
                timerMain.Enabled = true;

            // Restoring a selection only happens while the GUI is displayed.
            if (GUIDisplay)
            {
                // Restores the active device: unit ID must match, plus either PID or name. If none
                // matches, FormHide is called with true.
                if (IM.actDevPID >= 0 && IM.actDevID >= 0 && IM.actDevUID >= 0)
                {
                    bool select = false;
                    foreach (XKDevice dev in XKdevices)
                    {
                        // Taking either PID or name lets a device that comes back under another
                        // PID with the same name and unit ID be selected again.
                        if (dev.UID == IM.actDevUID && dev.DevID >= 0 && (dev.PID == IM.actDevPID || dev.DeviceName == IM.actDevName))
                        {
                            SimulateDevSelect(dev.PID, dev.UID, dev.DevID);
                            select = true;
                            break;
                        }
                    }
                    if (!select)
                        FormHide(true);
                }
                else if (IM.actDevPID == -1 && IM.actDevID == -1 && IM.actDevUID == -1)
                {
                    // The first connected device: SimulateDevSelect looks for a connected one, and a
                    // device kept offline (its script listens) is none.
                    XKDevice first = XKdevices == null ? null : XKdevices.Find(d => d.DevID >= 0);
                    if (first != null)
                    {
                        SimulateDevSelect(first.PID, first.UID, first.DevID);
                    }
                }

                // UIDUpdate holds PID, unit ID and DevID in that order. It is cleared on its first
                // match, which is then selected.
                if (UIDUpdate != null)
                {
                    foreach (XKDevice xd in XKdevices)
                    {
                        if (UIDUpdate[0] == xd.PID && UIDUpdate[1] == xd.UID && UIDUpdate[2] == xd.DevID)
                        {
                            UIDUpdate = null;
                            SimulateDevSelect(xd.PID, xd.UID, xd.DevID);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports a plug or unplug in the status strip and as an 800 ms tray balloon.
        /// </summary>
        private void DeviceUpdate2(string devname, bool plugged)
        {

            if (!plugged)
            {
                SetToolStrip(toolStripStatusLabelError, "Device unplugged: " + devname, "");
                sysTrayIcon.ShowBalloonTip(800, "Device unplugged", devname, ToolTipIcon.Info);
            }
            else
            {
                SetToolStrip(toolStripStatusLabelError, "New device plugged: " + devname, "");
                sysTrayIcon.ShowBalloonTip(800, "New device plugged", devname, ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// Only ToolStripMenuItem entries are compared, by Name. Separators and other item types
        /// never match.
        /// </summary>
        bool CheckSysTrayForItem(string ItemName)
        {
            for (int i = 0; i < contextMenuStripSysTray.Items.Count; i++)
            {
                if (contextMenuStripSysTray.Items[i].GetType() == typeof(ToolStripMenuItem))
                {
                    if (contextMenuStripSysTray.Items[i].Name == ItemName)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds one tray-menu entry and one DevList item. A null device gives the "no device"
        /// placeholder, and a device lacking a DevID, positive PID or name adds nothing.
        /// </summary>
        private void CreateTaskBarItem(XKDevice xkd)
        {
            if (xkd == null)
            {
                // Each new entry goes right after toolStripSeparator1, so the entry added last is
                // shown first.
                int menuIndex = contextMenuStripSysTray.Items.IndexOf(toolStripSeparator1);
                ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem();
                menuItem.Name = TXT_NODEVICE;
                menuItem.Text = TXT_NODEVICE;
                // Tag -1 marks the placeholder, the same value DevList uses for its DeviceID.
                menuItem.Tag = -1;
                menuItem.Click += new System.EventHandler(this.SelectDevice_taskbar);
                contextMenuStripSysTray.Items.Insert(menuIndex + 1, menuItem);
                DevList.Add(new Item("", -1, -1, -1, ""));
            }
            else if (xkd != null && xkd.DevID > -1 && xkd.PID > 0 && !String.IsNullOrEmpty(xkd.DeviceName))
            {

                // Real devices also go right below the separator.
                int menuIndex = contextMenuStripSysTray.Items.IndexOf(toolStripSeparator1);
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                // Name carries "XKDevice|name|PID|UID|DevID|mode". The "XKDevice" prefix is what
                // ClearDeviceNames removes, and the whole string is what CheckSysTrayForItem
                // compares for duplicates.
                menuItem.Name = "XKDevice" + "|" + xkd.DeviceName + "|" + xkd.PID + "|" + xkd.UID + "|" + xkd.DevID + "|" + xkd.DeviceMode;
                menuItem.Tag = xkd.DevID;
                menuItem.Click += new System.EventHandler(this.SelectDevice_taskbar);
                string devtype = LookupDeviceImage(xkd.DeviceFolderPath);
                menuItem.Image = Image.FromFile(ValidateImagePath(xkd.DeviceFolderPath, devtype));
                // The unit ID is shown only when it is 0 or more. Values below -1 leave Text
                // unset.
                if (xkd.UID > -1)
                    menuItem.Text = xkd.DeviceName + " | " + xkd.DeviceModeDisplay + " | " + "ID: " + xkd.UID;
                else if (xkd.UID == -1)
                    menuItem.Text = xkd.DeviceName + " | " + xkd.DeviceModeDisplay;
                if (!CheckSysTrayForItem(menuItem.Name))
                    contextMenuStripSysTray.Items.Insert(menuIndex + 1, menuItem);
                else
                {
                    // The keypad has its entry already: this one and its picture go.
                    menuItem.Image.Dispose();
                    menuItem.Dispose();
                }

                // DevList gets the item only when it holds no equal Item, even if the menu entry
                // was a duplicate.
                Item item = new Item(xkd.DeviceName, xkd.PID, xkd.UID, xkd.DevID, xkd.DeviceModeDisplay);
                if(!DevList.Contains(item))
                    DevList.Add(item);
            }
        }

        /// <summary>
        /// -1 and "" mark no active device on both image views, the state EnumerateXKDevices checks
        /// before selecting the first connected device.
        /// </summary>
        private void ResetActiveDev()
        {
            IM.actDevID = -1;
            IM.actDevPID = -1;
            IM.actDevUID = -1;
            IM.actDevName = "";
            IMFull.actDevID = -1;
            IMFull.actDevPID = -1;
            IMFull.actDevUID = -1;
            IMFull.actDevName = "";
        }

        /// <summary>
        /// Uses the same -1 markers for the static selected-device fields.
        /// </summary>
        private void ResetSelectedDev()
        {
            FormMain.selecteDevID = -1;
            FormMain.selecteDevPID = -1;
            FormMain.selecteDevUID = -1;
            FormMain.selecteDevName = "";
        }

        /// <summary>
        /// Removes every device entry and the placeholder from the tray menu, then empties DevList,
        /// so CreateTaskBarItem can rebuild both.
        /// </summary>
        private void ClearDeviceNames()
        {
            for (int i = 0; i < contextMenuStripSysTray.Items.Count; i++)
            {
                if (contextMenuStripSysTray.Items[i].Name.StartsWith("XKDevice") || contextMenuStripSysTray.Items[i].Name == TXT_NODEVICE)
                {
                    // The entry and its picture (the placeholder has none) go with it.
                    ToolStripItem entry = contextMenuStripSysTray.Items[i];
                    contextMenuStripSysTray.Items.RemoveAt(i);
                    if (entry.Image != null) entry.Image.Dispose();
                    entry.Dispose();
                    // RemoveAt shifts the following items down, so the index steps back to avoid
                    // skipping the next one.
                    --i;
                }
            }
            contextMenuStripSysTray.Refresh();
            DevList.Clear();
            comboBoxDevices.Refresh();
        }

        /// <summary>
        /// A DeviceID of 0 or more is opened as connected. -1 is the placeholder or an undetected
        /// device, opened as not connected. Lower values do nothing.
        /// </summary>
        void comboBoxDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxDevices.SelectedIndex != -1)
            {
                Item itm = (Item)comboBoxDevices.SelectedItem;
                if (itm.DeviceID > -1)
                    SelectDevice_Combobox(itm, true);
                else if (itm.DeviceID == -1) //not detected device
                {
                    SelectDevice_Combobox(itm, false);
                }
            }
        }

        /// <summary>
        /// Can cancel a change of device. It acts only when the selected item's DeviceID differs
        /// from the active device's.
        /// </summary>
        void comboBoxDevices_SelectedIndexChanging(object sender, CancelEventArgs e)
        {
            if (comboBoxDevices.SelectedIndex != -1)
            {
                Item itm = (Item)comboBoxDevices.SelectedItem;
                if (IM.actDevID != itm.DeviceID)
                {
                    // No device switch is allowed while programming is under way.
                    if (programming)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // A false result from RemoveOfflineDevices also cancels the change.
                    if (!RemoveOfflineDevices(itm))
                    {
                        e.Cancel = true;
                        return;
                    }



                    // A device left in a temporary mode is offered conversion back to hardware
                    // mode before leaving it. NewConvertedDevice is cleared whatever the answer.
                    if (NewConvertedDevice != null)
                    {
                        string msg = "This device was temporarily converted for reading and writing." + Environment.NewLine + "Would you like to convert it back to Hardware Mode?" + Environment.NewLine
                                    + "Clicking 'YES' will convert the device to Hardware Mode." + Environment.NewLine + "Clicking 'NO' will leave the device in its current mode.";
                        DialogResult dialogResult = MessageBox.Show(this, msg, "Device back to Hardware Mode?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                        {
                            // The selected index is saved now and set again after the conversion.
                            int rev = comboBoxDevices.SelectedIndex;


                            List<string> messages = new List<string>();
                            messages.Add("Converting device back to 'hardware mode'.");
                            ProgA p = new ProgA(messages, FConvertHW_scr_getactivelayer, null);
                            // The conversion runs in ProgA on its own thread, but Join blocks this
                            // UI handler until it finishes.
                            Thread t = new Thread(p.Prog);
                            t.Start();
                            t.Join();
                            NewConvertedDevice = null;
                            comboBoxDevices.SelectedIndex = rev;
                        }
                        else
                            NewConvertedDevice = null;
                    }
                }
            }
        }
        #endregion

        #region Macro UI Functions
        /// <summary>
        /// Builds one row per macro name for key controls with CID 1000 to 1999, covering both
        /// software and hardware macro lists. Example: a key with one software macro named "A" and
        /// "B" gives two rows.
        /// </summary>
        private DataTable LoadMacroTable()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("Button", typeof(string));
            dataTable.Columns.Add("Layer", typeof(string));
            dataTable.Columns.Add("Application", typeof(string));
            dataTable.Columns.Add("State", typeof(string));
            dataTable.Columns.Add("Macro", typeof(string));

            foreach (ButtonData bd in IM.ImageDataList)
            {
                // Only CIDs in this range get rows, so other controls never appear.
                if (bd.CID >= 1000 && bd.CID < 2000)
                {
                    if (bd.MacroLibSW != null)
                    {
                        foreach (ButtonData.Macro m in bd.MacroLibSW)
                        {
                            if (m.MacroName != null)
                            {
                                foreach (string name in m.MacroName)
                                {
                                    string btname = bd.Name;
                                    string layer = m.Layer;
                                    string app = m.App;
                                    string state = m.MacroState.ToString();
                                    string macroname = name;
                                    dataTable.Rows.Add(btname, layer, app, state, macroname);
                                }
                            }                            
                        }
                    }

                    // Hardware macros are marked by a layer in angle brackets and the application
                    // "<Hardware>".
                    if (bd.MacroLibHW_scr != null)
                    {
                        foreach (ButtonData.Macro m in bd.MacroLibHW_scr)
                        {
                            if (m.MacroName != null)
                            {
                                foreach (string name in m.MacroName)
                                {
                                    string btname = bd.Name;
                                    string layer = "<" + m.Layer + ">";
                                    string app = "<Hardware>";
                                    string state = m.MacroState.ToString();
                                    string macroname = name;
                                    dataTable.Rows.Add(btname, layer, app, state, macroname);
                                }
                            }
                            else
                            {
                                // A hardware entry without macro names still gets one row when it
                                // is a whole-key macro, with layer and state shown as "N/A".
                                if (m.WholeKeyMacro)
                                {
                                    string btname = bd.Name;
                                    string layer = "N/A";
                                    string app = "<Hardware>";
                                    string state = "N/A";
                                    string macroname = m.WholeKeyMacroName;
                                    dataTable.Rows.Add(btname, layer, app, state, macroname);
                                }
                            }
                        }
                    }
                }
            }
            return dataTable;
        }


        /// <summary>
        /// Disposes any DataGridView already on the list tab before adding a new one, so only one
        /// stays.
        /// </summary>
        private void LoadDataGridView()
        {
            foreach (Control ctrl in tabPageListView.Controls)
            {
                if (ctrl is DataGridView)
                {
                    DisposeControl(ctrl);
                }
            }

            AddDataGridViewToListView();
        }

        #endregion

        #region UI Device Select
        /// <summary>
        /// Opens a device in the GUI. A device in hardware mode is first converted on a worker
        /// thread after the user agrees; otherwise the active device is set and its views, macros
        /// and script tree are loaded.
        /// </summary>
        private void SelectDevice_Combobox(Item itm, bool connected)
        {
            SetMouseCursor(this, Cursors.WaitCursor);
            // The mode is recognized only by these two display strings.
            if (itm.DeviceModeDisplay == "Hardware Mode" || itm.DeviceModeDisplay == "HW Mode")
            {
                string msg = "Selected device is in 'Hardware Mode'" + Environment.NewLine + APPNAME + " must temporarily convert this device to a mode for reading and writing." + Environment.NewLine
                    + "Clicking 'OK' will convert the device to read its memory, it must be converted back to complete programming." + Environment.NewLine + "Clicking 'Cancel' will leave the device in Hardware Mode.";
                DialogResult dialogResult = MessageBox.Show(this, msg, "Device in Hardware Mode!", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // The device is looked up by DeviceID and kept in LastConvertedDevice for the
                    // conversion thread.
                    LastConvertedDevice = GetXKDevice(itm.DeviceID);

                    List<string> messages = new List<string>();
                    messages.Add("Converting device for reading and writing.");
                    messages.Add("Reading memory.");

                    ThreadStart ts_tw = null;
                    // Type 1 and type 2 devices use different conversion routines. For any other
                    // type no thread starts, and on the OK path the cursor isn't reset here.
                    if (LastConvertedDevice.Type == 1)
                        ts_tw = FConvertScr_getHWmacros_AL;
                    else if (LastConvertedDevice.Type == 2)
                        ts_tw = FConvertSw_getHWmacros_AL;

                    if (ts_tw != null)
                    {
                        ProgA progress = new ProgA(messages, ts_tw, null);
                        new Thread(progress.Prog).Start();
                    }
                }
                else
                {
                    // Cancel returns with the default cursor.
                    SetMouseCursor(this, Cursors.Default);
                    return;
                }
            }
            else //regular connected mode
            {
                // Graphics and layers are cleared before the new device is loaded, so nothing from
                // the previous device remains.
                ClearAllGraphics();
                SelecteDeviceLayers = new List<Layer>();

                int Ucur = itm.UnitID;
                // Both image views get the same active device. PID and unit ID are what
                // HandlePIEHidData compares to decide whether key images update.
                IM.actDevID = itm.DeviceID;
                IM.actDevName = itm.DeviceName;
                IM.actDevUID = itm.UnitID;
                IM.actDevPID = itm.Pid;

                IMFull.actDevPID = itm.Pid;
                IMFull.actDevID = itm.DeviceID;
                IMFull.actDevName = itm.DeviceName;
                IMFull.actDevUID = itm.UnitID;

                // The static selected-device fields change only for a connected device. Opening an
                // offline device leaves the last connected one in place.
                if (connected)
                {
                    selecteDevID = itm.DeviceID;
                    selecteDevUID = itm.UnitID;
                    selecteDevName = itm.DeviceName;
                    selecteDevPID = itm.Pid;
                }

                // Only a real device entry loads a GUI. The placeholder just shows the window.
                if (itm.Display != FormMain.TXT_NODEVICE && itm.Display != "")
                {

                    XKDevice temp_xkd = GetXKDevice(itm.Pid, itm.UnitID, connected);

                    if (temp_xkd != null)
                    {
                        // Exactly one device, this one, is marked GUIOpen.
                        temp_xkd.GUIOpen = true;
                        foreach (XKDevice xd in XKdevices)
                        {
                            if (xd != temp_xkd)
                                xd.GUIOpen = false;
                        }

                        // Layers come from the PID, unit ID and DevID, and LoadDeviceGUI follows.
                        SelecteDeviceLayers = GetLayersForDevice(temp_xkd.PID, Ucur, temp_xkd.DevID);
                        LoadDeviceGUI(temp_xkd);

                        // Type 2 devices are also read on their own thread.
                        if (temp_xkd.Type == 2) //MW2
                        {
                            Thread thread = new Thread(FSwReadDevice);
                            thread.Name = "ReadDeviceThread for DevID:" + temp_xkd.DevID + " PID:" + temp_xkd.PID;
                            // Starts once this pick is done: under Mono, FormUnhide below remakes the
                            // window's handle, and the read's Invoke calls would find none meanwhile.
                            // Posted to the thread's context, as a pick at start comes before any handle.
                            SynchronizationContext.Current.Post(delegate { thread.Start(); }, null);
                        }



                        // Hardware macros are read on another ProgA worker while software macros
                        // load on this thread.
                        List<string> messages = new List<string>();
                        ProgA progress = new ProgA(messages, FScr_getHWmacros_AL, null);
                        new Thread(progress.Prog).Start();
                        LoadMacros_SW(temp_xkd);
                        SetToolbar_EditMenu(false);

                        //Handle Rotation
                        if (temp_xkd.Rotatable)
                            EnableDeviceRotation(true);
                        else
                            EnableDeviceRotation(false);

                        // Buttons already held down are drawn pressed at once, since images change
                        // only on later reports.
                        foreach (XKButton button in temp_xkd.XKControl.XKbutton)
                        {
                            if (button.BS == ButtonState.Down)
                                UpdateControlStateforGUI(button.Name, true);
                        }

                        // Both views are reset to the default layer and application scope.
                        IM.selectedScope = new ControlLib.Scope(scope_def.layer.DisplayName, scope_def.app.DisplayName);
                        IMFull.selectedScope = new ControlLib.Scope(scope_def.layer.DisplayName, scope_def.app.DisplayName);

                        LoadDataGridView();

                        // The window is shown only after the grid is rebuilt, then first-level
                        // tree nodes are expanded.
                        FormUnhide();
                        ExpandFirstLevelTreeNodes();

                        if (_oFormScript != null)
                        {
                            // The script tree is cleared only for a connected device, and then the
                            // node for the device's PID, unit ID and DevID is selected.
                            if (connected)
                                _oFormScript.ClearScriptTreeTiew(false, true);

                            _oFormScript.SelectNode(temp_xkd.PID, Ucur, temp_xkd.DevID);
                        }
                    }
                }
                else if (itm.Display == TXT_NODEVICE)
                {
                    // The placeholder entry just shows the window, with nothing loaded.
                    FormUnhide();
                }

                SetMouseCursor(this, Cursors.Default);
            }
        }

        /// <summary>
        /// Returns the first device in XKdevices order whose Online flag is false, or null when
        /// every device is online.
        /// </summary>
        private XKDevice GetOfflineDevice()
        {
            for (int i = 0; i < XKdevices.Count(); i++)
            {
                if (!XKdevices[i].Online)
                {
                    return XKdevices[i];
                }
            }
            return null;
        }
        #endregion
    }
}
