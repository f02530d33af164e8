using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ControlLib;
using PIEHid32Net;

namespace MW3
{
    /// <summary>
    /// Starting a keypad (connected or opened from a script file) and the hardware-mode memory work.
    /// A keypad's memory is read and written in pages of MEMORY_PAGE bytes with the ReadMemory and
    /// WriteMemory requests of its description, 16 bytes a report. It holds the table of the
    /// hardware macros (the hex HWMacroToHex makes of the script): one record per key, layer and
    /// state (CID high, CID low, layer number, 0 press or 1 release, length, the macro bytes), and
    /// 0xFF where the next record would start.
    /// </summary>
    public partial class FormMain
    {
        private const int MEMORY_PAGE = 0x80;
        private const int MEMORY_CHUNK = 16;

        /// <summary>
        /// The memory last read from a keypad (GetMemoryLegacy); null when it could not be read.
        /// </summary>
        private byte[] MemoryImage;

        #region Device start
        /// <summary>
        /// Starts the keypad at place index of PIEdevices: builds it from its description, takes its
        /// HID reports, reads its unit ID (not in hardware mode, where it is a plain keyboard),
        /// compiles its script and lists it in the tray menu and the device list. A keypad that was
        /// connected before (same PID and unit ID) is taken up again as it was.
        /// </summary>
        private void InitializeDevice(int pid, int index)
        {
            PIEDevice pie = PIEdevices[index];
            Device device = GetDevice(pid);
            XKDevice xkd = NewXKDevice(pid, device);
            xkd.DevID = index;
            xkd.Online = true;
            xkd.LastInputReport = new List<byte>(new byte[pie.ReadLength]);
            mDeviceCount = PIEdevices.Length;

            // Callbacks go on before the unit ID is set: a clash asks the user to press a key on
            // one of the keypads (SetUnitID turns callNever off for that while).
            pie.SetDataCallback(this);
            pie.SetErrorCallback(this);
            if (xkd.DeviceMode != DeviceMode.Hardware)
                SetUnitID(ref xkd, device, -1);

            XKDevice known = XKdevices.FirstOrDefault(d => d.Online && d.DevID == -1 && d.PID == pid && d.UID == xkd.UID);
            if (known != null)
            {
                known.DevID = index;
                xkd = known;
            }
            else
            {
                XKdevices.Add(xkd);
                // A hardware-mode keypad runs no script, and has no unit ID to name one by.
                if (xkd.DeviceMode != DeviceMode.Hardware)
                {
                    try
                    {
                        GetScript(xkd);
                        InitializeDeviceScript(ref xkd);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.ErrorRoutine(ErrLogType, ex, true);
                    }
                }
            }
            InitializeProgSwitch(xkd);
            CreateTaskBarItem(xkd);
            pie.callNever = false;
        }

        /// <summary>
        /// A keypad of this PID built from its description, with no unit ID and not connected.
        /// </summary>
        private XKDevice NewXKDevice(int pid, Device device)
        {
            XKDevice xkd = new XKDevice();
            xkd.PID = pid;
            xkd.DeviceFolderPath = LookupDeviceFolderPath(pid);
            xkd.Path_config = Directory.GetFiles(xkd.DeviceFolderPath, "*.xml")[0];
            LoadDeviceElements(ref xkd, device);
            LoadDeviceElements_2(ref xkd, device);
            return xkd;
        }

        /// <summary>
        /// Opens a script with no connected keypad for it (File > Open): the keypad of that PID and
        /// unit ID (-1 for none) is listed offline with the script, which is kept as the working
        /// copy Offline_PID_UID.mw3 in the scripts folder, and is shown.
        /// </summary>
        private void InitializeDevice_Offline(int pid, int uid, string scriptSource)
        {
            XKDevice xkd = NewXKDevice(pid, GetDevice(pid));
            xkd.UID = uid;
            xkd.ScriptSource = scriptSource;
            xkd.ScriptPath = Path.Combine(PATH_MYSCRIPTS, "Offline_" + pid + "_" + uid + ".mw3");
            ScriptFileWrite(xkd.ScriptPath, false, Encoding.Unicode, scriptSource, false);
            XKdevices.Add(xkd);
            try
            {
                InitializeDeviceScript(ref xkd);
            }
            catch (Exception ex)
            {
                ErrorLog.ErrorRoutine(ErrLogType, ex, true);
            }
            Item item = new Item(xkd.DeviceName, pid, uid, -1, xkd.DeviceModeDisplay);
            DevList.Add(item);
            comboBoxDevices.SelectedItem = item;
        }

        /// <summary>
        /// Online takes precedence: an offline working copy (Offline_PID_UID.mw3) is deleted when
        /// the keypad has a script of its own (Script_PID_UID.mw3) in the scripts folder.
        /// </summary>
        private void CleanUpOfflineScripts()
        {
            if (!Directory.Exists(PATH_MYSCRIPTS)) return;
            foreach (string file in Directory.GetFiles(PATH_MYSCRIPTS, "Offline_*.mw3"))
            {
                if (File.Exists(Path.Combine(PATH_MYSCRIPTS, "Script_" + Path.GetFileName(file).Substring("Offline_".Length))))
                    File.Delete(file);
            }
        }

        /// <summary>
        /// True for the hardware-mode PID of a keypad of Type 2, which is then seen as a keyboard.
        /// </summary>
        private bool isMW2HWModeDev(int pid)
        {
            Device device = GetDevice(pid);
            return device != null && device.Type == 2 && device.HardwareModePID == pid;
        }

        /// <summary>
        /// Asks the keypad for its descriptor and returns the named field of it (a byte, or a bit
        /// where the description gives one), or -1 when no descriptor comes back.
        /// </summary>
        private int GetDeviceDescriptor(XKDevice xkd, string name)
        {
            PIEDevice pie = PIEdevices[xkd.DevID];
            byte[] report = new byte[pie.WriteLength];
            foreach (KeyValuePair<byte, byte> kvp in LookupOutputReport(xkd, null, 0, 0, OutputReport.SendDescriptor))
                report[kvp.Key] = kvp.Value;
            DescriptorInfo field = xkd.InputFields.DescriptorData.FirstOrDefault(d => d.Name == name);
            if (field == null || pie.WriteData(report) != 0) return -1;
            byte[] data = new byte[pie.ReadLength];
            for (int j = 0; j < 500; j++)
            {
                if (pie.ReadData(ref data) == 0 && GetInputReportType(xkd.InputType.InputReport, data) == InputReport.Descriptor)
                    return field.Bit < 0 ? data[field.Byte] : (data[field.Byte] >> field.Bit) & 1;
            }
            return -1;
        }

        /// <summary>
        /// Flashes the LED (state: a Flasher) of the keypad the user is asked to pick or to set:
        /// each tick turns it over. When the dialog asking for it is closed (ignoreMe off), the
        /// timer stops and the LED is left off.
        /// </summary>
        private void FlashLEDTimerEvent1(object state)
        {
            Flasher flasher = (Flasher)state;
            XKLed led = flasher.xkDevice.XKControl.XKled.FirstOrDefault(l => l.CID == flasher.CID);
            if (led == null || flasher.xkDevice.DevID < 0) return;
            if (!ignoreMe)
            {
                if (GUIflashLedTimer != null) GUIflashLedTimer.Dispose();
                SetLED(flasher.xkDevice, flasher.CID, 0);
            }
            else
                SetLED(flasher.xkDevice, flasher.CID, (byte)(led.LS == LedState.On ? 0 : 1));
        }

        private void FlashLEDTimerEvent2(object state)
        {
            FlashLEDTimerEvent1(state);
        }
        #endregion

        #region Keypad list
        /// <summary>
        /// Brings the keypad list up to date when the number of attached keypads changed since the
        /// last enumeration.
        /// </summary>
        private void GetDevices()
        {
            if (PIEDevice.EnumeratePIE().Length != mDeviceCount) ReGetDevices();
        }

        /// <summary>
        /// Enumerates the keypads again, as on a plug notice. With mDeviceCount 0 every connected
        /// keypad is built anew from its description and script instead of being taken up again.
        /// </summary>
        private void ReGetDevices()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(ReGetDevices));
                return;
            }
            if (mDeviceCount == 0) XKdevices.RemoveAll(d => d.Online);
            ClearDeviceNames();
            foreach (PIEDevice dev in PIEdevices) dev.CloseInterface();
            foreach (XKDevice xkd in XKdevices) xkd.DevID = -1;
            EnumerateXKDevices();
        }

        /// <summary>
        /// Closes the device GUI while a keypad leaves for another mode.
        /// </summary>
        private void FormGUIDestroy()
        {
            Invoke(new MethodInvoker(() => FormHide(true)));
        }
        #endregion

        #region Modes
        /// <summary>
        /// Switches the connected keypad with this PID to software mode, to read and write its
        /// memory, and waits up to 5 s until it is back (OnDeviceArrived sets NewConvertedDevice):
        /// LastConvertedDevice is then the keypad in its new mode.
        /// </summary>
        private void ConvertFirmwareDev(int pid)
        {
            XKDevice xkd = XKdevices.ToList().FirstOrDefault(d => d.PID == pid && d.DevID >= 0);
            if (xkd == null) return;
            NewConvertedDevice = null;
            SetDevMode(xkd, DeviceMode.Software);
            for (int i = 0; i < 50 && NewConvertedDevice == null; i++) Thread.Sleep(100);
            if (NewConvertedDevice != null) LastConvertedDevice = NewConvertedDevice;
        }

        private void ConvertLegacyDev(int pid)
        {
            ConvertFirmwareDev(pid);
        }

        /// <summary>
        /// Sends the keypad back to hardware mode without waiting for it to come back.
        /// </summary>
        private void GetSendAsyncHW(XKDevice xkd, STATUS_BAR statusBar)
        {
            if (statusBar == STATUS_BAR.USE) SetToolStrip(toolStripStatusLabelError, "Converting " + xkd.DeviceName + " to hardware mode", "");
            SetDevMode(xkd, DeviceMode.Hardware);
        }
        #endregion

        #region Memory
        /// <summary>
        /// Sends one ReadMemory or WriteMemory request of the keypad's description for length bytes
        /// at page and offset; a write carries them from data. In hardware mode the keypad is a
        /// keyboard and takes no requests.
        /// </summary>
        private bool MemoryRequest(XKDevice xkd, string command, int page, int offset, int length, byte[] data)
        {
            if (xkd.DeviceMode == DeviceMode.Hardware) return false;
            PIEDevice pie = PIEdevices[xkd.DevID];
            byte[] report = new byte[pie.WriteLength];
            report[xkd.OutputType.ReportIDByte] = xkd.OutputType.ReportValue;
            XElement request = XElement.Load(xkd.Path_config).Element("Output").Element(command);
            foreach (XElement b in request.Elements("CommandBytes").Elements("CommandByte"))
                report[(int)b.Attribute("Byte")] = (byte)(int)b.Attribute("Value");
            foreach (XElement b in request.Elements("ControlBytes"))
            {
                int at = (int)b.Attribute("Byte");
                switch ((string)b.Attribute("Name"))
                {
                    case "Page": report[at] = (byte)page; break;
                    case "Offset": report[at] = (byte)offset; break;
                    case "Length": report[at] = (byte)length; break;
                    case "Data": Array.Copy(data, offset, report, at, length); break;
                }
            }
            return pie.WriteData(report) == 0;
        }

        /// <summary>
        /// Reads the whole memory of the keypad into MemoryImage, a page at a time (on the status
        /// bar's progress bar with STATUS_BAR.USE). MemoryImage is null when a part of it does not
        /// come back.
        /// </summary>
        private void GetMemoryLegacy(int pid, int uid, int devId, STATUS_BAR statusBar)
        {
            MemoryImage = null;
            XKDevice xkd = GetXKDevice(pid, uid, devId);
            if (xkd == null) return;
            PIEDevice pie = PIEdevices[devId];
            Dictionary<string, int> at = XElement.Load(xkd.Path_config).Element("Input").Element("DumpEeprom").Descendants("DumpEepromData")
                .ToDictionary(e => (string)e.Attribute("Name"), e => (int)e.Attribute("Byte"));
            int pages = xkd.MemoryCapacity / MEMORY_PAGE;
            byte[] image = new byte[pages * MEMORY_PAGE];
            for (int p = 0; p < pages; p++)
            {
                if (statusBar == STATUS_BAR.USE) SetProgressBar(0, pages, p, true);
                for (int offset = 0; offset < MEMORY_PAGE; offset += MEMORY_CHUNK)
                {
                    if (!MemoryRequest(xkd, "ReadMemory", p, offset, MEMORY_CHUNK, null)) return;
                    byte[] data = new byte[pie.ReadLength];
                    int tries = 0;
                    while (pie.ReadData(ref data) != 0 || GetInputReportType(xkd.InputType.InputReport, data) != InputReport.DumpEeprom
                        || data[at["Page"]] != p || data[at["Offset"]] != offset)
                    {
                        if (++tries > 500) return;
                    }
                    Array.Copy(data, at["Data"], image, p * MEMORY_PAGE + offset, Math.Min((int)data[at["Length"]], MEMORY_CHUNK));
                }
            }
            if (statusBar == STATUS_BAR.USE) SetProgressBar(-1, -1, -1, false);
            MemoryImage = image;
        }

        /// <summary>
        /// Writes one page (MEMORY_PAGE bytes) of the keypad's memory.
        /// </summary>
        private void UpdateMemoryPage(int pid, int uid, int devId, int page, byte[] data)
        {
            XKDevice xkd = GetXKDevice(pid, uid, devId);
            for (int offset = 0; offset < MEMORY_PAGE; offset += MEMORY_CHUNK)
                MemoryRequest(xkd, "WriteMemory", page, offset, MEMORY_CHUNK, data);
        }

        /// <summary>
        /// Reads the macro table of MemoryImage into HWMACROS_Dev. HWMACROS_Dev is null when there is
        /// no image or it holds no table of this keypad's keys (another program's memory).
        /// </summary>
        private void PDFilter(XKDevice xkd)
        {
            HWMACROS_Dev = null;
            byte[] m = MemoryImage;
            if (m == null) return;
            var table = new SortedDictionary<int, SortedDictionary<string, SortedDictionary<KeyState, string>>>();
            int i = 0;
            while (i < m.Length && m[i] != 0xFF)
            {
                if (i + 5 > m.Length || i + 5 + m[i + 4] > m.Length) return;
                int cid = m[i] << 8 | m[i + 1];
                if (GetXKButtonByCID(xkd, (ushort)cid) == null || m[i + 2] < 1 || m[i + 2] > 2 || m[i + 3] > 1) return;
                if (!table.ContainsKey(cid)) table.Add(cid, new SortedDictionary<string, SortedDictionary<KeyState, string>>());
                string layer = "Layer_" + m[i + 2];
                if (!table[cid].ContainsKey(layer)) table[cid].Add(layer, new SortedDictionary<KeyState, string>());
                table[cid][layer][m[i + 3] == 0 ? KeyState.Press : KeyState.Release] = string.Concat(m.Skip(i + 5).Take(m[i + 4]).Select(b => b.ToString("X2") + " "));
                i += 5 + m[i + 4];
            }
            HWMACROS_Dev = table;
        }

        /// <summary>
        /// Shows the memory macros (HWMACROS_Dev) on the keypad's picture when it is the one shown,
        /// and, given a script file, makes them that script's hardware sections.
        /// </summary>
        private void UpdateMemData(XKDevice xkd, string scriptPath)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<XKDevice, string>(UpdateMemData), xkd, scriptPath);
                return;
            }
            if (HWMACROS_Dev == null) return;
            if (xkd.PID == IM.actDevPID && xkd.UID == IM.actDevUID)
            {
                foreach (var key in HWMACROS_Dev)
                    UpdateGraphicsWithHW_dev(key.Key, key.Value.SelectMany(l => l.Value.Select(s => new ButtonData.Macro { Layer = l.Key, MacroState = s.Key == KeyState.Press ? MacroState.Down : MacroState.Up, Hex = s.Value, MacroName = new List<string> { s.Value } })).ToList());
                IM.PaintUpdate();
                IMFull.PaintUpdate();
            }
            if (string.IsNullOrEmpty(scriptPath) || !File.Exists(scriptPath)) return;
            List<string> lines = new List<string>(Regex.Split(GetScriptSource(scriptPath), "\r\n"));
            foreach (XKButton key in xkd.XKControl.XKbutton)
                ReplaceHWSection(xkd, lines, key.CID);
            string script = "";
            ScriptLinesToString(lines, ref script);
            ScriptFileWrite(scriptPath, false, Encoding.Unicode, script, false);
            if (xkd.ScriptPath == scriptPath) xkd.ScriptSource = script;
        }

        /// <summary>
        /// Puts the memory macros of one key in place of its hardware section in the script lines,
        /// laid out as a saved hardware macro is (ConstructScript).
        /// </summary>
        private void ReplaceHWSection(XKDevice xkd, List<string> lines, int cid)
        {
            int start = -1, end = -1;
            if (!UpdateSectionIndexes(null, xkd, lines, cid, ref start, ref end)) return;
            int hw = lines.FindIndex(start, end - start, l => l.Contains(HWTAG4));
            int from = hw > -1 ? hw : lines.FindIndex(start, end - start, l => l.Contains(HWTAG1));
            int to = from > -1 ? lines.FindIndex(from, end - from, l => l.Contains(MWTAG10) || l.Contains(MWTAG15) || l.Contains(MWTAG16)) : -1;
            if (from > -1 && to > -1) lines.RemoveRange(from, to - from);
            UpdateSectionIndexes(null, xkd, lines, cid, ref start, ref end);
            int mouse = lines.FindIndex(start, end - start, l => l.Contains(MWTAG17));
            int at = (mouse > 0 ? mouse : start) + 1;
            if (!HWMACROS_Dev.ContainsKey(cid)) return;
            List<string> code = new List<string>();
            foreach (var layer in HWMACROS_Dev[cid])
            {
                code.Add(AddTabTo(layer.Key + '\t' + HWTAG1, 2, true));
                foreach (var state in layer.Value)
                {
                    code.Add(AddTabTo(state.Key.ToString() + '\t' + (state.Key == KeyState.Press ? HWTAG2 : HWTAG3), 3, true));
                    List<string> macro = AddHWMacroPi3(state.Value, state.Key, true);
                    AddTabTo(ref macro, 4, true);
                    code.AddRange(macro);
                }
            }
            lines.InsertRange(at, code);
        }

        /// <summary>
        /// Writes the hardware macros of the keypad's script into its memory; false when they do
        /// not fit.
        /// </summary>
        private bool WriteMemoryTable(XKDevice xkd)
        {
            LoadMacros_HW_Script(xkd);
            List<byte> table = new List<byte>();
            foreach (var key in HWMACROS_Scr)
                foreach (var layer in key.Value)
                    foreach (var state in layer.Value)
                    {
                        byte[] macro = state.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(h => Convert.ToByte(h, 16)).ToArray();
                        table.AddRange(new byte[] { (byte)(key.Key >> 8), (byte)key.Key, Convert.ToByte(layer.Key.Substring(layer.Key.LastIndexOf('_') + 1)), (byte)state.Key, (byte)macro.Length });
                        table.AddRange(macro);
                    }
            if (table.Count > xkd.MemoryCapacity) return false;
            table.AddRange(Enumerable.Repeat((byte)0xFF, xkd.MemoryCapacity - table.Count));
            for (int p = 0; p < xkd.MemoryCapacity / MEMORY_PAGE; p++)
                UpdateMemoryPage(xkd.PID, xkd.UID, xkd.DevID, p, table.Skip(p * MEMORY_PAGE).Take(MEMORY_PAGE).ToArray());
            return true;
        }

        /// <summary>
        /// Reads the memory of the keypad just switched for reading (LastConvertedDevice); when it
        /// holds a macro table, shows the macros and, unless readOnly, makes them the hardware
        /// sections of the script at path. False when the memory cannot be read or holds no table.
        /// </summary>
        private bool GetMemoryData(string path, bool readOnly)
        {
            XKDevice xkd = LastConvertedDevice;
            GetMemoryLegacy(xkd.PID, xkd.UID, xkd.DevID, STATUS_BAR.DONT_USE);
            PDFilter(xkd);
            if (HWMACROS_Dev == null) return false;
            UpdateMemData(xkd, readOnly ? "" : path);
            return true;
        }

        /// <summary>
        /// Makes scriptSource the keypad's script (its script file, with backups) and writes the
        /// script's hardware macros into the memory of a connected keypad that has memory.
        /// </summary>
        private void ApplyToDevice(XKDevice xkd, string scriptSource)
        {
            xkd.ScriptSource = scriptSource;
            if (xkd.ScriptPath == null)
                xkd.ScriptPath = Path.Combine(PATH_MYSCRIPTS, "Script_" + xkd.PID + "_" + xkd.UID + ".mw3");
            ScriptFileWrite(xkd.ScriptPath, false, Encoding.Unicode, scriptSource, true);
            if (xkd.MemoryCapacity > 0 && xkd.DevID >= 0 && xkd.DeviceMode != DeviceMode.Hardware && !WriteMemoryTable(xkd))
                MyMessageBox.ShowBox("The hardware macros of the script do not fit into the memory of " + xkd.DeviceName + ".", APPNAME, "", "OK", "", "");
        }
        #endregion

        #region Hardware-mode workers
        /// <summary>
        /// Reads the memory of the keypad shown and shows its macros on the picture.
        /// </summary>
        private void FSwReadDevice()
        {
            XKDevice xkd = GetXKDevice(IM.actDevPID, IM.actDevUID, IM.actDevID);
            if (xkd == null || xkd.MemoryCapacity == 0) return;
            GetMemoryLegacy(xkd.PID, xkd.UID, xkd.DevID, STATUS_BAR.USE);
            PDFilter(xkd);
            UpdateMemData(xkd, "");
        }

        /// <summary>
        /// Shows the hardware macros of the shown keypad's script (all layers) on its picture. It
        /// runs on a ProgA thread while the window may be made anew (shown, hidden).
        /// </summary>
        private void FScr_getHWmacros_AL()
        {
            XKDevice xkd = GetXKDevice(IM.actDevPID, IM.actDevUID, IM.actDevID);
            if (xkd != null && xkd.ScriptSource != null)
                SynchronizationContext.Current.Send(delegate { LoadMacros_HW_Script(xkd); }, null);
        }

        /// <summary>
        /// The device-list pick of a Type 1 keypad in hardware mode: switches it, reads its memory
        /// into its script, and sends it back to hardware mode.
        /// </summary>
        private void FConvertScr_getHWmacros_AL()
        {
            ConvertLegacyDev(LastConvertedDevice.PID);
            GetMemoryLegacy(LastConvertedDevice.PID, LastConvertedDevice.UID, LastConvertedDevice.DevID, STATUS_BAR.USE);
            PDFilter(LastConvertedDevice);
            UpdateMemData(LastConvertedDevice, LastConvertedDevice.ScriptPath);
            GetSendAsyncHW(LastConvertedDevice, STATUS_BAR.USE);
            GetDevices();
        }

        /// <summary>
        /// The device-list pick of a Type 2 keypad in hardware mode: switches it to software mode,
        /// reads its memory into its script and shows it.
        /// </summary>
        private void FConvertSw_getHWmacros_AL()
        {
            ConvertFirmwareDev(LastConvertedDevice.PID);
            GetDevices();
            if (DeviceSingleton.Instance.IsConnected(LastConvertedDevice.DevID))
            {
                GetMemoryData(LastConvertedDevice.ScriptPath, false);
                XKDevice xkd = LastConvertedDevice;
                Invoke(new MethodInvoker(() => SimulateDevSelect(xkd.PID, xkd.UID, xkd.DevID)));
            }
        }

        /// <summary>
        /// Sends the keypad switched for reading and writing (NewConvertedDevice) back to hardware
        /// mode, with its script's hardware macros written into its memory first. The UI thread
        /// waits for this, so nothing here goes through it.
        /// </summary>
        private void FConvertHW_scr_getactivelayer()
        {
            XKDevice xkd = NewConvertedDevice;
            if (xkd == null || xkd.DevID < 0) return;
            WriteMemoryTable(xkd);
            // Its return in hardware mode is no new conversion (OnDeviceArrived).
            LastConvertedDevice = null;
            GetSendAsyncHW(xkd, STATUS_BAR.DONT_USE);
        }
        #endregion
    }
}
