/*
 * Reads a device's script text and turns the tagged sections of each button's case into macro
 * records for the button graphics. For hardware macros it also builds space-separated hex token
 * strings for each button, layer and key state. LoadMacros_HW_Script walks each button's hardware
 * section and splits it into down and up parts. It gathers each part's steps with AddHWMacro, then
 * turns key steps into hex through scantohid and command lines through the HWMacroToHex overload
 * that takes a ref string. The HWMacroToHex overload taking a CiD, and the whole-key branches,
 * parse an embedded script with the same layer, down and up rules. LoadMacros_SW finds each
 * button's case by regex and records the down and up macros named by AddMacro2, with the
 * application and layer they sit under.
 */
using System;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Microsoft.JScript;
// XK
using System.Windows.Forms;
using ControlLib;
// Permissions
using System.Security;
using System.Security.Principal;

namespace MW3
{
    public partial class FormMain : Form, PIEHid32Net.PIEDataHandler, PIEHid32Net.PIEErrorHandler, Interfaces.MW3
    {
        // ADVANCED CONFIGURATION

        private void HWMacroToHex(int CiD, List<string> codeLines)
        {
            // Parses a script holding Layer_1 and Layer_2 sections, each split into a down part
            // and an up part, and passes one hex string per layer and key state for button CiD to
            // PopulateHWMACROS_Scr. A layer or part whose tag is missing is skipped, and -1 marks
            // a tag not found.
            int i_hw_IL_1_begin = -1;
            int i_hw_IL_2_begin = -1;

            // expand
            for (int i = 0; i < codeLines.Count(); i++)
            {
                // The loop visits every line and overwrites on each hit, so the last line carrying
                // HWTAG1 and a layer name wins. Because of the else, a line naming both layers
                // counts only as Layer_1.
                if (codeLines[i].Contains(HWTAG1) && codeLines[i].Contains("Layer_1"))
                    i_hw_IL_1_begin = i;
                else if (codeLines[i].Contains(HWTAG1) && codeLines[i].Contains("Layer_2"))
                    i_hw_IL_2_begin = i;
            }

            if (i_hw_IL_1_begin > -1)
            {
                int i_hw_IL_1_Down_begin = -1;
                int i_hw_IL_1_Down_end = -1;

                int i_hw_IL_1_Up_begin = -1;
                int i_hw_IL_1_Up_end = -1;

                int i_hw_IL_1_end = -1;
                if (i_hw_IL_2_begin > -1)
                    i_hw_IL_1_end = i_hw_IL_2_begin - 1;
                else
                    i_hw_IL_1_end = codeLines.Count() - 1;

                // The bound is exclusive, so the layer's last line is never checked for a down or
                // up tag; as above, a later tag overwrites an earlier one.
                for (int i = i_hw_IL_1_begin; i < i_hw_IL_1_end; i++)
                {
                    if (codeLines[i].Contains(HWTAG2))
                        i_hw_IL_1_Down_begin = i;
                    else if (codeLines[i].Contains(HWTAG3))
                        i_hw_IL_1_Up_begin = i;
                }

                if (i_hw_IL_1_Down_begin > -1)
                {
                    if (i_hw_IL_1_Up_begin > -1)
                        i_hw_IL_1_Down_end = i_hw_IL_1_Up_begin - 1;
                    else
                        i_hw_IL_1_Down_end = i_hw_IL_1_end;
                }

                if (i_hw_IL_1_Up_begin > -1)
                {
                    // The up part always runs to the layer's end, so any text after it up to the
                    // next layer tag belongs to it.
                    i_hw_IL_1_Up_end = i_hw_IL_1_end;
                }

                string hw_macro_line1 = ""; //holds the temp value of the entire translated macro line

                //down
                if (i_hw_IL_1_Down_begin > -1 && i_hw_IL_1_Down_end > -1)
                {
                    for (int i = i_hw_IL_1_Down_begin; i <= i_hw_IL_1_Down_end; i++)
                    {
                        // Only lines that start with 'HW. once leading whitespace is trimmed are
                        // translated, so tag lines and other text in the range add nothing. Each
                        // call passes one line and the same accumulated string, so a Repeat line
                        // anywhere in the part puts FB at the front of the whole result.
                        string hwmacroline = TrimLeadingWhiteSpaces(codeLines[i]);

                        if (hwmacroline.StartsWith("'HW."))
                            HWMacroToHex(new List<string> { hwmacroline }, ref hw_macro_line1);

                    }

                    // This call is made even when no line in the range was translated, in which
                    // case an empty string is passed for the Layer_1 press.
                    PopulateHWMACROS_Scr(hw_macro_line1, CiD, "Layer_1", KeyState.Press);
                }

                //up
                hw_macro_line1 = "";
                // The string is reset so the release result holds only bytes from the up part and
                // none from the down part.
                if (i_hw_IL_1_Up_begin > -1 && i_hw_IL_1_Up_end > -1)
                {
                    for (int i = i_hw_IL_1_Up_begin; i <= i_hw_IL_1_Up_end; i++)
                    {
                        string hwmacroline = TrimLeadingWhiteSpaces(codeLines[i]);

                        if (hwmacroline.StartsWith("'HW."))
                            HWMacroToHex(new List<string> { hwmacroline }, ref hw_macro_line1);

                    }

                    // The release result is passed under the same layer name as the press, so the
                    // two differ only by KeyState.
                    PopulateHWMACROS_Scr(hw_macro_line1, CiD, "Layer_1", KeyState.Release);
                }
            }

            // Layer_2 always runs from its tag to the last line of the list, and its down and up
            // parts follow the same rules and the same exclusive tag search as Layer_1.
            if (i_hw_IL_2_begin > -1)
            {
                int i_hw_IL_2_Down_begin = -1;
                int i_hw_IL_2_Down_end = -1;

                int i_hw_IL_2_Up_begin = -1;
                int i_hw_IL_2_Up_end = -1;

                int i_hw_IL_2_end = codeLines.Count() - 1;

                for (int i = i_hw_IL_2_begin; i < i_hw_IL_2_end; i++)
                {
                    if (codeLines[i].Contains(HWTAG2))
                        i_hw_IL_2_Down_begin = i;
                    else if (codeLines[i].Contains(HWTAG3))
                        i_hw_IL_2_Up_begin = i;
                }

                if (i_hw_IL_2_Down_begin > -1)
                {
                    if (i_hw_IL_2_Up_begin > -1)
                        i_hw_IL_2_Down_end = i_hw_IL_2_Up_begin - 1;
                    else
                        i_hw_IL_2_Down_end = i_hw_IL_2_end;
                }

                if (i_hw_IL_2_Up_begin > -1)
                {
                    i_hw_IL_2_Up_end = i_hw_IL_2_end;
                }

                string hw_macro_line1 = ""; //holds the temp value of the entire translated macro line

                //down
                if (i_hw_IL_2_Down_begin > -1 && i_hw_IL_2_Down_end > -1)
                {
                    for (int i = i_hw_IL_2_Down_begin; i <= i_hw_IL_2_Down_end; i++)
                    {
                        string hwmacroline = TrimLeadingWhiteSpaces(codeLines[i]);

                        if (hwmacroline.StartsWith("'HW."))
                            HWMacroToHex(new List<string> { hwmacroline }, ref hw_macro_line1);

                    }

                    // As with Layer_1, the call is made even when the range held no 'HW. line.
                    PopulateHWMACROS_Scr(hw_macro_line1, CiD, "Layer_2", KeyState.Press);
                }

                //up
                hw_macro_line1 = "";
                if (i_hw_IL_2_Up_begin > -1 && i_hw_IL_2_Up_end > -1)
                {
                    for (int i = i_hw_IL_2_Up_begin; i <= i_hw_IL_2_Up_end; i++)
                    {
                        string hwmacroline = TrimLeadingWhiteSpaces(codeLines[i]);

                        if (hwmacroline.StartsWith("'HW."))
                            HWMacroToHex(new List<string> { hwmacroline }, ref hw_macro_line1);

                    }

                    PopulateHWMACROS_Scr(hw_macro_line1, CiD, "Layer_2", KeyState.Release);
                }
            }
        }

        /// <summary>
        /// Translates each 'HW. command line in codeLines into hex tokens, each followed by a
        /// space, and appends them to HWMacroLine. Unrecognised commands, wrong argument counts and
        /// unmatched argument values add nothing. Callers pass one line at a time and keep the
        /// accumulated string across calls.
        /// </summary>
        private void HWMacroToHex(List<String> codeLines, ref string HWMacroLine)
        {
            string StayDown = "";
            // The match need not start the line, and the dot after HW is unescaped, so it accepts
            // any character. Group 1 is the command name and group 3 is the text between the first
            // parenthesis and the last ')' on the line, because .+ is greedy. Example:
            // 'HW.insertDelay(250) gives command insertDelay and arguments 250.
            string pattern = @"HW.([A-Za-z0-9_]+)(\((.+)\))?";
            foreach (string code_line in codeLines)
            {
                string HWCommand = null;
                string HWCommandArgs = null;
                List<string> HWCommandArgs2 = null;

                // Instantiate the regular expression object.
                Match m = Regex.Match(code_line, pattern);

                // Check the match.
                if (m.Success)
                {
                    // A successful match of this pattern always reports four groups (the whole
                    // match plus three), so both count checks pass. Without parentheses group 3 is
                    // empty and HWCommandArgs2 stays null.
                    if (m.Groups.Count >= 2)
                        HWCommand = m.Groups[1].Value;
                    
                    if (m.Groups.Count >= 4)
                    {
                        HWCommandArgs = m.Groups[3].Value;
                        // Arguments are split on every comma with no trimming and no regard for
                        // quotes, so text compared directly below must match exactly. A space
                        // before true, as in "Left", true, matches neither branch.
                        if (!string.IsNullOrEmpty(HWCommandArgs))
                            HWCommandArgs2 = new List<string>(Regex.Split(HWCommandArgs, ","));
                    }
                }

                if (!string.IsNullOrEmpty(HWCommand))
                {

                    // Command names and argument values are compared case-sensitively with ==.
                    if (HWCommand == "sendMouseClick")
                    {
                        if (HWCommandArgs2 != null && HWCommandArgs2.Count == 2)
                        {
                            // Button names must keep their double quotes. true appends F0 and the
                            // button's code: Left 00, Right 01, Middle 02, XButton1 03, XButton2
                            // 04. false appends the same pair after FE, the prefix the key
                            // translation in LoadMacros_HW_Script puts before a code whose state
                            // is 0. Any other second argument adds nothing.
                            if (HWCommandArgs2[0] == "\"Left\"")
                                if (HWCommandArgs2[1] == "true")
                                    StayDown += "F0 00 ";
                                else if (HWCommandArgs2[1] == "false")
                                    StayDown += "FE F0 00 ";
                            if (HWCommandArgs2[0] == "\"Right\"")
                                if (HWCommandArgs2[1] == "true")
                                    StayDown += "F0 01 ";
                                else if (HWCommandArgs2[1] == "false")
                                    StayDown += "FE F0 01 ";
                            if (HWCommandArgs2[0] == "\"Middle\"")
                                if (HWCommandArgs2[1] == "true")
                                    StayDown += "F0 02 ";
                                else if (HWCommandArgs2[1] == "false")
                                    StayDown += "FE F0 02 ";
                            if (HWCommandArgs2[0] == "\"XButton1\"")
                                if (HWCommandArgs2[1] == "true")
                                    StayDown += "F0 03 ";
                                else if (HWCommandArgs2[1] == "false")
                                    StayDown += "FE F0 03 ";
                            if (HWCommandArgs2[0] == "\"XButton2\"")
                                if (HWCommandArgs2[1] == "true")
                                    StayDown += "F0 04 ";
                                else if (HWCommandArgs2[1] == "false")
                                    StayDown += "FE F0 04 ";
                        }
                    }
                    else if (HWCommand == "MouseMoveRelative")
                    {
                        if (HWCommandArgs2 != null && HWCommandArgs2.Count == 2)
                        {
                            byte x = 0;
                            byte y = 0;
                            try
                            {
                                // Values outside -128..127 make ToSByte throw. The empty catch
                                // then leaves that coordinate at 0, so an out-of-range move is
                                // sent as no move along it; the other coordinate is converted on
                                // its own. An in-range negative value keeps its two's-complement
                                // bits through the byte cast: -5 becomes byte 251.
                                x = (byte)System.Convert.ToSByte(System.Convert.ToInt16(CleanInput(HWCommandArgs2[0])));
                            }
                            catch
                            {
                            }
                            try
                            {
                                y = (byte)System.Convert.ToSByte(System.Convert.ToInt16(CleanInput(HWCommandArgs2[1])));
                            }
                            catch
                            {
                            }
                            // X always goes after F4 and Y after F5 once the argument count is
                            // two, even when a conversion failed and left 0.
                            StayDown += "F4 " + BinToHex(x) + ' ';
                            StayDown += "F5 " + BinToHex(y) + ' ';
                        }
                    }
                    else if (HWCommand == "sendMouseWheel")
                    {
                        // The wheel amount uses the same signed-byte conversion as a relative
                        // move: -1 becomes byte 255, and anything outside -128..127 becomes 0. The
                        // result is appended after F7.
                        if (HWCommandArgs2 != null && HWCommandArgs2.Count == 1)
                        {
                            byte z = 0;
                            try
                            {
                                z = (byte)System.Convert.ToSByte(System.Convert.ToInt16(CleanInput(HWCommandArgs2[0])));
                            }
                            catch
                            {
                            }
                            StayDown += "F7 " + BinToHex(z) + ' ';
                        }
                    }
                    else if (HWCommand == "Repeat")
                    {
                        // Any arguments are ignored. FB is put in front of everything HWMacroLine
                        // holds so far, and the return stops any later lines in the same list from
                        // being translated. Example: "F0 00 FE F0 00 " becomes "FB F0 00 FE F0 00
                        // ".
                        HWMacroLine = "FB " + HWMacroLine;
                        return;
                    }
                    else if (HWCommand == "insertDelay")
                    {
                        if (HWCommandArgs2 != null && HWCommandArgs2.Count == 1)
                        {
                            byte delay = 0;
                            try
                            {
                                // The device counts delay in 10 ms units, and integer division
                                // drops the remainder: 250 ms gives 25, and 255 ms also gives 25.
                                // Anything from 2560 ms up gets the longest delay a step holds,
                                // 255 (2550 ms); a negative value fails ToByte and leaves the
                                // delay at 0.
                                delay = System.Convert.ToByte(System.Math.Min(System.Convert.ToInt16(CleanInput(HWCommandArgs2[0])) / 10, 255));//hid units are 10 ms
                            }
                            catch
                            {
                            }
                            // The FD pair is appended even when the conversion failed, carrying a
                            // delay of 0.
                            StayDown += "FD " + BinToHex(delay) + ' ';
                        }
                    }
                    else if (HWCommand == "LayerToggle")
                    {
                        // Only the first argument is read, so extra arguments are ignored. The
                        // colour must be lower case and keep its double quotes. red and green give
                        // four-token sequences that differ only in the last token, 01 or 00, and
                        // any other colour adds nothing.
                        if (HWCommandArgs2 != null && HWCommandArgs2[0] == '"' + "red" + '"')
                            StayDown += "FC 02 D5 01 ";
                        else if (HWCommandArgs2 != null && HWCommandArgs2[0] == '"' + "green" + '"')
                            StayDown += "FC 02 D5 00 ";
                    }
                    else if (HWCommand == "SetLED")
                    {
                        // Same argument rules as LayerToggle. The two colours again differ only in
                        // the last token.
                        if (HWCommandArgs2 != null && HWCommandArgs2[0] == '"' + "red" + '"')
                            StayDown += "FC 02 BA 80 ";
                        else if (HWCommandArgs2 != null && HWCommandArgs2[0] == '"' + "green" + '"')
                            StayDown += "FC 02 BA 40 ";
                    }

                    // StayDown is declared once outside the loop, appended after each
                    // recognised command and emptied, so each line adds only its own bytes.
                    HWMacroLine += StayDown;
                    StayDown = "";

                }

            }
        }

        /// <summary>
        /// Rebuilds the hardware macro records and hex strings for every button of xkd from its
        /// script. Each button's section runs from its first HWTAG4 or HWTAG1 line, or the line
        /// after the case line, to the line before the first MWTAG10, MWTAG15 or MWTAG16 line. Each
        /// down or up part with at least one line after its tag becomes one record.
        /// </summary>
        public void LoadMacros_HW_Script(XKDevice xkd)
        {
            if (xkd == null) return;

            // A new dictionary replaces the old one before any button is read, so nothing from an
            // earlier load stays in it. Its three sorted levels are keyed by an int, a layer-name
            // string and a KeyState, and hold a string.
            HWMACROS_Scr = new SortedDictionary<int, SortedDictionary<string, SortedDictionary<KeyState, string>>>();

            // init
            // Only CRLF separates lines. A script with bare LF endings becomes one line, and no
            // sections are found in it.
            string[] sCodeLines = xkd.ScriptSource.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            // Every index below refers to this list. Tags are found with Contains, so a tag
            // anywhere on a line counts.
            List<string> codeLines = new List<string>(sCodeLines);

            // Called once, before the button loop.
            ResetMacrosInGraphics("hw_scr");
            foreach (var key in xkd.XKControl.XKbutton)
            {
                // macros collects this button's Down and Up records. Whole-key records are shown
                // on their own and never added here.
                List<ControlLib.ButtonData.Macro> macros = new List<ControlLib.ButtonData.Macro>();
                int CiD = key.CID;

                int case_begin = -1;
                int case_end = -1;
                int i_hw_wholekey_begin = -1;

                int i_hw_IL_begin = -1;

                int hw_IL_end = -1;

                // UpdateSectionIndexes sets case_begin and case_end for this CiD. When both stay
                // -1, the searches below run no times and the button is skipped.
                UpdateSectionIndexes(null, xkd, codeLines, CiD, ref case_begin, ref case_end);

                for (int i = case_begin; i < case_end; i++)
                {
                    // Only the first HWTAG4 line in the case is used, and likewise only the first
                    // HWTAG1 line in the loop after this one.
                    if (codeLines[i].Contains(HWTAG4))
                    {
                        i_hw_wholekey_begin = i;
                        break;
                    }
                }

                for (int i = case_begin; i < case_end; i++)
                {
                    if (codeLines[i].Contains(HWTAG1))
                    {
                        i_hw_IL_begin = i;
                        break;
                    }
                }

                // A whole-key tag wins: the section starts there even when an HWTAG1 line came
                // earlier. With neither tag, the section starts on the line after the case line,
                // provided case_begin is above 0.
                if (i_hw_wholekey_begin > -1)
                    i_hw_IL_begin = i_hw_wholekey_begin;
                if (i_hw_IL_begin == -1 && case_begin > 0)
                {
                    if (i_hw_wholekey_begin > 0)
                        i_hw_IL_begin = i_hw_wholekey_begin + 1;
                    else
                        i_hw_IL_begin = case_begin + 1;
                }

                if (i_hw_IL_begin > -1)
                {
                    // The section ends on the line before the first MWTAG10, MWTAG15 or MWTAG16
                    // line at or after its start. If there is none before case_end, hw_IL_end
                    // stays -1 and the check below skips the button, so UpdateGraphicsWithHW_scr
                    // is not called for it.
                    for (int i = i_hw_IL_begin; i < case_end; i++)
                    {
                        if (codeLines[i].Contains(MWTAG10) ||
                            codeLines[i].Contains(MWTAG15) || codeLines[i].Contains(MWTAG16))
                        {
                            hw_IL_end = i - 1;
                            break;
                        }
                    }
                }

                if (i_hw_IL_begin < 0 || hw_IL_end < 0)
                    continue;

                for (int i = i_hw_IL_begin; i < hw_IL_end; i++)
                {
                    int hw_macro_hid_i_dn_begin = -1;
                    int hw_macro_hid_i_dn_end = -1;

                    int hw_macro_hid_i_up_begin = -1;
                    int hw_macro_hid_i_up_end = -1;

                    // Only the nearer of the two tags is taken on each pass, so one pass handles a
                    // down part or an up part, never both. A pass that finds neither leaves all
                    // four indexes at -1 and does nothing.
                    for (int j = i; j < hw_IL_end; j++)
                    {
                        if (codeLines[j].Contains(HWTAG2))
                        {
                            hw_macro_hid_i_dn_begin = j;
                            break;
                        }
                        else if (codeLines[j].Contains(HWTAG3))
                        {
                            hw_macro_hid_i_up_begin = j;
                            break;
                        }
                    }

                    if (hw_macro_hid_i_dn_begin > -1)
                    {
                        for (int j = hw_macro_hid_i_dn_begin; j <= hw_IL_end; j++)
                        {
                            if (codeLines[j].Contains(HWTAG3) || codeLines[j].Contains(HWTAG1))
                            {
                                hw_macro_hid_i_dn_end = j - 1;
                                break;
                            }
                            else if (j == hw_IL_end)
                            {
                                hw_macro_hid_i_dn_end = j;
                                break;
                            }
                        }
                    }

                    if (hw_macro_hid_i_up_begin > -1)
                    {
                        // An up part ends only at the next HWTAG1 line or at hw_IL_end. A later
                        // HWTAG2 line does not end it, so such a line falls inside the up part and
                        // is not handled as a down part of its own.
                        for (int j = hw_macro_hid_i_up_begin; j <= hw_IL_end; j++)
                        {
                            if (codeLines[j].Contains(HWTAG1))
                            {
                                hw_macro_hid_i_up_end = j - 1;
                                break;
                            }
                            else if (j == hw_IL_end)
                            {
                                hw_macro_hid_i_up_end = j;
                                break;
                            }
                        }
                    }

                    // key down
                    if (hw_macro_hid_i_dn_begin > -1 && hw_macro_hid_i_dn_end > -1 && hw_macro_hid_i_dn_end > hw_macro_hid_i_dn_begin)
                    {
                        // The part needs at least one line after its tag (end greater than begin).
                        // The layer comes from the nearest HWTAG1 line at or above the part's end,
                        // searching back to the section start. If that line names neither Layer_1
                        // nor Layer_2, or none is found, the default from scope_hw_def stays.
                        string layer = scope_hw_def.layer.DisplayName;
                        for (int j = hw_macro_hid_i_dn_end; j >= i_hw_IL_begin; j--)
                        {
                            if (codeLines[j].Contains(HWTAG1))
                            {
                                if (codeLines[j].Contains("Layer_1"))
                                    layer = "Layer_1";
                                else if (codeLines[j].Contains("Layer_2"))
                                    layer = "Layer_2";
                                break;
                            }
                        }

                        bool wholekey = false;
                        // AddHWMacro returns one string pair per step of this part and sets
                        // wholekey when the part is a whole-key macro. A null or empty result adds
                        // nothing for this part in either case.
                        List<string[]> macrosstep = AddHWMacro(CiD, hw_macro_hid_i_dn_begin, hw_macro_hid_i_dn_end, i_hw_IL_begin, hw_IL_end, codeLines, ref wholekey);

                        if (macrosstep != null && macrosstep.Count() > 0 && !wholekey)
                        {
                            string hw_macro_hid_i_dn = "";

                            foreach (string[] macroitem in macrosstep)
                            {
                                // A step whose name is double-quoted holds key events in its
                                // second element. Once its quotes are removed, that element is a
                                // comma-separated list of scanCode:state pairs. Any other step
                                // holds one HW command line for the overload that takes a ref
                                // string.
                                if (StringDoubleQuoted(macroitem[0])) // key down/release pressing only
                                {
                                    string macrolines = "";
                                    string[] tmpstr1 = RemoveDoubleQuotes(macroitem[1]).Split(',');
                                    foreach (string macrohalfline in tmpstr1)
                                    {
                                        // Each pair needs a colon and two numbers Convert.ToInt16
                                        // accepts. A malformed pair throws here, and nothing in
                                        // this method catches it.
                                        int scanCode = System.Convert.ToInt16(macrohalfline.Substring(0, macrohalfline.IndexOf(':')));
                                        int keyState = System.Convert.ToInt16(macrohalfline.Substring(macrohalfline.IndexOf(':') + 1));

                                        // Codes above 255 are lowered in steps of 128 before the
                                        // lookup: 300 becomes 172, and 400 becomes 272 and then
                                        // 144.
                                        while (scanCode > 255)//sanity
                                        {
                                            scanCode = scanCode - 128;
                                        }
                                        // The reduced code indexes scantohid, and the entry
                                        // becomes one byte for BinToHex. State 1 writes the code
                                        // alone, state 0 writes FE before it, and any other state
                                        // writes nothing for that pair. Example: "30:1,30:0" gives
                                        // the mapped code, then FE and the same code.
                                        string translatedcode = BinToHex(System.Convert.ToByte(scantohid[scanCode]));

                                        //insert keys
                                        if (keyState == 1)
                                            macrolines += (translatedcode) + ' ';
                                        else if (keyState == 0)
                                            macrolines += "FE " + (translatedcode) + ' ';
                                    }
                                    hw_macro_hid_i_dn += macrolines;
                                }
                                else
                                {
                                    // Command steps append to the same string as key steps, so the
                                    // hex keeps the steps' order, apart from a Repeat, which puts
                                    // FB at the front.
                                    HWMacroToHex(new List<string> { macroitem[1] }, ref hw_macro_hid_i_dn);
                                }
                            }

                            // Names are gathered apart from the hex, keeping every non-empty step
                            // name in order, from key steps and command steps alike.
                            List<string> macroname_s = new List<string>();
                            foreach (string[] macroitem in macrosstep)
                            {
                                if (!string.IsNullOrEmpty(macroitem[0]))
                                {
                                    macroname_s.Add(macroitem[0]);
                                }
                            }

                            // The Down record gets the layer found above, no application, the
                            // names and the full hex. The same hex then goes to
                            // PopulateHWMACROS_Scr for this layer and Press.
                            ControlLib.ButtonData.Macro macro = new ControlLib.ButtonData.Macro { MacroState = ControlLib.MacroState.Down, Layer = layer, App = null,
                                MacroName = macroname_s, Hex = hw_macro_hid_i_dn };
                            macros.Add(macro);
                            PopulateHWMACROS_Scr(hw_macro_hid_i_dn, CiD, layer, KeyState.Press);
                        }
                        else if (macrosstep != null && macrosstep.Count() > 0 && wholekey)
                        { // execute commands on set 
                            // Whole-key branch: only the first step's name and text are used. The
                            // record has no layer and no names, and its Hex starts empty and gains
                            // the embedded script's translated parts. With empty text, the record
                            // is shown with an empty Hex and nothing is passed to
                            // PopulateHWMACROS_Scr.
                            string hw_macro_hid_i_dn;
                            ControlLib.ButtonData.Macro macro = new ControlLib.ButtonData.Macro
                            {
                                MacroState = ControlLib.MacroState.ExecCommandsOnSet,
                                Layer = null,
                                App = null,
                                WholeKeyMacro = true,
                                WholeKeyMacroName = macrosstep[0][0],
                                MacroName = null,
                                Hex = ""
                            };

                            // The embedded script is split on the line end AddHWMacro joined it
                            // with and parsed with the same layer, down and up rules as the first
                            // HWMacroToHex overload.
                            // macro.Hex collects all four parts in order: Layer_1 down, Layer_1
                            // up, Layer_2 down, Layer_2 up.
                            if (!string.IsNullOrEmpty(macrosstep[0][1]))
                            {
                                List<string> orderOfExec = new List<string>(Regex.Split(macrosstep[0][1], Environment.NewLine));

                                int ordofex_IL_1_begin = -1;
                                int ordofex_IL_2_begin = -1;

                                // expand
                                for (int j = 0; j < orderOfExec.Count(); j++)
                                {
                                    // As in the first overload, the last tagged line for each
                                    // layer wins. These indexes point into the embedded script,
                                    // not into codeLines.
                                    if (orderOfExec[j].Contains(HWTAG1) && orderOfExec[j].Contains("Layer_1"))
                                        ordofex_IL_1_begin = j;
                                    else if (orderOfExec[j].Contains(HWTAG1) && orderOfExec[j].Contains("Layer_2"))
                                        ordofex_IL_2_begin = j;
                                }

                                if (ordofex_IL_1_begin > -1)
                                {
                                    int ordofex_IL_1_Down_begin = -1;
                                    int ordofex_IL_1_Down_end = -1;

                                    int ordofex_IL_1_Up_begin = -1;
                                    int ordofex_IL_1_Up_end = -1;

                                    int ordofex_IL_1_end = -1;
                                    if (ordofex_IL_2_begin > -1)
                                        ordofex_IL_1_end = ordofex_IL_2_begin - 1;
                                    else
                                        ordofex_IL_1_end = orderOfExec.Count() - 1;

                                    // Same exclusive bound as in the first overload, so the
                                    // layer's last line is not checked for a tag.
                                    for (int j = ordofex_IL_1_begin; j < ordofex_IL_1_end; j++)
                                    {
                                        if (orderOfExec[j].Contains(HWTAG2))
                                            ordofex_IL_1_Down_begin = j;
                                        else if (orderOfExec[j].Contains(HWTAG3))
                                            ordofex_IL_1_Up_begin = j;
                                    }

                                    if (ordofex_IL_1_Down_begin > -1)
                                    {
                                        if (ordofex_IL_1_Up_begin > -1)
                                            ordofex_IL_1_Down_end = ordofex_IL_1_Up_begin - 1;
                                        else
                                            ordofex_IL_1_Down_end = ordofex_IL_1_end;
                                    }

                                    if (ordofex_IL_1_Up_begin > -1)
                                    {
                                        ordofex_IL_1_Up_end = ordofex_IL_1_end;
                                    }

                                    //down
                                    hw_macro_hid_i_dn = "";
                                    if (ordofex_IL_1_Down_begin > -1 && ordofex_IL_1_Down_end > -1)
                                    {
                                        for (int j = ordofex_IL_1_Down_begin; j <= ordofex_IL_1_Down_end; j++)
                                        {
                                            string hwmacroline = TrimLeadingWhiteSpaces(orderOfExec[j]);

                                            if (hwmacroline.StartsWith("'HW."))
                                                HWMacroToHex(new List<string> { hwmacroline }, ref hw_macro_hid_i_dn);

                                        }

                                        // hw_macro_hid_i_dn is reset before each part, so each
                                        // PopulateHWMACROS_Scr call gets one part while Hex
                                        // gathers them one after another.
                                        macro.Hex += hw_macro_hid_i_dn;
                                        PopulateHWMACROS_Scr(hw_macro_hid_i_dn, CiD, "Layer_1", KeyState.Press);
                                    }

                                    //up
                                    hw_macro_hid_i_dn = "";
                                    if (ordofex_IL_1_Up_begin > -1 && ordofex_IL_1_Up_end > -1)
                                    {
                                        for (int j = ordofex_IL_1_Up_begin; j <= ordofex_IL_1_Up_end; j++)
                                        {
                                            string hwmacroline = TrimLeadingWhiteSpaces(orderOfExec[j]);

                                            if (hwmacroline.StartsWith("'HW."))
                                                HWMacroToHex(new List<string> { hwmacroline }, ref hw_macro_hid_i_dn);

                                        }

                                        macro.Hex += hw_macro_hid_i_dn;
                                        PopulateHWMACROS_Scr(hw_macro_hid_i_dn, CiD, "Layer_1", KeyState.Release);
                                    }
                                }

                                if (ordofex_IL_2_begin > -1)
                                {
                                    int ordofex_IL_2_Down_begin = -1;
                                    int ordofex_IL_2_Down_end = -1;

                                    int ordofex_IL_2_Up_begin = -1;
                                    int ordofex_IL_2_Up_end = -1;

                                    // Layer_2 runs to the end of the embedded script, whatever
                                    // follows its tag.
                                    int ordofex_IL_2_end = orderOfExec.Count() - 1;

                                    for (int j = ordofex_IL_2_begin; j < ordofex_IL_2_end; j++)
                                    {
                                        if (orderOfExec[j].Contains(HWTAG2))
                                            ordofex_IL_2_Down_begin = j;
                                        else if (orderOfExec[j].Contains(HWTAG3))
                                            ordofex_IL_2_Up_begin = j;
                                    }

                                    if (ordofex_IL_2_Down_begin > -1)
                                    {
                                        if (ordofex_IL_2_Up_begin > -1)
                                            ordofex_IL_2_Down_end = ordofex_IL_2_Up_begin - 1;
                                        else
                                            ordofex_IL_2_Down_end = ordofex_IL_2_end;
                                    }

                                    if (ordofex_IL_2_Up_begin > -1)
                                    {
                                        ordofex_IL_2_Up_end = ordofex_IL_2_end;
                                    }

                                    //down
                                    hw_macro_hid_i_dn = "";
                                    if (ordofex_IL_2_Down_begin > -1 && ordofex_IL_2_Down_end > -1)
                                    {
                                        for (int j = ordofex_IL_2_Down_begin; j <= ordofex_IL_2_Down_end; j++)
                                        {
                                            string hwmacroline = TrimLeadingWhiteSpaces(orderOfExec[j]);

                                            if (hwmacroline.StartsWith("'HW."))
                                                HWMacroToHex(new List<string> { hwmacroline }, ref hw_macro_hid_i_dn);

                                        }

                                        macro.Hex += hw_macro_hid_i_dn;
                                        PopulateHWMACROS_Scr(hw_macro_hid_i_dn, CiD, "Layer_2", KeyState.Press);
                                    }

                                    //up
                                    hw_macro_hid_i_dn = "";
                                    if (ordofex_IL_2_Up_begin > -1 && ordofex_IL_2_Up_end > -1)
                                    {
                                        for (int j = ordofex_IL_2_Up_begin; j <= ordofex_IL_2_Up_end; j++)
                                        {
                                            string hwmacroline = TrimLeadingWhiteSpaces(orderOfExec[j]);

                                            if (hwmacroline.StartsWith("'HW."))
                                                HWMacroToHex(new List<string> { hwmacroline }, ref hw_macro_hid_i_dn);

                                        }

                                        macro.Hex += hw_macro_hid_i_dn;
                                        PopulateHWMACROS_Scr(hw_macro_hid_i_dn, CiD, "Layer_2", KeyState.Release);
                                    }
                                }

                            }

                            // The single-record overload of UpdateGraphicsWithHW_scr shows the
                            // whole-key record at once. It is not added to macros, so the list
                            // passed after the loop never contains it.
                            UpdateGraphicsWithHW_scr(CiD, macro);
                        }

                        // Only a part that passed the length check moves i; a part holding only
                        // its tag line is passed by the normal increment.
                        i = hw_macro_hid_i_dn_end - 1;
                    }

                    // key up
                    if (hw_macro_hid_i_up_begin > -1 && hw_macro_hid_i_up_end > -1 && hw_macro_hid_i_up_end > hw_macro_hid_i_up_begin)
                    {

                        // The layer is found as for a down part, searching back from the up part's
                        // end to the section start.
                        string layer = scope_hw_def.layer.DisplayName;
                        for (int j = hw_macro_hid_i_up_end; j >= i_hw_IL_begin; j--)
                        {
                            if (codeLines[j].Contains(HWTAG1))
                            {
                                if (codeLines[j].Contains("Layer_1"))
                                    layer = "Layer_1";
                                else if (codeLines[j].Contains("Layer_2"))
                                    layer = "Layer_2";
                                break;
                            }
                        }


                        bool wholekey = false;
                        List<string[]> macrosstep = AddHWMacro(CiD, hw_macro_hid_i_up_begin, hw_macro_hid_i_up_end, i_hw_IL_begin, hw_IL_end, codeLines, ref wholekey);

                        if (macrosstep != null && macrosstep.Count() > 0 && !wholekey)
                        {
                            string hw_macro_hid_i_up = "";

                            foreach (string[] macroitem in macrosstep)
                            {
                                // Key steps and command steps are translated exactly as in the
                                // down branch.
                                if (StringDoubleQuoted(macroitem[0])) // key down/release pressing only
                                {
                                    string macrolines = "";
                                    string[] tmpstr1 = RemoveDoubleQuotes(macroitem[1]).Split(',');
                                    foreach (string macrohalfline in tmpstr1)
                                    {
                                        int scanCode = System.Convert.ToInt16(macrohalfline.Substring(0, macrohalfline.IndexOf(':')));
                                        int keyState = System.Convert.ToInt16(macrohalfline.Substring(macrohalfline.IndexOf(':') + 1));

                                        while (scanCode > 255)//sanity
                                        {
                                            scanCode = scanCode - 128;
                                        }
                                        string translatedcode = BinToHex(System.Convert.ToByte(scantohid[scanCode]));

                                        //insert keys
                                        if (keyState == 1)
                                            macrolines += (translatedcode) + ' ';
                                        else if (keyState == 0)
                                            macrolines += "FE " + (translatedcode) + ' ';
                                    }
                                    hw_macro_hid_i_up += macrolines;
                                }
                                else
                                {
                                    HWMacroToHex(new List<string> { macroitem[1] }, ref hw_macro_hid_i_up);
                                }
                            }

                            List<string> macroname_s = new List<string>();
                            foreach (string[] macroitem in macrosstep)
                            {
                                if (!string.IsNullOrEmpty(macroitem[0]))
                                {
                                    macroname_s.Add(macroitem[0]);
                                }
                            }

                            // The Up record is built like the Down record, and its hex goes to
                            // PopulateHWMACROS_Scr for Release.
                            ControlLib.ButtonData.Macro macro = new ControlLib.ButtonData.Macro { MacroState = ControlLib.MacroState.Up, Layer = layer, App = null,
                                MacroName = macroname_s, Hex = hw_macro_hid_i_up };
                            macros.Add(macro);
                            PopulateHWMACROS_Scr(hw_macro_hid_i_up, CiD, layer, KeyState.Release);

                        }
                        else if (macrosstep != null && macrosstep.Count() > 0 && wholekey)
                        { // execute commands on set 

                            // Unlike the down branch, this record is shown before the embedded
                            // script is parsed and Hex is not set here. The parsed parts reach
                            // only PopulateHWMACROS_Scr, through macrolinestr.
                            ControlLib.ButtonData.Macro macro = new ControlLib.ButtonData.Macro
                            {
                                MacroState = ControlLib.MacroState.ExecCommandsOnSet,
                                Layer = null,
                                App = null,
                                WholeKeyMacro = true,
                                WholeKeyMacroName = macrosstep[0][0],
                                MacroName = null
                            };
                            UpdateGraphicsWithHW_scr(CiD, macro);

                            if (!string.IsNullOrEmpty(macrosstep[0][1]))
                            {
                                List<string> orderOfExec = new List<string>(Regex.Split(macrosstep[0][1], Environment.NewLine));

                                int ordofex_IL_1_begin = -1;
                                int ordofex_IL_2_begin = -1;

                                // expand
                                for (int j = 0; j < orderOfExec.Count(); j++)
                                {
                                    if (orderOfExec[j].Contains(HWTAG1) && orderOfExec[j].Contains("Layer_1"))
                                        ordofex_IL_1_begin = j;
                                    else if (orderOfExec[j].Contains(HWTAG1) && orderOfExec[j].Contains("Layer_2"))
                                        ordofex_IL_2_begin = j;
                                }

                                if (ordofex_IL_1_begin > -1)
                                {
                                    int ordofex_IL_1_Down_begin = -1;
                                    int ordofex_IL_1_Down_end = -1;

                                    int ordofex_IL_1_Up_begin = -1;
                                    int ordofex_IL_1_Up_end = -1;

                                    int ordofex_IL_1_end = -1;
                                    if (ordofex_IL_2_begin > -1)
                                        ordofex_IL_1_end = ordofex_IL_2_begin - 1;
                                    else
                                        ordofex_IL_1_end = orderOfExec.Count() - 1;

                                    for (int j = ordofex_IL_1_begin; j < ordofex_IL_1_end; j++)
                                    {
                                        if (orderOfExec[j].Contains(HWTAG2))
                                            ordofex_IL_1_Down_begin = j;
                                        else if (orderOfExec[j].Contains(HWTAG3))
                                            ordofex_IL_1_Up_begin = j;
                                    }

                                    if (ordofex_IL_1_Down_begin > -1)
                                    {
                                        if (ordofex_IL_1_Up_begin > -1)
                                            ordofex_IL_1_Down_end = ordofex_IL_1_Up_begin - 1;
                                        else
                                            ordofex_IL_1_Down_end = ordofex_IL_1_end;
                                    }

                                    if (ordofex_IL_1_Up_begin > -1)
                                    {
                                        ordofex_IL_1_Up_end = ordofex_IL_1_end;
                                    }

                                    // macrolinestr is reset between the down and up parts of each
                                    // layer, so each string passed holds a single part.
                                    string macrolinestr = "";
                                    //down
                                    if (ordofex_IL_1_Down_begin > -1 && ordofex_IL_1_Down_end > -1)
                                    {
                                        for (int j = ordofex_IL_1_Down_begin; j <= ordofex_IL_1_Down_end; j++)
                                        {
                                            string hwmacroline = TrimLeadingWhiteSpaces(orderOfExec[j]);

                                            if (hwmacroline.StartsWith("'HW."))
                                                HWMacroToHex(new List<string> { hwmacroline }, ref macrolinestr);

                                        }

                                        PopulateHWMACROS_Scr(macrolinestr, CiD, "Layer_1", KeyState.Press);
                                    }

                                    //up
                                    macrolinestr = "";
                                    if (ordofex_IL_1_Up_begin > -1 && ordofex_IL_1_Up_end > -1)
                                    {
                                        for (int j = ordofex_IL_1_Up_begin; j <= ordofex_IL_1_Up_end; j++)
                                        {
                                            string hwmacroline = TrimLeadingWhiteSpaces(orderOfExec[j]);

                                            if (hwmacroline.StartsWith("'HW."))
                                                HWMacroToHex(new List<string> { hwmacroline }, ref macrolinestr);

                                        }

                                        PopulateHWMACROS_Scr(macrolinestr, CiD, "Layer_1", KeyState.Release);
                                    }
                                }

                                if (ordofex_IL_2_begin > -1)
                                {
                                    int ordofex_IL_2_Down_begin = -1;
                                    int ordofex_IL_2_Down_end = -1;

                                    int ordofex_IL_2_Up_begin = -1;
                                    int ordofex_IL_2_Up_end = -1;

                                    // Layer_2 again runs to the end of the embedded script, with
                                    // the same tag rules as Layer_1.
                                    int ordofex_IL_2_end = orderOfExec.Count() - 1;

                                    for (int j = ordofex_IL_2_begin; j < ordofex_IL_2_end; j++)
                                    {
                                        if (orderOfExec[j].Contains(HWTAG2))
                                            ordofex_IL_2_Down_begin = j;
                                        else if (orderOfExec[j].Contains(HWTAG3))
                                            ordofex_IL_2_Up_begin = j;
                                    }

                                    if (ordofex_IL_2_Down_begin > -1)
                                    {
                                        if (ordofex_IL_2_Up_begin > -1)
                                            ordofex_IL_2_Down_end = ordofex_IL_2_Up_begin - 1;
                                        else
                                            ordofex_IL_2_Down_end = ordofex_IL_2_end;
                                    }

                                    if (ordofex_IL_2_Up_begin > -1)
                                    {
                                        ordofex_IL_2_Up_end = ordofex_IL_2_end;
                                    }

                                    //down
                                    string macrolinestr = "";
                                    if (ordofex_IL_2_Down_begin > -1 && ordofex_IL_2_Down_end > -1)
                                    {
                                        for (int j = ordofex_IL_2_Down_begin; j <= ordofex_IL_2_Down_end; j++)
                                        {
                                            string hwmacroline = TrimLeadingWhiteSpaces(orderOfExec[j]);

                                            if (hwmacroline.StartsWith("'HW."))
                                                HWMacroToHex(new List<string> { hwmacroline }, ref macrolinestr);

                                        }

                                        PopulateHWMACROS_Scr(macrolinestr, CiD, "Layer_2", KeyState.Press);
                                    }

                                    //up
                                    macrolinestr = "";
                                    if (ordofex_IL_2_Up_begin > -1 && ordofex_IL_2_Up_end > -1)
                                    {
                                        for (int j = ordofex_IL_2_Up_begin; j <= ordofex_IL_2_Up_end; j++)
                                        {
                                            string hwmacroline = TrimLeadingWhiteSpaces(orderOfExec[j]);

                                            if (hwmacroline.StartsWith("'HW."))
                                                HWMacroToHex(new List<string> { hwmacroline }, ref macrolinestr);

                                        }

                                        PopulateHWMACROS_Scr(macrolinestr, CiD, "Layer_2", KeyState.Release);
                                    }
                                }

                            }
                        }

                        // As in the down branch, only a qualifying part moves i forward.
                        i = hw_macro_hid_i_up_end - 1;
                    }

                }

                // The list overload gets every Down and Up record built for this button, possibly
                // none. It is called once for each button whose section was found.
                UpdateGraphicsWithHW_scr(CiD, macros);


            }
            // These calls run once, after every button has been processed.
            IM.PaintUpdate();
            IMFull.PaintUpdate();
            LoadDataGridView();
        }

        /// <summary>
        /// Scans each button's case in the script for MWTAG10 and MWTAG11 blocks and builds Down
        /// and Up records. Names come from AddMacro2, the application from the nearest MWTAG15 line
        /// above and the layer from the nearest MWTAG16 line. No hex strings are built here.
        /// </summary>
        public void LoadMacros_SW(XKDevice xkd)
        {
            if (xkd == null) return;

            // init
            string[] sCodeLines = xkd.ScriptSource.Split(new string[] { "\r\n" }, StringSplitOptions.None);

            // Lines are split only on CRLF, as in the hardware loader, so a script with bare LF
            // endings yields one line.
            List<string> codeLines = new List<string>(sCodeLines);


            foreach (var key in xkd.XKControl.XKbutton)
            {
                List<ControlLib.ButtonData.Macro> macros = new List<ControlLib.ButtonData.Macro>();
                int CiD = key.CID;

                int case_begin = -1;
                int case_end = -1;

                try
                {

                    // The case starts at the first line, searched from the top, that the
                    // regexMatcher built from "Case " and the CID accepts.
                    case_begin = codeLines.FindIndex(0, new regexMatcher("Case " + key.CID).Match);

                    if (case_begin > -1)
                    {
                        // The case ends on the line before the next line matching Case 1 followed
                        // by three digits. If there is none, FindIndex gives -1, the result -2
                        // fails the check, and the end falls back to the line before the first
                        // MWTAG9_ line from the case start. Example: a case at 40 and the next
                        // case at 75 give case_end 74.
                        case_end = codeLines.FindIndex(case_begin + 1, new regexMatcher(@"Case 1\d\d\d").Match) - 1;
                        if (!(case_end > -1))
                            case_end = codeLines.FindIndex(case_begin, new stringMatcher(MWTAG9_).Match) - 1;
                    }

                } catch { }

                // The empty catch leaves an index that was not yet set at -1. A missing start or
                // end skips the button, which then gets no UpdateGraphicsWithSW call.
                if (case_begin < 0 || case_end < 0)
                    continue;


                // Every line of the case is checked. A line holding MWTAG10 starts a Down record
                // and a line holding MWTAG11 starts an Up record; a line holding both counts as
                // MWTAG10 only.
                for (int i = case_begin; i < case_end; i++)
                {
                    if (codeLines[i].Contains(MWTAG10))
                    {
                        List<string> macroname = new List<string>();
                        // Application and layer start from the current scope_def values and change
                        // only if the backward search finds something.
                        string mwprog = scope_def.app.ProcessName;
                        string layer = scope_def.layer.DisplayName;

                        int x_begin = i;
                        // The block ends at the first MWTAG11 line at or after its start. When
                        // there is none, FindIndex gives -1, that -1 goes to AddMacro2 as it is,
                        // and the backward search below runs no times.
                        int x_end = codeLines.FindIndex(x_begin, new stringMatcher(MWTAG11).Match);

                        macroname = AddMacro2(x_begin, x_end, codeLines);

                        // The search runs back from the block's end toward the case line. The
                        // first MWTAG15 line reached supplies the application, and the layer then
                        // comes from the nearest MWTAG16 line at or above it. If an MWTAG16 line
                        // is reached first, it sets the layer and the application keeps its
                        // default. Reaching the case line first keeps both defaults.
                        for (int j = x_end; j >= case_begin; j--)
                        {
                            if (codeLines[j].Contains(MWTAG15))
                            {
                                // The application is the text between the line's first pair of
                                // double quotes. The pattern has only the one named group, so
                                // Groups[1] is InQuote. With no quoted text the value is empty and
                                // the default process name stays.
                                string extractProg = (System.Text.RegularExpressions.Regex.Match(codeLines[j], @"""(?<InQuote>[^""]*)""").Groups[1].Value);
                                if (extractProg.Length > 0)
                                    mwprog = extractProg;

                                // The inner search starts at line j itself, so a line holding both
                                // MWTAG15 and MWTAG16 supplies both values.
                                for (int k = j; k >= case_begin; k--)
                                {
                                    if (codeLines[k].Contains(MWTAG16))
                                    {
                                        layer = GetLayerName(codeLines[k]);
                                        break;
                                    }
                                    else if (codeLines[k].Contains("Case " + key.CID))
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                            else if (codeLines[j].Contains(MWTAG16))
                            {
                                layer = GetLayerName(codeLines[j]);
                                break;
                            }
                            else if (codeLines[j].Contains("Case " + CiD))
                            {
                                break;
                            }
                        }

                        // A block for which AddMacro2 returns no names adds no record.
                        if (macroname.Count() > 0)
                        {
                            ControlLib.ButtonData.Macro macro = new ControlLib.ButtonData.Macro { MacroState = ControlLib.MacroState.Down, Layer = layer, App = mwprog,
                                MacroName = macroname };
                            macros.Add(macro);
                        }
                    }
                    else if (codeLines[i].Contains(MWTAG11))
                    {
                        List<string> macroname = new List<string>();
                        string mwprog = scope_def.app.ProcessName;
                        string layer = scope_def.layer.DisplayName;

                        int x_begin = i;
                        // An Up block ends at the first line matched by MWTAG10_11_.
                        int x_end = codeLines.FindIndex(x_begin, new stringMatcher(MWTAG10_11_).Match);

                        macroname = AddMacro2(x_begin, x_end, codeLines);

                        // Unlike the Down block, this search starts from the block's first line,
                        // so tags inside the block are not consulted.
                        for (int j = x_begin; j >= case_begin; j--)
                        {
                            if (codeLines[j].Contains(MWTAG15))
                            {
                                string extractProg = (System.Text.RegularExpressions.Regex.Match(codeLines[j], @"""(?<InQuote>[^""]*)""").Groups[1].Value);
                                if (extractProg.Length > 0)
                                    mwprog = extractProg;

                                for (int k = j; k >= case_begin; k--)
                                {
                                    if (codeLines[k].Contains(MWTAG16))
                                    {
                                        layer = GetLayerName(codeLines[k]);
                                        break;
                                    }
                                    else if (codeLines[k].Contains("Case " + key.CID))
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                            else if (codeLines[j].Contains(MWTAG16))
                            {
                                layer = GetLayerName(codeLines[j]);
                                break;
                            }
                            else if (codeLines[j].Contains("Case " + CiD))
                            {
                                break;
                            }
                        }

                        if (macroname.Count() > 0)
                        {
                            // The Up record gets the same fields as the Down record; only
                            // MacroState differs.
                            ControlLib.ButtonData.Macro macro = new ControlLib.ButtonData.Macro { MacroState = ControlLib.MacroState.Up, Layer = layer, App = mwprog,
                                MacroName = macroname };
                            macros.Add(macro);
                        }
                    }
                }

                // Called once per button whose case was found, with its Down and Up records in the
                // order their tag lines appear.
                UpdateGraphicsWithSW(CiD, macros, key);
            }

            // Runs once after all buttons, before the same three calls the hardware loader ends
            // with.
            InitializeRestrictedKeys(xkd);

            IM.PaintUpdate();
            IMFull.PaintUpdate();
            LoadDataGridView();
        }

    }

}
