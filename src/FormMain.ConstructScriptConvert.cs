/*
 * Rebuilds the macro script text for one device, identified by PID and UID, by writing converted
 * macros into each key's section and recording per key whether that section was found. The
 * starting lines come from the in-memory device's ScriptSource if there is one, otherwise from a
 * matching Script_<pid>_<uid>.mw3 file in the scripts folder, otherwise from a template filled
 * from the device folder's XML configuration. For each key in Converted, the old body of its
 * section is cleared. Each macro line is then turned into script code and inserted under nested
 * layer and app If blocks and a Press or Release branch, and those blocks are created when absent.
 * Each insertion shifts line positions, so the section's start and end indexes are recomputed
 * after every change before the lines are joined back into one string.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using PIEHid32Net;
using System.Text.RegularExpressions;
using Microsoft.JScript;
using Microsoft.VisualBasic;
using System.Linq;
using Interfaces;
using ControlLib;
using System.Media;
using System.Text;


namespace MW3
{
    public partial class FormMain : System.Windows.Forms.Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        /// <summary>
        /// Returns the rebuilt script text, or null when the device's XML configuration cannot be
        /// deserialized. For every key in Converted, it appends one Translation to translated:
        /// false when the key's section cannot be located, true otherwise. Keys are visited in
        /// ascending order because Converted is a SortedDictionary.
        /// </summary>
        public string ConstructScriptConvert(int PID_d, int UID_d, SortedDictionary<int, SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>> Converted, ref List<Translation> translated)
        {
            // Stays a default-constructed Device unless the template path below loads one from
            // XML. Whichever it is, it is then passed to every UpdateSectionIndexes call.
            Device dev = new Device();
            string script_path = PATH_MYSCRIPTS;
            // An empty list here marks "no script source found yet", and that is what triggers
            // template creation further down.
            List<string> scriptlines = new List<string>();
            string script = "";
            int pid = PID_d;
            int uid = UID_d;

            #region [READ SCRIPT FILE]
            // A device already known in memory takes priority over any script file on disk.
            XKDevice xKDevice = GetXKDevice(pid, uid, false);
            // Regex.Split returns the input as a single element when nothing matches, so an empty
            // ScriptSource gives one empty line, a count of 1. In that case the template step is
            // skipped.
            if (xKDevice != null)
                scriptlines = new List<string>(Regex.Split(xKDevice.ScriptSource, "\r\n"));
            else
            {
                if (Directory.Exists(script_path))
                {
                    // Only the top level of the scripts folder is searched; subfolders are
                    // ignored.
                    string[] files = Directory.GetFiles(script_path, "*.mw3", SearchOption.TopDirectoryOnly);
                    foreach (string scriptfile in files)
                    {
                        // The pattern is unanchored and its dot matches any character, so any file
                        // name that merely contains Script_<digits>_<digits> followed by any
                        // character and mw3 also matches.
                        Match m = Regex.Match(Path.GetFileName(scriptfile), @"Script_([0-9]+)_([0-9]+).mw3");
                        if (m.Success)
                        {
                            // The groups contain only digits, so the values are never negative.
                            // Convert.ToInt16 throws OverflowException for numbers above 32767,
                            // and nothing here catches it.
                            int scrpt_pid = System.Convert.ToInt16(m.Groups[1].Value);
                            int scrpt_uid = System.Convert.ToInt16(m.Groups[2].Value);

                            // If several files match the same PID and UID, each match overwrites
                            // scriptlines, so the last one returned by GetFiles wins.
                            if (scrpt_pid == PID_d && scrpt_uid == UID_d)
                            {
                                // GetFiles already returns paths that begin with script_path. When
                                // that folder path is absolute, Path.Combine returns scriptfile
                                // unchanged because its second argument is rooted.
                                string extscript = GetScriptSource(Path.Combine(script_path, scriptfile));
                                scriptlines = new List<string>(Regex.Split(extscript, "\r\n"));
                            }
                        }
                    }
                }
            }
            #endregion

            #region [CREATE NEW SCRIPT AS NEEDED]
            // A new script is built only when neither the in-memory device nor a script file
            // supplied any lines.
            if (scriptlines.Count == 0)
            {
                string dev_name = GetDeviceName(PID_d);
                string path_ = LookupDeviceFolderPath(PID_d);

                Assembly assembly = Assembly.GetExecutingAssembly();
                // When the device folder is missing, scriptlines stays empty and dev stays
                // default, and the key loop below still runs on those values.
                if (Directory.Exists(path_))
                {
                    string[] files = Directory.GetFiles(path_, "*.xml", SearchOption.TopDirectoryOnly);
                    // The first XML file found is used as the report configuration. With no XML
                    // file in the folder, files[0] throws IndexOutOfRangeException outside the try
                    // block. GetFiles does not guarantee an order, so with several XML files the
                    // choice depends on the file system.
                    string repcfg_file = files[0];
                    try
                    {
                        // Only deserialization errors are caught. The error is logged, shown to
                        // the user, and the method gives up with null.
                        dev = XML.ObjectXMLSerializer<Device>.Load(repcfg_file);
                    }
                    catch (Exception ex)
                    {
                        MW3.ErrorLog.ErrorRoutine(FormMain.ErrLogType, ex, true);
                        string msg = "ReportConfig.xml is corrupted for device: " + dev_name + Environment.NewLine + ex.Message;
                        MessageBox.Show(msg, FormMain.APPNAME + " Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // translated has not been touched yet at this point, so a null return
                        // leaves the caller's list unchanged.
                        return null;
                    }

                    int templateFileIndex = -1;
                    // Unlike the XML lookup, template files are searched in all subfolders of the
                    // device folder.
                    files = Directory.GetFiles(path_, "*_template.mw3", SearchOption.AllDirectories);
                    string template = "";
                    // With several templates, the user picks one, and the returned index is used
                    // directly to index files. With exactly one, it is used without asking.
                    if (files.Count() > 1)
                    {
                        MultiDeviceSelecter selecter = new MultiDeviceSelecter();
                        templateFileIndex = selecter.ShowMe(this, pid, new List<string>(files), 2);
                    }
                    else if (files.Count() == 1)
                        templateFileIndex = 0;

                    // The device template is filled with the flag set to true; the embedded
                    // default template further down is filled with it set to false.
                    if (templateFileIndex > -1)
                    {
                        // Templates are read as UTF-16 (Encoding.Unicode); a byte order mark in
                        // the file still takes precedence, since this StreamReader constructor
                        // detects it.
                        using (StreamReader sr = new StreamReader(files[templateFileIndex], System.Text.Encoding.Unicode))
                        {
                            template = FillScripTemplate(sr, dev, uid, true);
                            sr.Close();
                        }
                    }
                    else if (templateFileIndex == -1)
                    {
                        // Falls back to the template embedded as a manifest resource in the
                        // executing assembly.
                        using (StreamReader sr = new StreamReader(assembly.GetManifestResourceStream("MW3.ScripTemplate.mw3"), System.Text.Encoding.Unicode))
                        {
                            template = FillScripTemplate(sr, dev, uid, false);
                            sr.Close();
                        }
                    }
                    // The filled template is split on CRLF, the same way as the other script
                    // sources, so all later index arithmetic works on one line per entry.
                    scriptlines = new List<string>(Regex.Split(template, "\r\n"));
                }
            }
            #endregion

            #region [ADD TRANSLATED COMMAND TO SCRIPT]
            // One pass per key index. The nested dictionaries group that key's macros by Scope
            // (layer and app), then by state name, then list the macro lines in order.
            foreach (KeyValuePair<int, SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>> kvp in Converted)
            {
                int kbKey = kvp.Key;

                int startLine = -1;
                int endLine = -1;
                // UpdateSectionIndexes locates this key's section and fills startLine and endLine.
                // When it returns false, the key is reported as not translated and the script is
                // left as it was for that key.
                if (!UpdateSectionIndexes(dev, xKDevice, scriptlines, kbKey, ref startLine, ref endLine))
                {
                    translated.Add(new Translation(kbKey.ToString(), false));
                    continue;
                }
                // True only means the section was found. Macro lines whose conversion fails below
                // are skipped without changing this entry.
                translated.Add(new Translation(kbKey.ToString(), true));

                // Deletes everything from the line after startLine through endLine inclusive, so
                // the old body is discarded before regeneration; for example, startLine 10 and
                // endLine 14 remove indexes 11 to 14, four lines. The indexes must then be
                // recomputed because positions after the cut have moved.
                scriptlines.RemoveRange((startLine + 1), (endLine - startLine));
                UpdateSectionIndexes(dev, xKDevice, scriptlines, kbKey, ref startLine, ref endLine);

                int defaultIndex = -1;

                #region [SCRIPT STRUCTURE SETUP]
                // A key with no macros still gets an empty Press/Release skeleton, unless one can
                // already be found in its section.
                if (CountMacro(kvp.Value) < 1)
                {
                    // A negative result means no Press insertion point exists between startLine
                    // and endLine.
                    defaultIndex = GetIndexForState(scriptlines, startLine, endLine, FormMain.MWTAG11);
                    if (defaultIndex < 0)
                    {
                        List<string> defaultblock = new List<string>();
                        defaultblock.Add(AddTabTo(TXT_IF_PRESS, 3));
                        defaultblock.Add(AddTabTo(TXT_IF_RELEASE, 3));
                        defaultblock.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 3));
                        // The three skeleton lines go directly after the section's first line, at
                        // three tabs.
                        scriptlines.InsertRange((startLine + 1), defaultblock);
                        // Recomputed because the three inserted lines pushed endLine down.
                        UpdateSectionIndexes(dev, xKDevice, scriptlines, kbKey, ref startLine, ref endLine);
                    }
                }
                #endregion

                #region [TRANSLATED COMMANDS]
                // Scope order comes from the SortedDictionary's comparer for Scope. Because
                // insertion uses positions searched in the current lines, blocks created for
                // earlier scopes are found and reused by later ones.
                foreach (KeyValuePair<Scope, SortedDictionary<string, List<MacroLine>>> l1_kvp in kvp.Value)
                {
                    foreach (KeyValuePair<string, List<MacroLine>> l2_kvp in l1_kvp.Value)
                    {
                        foreach (MacroLine m in l2_kvp.Value)
                        {
                            // GetScripletCode can clear this to signal that a macro line could not
                            // be converted.
                            bool isSuccess = true;
                            List<string> blockTab;
                            List<string> insertlines = new List<string>();
                            List<string> lines = new List<string>();

                            // Captured keystrokes become a single sendScanCode call that receives
                            // the macro's Details. The call is framed by two apostrophe-prefixed
                            // marker lines holding the display text, in the same comment style as
                            // the generated If lines.
                            if (m.KeyboardCaptured)
                            {
                                lines = new List<string>();
                                lines.Add("'<\"" + m.Display + "\">");
                                lines.Add("MW3.sendScanCode(" + m.Details + ")");
                                lines.Add("'</\"" + m.Display + "\">");
                            }
                            else
                            {
                                lines = GetScripletCode(m, ref isSuccess, l2_kvp.Key);
                            }

                            // A failed conversion inserts nothing, which is why skipping the index
                            // refresh at the end of the loop does no harm here.
                            if (!isSuccess)
                                continue;
                            // A scope needs a layer check only when its layer has a display name
                            // and differs from the default scope's layer; otherwise the else
                            // branch far below handles it as layerless.
                            if (l1_kvp.Key.layer.DisplayName != "" && l1_kvp.Key.layer.DisplayName != scope_def.layer.DisplayName)
                            {
                                // A value above -1 is the line where this layer's check already
                                // sits inside the key's section.
                                int layerIndex = LayerExistsForCID(scriptlines, startLine, endLine, l1_kvp.Key.layer.VarName);
                                if (layerIndex > -1)
                                {
                                    // The same test for the app: a non-empty process name that
                                    // differs from the default scope's app means an AppName check
                                    // is needed inside the layer.
                                    if (l1_kvp.Key.app.ProcessName != "" && l1_kvp.Key.app.ProcessName != scope_def.app.ProcessName)
                                    {
                                        // The search starts at the layer's line, so only an app
                                        // check below that layer, up to endLine, counts.
                                        int appIndex_inLayer = AppExistsForLayer(scriptlines, layerIndex, endLine, l1_kvp.Key.app.ProcessName);
                                        if (appIndex_inLayer > -1)
                                        {
                                            // Six tabs: the section's base depth plus the layer,
                                            // app and Press/Release nesting levels.
                                            blockTab = AddTabTo(lines, 6);
                                            insertlines = blockTab;

                                            // States are matched by comparing against the enum
                                            // member names. A state string other than Press or
                                            // Release inserts nothing.
                                            if (l2_kvp.Key == (KeyState.Press).ToString())
                                            {
                                                // The index found for the state tag, searched from
                                                // the app's line, is used directly as the insertion
                                                // point, so the new lines push the line at that
                                                // index down.
                                                defaultIndex = GetIndexForState(scriptlines, appIndex_inLayer, endLine, FormMain.MWTAG11);
                                                scriptlines.InsertRange(defaultIndex, insertlines);
                                            }
                                            else if (l2_kvp.Key == (KeyState.Release).ToString())
                                            {
                                                defaultIndex = GetIndexForState(scriptlines, appIndex_inLayer, endLine, FormMain.MWTAG10_11_);
                                                scriptlines.InsertRange(defaultIndex, insertlines);
                                            }
                                        }
                                        else
                                        {
                                            // The layer exists but has no check for this app, so a
                                            // new app block must be created.
                                            int startIndex = -1;
                                            bool appExists = false;
                                            // Fills startIndex with where the new app block goes
                                            // and appExists with whether the layer already holds
                                            // another app check. That second value chooses between
                                            // a fresh If and an added Else If.
                                            AppInsertIndex_inLayer(scriptlines, layerIndex, endLine, ref startIndex, ref appExists);
                                            // Captures the macro lines already written under this
                                            // layer, so they can be carried into the new block.
                                            List<string> insertMacroBlock = GetExistingMacroBlock_App_inLayer(scriptlines, layerIndex, endLine);
                                            if (!appExists)
                                            {
                                                // A new app check at four tabs, one level deeper
                                                // than the layer check.
                                                insertlines.Add("\t\t\t\tIf AppName = \"" + l1_kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                                if (l2_kvp.Key == (KeyState.Press).ToString())
                                                {
                                                    insertlines.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                    blockTab = AddTabTo(lines, 6);
                                                    insertlines.AddRange(blockTab);
                                                    insertlines.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                    insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                    // Existing macros are re-indented one level and
                                                    // placed in the Else branch, so they still run when
                                                    // the active app is not this one.
                                                    insertlines.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                    if (insertMacroBlock.Count() > 0)
                                                    {
                                                        AddTabTo(ref insertMacroBlock, 1);
                                                        insertlines.AddRange(insertMacroBlock);
                                                    }
                                                    insertlines.Add(AddTabTo(TXT_ENDIF_APP, 4));

                                                    // The whole If/Else/End If app block goes in at the
                                                    // position returned by AppInsertIndex_inLayer.
                                                    scriptlines.InsertRange(startIndex, insertlines);
                                                }
                                                else if (l2_kvp.Key == (KeyState.Release).ToString())
                                                {
                                                    // For Release, the macro lines sit after the release
                                                    // marker instead of between the press and release
                                                    // markers.
                                                    insertlines.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                    insertlines.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                    blockTab = AddTabTo(lines, 6);
                                                    insertlines.AddRange(blockTab);
                                                    insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                    insertlines.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                    if (insertMacroBlock.Count() > 0)
                                                    {
                                                        AddTabTo(ref insertMacroBlock, 1);
                                                        insertlines.AddRange(insertMacroBlock);
                                                    }
                                                    insertlines.Add(AddTabTo(TXT_ENDIF_APP, 4));

                                                    scriptlines.InsertRange(startIndex, insertlines);
                                                }
                                            }
                                            else
                                            {
                                                // Another app check already exists, so this app
                                                // becomes an Else If branch. It is spliced into the
                                                // captured block at the line getAppElse returns.
                                                int appElseLine = getAppElse(insertMacroBlock);
                                                insertlines.Add("\t\t\t\t\tElse If AppName = \"" + l1_kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                                if (l2_kvp.Key == (KeyState.Press).ToString())
                                                {
                                                    insertlines.Add(AddTabTo(TXT_IF_PRESS, 6));
                                                    insertlines.AddRange(lines);
                                                    insertlines.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                    insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));

                                                    insertMacroBlock.InsertRange(appElseLine, insertlines);
                                                    // The captured block, now holding the extra branch,
                                                    // is inserted right after the section's first line
                                                    // rather than at startIndex.
                                                    scriptlines.InsertRange(startLine + 1, insertMacroBlock);
                                                }
                                                else if (l2_kvp.Key == (KeyState.Release).ToString())
                                                {
                                                    insertlines.Add(AddTabTo(TXT_IF_PRESS, 6));
                                                    insertlines.Add(AddTabTo(TXT_IF_RELEASE, 6));
                                                    insertlines.AddRange(lines);
                                                    insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 6));

                                                    insertMacroBlock.InsertRange(appElseLine, insertlines);
                                                    scriptlines.InsertRange(startLine + 1, insertMacroBlock);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The scope has this layer but no specific app, so the
                                        // lines go straight into the layer's Press or Release
                                        // branch at five tabs.
                                        blockTab = AddTabTo(lines, 5);
                                        insertlines = blockTab;

                                        if (l2_kvp.Key == (KeyState.Press).ToString())
                                        {
                                            defaultIndex = GetIndexForState(scriptlines, layerIndex, endLine, FormMain.MWTAG11);
                                            scriptlines.InsertRange(defaultIndex, insertlines);
                                        }
                                        else if (l2_kvp.Key == (KeyState.Release).ToString())
                                        {
                                            defaultIndex = GetIndexForState(scriptlines, layerIndex, endLine, FormMain.MWTAG10_11_);
                                            scriptlines.InsertRange(defaultIndex, insertlines);
                                        }
                                    }
                                }
                                else
                                {
                                    // No check exists yet for this layer in the key's section, so
                                    // a layer block must be built.
                                    bool layerExists = false;
                                    int startIndex = -1;
                                    // Fills startIndex with the insertion point and layerExists
                                    // with whether the section already contains another layer
                                    // check. That second value decides between If and Else If.
                                    LayerInsertIndex(scriptlines, startLine, endLine, ref startIndex, ref layerExists);
                                    // Captures the section's existing macro lines so they can
                                    // become the Else branch of the new layer check.
                                    List<string> insertMacroBlock = GetExistingMacroBlock_Lyr(scriptlines, startLine, endLine);
                                    if (l1_kvp.Key.app.ProcessName != "" && l1_kvp.Key.app.ProcessName != scope_def.app.ProcessName)
                                    {
                                        if (!layerExists)
                                        {
                                            // The layer is active when its variable equals 1; the
                                            // app check nested inside it is indented one level
                                            // deeper.
                                            insertlines.Add("\t\t\tIf " + l1_kvp.Key.layer.VarName + " = 1 'Layer Check [MWTAG16]"); //------> layer
                                            insertlines.Add("\t\t\t\tIf AppName = \"" + l1_kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]"); //------> App
                                            if (l2_kvp.Key == (KeyState.Press).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                blockTab = AddTabTo(lines, 6);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                insertlines.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_APP, 4));
                                                // After the app block closes, the layer's Else
                                                // branch receives the previous macros, re-indented
                                                // one level, so they still run when the layer is
                                                // off.
                                                insertlines.Add(AddTabTo(TXT_ELSE_LAYER, 3));
                                                if (insertMacroBlock.Count() > 0)
                                                {
                                                    AddTabTo(ref insertMacroBlock, 1);
                                                    insertlines.AddRange(insertMacroBlock);
                                                }
                                                insertlines.Add(AddTabTo(TXT_ENDIF_LAYER, 3));

                                                // The full layer block, with the app block and the
                                                // Else fallback, is inserted at the index from
                                                // LayerInsertIndex.
                                                scriptlines.InsertRange(startIndex, insertlines);
                                            }
                                            else if (l2_kvp.Key == (KeyState.Release).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                blockTab = AddTabTo(lines, 6);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                insertlines.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_APP, 4));
                                                insertlines.Add(AddTabTo(TXT_ELSE_LAYER, 3));
                                                if (insertMacroBlock.Count() > 0)
                                                {
                                                    AddTabTo(ref insertMacroBlock, 1);
                                                    insertlines.AddRange(insertMacroBlock);
                                                }
                                                insertlines.Add(AddTabTo(TXT_ENDIF_LAYER, 3));

                                                scriptlines.InsertRange(startIndex, insertlines);
                                            }
                                        }
                                        else
                                        {
                                            // Another layer check already exists, so this layer is
                                            // added as an Else If branch at the position
                                            // getLayerElse finds in the captured block.
                                            int layerElseLine = getLayerElse(insertMacroBlock);
                                            insertlines.Add("\t\t\tElse If " + l1_kvp.Key.layer.VarName + " = 1 'Layer Check [MWTAG16]");
                                            insertlines.Add("\t\t\t\tIf AppName = \"" + l1_kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");

                                            if (l2_kvp.Key == (KeyState.Press).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                blockTab = AddTabTo(lines, 6);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                insertlines.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_APP, 4));

                                                // This branch carries no Else fallback of its own:
                                                // the surrounding layer chain already has the
                                                // previous macros in its Else.
                                                insertMacroBlock.InsertRange(layerElseLine, insertlines);
                                                // The captured block with the new branch goes in
                                                // directly after the section's first line.
                                                scriptlines.InsertRange((startLine + 1), insertMacroBlock);
                                            }
                                            else if (l2_kvp.Key == (KeyState.Release).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 5));
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 5));
                                                blockTab = AddTabTo(lines, 6);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 5));
                                                insertlines.Add(AddTabTo(TXT_ELSE_APP, 4));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_APP, 4));

                                                insertMacroBlock.InsertRange(layerElseLine, insertlines);
                                                scriptlines.InsertRange((startLine + 1), insertMacroBlock);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The scope has a layer but no specific app, so the layer
                                        // block holds the Press/Release skeleton directly, one
                                        // level shallower than in the app case.
                                        if (!layerExists)
                                        {
                                            insertlines.Add("\t\t\tIf " + l1_kvp.Key.layer.VarName + " = 1 'Layer Check [MWTAG16]");
                                            if (l2_kvp.Key == (KeyState.Press).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                blockTab = AddTabTo(lines, 5);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                // Any earlier macros of the section become the
                                                // layer's Else branch, re-indented by one tab.
                                                insertlines.Add(AddTabTo(TXT_ELSE_LAYER, 3));
                                                if (insertMacroBlock.Count() > 0)
                                                {
                                                    AddTabTo(ref insertMacroBlock, 1);
                                                    insertlines.AddRange(insertMacroBlock);
                                                }
                                                insertlines.Add(AddTabTo(TXT_ENDIF_LAYER, 3));
                                                // Inserted at the position from LayerInsertIndex,
                                                // the same as in the layer-with-app case.
                                                scriptlines.InsertRange(startIndex, insertlines);
                                            }
                                            else if (l2_kvp.Key == (KeyState.Release).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                blockTab = AddTabTo(lines, 5);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                insertlines.Add(AddTabTo(TXT_ELSE_LAYER, 3));
                                                if (insertMacroBlock.Count() > 0)
                                                {
                                                    AddTabTo(ref insertMacroBlock, 1);
                                                    insertlines.AddRange(insertMacroBlock);
                                                }
                                                insertlines.Add(AddTabTo(TXT_ENDIF_LAYER, 3));
                                                scriptlines.InsertRange(startIndex, insertlines);
                                            }
                                        }
                                        else
                                        {
                                            // Adds this layer as another Else If branch in the
                                            // captured block, with no app check inside it.
                                            int layerElseLine = getLayerElse(insertMacroBlock);
                                            insertlines.Add("\t\t\tElse If " + l1_kvp.Key.layer.VarName + " = 1 'Layer Check [MWTAG16]");
                                            if (l2_kvp.Key == (KeyState.Press).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                blockTab = AddTabTo(lines, 5);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));

                                                insertMacroBlock.InsertRange(layerElseLine, insertlines);
                                                // The block carrying the new layer branch is placed
                                                // after the section's first line.
                                                scriptlines.InsertRange((startLine + 1), insertMacroBlock);
                                            }
                                            else if (l2_kvp.Key == (KeyState.Release).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                blockTab = AddTabTo(lines, 5);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));

                                                insertMacroBlock.InsertRange(layerElseLine, insertlines);
                                                scriptlines.InsertRange((startLine + 1), insertMacroBlock);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No layer applies. A non-default app still needs its own AppName
                                // check directly under the key's section.
                                if (l1_kvp.Key.app.ProcessName != "" && l1_kvp.Key.app.ProcessName != scope_def.app.ProcessName)
                                {
                                    // A value above -1 is the line of an existing check for this
                                    // app among the layerless lines of the section.
                                    int appIndex_noLayer = AppExistsForCID(scriptlines, startLine, endLine, l1_kvp.Key.app.ProcessName);
                                    if (appIndex_noLayer > -1)
                                    {
                                        // Five tabs, one level shallower than the same case inside
                                        // a layer.
                                        blockTab = AddTabTo(lines, 5);
                                        insertlines = blockTab;

                                        if (l2_kvp.Key == (KeyState.Press).ToString())
                                        {
                                            // Press lines are inserted at the MWTAG11 index found
                                            // from the app's line, and Release lines at the
                                            // MWTAG10_11_ index.
                                            defaultIndex = GetIndexForState(scriptlines, appIndex_noLayer, endLine, FormMain.MWTAG11);
                                            scriptlines.InsertRange(defaultIndex, insertlines);
                                        }
                                        else if (l2_kvp.Key == (KeyState.Release).ToString())
                                        {
                                            defaultIndex = GetIndexForState(scriptlines, appIndex_noLayer, endLine, FormMain.MWTAG10_11_);
                                            scriptlines.InsertRange(defaultIndex, insertlines);
                                        }
                                    }
                                    else
                                    {
                                        // No check for this app exists yet, so an app block is
                                        // built at the position AppInsertIndex_noLayer finds.
                                        bool appExists_nolayer = false;
                                        int startIndex = -1;
                                        // appExists_nolayer reports whether another layerless app
                                        // check is already present. When it is, the new app is
                                        // added as an Else If instead of a new If.
                                        AppInsertIndex_noLayer(scriptlines, startLine, endLine, ref startIndex, ref appExists_nolayer);
                                        // Captures the section's existing layerless macros so they
                                        // can serve as the Else branch of the new app check.
                                        List<string> insertMacroBlock = GetExistingMacroBlock_App_noLayer(scriptlines, startLine, endLine);
                                        if (!appExists_nolayer)
                                        {
                                            // The app check sits at three tabs, the same depth as
                                            // a layer check, because no layer wraps it.
                                            insertlines.Add("\t\t\tIf AppName = \"" + l1_kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                            if (l2_kvp.Key == (KeyState.Press).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                blockTab = AddTabTo(lines, 5);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                                insertlines.Add(AddTabTo(TXT_ELSE_APP, 3));
                                                if (insertMacroBlock.Count() > 0)
                                                {
                                                    AddTabTo(ref insertMacroBlock, 1);
                                                    insertlines.AddRange(insertMacroBlock);
                                                }
                                                insertlines.Add(AddTabTo(TXT_ENDIF_APP, 3));

                                                // The app block, with its Else fallback, goes in at
                                                // startIndex.
                                                scriptlines.InsertRange(startIndex, insertlines);
                                            }
                                            else if (l2_kvp.Key == (KeyState.Release).ToString())
                                            {
                                                // The Release variant indents its markers at six and
                                                // five tabs while keeping the macro lines at five.
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 6));
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 6));
                                                blockTab = AddTabTo(lines, 5);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 6));
                                                insertlines.Add(AddTabTo(TXT_ELSE_APP, 5));
                                                if (insertMacroBlock.Count() > 0)
                                                {
                                                    AddTabTo(ref insertMacroBlock, 1);
                                                    insertlines.AddRange(insertMacroBlock);
                                                }
                                                insertlines.Add(AddTabTo(TXT_ENDIF_APP, 5));

                                                scriptlines.InsertRange(startIndex, insertlines);
                                            }
                                        }
                                        else
                                        {
                                            // Another app check is present, so this app becomes an
                                            // Else If branch inside the captured block at the line
                                            // getAppElse returns.
                                            int appElseLine = getAppElse(insertMacroBlock);
                                            insertlines.Add("\t\t\tElse If AppName = \"" + l1_kvp.Key.app.ProcessName + "\" 'App Check [MWTAG15]");
                                            if (l2_kvp.Key == (KeyState.Press).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                blockTab = AddTabTo(lines, 5);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));

                                                insertMacroBlock.InsertRange(appElseLine, insertlines);
                                                // The expanded captured block is placed right after
                                                // the section's first line.
                                                scriptlines.InsertRange(startLine + 1, insertMacroBlock);
                                            }
                                            else if (l2_kvp.Key == (KeyState.Release).ToString())
                                            {
                                                insertlines.Add(AddTabTo(TXT_IF_PRESS, 4));
                                                insertlines.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                                blockTab = AddTabTo(lines, 5);
                                                insertlines.AddRange(blockTab);
                                                insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));

                                                insertMacroBlock.InsertRange(appElseLine, insertlines);
                                                scriptlines.InsertRange(startLine + 1, insertMacroBlock);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The default scope, with no layer and no app, writes straight
                                    // into the section's own Press/Release skeleton.
                                    if (l2_kvp.Key == (KeyState.Press).ToString())
                                    {
                                        int defaultIndex_noLayer = GetIndexForState(scriptlines, startLine, endLine, FormMain.MWTAG11);
                                        // When no Press insertion point exists, a fresh skeleton
                                        // is created with the macro lines already between the
                                        // press and release markers.
                                        if (defaultIndex_noLayer < 0)
                                        {
                                            insertlines.Add(AddTabTo(TXT_IF_PRESS, 3));
                                            blockTab = AddTabTo(lines, 4);
                                            insertlines.AddRange(blockTab);
                                            insertlines.Add(AddTabTo(TXT_IF_RELEASE, 3));
                                            insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 3));
                                            // The skeleton goes directly after the section's first
                                            // line.
                                            scriptlines.InsertRange((startLine + 1), insertlines);
                                        }
                                        else
                                        {
                                            // When a skeleton exists, the lines go in at the found
                                            // index at four tabs.
                                            blockTab = AddTabTo(lines, 4);
                                            scriptlines.InsertRange(defaultIndex_noLayer, blockTab);
                                        }
                                    }
                                    else if (l2_kvp.Key == (KeyState.Release).ToString())
                                    {
                                        // Release uses the MWTAG10_11_ tag to find where release
                                        // lines belong.
                                        int defaultIndex_noLayer = GetIndexForState(scriptlines, startLine, endLine, FormMain.MWTAG10_11_);
                                        if (defaultIndex_noLayer < 0)
                                        {
                                            // The new skeleton places the macro lines after the
                                            // release marker, so they run on release.
                                            insertlines.Add(AddTabTo(TXT_IF_PRESS, 4));
                                            insertlines.Add(AddTabTo(TXT_IF_RELEASE, 4));
                                            blockTab = AddTabTo(lines, 4);
                                            insertlines.AddRange(blockTab);
                                            insertlines.Add(AddTabTo(TXT_ENDIF_PRESS_RELEASE, 4));
                                            scriptlines.InsertRange((startLine + 1), insertlines);
                                            // Refreshed at once here, and again by the refresh
                                            // after the macro, which recomputes from the same
                                            // lines.
                                            UpdateSectionIndexes(dev, xKDevice, scriptlines, kbKey, ref startLine, ref endLine);
                                        }
                                        else
                                        {
                                            // With an existing skeleton, the lines are inserted at
                                            // the release index at four tabs.
                                            blockTab = AddTabTo(lines, 4);
                                            scriptlines.InsertRange(defaultIndex_noLayer, blockTab);
                                        }
                                    }
                                }
                            }
                            // After each macro line, the section's bounds are recomputed, because
                            // every insertion above shifted endLine. The next macro line, and the
                            // next scope's searches, depend on the updated values.
                            UpdateSectionIndexes(dev, xKDevice, scriptlines, kbKey, ref startLine, ref endLine);
                        }
                    }
                }
                #endregion
            }
            #endregion

            // Joins the edited lines back into the single script string that is returned.
            ScriptLinesToString(scriptlines, ref script);
            // Keys whose sections were not found leave their part of the script unchanged in the
            // returned text.
            return script;
        }
    }
}
