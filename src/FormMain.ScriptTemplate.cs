/*
 * Builds and edits the Visual Basic style device scripts as lists of lines joined with CRLF.
 * GetScriptSource loads a script file as UTF-16 text. FillScripTemplate fills a template read from
 * a StreamReader in a fixed order: it reads the lines, replaces the descriptor line, and, only
 * when no template file exists yet, adds Select Case blocks for each button, analog and
 * string-data CID. One overload takes a Device and the other an XKDevice. AddMultiKey tags the
 * Case lines of a group of CIDs with a numbered marker, and GetScripletCode turns one macro line
 * into code lines for the current ImageMap.guimode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Permissions;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Media;
using ControlLib;
using Microsoft.VisualBasic;

using ArrayList = System.Collections.ArrayList;
using Timer = System.Windows.Forms.Timer;

namespace MW3
{
    public partial class FormMain : Form, PIEHid32Net.PIEDataHandler, PIEHid32Net.PIEErrorHandler, Interfaces.MW3
    {
        /// <summary>
        /// Marks the Case lines of the given CIDs as one group and returns the edited script. It
        /// takes a new number N one above the highest "-mNm-" marker already present. It appends
        /// "-mNm-" to the main CID's Case line and "-mN-" to the others. Example: markers -m2m- and
        /// -m5m- with cids {3,7} give N = 6, "Case 3 -m6m-" and "Case 7 -m6-".
        /// </summary>
        public string AddMultiKey(int PID_d, int UID_d, string ssource, List<int> cids)
        {
            int[] array = cids.ToArray();
            // The loop leaves hwcid as the smallest CID in the list; with an empty list it stays
            // 9999.
            int hwcid = 9999;
            foreach (int i in cids) {
                if (i < hwcid) hwcid = i;
            }
            int mk = 0;
            // Splits on CRLF, the line end that the generated scripts use.
            List<string> script = new List<string>(Regex.Split(ssource, "\r\n"));
            if (Regex.IsMatch(ssource, "-m[0-9]+m-"))
            {
                foreach (Match m in Regex.Matches(ssource, "-m[0-9]+m-"))
                {
                    // Takes the digits between the first and last 'm' of a match, so "-m12m-"
                    // gives 12; Convert.ToInt16 throws for a number above 32767.
                    int km = Convert.ToInt16(m.Value.Substring(m.Value.IndexOf("m") + 1, m.Value.LastIndexOf("m") - m.Value.IndexOf("m") - 1));
                    if (km > mk) mk = km;
                }
            }
            // With no markers mk becomes 1. Only "-mNm-" forms are counted by the regex, so the
            // "-mN-" tags added below never raise the next number.
            mk++;
            int index = 0;
            int ncid = 0;
            // Because hwcid is the list minimum, every branch ends with ncid equal to the smallest
            // CID. With an empty list array.Min() throws InvalidOperationException.
            if (hwcid > 0) //If Hardware Wide CID Specified
            {
                if (Array.BinarySearch(array, hwcid) >= 0)
                {
                    ncid = hwcid;
                    // FindIndex gives -1 when no line matches, and the list indexer below then
                    // throws ArgumentOutOfRangeException.
                    index = script.FindIndex(0, new stringMatcher("Case " + ncid.ToString()).Match);
                }
                else
                {
                    ncid = array.Min();
                    index = script.FindIndex(0, new stringMatcher("Case " + ncid.ToString()).Match);
                }
            }
            else
            {
                ncid = array.Min();
                index = script.FindIndex(0, new stringMatcher("Case " + ncid.ToString()).Match);
            } //switch to the main case 
            script[index] += " -m" + mk + "m-"; //this is the case we want to activate first, add the marker (but set live)
            foreach (int i in array)
            {
                if (i != ncid)
                {
                    int subindex = script.FindIndex(0, new stringMatcher("Case " + i.ToString()).Match);
                    script[subindex] += " -m" + mk + "-"; //set those we woudln't want to be live yet
                }
            }
            // ScriptLinesToString gets the edited lines and ssource by ref; ssource is returned
            // after that call.
            ScriptLinesToString(script, ref ssource);
            return ssource;
        }
        /// <summary>
        /// Returns the file's text decoded as UTF-16 little-endian, or null when the file is absent
        /// or reading fails.
        /// </summary>
        public string GetScriptSource(string Path_DevScript)
        {
            string DevScript = null;
            if (File.Exists(Path_DevScript))
            {
                FileStream fs = File.OpenRead(Path_DevScript);
                try
                {
                    // Any exception while reading or decoding is caught and ignored, leaving
                    // DevScript null.
                    byte[] b = new byte[Convert.ToInt32(fs.Length)];
                    fs.Read(b, 0, Convert.ToInt32(fs.Length));
                    // Drops the first two bytes, the byte order mark of a UTF-16 LE file. A file
                    // shorter than two bytes gives a negative array size; that exception is caught
                    // and null is returned.
                    byte[] c = new byte[b.Length - 2];
                    Array.Copy(b, 2, c, 0, b.Length - 2);
                    DevScript = System.Text.Encoding.Unicode.GetString(c);
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    // Runs on every path, so the stream is closed even when reading fails.
                    if (fs != null) fs.Dispose();
                }
            }
            return DevScript;
        }
        /// <summary>
        /// Produces script text for a Device from a template. TemplateFileExists false also adds an
        /// empty Case block for every input CID; true only rewrites the descriptor line.
        /// </summary>
        string FillScripTemplate(StreamReader raw, Device device, int UID, bool TemplateFileExists)
        {
            int pid = -1;
            //Get the current PID
            if (device.Type == 2) {
                // If the override PID is not above zero, the loop takes a default mode's PID; with
                // several defaults the last one wins. pid stays -1 when there is no default.
                if (device.ReflectorModePID > 0) pid = device.ReflectorModePID;
                else { foreach (Mode mode in device.modes) { if (mode.Default) pid = mode.PID; } }
            } else {
                // Other devices take their software mode PID, else the default mode's PID.
                if (device.SoftwareModePID > 0) pid = device.SoftwareModePID;
                else { foreach (Mode mode in device.modes) { if (mode.Default) pid = mode.PID; } }
            }
            List<Button> buttons = device.input.generalData.buttons;
            List<Analog> analogs = device.input.generalData.analogs;
            List<StringDataByte> strings = device.input.generalData.stringDataBytes;
            StringBuilder NewScript = new StringBuilder();
            List<string> OriScript = new List<string>();
            
            // Each list is the block inserted beneath one Case. The button block is three template
            // lines indented with AddTabTo at level 3. The analog and string blocks are a single
            // Environment.NewLine entry, so each of those cases gets a blank line under it.
            List<string> BCases = new List<string>();
            List<string> AnalogCases = new List<string>();
            List<string> SCases = new List<string>();
            
            //Prepare Template
            string lineraw = "";
            // Reads until ReadLine returns null at the end of the stream; the reader is not closed
            // here.
            while (lineraw != null) { lineraw = raw.ReadLine(); if (lineraw != null) OriScript.Add(lineraw); }
            BCases.Add(AddTabTo(TXT_IF_PRESS,3));BCases.Add(AddTabTo(TXT_IF_RELEASE,3));BCases.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE,3));
            AnalogCases.Add(Environment.NewLine); SCases.Add(Environment.NewLine);
            //End Preparation

            //Add Device Descriptor
            int index = OriScript.FindIndex(0, new stringMatcher(MWTAG8).Match);
            // The MWTAG8 line is replaced by the descriptor array {pid, -1, UID}. With no MWTAG8
            // line, index is -1 and RemoveAt throws.
            OriScript.RemoveAt(index);
            OriScript.Insert(index, "\tDim MyDevice As Integer() = {" + pid + ", " + -1 + ", " + UID + "} 'Device Descriptor " + MWTAG8);
            //End addition of Descriptors
            if (!TemplateFileExists)
            {
                //ADD DEVICE INPUT CASES only if it's not been defined already!!!
                #region Add CASE to each input of Button Group
                //Add Cases to the Button and the String Data Check
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG4).Match) + 2;
                // Select Case goes two lines below the MWTAG4 line. The closing tag is searched
                // after this insert, so its index already reflects the shift, and End Select lands
                // one line above MWTAG4_.
                OriScript.Insert(index, "\t\tSelect Case CID 'Button Check Start [MWTAG9]");
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG4_).Match) - 1;
                OriScript.Insert(index, "\t\tEnd Select 'Button Check End [/MWTAG9]");
                index = OriScript.FindIndex(new stringMatcher(MWTAG9).Match) + 1;
                for (int i = 0; i < buttons.Count(); i++)
                {
                    OriScript.Insert(index, "\t\tCase " + (buttons[i].cid).ToString() + " '" + buttons[i].Name);
                    OriScript.InsertRange(index + 1, BCases);
                    // Each button adds four lines, its Case plus the three BCases lines, so index
                    // += 4 keeps buttons in list order. Buttons with CIDs 1 and 2 give Case 1,
                    // three lines, Case 2, three lines.
                    index += 4;
                }
                #endregion
                #region Add CASE to each input of the Analog Group
                //Add Cases to the Analog and the String Data Check
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG7).Match) + 2;
                OriScript.Insert(index, "\t\tSelect Case CID 'Analog Check Start [MWTAG13]");
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG7_).Match) - 1;
                OriScript.Insert(index, "\t\tEnd Select 'Analog Check End [/MWTAG13]");
                index = OriScript.FindIndex(new stringMatcher(MWTAG13).Match) + 1;
                int k = 0; //k only set if cid is different to the last one
                for (int i = 0; i < analogs.Count(); i++)
                {
                    // Only neighbouring entries with the same CID collapse. CIDs 5,5,6 give Case 5
                    // and Case 6, but 5,6,5 give three cases. A CID of 0 never gets a case because
                    // it equals k's starting value.
                    if (k != analogs[i].CID)
                    {
                        k = analogs[i].CID;
                        OriScript.Insert(index, "\t\tCase " + (analogs[i].CID).ToString() + " '" + analogs[i].Name);
                        OriScript.InsertRange(index + 1, AnalogCases);
                        // A Case line plus its one blank entry is two list items.
                        index += 2;
                    }
                }
                #endregion
                #region Add CASE to each input of the String Data Group
                //Add Cases to the Button and the String Data Check
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG6).Match) + 2;
                OriScript.Insert(index, "\t\tSelect Case CID 'String Data Check Start [MWTAG14]");
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG6_).Match) - 1;
                OriScript.Insert(index, "\t\tEnd Select 'String Data Check End [/MWTAG14]");
                index = OriScript.FindIndex(new stringMatcher(MWTAG14).Match) + 1;
                int l = 0; //l only set if cid is different to the last one
                for (int i = 0; i < strings.Count(); i++)
                {
                    // Same rule as the analog group: one case per run of equal CIDs, none for CID
                    // 0.
                    if (l != strings[i].CID)
                    {
                        l = strings[i].CID;
                        OriScript.Insert(index, "\t\tCase " + (strings[i].CID).ToString() + " '" + strings[i].Name);
                        OriScript.InsertRange(index + 1, SCases);
                        index += 2;
                    }
                }
                #endregion
            }
            // Lines are joined with CRLF, the scripts' line end, so the output ends with one.
            foreach (string line in OriScript) { NewScript.Append(line).Append("\r\n"); }
            return NewScript.ToString();
        }
        /// <summary>
        /// Same steps as the Device overload. The descriptor takes PID and UID directly from the
        /// XKDevice, and the cases come from its XKControl button, analog and string lists.
        /// </summary>
        string FillScripTemplate(StreamReader raw, XKDevice xkd, bool TemplateFileExists)
        {
            StringBuilder NewScript = new StringBuilder();
            List<string> OriScript = new List<string>();

            List<string> BCases = new List<string>();
            List<string> AnalogCases = new List<string>();
            List<string> SCases = new List<string>();

            //Prepare Template
            string lineraw = "";
            while (lineraw != null) { lineraw = raw.ReadLine(); if (lineraw != null) OriScript.Add(lineraw); }
            BCases.Add(AddTabTo(TXT_IF_PRESS, 3)); BCases.Add(AddTabTo(TXT_IF_RELEASE, 3)); BCases.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 3));
            AnalogCases.Add(Environment.NewLine); SCases.Add(Environment.NewLine);
            //End Preparation

            //Add Device Descriptor
            int index = OriScript.FindIndex(0, new stringMatcher(MWTAG8).Match);
            OriScript.RemoveAt(index);
            OriScript.Insert(index, "\tDim MyDevice As Integer() = {" + xkd.PID + ", " + -1 + ", " + xkd.UID + "} 'Device Descriptor " + MWTAG8);
            //End addition of Descriptors

            if (!TemplateFileExists)
            {
                #region Add CASE to each input of Button Group
                //Add Cases to the Button and the String Data Check
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG4).Match) + 2;
                OriScript.Insert(index, "\t\tSelect Case CID 'Button Check Start [MWTAG9]");
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG4_).Match) - 1;
                OriScript.Insert(index, "\t\tEnd Select 'Button Check End [/MWTAG9]");
                index = OriScript.FindIndex(new stringMatcher(MWTAG9).Match) + 1;
                for (int i = 0; i < xkd.XKControl.XKbutton.Count(); i++)
                {
                    OriScript.Insert(index, "\t\tCase " + (xkd.XKControl.XKbutton[i].CID).ToString() + " '" + xkd.XKControl.XKbutton[i].Name);
                    OriScript.InsertRange(index + 1, BCases);
                    // Four lines per button, the Case and the three BCases lines.
                    index += 4;
                }
                #endregion
                #region Add CASE to each input of the Analog Group
                //Add Cases to the Analog and the String Data Check
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG7).Match) + 2;
                OriScript.Insert(index, "\t\tSelect Case CID 'Analog Check Start [MWTAG13]");
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG7_).Match) - 1;
                OriScript.Insert(index, "\t\tEnd Select 'Analog Check End [/MWTAG13]");
                index = OriScript.FindIndex(new stringMatcher(MWTAG13).Match) + 1;
                int k = 0; //k only set if cid is different to the last one
                for (int i = 0; i < xkd.XKControl.XKanalog.Count(); i++)
                {
                    if (k != xkd.XKControl.XKanalog[i].CID)
                    {
                        k = xkd.XKControl.XKanalog[i].CID;
                        OriScript.Insert(index, "\t\tCase " + (xkd.XKControl.XKanalog[i].CID).ToString() + " '" + xkd.XKControl.XKanalog[i].Name);
                        OriScript.InsertRange(index + 1, AnalogCases);
                        index += 2;
                    }
                }
                #endregion
                #region Add CASE to each input of the String Data Group
                //Add Cases to the Button and the String Data Check
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG6).Match) + 2;
                OriScript.Insert(index, "\t\tSelect Case CID 'String Data Check Start [MWTAG14]");
                index = OriScript.FindIndex(0, new stringMatcher(MWTAG6_).Match) - 1;
                OriScript.Insert(index, "\t\tEnd Select 'String Data Check End [/MWTAG14]");
                index = OriScript.FindIndex(new stringMatcher(MWTAG14).Match) + 1;
                int l = 0; //l only set if cid is different to the last one
                for (int i = 0; i < xkd.XKControl.XKString.Count(); i++)
                {
                    // Consecutive entries sharing a CID get one case, and CID 0 gets none, as in
                    // the analog loop.
                    if (l != xkd.XKControl.XKString[i].CID)
                    {
                        l = xkd.XKControl.XKString[i].CID;
                        OriScript.Insert(index, "\t\tCase " + (xkd.XKControl.XKString[i].CID).ToString() + " '" + xkd.XKControl.XKString[i].Name);
                        OriScript.InsertRange(index + 1, SCases);
                        index += 2;
                    }
                }
                #endregion
            }
            foreach (string line in OriScript) { NewScript.Append(line).Append("\r\n"); }
            return NewScript.ToString();
        }
        /// <summary>
        /// Returns true when the string holds any non-space character and false for empty or
        /// spaces only. Callers drop lines that return false.
        /// </summary>
        private bool ContainsNonSpace(string raw)
        {
            bool b = false;
            if (raw == string.Empty)
            {
                b = false;
            }
            else
            {
                // Only the space character counts as blank here; a tab or a carriage return makes
                // the line count as non-blank.
                foreach (char c in raw) { if (c != ' ') { b = true; break; } }
            }
            return b;
        }
        /// <summary>
        /// Converts one macro line into code lines for the current ImageMap.guimode. The lines come
        /// from its scriplet sections or, when it has no scriplet, from its Details text.
        /// </summary>
        private List<string> GetScripletCode(MacroLine m, ref bool legitMacro, string subsection)
        {
            List<string> codes = new List<string>();
            // Display empty, "Text" or "Shortcut" sets legitMacro to false and returns null, so
            // callers must check for null. In every other case legitMacro is left as passed in.
            if (m.Display == string.Empty || m.Display == "Text" || m.Display == "Shortcut") { legitMacro = false; return null; }
            if (m.Scriplet != null)//If Scriplet invoked
            {
                foreach (Section s in m.Scriplet.sections)
                {
                    // Subsections are compared ignoring case. Each matching section appends its
                    // own block, so two matching sections produce two blocks.
                    if ((!string.IsNullOrEmpty(s.subsection) && string.Compare(s.subsection, subsection, true) == 0) || string.IsNullOrEmpty(s.subsection))
                    //Only use scripts that match GUI mode or which are blank (meaning can be used by both HWMode or SWMode)
                    {
                        string ScripCode = "";
                        // Software mode uses Code and Hardware mode uses HWCode. In any other mode
                        // ScripCode stays empty and neither branch below adds lines.
                        if (ImageMap.guimode == GUIMode.Software) { ScripCode = s.Code.TrimStart(new char[2] { ' ', '\n' }); }
                        else if (ImageMap.guimode == GUIMode.Hardware) { ScripCode = s.HWCode.TrimStart(new char[2] { ' ', '\n' }); }
                        ScripCode = ScripCode.TrimEnd(new char[2] { ' ', '\n' });
                        // Spaces and newlines were trimmed at both ends before this split on "\n".
                        // In the removal loop, i-- re-checks the entry that shifted into the
                        // removed slot.
                        List<string> temp = new List<string>(Regex.Split(ScripCode, "\n"));
                        //Remove empty entries:
                        for (int i = 0; i < temp.Count(); i++) { if (!ContainsNonSpace(temp[i])) { temp.RemoveAt(i); i--; } }
                        //Removing tabulations at start (that used by the scriplet editor)
                        for (int i = 0; i < temp.Count(); i++) { temp[i] = temp[i].TrimStart(new char[1] { ' ' }); }
                        if (ImageMap.guimode == GUIMode.Software)
                        {
                            // Software mode wraps the block in Visual Basic comment lines, so a
                            // Display of "Copy" gives '<Copy>, the code, then '</Copy>.
                            codes.Add("'<" + m.Display + ">");
                            codes.AddRange(temp);
                            codes.Add("'</" + m.Display + ">");
                        }
                        else if (ImageMap.guimode == GUIMode.Hardware)
                        {
                            // Hardware mode adds the lines bare unless wholekey is set. Then the
                            // wrapper comments also carry a tab and HWTAG4 or HWTAG4_.
                            if (!m.Scriplet.wholekey) codes.AddRange(temp);
                            else
                            {
                                codes.Add("'<" + m.Display + ">" + '\t' + HWTAG4);
                                codes.AddRange(temp);
                                codes.Add("'</" + m.Display + ">" + '\t' + HWTAG4_);
                            }
                        }
                    }

                }
            }
            else //Invoking plain Text output
            {
                // Plain text splits Details on Environment.NewLine rather than "\n". Leading
                // whitespace is removed with TrimLeadingWhiteSpaces instead of trimming spaces
                // only.
                List<string> temp = new List<string>(Regex.Split(m.Details, Environment.NewLine));
                //Remove empty entries:
                for (int i = 0; i < temp.Count(); i++) { if (!ContainsNonSpace(temp[i])) { temp.RemoveAt(i); i--; } }
                //Removing tabulations at start (that used by the scriplet editor)
                for (int i = 0; i < temp.Count(); i++) { temp[i] = TrimLeadingWhiteSpaces(temp[i]); }
                if (ImageMap.guimode == GUIMode.Software)
                {
                    codes.Add("'<" + m.Display + ">");
                    codes.AddRange(temp);
                    codes.Add("'</" + m.Display + ">");
                }
                else if (ImageMap.guimode == GUIMode.Hardware)
                {
                    // In hardware mode plain text is never wrapped in tag comments.
                    codes.AddRange(temp);
                }
            }
            // The list can be empty, for example when no section's subsection matches.
            return codes;
        }
    }
}
