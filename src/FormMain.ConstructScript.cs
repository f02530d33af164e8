/*
 * Rebuilds the script text of one device button after its macros change, then hands the text to
 * the script form and reloads the macro lists. ConstructScript splits the device's script source
 * into lines and finds the button's section. It clears the part the current mode owns: the
 * software body in SWM mode, or the hardware block in HWM mode. It then walks every recorded macro
 * line, grouped by scope and key state. In SWM mode each line becomes script code nested in layer,
 * application and press/release checks; in HWM mode the lines become hex byte strings kept in
 * HWMACROS_Scr and written back as a tagged hardware block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using PIEHid32Net;
using ControlLib;
using PInput;
using Interfaces;
using Microsoft.VisualBasic;

namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        /// <summary>
        /// Works on the device currently selected in IM and the button named btnName. The part of
        /// the section owned by the current mode is rebuilt only from Recorded, and in HWM mode
        /// from HWMACROS_Scr, so every macro line for the button must already be in Recorded before
        /// the call. The button must exist on the device, because its CID is read straight from the
        /// lookup result.
        /// </summary>
        public void ConstructScript(string btnName)
        {
            // lines is the working copy of the script. Every edit below goes through it, and it is
            // joined back into one string only at the end.
            List<string> lines = new List<string>();
            string script = "";
            
            // The active device's product, unit and device ids select the XKDevice to edit, and
            // the same three ids are passed to ScriptBuild at the end.
            int iPID = IM.actDevPID;
            int iUID = IM.actDevUID;
            int iID = IM.actDevID;
            int cID;
            int mouse_start, mouse_layer_start, hw_start;
            XKDevice xkd = GetXKDevice(iPID, iUID, iID);

            // cID identifies the button's section in the script and is also the key of its entry
            // in HWMACROS_Scr.
            cID = GetXKButtonByName(xkd, btnName).CID;

            // Splitting only on CRLF means a script with bare LF breaks comes back as a single
            // element; every index below is a position in this list.
            lines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));

            int secStart = -1, secEnd = -1, app_lyr_end = -1;
            // secStart and secEnd are filled by reference with the bounds of this button's
            // section. The searches below look from secStart up to, but not including, secEnd.
            UpdateSectionIndexes(null, xkd, lines, cID, ref secStart, ref secEnd);

            // -1 means "not found" for each tag position, and the checks below rely on that
            // sentinel.
            mouse_start = mouse_layer_start = hw_start = -1;

            //mouse script section starts
            for (int i = secStart; i < secEnd; i++)
            {
                // mouse_start is the first line in the section that carries MWTAG17.
                if (lines[i].Contains(MWTAG17))
                {
                    mouse_start = i;
                    break;
                }
            }
            for (int i = secStart; i < secEnd; i++)
            {
                // hw_start is the first line carrying HWTAG4; the HWTAG1 line is looked up on its
                // own below.
                if (lines[i].Contains(HWTAG4))
                {
                    hw_start = i;
                    break;
                }
            }
            for (int i = secStart; i < secEnd; i++)
            {
                // mouse_layer_start is the first HWTAG1 line, the start of a hardware block.
                if (lines[i].Contains(HWTAG1))
                {
                    mouse_layer_start = i;
                    break;
                }
            }

            // When an HWTAG4 line exists, it takes precedence over any HWTAG1 line as the block
            // start.
            if (hw_start > -1) mouse_layer_start = hw_start;

            // With neither tag present, the block start falls to the line just after the section
            // header; for example, secStart 10 gives 11. When secStart is 0 or -1, the start stays
            // -1.
            if (mouse_layer_start == -1 && secStart > 0)
            {
                if (hw_start > 0) mouse_layer_start = hw_start + 1;
                else mouse_layer_start = secStart + 1;
            }

            // A block end is searched for only when a block start was set.
            if (mouse_layer_start > -1)
            {
                for (int i = mouse_layer_start; i < secEnd; i++)
                {
                    // The block ends on the line before the first app check, layer check or state
                    // tag; app_lyr_end stays -1 when none of those tags follow and no hardware
                    // block starts here.
                    if (lines[i].Contains(MWTAG10) || lines[i].Contains(MWTAG15) || lines[i].Contains(MWTAG16))
                    {
                        app_lyr_end = i - 1;
                        break;
                    }
                }
                // A hardware block that no such tag follows runs to the end of the section.
                if (app_lyr_end == -1 && (lines[mouse_layer_start].Contains(HWTAG1) || lines[mouse_layer_start].Contains(HWTAG4))) app_lyr_end = secEnd;
            }

            if (ImageMap.guimode == GUIMode.SWM)
            {
                if (mouse_layer_start > -1 && app_lyr_end > -1)
                    lines.RemoveRange(app_lyr_end + 1, secEnd - app_lyr_end);
                else
                    lines.RemoveRange(secStart + 1, secEnd - secStart);
            }
            else if (ImageMap.guimode == GUIMode.HWM)
            {
                // In HWM mode only the hardware block, mouse_layer_start through app_lyr_end
                // inclusive, is cut out. The software lines stay untouched.
                if (mouse_layer_start > -1 && app_lyr_end > -1)
                {
                    lines.RemoveRange(mouse_layer_start, app_lyr_end - mouse_layer_start + 1);
                    // The button's cached hardware bytes are dropped so they are rebuilt only from
                    // Recorded in the loop below.
                    if (HWMACROS_Scr.ContainsKey(cID)) HWMACROS_Scr.Remove(cID);
                }
            }
            // The removal shifted every later line, so the section bounds are read again before
            // anything is inserted.
            UpdateSectionIndexes(null, xkd, lines, cID, ref secStart, ref secEnd);

            int if_flag;
            // When CountMacro reports fewer than one macro in SWM mode, the section still gets an
            // empty press/release block at indent 3, but only if no MWTAG11 state line is already
            // there.
            if (this.CountMacro() < 1 && ImageMap.guimode == GUIMode.SWM)
            {
                if_flag = GetIndexForState(lines, secStart, secEnd, MWTAG11);
                if (if_flag < 0)
                {
                    List<string> ifdef_state = new List<string>();

                    ifdef_state.Add(AddTabTo(TXT_IF_PRESS, 3));
                    ifdef_state.Add(AddTabTo(TXT_IF_RELEASE, 3));
                    ifdef_state.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 3));

                    // The empty block goes right after the hardware block when one was found;
                    // otherwise it goes right after the section header.
                    if (ImageMap.guimode == GUIMode.SWM && app_lyr_end > -1) lines.InsertRange(app_lyr_end + 1, ifdef_state);
                    else if (ImageMap.guimode == GUIMode.SWM && app_lyr_end == -1) lines.InsertRange(secStart + 1, ifdef_state);
                    UpdateSectionIndexes(null, xkd, lines, cID, ref secStart, ref secEnd);
                }
            }
            // hw_temp holds the raw lines of a whole-key hardware scriplet. When set, those lines
            // replace the generated hardware block at the end.
            List<string> hw_temp = null;
            // Recorded groups macro lines first by scope (layer and application), then by
            // key-state name. The state string is compared with the names of KeyState.Press and
            // KeyState.Release, and is later parsed back into a KeyState.
            foreach (KeyValuePair<Scope, SortedDictionary<string, List<MacroLine>>> kvp in Recorded)
            {
                foreach (KeyValuePair<string, List<MacroLine>> kvp2 in kvp.Value)
                {
                    // scst gathers the hardware hex text for one scope and state across all of its
                    // macro lines. It is stored once that state's lines are done.
                    string scst = "";
                    foreach (MacroLine tmc in kvp2.Value)
                    {
                        bool validScriplet = true; //Set validScriplet true
                        List<string> code = new List<string>();
                        List<string> code2 = new List<string>();
                        // code2 holds the bare scriplet for one macro line. code receives it with
                        // indentation and any If blocks that must wrap it.
                        if (ImageMap.guimode == GUIMode.SWM)
                        {
                            // A captured keystroke becomes a sendScanCode call bracketed by two
                            // comment lines carrying its display text. For example, Display A
                            // gives '<"A">, then the call, then '</"A">.
                            if (tmc.KeyboardCaptured)
                            {
                                code2.Add("'<\"" + tmc.Display + "\">");
                                code2.Add("MW3.sendScanCode(" + tmc.Details + ")");
                                code2.Add("'</\"" + tmc.Display + "\">");
                            }
                            else
                            {
                                // Any other macro line is turned into script lines by
                                // GetScripletCode, which also receives the state name.
                                code2 = GetScripletCode(tmc, ref validScriplet, kvp2.Key);
                            }
                        }
                        else if (ImageMap.guimode == GUIMode.HWM)
                        {
                            // In HWM mode a captured keystroke is written only as a commented-out
                            // HW.sendScanCode line. Its bytes are produced from Details further
                            // down.
                            if (tmc.KeyboardCaptured)
                                code2.Add("'HW.sendScanCode(" + tmc.Details + ")");
                            else
                                code2 = GetScripletCode(tmc, ref validScriplet, kvp2.Key);
                        }
                        // When validScriplet comes back false, the line is dropped from both the
                        // script text and the hardware bytes.
                        if (!validScriplet)
                        {
                            continue; //If scriplet didn't validate then don't add code
                        }
                        if (ImageMap.guimode == GUIMode.SWM)
                        {

                            // A scope whose layer is blank, or equal to scope_def's layer, counts
                            // as having no layer; the same rule applies to the application below.
                            // Nesting runs layer outermost, then application, then press/release,
                            // at indents 3, 4 and 5, with scriplets one tab deeper than their
                            // press/release line.
                            if (kvp.Key.layer.DisplayName != "" && kvp.Key.layer.DisplayName != scope_def.layer.DisplayName)
                            {
                                // iLayerExists is the line index of this layer's check inside the
                                // section, or -1 when there is none.
                                int iLayerExists = LayerExistsForCID(lines, secStart, secEnd, kvp.Key.layer.VarName);
                                if (iLayerExists > -1)
                                {
                                    if (kvp.Key.app.ProcessName != "" && kvp.Key.app.ProcessName != scope_def.app.ProcessName)
                                    {
                                        // The application is searched only from the layer line
                                        // onward, so an application check that sits before this
                                        // layer is not matched.
                                        int iAppExists = AppExistsForLayer(lines, iLayerExists, secEnd, kvp.Key.app.ProcessName);
                                        if (iAppExists > -1)
                                        {
                                            // When both the layer check and the application check
                                            // exist, only the scriplet is inserted, at indent 6.
                                            // For Press it goes at the MWTAG11 index found from
                                            // the application line; for Release it goes at the
                                            // MWTAG10_11_ index.
                                            code.AddRange(AddTabTo(code2, 6));
                                            if (kvp2.Key == KeyState.Press.ToString())
                                            {
                                                if_flag = GetIndexForState(lines, iAppExists, secEnd, MWTAG11);
                                                lines.InsertRange(if_flag, code);
                                            }
                                            else if (kvp2.Key == KeyState.Release.ToString())
                                            {
                                                if_flag = GetIndexForState(lines, iAppExists, secEnd, MWTAG10_11_);
                                                lines.InsertRange(if_flag, code);
                                            }
                                        }

                                        else
                                        {
                                            // The layer exists but this application does not.
                                            // AppInsertIndex_inLayer reports where an application
                                            // check belongs and whether the layer already holds
                                            // one.
                                            int iAppInsertIndex = -1;
                                            bool bAppFoundInLayer = false;
                                            AppInsertIndex_inLayer(lines, iLayerExists, secEnd, ref iAppInsertIndex, ref bAppFoundInLayer);
                                            // The layer's existing body is copied so it can become
                                            // the Else branch of a new application check or
                                            // receive a new Else If.
                                            List<string> sTempElseApp = GetExistingMacroBlock_App_inLayer(lines, iLayerExists, secEnd);

                                            // The layer has no application check yet. A new If
                                            // AppName block is built with the scriplet in the
                                            // Press or Release branch. The layer's previous body
                                            // is moved one tab deeper into the Else App branch,
                                            // and the whole block is inserted at iAppInsertIndex.
                                            if (!bAppFoundInLayer)
                                            {
                                                code.Add("\t\t\t\tIf AppName = \"" + kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                                if (kvp2.Key == KeyState.Press.ToString())
                                                {
                                                    code.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                    code.AddRange(AddTabTo(code2, 6));
                                                    code.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                    code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                    // The Else App branch keeps the old body running for
                                                    // every other application.
                                                    code.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                    if (sTempElseApp.Count() > 0)
                                                    {
                                                        AddTabTo(ref sTempElseApp, 1);
                                                        code.AddRange(sTempElseApp);
                                                    }
                                                    code.Add(AddTabTo(TXT_ENDIF_APP, 4));
                                                    lines.InsertRange(iAppInsertIndex, code);
                                                }
                                                else if (kvp2.Key == KeyState.Release.ToString())
                                                {
                                                    code.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                    code.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                    code.AddRange(AddTabTo(code2, 6));
                                                    code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                    code.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                    if (sTempElseApp.Count() > 0)
                                                    {
                                                        AddTabTo(ref sTempElseApp, 1);
                                                        code.AddRange(sTempElseApp);
                                                    }
                                                    code.Add(AddTabTo(TXT_ENDIF_APP, 4));
                                                    lines.InsertRange(iAppInsertIndex, code);
                                                }
                                            }

                                            else
                                            {
                                                // The layer already holds an application check. An
                                                // Else If for this application is spliced into the
                                                // copied block at the index getAppElse returns.
                                                int iElseApp = getAppElse(sTempElseApp);
                                                code.Add("\t\t\t\t\tElse If AppName = \"" + kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                                if (kvp2.Key == KeyState.Press.ToString())
                                                {
                                                    code.Add(AddTabTo(TXT_IF_PRESS, 6));
                                                    code.AddRange(code2);
                                                    code.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                    code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                    sTempElseApp.InsertRange(iElseApp, code);
                                                    // The edited copy is inserted right after the
                                                    // section header.
                                                    lines.InsertRange(secStart + 1, sTempElseApp);
                                                }
                                                else if (kvp2.Key == KeyState.Release.ToString())
                                                {
                                                    code.Add(AddTabTo(TXT_IF_PRESS, 6));
                                                    code.Add(AddTabTo(TXT_IF_RELEASE, 6));
                                                    code.AddRange(code2);
                                                    code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 6));
                                                    sTempElseApp.InsertRange(iElseApp, code);
                                                    lines.InsertRange(secStart + 1, sTempElseApp);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The layer exists and the scope has no application, so
                                        // the scriplet goes in at indent 5 at the state line found
                                        // from the layer check onward.
                                        code.AddRange(AddTabTo(code2, 5));
                                        if (kvp2.Key == KeyState.Press.ToString())
                                        {
                                            if_flag = GetIndexForState(lines, iLayerExists, secEnd, MWTAG11);
                                            lines.InsertRange(if_flag, code);
                                        }
                                        else if (kvp2.Key == KeyState.Release.ToString())
                                        {
                                            if_flag = GetIndexForState(lines, iLayerExists, secEnd, MWTAG10_11_);
                                            lines.InsertRange(if_flag, code);
                                        }
                                    }
                                }

                                else
                                {

                                    // The layer check is missing. bLayerFound and
                                    // iLayerInsertIndex say whether another layer check exists and
                                    // where this one belongs. The existing body is captured so it
                                    // can become the Else Layer branch or receive an Else If.
                                    bool bLayerFound = false;
                                    int iLayerInsertIndex = -1;
                                    List<string> sTempElseLayer = new List<string>();
                                    // The search starts at secStart, or after the hardware block
                                    // when app_lyr_end is set, so the hardware block is never
                                    // wrapped in a layer check.
                                    if (ImageMap.guimode == GUIMode.SWM && app_lyr_end == -1)
                                    {
                                        LayerInsertIndex(lines, secStart, secEnd, ref iLayerInsertIndex, ref bLayerFound);
                                        sTempElseLayer = GetExistingMacroBlock_Lyr(lines, secStart, secEnd);
                                    }
                                    else if (ImageMap.guimode == GUIMode.SWM && app_lyr_end > -1)
                                    {
                                        LayerInsertIndex(lines, app_lyr_end, secEnd, ref iLayerInsertIndex, ref bLayerFound);
                                        sTempElseLayer = GetExistingMacroBlock_Lyr(lines, app_lyr_end, secEnd);
                                    }
                                    // With an application scope, a new layer check must also
                                    // contain a new application check. The result is: If layer, If
                                    // AppName, press/release, Else App, End If, Else Layer holding
                                    // the old body, End If.
                                    if (kvp.Key.app.ProcessName != "" && kvp.Key.app.ProcessName != scope_def.app.ProcessName)
                                    {
                                        if (!bLayerFound)
                                        {
                                            // The layer condition tests the layer's VarName
                                            // against 1.
                                            code.Add("\t\t\tIf " + kvp.Key.layer.VarName + " = 1 'Layer Check [MWTAG16]");
                                            code.Add("\t\t\t\tIf AppName = \"" + kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                            if (kvp2.Key == KeyState.Press.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                code.AddRange(AddTabTo(code2, 6));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                code.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                code.Add(AddTabTo(TXT_ENDIF_APP, 4));
                                                // The previous body, one tab deeper, becomes the
                                                // Else Layer branch, so it still runs when this
                                                // layer is off.
                                                code.Add(AddTabTo(TXT_ELSE_LAYER, 3));
                                                if (sTempElseLayer.Count() > 0)
                                                {
                                                    AddTabTo(ref sTempElseLayer, 1);
                                                    code.AddRange(sTempElseLayer);
                                                }
                                                code.Add(AddTabTo(TXT_ENDIF_LAYER, 3));
                                                lines.InsertRange(iLayerInsertIndex, code);
                                            }
                                            else if (kvp2.Key == KeyState.Release.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                code.AddRange(AddTabTo(code2, 6));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                code.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                code.Add(AddTabTo(TXT_ENDIF_APP, 4));
                                                code.Add(AddTabTo(TXT_ELSE_LAYER, 3));
                                                if (sTempElseLayer.Count() > 0)
                                                {
                                                    AddTabTo(ref sTempElseLayer, 1);
                                                    code.AddRange(sTempElseLayer);
                                                }
                                                code.Add(AddTabTo(TXT_ENDIF_LAYER, 3));
                                                lines.InsertRange(iLayerInsertIndex, code);
                                            }
                                        }
                                        else
                                        {
                                            // Some layer check already exists. An Else If for this
                                            // layer, with its own application block, is spliced
                                            // into the copied body at the index getLayerElse
                                            // returns. The copy then goes back right after the
                                            // section header.
                                            int iElseLayer = getLayerElse(sTempElseLayer);
                                            code.Add("\t\t\tElse If " + kvp.Key.layer.VarName + " = 1 'Layer Check [MWTAG16]");
                                            code.Add("\t\t\t\tIf AppName = \"" + kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                            if (kvp2.Key == KeyState.Press.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                code.AddRange(AddTabTo(code2, 6));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                code.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                code.Add(AddTabTo(TXT_ENDIF_APP, 4));
                                                sTempElseLayer.InsertRange(iElseLayer, code);
                                                lines.InsertRange(secStart + 1, sTempElseLayer);
                                            }
                                            else if (kvp2.Key == KeyState.Release.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                code.AddRange(AddTabTo(code2, 6));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                code.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                code.Add(AddTabTo(TXT_ENDIF_APP, 4));
                                                sTempElseLayer.InsertRange(iElseLayer, code);
                                                lines.InsertRange(secStart + 1, sTempElseLayer);
                                            }
                                        }
                                    }
                                    //No App
                                    else
                                    {
                                        // Without an application, a new layer block is one level
                                        // shallower: press/release lines at indent 4 and the
                                        // scriplet at indent 5.
                                        if (!bLayerFound)
                                        {
                                            code.Add("\t\t\tIf " + kvp.Key.layer.VarName + " = 1 'Layer Check [MWTAG16]");
                                            if (kvp2.Key == KeyState.Press.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                code.AddRange(AddTabTo(code2, 5));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                code.Add(AddTabTo(TXT_ELSE_LAYER, 3));
                                                if (sTempElseLayer.Count() > 0)
                                                {
                                                    AddTabTo(ref sTempElseLayer, 1);
                                                    code.AddRange(sTempElseLayer);
                                                }
                                                code.Add(AddTabTo(TXT_ENDIF_LAYER, 3));
                                                lines.InsertRange(iLayerInsertIndex, code);
                                            }
                                            else if (kvp2.Key == KeyState.Release.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                code.AddRange(AddTabTo(code2, 5));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                code.Add(AddTabTo(TXT_ELSE_LAYER, 3));
                                                if (sTempElseLayer.Count() > 0)
                                                {
                                                    AddTabTo(ref sTempElseLayer, 1);
                                                    code.AddRange(sTempElseLayer);
                                                }
                                                code.Add(AddTabTo(TXT_ENDIF_LAYER, 3));
                                                lines.InsertRange(iLayerInsertIndex, code);
                                            }
                                        }
                                        else
                                        {
                                            // As above but with no application block: the Else If
                                            // for this layer holds the press/release lines
                                            // directly.
                                            int iElseLayer = getLayerElse(sTempElseLayer);
                                            code.Add("\t\t\tElse If " + kvp.Key.layer.VarName + " = 1 'Layer Check [MWTAG16]");
                                            if (kvp2.Key == KeyState.Press.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                code.AddRange(AddTabTo(code2, 5));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                sTempElseLayer.InsertRange(iElseLayer, code);
                                                lines.InsertRange(secStart + 1, sTempElseLayer);
                                            }
                                            else if (kvp2.Key == KeyState.Release.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                code.AddRange(AddTabTo(code2, 5));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                sTempElseLayer.InsertRange(iElseLayer, code);
                                                lines.InsertRange(secStart + 1, sTempElseLayer);
                                            }
                                        }
                                    }
                                }
                            }
                            else //No Layer
                            {
                                // The scope has no layer but has an application. AppExistsForCID
                                // searches the whole section for this application's check.
                                if (kvp.Key.app.ProcessName != "" && kvp.Key.app.ProcessName != scope_def.app.ProcessName)
                                {
                                    int iAppExists = AppExistsForCID(lines, secStart, secEnd, kvp.Key.app.ProcessName);
                                    if (iAppExists > -1)
                                    {
                                        // The application check exists, so only the scriplet goes
                                        // in, at indent 5 on its Press or Release state line.
                                        code.AddRange(AddTabTo(code2, 5));
                                        if (kvp2.Key == KeyState.Press.ToString())
                                        {
                                            if_flag = GetIndexForState(lines, iAppExists, secEnd, MWTAG11);
                                            lines.InsertRange(if_flag, code);
                                        }
                                        else if (kvp2.Key == KeyState.Release.ToString())
                                        {
                                            if_flag = GetIndexForState(lines, iAppExists, secEnd, MWTAG10_11_);
                                            lines.InsertRange(if_flag, code);
                                        }
                                    }

                                    else
                                    {
                                        // Where a new application check goes depends on whether a
                                        // hardware block precedes the body, in the same way as the
                                        // layer case.
                                        bool bAppFoundNoLayer = false;
                                        int iAppInsertIndex = -1;
                                        List<string> sTempElseApp = new List<string>();
                                        if (ImageMap.guimode == GUIMode.SWM && app_lyr_end == -1)
                                        {
                                            AppInsertIndex_noLayer(lines, secStart, secEnd, ref iAppInsertIndex, ref bAppFoundNoLayer);
                                            sTempElseApp = GetExistingMacroBlock_App_noLayer(lines, secStart, secEnd);
                                        }
                                        else if (ImageMap.guimode == GUIMode.SWM && app_lyr_end > -1)
                                        {
                                            AppInsertIndex_noLayer(lines, app_lyr_end, secEnd, ref iAppInsertIndex, ref bAppFoundNoLayer);
                                            sTempElseApp = GetExistingMacroBlock_App_noLayer(lines, app_lyr_end, secEnd);
                                        }

                                        if (!bAppFoundNoLayer)
                                        {
                                            // This is the first application check in the section.
                                            // It is built as If AppName with the scriplet in the
                                            // matching branch, the old body as its Else App
                                            // branch, and End If.
                                            code.Add("\t\t\tIf AppName = \"" + kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                            if (kvp2.Key == KeyState.Press.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                code.AddRange(AddTabTo(code2, 5));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                code.Add(AddTabTo(TXT_ELSE_APP, 3));
                                                if (sTempElseApp.Count() > 0)
                                                {
                                                    AddTabTo(ref sTempElseApp, 1);
                                                    code.AddRange(sTempElseApp);
                                                }
                                                code.Add(AddTabTo(TXT_ENDIF_APP, 3));
                                                lines.InsertRange(iAppInsertIndex, code);
                                            }
                                            else if (kvp2.Key == KeyState.Release.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 6));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 6));
                                                code.AddRange(AddTabTo(code2, 5));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 6));
                                                code.Add(AddTabTo(TXT_ELSE_APP, 5));
                                                if (sTempElseApp.Count() > 0)
                                                {
                                                    AddTabTo(ref sTempElseApp, 1);
                                                    code.AddRange(sTempElseApp);
                                                }
                                                code.Add(AddTabTo(TXT_ENDIF_APP, 5));
                                                lines.InsertRange(iAppInsertIndex, code);
                                            }
                                        }
                                        else
                                        {
                                            // An application check already exists. An Else If for
                                            // this one is spliced in at the index getAppElse
                                            // returns.
                                            int iElseApp = getAppElse(sTempElseApp);
                                            code.Add("\t\t\tElse If AppName = \"" + kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                            if (kvp2.Key == KeyState.Press.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                code.AddRange(AddTabTo(code2, 5));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                sTempElseApp.InsertRange(iElseApp, code);
                                                // The copy goes after the hardware block when one
                                                // exists; otherwise it goes right after the header.
                                                if (ImageMap.guimode == GUIMode.SWM && app_lyr_end == -1) lines.InsertRange(secStart + 1, sTempElseApp);
                                                else if (ImageMap.guimode == GUIMode.SWM && app_lyr_end > -1) lines.InsertRange(app_lyr_end + 1, sTempElseApp);
                                            }
                                            else if (kvp2.Key == KeyState.Release.ToString())
                                            {
                                                code.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                code.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                code.AddRange(AddTabTo(code2, 5));
                                                code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                sTempElseApp.InsertRange(iElseApp, code);
                                                if (ImageMap.guimode == GUIMode.SWM && app_lyr_end == -1) lines.InsertRange(secStart + 1, sTempElseApp);
                                                else if (ImageMap.guimode == GUIMode.SWM && app_lyr_end > -1) lines.InsertRange(app_lyr_end + 1, sTempElseApp);
                                            }
                                        }
                                    }
                                }
                                //No Layer, No App
                                else
                                {
                                    // The scope has neither layer nor application, so the scriplet
                                    // joins the plain press/release block at indent 4.
                                    if (kvp2.Key == KeyState.Press.ToString())
                                    {
                                        if_flag = GetIndexForState(lines, secStart, secEnd, MWTAG11);
                                        // No MWTAG11 line means there is no press/release block,
                                        // so one is created around the scriplet.
                                        if ((if_flag) < 0)
                                        {
                                            code.Add(AddTabTo(TXT_IF_PRESS, 3));
                                            code.AddRange(AddTabTo(code2, 4));
                                            code.Add(AddTabTo(TXT_IF_RELEASE, 3));
                                            code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 3));
                                            if (ImageMap.guimode == GUIMode.SWM && app_lyr_end == -1) lines.InsertRange(secStart + 1, code);
                                            else if (ImageMap.guimode == GUIMode.SWM && app_lyr_end > -1) lines.InsertRange(app_lyr_end + 1, code);
                                        }
                                        else
                                        {
                                            // The block exists, so only the scriplet is inserted
                                            // at the state line.
                                            code.AddRange(AddTabTo(code2, 4));
                                            lines.InsertRange(if_flag, code);
                                        }
                                    }
                                    else if (kvp2.Key == KeyState.Release.ToString())
                                    {
                                        // Release lines are placed by the MWTAG10_11_ line. A
                                        // freshly created block puts the scriplet after
                                        // TXT_IF_RELEASE.
                                        if_flag = GetIndexForState(lines, secStart, secEnd, MWTAG10_11_);
                                        if (if_flag < 0)
                                        {
                                            code.Add(AddTabTo(TXT_IF_PRESS, 4));
                                            code.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                            code.AddRange(AddTabTo(code2, 4));
                                            code.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                            if (ImageMap.guimode == GUIMode.SWM && app_lyr_end == -1) lines.InsertRange(secStart + 1, code);
                                            else if (ImageMap.guimode == GUIMode.SWM && app_lyr_end > -1) lines.InsertRange(app_lyr_end + 1, code);
                                            UpdateSectionIndexes(null, xkd, lines, cID, ref secStart, ref secEnd);
                                        }
                                        else
                                        {
                                            code.AddRange(AddTabTo(code2, 4));
                                            lines.InsertRange(if_flag, code);
                                        }
                                    }
                                }
                            }
                            // Every SWM insertion shifts the section end, so the bounds are
                            // refreshed before the next macro line searches them.
                            UpdateSectionIndexes(null, xkd, lines, cID, ref secStart, ref secEnd);
                        }
                        else if (ImageMap.guimode == GUIMode.HWM)
                        {
                            // In HWM mode, keyboard captures are turned into hex bytes directly.
                            if (tmc.KeyboardCaptured)
                            {
                                string snippet = "";
                                // Details, with double quotes removed, is a comma-separated list
                                // of scan:state pairs; for example, 30:1,30:0 is a down and an up
                                // of scan code 30. An item without ':' gives Substring a negative
                                // length and throws. A non-numeric part makes Convert.ToInt16
                                // throw.
                                string[] scancode = RemoveDoubleQuotes(tmc.Details).Split(',');
                                foreach (string s in scancode)
                                {
                                    int sc = Convert.ToInt16(s.Substring(0, s.IndexOf(':')));
                                    int st = Convert.ToInt16(s.Substring(s.IndexOf(':') + 1));
                                    while (sc > 255) sc -= 0x80;
                                    // The while loop above subtracts 0x80 until sc is at most 255;
                                    // for example, 300 becomes 172, and 457 becomes 329 and then
                                    // 201. The result indexes scantohid, and that entry is written
                                    // as hex.
                                    string hexcode = BinToHex(Convert.ToByte(scantohid[sc]));
                                    // A down state (1) emits just the hex byte, and an up state
                                    // (0) emits FE before it, each followed by a space. Any other
                                    // state adds nothing.
                                    if (st == 1/*DOWN*/)
                                    {
                                        snippet += hexcode + ' ';
                                    }
                                    else if (st == 0/*UP*/)
                                    {
                                        snippet += "FE " + hexcode + ' ';
                                    }
                                }
                                // Bytes from successive captured lines accumulate in scst in
                                // recording order.
                                scst += snippet;
                            }
                            else
                            {
                                if (tmc.Scriplet != null)
                                {
                                    // A scriplet that is not whole-key appends its hex to scst
                                    // like any other line.
                                    if (!tmc.Scriplet.wholekey)
                                        HWMacroToHex(code2, ref scst);
                                    else
                                    {
                                        // A whole-key scriplet keeps a copy of its raw lines in
                                        // hw_temp for the final block and is converted through the
                                        // cID overload of HWMacroToHex.
                                        hw_temp = new List<string>(code2);
                                        HWMacroToHex(cID, code2);
                                        // scst is emptied, which drops bytes that earlier lines of
                                        // this state had added, so nothing is stored for the state
                                        // unless later lines add more.
                                        scst = "";
                                    }
                                }
                                // A function read back from the script has no scriplet; its
                                // lines are the hardware calls themselves.
                                else
                                    HWMacroToHex(code2, ref scst);
                            }
                        }
                    }
                    // When a state's lines are done, its bytes are stored under this button, the
                    // scope's layer display name and the parsed state. An empty scst stores
                    // nothing.
                    if (HWMACROS_Scr != null && !string.IsNullOrEmpty(scst))
                    {
                        // Enum.Parse ignores case here and throws when the key is not a KeyState
                        // name.
                        KeyState kState = (KeyState)Enum.Parse(typeof(KeyState), kvp2.Key, true);
                        PopulateHWMACROS_Scr(scst, cID, kvp.Key.layer.DisplayName, kState);
                    }
                }
            }

            // In HWM mode the hardware block is regenerated, but only when HWMACROS_Scr holds an
            // entry for this button. Otherwise the block removed earlier is not written back.
            if (ImageMap.guimode == GUIMode.HWM)
            {
                // The keys are scanned for cID, and the loop breaks after the match.
                foreach (int i_cid in HWMACROS_Scr.Keys)
                {
                    if (i_cid == cID)
                    {
                        // The section bounds and block start are found again on the edited lines,
                        // this time looking only for MWTAG17 and HWTAG1.
                        int secStart2 = -1, secEnd2 = -1;
                        int mouse_start2, mouse_layer_start2, hw_start2, lyr_end2;
                        mouse_start2 = mouse_layer_start2 = hw_start2 = lyr_end2 = -1;
                        UpdateSectionIndexes(null, xkd, lines, i_cid, ref secStart2, ref secEnd2);

                        //mouse script section starts
                        for (int i = secStart2; i < secEnd2; i++)
                        {
                            if (lines[i].Contains(MWTAG17))
                            {
                                mouse_start2 = i;
                                break;
                            }
                        }
                        for (int i = secStart2; i < secEnd2; i++)
                        {
                            if (lines[i].Contains(HWTAG1))
                            {
                                mouse_layer_start2 = i;
                                break;
                            }
                        }
                        // Without an HWTAG1 line, the block goes after the MWTAG17 line when there
                        // is one, otherwise right after the section header.
                        if (mouse_layer_start2 == -1 && secStart2 > 0)
                        {
                            if (mouse_start2 > 0) mouse_layer_start2 = mouse_start2 + 1;
                            else mouse_layer_start2 = secStart2 + 1;
                        }
                        if (mouse_layer_start2 > -1)
                        {
                            for (int i = mouse_layer_start2; i < secEnd2; i++)
                            {
                                if (lines[i].Contains(MWTAG10) || lines[i].Contains(MWTAG15) || lines[i].Contains(MWTAG16))
                                {
                                    lyr_end2 = i - 1;
                                    break;
                                }
                            }
                        }

                        // Unless a whole-key scriplet was seen, the block is built per layer. Each
                        // layer gets an HWTAG1 layer line at indent 2, then per state a Press line
                        // tagged HWTAG2 or a Release line tagged HWTAG3 at indent 3. AddHWMacroPi3
                        // turns the stored bytes into lines at indent 4.
                        List<string> code = new List<string>();
                        if (hw_temp == null)
                        {
                            foreach (string lyr in HWMACROS_Scr[i_cid].Keys)
                            {
                                // A layer with no stored states gets no layer line at all.
                                if (HWMACROS_Scr[i_cid][lyr].Count < 1)
                                    continue;
                                code.Add(AddTabTo(lyr + '\t' + HWTAG1, 2, true));
                                foreach (KeyState i_state in HWMACROS_Scr[i_cid][lyr].Keys)
                                {
                                    if (i_state == KeyState.Press) code.Add(AddTabTo(i_state.ToString() + '\t' + HWTAG2, 3, true));
                                    else if (i_state == KeyState.Release) code.Add(AddTabTo(i_state.ToString() + '\t' + HWTAG3, 3, true));

                                    // The stored bytes are only written when AddHWMacroPi3 returns
                                    // at least one line; a null or empty result leaves the state
                                    // header with nothing under it.
                                    List<string> sTemp = AddHWMacroPi3(HWMACROS_Scr[i_cid][lyr][i_state], i_state, true);
                                    if (sTemp != null && sTemp.Count() > 0)
                                    {
                                        AddTabTo(ref sTemp, 4, true);
                                        code.AddRange(sTemp);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A whole-key scriplet's raw lines replace the generated block, so the
                            // stored bytes are not written out as text here.
                            code = hw_temp;
                        }

                        // Nothing is inserted when there is no block start or when the block is
                        // empty.
                        if (mouse_layer_start2 > -1 && code.Count() > 0) lines.InsertRange(mouse_layer_start2, code);
                        break;
                    }
                }
            }
            // The edited lines are joined into script, which ScriptBuild receives together with
            // the device ids.
            ScriptLinesToString(lines, ref script);
            _oFormScript.ScriptBuild(iPID, iUID, iID, script);
            // The macro lists are reloaded from xkd after ScriptBuild, hardware first and software
            // second.
            LoadMacros_HW_Script(xkd);
            LoadMacros_SW(xkd);
        }
    }
}
