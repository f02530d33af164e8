/*
 * Resolves devices, images and output reports for the main form, mostly by scanning the XML
 * definition files in each top-level folder under STARTDIR/DEVICEDIR. Most lookups match a PID
 * against the root element's attribute values, then against the PID attribute of each Modes/Mode
 * element, and return null or an empty string when nothing matches. When the library folder is
 * missing, they show a reinstall message box instead of throwing. The image helpers check a device
 * folder's IMAGESDIR before the application's own IMAGESDIR. The output helpers fill a zeroed
 * buffer, the size of the device's WriteLength, with index/value pairs from LookupOutputReport and
 * write it to PIEdevices[xkd.DevID]; WriteLCD spreads one message over several such reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Xml.Linq;
using System.IO;
using PIEHid32Net;
using ControlLib;
using MW3.XML;
using MW3.Properties;

namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        /// <summary>
        /// Adds one button region to IMFull from the first four coordinates, taken as left, top,
        /// right and bottom. Nothing is added when coordinates is null or empty. A list with one to
        /// three entries throws ArgumentOutOfRangeException when the missing index is read.
        /// </summary>
        private void DrawShape2(List<ushort> coordinates, string index, string displayText, bool Virtual, int CID, SortedDictionary<string, string> ImagePaths
            , List<ControlLib.ButtonData.Macro> MacroPathsSW, List<ControlLib.ButtonData.Macro> MacroPathsHWdev, List<ControlLib.ButtonData.Macro> MacroPathsHWscr) {

            int left;
            int top;
            int right;
            int bottom;

            if (coordinates != null && coordinates.Count() > 0) {

                // The shared IMFull.ratio is set to 1 each time a shape is added, and 1 is also
                // the factor applied to every coordinate below.
                IMFull.ratio = 1;

                  left = 0;
                  top = 0;
                  right = 0;
                  bottom = 0;


                // Each value is widened to double, multiplied by 1 and rounded back to int, so a
                // coordinate of 120 stays 120.
                left = (int)Math.Round(Convert.ToDouble(coordinates[0]) * 1);
                top = (int)Math.Round(Convert.ToDouble(coordinates[1]) * (1));
                right = (int)Math.Round(Convert.ToDouble(coordinates[2]) * 1);
                bottom = (int)Math.Round(Convert.ToDouble(coordinates[3]) * (1));
                              
                ButtonData BD = new ButtonData();
                BD.AddRectangle(left, top, right, bottom);

                BD.ImageLib = ImagePaths;
                BD.Name = index;
                BD.Text = displayText;
                // Runtime state starts cleared: not pressed, no programming window open and an
                // empty MultiKey.
                BD.ProgWndOpen = false;
                BD.MultiKey = "";
                BD.Press = false;
                BD.CID = CID;
                BD.Virtual = Virtual;
                BD.MacroLibSW = MacroPathsSW;
                BD.MacroLibHW_dev = MacroPathsHWdev;
                BD.MacroLibHW_scr = MacroPathsHWscr;
                
                
                // Shapes are appended in call order, and a second shape with the same Name is
                // added as a separate entry.
                IMFull.ImageDataList.Add(BD);
            }
        }

        /* use this method to validate path when a image is saved from dev folder (no need to validate every time a macro is loaded)*/
        private string ValidateImagePath(string fileName, int PID) {

            // Searches the device folder for the PID first, then the application's top-level
            // IMAGESDIR folders, and returns the full path of the image or null.
            string ValidPath = null;
            string devFolderName = null;
            string devFolderPath = null;

            // Any exception from the two lookups is swallowed, leaving devFolderPath null.
            try {
                devFolderPath = LookupDeviceFolderPath(PID);
                devFolderName = GetDeviceName(PID);
            } catch { }
            
            // Directory.Exists returns false for null, so a PID with no library folder returns
            // null at once, and the application-folder fallback below is never reached.
            if (Directory.Exists(devFolderPath)) {
            
            //CHECK FOR 'IMAGES' FOLDER IN DEVICE FOLDER
                string[] subdir = Directory.GetDirectories(devFolderPath, IMAGESDIR, SearchOption.AllDirectories);
            // Every folder named IMAGESDIR at any depth under the device folder is tried, and each
            // hit overwrites the last, so the last matching folder in enumeration order wins.
            foreach (string dir in subdir) {
                if (File.Exists(Path.Combine(dir, fileName))) ValidPath = Path.Combine(dir, fileName);
            }
            // Falls back to IMAGESDIR folders directly under STARTDIR only when the device folder
            // held no match, with the same last-hit-wins rule.
            if(ValidPath == null){
                string[] dirList = Directory.GetDirectories(STARTDIR, IMAGESDIR, SearchOption.TopDirectoryOnly);
                foreach (string dir in dirList) { if (File.Exists(Path.Combine(dir, fileName))) ValidPath = Path.Combine(dir, fileName); }
            }
           }
            return ValidPath;
        }

        /// <summary>
        /// Checks only devFolderPath/IMAGESDIR/fileName, then STARTDIR/IMAGESDIR/fileName, and
        /// returns the first existing path or null. Unlike the PID overload, it does not search
        /// nested folders.
        /// </summary>
        private string ValidateImagePath2(string fileName, string devFolderPath) {

            string ValidPath = null;
            string appFolderPath = Path.Combine(STARTDIR, IMAGESDIR);
            string devFolderImagePath = Path.Combine(devFolderPath, IMAGESDIR);

            if (Directory.Exists(devFolderImagePath) && File.Exists(Path.Combine(devFolderImagePath, fileName)))
                ValidPath = Path.Combine(devFolderImagePath, fileName);
            if (ValidPath == null) {
                if (Directory.Exists(appFolderPath) && File.Exists(Path.Combine(appFolderPath, fileName)))
                    ValidPath = Path.Combine(appFolderPath, fileName);
            }
            return ValidPath;
        }
        /// <summary>
        /// Same two-step check as ValidateImagePath2, but takes the folder first and the file name
        /// second, so callers must watch the argument order between the two.
        /// </summary>
        private string ValidateImagePath(string devFolderPath, string fileName) {

            string ValidPath = null;
            string appFolderPath = Path.Combine(STARTDIR, IMAGESDIR);
            string devFolderImagePath = Path.Combine(devFolderPath, IMAGESDIR);

            if (Directory.Exists(devFolderImagePath) && File.Exists(Path.Combine(devFolderImagePath, fileName)))
                ValidPath = Path.Combine(devFolderImagePath, fileName);
            if (ValidPath == null) {
                if (Directory.Exists(appFolderPath) && File.Exists(Path.Combine(appFolderPath, fileName)))
                    ValidPath = Path.Combine(appFolderPath, fileName);
            }
            return ValidPath;
        }

        /// <summary>
        /// Returns the Device deserialized from a library XML file whose root attributes or mode
        /// PIDs match the PID, or null. The loops never break, so when several files match, the
        /// last file scanned wins.
        /// </summary>
        public Device GetDevice(int PID) {

            Device device = null;

            //Search Library\\Device Library
            if (Directory.Exists(Path.Combine(STARTDIR, DEVICEDIR))) {

                string[] dirList = Directory.GetDirectories(Path.Combine(STARTDIR, DEVICEDIR), "*", SearchOption.TopDirectoryOnly);

                foreach (string dir in dirList) {

                    // GetFiles returns names already prefixed with dir, and that full path is what
                    // ObjectXMLSerializer receives below.
                    string[] files = Directory.GetFiles(dir, "*.xml", SearchOption.TopDirectoryOnly);

                    foreach (string filename in files) {

                        var xmlData = XElement.Load(Path.Combine(dir, filename));
                        var data = from c in xmlData.Attributes() select c;


                        // The PID text is compared with the value of every root attribute,
                        // whatever the attribute's name, so any attribute holding the digits of
                        // the PID counts as a match.
                        foreach (var id in data) {
                            if (id.Value == PID.ToString()) {

                                device = ObjectXMLSerializer<Device>.Load(filename);
                            }
                        }

                        //if not found as the main PID for a device check in the modes (type2 class compliant)
                        if (device == null) {
                            // Checked only while no file has matched yet. Every Mode element must
                            // carry a PID attribute, otherwise reading its Value throws
                            // NullReferenceException.
                            var modeData = from c in xmlData.Elements("Modes").Elements("Mode") select c;

                            foreach (var id in modeData) {
                                if (id.Attribute("PID").Value == PID.ToString()) {
                                    device = ObjectXMLSerializer<Device>.Load(filename);
                                }
                            }
                        }
                    }
                }
            }

            else {
                // Reached when STARTDIR/DEVICEDIR does not exist; after the box closes, null is
                // returned.
                string description = "Device Folder is missing. Please re-install the application!";
                string messageBox = ControlLib.MyMessageBox.ShowBox(description, FormMain.APPNAME, "", "OK", "", "");
            }

            return device;
        }
        /// <summary>
        /// Returns the library subfolder whose XML names the PID, or null. The break statements
        /// leave only the innermost loop, so a later folder whose root attributes match replaces an
        /// earlier result.
        /// </summary>
        public string LookupDeviceFolderPath(int PID) {

            string devFolderPath = null;

            //Search Library\\Device Library
            if (Directory.Exists(Path.Combine(STARTDIR, DEVICEDIR))) {
                string[] dirList = Directory.GetDirectories(Path.Combine(STARTDIR, DEVICEDIR), "*", SearchOption.TopDirectoryOnly);

                foreach (var dir in dirList) {

                    string[] files = Directory.GetFiles(dir, "*.xml", SearchOption.TopDirectoryOnly);
                    foreach (var filename in files) {
                        var xmlData = XElement.Load(Path.Combine(dir, filename));
                        var data = from c in xmlData.Attributes() select c;

                        foreach (var id in data) {
                            if (id.Value == PID.ToString()) {
                                devFolderPath = dir;
                                break;
                            }
                        }

                        //if not found as the main PID for a device check in the modes (type2 class compliant)
                        if (string.IsNullOrEmpty(devFolderPath)) {
                            // The mode check runs only while no folder has been found, so once a
                            // folder is set, later mode matches are ignored.
                            var modeData = from c in xmlData.Elements("Modes").Elements("Mode") select c;

                            foreach (var id in modeData) {
                                if (id.Attribute("PID").Value == PID.ToString()) {
                                    devFolderPath = dir;
                                    break;
                                }
                            }
                        }
                    }
                }
            } else {
                string description = "Device Folder is missing. Please re-install the application!";
                string messageBox = ControlLib.MyMessageBox.ShowBox(description, FormMain.APPNAME, "", "OK", "", "");
            }

            return devFolderPath;
        }

        /// <summary>
        /// Returns the root Name attribute of the file matched by PID, or null. The matched root
        /// must have a Name attribute, otherwise reading it throws.
        /// </summary>
        public string GetDeviceName(int PID) {

            string devName = null;

            //Search Library\\Device Library
            if (Directory.Exists(Path.Combine(STARTDIR, DEVICEDIR))) {
                string[] dirList = Directory.GetDirectories(Path.Combine(STARTDIR, DEVICEDIR), "*", SearchOption.TopDirectoryOnly);

                foreach (var dir in dirList) {

                    string[] files = Directory.GetFiles(dir, "*.xml", SearchOption.TopDirectoryOnly);
                    foreach (var filename in files) {
                        var xmlData = XElement.Load(Path.Combine(dir, filename));
                        var data = from c in xmlData.Attributes() select c;

                        foreach (var id in data) {
                            if (id.Value == PID.ToString()) {
                                devName = xmlData.Attribute("Name").Value;
                                break;
                            }
                        }

                        //if not found as the main PID for a device check in the modes (type2 class compliant)
                        if (string.IsNullOrEmpty(devName)) {
                            var modeData = from c in xmlData.Elements("Modes").Elements("Mode") select c;

                            foreach (var id in modeData) {
                                if (id.Attribute("PID").Value == PID.ToString()) {
                                    devName = xmlData.Attribute("Name").Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            } else {
                string description = "Device Folder is missing. Please re-install the application!";
                string messageBox = ControlLib.MyMessageBox.ShowBox(description, FormMain.APPNAME, "", "OK", "", "");
            }

            return devName;
        }

        /// <summary>
        /// Finds the PID of the mode of the named device that lists every requested endpoint.
        /// Returns an empty string, not null, when no mode qualifies.
        /// </summary>
        public string GetDevicePID(string devName, EndPoint[] endpoints) {

            string devPID = "";

            //Search Library\\Device Library
            if (Directory.Exists(Path.Combine(STARTDIR, DEVICEDIR))) {
                string[] dirList = Directory.GetDirectories(Path.Combine(STARTDIR, DEVICEDIR), "*", SearchOption.TopDirectoryOnly);


                foreach (var dir in dirList) {

                    string[] files = Directory.GetFiles(dir, "*.xml", SearchOption.TopDirectoryOnly);
                    foreach (var filename in files) {
                        var xmlData = XElement.Load(Path.Combine(dir, filename));
                        var data = from c in xmlData.Attributes() select c;


                        foreach (var id in data) {

                            // Only files whose root Name equals devName exactly, including case,
                            // are examined.
                            if (id.Name == "Name" && id.Value == devName) {

                                var modeData = from c in xmlData.Elements("Modes").Elements("Mode") select c;

                                foreach (var mode in modeData) {

                                    int endpointFound = 0;

                                    // Each Endpoint element adds at most one to the count, when
                                    // its Name equals the ToString text of any requested endpoint.
                                    // Extra endpoints in the mode are ignored, and a duplicated
                                    // Endpoint element counts twice.
                                    foreach (var endpointElement in mode.Elements("Endpoints").Elements("Endpoint")) {
                                        foreach (var endpoint in endpoints) {
                                            if (endpointElement.Attribute("Name").Value == endpoint.ToString()) {
                                                endpointFound++;
                                                break;
                                            }
                                        }
                                    }

                                    // With {SplatInput, SplatOutput} requested, a mode listing
                                    // SplatInput, SplatOutput and Keyboard counts 2 and matches.
                                    // An empty array matches the first mode, since 0 equals 0. The
                                    // break ends only the mode loop, so a later file with the same
                                    // Name can replace the result.
                                    if (endpointFound == endpoints.Count()) {
                                        devPID = mode.Attribute("PID").Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            } else {
                string description = "Device Folder is missing. Please re-install the application!";
                string messageBox = ControlLib.MyMessageBox.ShowBox(description, FormMain.APPNAME, "", "OK", "", "");
            }

            return devPID;
        }

        /// <summary>
        /// Same search as the endpoint overload, but the endpoints are chosen from the root Type
        /// attribute, which must be present.
        /// </summary>
        public string GetDevicePID(string devName) {

            string devPID = "";

            //Search Library\\Device Library
            if (Directory.Exists(Path.Combine(STARTDIR, DEVICEDIR))) {
                string[] dirList = Directory.GetDirectories(Path.Combine(STARTDIR, DEVICEDIR), "*", SearchOption.TopDirectoryOnly);

                foreach (var dir in dirList) {

                    string[] files = Directory.GetFiles(dir, "*.xml", SearchOption.TopDirectoryOnly);
                    foreach (var filename in files) {
                        var xmlData = XElement.Load(Path.Combine(dir, filename));
                        var data = from c in xmlData.Attributes() select c;

                        foreach (var id in data) {

                            if (id.Name == "Name" && id.Value == devName) {

                                EndPoint[] endpoints;

                                //use type2 devices as the deciding factor
                                if (xmlData.Attribute("Type").Value == "2") {
                                    endpoints = new EndPoint[] { EndPoint.SplatInput, EndPoint.SplatOutput, EndPoint.Keyboard, EndPoint.Mouse };
                                } else /*type1*/{
                                    endpoints = new EndPoint[] { EndPoint.SplatInput, EndPoint.SplatOutput };
                                }

                                var modeData = from c in xmlData.Elements("Modes").Elements("Mode") select c;

                                foreach (var mode in modeData) {

                                    int endpointFound = 0;

                                    foreach (var endpointElement in mode.Elements("Endpoints").Elements("Endpoint")) {
                                        foreach (var endpoint in endpoints) {
                                            if (endpointElement.Attribute("Name").Value == endpoint.ToString()) {
                                                endpointFound++;
                                                break;
                                            }
                                        }
                                    }

                                    if (endpointFound == endpoints.Count()) {
                                        devPID = mode.Attribute("PID").Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            } else {
                string description = "Device Folder is missing. Please re-install the application!";
                string messageBox = ControlLib.MyMessageBox.ShowBox(description, FormMain.APPNAME, "", "OK", "", "");
            }

            return devPID;
        }
        /// <summary>
        /// Lists live devices as "DeviceName | ID:UID". Entries in XKdevices with a negative DevID
        /// are left out.
        /// </summary>
        public List<String> GetConnectedDevices() {

            List<String> connectedDevs = new List<string>();

            foreach (XKDevice xkd in XKdevices) {
                if(xkd.DevID >= 0) connectedDevs.Add(xkd.DeviceName + " | ID:" + xkd.UID);
            }

            return connectedDevs;
        }
        /// <summary>
        /// Adds the root Name of every XML file in the library, in folder and file order.
        /// Duplicates are kept, and a file without a Name adds nothing.
        /// </summary>
        public List<String> GetAllDeviceNames() {

            List<String> devNames = new List<string>();
            //Search Library\\Device Library
            if (Directory.Exists(Path.Combine(STARTDIR, DEVICEDIR))) {

                string[] dirList = Directory.GetDirectories(Path.Combine(STARTDIR, DEVICEDIR), "*", SearchOption.TopDirectoryOnly);

                foreach (string dir in dirList) {

                    string[] files = Directory.GetFiles(dir, "*.xml", SearchOption.TopDirectoryOnly);

                    foreach (string filename in files) {

                        var xmlData = XElement.Load(Path.Combine(dir, filename));
                        var data = from c in xmlData.Attributes() select c;

                        foreach (var id in data) {
                            if (id.Name == "Name") devNames.Add(id.Value);
                        }
                    }
                }
            }

            else {
                string description = "Device Folder is missing. Please re-install the application!";
                string messageBox = ControlLib.MyMessageBox.ShowBox(description, FormMain.APPNAME, "", "OK", "", "");
            }

            return devNames;
        }
        /// <summary>
        /// Returns true when any root attribute value or mode PID equals the PID. The break leaves
        /// only the loop it is in.
        /// </summary>
        private bool DeviceExists(int PID) {

            bool exists = false;

            //Search Library\\Device Library
            if (Directory.Exists(Path.Combine(STARTDIR, DEVICEDIR))) {

                string[] dirList = Directory.GetDirectories(Path.Combine(STARTDIR, DEVICEDIR), "*", SearchOption.TopDirectoryOnly);

                foreach (string dir in dirList) {

                    string[] files = Directory.GetFiles(dir, "*.xml", SearchOption.TopDirectoryOnly);

                    foreach (string filename in files) {

                        var xmlData = XElement.Load(Path.Combine(dir, filename));
                        var data = from c in xmlData.Attributes() select c;

                        foreach (var id in data) {
                            if (id.Value == PID.ToString()) {
                                exists = true;
                                break;
                            }
                        }

                        //if not found in the master device check the  modes (type2 class compliant)
                        var modeData = from c in xmlData.Elements("Modes").Elements("Mode") select c;

                        foreach (var id in modeData) {
                            if (id.Attribute("PID").Value == PID.ToString()) {
                                exists = true;
                                break;
                            }
                        }
                    }
                }
            }

            else {
                string description = "Device Folder is missing. Please re-install the application!";
                string messageBox = ControlLib.MyMessageBox.ShowBox(description, FormMain.APPNAME, "", "OK", "", "");
            }

            return exists;
        }

        /// <summary>
        /// Returns the value of the last attribute of the XKImages/XKImage element named "device"
        /// in the device folder's XML files, or null. The last match across all files wins.
        /// </summary>
        private string LookupDeviceImage(string devFolderPath) {

            string devImage = null;
            

            if (Directory.Exists(devFolderPath)) {

                string[] files = Directory.GetFiles(devFolderPath, "*.xml", SearchOption.TopDirectoryOnly);

                foreach (string filename in files) {

                    var xmlData = XElement.Load(filename);

                    // The string cast of a missing "name" attribute yields null, so XKImage
                    // elements without one are skipped rather than throwing.
                    var xkImages = from c in xmlData.Elements("XKImages").Elements("XKImage") where (string)c.Attribute("name") == "device" select c;
                    foreach (var img in xkImages) {
                        // LastAttribute is the final attribute in document order, so the file's
                        // attribute order decides which value is read.
                        devImage = img.LastAttribute.Value;
                    }
                }
            } else {

                string description = "Device Folder is missing. Please re-install the application!";
                string messageBox = ControlLib.MyMessageBox.ShowBox(description, FormMain.APPNAME, "", "OK", "", "");
            }

            return devImage;
        }

        /// <summary>
        /// Encodes with ASCIIEncoding, whose default fallback turns each character outside ASCII
        /// into '?', so "Hé" gives the bytes for "H?".
        /// </summary>
        public static List<byte> ToByteArray(string str) {
            ASCIIEncoding encoding = new ASCIIEncoding();
            Byte[] bytes = encoding.GetBytes(str);
            List<byte> theBytes = new List<byte>(bytes.Length);
            theBytes.AddRange(bytes);
            return theBytes;
        }

        /// <summary>
        /// Sends the ClearLCD report. The buffer starts as all zeros and only the bytes listed by
        /// LookupOutputReport are set, so any byte not listed goes out as 0. xkd.DevID must be a
        /// valid index into PIEdevices.
        /// </summary>
        private void ClearLCD(XKDevice xkd) {

            byte[] writeDataBuff = new byte[PIEdevices[xkd.DevID].WriteLength];                        //init output buffer
            SortedList<byte, byte> OutputBytes = LookupOutputReport(xkd, null, 0, 0, OutputReport.ClearLCD);   //find the output array and associated values of where to update the array
            foreach (KeyValuePair<byte, byte> outByte in OutputBytes) { writeDataBuff[outByte.Key] = outByte.Value; }                   //update the output array
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(writeDataBuff);                                                               //write the data
        }

        /// <summary>
        /// Same pattern as ClearLCD, with PageNumber passed as the fourth LookupOutputReport
        /// argument.
        /// </summary>
        private void ShowPreSavedMessage(XKDevice xkd, byte PageNumber) {

            byte[] writeDataBuff = new byte[PIEdevices[xkd.DevID].WriteLength];                        //init output buffer
            SortedList<byte, byte> OutputBytes = LookupOutputReport(xkd, null, 0, PageNumber, OutputReport.ShowPreSavedMessage);   //find the output array and associated values of where to update the array
            foreach (KeyValuePair<byte, byte> outByte in OutputBytes) { writeDataBuff[outByte.Key] = outByte.Value; }                   //update the output array
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(writeDataBuff);                                                               //write the data
        }

        /// <summary>
        /// Same pattern, with status passed as the third LookupOutputReport argument instead.
        /// </summary>
        private void EnableDisableReader(XKDevice xkd, byte status) {

            byte[] writeDataBuff = new byte[PIEdevices[xkd.DevID].WriteLength];                        //init output buffer
            SortedList<byte, byte> OutputBytes = LookupOutputReport(xkd, null, status, 0, OutputReport.EnableDisableReader);   //find the output array and associated values of where to update the array
            foreach (KeyValuePair<byte, byte> outByte in OutputBytes) { writeDataBuff[outByte.Key] = outByte.Value; }                   //update the output array
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(writeDataBuff);                                                               //write the data
        }

        private void ControlBeep(XKDevice xkd, string beepstr) {

            byte[] writeDataBuff = new byte[PIEdevices[xkd.DevID].WriteLength];                        //init output buffer
            byte beepoptions = 0;
            // Only a string of at most 8 characters containing a '0' or '1' is passed to
            // BinaryToDecimal, matching the width of one byte. Anything else, such as "" or
            // "101010101", sends options 0.
            if ((beepstr.Contains("1") || beepstr.Contains("0")) && beepstr.Length < 9)
                beepoptions = (byte)BinaryToDecimal(beepstr);

            SortedList<byte, byte> OutputBytes = LookupOutputReport(xkd, null, 0, beepoptions, OutputReport.ControlBeep);   //find the output array and associated values of where to update the array
            foreach (KeyValuePair<byte, byte> outByte in OutputBytes) { writeDataBuff[outByte.Key] = outByte.Value; }                   //update the output array
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(writeDataBuff);                                                               //write the data
        }
        /// <summary>
        /// Same pattern as ClearLCD, with no caller-supplied values.
        /// </summary>
        private void BlinkDisplay(XKDevice xkd) {

            byte[] writeDataBuff = new byte[PIEdevices[xkd.DevID].WriteLength];                        //init output buffer
            SortedList<byte, byte> OutputBytes = LookupOutputReport(xkd, null, 0, 0, OutputReport.BlinkDisplay);   //find the output array and associated values of where to update the array
            foreach (KeyValuePair<byte, byte> outByte in OutputBytes) { writeDataBuff[outByte.Key] = outByte.Value; }                   //update the output array
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(writeDataBuff);                                                               //write the data
        }

        /// <summary>
        /// Same pattern as ClearLCD, with no caller-supplied values.
        /// </summary>
        private void ResetDevice(XKDevice xkd) {

            byte[] writeDataBuff = new byte[PIEdevices[xkd.DevID].WriteLength];                        //init output buffer
            SortedList<byte, byte> OutputBytes = LookupOutputReport(xkd, null, 0, 0, OutputReport.ResetDevice);   //find the output array and associated values of where to update the array
            foreach (KeyValuePair<byte, byte> outByte in OutputBytes) { writeDataBuff[outByte.Key] = outByte.Value; }                   //update the output array
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(writeDataBuff);                                                               //write the data
        }

        /// <summary>
        /// Splits LCDmessage across one or more WriteLCD reports and builds all of them before
        /// writing any. The text goes at the tail of each buffer, after the fixed bytes from
        /// LookupOutputReport, and each report's length byte is recomputed. An empty message writes
        /// no report at all.
        /// </summary>
        private void WriteLCD(XKDevice xkd, string LCDmessage, byte defaultTextPage) {

            int msglen = LCDmessage.Length;
            int writeLength = PIEdevices[xkd.DevID].WriteLength;
            OutputReport currRpt = OutputReport.WriteLCD;
            List<byte[]> writeDataList = new List<byte[]>();
            List<int> msgDataStartByte = new List<int>();
            int numDataReports = 0;
            int currDataReport = 1;
            int remainder = 0;
            List<byte> msgBytes = ToByteArray(LCDmessage);
            int msgLengthByte = -1;
            byte stopByte = 0;

            //initialize  default/fixed settings
            SortedList<byte, byte> OutputBytes = LookupOutputReport(xkd, null, 0, defaultTextPage, currRpt);
            // Reads layout values from the device's own WriteLCD definition. The first "MsgData
            // StartByte" entry gives the first report's text capacity and the second gives the
            // capacity of later reports; at least two must exist, otherwise indexing them below
            // throws.
            foreach (KeyValuePair<string, List<OutputByte>> oPt in xkd.OutputType.OutputReport) {
                if (oPt.Key == currRpt.ToString()) {
                    foreach (OutputByte oB in oPt.Value) {
                        // The capacity is stored as writeLength minus the entry's value. For
                        // example, a 36-byte report with values 16 and 6 holds 20 characters in
                        // the first report and 30 in each later one.
                        if (oB.Name.Contains("MsgData StartByte")) msgDataStartByte.Add(writeLength - Convert.ToInt16(oB.Value));
                        // msgLengthByte stays -1 when no "Message Length" entry exists, and
                        // writing the length byte at index -1 then throws.
                        if (oB.Name.Contains("Message Length")) msgLengthByte = Convert.ToInt16(oB.Byte);
                        if (oB.Name.Contains("StopByte")) stopByte = (byte)oB.Value;
                    }
                }
            }

            //calculate number of reports & fixed bytes
            if (msglen > 0) numDataReports++;                                                  //any text starts in the first write
            // With capacities 20 and 30, a 65-character message gives Ceiling(45/30) = 2, so 3
            // reports in all. A 10-character message gives Ceiling(-10/30) = 0, which Math.Max
            // keeps at 0, so 1 report. The later-report capacity must not be 0.
            double val = Math.Ceiling((msglen - msgDataStartByte[0]) / (double)msgDataStartByte[1]);
            numDataReports += Math.Max(0, (int)val); //get the number of reports to write
            // The remainder decides where the stop byte goes in a later last report. With a
            // 50-character message, 20 in the first and 30 in later ones, it is 0: that report is
            // full and gets none. When the message fits in the first report, it is not used.
            remainder = (msglen - msgDataStartByte[0]) % msgDataStartByte[1]; //find the remainder in bytes that do not fill a whole report

            // Each pass starts from the same fixed report bytes, then overwrites the tail with the
            // next slice of text.
            while (numDataReports > 0) {

                byte[] writeDataBuff = new byte[writeLength];
                foreach (KeyValuePair<byte, byte> outByte in OutputBytes) { writeDataBuff[outByte.Key] = outByte.Value; }                   //update the output array

                if (currDataReport == 1) { //dataStart
                    for (int i = 0; i < msgDataStartByte[0]; i++) { //only need to go as deep as the first reports write length
                        // The first report's text starts at writeLength minus the first capacity.
                        // Removing msgBytes[0] by value removes the first equal byte, which is
                        // that same front byte, so the list shrinks from the front.
                        writeDataBuff[i + (writeLength - msgDataStartByte[0])] = msgBytes[0];
                        msgBytes.Remove(msgBytes[0]);

                        // A message that ends in the first report gets its stop byte right after
                        // its last character, when the report has room for it.
                        if (msgBytes.Count() < 1) {
                            // A 20-character message in a 20-byte slot fills it exactly, so the
                            // condition fails and no stop byte is written.
                            if (i + 1 < msgDataStartByte[0]) writeDataBuff[i + 1 + (writeLength - msgDataStartByte[0])] = stopByte; //if last write
                            break;
                        }
                    }
                } else if (currDataReport > 1) { //subsequent buffers
                    for (int i = 0; i < msgDataStartByte[1]; i++) {
                        // Later reports place text from writeLength minus the second capacity to
                        // the end of the buffer.
                        writeDataBuff[i + (writeLength - msgDataStartByte[1])] = msgBytes[0];
                        msgBytes.Remove(msgBytes[0]);

                        if (msgBytes.Count() < 1) {
                            // Here the stop byte's index is measured from the length byte, not
                            // from the text start. With remainder 15 and the length byte at index
                            // 5, it goes to index 21.
                            if (remainder > 0) writeDataBuff[remainder + msgLengthByte + 1] = stopByte; //if last write
                            break;
                        }
                    }
                }

                //find the number of zeros in the array after msgLengthByte
                int zeroBytes = 0;
                // Counts every zero after the length byte, including zero bytes inside the text or
                // a zero stop byte.
                for (int i = 0; i < writeLength; i++) {
                    if (writeDataBuff[i] == 0 && i > msgLengthByte) zeroBytes++;
                }

                // The stored length is the number of non-zero bytes after the length byte. For
                // example, with writeLength 36, the length byte at 5 and 12 zeros after it, 36 -
                // (12 + 6) = 18.
                writeDataBuff[msgLengthByte] = (byte)(writeLength - (zeroBytes + (msgLengthByte + 1))); //update the length Character

                writeDataList.Add(writeDataBuff); //add it to the list
                numDataReports--; currDataReport++;
            }

            // The reports are sent in build order to the single device at xkd.DevID.
            foreach (byte[] writeDataBuffz in writeDataList) { PIEdevices[xkd.DevID].WriteData(writeDataBuffz); }                               //write the data
        }
    }
}
