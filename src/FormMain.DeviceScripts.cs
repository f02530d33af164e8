/*
 * Manages each device's script, which is kept as text in a file named Script_<PID>_<UID>.mw3. It
 * finds the script in the device folder or MyScripts, or creates one from a template, and writes
 * script files with optional backups. It looks up devices, buttons and analog controls in the
 * static XKdevices list by PID, UID, DevID or connection state. It reads and edits tagged lines in
 * the script text: the image rotation line, the "-m#m-" and "-m#-" multi-key tags and the
 * "-restricted-" tags. Each edit splits ScriptSource on "\r\n", changes the lines, joins them with
 * ScriptLinesToString, then calls _oFormScript.ScriptBuild and LoadMacros_SW so the rebuilt script
 * and its macros take effect.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.CSharp; // needed for compiler
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using ControlLib;
using PIEHid32Net;
using Interfaces;




namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler,PIEErrorHandler, Interfaces.MW3
    {
        #region Private Functions

        /// <summary>
        /// Clears one kind of cached macro library on every image entry, in both IM and IMFull, so
        /// that those entries no longer hold that library. The info argument picks the field: "sw"
        /// clears MacroLibSW, "hw_dev" clears MacroLibHW_dev and "hw_scr" clears MacroLibHW_scr.
        /// Any other string changes nothing.
        /// </summary>
        private void ResetMacrosInGraphics(string info)
        {
            // Runs over IM's entries and uses the same index into IMFull, so IMFull.ImageDataList
            // must have at least as many entries as IM's.
            for (int i = 0; i < IM.ImageDataList.Count(); i++)
            {
                if (info == "sw")
                {
                    IM.ImageDataList[i].MacroLibSW = null;
                    IMFull.ImageDataList[i].MacroLibSW = null;
                }
                else if (info == "hw_dev")
                {
                    IM.ImageDataList[i].MacroLibHW_dev = null;
                    IMFull.ImageDataList[i].MacroLibHW_dev = null;
                }
                else if (info == "hw_scr")
                {
                    IM.ImageDataList[i].MacroLibHW_scr = null;
                    IMFull.ImageDataList[i].MacroLibHW_scr = null;
                }
            }		
		}
        
        /// <summary>
        /// Builds one output report from a list of HID key codes and a modifier byte, then writes
        /// it to the PIE device at index devID.
        /// </summary>
        private void SendReflectorKBReport(int pid, int devID, List<string> HIDcodes, byte modifier)
        {
            // The buffer has the device's own write length. Bytes that the lookup does not set
            // stay zero.
            byte[] outData = new byte[PIEdevices[devID].WriteLength];//Variable for Output

            // Data to be transmitted
            SortedList<byte, byte> reportList;
            // Prepare the packet which will be transfered
            reportList = LookupOutputReport(pid, null, HIDcodes, modifier, OutputReport.SendKB);
            // LookupOutputReport returns pairs of byte offset and value. Each one is copied into
            // its offset, so a pair (2, 0x04) sets outData[2] = 0x04. An offset at or past
            // WriteLength would throw IndexOutOfRangeException.
            foreach (KeyValuePair<byte, byte> item in reportList)
            {
                outData[item.Key] = item.Value;
            }

            // The result of WriteData is stored in count and then left unread.
            int count = PIEdevices[devID].WriteData(outData);                       
        }	


        // Script Builder 
        public void DeviceScriptFinalize(IScript scriptInterface, string script, int PID, int UID, int devID)
        {
            // The device is looked up by PID, UID and DevID together. If no device matches,
            // GetXKDevice returns null and the next line throws NullReferenceException, so the
            // device must already be in XKdevices.
            XKDevice xkd = GetXKDevice(PID, UID, devID);
            xkd.ScriptInterface = scriptInterface;
            xkd.ScriptSource = script;
            // Initialize is called last, after the device already holds both the interface and its
            // source text.
            xkd.ScriptInterface.Initialize(this);            
        }
        

        /// <summary>
        /// Fills xkd.ScriptPath and xkd.ScriptSource, trying three sources in turn. First it looks
        /// for a Script_&lt;PID&gt;_&lt;UID&gt;.mw3 file in the device folder tree, then in the top
        /// level of MyScripts. If neither has one, it writes a new script into MyScripts from a
        /// template. Both later steps run only while xkd.ScriptPath is still null, so the caller
        /// must pass a device whose ScriptPath is unset.
        /// </summary>
        private void GetScript(XKDevice xkd)
        {           
            string devFolder = null;
            string myscriptsFolder = null;
            devFolder = xkd.DeviceFolderPath;
            myscriptsFolder = FormMain.PATH_MYSCRIPTS;

            // When the device folder is missing, the user is told and the search moves on to
            // MyScripts. The template step further down also needs this folder, so in that case no
            // new script is created.
            if (Directory.Exists(devFolder))
            {
                // Searches every subfolder of the device folder. The loop has no break, so when
                // several files match, the last one returned wins.
                string[] fList = Directory.GetFiles(devFolder, "*.mw3", SearchOption.AllDirectories);
                // first search in device folder
                foreach (string file in fList)
                {

                    // The two groups hold PID and UID. For example, "Script_1029_3.mw3" gives PID
                    // 1029 and UID 3. A name without this pattern is skipped.
                    Match match = Regex.Match(Path.GetFileName(file), @"Script_([0-9]+)_([0-9]+).mw3");
                    if (match.Success)
                    {
                        // Convert.ToInt16 throws OverflowException for a number above 32767 in the
                        // file name.
                        int PID = Convert.ToInt16(match.Groups[1].Value);
                        int UID = Convert.ToInt16(match.Groups[2].Value);
                        if (PID == xkd.PID && UID == xkd.UID)
                        {
                            xkd.ScriptPath = Path.Combine(myscriptsFolder, file);  // did this way (01-19-2014)

                            // The source is read from the device folder path, not from the path
                            // stored in ScriptPath.
                            xkd.ScriptSource = GetScriptSource(Path.Combine(devFolder, file));
                        }
                    }
                  }
            }
            else
            {
                string text = "Device Folder is missing. Please re-install the application!";
                string res = MyMessageBox.ShowBox(text, FormMain.APPNAME, "", "OK", "", "");
            }


            // This step runs only when the device folder gave no match.
            if (xkd.ScriptPath == null)
            {
                // second check myscripts
                if (Directory.Exists(myscriptsFolder))
                {
                    // Only the top level of MyScripts is searched here, unlike the recursive
                    // search of the device folder.
                    string[] fList = Directory.GetFiles(myscriptsFolder, "*.mw3", SearchOption.TopDirectoryOnly);
                    foreach (string file in fList)
                    {

                        Match match = Regex.Match(Path.GetFileName(file), @"Script_([0-9]+)_([0-9]+).mw3");
                        if (match.Success)
                        {
                            int PID = Convert.ToInt16(match.Groups[1].Value);
                            int UID = Convert.ToInt16(match.Groups[2].Value);
                            if (PID == xkd.PID && UID == xkd.UID)
                            {

                                // Here both the stored path and the read source point into
                                // MyScripts.
                                xkd.ScriptPath = Path.Combine(myscriptsFolder, file);
                                xkd.ScriptSource = GetScriptSource(Path.Combine(myscriptsFolder, file));
                            }
                        }
                    }
                }
            }

            // No script was found anywhere, so a new one is created under the standard name in
            // MyScripts.
            if (xkd.ScriptPath == null)
            {
                // For PID 1029 and UID 3 this gives "Script_1029_3.mw3".
                string fileDesp = "Script_" + xkd.PID.ToString() + "_" + xkd.UID.ToString() + ".mw3";
                // get assembly
                Assembly assembly = Assembly.GetExecutingAssembly();

                if (Directory.Exists(devFolder))
                {
                    // next get from device folder
                    int selectedIndex = -1;
                    List<string> tempList = new List<string>();
                    // Lists every template file in the device folder tree. selectedIndex always
                    // indexes into this full array, not into tempList.
                    string[] fList = Directory.GetFiles(devFolder, "*_template.mw3", SearchOption.AllDirectories);

                    foreach (string file in fList)
                    {
                        // Keeps the templates whose file name contains "<PID>_template.mw3". The
                        // match is not anchored, so for PID 1029 the names "X_1029_template.mw3"
                        // and "11029_template.mw3" both pass.
                        Match match = Regex.Match(Path.GetFileName(file), xkd.PID.ToString() + "_" + "template.mw3");
                        if (match.Success)
                        {
                            tempList.Add(file);
                        }
                    }

                    // With several candidates the user picks one. With exactly one, its position
                    // in fList is used. With none, selectedIndex stays -1 and the embedded
                    // template is used.
                    if (tempList.Count() > 1)
                    {
                        MultiDeviceSelecter mds = new MultiDeviceSelecter();

                        // Every template in the folder is passed to the selector, not only the
                        // filtered ones, and the index it returns is used into fList.
                        selectedIndex = mds.ShowMe(this, xkd.PID, new List<string>(fList), 2);
                    }
                    else if (tempList.Count() == 1)
                        selectedIndex = Array.IndexOf(fList, tempList[0]);

                    // A device template is filled with the last argument true. The embedded
                    // resource further down is filled with false.
                    if (selectedIndex > -1)
                    {
                        // Templates are read as UTF-16 (Encoding.Unicode), and the new script is
                        // written in the same encoding.
                        using (StreamReader sr = new StreamReader(fList[selectedIndex], Encoding.Unicode))
                        {
                            ScriptFileWrite(Path.Combine(myscriptsFolder, fileDesp), false, Encoding.Unicode, FillScripTemplate(sr, xkd, true), false);
                            sr.Close();
                        }
                    }
                    else if (selectedIndex == -1)
                    {
                        // Falls back to the template embedded in the executing assembly.
                        // GetManifestResourceStream returns null if that resource name is not
                        // present.
                        System.IO.Stream stream = assembly.GetManifestResourceStream("MW3.ScripTemplate.mw3");
                        using (StreamReader sr = new StreamReader(stream, Encoding.Unicode))
                        {
                            ScriptFileWrite(Path.Combine(myscriptsFolder, fileDesp), false, Encoding.Unicode, FillScripTemplate(sr, xkd, false), false);
                            sr.Close();
                        }
                    }

                    // The new file is read back from disk, so ScriptSource holds exactly what
                    // ScriptFileWrite wrote.
                    xkd.ScriptPath = Path.Combine(myscriptsFolder, fileDesp);
                    xkd.ScriptSource = GetScriptSource(Path.Combine(myscriptsFolder, fileDesp));
                }
            }
        }



        /// <summary>
        /// Writes content to path. It creates the MyScripts and backup folders first if they are
        /// missing. When createBackup is true, it also writes two copies of the same content.
        /// </summary>
        public void ScriptFileWrite(string path, bool append, Encoding encoding, string content, bool createBackup)
        {
            // run check to create new script folder
            if (!Directory.Exists(PATH_MYSCRIPTS))
                Directory.CreateDirectory(PATH_MYSCRIPTS);

            // run check to create backup folder
            if (!Directory.Exists(PATH_BACKUP))
                Directory.CreateDirectory(PATH_BACKUP);

            // now writing to script path in script folder
            using (StreamWriter newTask = new StreamWriter(path, append, encoding))
            {
                // append decides whether content is added to an existing file or replaces it. The
                // same append mode applies to both backup files.
                newTask.Write(content);
                newTask.Close();
            }

            // create backup script
            if (createBackup)
            {
                // Drops the last four characters, which are expected to be ".mw3", and adds
                // "_backup.mw3". For example, "C:\MyScripts\Script_1029_3.mw3" becomes
                // "C:\MyScripts\Script_1029_3_backup.mw3". A path shorter than four characters
                // makes Substring throw.
                string backupPath = path.Substring(0, path.Length - 4) + "_backup.mw3";
                // The second copy keeps the original file name but is placed in PATH_BACKUP. This
                // is why that folder is created at the start.
                string backupPath2 = Path.Combine(PATH_BACKUP, Path.GetFileName(path));

                using (StreamWriter newTask = new StreamWriter(backupPath, append, encoding))
                {
                    newTask.Write(content);
                    newTask.Close();
                }

                // also create backup script file in backup folder
                using (StreamWriter newTask = new StreamWriter(backupPath2, append, encoding))
                {
                    newTask.Write(content);
                    newTask.Close();
                }
            }

        }
        /// <summary>
        /// Writes each string in content as its own line, with a line break after each, including
        /// the last. Unlike ScriptFileWrite, it does not create any folders, and it writes only the
        /// "_backup.mw3" copy next to the file.
        /// </summary>
        public void ScriptFileWriteLine(string path, bool append, System.Text.Encoding encoding, List<string> content, bool createBackup)
        {
            using (StreamWriter newTask = new StreamWriter(path, append, encoding))
            {
                foreach(string contentLine in content)
                {
                    newTask.WriteLine(contentLine);
                }
               
                newTask.Close();
            }

            // create backup script
            if (createBackup)
            {
                // This uses the same naming rule as ScriptFileWrite: the last four characters are
                // replaced by "_backup.mw3".
                string backupPath = path.Substring(0, path.Length - 4) + "_backup.mw3";


                using (StreamWriter newTask = new StreamWriter(backupPath, append, encoding))
                {
                    foreach (string contentLine in content)
                    {
                        newTask.WriteLine(contentLine);
                    }
                    newTask.Close();
                }
            }

        }

        // the selected UID is validated first against the script files in "MyScripts"
        private bool CheckUID_ScriptLevel(XKDevice xkd, int CheckedUID)
        {
            //---------------------------------------
            string myscriptsFolder = null;
            // Returns true when MyScripts or any of its subfolders holds a script named for this
            // device's PID together with CheckedUID. It returns false when either the device
            // folder or MyScripts is missing.
            myscriptsFolder = FormMain.PATH_MYSCRIPTS;
            
            // now searching from MyScripts folder
            if (Directory.Exists(xkd.DeviceFolderPath) && Directory.Exists(myscriptsFolder))
            {
                // Any file whose name carries the same PID and UID counts as a conflict, wherever
                // it sits under MyScripts.
                string[] fList = Directory.GetFiles(myscriptsFolder, "*.mw3", SearchOption.AllDirectories);

                foreach (string file in fList)
                {

                    Match match = Regex.Match(Path.GetFileName(file), @"Script_([0-9]+)_([0-9]+).mw3");
                    if (match.Success)
                    {
                        int PID = Convert.ToInt16(match.Groups[1].Value);
                        int UID = Convert.ToInt16(match.Groups[2].Value);
                        if (PID == xkd.PID && UID == CheckedUID)
                        {
                            // found existing script with checked UID
                            return true;
                        }
                    }
                }

            }

            return false;
        }

        // non-software mode
        private bool CheckUID_DeviceLevel(XKDevice xkd, int CheckedUID, ref XKDevice conflictingDev)
        {
            // Reports whether another connected device with the same PID already uses CheckedUID.
            // When one does, it is passed back through conflictingDev.
            if (XKdevices != null && XKdevices.Count() > 0)
            {
                // check for online devices
                foreach (XKDevice innerXKD in XKdevices)
                {
                    // The device itself is skipped by reference. Devices with DevID below zero
                    // count as not connected and are ignored.
                    if (innerXKD != xkd && innerXKD.DevID >= 0 && xkd.PID == innerXKD.PID && CheckedUID == innerXKD.UID)
                    {
                        conflictingDev = innerXKD;
                        return true;
                    }
                }
            }

            return false;
        }



        /// <summary>
        /// Returns the first device that matches all three of PID, UID and DevID. It returns null
        /// when the list is null, empty or has no match.
        /// </summary>
        public static XKDevice GetXKDevice(int DevPID, int DevUID, int DevID)
        {
            if (XKdevices == null || XKdevices.Count() == 0)
                return null;
            foreach (XKDevice xkd in XKdevices)
            {
                if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID == DevID)
                    return xkd;
            }
            return null;
        }

        /// <summary>
        /// Matches on DevID alone and returns the first hit. A DevID of -1 returns the first device
        /// that is not connected.
        /// </summary>
        public static XKDevice GetXKDevice(int DevID)
        {
            if (XKdevices == null || XKdevices.Count() == 0)
                return null;
            foreach (XKDevice xkd in XKdevices)
            {
                if (xkd.DevID == DevID)
                    return xkd;
            }
            return null;
        }

        /// <summary>
        /// Like the PID and UID lookup, but it filters on the device's Online flag instead of
        /// DevID.
        /// </summary>
        public static XKDevice GetXKDevice2(int DevPID, int DevUID, bool online)
        {
            if (XKdevices == null || XKdevices.Count() == 0)
                return null;
            foreach (XKDevice xkd in XKdevices)
            {
                if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.Online == online)
                    return xkd;
            }
            return null;
        }

		// connected : true - (DevID >=0)
		//	         : false - (DevID == -1)
		public static XKDevice GetXKDevice(int DevPID, int DevUID, bool connected)
		{
			// The connected flag picks the DevID rule: DevID >= 0 when true, DevID == -1 when
			// false.
			if (connected == true)
			{
				foreach (XKDevice xkd in XKdevices)
				{
					if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID >= 0)
						return xkd;
				}
			}
			else
			{
				foreach (XKDevice xkd in XKdevices)
				{
					if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID == -1)
						return xkd;
				}
			}
			return null;

		}

        /// <summary>
        /// Returns the first button with this CID on the first device that has this PID and UID and
        /// owns such a button. DevID is not checked, so the device can be connected or not.
        /// </summary>
        public static XKButton GetXKButtonByCID(int DevPID, int DevUID, ushort ButtonCID)
        {
            foreach (XKDevice xkd in XKdevices)
            {
                if (xkd.PID == DevPID && xkd.UID == DevUID)
                {
                    foreach (XKButton xkb in xkd.XKControl.XKbutton)
                    {
                        if (xkb.CID == ButtonCID)
                            return xkb;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the largest ScanCode among the buttons that can be programmed in hardware mode.
        /// For scan codes 3, 7 and 5 it returns 7. It returns 0 when no such button has a positive
        /// scan code.
        /// </summary>
        public static int GetScanCodeOfLastHWProgButton(XKDevice xkd)
        {
            int scanCode = 0;
            foreach (XKButton xkb in xkd.XKControl.XKbutton)
            {
                if (xkb.HWModeProgrammable && xkb.ScanCode > scanCode)
                    scanCode = xkb.ScanCode;
            }            
            return scanCode;
        }

        /// <summary>
        /// Counts the buttons that have HWModeProgrammable set.
        /// </summary>
        public static int CountHWButtons(XKDevice xkd)
        {
            int count = 0;
            foreach (XKButton xkb in xkd.XKControl.XKbutton)
            {
                if (xkb.HWModeProgrammable) 
                    count++;
            }  
            return count;
        }

        /// <summary>
        /// Like the PID and UID lookup, but the device must also have the given DevID.
        /// </summary>
        public static XKButton GetXKButtonByCID(int DevPID, int DevUID, int DevID, ushort ButtonCID)
        {
            foreach (XKDevice xkd in XKdevices)
            {
                if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID == DevID)
                {
                    foreach (XKButton xkb in xkd.XKControl.XKbutton)
                    {
                        if (xkb.CID == ButtonCID)
                            return xkb;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Searches only the given device's buttons and returns the first one with this CID, or
        /// null if there is none.
        /// </summary>
        public static XKButton GetXKButtonByCID(XKDevice xkd, ushort ButtonCID)
        {
            foreach (XKButton xkb in xkd.XKControl.XKbutton)
            {
                if (xkb.CID == ButtonCID)
                    return xkb;
            }            
            return null;
        }

        /// <summary>
        /// Returns the first button of the device with this scan code, or null if there is none.
        /// </summary>
        public static XKButton GetXKButtonByScanCode(XKDevice xkd, int scan)
        {
            foreach (XKButton xkb in xkd.XKControl.XKbutton)
            {
                if (xkb.ScanCode == scan)
                    return xkb;
            }
            return null;
        }

        // connected : true - (DevID >=0)
        //           : false - (DevID == -1)
        public static XKButton GetXKButtonByCID(int DevPID, int DevUID, bool connected, ushort ButtonCID)
        {
            // Same connected rule as the device lookup: DevID >= 0 when true and -1 when false.
            // Within the matching devices it returns the first button with the CID.
            if (connected == true)
            {
                foreach (XKDevice xkd in XKdevices)
                {
                    if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID >= 0)
                    {
                        foreach (XKButton xkb in xkd.XKControl.XKbutton)
                        {
                            if (xkb.CID == ButtonCID)
                                return xkb;
                        }
                    }
                }
            }
            else
            {
                foreach (XKDevice xkd in XKdevices)
                {
                    if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID == -1)
                    {
                        foreach (XKButton xkb in xkd.XKControl.XKbutton)
                        {
                            if (xkb.CID == ButtonCID)
                                return xkb;
                        }
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Button names are compared with ordinal, case-sensitive string equality. The first match
        /// on any device with this PID and UID is returned.
        /// </summary>
        public static XKButton GetXKButtonByName(int DevPID, int DevUID, string ButtonName)
        {
            foreach (XKDevice xkd in XKdevices)
            {
                if (xkd.PID == DevPID && xkd.UID == DevUID)
                {
                    foreach (XKButton xkb in xkd.XKControl.XKbutton)
                    {
                        if (xkb.Name == ButtonName)
                            return xkb;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first button of the device with exactly this name, or null if there is none.
        /// </summary>
        public static XKButton GetXKButtonByName(XKDevice xkd, string ButtonName)
        {
            foreach (XKButton xkb in xkd.XKControl.XKbutton)
            {
                if (xkb.Name == ButtonName)
                    return xkb;
            }
            return null;
        }

        // connected : true - (DevID >=0)
        //           : false - (DevID == -1)
        public static XKButton GetXKButtonByName(int DevPID, int DevUID, bool connected, string ButtonName)
        {
            // The connected flag picks devices with DevID >= 0 or DevID == -1, then the search
            // goes by button name.
            if (connected == true)
            {
                foreach (XKDevice xkd in XKdevices)
                {
                    if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID >= 0)
                    {
                        foreach (XKButton xkb in xkd.XKControl.XKbutton)
                        {
                            if (xkb.Name == ButtonName)
                                return xkb;
                        }
                    }
                }
            }
            else
            {
                foreach (XKDevice xkd in XKdevices)
                {
                    if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID == -1)
                    {
                        foreach (XKButton xkb in xkd.XKControl.XKbutton)
                        {
                            if (xkb.Name == ButtonName)
                                return xkb;
                        }
                    }
                }
            }
            return null;

        }

        // connected : true - (DevID >=0)
        //           : false - (DevID == -1)
        public static XKAnalog GetXKAnalogByCID(int DevPID, int DevUID, bool connected, ushort AnalogCID)
        {

            // This is the analog-control version of the connected CID lookup. It searches XKanalog
            // instead of XKbutton.
            if (connected == true)
            {
                foreach (XKDevice xkd in XKdevices)
                {
                    if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID >= 0)
                    {
                        foreach (XKAnalog xka in xkd.XKControl.XKanalog)
                        {
                            if (xka.CID == AnalogCID)
                                return xka;
                        }
                    }
                }
            }
            else
            {
                foreach (XKDevice xkd in XKdevices)
                {
                    if (xkd.PID == DevPID && xkd.UID == DevUID && xkd.DevID == -1)
                    {
                        foreach (XKAnalog xka in xkd.XKControl.XKanalog)
                        {
                            if (xka.CID == AnalogCID)
                                return xka;
                        }
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Returns the first analog control of the device with this CID, or null if there is none.
        /// </summary>
        public static XKAnalog GetXKAnalogByCID(XKDevice xkd, ushort AnalogCID)
        {
          
                    foreach (XKAnalog xka in xkd.XKControl.XKanalog)
                    {
                        if (xka.CID == AnalogCID)
                            return xka;
                    }
                
            return null;

        }


        // Get script rotation For ver. 1.0.0.2
        private void GetScriptRotation(ref XKDevice xkd)
        {
            // Reads the rotation from the script's tagged header block into xkd.RotationDegree. If
            // the block or the rotation line is missing, or the value is not numeric, the current
            // value is kept.
            List<string> scriptLines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            int evalStart = -1;
            int evalEnd = -1;


            // The block is bounded by comment lines (starting with ') that contain MWTAG1 and
            // MWTAG1_. The loop does not break, so the last line matching each tag sets that
            // bound.
            for (int i = 0; i < scriptLines.Count(); i++)
            {
                if (scriptLines[i].StartsWith("'") && scriptLines[i].Contains(MWTAG1))
                    evalStart = i;



                if (scriptLines[i].StartsWith("'") && scriptLines[i].Contains(MWTAG1_))
                    evalEnd = i;
            }




            // read rotation number, Addition for Exceed Device(1.0.0.2)
            if (evalStart >= 0 && evalEnd >= 0)
            {
                // The range includes both bounds. If the end line comes before the start line, the
                // loop does not run.
                for (int i = evalStart; i <= evalEnd; i++)
                {



                    if (scriptLines[i].StartsWith("'") && scriptLines[i].Contains("Image Rotation:"))
                    {
                        // 15 is the length of "Image Rotation:", so the substring starts just
                        // after the label. For "' Image Rotation: 90" the trimmed value is "90",
                        // and RotationDegree becomes 90.
                        int TagIndex = scriptLines[i].IndexOf("Image Rotation:") + 15;
                        string DegreeString = "";


                        DegreeString = scriptLines[i].Substring(TagIndex);
                        DegreeString = TrimLeadingWhiteSpaces(DegreeString);
                        DegreeString = TrimTrailingWhiteSpaces(DegreeString);

                        // IsNumber guards the conversion, so a text value leaves RotationDegree
                        // unchanged.
                        if (IsNumber(DegreeString))
                            xkd.RotationDegree = Convert.ToInt16(DegreeString);
                    }
                }
            }
        }


        // Update script rotation For ver. 1.0.0.2
        private void UpdateScriptRotation(int rotationDegree, XKDevice xkd)
        {
            // Rewrites the rotation line in the tagged header block to the new degree, then
            // rebuilds the script and reloads its software macros. If the block has no rotation
            // line, nothing is added and nothing is rebuilt.
            List<string> scriptLines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            int evalStart = -1;
            int evalEnd = -1;


            for (int i = 0; i < scriptLines.Count(); i++)
            {
                if (scriptLines[i].StartsWith("'") && scriptLines[i].Contains(MWTAG1))
                    evalStart = i;







                if (scriptLines[i].StartsWith("'") && scriptLines[i].Contains(MWTAG1_))
                    evalEnd = i;
            }

            // update script with new rotation number, Addition for Reflector(1.0.0.2)
            if (evalStart >= 0 && evalEnd >= 0)
            {
                // The line is found inside the block between the MWTAG1 and MWTAG1_ comment lines,
                // using the same bounds as GetScriptRotation.
                for (int i = evalStart; i <= evalEnd; i++)
                {

                    if (scriptLines[i].StartsWith("'") && scriptLines[i].Contains("Image Rotation:"))
                    {
                        // The whole line is replaced with the standard label, so any other text on
                        // it is dropped. For 180 the line becomes "' Image Rotation: 180".
                        scriptLines[i] = "' Image Rotation: " + rotationDegree;
                        string scriptFileContent = "";
                        ScriptLinesToString(scriptLines, ref scriptFileContent);
                        // The rebuild runs inside the loop, once for each rotation line found in
                        // the block.
                        _oFormScript.ScriptBuild(xkd.PID, xkd.UID, xkd.DevID, scriptFileContent);
                        LoadMacros_SW(xkd);
                    }
                }
            }
        }
                          
        /// <summary>
        /// Removes the multi-key groups whose master is among the given keys. It then clears the
        /// MultiKey value on every listed button and rebuilds the script. Each CID must have a
        /// "Case &lt;CID&gt;" line and a button on xkd. Otherwise FindIndex returns -1 and the list
        /// indexer throws.
        /// </summary>
        public void RemoveMultiKey(XKDevice xkd, int[] MultiKeyCIDS)
        {
            List<string> scriptLines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            string scriptFileContent = "";
            foreach (int CID in MultiKeyCIDS)
            {
                int index = scriptLines.FindIndex(0, new stringMatcher("Case " + CID).Match);
                string scriptLine = scriptLines[index];
                // Only a master tag "-m#m-" on a listed key changes the script. It and every
                // "-m#-" slave tag of the same group are stripped.
                if (Regex.IsMatch(scriptLine, @"-m[0-9]+m-"))
                {
                    // Removing previously assigned multi-key tag                   
                    Match match = Regex.Match(scriptLine, @"-m[0-9]+m-");
                    scriptLines[index] = scriptLines[index].Remove(match.Index, match.Length);                   
                    // Trimming trailing spaces                  
                    scriptLines[index] = scriptLines[index].TrimEnd(' ');
                    // Removing previous multi-key tag in commented master key line
                    int oldMultiKeyNum = Convert.ToInt16(match.Value.Substring(match.Value.IndexOf("m") + 1, match.Value.LastIndexOf("m") - match.Value.IndexOf("m") - 1));
                    // Gets the group number from the master tag. For "-m12m-", the first "m" is at
                    // index 1 and the last at index 4, so Substring(2, 2) gives "12". Then every
                    // line that carries "-m12-" is cut from that tag to the end of the line.
                    for (int i = 0; i < scriptLines.Count(); i++)
                    {
                        if (scriptLines[i].Contains("-m" + oldMultiKeyNum + "-"))
                        {
                            // remove tag "-mm-"
                            int tagIndex = scriptLines[i].IndexOf("-m" + oldMultiKeyNum + "-");
                            // Remove with a single argument drops everything from the tag onward,
                            // so any text after a slave tag is lost as well.
                            scriptLines[i] = scriptLines[i].Remove(tagIndex);
                            // trim unnecessary trailing space
                            scriptLines[i] = scriptLines[i].TrimEnd(' ');
                        }
                    }
                }
            }
            // Removing multi-key tags from XKButtons
            foreach (int CID in MultiKeyCIDS)
            {
                // This runs for every listed CID, so a listed slave key also ends up with an empty
                // MultiKey.
                MW3.FormMain.GetXKButtonByCID(xkd, (ushort)CID).MultiKey = "";
            }             
            // The lines are joined again, rebuilt through the script form, and the software macros
            // are reloaded so the change takes effect.
            ScriptLinesToString(scriptLines, ref scriptFileContent);
            _oFormScript.ScriptBuild(xkd.PID, xkd.UID, xkd.DevID, scriptFileContent);
            LoadMacros_SW(xkd);            
        }

        /// <summary>
        /// Does what RemoveMultiKey does, for every button on the device. Every group that has a
        /// master loses its master tag and all its slave tags, and every button's MultiKey is
        /// cleared.
        /// </summary>
        public void RemoveAllMultiKeys(XKDevice xkd)
        { 
            // Removing multi-key tags from script text and then rebuilding it
            List<string> scriptLines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            string scriptFileContent = "";
            List<int> CIDlist = new List<int>(); // helps delete multi-key tags from master cases
            // List of Standard keys for the device          
            foreach (XKButton xkb in xkd.XKControl.XKbutton)
            {
                CIDlist.Add(xkb.CID);
            }            
            foreach (int CID in CIDlist)
            {
                // Every button CID needs a "Case <CID>" line in the script. If one is missing,
                // FindIndex returns -1 and the next line throws.
                int index = scriptLines.FindIndex(0, new stringMatcher("Case " + CID).Match);
                string scriptLine = scriptLines[index];                
                if (Regex.IsMatch(scriptLine, @"-m[0-9]+m-"))
                {
                    // Removing previously assigned multi-key tag                   
                    Match match = Regex.Match(scriptLine, @"-m[0-9]+m-");
                    scriptLines[index] = scriptLines[index].Remove(match.Index, match.Length);                   
                    // Trimming trailing spaces                  
                    scriptLines[index] = scriptLines[index].TrimEnd(' ');
                    
                    // Removing previous multi-key tag in commented master key line
                    int oldMultiKeyNum = Convert.ToInt16(match.Value.Substring(match.Value.IndexOf("m") + 1, match.Value.LastIndexOf("m") - match.Value.IndexOf("m") - 1));
                    for (int i = 0; i < scriptLines.Count(); i++)
                    {
                        if (scriptLines[i].Contains("-m" + oldMultiKeyNum + "-"))
                        {
                            // remove tag "-mm-"
                            int tagIndex = scriptLines[i].IndexOf("-m" + oldMultiKeyNum + "-");
                            scriptLines[i] = scriptLines[i].Remove(tagIndex);
                            // trim unnecessary trailing space
                            scriptLines[i] = scriptLines[i].TrimEnd(' ');
                        }
                    }
                }
            }
            // Removing multi-key tags from XKButtons
            foreach (int CID in CIDlist)
            {
               // A button whose line had no tag has its MultiKey cleared as well.
               MW3.FormMain.GetXKButtonByCID(xkd, (ushort)CID).MultiKey = "";
            }            
            // The device is rebuilt and its macros reloaded once, after all the lines are edited.
            ScriptLinesToString(scriptLines, ref scriptFileContent);
            _oFormScript.ScriptBuild(xkd.PID, xkd.UID, xkd.DevID, scriptFileContent);
            LoadMacros_SW(xkd);             
        }

        // Restricted CIDs. Being used by the script "-restricted-" tag
        private void InitializeRestrictedKeys(XKDevice xkd)
        {
            // Sets the Restricted flag on each button so it matches the script: true when its Case
            // line carries "-restricted-", false for all other buttons.
            List<string> scriptLines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            List<XKButton> restrictedXKB = new List<XKButton>();
            foreach (string scriptLine in scriptLines)
            {
                if (Regex.IsMatch(scriptLine, @"-restricted-"))
                {
                    // A tagged line without "Case " is skipped.
                    int iCase = scriptLine.IndexOf("Case ");
                    if (iCase < 0)
                        continue;
                    // The CID is read as exactly the four characters after "Case ". For example,
                    // "Case 1005: ' -restricted-" gives 1005, so CIDs are expected to be four
                    // digits.
                    string sCID = scriptLine.Substring(iCase+5, 4);
                    int CID = Convert.ToInt16(sCID);
                    XKButton xkb = GetXKButtonByCID(xkd, (ushort)CID);
                    if (xkb != null)
                    {
                        restrictedXKB.Add(xkb);
                        xkb.Restricted = true;                    
                    }
                }
            }
            // check them all again and toggle to unrestricted
            foreach (XKButton xkbKey in xkd.XKControl.XKbutton)
            {
                // This second pass clears the flag on every button not found in the first pass.
                // Without it, a tag that has been removed would leave the old flag set.
                bool restrict = false;
                foreach (XKButton xkbRKey in restrictedXKB)
                {
                    if (xkbKey == xkbRKey)
                    {
                        restrict = true;
                        break;
                    }
                }
                if (!restrict)
                    xkbKey.Restricted = false;  
            }                
        }
        /// <summary>
        /// Copies each Case line's multi-key tag into its button's MultiKey. Buttons whose lines
        /// have no tag keep their current value. As in InitializeRestrictedKeys, the CID is the
        /// four characters after "Case ", and a tagged CID with no button throws
        /// NullReferenceException.
        /// </summary>
        private void InitializeMultiKeys(XKDevice xkd)
        {
            List<string> scriptLines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            Match match;
            // Case for master key
            foreach (string scriptLine in scriptLines)
            {
                // A master tag such as "-m3m-" sets MultiKey to "-m3m-". It does not match the
                // slave pattern below, because an "m" follows its digits.
                if (Regex.IsMatch(scriptLine, @"-m[0-9]+m-"))
                {
                    match = Regex.Match(scriptLine, @"-m[0-9]+m-");
                    string multiKey = scriptLine.Substring(match.Index, match.Length);
                    int CID = Convert.ToInt16(scriptLine.Substring(scriptLine.IndexOf("Case ") + 5, 4));
                    XKButton xkb = GetXKButtonByCID(xkd, (ushort)CID);
                    xkb.MultiKey = multiKey;
                }
                // A slave tag such as "-m3-" sets MultiKey to "-m3-". If one line carries both
                // kinds of tag, the slave tag is written last and wins.
                if (Regex.IsMatch(scriptLine, @"-m[0-9]+-"))
                {
                    match = Regex.Match(scriptLine, @"-m[0-9]+-");
                    string multiKey = scriptLine.Substring(match.Index, match.Length);
                    int CID = Convert.ToInt16(scriptLine.Substring(scriptLine.IndexOf("Case ")+5, 4));
                    XKButton xkb = GetXKButtonByCID(xkd, (ushort)CID);
                    xkb.MultiKey = multiKey;
                }                
            }
        }

        // Addition for new context menu option (may 16, 2013)
        public void AddMultiKey(XKDevice xkd, int[] MultiKeyCIDS, int MasterKeyCID)
        {
            // --- Official Multi-Key Tag: "-m#-" represents multi-key tags for normal keys. "-m#m-" is the tag for master key.
            // --- Multi-key tag is added at end of the case line
            // --- Always remove previously assigned tag before adding a new tag

            // Steps - (1) Remove any multikey assigned to the selected keys.
            //       - (2) Create master key with a new unique tag "-m#m-"
            //       - (3) All slave keys assigned with multi-key tag "-m#-"
            List<string> scriptLines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            // cntr will hold the new group number, one above the highest master number that
            // already exists.
            int cntr = 0;
            string scriptFileContent = "";
            // remove each CID multi-key tag if any - note: master key is also removed in the process.
            foreach (int CID in MultiKeyCIDS)
            {
                // Step 1: if a selected key is the master of a group, that group's master tag and
                // all its slave tags are removed. A selected slave's own "-m#-" tag is removed, so
                // the key leaves its old group.
                int i = scriptLines.FindIndex(0, new stringMatcher("Case " + CID).Match);
                string scriptLine = scriptLines[i];


                // This is a master: the master tag is removed from the key's own line, and each
                // line of its old group is cut from its "-m#-" tag to the end of the line.
                if (Regex.IsMatch(scriptLine, @"-m[0-9]+m-"))
                {
                    // Removing previously assigned multi-key tag 
                    Match match = Regex.Match(scriptLine, @"-m[0-9]+m-");

                    scriptLines[i] = scriptLines[i].Remove(match.Index, match.Length);
                    // Trimming trailing spaces                                        

                    scriptLines[i] = scriptLines[i].TrimEnd(' ');
                    // Clearing previously assigned multi-key - not necessary since all will be wiped out and re-assigned
                    MW3.FormMain.GetXKButtonByCID(xkd, (ushort)CID).MultiKey = "";

                    // Removing previous multi-key tag in commented master key line
                    int oldMultiKeyNum = Convert.ToInt16(match.Value.Substring(match.Value.IndexOf("m") + 1, match.Value.LastIndexOf("m") - match.Value.IndexOf("m") - 1));

                    // Scans every line, so slave keys that are not in the new selection also leave
                    // the old group.
                    for (int j = 0; j < scriptLines.Count(); j++)
                    {
                        if (scriptLines[j].Contains("-m" + oldMultiKeyNum + "-"))
                        {
                            // remove tag "-mm-"
                            int tagIndex = scriptLines[j].IndexOf("-m" + oldMultiKeyNum + "-");
                            scriptLines[j] = scriptLines[j].Remove(tagIndex);
                            // trim unnecessary trailing space
                            scriptLines[j] = scriptLines[j].TrimEnd(' ');
                        }
                    }
                }
                else if (Regex.IsMatch(scriptLine, @"-m[0-9]+-"))
                {
                    // A slave-only line has just its own tag removed. The rest of that line is
                    // kept, and then trailing spaces are trimmed.
                    Match match = Regex.Match(scriptLine, @"-m[0-9]+-");
                    scriptLines[i] = scriptLines[i].Remove(match.Index, match.Length).TrimEnd(' ');
                }
            }
           
            // Removing multi-key tags from XKButtons
            foreach (int CID in MultiKeyCIDS)
            {
                MW3.FormMain.GetXKButtonByCID(xkd, (ushort)CID).MultiKey = "";
            }

            // find highest multi-key tag number in the script so far - used for creating a new multi-key tag and not repeating existing ones			
            if (Regex.IsMatch(xkd.ScriptSource, @"-m[0-9]+m-"))
            {
                // The numbers are read from the unedited xkd.ScriptSource, so groups removed in
                // step 1 still count. With masters "-m1m-" and "-m4m-", cntr becomes 4 and the new
                // group is 5.
                foreach (Match match in Regex.Matches(xkd.ScriptSource, @"-m[0-9]+m-"))
                {
                    int count = Convert.ToInt16(match.Value.Substring(match.Value.IndexOf("m") + 1, match.Value.LastIndexOf("m") - match.Value.IndexOf("m") - 1));
                    if (count > cntr)
                        cntr = count;
                }
            }
            // Starts at 1 when the script has no master tag.
            cntr++;

            // add multi-key tag to script, default to tagging the lowest CID as master	
            int masterIndex = 0, k = 0;
            // The caller's master is used only if it is positive and in the selection. Otherwise
            // the lowest CID is the master. For the keys {1005, 1002, 1010} with MasterKeyCID 0,
            // the master is 1002. An empty selection makes Min throw InvalidOperationException.
            if (MasterKeyCID > 0 && Array.IndexOf<int>(MultiKeyCIDS, MasterKeyCID) >= 0)
            {
                k = MasterKeyCID;
                masterIndex = scriptLines.FindIndex(0, new stringMatcher("Case " + k).Match);
            }
            else
            {
                k = MultiKeyCIDS.Min();
                masterIndex = scriptLines.FindIndex(0, new stringMatcher("Case " + k).Match);
            }

            // The tag goes at the end of the master's Case line after one space, giving for
            // example "Case 1002: -m5m-".
            scriptLines[masterIndex] = scriptLines[masterIndex] + " -m" + cntr + "m-";

            // Every other selected key gets " -m<n>-" added to its line and to its button's
            // MultiKey. The master's button gets "-m<n>m-".
            foreach (int CID in MultiKeyCIDS)
            {
                if (CID != k)
                {
                    int j = scriptLines.FindIndex(0, new stringMatcher("Case " + CID).Match);
                    // Step 1 removed any old tag of the key, so the new one is its only tag.
                    scriptLines[j] = scriptLines[j] + " -m" + cntr + "-";
                    MW3.FormMain.GetXKButtonByCID(xkd, (ushort)CID).MultiKey = "-m" + cntr + "-";
                }
                else if (CID == k)
                    MW3.FormMain.GetXKButtonByCID(xkd, (ushort)CID).MultiKey = "-m" + cntr + "m-";                
            }            
            // The edited script is joined and rebuilt once, and the software macros are reloaded,
            // so the new group takes effect.
            ScriptLinesToString(scriptLines, ref scriptFileContent);
            _oFormScript.ScriptBuild(xkd.PID, xkd.UID, xkd.DevID, scriptFileContent); 
            LoadMacros_SW(xkd);            
        }
        #endregion

    }

}
