/*
 * Covers three jobs of the main form: closing a script written for an offline device, selecting a
 * device from the taskbar menu, and turning hardware macro data into per-key text. When a Hardware
 * Mode device is selected, the user confirms a temporary mode conversion, which then runs on a
 * worker thread: it reads the device memory, restores recent backup images or falls back to a
 * backup script, and waits for the device to reconnect. Macro text comes either from tagged
 * comment blocks in script lines or from space-separated hex code strings, and
 * PopulateHWMACROS_Scr stores lines in a nested dictionary keyed by control, layer and key state.
 * The methods share IM/IMFull, XKdevices, DevList, LastConvertedDevice and progMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.Devices;
using PIEHid32Net;
using PIETools.UI.Input;
using ControlLib;
using ComboBox = ControlLib.ComboBoxEx;
using Interfaces;

namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        /// <summary>
        /// Removes the offline-mode device and its script files unless the user cancels (the box or
        /// the save) or nothing is assigned. Returns false only in those cases, so the caller
        /// should keep the script open.
        /// </summary>
        private bool RemoveOfflineDevices(Item SelectedItm)
        {
            // When PID, UID and device ID are all -1, no device is active, so there is nothing to
            // resolve and closing may go on.
            if (IM.actDevPID == -1 && IM.actDevUID == -1 && IM.actDevID == -1) return true;

            // A null result means no offline-mode device exists, so closing may go on unchanged.
            XKDevice offlineDevice = GetOfflineDevice();
            if (offlineDevice == null) return true;

            string scriptPath = PATH_MYSCRIPTS;
            // Prompts and deletion happen only when the selection is not the offline device
            // itself. A null selection, or a mismatch in name, UID or device ID, counts as not
            // matching. When the selection does match, the method returns true and the files are
            // left in place.
            if (SelectedItm == null || offlineDevice.DeviceName != SelectedItm.DeviceName || offlineDevice.UID != SelectedItm.UnitID || offlineDevice.DevID != SelectedItm.DeviceID)
            {
                List<string> connectedDevices = GetConnectedDevices();
                // This device name is the initial choice in the box's device list. MyMessageBox
                // can change it through ref.
                string selectedDevice = GetXKDevice(IM.actDevPID, IM.actDevUID, IM.actDevID).DeviceName;

                // With at least one connected device the user is offered Assign. Without one, only
                // Save As, Delete and Cancel are offered.
                if (connectedDevices.Count > 0)
                {
                    string msg = "The script for " + offlineDevice.DeviceName + " is programmed in Offline Mode and is not assigned to a connected device yet!" + Environment.NewLine + Environment.NewLine +
                                 "To assign this script to a connected device, select the device from the list and hit 'Assign' button.";
                    // The branches below treat "1" as Assign, "2" as Save As and "4" as Cancel.
                    // Any other result, such as Discard, falls through to deleting the offline
                    // script.
                    string result = MyMessageBox.ShowBox(msg, "Closing Script!", "Assign", "Save As", "Discard", "Cancel", connectedDevices, ref selectedDevice);
                    if (result.Equals("1"))
                    {
                        if (!String.IsNullOrEmpty(selectedDevice))
                        {
                            // List entries are expected in the form "Name | ID:uid". For "Pad |
                            // ID:3", idOffset is 3, devicename is "Pad", and the text after the
                            // six-character separator gives uid 3.
                            int idOffset = selectedDevice.IndexOf(" | ID:");
                            string devicename = selectedDevice.Substring(0, idOffset);
                            int pid = -1;
                            // When the name matches the active device, its PID is reused.
                            // Otherwise the PID is looked up by device name.
                            if (devicename == IM.actDevName) pid = IM.actDevPID;
                            else pid = Convert.ToInt16(GetDevicePID(devicename));
                            int uid = Convert.ToInt16(selectedDevice.Substring(idOffset + 6));
                            // A script may be assigned only to a device with the same product ID
                            // as the offline one.
                            if (pid == offlineDevice.PID)
                            {
                                // If no matching connected device is found, false is returned and
                                // the script stays open.
                                XKDevice device = GetXKDevice(pid, uid, true);
                                if (device != null)
                                {
                                    // Writes the offline script to the chosen device. The script
                                    // is then rebuilt for that device's IDs so the editor follows
                                    // the new target, and the GUI selection is refreshed when the
                                    // GUI is shown.
                                    ApplyToDevice(device, offlineDevice.ScriptSource);
                                    _oFormScript.ScriptBuild(device.PID, device.UID, device.DevID, device.ScriptSource);
                                    if (GUIDisplay) SimulateDevSelect(device.PID, device.UID, device.DevID);
                                }
                                else return false;
                            }
                            else
                            {
                                string mismatch = "The selected device is not the same as the device for the 'offline script'" + Environment.NewLine + Environment.NewLine +
                                                  "Can not assign this script to the selected device!";
                                // On a product mismatch, answer "2" keeps the script open. Any
                                // other answer continues to the deletion below.
                                string mismatchResult = MyMessageBox.ShowBox(mismatch, "Device Mismatch!", "", "OK", "", "");
                                if (mismatchResult.Equals("2")) return false;
                            }
                        }
                        else return false;
                    }
                    else if (result.Equals("2"))
                    {
                        // Save As writes the offline script to a file the user picks, starting in
                        // the scripts folder.
                        SaveFileDialog saveDialog = new SaveFileDialog();
                        saveDialog.Filter = "MW3 Script|*.mw3";
                        saveDialog.RestoreDirectory = true;
                        saveDialog.Title = "Save script as...";
                        saveDialog.InitialDirectory = scriptPath;
                        if (saveDialog.ShowDialog() == DialogResult.OK && saveDialog.FileName.Length > 0)
                        {
                            // The source is written as UTF-16 (Encoding.Unicode) to the stream the
                            // dialog opens. A cancelled or empty-name dialog returns false
                            // instead.
                            using (StreamWriter writer = new StreamWriter(saveDialog.OpenFile(), Encoding.Unicode))
                            {
                                writer.Write(offlineDevice.ScriptSource);
                            }
                        }
                        else return false;
                    }
                    else if (result.Equals("4"))
                    {
                        // Cancel keeps the script open and leaves all files and lists untouched.
                        return false;
                    }
                }
                else
                {
                    string msg = "The script for " + offlineDevice.DeviceName + " is programmed in Offline Mode and is not assigned to a connected device yet!" + Environment.NewLine + Environment.NewLine +
                                 "No connected device detected! What would you like to do with this script?";
                    // In this box, "2" is Save As and "4" is Cancel. "Delete" and any other answer
                    // fall through to removal.
                    string result = MyMessageBox.ShowBox(msg, "Closing Script!", "", "Save As", "Delete", "Cancel");
                    // Same save path as above: on success the script is also removed below, and a
                    // cancelled dialog keeps it open.
                    if (result.Equals("2"))
                    {
                        SaveFileDialog saveDialog = new SaveFileDialog();
                        saveDialog.Filter = "MW3 Script|*.mw3";
                        saveDialog.RestoreDirectory = true;
                        saveDialog.Title = "Save script as...";
                        saveDialog.InitialDirectory = scriptPath;
                        if (saveDialog.ShowDialog() == DialogResult.OK && saveDialog.FileName.Length > 0)
                        {
                            using (StreamWriter writer = new StreamWriter(saveDialog.OpenFile(), Encoding.Unicode))
                            {
                                writer.Write(offlineDevice.ScriptSource);
                            }
                        }
                        else return false;
                    }
                    else if (result.Equals("4")) return false;
                }

                //remove the offline script and its backup
                if (Directory.Exists(scriptPath))
                {
                    // The offline script file and its matching backup are deleted only when the
                    // scripts folder exists. A missing file is skipped.
                    if (File.Exists(offlineDevice.ScriptPath)) File.Delete(offlineDevice.ScriptPath);
                    // For PID 5 and UID 2 this is "Offline_5_2_backup.mw3" in the scripts folder.
                    string backupFile = Path.Combine(scriptPath, "Offline_" + offlineDevice.PID.ToString() + "_" + offlineDevice.UID.ToString() + "_backup.mw3");
                    if (File.Exists(backupFile)) File.Delete(backupFile);
                }

                // The device is dropped from the device collection, and the first DevList entry
                // with the same UID and name is removed as well.
                XKdevices.Remove(offlineDevice);
                // The loop stops at the first match. Removing an item shifts the later indexes, so
                // going on without the break would skip an entry.
                for (int i = 0; i < DevList.Count; i++)
                {
                    Item listItem = DevList[i];
                    if (listItem.UnitID == offlineDevice.UID && listItem.DeviceName == offlineDevice.DeviceName)
                    {
                        DevList.Remove(listItem);
                        break;
                    }
                }
            }
            // Reached after an Assign, Save As or discard that completed, and also when the
            // selection matched the offline device.
            return true;
        }

        /// <summary>
        /// Handles a device chosen from the taskbar menu. The menu item name carries pipe-separated
        /// fields: [1] device name, [3] unit ID, [4] device ID, [5] device mode. For a Hardware
        /// Mode device it converts the device on a worker thread. Otherwise it selects the matching
        /// entry in comboBoxDevices.
        /// </summary>
        private void SelectDevice_taskbar(object sender, EventArgs e)
        {
            ToolStripMenuItem item;
            string devicename = "";
            int unitid = 0;
            DeviceMode devmode = DeviceMode.Unknown;

            // The combo selection is cleared first, so a cancelled or failed choice leaves nothing
            // selected.
            comboBoxSelectIndex(comboBoxDevices, -1);

            bool nodevice = false;

            // Any sender other than a ToolStripMenuItem skips all selection work. Only the
            // programming-mode update at the end still runs.
            if ((item = sender as ToolStripMenuItem) != null)
            {
                string[] menudata = item.Name.Split(new char[] { '|' });
                try
                {
                    // If any field is missing or fails to parse, the catch runs. Fields set before
                    // the failure keep their new values, and devmode stays Unknown unless it
                    // parsed.
                    devmode = (DeviceMode)Enum.Parse(typeof(DeviceMode), menudata[5], true);
                    IM.actDevID = Convert.ToInt16(menudata[4]);
                    IM.actDevName = menudata[1];
                    IMFull.actDevID = Convert.ToInt16(menudata[4]);
                    IMFull.actDevName = menudata[1];
                }
                catch
                {
                    // The "no device" item is recognised by its first field. Other parse failures
                    // are not marked, so they fall through to the ordinary selection branch.
                    if (menudata[0] == TXT_NODEVICE) nodevice = true;
                }
                // A parse failure that is not the "no device" item still reaches the non-hardware
                // branch below. That branch reads fields [1] and [3] as they are.
                if (!nodevice)
                {
                    // Only Hardware Mode devices need the conversion, because their memory must be
                    // read in a convertible mode.
                    if (devmode == DeviceMode.Hardware)
                    {
                        //for hardware devices, convert it first so we can read its memory....
                        string msg = "Selected device is in 'Hardware Mode'" + Environment.NewLine +
                                     APPNAME + " must temporarily convert this device to a mode for reading and writing." + Environment.NewLine +
                                     "Clicking 'OK' will convert the device to read its memory, it must be converted back to complete programming." + Environment.NewLine +
                                     "Clicking 'Cancel' will leave the device in Hardware Mode.";
                        // Cancel returns at once, leaving the device as it is and skipping the
                        // programming-mode change at the end.
                        DialogResult result = MessageBox.Show(this, msg, "Device in Hardware Mode!", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                        if (result == DialogResult.OK)
                        {
                            //Placed onto thread so that the Form continues to flow
                            ThreadStart ExecuteProc = null;
                            // The device is looked up by the device ID parsed above. The worker
                            // delegates read this field while they run.
                            LastConvertedDevice = GetXKDevice(IM.actDevID);

                            List<string> messages = new List<string>();
                            messages.Add("Converting device for reading and writing.");
                            messages.Add("Reading memory.");

                            // Type 1 devices are converted, read and converted straight back to
                            // Hardware Mode. Type 2 devices are converted through firmware and
                            // then awaited until they reconnect. Other types start no thread.
                            if (LastConvertedDevice.Type == 1)
                            {
                                ExecuteProc = delegate {
                                    // Steps run in order: convert, read memory, filter and decode
                                    // the tables, update the memory data, then send everything
                                    // back in Hardware Mode. Backups found afterwards are written
                                    // into the memory pages.
                                    ConvertLegacyDev(LastConvertedDevice.PID);

                                    GetMemoryLegacy(LastConvertedDevice.PID, LastConvertedDevice.UID, LastConvertedDevice.DevID, STATUS_BAR.DONT_USE);

                                    PDFilter(LastConvertedDevice); //decrypt memory tables, convert if necessary
                                    UpdateMemData(LastConvertedDevice, "");

                                    //convert back to hardware mod
                                    GetSendAsyncHW(LastConvertedDevice, STATUS_BAR.DONT_USE);

                                    // Only files in the scripts folder that start with this
                                    // device's PID and UID are considered.
                                    string scriptPath = PATH_MYSCRIPTS;
                                    string backupFile = "";
                                    int backupOffset = 0;
                                    //check for backup file, import if any found, cannot be more than 24 hours old
                                    if (Directory.Exists(scriptPath))
                                    {
                                        // For PID 5 and UID 2, the prefix is "5_2_" and the search
                                        // pattern is "5_2_backup*.mw3".
                                        string devPrefix = LastConvertedDevice.PID.ToString() + "_" + LastConvertedDevice.UID.ToString() + "_";
                                        string[] files = Directory.GetFiles(scriptPath, devPrefix + "backup*.mw3");
                                        foreach (string file in files)
                                        {
                                            try
                                            {
                                                //delete entire file name
                                                string str = file;
                                                // offset points just past the device prefix in the
                                                // full path. The timestamp digits are then cut from
                                                // fixed positions after it.
                                                int offset = str.IndexOf(devPrefix) + devPrefix.Length;
                                                string str2_m = str.Substring(offset + 13);
                                                int offset_m = str2_m.IndexOf("M_");
                                                if (offset_m > 0)
                                                {
                                                    str2_m = str2_m.Substring(offset_m + 2);
                                                    offset += offset_m + 15;
                                                }
                                                //load all 8 strings if any found, if not all 8 are present, ignore all
                                                string str2 = str.Substring(offset, 15);
                                                // The date part is taken from where "31", "30" or
                                                // "48" first occurs past position 0, tried in that
                                                // order. If none occurs, the 15-character slice is
                                                // used as it is.
                                                int offset_31 = str2.IndexOf("31");
                                                int offset_30 = str2.IndexOf("30");
                                                int offset_48 = str2.IndexOf("48");
                                                if (offset_31 > 0) str2 = str2.Substring(offset_31);
                                                else if (offset_30 > 0) str2 = str2.Substring(offset_30);
                                                else if (offset_48 > 0) str2 = str2.Substring(offset_48);

                                                //make sure str2 is only 8 chars, and in date format..
                                                if (str2.Length > 8) str2 = str2.Substring(0, 8);

                                                // Year, month and day come from the first 8
                                                // characters of str2, and hour, minute and second
                                                // from the first 6 of str2_m. Text that is not
                                                // numeric throws and is caught below.
                                                int year = Convert.ToInt16(str2.Substring(0, 4));
                                                int month = Convert.ToInt16(str2.Substring(4, 2));
                                                int day = Convert.ToInt16(str2.Substring(6, 2));
                                                int hour = Convert.ToInt16(str2_m.Substring(0, 2));
                                                int minute = Convert.ToInt16(str2_m.Substring(2, 2));
                                                int sec = Convert.ToInt16(str2_m.Substring(4, 2));
                                                DateTime newfiletime = new DateTime(year, month, day, hour, minute, sec);
                                                // Age in minutes, rounded to the nearest minute. For
                                                // a file stamped 90 minutes ago, minutes is 90: a
                                                // "backup.mw3" file (limit 1440, 24 hours) is
                                                // restored, while a "backup_auto.mw3" file (limit
                                                // 60) is only deleted.
                                                TimeSpan ts = DateTime.Now.Subtract(newfiletime);
                                                int minutes = Convert.ToInt32(ts.TotalMinutes);
                                                //check for auto backup
                                                if ((file.EndsWith("backup.mw3") && minutes < 1440) || (file.EndsWith("backup_auto.mw3") && minutes < 60))
                                                {
                                                    // For UID 2, backupOffset is 60. Names containing
                                                    // any of the listed substrings, compared in lower
                                                    // case, set it to 0.
                                                    backupOffset = 30 * LastConvertedDevice.UID;
                                                    if (LastConvertedDevice.DeviceName.ToLower().Contains("ie-3") ||
                                                        LastConvertedDevice.DeviceName.ToLower().Contains("ie3") ||
                                                        LastConvertedDevice.DeviceName.ToLower().Contains("tne") ||
                                                        LastConvertedDevice.DeviceName.ToLower().Contains("130") ||
                                                        LastConvertedDevice.DeviceName.ToLower().Contains("135") ||
                                                        LastConvertedDevice.DeviceName.ToLower().Contains("150") ||
                                                        LastConvertedDevice.DeviceName.ToLower().Contains("155") ||
                                                        LastConvertedDevice.DeviceName.ToLower().Contains("1xx") ||
                                                        LastConvertedDevice.DeviceName.ToLower().Contains("hid term")
                                                        )
                                                    {
                                                        backupOffset = 0;
                                                    }
                                                    // FileShare.Delete lets other code delete the file
                                                    // while this reader holds it open.
                                                    using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Delete)))
                                                    {
                                                        byte[] newpage = new byte[MEMORY_PAGE];
                                                        string source = reader.ReadToEnd();
                                                        // The file text is turned into bytes by
                                                        // EncodingTools.ToBytes. Its length decides how the
                                                        // bytes map onto pages.
                                                        Data tmp = EncodingTools.ToBytes(source);
                                                        // A 0x980-byte image takes two passes, j = 0 and j =
                                                        // 0x800. MEMORY_PAGE bytes from offset 0 go to page
                                                        // 0, and those from offset 0x800 go to page 1.
                                                        if (tmp.Length == 0x980)
                                                        {
                                                            int p = 0;
                                                            for (int j = 0; j < 0x980; j += 0x800)
                                                            {
                                                                for (int i = 0; i < MEMORY_PAGE; i++)
                                                                {
                                                                    newpage[i] = tmp[i + j];
                                                                }
                                                                UpdateMemoryPage(LastConvertedDevice.PID, LastConvertedDevice.UID, LastConvertedDevice.DevID, p, newpage);
                                                                p++;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Any other length writes tmp.Length / MEMORY_PAGE
                                                            // whole pages in order. Trailing bytes that do not
                                                            // fill a page are not written.
                                                            backupFile = Encoding.Unicode.GetString(Encryption.Encrypt(tmp));
                                                            // Any other image is written whole, page p from
                                                            // byte p * 0x80 on.
                                                            for (int p = 0; p < tmp.Length / MEMORY_PAGE; p++)
                                                            {
                                                                for (int i = 0; i < MEMORY_PAGE; i++)
                                                                {
                                                                    newpage[i] = tmp[i + p * MEMORY_PAGE];
                                                                }
                                                                UpdateMemoryPage(LastConvertedDevice.PID, LastConvertedDevice.UID, LastConvertedDevice.DevID, p, newpage);
                                                            }
                                                        }
                                                    }
                                                    // A backup is deleted once it has been written into
                                                    // memory.
                                                    File.Delete(file);
                                                }
                                                else if (File.Exists(file))
                                                {
                                                    // Backups older than their age limit are deleted
                                                    // without being applied.
                                                    File.Delete(file);
                                                }
                                            }
                                            // A file that cannot be read is logged and left; the others
                                            // are still restored or cleaned up.
                                            catch (Exception ex)
                                            {
                                                ErrorLog.ErrorRoutine(ErrLogType, ex, true);
                                            }
                                        }

                                        byte[] backupdata = Encoding.Unicode.GetBytes(backupFile);
                                    }

                                    // Device enumeration is refreshed once every backup has been
                                    // handled, whether or not the scripts folder exists.
                                    GetDevices();
                                };
                            }
                            else if (LastConvertedDevice.Type == 2)
                            {

                                // Firmware conversion makes the device disconnect and come back.
                                // This delegate closes the UI that depends on it, then polls until
                                // the device reappears before reading its memory.
                                ExecuteProc = delegate {
                                    // The mode before conversion is stored on the device object,
                                    // so it is known later which mode to return to.
                                    LastConvertedDevice.PreviousMode = LastConvertedDevice.DeviceMode;
                                    ConvertFirmwareDev(LastConvertedDevice.PID);

                                    // The script window belongs to the UI thread, so it is closed
                                    // through Invoke from this worker.
                                    if (_oFormScript != null && _oFormScript.Visible) Invoke(new MethodInvoker(_oFormScript.Close));   //close script window for convert, leave mode mode open
                                    if (GUIDisplay) FormGUIDestroy();

                                    // A short pause before enumerating gives the converted device
                                    // time to drop off.
                                    Thread.Sleep(10);
                                    GetDevices();

                                    // Programming mode is switched off while the device is away.
                                    progMode = ProgrammingMode.Off;
                                    try
                                    {
                                        // This second close is wrapped in try. Any exception is
                                        // shown as a message, and the wait below still runs.
                                        Invoke(new MethodInvoker(_oFormScript.Close));   //close script window for convert, leave mode mode open
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }

                                    //halt while waiting for device to come in.....
                                    int j = 20;
                                    // Up to 20 polls about 10 ms apart, so roughly 200 ms of
                                    // waiting plus call overhead before giving up.
                                    while (j > 0)
                                    {
                                        Thread.Sleep(10);

                                        // Once the device ID is connected again, a further 100 ms
                                        // pause lets the background worker catch up before memory
                                        // is read.
                                        if (DeviceSingleton.Instance.IsConnected(LastConvertedDevice.DevID))
                                        {
                                            Thread.Sleep(100);  //let bg worker do its thing

                                            System.Media.SystemSounds.Hand.Play();
                                            // Reading memory into the device's script path is
                                            // tried up to 5 times, 500 ms apart.
                                            int retrys = 5;
                                            bool mem = false;
                                            while (retrys-- > 0)
                                            {
                                                // The first successful read ends the retries. Note
                                                // that retrys-- > 0 allows exactly 5 attempts.
                                                mem = GetMemoryData(LastConvertedDevice.ScriptPath, false);
                                                if (mem) break;
                                                Thread.Sleep(500);
                                            }
                                            if (!mem)
                                            {
                                                // For PID 5 and UID 2, the fallback file is
                                                // "backup_5_2.mw3" in the scripts folder.
                                                string backupfilename = "backup_" + LastConvertedDevice.PID.ToString() + "_" + LastConvertedDevice.UID.ToString() + ".mw3";
                                                backupfilename = Path.Combine(PATH_MYSCRIPTS, backupfilename);
                                                if (File.Exists(backupfilename))
                                                {
                                                    // When the backup loads, the device's read and write
                                                    // memory flags are cleared, and the user is told to
                                                    // load the script from the device and fix it.
                                                    if (GetMemoryData(backupfilename, false))
                                                    {
                                                        MessageBox.Show("Backup script loaded into device memory, please choose 'Load Script From Device', then fix script errors and program back into device memory.", "Can not read device memory");
                                                        // Both flags are cleared so the loaded backup is
                                                        // handled by the user's next load and program, not
                                                        // by automatic reads and writes.
                                                        LastConvertedDevice.ReadMemory = false;
                                                        LastConvertedDevice.WriteMemory = false;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        // A backup that fails to load is moved to the
                                                        // Recycle Bin rather than deleted for good, and the
                                                        // device starts from empty memory.
                                                        Helpers.PutFileOnRecycleBin(backupfilename);
                                                        MessageBox.Show("Backup script failed, must start from empty device memory!", "Can not read device memory");
                                                    }
                                                }
                                                else
                                                {
                                                    // With no readable memory and no backup file, the
                                                    // user is only told. The device keeps whatever
                                                    // memory it has.
                                                    MessageBox.Show("Unable to read memory, can't restore to previous device memory. Possible non-MacroWorks script in memory.", "Can not read device memory");
                                                }
                                            }
                                            // After the connected case is handled, the loop ends
                                            // with j still above 0, so the failure message below
                                            // is skipped.
                                            break;
                                        }
                                        j--;
                                    }
                                    // j reaches 0 only when all 20 polls passed without the device
                                    // reconnecting.
                                    if (j == 0)
                                    {
                                        MessageBox.Show("Device failed to reconnect! Reconnect the device and re-select to program.", "Device Failed to Connect!");
                                        // The device count is reset before re-enumerating, so
                                        // ReGetDevices does not rely on the stale count.
                                        mDeviceCount = 0;
                                        Thread.Sleep(500);
                                        ReGetDevices();
                                    }
                                };
                            }

                            // A null delegate means the device type was neither 1 nor 2, so no
                            // thread is started.
                            if (ExecuteProc != null)
                            {
                                // The conversion runs on its own thread so the form stays
                                // responsive. The handler returns right away, before the
                                // conversion finishes.
                                new Thread(ExecuteProc).Start();
                            }

                        }
                        else
                        {
                            // Cancelling the conversion leaves the handler here, so the
                            // programming-mode update below does not run.
                            return;
                        }
                    }
                    else
                    {
                        // Non-hardware devices, and entries that failed to parse but are not the
                        // "no device" item, are selected directly by name and unit ID.
                        devicename = menudata[1];
                        unitid = Convert.ToInt16(menudata[3]);
                        IM.actDevUID = unitid;
                        IMFull.actDevUID = unitid;
                        // The combo value joins name, device ID, "_" and unit ID. Name "Pad",
                        // device ID 7 and unit 3 give "Pad7_3".
                        comboBoxSelectValue(comboBoxDevices, devicename + IM.actDevID + "_" + unitid);
                    }
                }
                else
                {
                    comboBoxSelectValue(comboBoxDevices, TXT_NODEVICE);
                }
            }
            // Only a real event, with e not null, moves Restricted programming mode to Full. A
            // programmatic call that passes null leaves the mode as it is.
            if (e != null)
            {
                if (progMode == ProgrammingMode.Restricted) progMode = ProgrammingMode.Full;
            }
        }

        /// <summary>
        /// Collects hardware macros from tagged comment blocks in ScriptLines. Each result is a
        /// pair of tag key and raw text. Lines from state_start to state_end are searched first.
        /// Only if that finds nothing are lines from hw_start - 1 to hw_end searched, and then
        /// wholekey is set to true for each key found there. All bounds must be valid indexes into
        /// ScriptLines.
        /// </summary>
        public List<string[]> AddHWMacro(int CiD, int state_start, int state_end, int hw_start, int hw_end, List<string> ScriptLines, ref bool wholekey)
        {
            // An opening tag is a line of optional whitespace, an apostrophe and "<" followed by a
            // tag not starting with "/". The greedy match makes the key run up to the last ">", so
            // "'<Key 1>" gives "Key 1".
            string HWpattern = @"^[\s]*'<([^/].*)>";
            // A closing tag is any line starting, after whitespace, with "'</". Its name is not
            // captured.
            string HWendpattern = @"^[\s]*'</.*>";
            List<string[]> lHWkeys = new List<string[]>();

            // Every opening tag in the range is handled, including tags nested inside another
            // block.
            for (int i = state_start; i <= state_end; i++)
            {
                Match mStart = Regex.Match(ScriptLines[i], HWpattern);
                if (mStart.Success)
                {
                    string key = mStart.Groups[1].Value;
                    string rawcodes = string.Empty;
                    int startoffset = i;
                    int endoffset = -1;
                    // The block ends at the first closing-tag line from the opening line onward.
                    // If there is none, endoffset stays -1.
                    for (int j = startoffset; j <= state_end; j++)
                    {
                        Match mEnd = Regex.Match(ScriptLines[j], HWendpattern);
                        if (mEnd.Success)
                        {
                            if (mStart.Groups[1].Value == key)
                            {
                                endoffset = j;
                                break;
                            }
                        }
                    }
                    //conver raw codes
                    if (endoffset - startoffset == 2)
                    {
                        // A block with exactly one inner line (end - start == 2): for a
                        // double-quoted key, the text inside the first parentheses of that line is
                        // used. Otherwise the text after its first apostrophe is used, or the
                        // whole line if there is none, with trailing spaces removed.
                        if (StringDoubleQuoted(key))
                            rawcodes = Regex.Match(ScriptLines[i + 1], @"\(([^)]*)\)").Groups[1].Value;
                        else
                        {
                            int a = ScriptLines[i + 1].IndexOf("'");
                            rawcodes = ScriptLines[i + 1].Substring(a + 1);
                            rawcodes = rawcodes.TrimEnd(' ');
                        }
                    }
                    else
                    {
                        // Longer blocks join every inner line, right-trimmed, with newlines. When
                        // no closing tag was found, endoffset is -1, this loop runs zero times,
                        // and rawcodes stays empty.
                        for (int k = startoffset + 1; k < endoffset; k++)
                        {
                            rawcodes += ScriptLines[k].TrimEnd(' ');
                            rawcodes += Environment.NewLine;
                        }
                        // Only the trailing line break is removed. Breaks between the lines stay.
                        rawcodes = rawcodes.TrimEnd('\r', '\n');
                    }

                    // An empty key, such as from "'<>", is dropped even when raw text was found.
                    if (key.Length > 0)
                        lHWkeys.Add(new string[] { key, rawcodes });
                }
            }

            // The fallback pass runs only when the state range gave no keys at all.
            if (lHWkeys.Count() == 0)
            {
                //try hw markers
                for (int i = hw_start - 1/*start at 1 line above*/; i <= hw_end; i++)
                {
                    // Same parsing as the first pass, but it starts one line above hw_start.
                    // hw_start must therefore be at least 1.
                    Match mStart = Regex.Match(ScriptLines[i], HWpattern);
                    if (mStart.Success)
                    {
                        string key = mStart.Groups[1].Value;
                        string rawcodes = string.Empty;
                        int startoffset = i;
                        int endoffset = -1;
                        for (int j = startoffset; j <= hw_end; j++)
                        {
                            Match mEnd = Regex.Match(ScriptLines[j], HWendpattern);
                            if (mEnd.Success)
                            {
                                if (mStart.Groups[1].Value == key)
                                {
                                    endoffset = j;
                                    break;
                                }
                            }
                        }
                        //convert raw codes
                        if (endoffset - startoffset == 2)
                        {
                            if (StringDoubleQuoted(key))
                                rawcodes = Regex.Match(ScriptLines[i + 1], @"\(([^)]*)\)").Groups[1].Value;
                            else
                            {
                                int a = ScriptLines[i + 1].IndexOf("'");
                                rawcodes = ScriptLines[i + 1].Substring(a + 1);
                                rawcodes = rawcodes.TrimEnd(' ');
                            }
                        }
                        else
                        {
                            for (int k = startoffset + 1; k < endoffset; k++)
                            {
                                rawcodes += ScriptLines[k].TrimEnd(' ');
                                rawcodes += Environment.NewLine;
                            }
                            rawcodes = rawcodes.TrimEnd('\r', '\n');
                        }

                        if (key.Length > 0)
                        {
                            // wholekey is set only when this fallback pass finds a key. Its value
                            // is otherwise never changed here.
                            wholekey = true;
                            lHWkeys.Add(new string[] { key, rawcodes });
                        }
                    }
                }
            }
            return lHWkeys;
        }

        /// <summary>
        /// Turns a space-separated string of hex codes into macro entries through AddtoMacros. For
        /// each key it builds a readable key name text and a HW.sendScanCode("...") call listing
        /// scan code:state pairs. "EC" followed by a byte gives the new modifier state. "E8" marks
        /// the next code as a release. Any other code is looked up as a key press.
        /// </summary>
        private List<string> AddHWMacroMW2(string rawmacro, KeyState keyState, bool forScript)
        {
            // A null or empty string gives null, not an empty list. Callers must handle both.
            if (String.IsNullOrEmpty(rawmacro)) return null;
            List<string> lHWkeys = new List<string>();
            StringBuilder readable = null;
            StringBuilder writeable = null;
            string raw = null;
            // Splitting on single spaces means doubled spaces yield empty entries, which reach
            // HexToBin as they are.
            string[] hwcodes = Regex.Split(rawmacro, " ");
            // Set by "E8" and cleared when the next key code is handled, so it applies to one code
            // only.
            bool is_extended = false;
            // The modifier byte last seen. Each new "EC" byte is compared with it, so only
            // modifiers that changed are written.
            byte previous_mods = 0x00;
            byte mods_byte = 0x00;

            for (int i = 0; i < hwcodes.Count(); i++)
            {
                // "E8" writes nothing itself. It only makes the following key code be written as a
                // release (":0").
                if (hwcodes[i] == "E8")
                {
                    is_extended = true;
                }
                else if (hwcodes[i] == "EC")
                {
                    // A modifier change first hands the text built so far to AddtoMacros, so keys
                    // before the change are kept apart from those after it.
                    AddtoMacros(ref readable, ref writeable, ref raw, forScript, ref lHWkeys);

                    // The byte after "EC" is the modifier state, so "EC" must not be the last
                    // code.
                    mods_byte = HexToBin(hwcodes[i + 1]);
                    // XOR leaves only the bits that changed. From 0x00 to 0x01 it gives 0x01
                    // (LCtrl pressed), and from 0x01 back to 0x00 it gives 0x01 again (LCtrl
                    // released).
                    Byte mods = Convert.ToByte(mods_byte ^ previous_mods);
                    // If nothing changed, nothing is written, but previous_mods is still updated
                    // below.
                    if (mods > 0)
                    {
                        if (readable == null) readable = new StringBuilder();
                        // The left modifiers (bits 0x01 to 0x08) form one else-if chain, so only
                        // the lowest changed left bit is written per "EC" code. The right
                        // modifiers (0x10 to 0x80) form a second chain handled the same way.
                        if ((mods & 0x01) == 0x01)
                        {
                            readable.Append("LCtrl");
                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            if ((mods_byte & 0x01) == 0x01)
                            {
                                // Insert at Length - 2 places the pair just before the closing
                                // quote and parenthesis. "HW.sendScanCode(\"\")" becomes
                                // HW.sendScanCode("29:1,"). A press is written as ":1" and a
                                // release as ":0", with the code given in each branch.
                                writeable.Insert(writeable.Length - 2, "29:1,");
                            }
                            else
                            {
                                writeable.Insert(writeable.Length - 2, "157:0,");
                            }
                        }
                        else if ((mods & 0x02) == 0x02)
                        {
                            readable.Append("LShift");
                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            if ((mods_byte & 0x02) == 0x02)
                            {
                                writeable.Insert(writeable.Length - 2, "42:1,");
                            }
                            else
                            {
                                writeable.Insert(writeable.Length - 2, "170:0,");
                            }
                        }
                        else if ((mods & 0x04) == 0x04)
                        {
                            readable.Append("LAlt");
                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            if ((mods_byte & 0x04) == 0x04)
                            {
                                writeable.Insert(writeable.Length - 2, "56:1,");
                            }
                            else
                            {
                                writeable.Insert(writeable.Length - 2, "184:0,");
                            }
                        }
                        else if ((mods & 0x08) == 0x08)
                        {
                            readable.Append("LWin");
                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            if ((mods_byte & 0x08) == 0x08)
                            {
                                writeable.Insert(writeable.Length - 2, "219:1,");
                            }
                            else
                            {
                                writeable.Insert(writeable.Length - 2, "347:0,");
                            }
                        }
                        // Starts the right-modifier chain. It is a new if, not an else-if, so a
                        // left and a right change in the same byte are both written.
                        if ((mods & 0x10) == 0x10)
                        {
                            readable.Append("RCtrl");
                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            if ((mods_byte & 0x10) == 0x10)
                            {
                                writeable.Insert(writeable.Length - 2, "157:1,");
                            }
                            else
                            {
                                writeable.Insert(writeable.Length - 2, "285:0,");
                            }
                        }
                        else if ((mods & 0x20) == 0x20)
                        {
                            readable.Append("RShift");
                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            if ((mods_byte & 0x20) == 0x20)
                            {
                                writeable.Insert(writeable.Length - 2, "54:1,");
                            }
                            else
                            {
                                writeable.Insert(writeable.Length - 2, "182:0,");
                            }
                        }
                        else if ((mods & 0x40) == 0x40)
                        {
                            readable.Append("RAlt");
                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            if ((mods_byte & 0x40) == 0x40)
                            {
                                writeable.Insert(writeable.Length - 2, "184:1,");
                            }
                            else
                            {
                                writeable.Insert(writeable.Length - 2, "312:0,");
                            }
                        }
                        else if ((mods & 0x80) == 0x80)
                        {
                            readable.Append("RWin");
                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            if ((mods_byte & 0x80) == 0x80)
                            {
                                writeable.Insert(writeable.Length - 2, "220:1,");
                            }
                            else
                            {
                                writeable.Insert(writeable.Length - 2, "348:0,");
                            }
                        }
                    }
                    // The new state becomes the baseline for the next "EC" code.
                    previous_mods = mods_byte;
                    // Skips the modifier byte just used, so the for loop does not treat it as a
                    // key code.
                    i++;
                }
                else
                {
                    // The HID code is turned into a scan code through the hidtoscan table, indexed
                    // by the byte value. A result of 0 means no mapping, and the code adds
                    // nothing.
                    int sc = hidtoscan[HexToBin(hwcodes[i])];
                    if (sc > 0)
                    {
                        if (readable == null) readable = new StringBuilder();

                        // The scan code is mapped to a virtual key, which is then used to get a
                        // printable character or a key name.
                        PIKeyVirtualCodes pc = PISendInput.ScanCodeToVK(sc);
                        string str = string.Empty;
                        string b = KeyboardHelper.CodeToString((int)pc, sc);
                        // A single printable character is used as it is. Space, the control
                        // characters \r \b \f \n \t \v, and multi-character results fall back to
                        // the virtual key name.
                        if ((b != null) && ((((((b.Length == 1) && (b != " ")) && ((b != "\r") && (b != "\b"))) && (((b != "\f") && (b != "\n")) && (b != "\t"))) && (b != "\v"))))
                        {
                            str = b;
                        }
                        else
                        {
                            // Key names are renamed to the script's spelling, such as LControl to
                            // LCtrl and Right to CursorRight. Then the keypad keys are told apart
                            // by scan code.
                            str = pc.ToString();
                            if (pc.ToString().Length > 1)
                            {
                                if (str == "LControl") str = "LCtrl";
                                else if (str == "RControl") str = "RCtrl";
                                else if (str == "Right") str = "CursorRight";
                                else if (str == "Left") str = "CursorLeft";
                                else if (str == "Up") str = "CursorUp";
                                else if (str == "Down") str = "CursorDown";

                                // Enter with scan code 156 is the keypad Enter.
                                if (str == "Enter" && sc == 156) str = "NumPadEnter";

                                // In C#, a leading zero does not make a literal octal, so 071 is
                                // 71. Navigation keys with these scan codes become keypad names.
                                // The names depend on the host's NumLock state at the time of
                                // conversion: off gives NumPadHome and similar names.
                                if (str == "Home" && sc == 071 && !PIKeyboard.NumLock) str = "NumPadHome";
                                if (str == "End" && sc == 079 && !PIKeyboard.NumLock) str = "NumPadEnd";
                                if (str == "Insert" && sc == 082 && !PIKeyboard.NumLock) str = "NumPadInsert";
                                if (str == "Delete" && sc == 083 && !PIKeyboard.NumLock) str = "NumPadDelete";
                                if (str == "PageUp" && sc == 073 && !PIKeyboard.NumLock) str = "NumPadPageUp";
                                if (str == "PageDown" && sc == 081 && !PIKeyboard.NumLock) str = "NumPadPageDown";

                                // With NumLock on, the same scan codes give digit names, so scan
                                // code 71 (Home) becomes NumPad7.
                                if (str == "Home" && sc == 071 && PIKeyboard.NumLock) str = "NumPad7";
                                if (str == "End" && sc == 079 && PIKeyboard.NumLock) str = "NumPad1";
                                if (str == "Insert" && sc == 082 && PIKeyboard.NumLock) str = "NumPad0";
                                if (str == "Delete" && sc == 083 && PIKeyboard.NumLock) str = "NumPadDecimal";
                                if (str == "PageUp" && sc == 073 && PIKeyboard.NumLock) str = "NumPad9";
                                if (str == "PageDown" && sc == 081 && PIKeyboard.NumLock) str = "NumPad3";

                                if (str == "CursorRight" && sc == 077 && PIKeyboard.NumLock) str = "NumPad6";
                                if (str == "CursorLeft" && sc == 075 && PIKeyboard.NumLock) str = "NumPad4";
                                if (str == "CursorUp" && sc == 072 && PIKeyboard.NumLock) str = "NumPad8";
                                if (str == "CursorDown" && sc == 080 && PIKeyboard.NumLock) str = "NumPad2";

                                if (str == "CursorRight" && sc == 77 && !PIKeyboard.NumLock) str = "NumPadCursorRight";
                                if (str == "CursorLeft" && sc == 075 && !PIKeyboard.NumLock) str = "NumPadCursorLeft";
                                if (str == "CursorUp" && sc == 072 && !PIKeyboard.NumLock) str = "NumPadCursorUp";
                                if (str == "CursorDown" && sc == 080 && !PIKeyboard.NumLock) str = "NumPadCursorDown";
                                if (str == "Clear" && sc == 076 && PIKeyboard.NumLock) str = "NumPad5";
                            }
                        }
                        // Scan code 1 with the Escape virtual key always uses the virtual key
                        // name, whatever the character lookup returned.
                        if (sc == 1 && pc == PIKeyVirtualCodes.Escape) str = pc.ToString();

                        // Multi-character names are wrapped: modifier names in square brackets, so
                        // "LCtrl" becomes "[LCtrl]", and other names in angle brackets, so
                        // "CursorUp" becomes "<CursorUp>".
                        if (str.Length > 1)
                        {
                            if (str.Contains("Shift") || str.Contains("Alt") || str.Contains("Ctrl"))
                                str = '[' + str + ']';
                            else
                                str = '<' + str + '>';
                        }

                        // A plain code is a press. Its name goes into the readable text and
                        // "sc:1," into the call.
                        if (!is_extended)
                        {
                            readable.Append(str);
                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            // For scan code 30, HW.sendScanCode("") becomes
                            // HW.sendScanCode("30:1,").
                            writeable.Insert(writeable.Length - 2, sc + ":1,");
                        }
                        else
                        {
                            // The extended flag is used up here, so only this one code is treated
                            // as a release.
                            is_extended = false;
                            try
                            {
                                // The readable text gets the name only for a Release key state,
                                // and only when the text is empty or its last character differs
                                // from the name. A single-character key is then not written twice.
                                // Any exception here is ignored.
                                if (keyState == KeyState.Release)
                                    if ((!String.IsNullOrEmpty(readable.ToString())) && readable.ToString()[readable.Length - 1].ToString() != str || String.IsNullOrEmpty(readable.ToString()))
                                        readable.Append(str);
                            }
                            catch { }

                            if (writeable == null)
                            {
                                writeable = new StringBuilder();
                                writeable.Append("HW.sendScanCode(\"\")");
                            }
                            // Releases always add "sc:0," to the call, even when the readable text
                            // was left unchanged.
                            writeable.Insert(writeable.Length - 2, sc + ":0,");
                        }
                    }
                }
            }
            //add last in...
            AddtoMacros(ref readable, ref writeable, ref raw, forScript, ref lHWkeys);

            // An empty list comes back when no code produced text. Null is returned only for null
            // or empty input.
            return lHWkeys;
        }

        /// <summary>
        /// Stores one macro line under control ID, layer and key state. The dictionary levels are
        /// created when first needed, and a null or empty line changes nothing.
        /// </summary>
        private void PopulateHWMACROS_Scr(string HWMacroLine, int cid, string layer, KeyState keystate)
        {
            if (!String.IsNullOrEmpty(HWMacroLine))
            {
                // Only spaces are trimmed from both ends. Tabs and line breaks are kept.
                HWMacroLine = HWMacroLine.TrimEnd(' ');
                HWMacroLine = HWMacroLine.TrimStart(' ');
                // The outer dictionary is created on first use, so callers need not set it up
                // first.
                if (HWMACROS_Scr == null) HWMACROS_Scr = new SortedDictionary<int, SortedDictionary<string, SortedDictionary<KeyState, string>>>();
                if (HWMACROS_Scr.ContainsKey(cid) == false) HWMACROS_Scr.Add(cid, new SortedDictionary<string, SortedDictionary<KeyState, string>>());
                if (HWMACROS_Scr[cid].ContainsKey(layer) == false) HWMACROS_Scr[cid].Add(layer, new SortedDictionary<KeyState, string>());
                // Adds the line when the key state is new. The assignment below then also covers a
                // key state already present, so the latest line always wins.
                if (HWMACROS_Scr[cid][layer].ContainsKey(keystate) == false) HWMACROS_Scr[cid][layer].Add(keystate, HWMacroLine);
                // For a repeated cid, layer and key state, this replaces the earlier line.
                HWMACROS_Scr[cid][layer][keystate] = HWMacroLine;
            }
        }
    }
}
