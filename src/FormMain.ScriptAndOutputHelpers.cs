/*
 * Edits a device's generated VB script as a list of lines, and sends output reports to the device.
 * Script text is split on CRLF. One key's "Case <CID>" block is found by searching forward to the
 * next "Case 1ddd" line, or failing that to the MWTAG9_ line; the block is cut and refilled, then
 * the lines are joined back by ScriptLinesToString and rebuilt. Each output helper fills a zeroed
 * buffer of the device's write length with the byte positions and values that LookupOutputReport
 * returns, and sends it with WriteData. The LED, digital output and backlight helpers first turn
 * the tracked on/off states into a list of CIDs that are on. The macro helpers read Recorded, the
 * macro lines per scope and key state, and UpdateRecorded_Scriplet rewrites a scriplet's code and
 * display text from parameter values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;

namespace MW3
{
    public partial class FormMain 
    {
        /// <summary>
        /// Appends CRLF after every line, then trims every trailing CR and LF, so the result has no
        /// final line break and trailing empty lines vanish as well. Example: ["a", "b", ""] gives
        /// "a\r\nb\r\n\r\n", which is trimmed to "a\r\nb". The result goes out through the ref
        /// parameter, and whatever it held before is overwritten.
        /// </summary>
        private void ScriptLinesToString(List<string> ScriptLines, ref string source)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string str in ScriptLines)
            {
                sb.Append(str).Append("\r\n");
            }

            source = sb.ToString();

            source = source.TrimEnd(new char[] { '\r', '\n' });
        }

        /// <summary>
        /// Searches from the end, so the result is the index of the last line matching MWTAG16, or
        /// -1 when no line matches.
        /// </summary>
        private int getLayerElse(List<string> scriptLines)
        {
            stringMatcher sm = new stringMatcher(MWTAG16);

            return scriptLines.FindLastIndex(sm.Match);
        }

        /// <summary>
        /// Same search as getLayerElse but for MWTAG15: the index of the last matching line, or -1.
        /// </summary>
        private int getAppElse(List<string> scriptLines)
        {
            stringMatcher sm = new stringMatcher(MWTAG15);

            return scriptLines.FindLastIndex(sm.Match);
        }

        /// <summary>
        /// Puts manyTabs tab characters in front of every string in the list, replacing the
        /// elements in place; a count of zero or less leaves the strings as they were.
        /// </summary>
        private void AddTabTo(ref List<string> strList, int manyTabs)
        {
            string strtabs = string.Empty;
            for (int t = 0; t < manyTabs; t++)
            {
                strtabs += "\t";
            }

            for (int s = 0; s < strList.Count(); s++)
            {
                strList[s] = strtabs + strList[s];
            }
        }

        /// <summary>
        /// Works like the overload above, but with VBcommentLine set each line also gets a VB
        /// comment apostrophe after the tabs. Example: "x" with two tabs becomes two tabs, an
        /// apostrophe, then x.
        /// </summary>
        private void AddTabTo(ref List<string> strList, int manyTabs, bool VBcommentLine)
        {
            string strtabs = string.Empty;
            for (int t = 0; t < manyTabs; t++)
            {
                strtabs += "\t";
            }

            for(int s=0; s<strList.Count(); s++)
            {
                if (!VBcommentLine)
                    strList[s] = strtabs + strList[s];
                else
                    strList[s] = strtabs + "'" + strList[s];
            }
        }

        /// <summary>
        /// Indents in place like the ref overload and returns the same list object it was given,
        /// not a new one.
        /// </summary>
        private List<string> AddTabTo(List<string> strList, int manyTabs)
        {
            string strtabs = string.Empty;
            for (int t = 0; t < manyTabs; t++)
            {
                strtabs += "\t";
            }

            for (int s = 0; s < strList.Count(); s++)
            {
                strList[s] = strtabs + strList[s];
            }
            return strList;
        }

        /// <summary>
        /// Returns s with manyTabs tabs in front. The drag-drop handler uses it to indent the press
        /// and release stub lines by three tabs.
        /// </summary>
        private string AddTabTo(string s, int manyTabs)
        {
            string strtabs = string.Empty;
            for (int t = 0; t < manyTabs; t++)
            {
                strtabs += "\t";
            }

            s = strtabs + s;
            return s;
        }

        /// <summary>
        /// Single-string form of the comment-aware overload: tabs first, then the VB apostrophe
        /// when VBcommentLine is true.
        /// </summary>
        private string AddTabTo(string s, int manyTabs, bool VBcommentLine)
        {
            string strtabs = string.Empty;
            for (int t = 0; t < manyTabs; t++)
            {
                strtabs += "\t";
            }

            if (!VBcommentLine)
                s = strtabs + s;
            else
                s = strtabs + "'" + s;
            return s;
        }

        /// <summary>
        /// Finds the line range of the CID's case body in ScriptLines and reports whether both ends
        /// were found. With an XKDevice the CID is looked up among its buttons, otherwise among
        /// dev's general buttons. When no button has that CID, the ref values stay as they were
        /// passed in. The body runs from the line after the header to cid_end.
        /// </summary>
        private bool UpdateSectionIndexes(Device dev, XKDevice xkd, List<string> ScriptLines, int CID, ref int cid_start, ref int cid_end)
        {
            if (xkd != null)
            {
                XKButton xkb = null;
                // If several buttons share the CID the last one is kept, though only its CID is
                // used afterwards.
                foreach (XKButton xk in xkd.XKControl.XKbutton)
                {
                    if (xk.CID == CID)
                        xkb = xk;
                }
                if (xkb != null)
                {
                    cid_start = ScriptLines.FindIndex(0, new System.Predicate<string>((new regexMatcher("Case " + xkb.CID.ToString())).Match));
                    if (cid_start > -1)
                    {
                        cid_end = ScriptLines.FindIndex(cid_start + 1, new System.Predicate<string>((new regexMatcher("Case 1\\d\\d\\d")).Match)) - 1;
                        if (cid_end <= -1)
                            cid_end = ScriptLines.FindIndex(cid_start, new System.Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1;
                    }
                }
            }
            else //dev != null
            {
                // Without an XKDevice, the buttons come from the device's input data and are
                // matched on their cid field.
                List<Button> buttons = dev.input.generalData.buttons;
                Button button = null;
                foreach (Button bt in buttons)
                {
                    if (bt.cid == CID)
                        button = bt;
                }
                int numButtons = buttons.Count();
                if (button != null)
                {
                    cid_start = ScriptLines.FindIndex(0, new System.Predicate<string>((new regexMatcher("Case " + button.cid.ToString())).Match));
                    if (cid_start > -1)
                    {
                        cid_end = ScriptLines.FindIndex(cid_start + 1, new System.Predicate<string>((new regexMatcher("Case 1\\d\\d\\d")).Match)) - 1;
                        if (cid_end <= -1)
                            cid_end = ScriptLines.FindIndex(cid_start, new System.Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1;
                    }
                }
            }

            // Both ends must be found. An empty body, with cid_end equal to cid_start because the
            // next case follows at once, still counts as found.
            if (cid_start > -1 && cid_end > -1)
                return true;
            return false;
        }

        /// <summary>
        /// Sets one digital output on (state 1) or off (state 0), then sends a report built from
        /// the list of every output that is on, not just the changed one. Any other state value
        /// resends the current set unchanged. Returns at once when DevID is -1.
        /// </summary>
        private void SetDigiOut(XKDevice xkd, int CID, byte state)
        {
            if (xkd.DevID == -1)
                return;

            List<int> DigiOutOnCIDs = new List<int>();
            byte[] OutReport = new byte[PIEdevices[xkd.DevID].WriteLength];

            //Get current state of digital outputs
            foreach (XKDigiOut XKdigiout in xkd.XKControl.XKdigiout)
            {
                // An output never set before is recorded as off, so later calls see a known state.
                if (XKdigiout.LS == LedState.Unknown)
                {
                    XKdigiout.LS = LedState.Off;
                }
                if (XKdigiout.LS == LedState.On)
                {
                    DigiOutOnCIDs.Add(XKdigiout.CID);
                }
            }

            //Update state of digital output
            foreach (XKDigiOut XKdigiout in xkd.XKControl.XKdigiout)
            {
                if (XKdigiout.CID == CID)
                {
                    if (state == 1)
                    {
                        XKdigiout.LS = LedState.On;
                        DigiOutOnCIDs.Add(XKdigiout.CID);
                    }
                    else if (state == 0)
                    {
                        XKdigiout.LS = LedState.Off;
                        DigiOutOnCIDs.Remove(XKdigiout.CID);
                    }

                    // Only the bytes that LookupOutputReport returns are copied into the zeroed
                    // buffer. The write sits inside the match, so it happens once for each output
                    // with that CID, and nothing is sent when no output has it.
                    SortedList<byte, byte> tempOutReport = LookupOutputReport(xkd, DigiOutOnCIDs, 0, 0, OutputReport.SetDigOutput);
                    foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
                    {
                        OutReport[kvp.Key] = kvp.Value;
                    }
                    int bytesWritten = PIEdevices[xkd.DevID].WriteData(OutReport);
                }
            }              
        }

        /// <summary>
        /// Same scheme as SetDigiOut, applied to the device's LEDs. Unknown states become off, the
        /// chosen LED is switched for state 1 or 0, and a report built from every LED that is on is
        /// written. Nothing is sent when DevID is -1 or no LED has the CID.
        /// </summary>
        private void SetLED(XKDevice xkd, int CID, byte state)
        {
            if (xkd.DevID == -1)
                return;

            List<int> LedOnCIDs = new List<int>();
            byte[] OutReport = new byte[PIEdevices[xkd.DevID].WriteLength];

            //Get current LED state
            foreach (XKLed XKled in xkd.XKControl.XKled)
            {
                if (XKled.LS == LedState.Unknown)
                {
                    XKled.LS = LedState.Off;
                }
                if (XKled.LS == LedState.On)
                {
                    LedOnCIDs.Add(XKled.CID);
                }
            }

            //Update LED state.
            foreach (XKLed XKled in xkd.XKControl.XKled)
            {
                if (XKled.CID == CID)
                {
                    if (state == 1)
                    {
                        XKled.LS = LedState.On;
                        LedOnCIDs.Add(XKled.CID);
                    }
                    else if (state == 0)
                    {
                        XKled.LS = LedState.Off;
                        LedOnCIDs.Remove(XKled.CID);
                    }
                    
                    SortedList<byte, byte> tempOutReport = LookupOutputReport(xkd, LedOnCIDs, 0, 0, OutputReport.SetLed);
                    foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
                    {
                        OutReport[kvp.Key] = kvp.Value;
                    }
                    int bytesWritten = PIEdevices[xkd.DevID].WriteData(OutReport);
                }
            }

        }

        /// <summary>
        /// Shows a new ProgressBarForm modally and keeps it in _progressBarForm. ShowDialog blocks
        /// until the dialog closes, and the dialog receives the device name, the messages and the
        /// read flag.
        /// </summary>
        private void StartProgressBar(FormMain parentForm, XKDevice xkd, List<string> messages, bool read)
        {
            _progressBarForm = new ProgressBarForm(this, xkd.DeviceName, messages, read);
            _progressBarForm.ShowDialog();
        }

        /// <summary>
        /// An exception from the mode change or from the dialog is written to the error log; the
        /// caller finds the device not converted.
        /// </summary>
        private void SetDevMode(XKDevice xkd, DeviceMode dmode, List<string> messages, bool read)
        {
            // The mode report is written before the dialog opens, so a throwing write means the
            // dialog is never shown.
            try
            {
                SetDevMode(xkd, dmode);
                StartProgressBar(this, xkd, messages, read);
            }
            catch (Exception ex)
            {
                ErrorLog.ErrorRoutine(ErrLogType, ex, true);
            }
        }

        /// <summary>
        /// Writes the report that LookupOutputReport builds for SetMode with the requested mode; a
        /// null device is ignored.
        /// </summary>
        private void SetDevMode(XKDevice xkd, DeviceMode dmode)
        {
            if (xkd == null)
                return;

            byte[] OutReport = new byte[PIEdevices[xkd.DevID].WriteLength];

            SortedList<byte, byte> tempOutReport = LookupOutputReport(xkd, dmode, OutputReport.SetMode);
            foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
            {
                OutReport[kvp.Key] = kvp.Value;
            }
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(OutReport);
        }

        /// <summary>
        /// Switches the listed button backlights on (state 1) or off (state 0), tracks their
        /// states, and writes the result in a form that depends on device type. Only backlights
        /// whose Name contains "Button" are tracked or changed. Type 2 gets one report per
        /// requested CID. Types 0 and 1 get a single report built from every tracked backlight that
        /// is on. Any other type gets no write.
        /// </summary>
        private void SetBacklightLED(XKDevice xkd, List<UInt16> CID, byte state)
        {
            // The UInt16 CIDs are widened into a list of ints, which is the list type that
            // LookupOutputReport takes.
            List<int> CIDL = new List<int>();
            foreach (UInt16 c in CID)
            {
                CIDL.Add(c);
            }

            SortedList<byte, byte> tempOutReport = new SortedList<byte, byte>();
            List<int> BacklightOnCIDs = new List<int>();
            byte[] OutReport = new byte[PIEdevices[xkd.DevID].WriteLength];

            //Get current state of backlight
            foreach (XKBacklight XKBacklight in xkd.XKControl.XKbacklight)
            {
                if (XKBacklight.Name.Contains("Button"))
                {
                    // An unknown state is recorded as off, so the state is known from here on.
                    if (XKBacklight.LS == LedState.Unknown || XKBacklight.LS == LedState.Off)
                    {
                        XKBacklight.LS = LedState.Off;
                    }
                    if (XKBacklight.LS == LedState.On)
                    {
                        BacklightOnCIDs.Add(XKBacklight.CID);
                    }
                }
            }

            //Update state of backlight
            {
                foreach (XKBacklight XKBacklight in xkd.XKControl.XKbacklight)
                {
                    if (XKBacklight.Name.Contains("Button"))
                    {
                        if(CID.Contains(XKBacklight.CID))
                        {
                            if (state == 1)
                            {
                                XKBacklight.LS = LedState.On;
                                BacklightOnCIDs.Add(XKBacklight.CID);
                            }
                            else if (state == 0)
                            {
                                XKBacklight.LS = LedState.Off;
                                BacklightOnCIDs.Remove(XKBacklight.CID);
                            }
                        }
                    }
                }
            }

            if (xkd.Type == 2)
            {
                foreach (int cid in CIDL)
                {
                    // Each requested CID gets its own lookup and write, carrying the requested
                    // state rather than the tracked on-list.
                    tempOutReport = LookupOutputReport(xkd, new List<int> { cid }, state, 0, OutputReport.SetBacklightP3);

                    foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
                    {
                        OutReport[kvp.Key] = kvp.Value;
                    }
                    int bytesWritten = PIEdevices[xkd.DevID].WriteData(OutReport);
                }
            }

            else if (xkd.Type == 1 || xkd.Type == 0)
            {
                // This report carries the whole on-list, so backlights that are already on stay on
                // when another one changes.
                tempOutReport = LookupOutputReport(xkd, BacklightOnCIDs, state, 0, OutputReport.SetBacklight);

                foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
                {
                    OutReport[kvp.Key] = kvp.Value;
                }
                int bytesWritten = PIEdevices[xkd.DevID].WriteData(OutReport);
            }


        }

        /// <summary>
        /// Writes one BacklightRows report, passing color and AllON through to LookupOutputReport
        /// with no CID list.
        /// </summary>
        private void SetBacklightRow(XKDevice xkd, byte color, byte AllON)
        {
            SortedList<byte, byte> tempOutReport = new SortedList<byte, byte>();
            byte[] OutReport = new byte[PIEdevices[xkd.DevID].WriteLength];

            tempOutReport = LookupOutputReport(xkd, null, color, AllON, OutputReport.BacklightRows);

            foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
            {
                OutReport[kvp.Key] = kvp.Value;
            }
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(OutReport);
        }

        private void SetBacklightIntensity(XKDevice xkd, int Bank1Intensity, int Bank2Intensity)
        {
            SortedList<byte, byte> tempOutReport = new SortedList<byte, byte>();
            byte[] OutReport = new byte[PIEdevices[xkd.DevID].WriteLength];

            // The two bank intensities travel as a two-item list, bank 1 first.
            List<int> IntensityValues = new List<int>() { Bank1Intensity, Bank2Intensity };

            // Only type 2 devices have intensity values placed in the report.
            if (xkd.Type == 2)
            {
                tempOutReport = LookupOutputReport(xkd, IntensityValues, 0, 0, OutputReport.SetBacklightIntensity);
            }

            foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
            {
                OutReport[kvp.Key] = kvp.Value;
            }
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(OutReport);
        }

        /// <summary>
        /// For type 2 devices, the enable byte goes through the EnableScrLk lookup before the
        /// buffer is written.
        /// </summary>
        private void EnableScrLkForBacklights(XKDevice xkd, byte enable)
        {
            SortedList<byte, byte> tempOutReport = new SortedList<byte, byte>();
            byte[] OutReport = new byte[PIEdevices[xkd.DevID].WriteLength];

            if (xkd.Type == 2)
            {
                tempOutReport = LookupOutputReport(xkd, null, enable, 0, OutputReport.EnableScrLk);
            }

            foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
            {
                OutReport[kvp.Key] = kvp.Value;
            }
            int bytesWritten = PIEdevices[xkd.DevID].WriteData(OutReport);
        }

        /// <summary>
        /// Writes a new unit ID and returns the WriteData result, or -1 when nothing was written.
        /// Type 1 devices are written only when checkSwitchB4Write returns true, types 0 and 2 are
        /// written at once, and any other type returns -1. The lookup runs before the type check,
        /// so it also runs when no write follows.
        /// </summary>
        private int WriteDevUID(XKDevice xkd, byte newUID)
        {
            byte[] OutReport = new byte[PIEdevices[xkd.DevID].WriteLength];
            SortedList<byte, byte> tempOutReport = LookupOutputReport(xkd, null, 0, newUID, OutputReport.SetUID);
            if (xkd.Type == 1)
            {
                if (checkSwitchB4Write(xkd) == true)
                {
                    foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
                    {
                        OutReport[kvp.Key] = kvp.Value;
                    }
                    return PIEdevices[xkd.DevID].WriteData(OutReport);
                }
            }

            else if (xkd.Type == 2 || xkd.Type == 0)
            {
                foreach (KeyValuePair<byte, byte> kvp in tempOutReport)
                {
                    OutReport[kvp.Key] = kvp.Value;
                }
                return PIEdevices[xkd.DevID].WriteData(OutReport);
            }
            return -1;
        }


        /// <summary>
        /// Handles a drag of one key onto another in the image map by editing the active device's
        /// script. Without swap, the source body moves to the destination and the source is left
        /// with an empty press/release stub; with swap, the two bodies are exchanged. Afterwards
        /// the script is joined, rebuilt through the script form, and both macro lists are reloaded
        /// from it.
        /// </summary>
        public void imageMapDevice_RegionDragDrop(int sourceCID, int destinationCID, bool swap)
        {
            // The device comes from the map's active PID, UID and ID, so the drop acts on
            // whichever device the map currently shows.
            XKDevice xkd = GetXKDevice(IM.actDevPID, IM.actDevUID, IM.actDevID);

            string source = xkd.ScriptSource;
            string sourceOut = string.Empty;
            // Lines are split on CRLF only, matching the CRLF that ScriptLinesToString joins with.
            List<string> ScriptLines = new List<string>(Regex.Split(source, "\r\n"));

            // The body the source is left with after a move: the press, release and end-if lines,
            // each indented three tabs.
            List<string> VB_stub = new List<string>();
            VB_stub.Add(AddTabTo(TXT_IF_PRESS, 3));
            VB_stub.Add(AddTabTo(TXT_IF_RELEASE, 3));
            VB_stub.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 3));

            List<string> srcScriptLines = new List<string>();
            List<string> destScriptLines = new List<string>();

            bool SEGAMode = false;

            // This first pass only copies, so both bodies are read from the unchanged script
            // before either is edited.
            foreach (XKButton xkb in xkd.XKControl.XKbutton)
            {
                if (xkb.CID == sourceCID)
                {
                    int cid_src_start = -1; int cid_src_end = -1;

                    // The source header and the end of its body are found the same way as in
                    // UpdateSectionIndexes.
                    cid_src_start = ScriptLines.FindIndex(0, new System.Predicate<string>((new regexMatcher("Case " + xkb.CID.ToString())).Match));
                    if (cid_src_start > -1)
                    {
                        cid_src_end = ScriptLines.FindIndex(cid_src_start + 1, new System.Predicate<string>((new regexMatcher("Case 1\\d\\d\\d")).Match)) - 1; //find next CID
                        if (cid_src_end <= -1) //Check if 'Select' is end
                            cid_src_end = ScriptLines.FindIndex(cid_src_start, new System.Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1;
                    }

                    // If the header is not found, both indexes stay -1 and nothing is copied.
                    for (int scriptLine = cid_src_start + 1; scriptLine <= cid_src_end; scriptLine++)
                    {
                        srcScriptLines.Add(ScriptLines[scriptLine]);
                    }
                }
                else if (xkb.CID == destinationCID)
                {
                    // The destination body ends before the header of the button that GetNextButton
                    // returns, or before the MWTAG9_ line when there is none. Its header is found
                    // with stringMatcher rather than regexMatcher.
                    XKButton nextButton = GetNextButton(xkd, xkb);
                    int cid_src_start = -1; int cid_src_end = -1;

                    cid_src_start = ScriptLines.FindIndex(0, new System.Predicate<string>((new stringMatcher("Case " + xkb.CID.ToString())).Match));
                    if (nextButton != null)
                        cid_src_end = ScriptLines.FindIndex(cid_src_start, new System.Predicate<string>((new stringMatcher("Case " + nextButton.CID.ToString())).Match)) - 1;
                    else
                        cid_src_end = ScriptLines.FindIndex(cid_src_start, new System.Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1;

                    for (int scriptLine = cid_src_start + 1; scriptLine <= cid_src_end; scriptLine++)
                    {
                        destScriptLines.Add(ScriptLines[scriptLine]);
                    }
                }
            }

            // Move: the source body is replaced by the stub first, then the destination body by
            // the source's copy. Each header is searched again on the edited lines, because the
            // first replacement shifts every later line.
            if (swap == false)
            {
                foreach (XKButton xkb in xkd.XKControl.XKbutton)
                {
                    if (xkb.CID == sourceCID)
                    {
                        int cid_src_start = -1; int cid_src_end = -1;

                        cid_src_start = ScriptLines.FindIndex(0, new System.Predicate<string>((new regexMatcher("Case " + xkb.CID.ToString())).Match));
                        if (cid_src_start > -1)
                        {
                            cid_src_end = ScriptLines.FindIndex(cid_src_start + 1, new System.Predicate<string>((new regexMatcher("Case 1\\d\\d\\d")).Match)) - 1; //find next CID
                            if (cid_src_end <= -1)
                                cid_src_end = ScriptLines.FindIndex(cid_src_start, new System.Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1; //Find next "Select Case" end (following 1005)
                        }

                        // RemoveRange takes cid_src_end - cid_src_start lines, the body from the
                        // line after the header through cid_src_end. Example: header 10 and end 14
                        // remove four lines, 11 to 14, and the new body is inserted at 11.
                        ScriptLines.RemoveRange(cid_src_start + 1, cid_src_end - cid_src_start);
                        ScriptLines.InsertRange(cid_src_start + 1, VB_stub);
                        // The break stops at the first button with that CID, so the body is
                        // replaced only once.
                        break;
                    }
                }

                foreach (XKButton xkb in xkd.XKControl.XKbutton)
                {
                    if (xkb.CID == destinationCID)
                    {
                        int cid_src_start = -1; int cid_src_end = -1;

                        cid_src_start = ScriptLines.FindIndex(0, new System.Predicate<string>((new regexMatcher("Case " + xkb.CID.ToString())).Match));
                        if (cid_src_start > -1)
                        {
                            cid_src_end = ScriptLines.FindIndex(cid_src_start + 1, new System.Predicate<string>((new regexMatcher("Case 1\\d\\d\\d")).Match)) - 1; //find next CID
                            if (cid_src_end <= -1)
                                cid_src_end = ScriptLines.FindIndex(cid_src_start, new System.Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1; //Find next "Select Case" end (following 1005)
                        }

                        // The destination's body, found again, is replaced with the copy of the
                        // source body taken before any edit.
                        ScriptLines.RemoveRange(cid_src_start + 1, cid_src_end - cid_src_start);
                        ScriptLines.InsertRange(cid_src_start + 1, srcScriptLines);
                        break;
                    }
                }
            }
            else
            {
                // Swap: the source gets the destination's copied body and the destination gets the
                // source's, each located afresh after the previous replacement.
                foreach (XKButton xkb in xkd.XKControl.XKbutton)
                {
                    if (xkb.CID == sourceCID)
                    {
                        int cid_src_start = -1; int cid_src_end = -1;

                        cid_src_start = ScriptLines.FindIndex(0, new System.Predicate<string>((new regexMatcher("Case " + xkb.CID.ToString())).Match));
                        if (cid_src_start > -1)
                        {
                            cid_src_end = ScriptLines.FindIndex(cid_src_start + 1, new System.Predicate<string>((new regexMatcher("Case 1\\d\\d\\d")).Match)) - 1; //find next CID
                            if (cid_src_end <= -1)
                                cid_src_end = ScriptLines.FindIndex(cid_src_start, new System.Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1; //Find next "Select Case" end (following 1005)
                        }

                        ScriptLines.RemoveRange(cid_src_start + 1, cid_src_end - cid_src_start);
                        ScriptLines.InsertRange(cid_src_start + 1, destScriptLines);
                        break;
                    }
                }

                foreach (XKButton xkb in xkd.XKControl.XKbutton)
                {
                    if (xkb.CID == destinationCID)
                    {
                        int cid_src_start = -1; int cid_src_end = -1;

                        cid_src_start = ScriptLines.FindIndex(0, new System.Predicate<string>((new regexMatcher("Case " + xkb.CID.ToString())).Match));
                        if (cid_src_start > -1)
                        {
                            cid_src_end = ScriptLines.FindIndex(cid_src_start + 1, new System.Predicate<string>((new regexMatcher("Case 1\\d\\d\\d")).Match)) - 1; //find next CID
                            if (cid_src_end <= -1)
                                cid_src_end = ScriptLines.FindIndex(cid_src_start, new System.Predicate<string>((new stringMatcher(MWTAG9_)).Match)) - 1; //Find next "Select Case" end (following 1005)
                        }

                        ScriptLines.RemoveRange(cid_src_start + 1, cid_src_end - cid_src_start);
                        ScriptLines.InsertRange(cid_src_start + 1, srcScriptLines);

                        break;
                    }
                }
            }

            // Joining, rebuilding and reloading the hardware script and software macros happen for
            // both move and swap.
            ScriptLinesToString(ScriptLines, ref sourceOut);
            // ScriptBuild receives the device's PID, UID and DevID together with the new script
            // text.
            _oFormScript.ScriptBuild(xkd.PID, xkd.UID, xkd.DevID, sourceOut);
            LoadMacros_HW_Script(xkd);
            LoadMacros_SW(xkd);

            return;
        }



        /// <summary>
        /// Applies parameter values to the scriplet of the macro line under the caret and rebuilds
        /// that line's display text. In Application mode the software sections (methods and Code)
        /// are rewritten; in Hardware mode the hardware ones (hwmethods and HWCode) are rewritten;
        /// any other mode changes nothing here. The line is marked Edited when values were applied
        /// or when NoParamScriplet is true.
        /// </summary>
        public void UpdateRecorded_Scriplet(SortedList<string, string> paramVals, bool NoParamScriplet)
        {
            ControlLib.MWRichTextBox rtbActive = activeTextBox;
            // The box's Tag names its key state; only the sections written for that state, or for
            // both, take the values, as GetScripletCode picks them.
            string key = rtbActive.Tag.ToString();
            // The zero-based line of the caret is used directly as the index into the macro list
            // for the current scope and key state.
            int lineNumber = rtbActive.GetLineFromCharIndex(rtbActive.GetFirstCharIndexOfCurrentLine());

            List<MacroLine> ml = Recorded[scope][key];  
            MacroLine mlActive = null;
            // When the caret is past the last macro line, mlActive stays null and no line is
            // updated.
            if (ml.Count() - 1 >= lineNumber)
                mlActive = ml[lineNumber];


            if (mlActive != null)
            {
                if (paramVals != null)
                {
                    if (paramVals.Count() > 0)
                    {
                        // One builder collects the display text of every method in every matching
                        // section.
                        StringBuilder sb = new StringBuilder();

                        if (ControlLib.ImageMap.guimode == ControlLib.GUIMode.Application)
                        {
                            foreach (Section section in mlActive.Scriplet.sections)
                            {
                                if (section.methods != null && section.methods.Count() > 0 && (string.IsNullOrEmpty(section.subsection) || string.Compare(section.subsection, key, true) == 0))
                                {
                                    string ScopedCode = section.Code;
                                    // First pass: each method call in the code becomes name(args).
                                    // A parameter whose GUIControl is not the empty string (null
                                    // included) keeps its name as a placeholder for the second
                                    // pass. Other parameters take their stored value, an empty
                                    // string parameter gets two quote characters written back into
                                    // val, and an empty non-string parameter keeps its name.
                                    // Example: Send with a GUI parameter text and delay val 50
                                    // becomes Send(text,50).
                                    foreach (Method method in section.methods)
                                    {
                                        string name = method.name;
                                        string sValue = name + '(';
                                        foreach (Parameter parameter in method.parameters)
                                        {
                                            if (parameter.GUIControl != "")
                                                sValue += parameter.name + ',';
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(parameter.val) || parameter.DataType == "string")
                                                {
                                                    if (string.IsNullOrEmpty(parameter.val) && parameter.DataType == "string") // for <empty_string> string
                                                    {
                                                        parameter.val = "\"\"";
                                                    }
                                                    sValue += parameter.val + ',';
                                                }
                                                else
                                                {
                                                    sValue += parameter.name + ',';
                                                }
                                            }
                                        }
                                        sValue = sValue.TrimEnd(',');
                                        sValue += ')';

                                        // The pattern is greedy, so "name(...)" runs to the last
                                        // ')' on the line. Each method's call is replaced in the
                                        // code as the methods before it left it.
                                        Regex r = new Regex(name + @"\((.+)\)");
                                        ScopedCode = r.Replace(ScopedCode, sValue);
                                    }
                                    section.Code = ScopedCode;
                                }
                            }                            
                            // Second pass: each placeholder name that is a key of paramVals is
                            // replaced by its value across the section's code, using a plain text
                            // replace of every occurrence. The display gains macroname[v1,v2] for
                            // each method.
                            foreach (Section section in mlActive.Scriplet.sections)
                            {
                                if (section.methods != null && section.methods.Count() > 0 && (string.IsNullOrEmpty(section.subsection) || string.Compare(section.subsection, key, true) == 0))
                                {

                                    foreach (Method method in section.methods)
                                    {
                                        sb.Append(mlActive.Scriplet.macroname);
                                        sb.Append('[');
                                        foreach (Parameter parameter in method.parameters)
                                        {
                                            if (paramVals.ContainsKey(parameter.name))
                                            {
                                                section.Code = section.Code.Replace(parameter.name, paramVals[parameter.name]);

                                                // Display values lose their surrounding quotes and
                                                // are flattened to one line by RemoveDoubleQuotes.
                                                sb.Append(RemoveDoubleQuotes(paramVals[parameter.name]) + ',');
                                            }
                                        }
                                        // The trailing comma is trimmed and a ']' closes this
                                        // method's part. Example: macroname Type with the quoted
                                        // value "hi" gives Type[hi], and a second method appends
                                        // another Type[...] to the same text.
                                        string value = sb.ToString();
                                        value = value.TrimEnd(',');
                                        sb = new StringBuilder(value);
                                        sb.Append(']');
                                    }
                                }
                            }
                            // Display and Edited are set here only when paramVals has at least one
                            // entry.
                            mlActive.Display = sb.ToString();
                            mlActive.Edited = true;
                        }

                        else if (ControlLib.ImageMap.guimode == ControlLib.GUIMode.Hardware)
                        {
                            // Hardware mode repeats both passes on hwmethods and HWCode instead.
                            foreach (Section section in mlActive.Scriplet.sections)
                            {
                                if (section.hwmethods != null && section.hwmethods.Count() > 0 && (string.IsNullOrEmpty(section.subsection) || string.Compare(section.subsection, key, true) == 0))
                                {
                                    string ScopedCode = section.HWCode;
                                    foreach (Method method in section.hwmethods)
                                    {
                                        string name = method.name;
                                        string sValue = name + '(';
                                        foreach (Parameter parameter in method.parameters)
                                        {
                                            if (parameter.GUIControl != "")
                                                sValue += parameter.name + ',';
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(parameter.val) || parameter.DataType == "string")
                                                {
                                                    if (string.IsNullOrEmpty(parameter.val) && parameter.DataType == "string") // for <empty_string> string
                                                    {
                                                        parameter.val = "\"\"";
                                                    }
                                                    sValue += parameter.val + ',';
                                                }
                                                else
                                                {
                                                    sValue += parameter.name + ',';
                                                }
                                            }
                                        }
                                        sValue = sValue.TrimEnd(',');
                                        sValue += ')';

                                        Regex r = new Regex(name + @"\((.+)\)");
                                        ScopedCode = r.Replace(ScopedCode, sValue);
                                    }
                                    section.HWCode = ScopedCode;
                                }
                            }
                            //replace parameters with values
                            foreach (Section section in mlActive.Scriplet.sections)
                            {
                                if (section.hwmethods != null && section.hwmethods.Count() > 0 && (string.IsNullOrEmpty(section.subsection) || string.Compare(section.subsection, key, true) == 0))
                                {

                                    foreach (Method method in section.hwmethods)
                                    {
                                        sb.Append(mlActive.Scriplet.macroname);
                                        sb.Append('[');
                                        foreach (Parameter parameter in method.parameters)
                                        {
                                            if (paramVals.ContainsKey(parameter.name))
                                            {
                                                section.HWCode = section.HWCode.Replace(parameter.name, paramVals[parameter.name]);

                                                sb.Append(RemoveDoubleQuotes(paramVals[parameter.name]) + ',');
                                            }
                                        }
                                        string value = sb.ToString();
                                        value = value.TrimEnd(',');
                                        sb = new StringBuilder(value);
                                        sb.Append(']');
                                    }
                                }
                            }
                            mlActive.Display = sb.ToString();
                            mlActive.Edited = true;
                        }
                    }
                }
                // A scriplet without parameters is marked edited even when paramVals is null or
                // empty.
                if (NoParamScriplet)
                {
                    mlActive.Edited = true;
                }
            }
        }
        /// <summary>
        /// True when the string both starts and ends with a double quote character.
        /// </summary>
        private bool StringDoubleQuoted(string source)
        {
            bool result = false;
            if (source.StartsWith("\"") && source.EndsWith("\""))
                result = true;

            return result;
        }

        /// <summary>
        /// Strips one pair of surrounding quotes, replaces double quotes with single quotes, and
        /// turns CRLF into " | " so the value fits on one display line. Example: "a\r\nb" becomes a
        /// | b. The lone string "\"" is no pair, so nothing is stripped from it.
        /// </summary>
        private string RemoveDoubleQuotes(string s)
        {
            if (StringDoubleQuoted(s) && s.Length > 1)
            {
                s = s.Remove(0, 1);
                s = s.Remove(s.Length - 1, 1);
            }
            // Quote replacement runs after the outer pair is stripped, so only quotes inside the
            // value become single quotes.
            ReplaceDQwSQ(ref s);

            if (s.Contains("\r\n"))
                s = s.Replace("\r\n", " | ");

            return s;
        }

        /// <summary>
        /// Gathers, in method order and then parameter order, the section's parameters that have a
        /// non-null, non-empty GUIControl. It reads methods in Application mode and hwmethods in
        /// Hardware mode. Any other mode, or a section without methods, gives an empty list.
        /// </summary>
        private List<Parameter> GetGUIParams(Section section)
        {
            List<Parameter> param = new List<Parameter>();

            if (ControlLib.ImageMap.guimode == ControlLib.GUIMode.Application)
            {
                if (section.methods != null && section.methods.Count() > 0)
                {
                    foreach (Method method in section.methods)
                    {
                        foreach (Parameter parameter in method.parameters)
                        {
                            if ((parameter.GUIControl != null) && (parameter.GUIControl != ""))
                                param.Add(parameter);
                        }

                    }
                }
            }
            else if (ControlLib.ImageMap.guimode == ControlLib.GUIMode.Hardware)
            {
                if (section.hwmethods != null && section.hwmethods.Count() > 0)
                {
                    foreach (Method method in section.hwmethods)
                    {
                        foreach (Parameter parameter in method.parameters)
                        {
                            if ((parameter.GUIControl != null) && (parameter.GUIControl != ""))
                                param.Add(parameter);
                        }

                    }
                }
            }
            return param;
        }

        /// <summary>
        /// True when any key state in any scope of Recorded holds at least one macro line; a null
        /// or empty Recorded gives false.
        /// </summary>
        private bool KeyHasMacro()
        {
            bool IsKeyBound = false;
            if (Recorded != null && Recorded.Count() > 0)
            {
                foreach (KeyValuePair<Scope, SortedDictionary<string, List<MacroLine>>> kvp in Recorded)
                {
                    foreach (KeyValuePair<string, List<MacroLine>> kvp2 in kvp.Value)
                    {
                        if (kvp2.Value.Count() > 0)
                            IsKeyBound = true;
                    }
                }
            }
            return IsKeyBound;
        }

        /// <summary>
        /// Looks only in the current scope and matches scriplets by macroname alone, so the same
        /// scriplet on any key state of that scope counts.
        /// </summary>
        private bool KeyHasScriplet(Scriplet scriptlet)
        {
            bool IsKeyBound = false;
            if (Recorded != null && Recorded.Count() > 0)
            {
                foreach (KeyValuePair<string, List<MacroLine>> kvp in Recorded[scope])
                {
                    foreach (MacroLine macroLine in kvp.Value)
                    {
                        if (macroLine.Scriplet != null && macroLine.Scriplet.macroname == scriptlet.macroname)
                            IsKeyBound = true;
                    }
                }
            }
            return IsKeyBound;
        }

        /// <summary>
        /// True when any recorded line, in any scope and key state, uses a scriplet flagged
        /// wholekey.
        /// </summary>
        private bool KeyHasWholeKeyMacro()
        {
            bool IsKeyWholeKeyBound = false;
            if (Recorded != null && Recorded.Count() > 0)
            {
                foreach (KeyValuePair<Scope, SortedDictionary<string, List<MacroLine>>> kvp in Recorded)
                {
                    foreach (KeyValuePair<string, List<MacroLine>> kvp2 in kvp.Value)
                    {
                        // Indexing kvp.Value with kvp2.Key gives the same list that kvp2.Value
                        // already holds.
                        List<MacroLine> ml = kvp.Value[kvp2.Key];
                        foreach (MacroLine macroLine in ml)
                        {
                            if (macroLine.Scriplet != null && macroLine.Scriplet.wholekey)
                                IsKeyWholeKeyBound = true;
                        }
                    }
                }
            }
            return IsKeyWholeKeyBound;
        }
    }
}
