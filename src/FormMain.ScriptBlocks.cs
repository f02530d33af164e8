/*
 * Turns captured keyboard data into key-log rows, ends programming mode by saving or discarding an
 * edit, and compiles VB scripts from disk. It handles generic run scripts and per-device scripts,
 * and it patches device scripts with empty stubs when the compiler reports missing interface
 * members. The remaining helpers work on a device script held as a list of lines. They read
 * '<trigger> … '</trigger> blocks into trigger/scriptlet pairs, load the matching scriplet XML and
 * fill in its parameters, and find, cut out or choose insert positions for layer and application
 * If/Else If blocks marked by MWTAG15 and MWTAG16 tags. The GetExistingMacroBlock helpers remove
 * lines from the list passed in, so any index taken before such a call shifts for later lines.
 * State such as programming, currentButton and the IM/IMFull image maps is shared with the rest of
 * FormMain.
 */
#define USE_XINPUT

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using System.CodeDom.Compiler;

using ControlLib;
using Microsoft.Win32;
using PIEHid32Net;
using PIETools.UI;
using PIETools.UI.Input;
using MW3.XML;
using Interfaces;


namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        #region UtilityMethods

        /// <summary>
        /// Rebuilds the key log from a comma-separated list of "scancode:state" entries. For
        /// example, "\"30:1\",\"30:0\"," becomes 30:1 and 30:0 once the quotes and the trailing
        /// comma are stripped, giving two numbered rows, Down then Up.
        /// </summary>
        private void updateDetailView_keycapture(String details)
        {
            this.ListView_KeyLog.Items.Clear();//clear list
            // Row numbers restart at 1 on every call; the counter is reset again at the end.
            m_LogCountKey = 0;
            string raw = details.Replace("\"", "");
            string trimBack = raw.TrimEnd(new char[] { ',' });
            string[] keyCodes = trimBack.Split(new char[] { ',' });
            for (int i = 0; i < keyCodes.Count<string>(); i++)
            {
                string[] stringArray = new string[2];
                // The split is limited to 2 parts, so only the first ':' separates the scan code
                // from the state.
                stringArray = keyCodes[i].Split(new char[] { ':' }, 2);
                string keyCode = stringArray[0];
                // Only the scan code is converted to a virtual key; a non-numeric code makes
                // Convert.ToInt32 throw FormatException.
                PIKeyVirtualCodes vkCode = PISendInput.ScanCodeToVK(Convert.ToInt32(keyCode));
                string VKDescription = string.Empty;
                string stroke = string.Empty;

                string unicode = KeyboardHelper.CodeToString(Convert.ToInt32(vkCode), Convert.ToInt32(keyCode));
                // A single visible character from the layout lookup is shown as is. Space, tab,
                // newline and the other listed control characters fall back to the virtual-key
                // name.
                if (unicode.Length == 1 && unicode != " " && unicode != "\r" && unicode != "\b" && unicode != "\f" && unicode != "\n" && unicode != "\t" && unicode != "\v")
                    VKDescription = unicode;
                else
                {
                        VKDescription = vkCode.ToString();
                        // Only multi-letter enum names are renamed below.
                        if (vkCode.ToString().Length > 1)
                        {
                            // These renames run first because the checks below compare against the
                            // new names, e.g. CursorRight, not Right.
                            if (VKDescription == "LControl") VKDescription = "LCtrl";
                            else if (VKDescription == "RControl") VKDescription = "RCtrl";
                            else if (VKDescription == "Right") VKDescription = "CursorRight";
                            else if (VKDescription == "Left") VKDescription = "CursorLeft";
                            else if (VKDescription == "Up") VKDescription = "CursorUp";
                            else if (VKDescription == "Down") VKDescription = "CursorDown";

                            // The same virtual-key name is split by scan code into keypad names.
                            // For the listed navigation keys, the NumLock state picks a navigation
                            // name (off) or a digit name (on); e.g. Home with scan code 71 becomes
                            // NumPad7 with NumLock on and NumPadHome with it off.
                            if (VKDescription == "Enter" && keyCode == "156")
                                VKDescription = "NumPadEnter";
                            if (VKDescription == "Home" && keyCode == "71" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadHome";
                            if (VKDescription == "End" && keyCode == "79" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadEnd";
                            if (VKDescription == "Insert" && keyCode == "82" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadInsert";
                            if (VKDescription == "Delete" && keyCode == "83" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadDelete";
                            if (VKDescription == "PageUp" && keyCode == "73" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadPageUp";
                            if (VKDescription == "PageDown" && keyCode == "81" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadPageDown";

                            if (VKDescription == "Home" && keyCode == "71" && PIKeyboard.NumLock)
                                VKDescription = "NumPad7";
                            if (VKDescription == "End" && keyCode == "79" && PIKeyboard.NumLock)
                                VKDescription = "NumPad1";
                            if (VKDescription == "Insert" && keyCode == "82" && PIKeyboard.NumLock)
                                VKDescription = "NumPad0";
                            if (VKDescription == "Delete" && keyCode == "83" && PIKeyboard.NumLock)
                                VKDescription = "NumPadDecimal";
                            if (VKDescription == "PageUp" && keyCode == "73" && PIKeyboard.NumLock)
                                VKDescription = "NumPad9";
                            if (VKDescription == "PageDown" && keyCode == "81" && PIKeyboard.NumLock)
                                VKDescription = "NumPad3";

                            // Arrow keys are matched on their renamed Cursor* form, so these
                            // checks rely on the rename chain above.
                            if (VKDescription == "CursorRight" && keyCode == "77" && PIKeyboard.NumLock)
                                VKDescription = "NumPad6";
                            if (VKDescription == "CursorLeft" && keyCode == "75" && PIKeyboard.NumLock)
                                VKDescription = "NumPad4";
                            if (VKDescription == "CursorUp" && keyCode == "72" && PIKeyboard.NumLock)
                                VKDescription = "NumPad8";
                            if (VKDescription == "CursorDown" && keyCode == "80" && PIKeyboard.NumLock)
                                VKDescription = "NumPad2";

                            if (VKDescription == "CursorRight" && keyCode == "77" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadCursorRight";
                            if (VKDescription == "CursorLeft" && keyCode == "75" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadCursorLeft";
                            if (VKDescription == "CursorUp" && keyCode == "72" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadCursorUp";
                            if (VKDescription == "CursorDown" && keyCode == "80" && !PIKeyboard.NumLock)
                                VKDescription = "NumPadCursorDown";

                            // Clear with scan code 76 is renamed only with NumLock on; with it off
                            // it stays Clear.
                            if (VKDescription == "Clear" && keyCode == "76" && PIKeyboard.NumLock)
                                VKDescription = "NumPad5";
                        }
                }
                // Scan code 1 mapped to Escape always shows the enum name, overriding a
                // one-character result from the layout lookup.
                if (keyCode == "1" && vkCode == PIKeyVirtualCodes.Escape)
                    VKDescription = vkCode.ToString();

                // A state of "1" is a press and "0" a release; any other value leaves the stroke
                // column empty and the row uncolored.
                if (stringArray[1] == "1")
                    stroke = "Down";
                else if (stringArray[1] == "0")
                    stroke = "Up";

                ListViewItem logItem = new ListViewItem();
                m_LogCountKey++;
                logItem.Text = m_LogCountKey.ToString();
                logItem.Name = m_LogCountKey.ToString();
                logItem.SubItems.Add(VKDescription);
                logItem.SubItems.Add(stroke);
                logItem.SubItems.Add(keyCode);
                this.ListView_KeyLog.Items.Add(logItem);
                // Scrolls after each row so the newest entry stays in view.
                this.ListView_KeyLog.EnsureVisible(this.ListView_KeyLog.Items.Count - 1);
                // Presses use GlobalBackColor and releases AppBackColor; the default case leaves
                // the row's color unchanged.
                switch (stroke)
                {
                    case "Down":
                        logItem.BackColor = GlobalBackColor;
                        break;
                    case "Up":
                        logItem.BackColor = AppBackColor;
                        break;
                    default:
                        break;
                }
            }
            m_LogCountKey = 0;
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Ends programming mode for the current button and discards the edit. Unlike BtnSave_Click
        /// it never calls ConstructScript; it then refreshes button data, both image maps, the
        /// toolbar and the grid selection.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            CleanUpScripletInputControls(true);

            //stop recording
            Record(false);
            programming = false;
            // The form and IM each keep their own programming flag, so both are cleared.
            IM.programming = false;
            //hide the panel
            panelMacroEditDefaultControls.Visible = false;

            #region ignoring modifier keyes
            //stop ignoring Alt Keys
            this.ignoreAlt = false;

            //stop ignoring WIN Keys
            this.ignoreWin = false;
            #endregion
            int pid = IM.actDevPID;
            int uid = IM.actDevUID;
            int uniqueID = IM.actDevID;
            string currButton = this.currentButton;
            //update button info after edit
            UpdateButtonData(pid, uid, uniqueID, currButton, false); 

            //update the view
            IM.PaintUpdate();
            IMFull.PaintUpdate();

            //update the layer applications and graphics for programming mode
            this.SetToolbar_EditMenu(false);

            //call this method at the clear function
            InitializeLayerAppComboBoxBGColors();

            // Clears the grid selection so no row stays selected after the edit ends.
            DGW_unselectRow();
        }
        
        /// <summary>
        /// Commits the edit by building the script for the current button with ConstructScript,
        /// then runs the same teardown steps as BtnCancel_Click.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            int pid = IM.actDevPID;
            int uid = IM.actDevUID;
            int uniqueID = IM.actDevID;

            //disable ignore Alt Keys
            this.ignoreAlt = false;
            //disble ignore WIN Keys
            this.ignoreWin = false;

            CleanUpScripletInputControls(true);
            string currButton = this.currentButton;
            
            //construct the script for the designated layer
            ConstructScript(currButton);
            //get the programmer keyboard graphics from the image map (for the main application instance screen)
            IM.PaintUpdate();
            IMFull.PaintUpdate();

            //stop recording
            Record(false);
            programming = false;
            IM.programming = false;
            //hide the panel
            panelMacroEditDefaultControls.Visible = false;

            //update button info after edit
            UpdateButtonData(pid, uid, uniqueID, currButton, false);

            //get the programmer keyboard graphics from the image map (for the main application instance screen)
            IM.PaintUpdate();
            IMFull.PaintUpdate();

            //update the layer applications and graphics for programming mode
            SetToolbar_EditMenu(false);

            //call this method at the clear function
            InitializeLayerAppComboBoxBGColors();

            DGW_unselectRow();
        }
        private void DGW_unselectRow()
        {
            // dgwCurrRow uses -1 for no selected row.
            dgw.CurrentCell = null;
            dgwCurrRow = -1;
        }
        #endregion
        /// <summary>
        /// Hides the window unless programming is in progress and the caller has not forced the
        /// end; when it hides, device selection and graphics are reset too.
        /// </summary>
        private void FormHide(bool forceEndProgramming)
        {
            if (programming && !forceEndProgramming)
            {
                //do nothing
            }
            else
            {
                if( !programming || (programming && forceEndProgramming))
                {
                    // The taskbar flag changes first: Mono remakes the window for it and would map a
                    // hidden one again.
                    Taskbar(false);
                    HideForm();
                    GUIDisplay = false;
                    ResetSelectedDev();
                    ResetActiveDev();
                    ClearAllGraphics();
                }
            }
        }

        /// <summary>
        /// Holds the IScript found in the last device script that built without errors in
        /// InitializeDeviceScript.
        /// </summary>
        public IScript CompiledScript
        {
            get
            {
                return _compiledScript;
            }
            
        }

        /// <summary>
        /// Compiles each top-level *.mw3 file in the run folder as VB against interfaces.dll beside
        /// the executable. Files with empty source or build errors are skipped without a report.
        /// For each successful build, the IGeneric implementation is initialized with this form,
        /// added to GenericScripts and only then given ScriptLoad. When the folder is missing it is
        /// created and nothing is loaded.
        /// </summary>
        private void InitializeGenericScripts()
        {
            string ScriptFolder = Path.Combine(LOCALAPPDATADIR, RUN_FOLDER);
            if (Directory.Exists(ScriptFolder))
            {
                //Load Runtime Scripts for non-XKeys Input Devices
                string[] Scripts = Directory.GetFiles(ScriptFolder, "*.mw3", SearchOption.TopDirectoryOnly);
                CompilerResults results;
                string exepath, interfacesPath;
                string ScriptSource;
                GenericScript genericScript;
                foreach (string SPath in Scripts)
                {
                    exepath = Path.GetDirectoryName(Application.ExecutablePath);
                    // A trailing backslash is added when missing so the plain concatenation below
                    // yields a path inside the executable's folder.
                    if (!exepath.EndsWith("\\"))
                        exepath += "\\";
                    interfacesPath = exepath + @"interfaces.dll";

                    ScriptSource = GetScriptSource(SPath);
                    if(!String.IsNullOrEmpty(ScriptSource))
                    {
                        // The last argument is false here but true in CompileScript; both compile
                        // VB against the same interfaces.dll.
                        results = Scripting.CompileScript(ScriptSource, interfacesPath, Scripting.Languages.VB, false);

                        if (results.Errors.Count == 0)
                        {
                            genericScript = new GenericScript();
                            genericScript.AssemblyPath = results.PathToAssembly;
                            genericScript.ScriptName = Path.GetFileNameWithoutExtension(SPath);
                            genericScript.ScriptPath = SPath;
                            genericScript.ScriptSource = ScriptSource;
                            // The cast expects the compiled assembly to implement IGeneric.
                            genericScript.ScriptInterface = (Interfaces.IGeneric)Scripting.FindInterface(results.CompiledAssembly, "IGeneric");
                            genericScript.ScriptInterface.Initialize(this);
                            GenericScripts.Add(genericScript);
                            genericScript.ScriptInterface.ScriptLoad();
                        }
                    }
                }
            }
            else
            {
                //Ensure that Source folder is present
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(LOCALAPPDATADIR, RUN_FOLDER));
            }
        }

        /// <summary>
        /// Builds a device script with the same VB settings as the generic loader except the final
        /// flag, which is true; InitializeDeviceScript calls it once per pass.
        /// </summary>
        private CompilerResults CompileScript(string ScriptSource)
        {
            string exepath,  interfacesPath;
            exepath = Path.GetDirectoryName(Application.ExecutablePath);
            if(!exepath.EndsWith(@"\"))
                exepath += @"\";
            interfacesPath = exepath + @"interfaces.dll";
            return Scripting.CompileScript(ScriptSource, interfacesPath, Scripting.Languages.VB, true);
        }

        /// <summary>
        /// Compiles a device's script and hooks it up. When error BC30149 is reported, matching
        /// stub methods are written into the source and the file, and the compile is tried again.
        /// The loop ends on a clean build, when no BC30149 error remains or when none of them gets a
        /// stub (a member with no stub here, e.g. Initialize). Any other error leaves
        /// success false and reports the build errors.
        /// </summary>
        private void InitializeDeviceScript(ref XKDevice xkd)
        {
            bool success = false;
            CompilerResults results;
            while (true)
            {
                // Each pass compiles the current xkd.ScriptSource, which UpdateScriptForError may
                // have changed on the previous pass.
                results = CompileScript(xkd.ScriptSource);

                if (results.Errors.Count == 0)
                {
                    success = true;
                    break;
                }
                else
                {
                    bool isScriptError = false;
                    // The presence of any BC30149 error is enough to try stubbing, whatever other
                    // errors the same result holds.
                    foreach (CompilerError ce in results.Errors)
                    {
                        if (ce.ErrorNumber == "BC30149")
                        {
                            isScriptError = true;
                            break;
                        }
                    }
                    if (isScriptError)
                    {
                        // Each BC30149 error is patched in the same pass, so one retry can cover
                        // several missing members. A pass that adds nothing ends the loop.
                        string unpatched = xkd.ScriptSource;
                        foreach (CompilerError ce in results.Errors)
                        {
                            if (ce.ErrorNumber == "BC30149")
                            {
                                UpdateScriptForError(ref xkd, ce);
                            }
                        }
                        if (xkd.ScriptSource == unpatched)
                            break;
                    }
                    else
                        break;
                }
            }
            if (success)
            {
                // results is the last compile, which succeeded, so its assembly holds the IScript
                // implementation.
                _compiledScript = (IScript)Scripting.FindInterface(results.CompiledAssembly, "IScript");
                
                
                // The script window receives the source as built, including any stubs added during
                // the loop.
                _oFormScript.UpdateDevTWAfterSuccessBuild(xkd.PID, xkd.UID, xkd.DevID, xkd.ScriptSource);

                // Initialize receives this form before ScriptLoad runs.
                xkd.ScriptInterface = _compiledScript;
                xkd.ScriptInterface.Initialize(this);
                xkd.ScriptInterface.ScriptLoad();

            }
            else
            {
                // With no script window, a failed build produces no notice here.
                if (_oFormScript != null)
                {
                    // The script window is shown when not in edit mode, the tray icon switches to
                    // the error state, and the errors are listed for this device.
                    if (!_oFormScript.editMode)
                        _oFormScript.FormUnhide();
                    SetNotifyIcon("error");
                    _oFormScript.ScriptBuildwithError(results, xkd.PID, xkd.UID, xkd.DevID);
                }
            }
        }

        /// <summary>
        /// Writes the updated source to ScriptPath with Encoding.Unicode; the two false flags are
        /// passed through to ScriptFileWrite.
        /// </summary>
        private void UpdateDeviceScriptFile(string ScriptPath, string updatedScript)
        {
            ScriptFileWrite(ScriptPath, false, Encoding.Unicode, updatedScript, false);
        }

        /// <summary>
        /// Adds an empty stub for the interface member named in a "Class 'Script' must implement"
        /// error. Any other error text leaves the script unchanged. Stubs are placed relative to
        /// the MWTAG12 block and the MWTAG4 tag, and the source and file are rewritten only
        /// when a stub was added.
        /// </summary>
        private void UpdateScriptForError(ref XKDevice xkd, CompilerError err)
        {
            bool bMissingProgrammableMethods = false;
            // Lines are split only on CRLF, so the indices below count CRLF-separated lines.
            List<String> l_Scriptlines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            List<String> addedLines = new List<string>();
            
            // The three tag indices stay -1 unless the error is a missing-member error.
            int MW3TAG_12 = -1;
            int MW3TAGS_12_END = -1;
            int MW3TAG_4 = -1;

            if (err.ErrorText.Contains("Class 'Script' must implement"))
            {
                MW3TAG_12 = l_Scriptlines.FindIndex(0, new Predicate<string>(new stringMatcher(MWTAG12).Match));
                // Both searches start at the MWTAG12 line, so they find the first tag
                // after that line, not one earlier in the script.
                MW3TAGS_12_END = l_Scriptlines.FindIndex(MW3TAG_12, new Predicate<string>(new stringMatcher(MWTAG12_).Match));
                MW3TAG_4 = l_Scriptlines.FindIndex(MW3TAG_12, new Predicate<string>(new stringMatcher(MWTAG4).Match));
                // This test stands apart from the if/else chain below, which adds at most one
                // further member per call.
                if (err.ErrorText.Contains("XKAnalogEvent"))
                {
                    addedLines.Add("'=\x2193=\x2193=\x2193= Analog Data Received Event Start =\x2193=\x2193=\x2193=\x2193=\x2193=\x2193=\x2193=\x2193 [MWTAG7]");
                    addedLines.Add("\tPublic Sub XKAnalogEvent(CID As Integer, Value As Integer(), Repeat As Integer, TimeStamp as Long, data As Integer) Implements Interfaces.IScript.XKAnalogEvent");
                    addedLines.Add("\tEnd Sub");
                    addedLines.Add("'=\x2191=\x2191=\x2191= Analog Data Received Event End \x2191=\x2191=\x2191=\x2191=\x2191=\x2191=\x2191=\x2191=\x2191= [/MWTAG7]");
                    // Inserting at end-1 puts the block ahead of the line just before the MWTAG12
                    // end tag. With that tag at index 40, the four lines take indices 39 to 42 and
                    // the tag moves to 44.
                    l_Scriptlines.InsertRange(MW3TAGS_12_END - 1, addedLines);
                    bMissingProgrammableMethods = true;
                }

                // Each stub carries an Implements clause naming the Interfaces.IScript member,
                // which is what makes it count as the missing member on the next compile.
                if (err.ErrorText.Contains("XKEvent"))
                {
                    addedLines.Add("'=\x2193=\x2193=\x2193= Digital State Change Event Start =\x2193=\x2193=\x2193=\x2193=\x2193=\x2193=\x2193=\x2193 [MWTAG4]");
                    addedLines.Add("\tPublic Sub XKEvent(CID As Integer, State As Boolean, Repeat As Integer, TimeStamp as Long, MessageData As Integer) Implements Interfaces.IScript.XKEvent");
                    addedLines.Add("\tEnd Sub");
                    addedLines.Add("'=\x2191=\x2191=\x2191= Digital State Change Event End \x2191=\x2191=\x2191=\x2191=\x2191=\x2191=\x2191=\x2191=\x2191= [/MWTAG4]");
                    l_Scriptlines.InsertRange(MW3TAGS_12_END - 1, addedLines);
                    bMissingProgrammableMethods = true;
                }
                else if (err.ErrorText.Contains("XKStringEvent"))
                {
                    addedLines.Add("'=\x2193=\x2193=\x2193=String Data Received Event Start =\x2193=\x2193=\x2193=\x2193=\x2193=\x2193=\x2193=\x2193= [MWTAG6]");
                    addedLines.Add("\tPublic Sub XKStringEvent(CID As Integer, s As String, Repeat As Integer, TimeStamp as Long, data As Integer) Implements Interfaces.IScript.XKStringEvent");
                    addedLines.Add("\tEnd Sub");
                    addedLines.Add("'=\x2191=\x2191=\x2191= String Data Received Event End \x2191=\x2191=\x2191=\x2191=\x2191=\x2191=\x2191=\x2191=\x2191= [/MWTAG6]");
                    l_Scriptlines.InsertRange(MW3TAGS_12_END - 1, addedLines);
                    bMissingProgrammableMethods = true;
                }
                else if (err.ErrorText.Contains("SysPowerChange"))
                {
                    addedLines.Add("\tPublic Sub SysPowerChange(PowerState As Byte) Implements Interfaces.IScript.SysPowerChange");
                    addedLines.Add("\tEnd Sub");
                    // Lifecycle stubs go before the line preceding the MWTAG4 tag, unlike the
                    // event blocks, which are placed by the MWTAG12 end tag.
                    l_Scriptlines.InsertRange(MW3TAG_4 - 1, addedLines);
                    bMissingProgrammableMethods = true;
                }
                else if (err.ErrorText.Contains("ScriptLoad"))
                {
                    addedLines.Add("\tPublic Sub ScriptLoad() Implements Interfaces.IScript.ScriptLoad");
                    addedLines.Add("\tEnd Sub");
                    l_Scriptlines.InsertRange(MW3TAG_4 - 1, addedLines);
                    bMissingProgrammableMethods = true;
                }
                else if (err.ErrorText.Contains("ScriptUnload"))
                {
                    addedLines.Add("\tPublic Function ScriptUnload() As Boolean Implements Interfaces.IScript.ScriptUnload");
                    addedLines.Add("\tEnd Function");
                    l_Scriptlines.InsertRange(MW3TAG_4 - 1, addedLines);
                    bMissingProgrammableMethods = true;
                }
                else if (err.ErrorText.Contains("ActiveAppChange"))
                {
                    addedLines.Add("\tPublic Sub ActiveAppChange(ActiveAppTitle As String, ActiveAppName As String) Implements Interfaces.IScript.ActiveAppChange");
                    addedLines.Add("\tEnd Sub");
                    l_Scriptlines.InsertRange(MW3TAG_4 - 1, addedLines);
                    bMissingProgrammableMethods = true;
                }
                else if (err.ErrorText.Contains("DeviceChange"))
                {
                    addedLines.Add("\tPublic Sub DeviceChange(DevInfo As Integer(), plugged As Boolean) Implements Interfaces.IScript.DeviceChange");
                    addedLines.Add("\tEnd Sub");
                    l_Scriptlines.InsertRange(MW3TAG_4 - 1, addedLines);
                    bMissingProgrammableMethods = true;
                }
                else if (err.ErrorText.Contains("Initializing"))
                {
                    addedLines.Add("\tPublic Sub Initializing() Implements Interfaces.IScript.Initializing");
                    addedLines.Add("\tEnd Sub");
                    l_Scriptlines.InsertRange(MW3TAG_4 - 1, addedLines);
                    bMissingProgrammableMethods = true;
                }
            }
            // ScriptLinesToString rebuilds the text from the edited list; the new source goes on
            // xkd and into its file, so the next compile pass uses it.
            if (bMissingProgrammableMethods)
            {
                String updatedScript = "";
                ScriptLinesToString(l_Scriptlines, ref updatedScript);
                xkd.ScriptSource = updatedScript;
                UpdateDeviceScriptFile(xkd.ScriptPath, xkd.ScriptSource);
            }
        }

        /// <summary>
        /// Returns the button that follows xkb in the device's button array, matched with ==. It
        /// returns null when xkb is last or absent; if xkb occurs more than once, the first
        /// occurrence is used.
        /// </summary>
        public XKButton GetNextButton(XKDevice xkd, XKButton xkb)
        {
            int count = xkd.XKControl.XKbutton.Count();
            for (int i = 0; i < count; i++)
            {
                if (xkd.XKControl.XKbutton[i] == xkb)
                    if (i + 1 < count)
                        return xkd.XKControl.XKbutton[i + 1];
            }
            return null;
        }

        /// <summary>
        /// Collects [trigger, scriptlet] pairs from lines in [state_start, state_end). A trigger
        /// line has optional whitespace, an apostrophe, '&lt;' and a first character other than
        /// '/', and it ends with '&gt;' plus optional whitespace. The trigger is the text between
        /// the first '&lt;' and the last '&gt;', so "  '&lt;Ctrl+A&gt;" gives "Ctrl+A". The outer
        /// loop does not skip past a block's closing tag, so body lines shaped like opening tags
        /// are read as triggers too.
        /// </summary>
        public List<string[]> AddMacro(int state_start,
                                    int state_end,
                                    List<string> ScriptLines)
        {
            List<String[]> l_Data = new List<string[]>();

            for (int j = state_start; j < state_end; j++)
            {
                if (Regex.IsMatch(ScriptLines[j], @"^([\s]*'<[^/]).*(>[\s]*)$"))
                {
                    int fb = ScriptLines[j].IndexOf('<');
                    int lb = ScriptLines[j].LastIndexOf('>');
                    String trigger_value = ScriptLines[j].Substring(fb + 1, (lb - fb) - 1);
                    String scriptlet_value = string.Empty;
                    int curr_index = j;
                    int end_trigger_index = -1;
                    // The closing tag is the first '</...>' line at or after the trigger within
                    // the range; if none exists, end_trigger_index stays -1.
                    for (int k = curr_index; k < state_end; k++)
                    {
                        if (Regex.IsMatch((ScriptLines[k]), @"^([\s]*'</).*(>[\s]*)$"))
                        {
                            end_trigger_index = k;
                            break;
                        }
                    }
                    // A difference of 2 means exactly one body line. For example, a trigger at 10,
                    // "  MW3.Delay(100) " at 11 and the closing tag at 12 give "MW3.Delay(100)"
                    // for an unquoted trigger; a trigger that StringDoubleQuoted accepts takes
                    // only the text in the first parentheses, here "100".
                    if ((end_trigger_index - curr_index) == 2)
                    {
                        if (StringDoubleQuoted(trigger_value))
                            scriptlet_value = Regex.Match(ScriptLines[j + 1], @"\(([^)]*)\)").Groups[1].Value;
                        else
                        {
                            int i = ScriptLines[j + 1].IndexOf("MW3.");
                            // A body line without "MW3." leaves the scriptlet empty.
                            if (i > -1)
                            {
                                scriptlet_value = ScriptLines[j + 1].Substring(i);
                                scriptlet_value = scriptlet_value.TrimEnd(new char[] { ' ' });
                            }
                        }
                    }
                    else
                    {
                        // Longer bodies are joined line by line, with trailing spaces removed and
                        // Environment.NewLine between lines, and trailing CR/LF are trimmed at the
                        // end. With no closing tag, or one right after the trigger, this loop runs
                        // zero times and the scriptlet is empty.
                        for (int k = curr_index + 1; k < end_trigger_index; k++)
                        {
                            scriptlet_value += ScriptLines[k].TrimEnd(new char[] { ' ' });
                            scriptlet_value += System.Environment.NewLine;
                        }
                        scriptlet_value = scriptlet_value.TrimEnd(new char[] { '\r', '\n' });
                    }
                    // Triggers with no text are dropped; an empty scriptlet is still kept.
                    if (trigger_value.Length > 0)
                        l_Data.Add(new string[] { trigger_value, scriptlet_value });
                }
            }
            return l_Data;
        }

        /// <summary>
        /// Runs the same trigger-line scan as AddMacro but returns only the trigger texts, without
        /// reading the bodies.
        /// </summary>
        public List<string> AddMacro2(int state_start,
                            int state_end,
                            List<string> ScriptLines)
        {
            List<String> l_Data = new List<string>();

            for (int j = state_start; j < state_end; j++)
            {
                if (Regex.IsMatch(ScriptLines[j], @"^([\s]*'<[^/]).*(>[\s]*)$"))
                {
                    int fb = ScriptLines[j].IndexOf('<');
                    int lb = ScriptLines[j].LastIndexOf('>');
                    //matched line with MWex: '< >
                    String trigger_value = ScriptLines[j].Substring(fb + 1, (lb - fb) - 1);
                    if(trigger_value.Length > 0)
                        l_Data.Add(trigger_value);
                }
            }
            return l_Data;
        }

        /// <summary>
        /// Loads the scriplet XML named by a trigger and writes the scriptlet's arguments into its
        /// sections. MacroInfo is one AddMacro pair: [0] the trigger, [1] the scriptlet. A trigger
        /// with no brackets is taken whole as the name and gets no parameters.
        /// </summary>
        private Scriplet LookupScriplet(string[] MacroInfo)
        {
            Scriplet scriplet = null;
            string macroname = "";
            string parensStuffs = "";
            string dllmethod = "";
            string[] scriptParameters = null;

            int MacroInfoBracketBegin = MacroInfo[0].IndexOf('[');
            int MacroInfoBracketEnd = MacroInfo[0].LastIndexOf(']');

            if (MacroInfoBracketBegin < 0 && MacroInfoBracketEnd < 0)
            {
                //Not a Scriplet, probably Text
                macroname = MacroInfo[0];
            }
            else if (MacroInfoBracketBegin > 0 && MacroInfoBracketEnd > 0)
            {
                //Scriplet Detected
                macroname = MacroInfo[0].Substring(0, MacroInfoBracketBegin);
                // With brackets, the name is the text before '[' and the method name is the text
                // after "MW3." (or else "HW.") up to the first '('. For "MW3.Delay(100)", "MW3."
                // at 0 and '(' at 9 give Substring(4, 5) = "Delay".
                int st_pos = MacroInfo[1].IndexOf("MW3.");
                int lbracket_pos = MacroInfo[1].IndexOf("(");
                int st_pos_ = MacroInfo[1].IndexOf("HW.");
                int lbracket_pos_ = MacroInfo[1].IndexOf("(");
                if (st_pos > -1 && lbracket_pos > -1)
                    dllmethod = MacroInfo[1].Substring(st_pos + 4, lbracket_pos - st_pos - 4);
                else if (st_pos_ > -1 && lbracket_pos_ > -1)
                    dllmethod = MacroInfo[1].Substring(st_pos_ + 3, lbracket_pos_ - st_pos_ - 3);
                
                // The argument text runs greedily up to the last ')' after the method name. Text
                // keeps it as one parameter so commas survive; other scriplets split on ','
                // without trimming, so "1, 2" yields "1" and " 2".
                parensStuffs = Regex.Match(MacroInfo[1], dllmethod + @"\((.+)\)").Groups[1].Value;
                if(macroname != "Text")
                    scriptParameters = parensStuffs.Split(',');
                else
                    scriptParameters = new string[] {parensStuffs};
            }

            // The name must match exactly one .xml file anywhere under the macros folder; zero or
            // several matches return null.
            string[] macroScripletFiles = Directory.GetFiles(Path.Combine(STARTDIR, MACROS_FOLDER), macroname + ".xml", SearchOption.AllDirectories); 
            if (macroScripletFiles.Count() == 1)
            {
                scriplet = ObjectXMLSerializer<Scriplet>.Load(macroScripletFiles[0]);
                foreach (Section s in scriplet.sections)
                {
                    if (s.methods != null && s.methods.Count > 0)
                    {
                        foreach (Method m in s.methods)
                        {
                            foreach (Parameter p in m.parameters)
                            {
                                // Each parameter's order indexes the parsed arguments. Orders past
                                // the end are skipped, and with no arguments (a plain trigger)
                                // nothing is replaced.
                                int order = p.order;
                                if (scriptParameters != null)
                                {
                                    if (order < scriptParameters.Length)
                                    {
                                        string value = scriptParameters[order];
                                        // Placeholders named p.name are replaced in Code in
                                        // programming mode and in HWCode in helper mode; any other
                                        // mode changes neither. Each replace covers the whole
                                        // section, for every parameter of every method in it.
                                        if (ImageMap.guimode == GUIMode.Programming)
                                            s.Code = s.Code.Replace(p.name, value);
                                        else if (ImageMap.guimode == GUIMode.Helper)
                                            s.HWCode = s.HWCode.Replace(p.name, value);
                                    }
                                        
                                }
                            }
                        }
                    }
                }
            }
            return scriplet;
        }
        /// <summary>
        /// Returns the index of the last MWTAG15 line in [cidStart, cidEnd) whose first quoted
        /// value equals app exactly, or -1 if there is none.
        /// </summary>
        private int AppExistsForCID(List<String> scriptLines, int cidStart, int cidEnd, string app)
        {
            int ret = -1;
            for (int i = cidStart; i < cidEnd; i++)
            {
                if (scriptLines[i].Contains(MWTAG15))
                {
                    string attrVal = Regex.Match(scriptLines[i], "\"(?<InQuote>[^\"]*)\"").Groups[1].Value;
                    if (attrVal == app) //exists
                        ret = i;
                }
            }
            return ret;
        }
        /// <summary>
        /// Looks for app only between layerStart and the first layer tag (MWTAG16 or MWTAG16_)
        /// after it, returning the last matching MWTAG15 line or -1. With no layer tag in range,
        /// layerIndex stays -1 and the second loop does not run.
        /// </summary>
        private int AppExistsForLayer(List<String> scriptLines, int layerStart, int layerEnd, string app)
        {
            int ret = -1;
            int layerIndex = -1;
            for (int i = layerStart + 1; i < layerEnd; i++)
            {
                if (scriptLines[i].Contains(MWTAG16) || scriptLines[i].Contains(MWTAG16_))
                {
                    layerIndex = i;
                    break;
                }
            }
            for (int i = layerStart + 1; i < layerIndex; i++)
            {
                if (scriptLines[i].Contains(MWTAG15))
                {
                    string attrVal = Regex.Match(scriptLines[i], "\"(?<InQuote>[^\"]*)\"").Groups[1].Value;
                    if (attrVal == app) //exists
                        ret = i;
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns the last line in [cidStart, cidEnd) holding MWTAG16 with the layer text anywhere
        /// in it, so a name contained in a longer layer name matches that line as well.
        /// </summary>
        private int LayerExistsForCID(List<String> scriptLines, int cidStart, int cidEnd, string layer)
        {
            int ret = -1;
           
            for (int i = cidStart; i < cidEnd; i++)
            {
                if (scriptLines[i].Contains(MWTAG16) &&
                        scriptLines[i].Contains(layer)) //text of layer
                        ret = i;
            }
            return ret;
        }
        /// <summary>
        /// Returns the first line in [st_index, end_index] containing state, or -1; unlike the
        /// searches above, end_index is inclusive.
        /// </summary>
        private int GetIndexForState(List<String> scriptLines, int st_index, int end_index, string state)
        {
            int ret = -1;
            for (int i = st_index; i <= end_index; i++)
            {
                if (scriptLines[i].Contains(state))
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        } 
        private List<String> GetExistingMacroBlock_App_inLayer(List<String> scriptLines, int layer_start, int cid_end)
        {
            List<String> existingMacroBlock = new List<string>();
            int app_end = -1;

            for (int i = layer_start + 1; i < cid_end; i++)
            {
                if (scriptLines[i].Contains(MWTAG16) || scriptLines[i].Contains(MWTAG16_))
                {
                    app_end = i;
                    break;
                }
            }
            for (int i = layer_start + 1; i < app_end; i++)
            {
                existingMacroBlock.Add(scriptLines[i]);
            }
            scriptLines.RemoveRange(layer_start + 1, (app_end - layer_start - 1));
            return existingMacroBlock;
        }
        private List<String> GetExistingMacroBlock_App_noLayer(List<String> scriptLines, int cid_start, int cid_end)
        {
            List<String> existingMacroBlock = new List<string>();
            for (int i = cid_start + 1; i <= cid_end; i++)
            {
                existingMacroBlock.Add(scriptLines[i]);
            }
            scriptLines.RemoveRange(cid_start + 1, (cid_end - cid_start));
            return existingMacroBlock;
        }
        /// <summary>
        /// Makes the same cut as GetExistingMacroBlock_App_noLayer: the lines after cid_start up to
        /// and including cid_end are returned and removed.
        /// </summary>
        private List<String> GetExistingMacroBlock_Lyr(List<String> scriptLines, int cid_start, int cid_end)
        {
            List<String> existingMacroBlock = new List<string>();
            
            for (int i = cid_start + 1; i <= cid_end; i++)
            {
                existingMacroBlock.Add(scriptLines[i]);
            }
            scriptLines.RemoveRange(cid_start + 1, (cid_end - cid_start));
            return existingMacroBlock;
        }
        /// <summary>
        /// Chooses an insert index for a layer branch in a button block and reports whether a layer
        /// block already exists. It takes the last "'End Layer Check [/MWTAG16]" line in
        /// [cid_start, cid_end]. If there is one, it walks back to the nearest MWTAG16 line
        /// containing "Else" but not "Else If" and reports the index one before that line;
        /// otherwise it reports cid_start+1.
        /// </summary>
        private void LayerInsertIndex(List<String> scriptLines, int cid_start, int cid_end, ref int LyrIndex, ref bool LyrBlockExists)
        {
            //upper bound cid_end(cid+1 last), lowerbound cid_start
            String type = "";
            int EndIfLayerIndex = -1;
            for (int i = cid_start; i <= cid_end; i++)
            {
                if (scriptLines[i].Contains("'End Layer Check [/MWTAG16]"))
                    EndIfLayerIndex = i;
            }
            if (EndIfLayerIndex != -1)
            {
                //end thine closest layer tag
                for (int i = EndIfLayerIndex; i >= cid_start; i--)
                {
                    if (scriptLines[i].Contains(MWTAG16) &&
                            scriptLines[i].Contains("Else") &&
                            !scriptLines[i].Contains("Else If"))
                    {
                        // The kind and index travel in one string and are parsed back below: "Else
                        // If_44" for an Else line at 45, or "If_6" for cid_start 5.
                        type = "Else If" + "_" + (i - 1).ToString();
                        break;
                    }
                }
            }
            else
                type = "If" + "_" + (cid_start + 1).ToString();
            
            // The number after '_' is parsed with Convert.ToInt16, so the index must fit in a
            // short.
            LyrIndex = Convert.ToInt16(type.Substring(type.IndexOf('_') + 1));
            string typeWithoutIndex = type.Substring(0, type.IndexOf('_'));
            if (typeWithoutIndex == "Else If")
                LyrBlockExists = true;
            else if (typeWithoutIndex == "If")
                LyrBlockExists = false;
        }
        /// <summary>
        /// Makes the same choice for an application branch inside a layer. The layer ends at the
        /// first MWTAG16 or MWTAG16_ line after layer_start, and the last MWTAG15_ line within it
        /// marks an existing app block. The nearest plain Else MWTAG15 line before that gives
        /// appIndex one line earlier, with appBlockExists true; with no app block, appIndex is
        /// layer_start+1 and the flag false.
        /// </summary>
        private void AppInsertIndex_inLayer(List<String> scriptLines, int layer_start, int cid_end, ref int appIndex, ref bool appBlockExists)
        {
            String type = "";
            int cidEndIfLayerIndex = -1;
            int appEndIfLayerIndex = -1;

            for (int i = layer_start + 1; i <= cid_end; i++)
            {
                if (scriptLines[i].Contains(MWTAG16) || scriptLines[i].Contains(MWTAG16_))
                {
                    cidEndIfLayerIndex = i;
                    break;
                }
            }
            for (int i = layer_start; i <= cidEndIfLayerIndex; i++)
            {
                if (scriptLines[i].Contains(MWTAG15_))
                    appEndIfLayerIndex = i;
            }
            if (appEndIfLayerIndex != -1)
            {
                for (int i = appEndIfLayerIndex; i >= layer_start; i--)
                {
                    if (scriptLines[i].Contains(MWTAG15) &&
                            scriptLines[i].Contains("Else") && 
                            !scriptLines[i].Contains("Else If"))
                    {
                        type = "Else If" + "_" + (i - 1).ToString();
                        break;
                    }
                }
            }
            else
                type = "If" + "_" + (layer_start + 1).ToString();
            appIndex = Convert.ToInt16(type.Substring(type.IndexOf('_') + 1));
            string typeWithoutIndex = type.Substring(0, type.IndexOf('_'));
            if (typeWithoutIndex == "Else If")
                appBlockExists = true;
            else if (typeWithoutIndex == "If")
                appBlockExists = false;
        }
        /// <summary>
        /// Makes the same choice for an application branch directly under a button, bounded by
        /// cid_start and cid_end inclusive. The last MWTAG15_ line marks an existing app block, and
        /// the nearest plain Else MWTAG15 line before it gives appIndex one less, with
        /// appBlockExists true; otherwise appIndex is cid_start+1 and the flag false.
        /// </summary>
        private void AppInsertIndex_noLayer(List<String> scriptLines, int cid_start, int cid_end, ref int appIndex, ref bool appBlockExists)
        {
            String type = "";
            int EndIfAppIndex = -1;
            for (int i = cid_start; i <= cid_end; i++)
            {
                if (scriptLines[i].Contains(MWTAG15_))
                    EndIfAppIndex = i;
            }
            if (EndIfAppIndex != -1)
            {
                for (int i = EndIfAppIndex; i >= cid_start; i--)
                {
                    if (scriptLines[i].Contains(MWTAG15) &&
                            scriptLines[i].Contains("Else") &&
                            !scriptLines[i].Contains("Else If"))
                    {
                        type = "Else If" + "_" + (i - 1).ToString();
                        break;
                    }
                }
            }
            else
                type = "If" + "_" + (cid_start + 1).ToString();
            appIndex = Convert.ToInt16(type.Substring(type.IndexOf('_') + 1));
            string typeWithoutIndex = type.Substring(0, type.IndexOf('_'));
            if (typeWithoutIndex == "Else If")
                appBlockExists = true;
            else if (typeWithoutIndex == "If")
                appBlockExists = false;
        }
    }
}
