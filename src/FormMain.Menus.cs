using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ControlLib;
using Microsoft.Win32;
using MW3.XML;
using PIEHid32Net;

namespace MW3
{
    /// <summary>
    /// The menus, the tray icon and the form's own events.
    /// </summary>
    public partial class FormMain
    {
        /// <summary>
        /// Set once the program is ending, so that the closing work runs only once.
        /// </summary>
        private bool exiting = false;

        #region Display and start
        /// <summary>
        /// Puts the program's name and version in the window title and at the top of the tray menu.
        /// </summary>
        private void AppInfoDisplay()
        {
            this.Text = APPNAME;
            toolStripMenuItem_Header.Text = APPNAME;
            toolStripMenuItem_Version.Text = "Version " + APPVERSION;
        }

        /// <summary>
        /// Shows the window (a second start of the program, the tray icon). When it shows no device
        /// yet, the first connected device is selected.
        /// </summary>
        private void AutoStartGUI()
        {
            FormUnhide();
            // FormUnhide leaves GUIDisplay false in invisible mode.
            if (!GUIDisplay || IM.actDevPID != -1) return;
            XKDevice xkd = XKdevices.Find(d => d.DevID >= 0);
            if (xkd != null) SimulateDevSelect(xkd.PID, xkd.UID, xkd.DevID);
        }

        private void FormMain_Shown(object sender, EventArgs e)
        {
            // Application.Run shows the form at start, with Opacity 0 and no taskbar button; the
            // program starts in the tray, so that first showing is undone. FormUnhide puts the
            // window in the taskbar before it shows it.
            if (!ShowInTaskbar) Hide();
        }

        private void FormMain_VisibleChanged(object sender, EventArgs e)
        {
            // The window is made opaque once it is shown as the GUI.
            if (Visible && ShowInTaskbar) Opacity = 1;
        }

        private void FormMain_Resize(object sender, EventArgs e)
        {
            // A minimized window goes to the tray, as Close GUI does.
            if (WindowState == FormWindowState.Minimized && !programming && Visible)
                CloseToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// The window's close box hides the GUI to the tray. Any other close, or a call with null
        /// arguments (File > Exit), ends the program: recording stops, the device scripts are
        /// unloaded, the devices are closed and the tray icon goes.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e != null && e.CloseReason == CloseReason.UserClosing && !exiting)
            {
                e.Cancel = true;
                CloseToolStripMenuItem_Click(sender, e);
                return;
            }
            if (exiting) return;
            exiting = true;

            Record(false);
            timerMain.Stop();
            timerGUI.Stop();
            AppCheckTimer.Dispose();
            if (GUIflashLedTimer != null) GUIflashLedTimer.Dispose();
            SystemEvents.PowerModeChanged -= PowerModeChanged;
            SystemEvents.SessionEnding -= SessionEnding;

            updateStopThread.Set();
            if (updateThread != null && updateThread.IsAlive) updateThreadStopped.WaitOne(2000);

            foreach (XKDevice xkd in XKdevices)
            {
                if (xkd.ScriptInterface != null) xkd.ScriptInterface.ScriptUnload();
            }
            if (PIEdevices != null)
            {
                foreach (PIEDevice dev in PIEdevices) dev.CloseInterface();
            }
            sysTrayIcon.Visible = false;

            if (e == null) Application.Exit();
        }

        /// <summary>
        /// Tells every device script of a power change; the state is the PowerModes value.
        /// </summary>
        private void TellScriptsPower(PowerModes mode)
        {
            foreach (XKDevice xkd in XKdevices)
            {
                if (xkd.ScriptInterface != null) xkd.ScriptInterface.SysPowerChange((byte)mode);
            }
        }

        private void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            TellScriptsPower(e.Mode);
        }

        /// <summary>
        /// The session ends: the scripts hear it as a suspend, then the program ends.
        /// </summary>
        private void SessionEnding(object sender, SessionEndingEventArgs e)
        {
            TellScriptsPower(PowerModes.Suspend);
            Invoke((MethodInvoker)delegate { FormMain_FormClosing(null, null); });
        }
        #endregion

        #region Tray and status strip
        private void sysTrayIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // The right button opens the tray menu.
            if (e.Button == MouseButtons.Left) AutoStartGUI();
        }

        private void sysTrayIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) AutoStartGUI();
        }

        private void toolStripMenuItem_About_Click(object sender, EventArgs e)
        {
            aboutMacroworks3ToolStripMenuItem_Click(sender, e);
        }

        private void toolStripMenuItem_Exit_Click(object sender, EventArgs e)
        {
            exitToolStripMenuItem_Click(sender, e);
        }

        private void statusStrip1_DoubleClick(object sender, EventArgs e)
        {
            // Clears the last error or device notice.
            toolStripStatusLabelError.Text = "";
        }

        private void toolStripStatusLabelKeyboardLanguage_Click(object sender, EventArgs e)
        {
            // Switches to the next installed keyboard language; timerMain_Tick shows it.
            InputLanguageCollection languages = InputLanguage.InstalledInputLanguages;
            int next = (languages.IndexOf(InputLanguage.CurrentInputLanguage) + 1) % languages.Count;
            InputLanguage.CurrentInputLanguage = languages[next];
        }

        private void panelForm_DoubleClick(object sender, EventArgs e)
        {
            // The frame between the panels shows or hides the Functions panel.
            functionsToolStripMenuItem_Click(sender, e);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // The hidden "test stuff" button has no job.
        }
        #endregion

        #region File menu
        /// <summary>
        /// The device whose picture the window shows, connected or opened from a script file.
        /// </summary>
        private XKDevice ActiveDevice()
        {
            return GetXKDevice(IM.actDevPID, IM.actDevUID, IM.actDevID);
        }

        /// <summary>
        /// Opens a new script, made from the template, for the model of the device shown; it is
        /// kept offline, as a script opened from a file, until it is applied to a device.
        /// </summary>
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XKDevice xkd = ActiveDevice();
            if (xkd == null || !RemoveOfflineDevices(null)) return;
            string[] templates = Directory.GetFiles(xkd.DeviceFolderPath, xkd.PID + "_template.mw3", SearchOption.AllDirectories);
            Stream template = templates.Length > 0 ? File.OpenRead(templates[0]) : Assembly.GetExecutingAssembly().GetManifestResourceStream("MW3.ScripTemplate.mw3");
            string source;
            using (StreamReader sr = new StreamReader(template, Encoding.Unicode))
            {
                source = FillScripTemplate(sr, GetDevice(xkd.PID), -1, templates.Length > 0);
            }
            InitializeDevice_Offline(xkd.PID, -1, source);
        }

        /// <summary>
        /// Writes the shown device's script to its file, with the backup copies.
        /// </summary>
        private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XKDevice xkd = ActiveDevice();
            if (xkd == null) return;
            if (string.IsNullOrEmpty(xkd.ScriptPath))
            {
                saveAsToolStripMenuItem_Click(sender, e);
                return;
            }
            ScriptFileWrite(xkd.ScriptPath, false, Encoding.Unicode, xkd.ScriptSource, true);
            toolStripStatusLabelError.Text = "Saved " + xkd.ScriptPath;
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XKDevice xkd = ActiveDevice();
            if (xkd == null) return;
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "MW3 Script|*.mw3";
            saveDialog.RestoreDirectory = true;
            saveDialog.Title = "Save script as...";
            saveDialog.InitialDirectory = PATH_MYSCRIPTS;
            if (saveDialog.ShowDialog() == DialogResult.OK && saveDialog.FileName.Length > 0)
            {
                using (StreamWriter writer = new StreamWriter(saveDialog.OpenFile(), Encoding.Unicode))
                {
                    writer.Write(xkd.ScriptSource);
                }
            }
        }

        /// <summary>
        /// Makes the shown script the script of a connected device of the same model.
        /// </summary>
        private void AppytoolStripMenuItem_Click(object sender, EventArgs e)
        {
            XKDevice source = ActiveDevice();
            if (source == null) return;
            List<string> connected = GetConnectedDevices();
            string selected = connected.Find(d => d.StartsWith(source.DeviceName + " | "));
            string msg = "Select the connected device that the script of " + source.DeviceName + " is applied to.";
            if (MyMessageBox.ShowBox(msg, "Apply", "", "Apply", "Cancel", "", connected, ref selected) != "2") return;
            XKDevice device = XKdevices.Find(d => d.DevID >= 0 && d.DeviceName + " | ID:" + d.UID == selected);
            if (device == null) return;
            if (device.PID != source.PID)
            {
                MyMessageBox.ShowBox("The selected device is not the device of this script." + Environment.NewLine + Environment.NewLine + "Can not apply this script to the selected device!", "Device Mismatch!", "", "OK", "", "");
                return;
            }
            ApplyToDevice(device, source.ScriptSource);
            _oFormScript.ScriptBuild(device.PID, device.UID, device.DevID, device.ScriptSource);
            toolStripStatusLabelError.Text = "Script applied to " + selected;
        }

        /// <summary>
        /// The device shown when it is connected and has macro memory; otherwise the user is told.
        /// </summary>
        private XKDevice MemoryDevice()
        {
            XKDevice xkd = ActiveDevice();
            if (xkd != null && xkd.DevID >= 0 && xkd.MemoryCapacity > 0) return xkd;
            MyMessageBox.ShowBox("Select a connected device with macro memory first.", APPNAME, "", "OK", "", "");
            return null;
        }

        /// <summary>
        /// Reads the macros in the shown device's memory into the hardware sections of its script.
        /// </summary>
        private void ReadDevicetoolStripMenuItem_Click(object sender, EventArgs e)
        {
            XKDevice xkd = MemoryDevice();
            if (xkd == null) return;
            // GetMemoryData reads the device last converted for reading and writing.
            LastConvertedDevice = xkd;
            DevReadState = DeviceReadState.Reading;
            new Thread(delegate ()
            {
                DevReadState = GetMemoryData(xkd.ScriptPath, false) ? DeviceReadState.Complete : DeviceReadState.Error_UnsupportedItem;
            }).Start();
            StartProgressBar(this, xkd, new List<string> { "Reading memory." }, true);
            if (DevReadState == DeviceReadState.Complete)
            {
                _oFormScript.ScriptBuild(xkd.PID, xkd.UID, xkd.DevID, xkd.ScriptSource);
                LoadMacros_HW_Script(xkd);
                LoadMacros_SW(xkd);
                toolStripStatusLabelError.Text = "Memory of " + xkd.DeviceName + " read";
            }
            else
                MyMessageBox.ShowBox("Unable to read the memory of " + xkd.DeviceName + ", or it holds no macros of " + APPNAME + ".", "Can not read device memory", "", "OK", "", "");
        }

        /// <summary>
        /// Writes the hardware macros of the shown device's script into its memory.
        /// </summary>
        private void WriteTotoolStripMenuItem_Click(object sender, EventArgs e)
        {
            XKDevice xkd = MemoryDevice();
            if (xkd == null) return;
            bool fits = true;
            DevWriteState = DeviceWriteState.Writing;
            new Thread(delegate ()
            {
                fits = WriteMemoryTable(xkd);
                DevWriteState = DeviceWriteState.Complete;
            }).Start();
            StartProgressBar(this, xkd, new List<string> { "Writing memory." }, false);
            if (fits)
                toolStripStatusLabelError.Text = "Macros written to the memory of " + xkd.DeviceName;
            else
                MyMessageBox.ShowBox("The hardware macros of the script do not fit into the memory of " + xkd.DeviceName + ".", APPNAME, "", "OK", "", "");
        }
        #endregion

        #region Edit menu
        /// <summary>
        /// The box the Edit menu works on: the text input of a Text or Shortcut macro, else the
        /// active macro box; null when there is neither.
        /// </summary>
        private TextBoxBase EditTarget()
        {
            return controlFocused as TextBoxBase ?? activeTextBox;
        }

        /// <summary>
        /// The plain text box of the last Undo and its text before it, which Redo gives back: a
        /// plain text box has no redo of its own.
        /// </summary>
        private TextBoxBase undoneBox;
        private string undoneText;

        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TextBoxBase tb = EditTarget();
            if (tb == null) return;
            undoneBox = tb;
            undoneText = tb.Text;
            tb.Undo();
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TextBoxBase tb = EditTarget();
            if (tb is RichTextBox)
                ((RichTextBox)tb).Redo();
            else if (tb != null && tb == undoneBox)
            {
                tb.Text = undoneText;
                tb.Select(tb.TextLength, 0);
            }
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TextBoxBase tb = EditTarget();
            if (tb != null) tb.Cut();
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TextBoxBase tb = EditTarget();
            if (tb != null) tb.Copy();
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TextBoxBase tb = EditTarget();
            if (tb != null) tb.Paste();
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TextBoxBase tb = EditTarget();
            if (tb != null) tb.SelectAll();
        }
        #endregion

        #region View menu
        private void layoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControlViews.SelectedTab = tabPageLayoutView;
        }

        private void ZoomViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControlViews.SelectedTab = tabPageZoomView;
        }

        private void listToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControlViews.SelectedTab = tabPageListView;
        }

        private void tabControlViews_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The View menu ticks the view shown.
            layoutToolStripMenuItem.Checked = tabControlViews.SelectedTab == tabPageLayoutView;
            CaptionViewToolStripMenuItem.Checked = tabControlViews.SelectedTab == tabPageZoomView;
            listToolStripMenuItem.Checked = tabControlViews.SelectedTab == tabPageListView;
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            RotateCoordinates(ActiveDevice(), false);
        }
        #endregion

        #region Tools menu
        /// <summary>
        /// Shows or hides the Functions panel. The window is full width with it, as at start, and
        /// narrower by the panel without it.
        /// </summary>
        private void functionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int width = panelFunctions.Right - panelMacroEdit.Right;
            if (GuiWidth == GUIWidth.Full) width = -width;
            panelFunctions.Visible = width > 0;
            panelForm.Width += width;
            statusStrip1.Width += width;
            labelGUIMode.Left += width;
            Width += width;
            GuiWidth = width > 0 ? GUIWidth.Full : GUIWidth.Normal;
        }

        private void changeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fontDialog1.Font = f;
            fontDialog1.ShowApply = true;
            if (fontDialog1.ShowDialog(this) == DialogResult.OK) fontDialog1_Apply(sender, e);
        }

        private void defaultFontToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetMacroFont(FontDef_rtb.OriginalFontName);
        }

        private void fontDialog1_Apply(object sender, EventArgs e)
        {
            SetMacroFont(fontDialog1.Font.Name);
        }

        /// <summary>
        /// Keeps the font in the settings file and restyles the macro boxes with it, by
        /// loading the settings again as at start.
        /// </summary>
        private void SetMacroFont(string font)
        {
            appSettings.Font = font;
            string path = Path.Combine(STARTDIR, APPSETTINGS_PATH);
            if (!File.Exists(path)) path = Path.Combine(LOCALAPPDATADIR, APPSETTINGS_PATH);
            ObjectXMLSerializer<AppSettings>.Save(appSettings, path);
            LoadUserAppSetting();
        }

        /// <summary>
        /// Switches the macros being programmed between the script (software) and the device
        /// memory (hardware): the menu, the mode label and the greyed functions follow.
        /// </summary>
        private void SetGUIMode(GUIMode mode)
        {
            ImageMap.guimode = mode;
            softwareModeToolStripMenuItem.Checked = mode == GUIMode.Software;
            hardwareModeToolStripMenuItem.Checked = mode == GUIMode.Hardware;
            labelGUIMode.Text = mode == GUIMode.Software ? "SW" : "HW";

            TreeView tree = GetFuncTW();
            Dictionary<string, bool> treeState = SaveTreeState(tree);
            DisposeControl(tree);
            PopulateMacroList();
            ExpandFirstLevelTreeNodes();
            RestoreTreeState(TWmacro, treeState);
            IM.PaintUpdate();
            IMFull.PaintUpdate();
        }

        private void softwareModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetGUIMode(GUIMode.Software);
        }

        private void hardwareModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetGUIMode(GUIMode.Hardware);
        }

        private void labelGUIMode_DoubleClick(object sender, EventArgs e)
        {
            SetGUIMode(ImageMap.guimode == GUIMode.Software ? GUIMode.Hardware : GUIMode.Software);
        }

        /// <summary>
        /// The connected device shown; otherwise the user is told.
        /// </summary>
        private XKDevice ConnectedDevice()
        {
            XKDevice xkd = ActiveDevice();
            if (xkd != null && xkd.DevID >= 0) return xkd;
            MyMessageBox.ShowBox("Select a connected device first.", APPNAME, "", "OK", "", "");
            return null;
        }

        /// <summary>
        /// Switches the shown device to another of its modes. It leaves the bus and comes back in
        /// the new mode (OnDeviceArrived sets NewConvertedDevice); the progress shows until then.
        /// </summary>
        private void deviceModeConverterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XKDevice xkd = ConnectedDevice();
            if (xkd == null) return;
            List<Mode> modes = GetDevice(xkd.PID).modes;
            string selected = xkd.DeviceModeDisplay;
            string msg = "Select the mode that " + xkd.DeviceName + " is converted to.";
            if (MyMessageBox.ShowBox(msg, "Device Mode Converter", "", "Convert", "Cancel", "", modes.Select(m => m.Display).ToList(), ref selected) != "2") return;
            Mode mode = modes.Find(m => m.Display == selected);
            if (mode == null || mode.PID == xkd.PID) return;

            LastConvertedDevice = xkd;
            NewConvertedDevice = null;
            DevWriteState = DeviceWriteState.Writing;
            new Thread(delegate ()
            {
                for (int i = 0; i < 50 && NewConvertedDevice == null; i++) Thread.Sleep(100);
                DevWriteState = NewConvertedDevice != null ? DeviceWriteState.Complete : DeviceWriteState.Error_DeviceNotResponding;
            }).Start();
            SetDevMode(xkd, (DeviceMode)Enum.Parse(typeof(DeviceMode), mode.Name), new List<string> { "Converting to " + mode.Display + "." }, false);
            // The conversion is meant to stay, so switching devices does not offer to undo it.
            NewConvertedDevice = null;
            if (DevWriteState != DeviceWriteState.Complete)
                MyMessageBox.ShowBox("Device failed to reconnect! Reconnect the device and re-select to program.", "Device Failed to Connect!", "", "OK", "", "");
        }

        /// <summary>
        /// Gives the shown device a new unit ID (SetUnitID settles clashes with other devices). The
        /// device is then built anew, with the script of its new ID, and shown again.
        /// </summary>
        private void unitIDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            XKDevice xkd = ConnectedDevice();
            if (xkd == null) return;
            int uid = xkd.UID;
            string msg = "The Unit ID of " + xkd.DeviceName + " is " + xkd.UID + "." + Environment.NewLine + "Enter its new Unit ID.";
            if (MyMessageBox.ShowBox(msg, "Unit ID Changer", "OK", "Cancel", "", "", "(Enter a value from 0 - 255)", 0, ref uid) != "1" || uid == xkd.UID) return;
            SetUnitID(ref xkd, GetDevice(xkd.PID), uid);
            UIDUpdate = new int[] { xkd.PID, xkd.UID, xkd.DevID };
            mDeviceCount = 0;
            ReGetDevices();
        }
        #endregion

        #region Help menu
        /// <summary>
        /// Opens a file of the program's folder with the program the system gives it.
        /// </summary>
        private void OpenProgramFile(string relativePath)
        {
            string path = Path.Combine(STARTDIR, relativePath.Replace('\\', Path.DirectorySeparatorChar));
            try
            {
                Process.Start(path);
            }
            catch (Exception ex)
            {
                ErrorLog.ErrorRoutine(ErrLogType, ex, true);
                MessageBox.Show(this, "Unable to open " + path + Environment.NewLine + ex.Message, APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void HelpMeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenProgramFile(HelpPath);
        }

        private void advancedHelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenProgramFile(AdvHelpPath);
        }

        private void aboutMacroworks3ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show(APPNAME + Environment.NewLine + "Version " + APPVERSION, "About " + APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Checks for a newer version on updateThread and says what it found.
        /// </summary>
        private void CheckUpdateStripMenuItem_Click(object sender, EventArgs e)
        {
            if (updateThread != null && updateThread.IsAlive) return;
            updateStopThread.Reset();
            updateThreadStopped.Reset();
            string location = ConfigurationManager.AppSettings["UpdateLocation"] ?? Path.Combine("Update", "version.txt");
            updateThread = new Thread(delegate ()
            {
                string result = CheckForUpdate(location);
                if (!updateStopThread.WaitOne(0))
                    BeginInvoke((MethodInvoker)delegate { MessageBox.Show(this, result, "Check for Updates", MessageBoxButtons.OK, MessageBoxIcon.Information); });
                updateThreadStopped.Set();
            });
            updateThread.Name = "UpdateThread";
            updateThread.IsBackground = true;
            updateThread.Start();
        }

        /// <summary>
        /// Reads the version published at location (a path, taken from the program's folder when
        /// relative, or a URL) and says whether it is newer than this one.
        /// </summary>
        private string CheckForUpdate(string location)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(location, UriKind.Absolute, out uri)) uri = new Uri(Path.Combine(STARTDIR, location));
                string published;
                using (WebClient client = new WebClient())
                {
                    published = client.DownloadString(uri).Trim();
                }
                if (new Version(published) > new Version(APPVERSION))
                    return "A newer version of " + APPNAME + " is available: " + published + " (this one is " + APPVERSION + ").";
                return APPNAME + " " + APPVERSION + " is up to date.";
            }
            catch (Exception ex)
            {
                ErrorLog.ErrorRoutine(ErrLogType, ex, true);
                return "Unable to check for updates at " + location + ": " + ex.Message;
            }
        }

        private string GetPathToDelete()
        {
            return File.Exists(PATH_TODELETE) ? File.ReadAllText(PATH_TODELETE).Trim() : "";
        }

        private void SaveFilePathToDelete(string path)
        {
            Directory.CreateDirectory(LOCALAPPDATADIR);
            File.WriteAllText(PATH_TODELETE, path);
        }
        #endregion
    }
}
