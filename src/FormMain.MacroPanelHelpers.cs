using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ControlLib;
using PIETools.UI.Input;

namespace MW3
{
    /// <summary>
    /// The macro panel's helpers and the small conversions the script code uses.
    /// </summary>
    public partial class FormMain
    {
        /// <summary>
        /// Set while the layer and application lists are filled or selected from code, so their
        /// change handlers leave the scope alone.
        /// </summary>
        private bool fillingCombos = false;

        #region Conversions
        /// <summary>
        /// Scan codes (set 1, an E0 key as make code + 0x80) of the HID keyboard usages 0x04-0x65.
        /// </summary>
        private static readonly byte[] ScanOfHid =
        {
            0x1E, 0x30, 0x2E, 0x20, 0x12, 0x21, 0x22, 0x23, 0x17, 0x24, 0x25, 0x26, 0x32, 0x31, 0x18, 0x19,
            0x10, 0x13, 0x1F, 0x14, 0x16, 0x2F, 0x11, 0x2D, 0x15, 0x2C, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07,
            0x08, 0x09, 0x0A, 0x0B, 0x1C, 0x01, 0x0E, 0x0F, 0x39, 0x0C, 0x0D, 0x1A, 0x1B, 0x2B, 0x2B, 0x27,
            0x28, 0x29, 0x33, 0x34, 0x35, 0x3A, 0x3B, 0x3C, 0x3D, 0x3E, 0x3F, 0x40, 0x41, 0x42, 0x43, 0x44,
            0x57, 0x58, 0xB7, 0x46, 0xC5, 0xD2, 0xC7, 0xC9, 0xD3, 0xCF, 0xD1, 0xCD, 0xCB, 0xD0, 0xC8, 0x45,
            0xB5, 0x37, 0x4A, 0x4E, 0x9C, 0x4F, 0x50, 0x51, 0x4B, 0x4C, 0x4D, 0x47, 0x48, 0x49, 0x52, 0x53,
            0x56, 0xDD
        };

        /// <summary>
        /// Scan codes of the HID modifier usages 0xE0-0xE7: LCtrl, LShift, LAlt, LWin, RCtrl, RShift, RAlt, RWin.
        /// </summary>
        private static readonly byte[] ScanOfHidModifier = { 0x1D, 0x2A, 0x38, 0xDB, 0x9D, 0x36, 0xB8, 0xDC };

        /// <summary>
        /// Fills scantohid and hidtoscan. Where two usages share a scan code, scantohid keeps the first.
        /// </summary>
        private void FillScanHidMap()
        {
            for (int i = 0; i < ScanOfHid.Length + ScanOfHidModifier.Length; i++)
            {
                int hid = i < ScanOfHid.Length ? 0x04 + i : 0xE0 + i - ScanOfHid.Length;
                int scan = i < ScanOfHid.Length ? ScanOfHid[i] : ScanOfHidModifier[i - ScanOfHid.Length];
                hidtoscan[hid] = scan;
                if (scantohid[scan] == 0) scantohid[scan] = hid;
            }
        }

        private string BinToHex(byte b)
        {
            return b.ToString("X2");
        }

        private byte HexToBin(string hex)
        {
            return Convert.ToByte(hex, 16);
        }

        private int BinaryToDecimal(string bin)
        {
            return Convert.ToInt32(bin, 2);
        }

        private string TrimLeadingWhiteSpaces(string s)
        {
            return s.TrimStart();
        }

        private string TrimTrailingWhiteSpaces(string s)
        {
            return s.TrimEnd();
        }
        #endregion

        #region Layers and applications
        /// <summary>
        /// The display name of the layer that a "If &lt;Var&gt; = 1 'Layer Check" line tests; the
        /// default layer for the Else line. A variable that is no layer of the device is its own name.
        /// </summary>
        private string GetLayerName(string line)
        {
            Match m = Regex.Match(line, @"If\s+(\w+)\s*=");
            if (!m.Success) return scope_def.layer.DisplayName;
            foreach (Layer l in SelecteDeviceLayers ?? new List<Layer>())
            {
                if (l.VarName == m.Groups[1].Value) return l.DisplayName;
            }
            return m.Groups[1].Value;
        }

        /// <summary>
        /// The default layer and one layer per LED layer of the device, e.g. Red as Layer_Red.
        /// </summary>
        private List<Layer> GetLayersForDevice(int pid, int uid, int devID)
        {
            List<Layer> layers = new List<Layer> { new Layer(scope_def.layer) };
            XKDevice xkd = GetXKDevice(pid, uid, devID);
            if (xkd != null)
            {
                foreach (XKLed led in xkd.XKControl.XKled)
                {
                    if (!string.IsNullOrEmpty(led.Layer) && !layers.Exists(l => l.DisplayName == led.Layer))
                        layers.Add(new Layer(led.Layer, "Layer_" + led.Layer, layers.Count));
                }
            }
            return layers;
        }

        /// <summary>
        /// Fills the layer list: the device's layers, or the two hardware layers in hardware mode.
        /// </summary>
        private void PopulateLayers(int pid, int uid, int devID, string keyName)
        {
            List<Layer> layers = ImageMap.guimode == GUIMode.Hardware
                ? new List<Layer> { new Layer(scope_hw_def.layer), new Layer("Layer_2", "Layer_2", 2) }
                : GetLayersForDevice(pid, uid, devID);
            fillingCombos = true;
            comboBoxLayers.Items.Clear();
            foreach (Layer l in layers) comboBoxLayers.Items.Add(l);
            fillingCombos = false;
        }

        /// <summary>
        /// Fills the application list: every application (&lt;Global&gt;), those the key already has
        /// macros for, and those with a window open now. Hardware macros know no application.
        /// </summary>
        private void PopulateApps(int pid, int uid, int devID, string keyName)
        {
            List<App> apps = new List<App> { new App(scope_def.app) };
            if (ImageMap.guimode != GUIMode.Hardware)
            {
                XKDevice xkd = GetXKDevice(pid, uid, devID);
                List<string> lines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
                int start = -1, end = -1;
                if (UpdateSectionIndexes(null, xkd, lines, GetXKButtonByName(xkd, keyName).CID, ref start, ref end))
                    for (int i = start; i <= end; i++)
                    {
                        string proc = Regex.Match(lines[i], "AppName = \"([^\"]*)\"").Groups[1].Value;
                        if (lines[i].Contains(MWTAG15) && proc != "" && !apps.Exists(a => a.ProcessName == proc))
                            apps.Add(new App(proc, proc));
                    }
                foreach (PIWindow w in PIWindow.OpenWindows)
                {
                    try
                    {
                        string proc = Process.GetProcessById(w.ProcessID).ProcessName;
                        if (!apps.Exists(a => a.ProcessName == proc)) apps.Add(new App(proc, w.Text == "" ? proc : w.Text));
                    }
                    catch (ArgumentException) { }
                }
            }
            fillingCombos = true;
            comboBoxApps.Items.Clear();
            foreach (App a in apps) comboBoxApps.Items.Add(a);
            comboBoxApps.SelectedIndex = Math.Max(0, apps.FindIndex(a => a.ProcessName == scope.app.ProcessName));
            fillingCombos = false;
        }

        /// <summary>
        /// Selects the layer by display name and the application by process name (the default ones
        /// when empty or unknown) and makes them the scope.
        /// </summary>
        private void SelectLayerAndApp(string layer, string app)
        {
            List<Layer> layers = comboBoxLayers.Items.Cast<Layer>().ToList();
            List<App> apps = comboBoxApps.Items.Cast<App>().ToList();
            int l = layers.FindIndex(x => x.DisplayName == layer), a = apps.FindIndex(x => x.ProcessName == app);
            fillingCombos = true;
            comboBoxLayers.SelectedIndex = l >= 0 ? l : layers.FindIndex(x => x.DisplayName == DefaultLayer().DisplayName);
            comboBoxApps.SelectedIndex = a >= 0 ? a : apps.FindIndex(x => x.ProcessName == scope_def.app.ProcessName);
            fillingCombos = false;
            ChangeScope();
        }

        /// <summary>
        /// The layer of macros without a layer check: Layer_1 in hardware mode.
        /// </summary>
        private Layer DefaultLayer()
        {
            return ImageMap.guimode == GUIMode.Hardware ? scope_hw_def.layer : scope_def.layer;
        }

        /// <summary>
        /// The layer of the list with this display name; one of that name when the device has none.
        /// </summary>
        private Layer LayerByName(string name)
        {
            foreach (Layer l in comboBoxLayers.Items)
            {
                if (l.DisplayName == name) return l;
            }
            return new Layer(name, name, -1);
        }

        /// <summary>
        /// The scope's macro lines of one state ("Press" or "Release"); a new scope gets empty lists.
        /// </summary>
        private List<MacroLine> RecordedList(Scope s, string state)
        {
            if (!Recorded.ContainsKey(s))
                Recorded.Add(s, new SortedDictionary<string, List<MacroLine>> { { KeyState.Press.ToString(), new List<MacroLine>() }, { KeyState.Release.ToString(), new List<MacroLine>() } });
            return Recorded[s][state];
        }

        /// <summary>
        /// Makes the selected layer and application the scope and, while a key is edited, shows
        /// that scope's macros.
        /// </summary>
        private void ChangeScope()
        {
            Layer layer = comboBoxLayers.SelectedItem as Layer ?? DefaultLayer();
            App app = comboBoxApps.SelectedItem as App ?? scope_def.app;
            scope = new Scope(layer, app);
            RecordedList(scope, KeyState.Press.ToString());
            IM.selectedScope = new ControlLib.Scope(layer.DisplayName, app.DisplayName);
            IMFull.selectedScope = new ControlLib.Scope(layer.DisplayName, app.DisplayName);
            InitializeLayerAppComboBoxBGColors();
            if (programming)
            {
                CleanUpScripletInputControls(true);
                ShowRecorded();
                CheckLastMacroLine();
                InitializeTextBox();
                Record(true);
                IM.PaintUpdate();
                IMFull.PaintUpdate();
                FocusActiveControl();
            }
        }

        /// <summary>
        /// The layer and application lists show the default scope on the plain background and any
        /// other one on the application colour.
        /// </summary>
        private void InitializeLayerAppComboBoxBGColors()
        {
            Layer layer = comboBoxLayers.SelectedItem as Layer;
            App app = comboBoxApps.SelectedItem as App;
            comboBoxLayers.BackColor = layer == null || layer.DisplayName == DefaultLayer().DisplayName ? SystemColors.Window : AppBackColor;
            comboBoxApps.BackColor = app == null || app.ProcessName == "" ? SystemColors.Window : AppBackColor;
        }
        #endregion

        #region Macro lines
        /// <summary>
        /// Stores the line at the caret of the active box back into Recorded: a new line for the
        /// scriplet just inserted there, or, without one, the edited keystroke line with its text
        /// and the strokes left in the key log. A keystroke line left empty is removed.
        /// </summary>
        private void UpdateRecorded(Scriplet s)
        {
            MWRichTextBox tb = activeTextBox;
            List<MacroLine> list = RecordedList(scope, tb.Tag.ToString());
            int line = tb.GetLineFromCharIndex(tb.GetFirstCharIndexOfCurrentLine());
            string text = line < tb.Lines.Length ? tb.Lines[line] : "";
            if (s != null)
            {
                // With one line left in the box the insert replaced all that was there.
                if (tb.Lines.Length <= 1) list.Clear();
                list.Insert(Math.Min(line, list.Count), new MacroLine { Display = text, Scriplet = s });
            }
            else if (line < list.Count && list[line].KeyboardCaptured)
            {
                MacroLine ml = list[line];
                ml.Display = text;
                ml.Details = "\"" + string.Join(",", ListView_KeyLog.Items.Cast<ListViewItem>().Select(r => r.SubItems[3].Text + ":" + (r.SubItems[2].Text == "Down" ? "1" : "0"))) + "\"";
                ml.Edited = true;
                if (text == "" && ml.Details == "\"\"")
                {
                    RemoveCurrLineFromTextBox(tb);
                    list.RemoveAt(line);
                }
            }
            UpdateRecMode_All();
        }

        /// <summary>
        /// The recording mode that made a macro line.
        /// </summary>
        private RecordingMode RecModeOf(MacroLine ml)
        {
            if (ml.KeyboardCaptured) return RecordingMode.KeyCapture;
            string name = ml.Scriplet == null ? "" : ml.Scriplet.macroname;
            return name == "Text" ? RecordingMode.Text : name == "Shortcut" ? RecordingMode.Shortcut : RecordingMode.Function;
        }

        private RadioButton RadioButtonOf(RecordingMode mode)
        {
            return mode == RecordingMode.KeyCapture ? rb_keycapture : mode == RecordingMode.Text ? rb_text : mode == RecordingMode.Shortcut ? rb_shortcut : rb_function;
        }

        /// <summary>
        /// Writes each line's recording mode beside it in the descriptor boxes.
        /// </summary>
        private void UpdateRecMode_All()
        {
            foreach (MWRichTextBox desc in new MWRichTextBox[] { textBox_press_descriptor, textBox_release_descriptor })
            {
                string text = string.Join("\n", RecordedList(scope, desc.Tag.ToString()).Select(ml => RadioButtonOf(RecModeOf(ml)).Text));
                if (desc.Text != text) desc.Text = text;
            }
        }

        /// <summary>
        /// Takes the recording mode of the given line of the Press or Release box, so that the
        /// line is edited in its own mode.
        /// </summary>
        private void UpdateRecMode_Line(string textBoxName, int line)
        {
            recMode = RecModeOf(Recorded[scope][textBoxName][line]);
            SetRadioButtonForRecMode(true);
        }

        /// <summary>
        /// Shows recMode on its radio button (true): the check is tagged, so the button's handler
        /// does not start a new line of that mode. false leaves the buttons as they are and clears
        /// the tag, so that the next click on the button starts a line.
        /// </summary>
        private void SetRadioButtonForRecMode(bool check)
        {
            RadioButton rb = RadioButtonOf(recMode);
            if (!check)
                rb.Tag = null;
            else if (!rb.Checked)
            {
                rb.Tag = "ignore";
                rb.Checked = true;
            }
        }

        /// <summary>
        /// Takes the recording mode of the last Press line, keystrokes for none.
        /// </summary>
        private void CheckLastMacroLine()
        {
            List<MacroLine> press = RecordedList(scope, KeyState.Press.ToString());
            recMode = press.Count > 0 ? RecModeOf(press[press.Count - 1]) : RecordingMode.KeyCapture;
            SetRadioButtonForRecMode(true);
        }

        private void ResetRadioButtonTags()
        {
            rb_keycapture.Tag = rb_text.Tag = rb_shortcut.Tag = rb_function.Tag = null;
            rbRecord.Tag = rbPause.Tag = null;
        }

        /// <summary>
        /// Empties the boxes, the key log, the function's controls and Recorded; closing (true)
        /// also returns to the default scope.
        /// </summary>
        private void ResetControls(bool closing)
        {
            CleanUpScripletInputControls(true);
            ListView_KeyLog.Items.Clear();
            if (closing)
                scope = new Scope(DefaultLayer(), scope_def.app);
            InitializeRecorded();
            ShowRecorded();
        }

        /// <summary>
        /// Writes the scope's macro lines into the Press and Release boxes: keystrokes with their
        /// key names in blue, functions on green.
        /// </summary>
        private void ShowRecorded()
        {
            displaying = true;
            foreach (MWRichTextBox tb in new MWRichTextBox[] { textBox_press, textBox_release })
            {
                tb.Clear();
                foreach (MacroLine ml in RecordedList(scope, tb.Tag.ToString()))
                {
                    if (tb.TextLength > 0) tb.InsertTextAsRtf(Environment.NewLine, f, blackTxt, whiteBg);
                    if (ml.KeyboardCaptured) InsertKeystrokes(tb, ml.Display);
                    else tb.InsertTextAsRtf(FunctionText(ml), f, blackTxt, FuntionBG);
                }
            }
            displaying = false;
            UpdateRecMode_All();
        }

        /// <summary>
        /// The text a function line shows: the function's own note, else the values of a
        /// "name[values]" display.
        /// </summary>
        private string FunctionText(MacroLine ml)
        {
            if (ml.Scriplet != null && !string.IsNullOrEmpty(ml.Scriplet.display)) return ml.Scriplet.display;
            Match m = Regex.Match(ml.Display, @"^[^\[]+\[(.*)\]$");
            return m.Success ? m.Groups[1].Value : ml.Display;
        }

        /// <summary>
        /// Inserts keystroke text at the caret: bracketed key names in blue, characters in black.
        /// </summary>
        private void InsertKeystrokes(MWRichTextBox tb, string text)
        {
            foreach (Match m in Regex.Matches(text, @"\[[^\]]+\]|<[^>]+>|."))
                tb.InsertTextAsRtf(m.Value, f, m.Length > 1 ? blueTxt : blackTxt, whiteBg);
        }

        /// <summary>
        /// The text of the strokes in the key log: a character, a named key as &lt;Enter&gt;, a key
        /// with Ctrl or Alt as [Ctrl+Alt+Shift+X], Shift with a character as that character in
        /// upper case, and a modifier pressed alone as [LShift].
        /// </summary>
        private string KeystrokeText()
        {
            StringBuilder sb = new StringBuilder();
            List<string> held = new List<string>(), used = new List<string>();
            foreach (ListViewItem row in ListView_KeyLog.Items)
            {
                string name = row.SubItems[1].Text;
                bool down = row.SubItems[2].Text == "Down";
                if (name.Contains("Ctrl") || name.Contains("Shift") || name.Contains("Alt"))
                {
                    if (down && !held.Contains(name)) { held.Add(name); used.Remove(name); }
                    else if (!down && held.Remove(name) && !used.Contains(name)) sb.Append("[" + name + "]");
                }
                else if (down)
                {
                    used.AddRange(held);
                    bool ctrl = held.Exists(h => h.Contains("Ctrl")), alt = held.Exists(h => h.Contains("Alt")), shift = held.Exists(h => h.Contains("Shift"));
                    string key = name.Length == 1 ? name.ToUpper() : name;
                    if (ctrl || alt || (shift && name.Length > 1))
                        sb.Append("[" + (ctrl ? "Ctrl+" : "") + (alt ? "Alt+" : "") + (shift ? "Shift+" : "") + key + "]");
                    else
                        sb.Append(shift ? key : name.Length == 1 ? name : "<" + name + ">");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Number of macro lines recorded for the key, in all scopes.
        /// </summary>
        private int CountMacro()
        {
            return CountMacro(Recorded);
        }

        private int CountMacro(SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>> macros)
        {
            return macros.Values.Sum(states => states.Values.Sum(lines => lines.Count));
        }

        /// <summary>
        /// Fills Recorded with the key's macros from the device script, every layer and
        /// application, and shows the scope's. In hardware mode the hardware layers are read.
        /// </summary>
        private void LoadButtonMacros(int pid, int uid, int devID)
        {
            XKDevice xkd = GetXKDevice(pid, uid, devID);
            XKButton xkb = GetXKButtonByName(xkd, currentButton);
            List<string> lines = new List<string>(Regex.Split(xkd.ScriptSource, "\r\n"));
            int start = -1, end = -1;
            if (UpdateSectionIndexes(null, xkd, lines, xkb.CID, ref start, ref end))
            {
                bool hw = ImageMap.guimode == GUIMode.Hardware;
                Layer layer = DefaultLayer();
                App app = scope_def.app;
                for (int i = start; i <= end; i++)
                {
                    string line = lines[i], state = null;
                    int blockEnd = -1;
                    if (hw)
                    {
                        if (line.Contains(MWTAG10) || line.Contains(MWTAG15) || line.Contains(MWTAG16)) break;
                        if (line.Contains(HWTAG1)) layer = LayerByName(line.Contains("Layer_2") ? "Layer_2" : scope_hw_def.layer.DisplayName);
                        else if (line.Contains(HWTAG2) || line.Contains(HWTAG3))
                        {
                            state = (line.Contains(HWTAG2) ? KeyState.Press : KeyState.Release).ToString();
                            blockEnd = lines.FindIndex(i + 1, l => l.Contains(HWTAG1) || l.Contains(HWTAG2) || l.Contains(HWTAG3) || l.Contains(MWTAG10) || l.Contains(MWTAG15) || l.Contains(MWTAG16));
                            if (blockEnd < 0 || blockEnd > end + 1) blockEnd = end + 1;
                        }
                    }
                    else if (line.Contains(MWTAG10_11_)) continue;
                    else if (line.Contains(MWTAG10) || line.Contains(MWTAG11))
                    {
                        state = (line.Contains(MWTAG10) ? KeyState.Press : KeyState.Release).ToString();
                        blockEnd = lines.FindIndex(i + 1, new stringMatcher(line.Contains(MWTAG10) ? MWTAG11 : MWTAG10_11_).Match);
                    }
                    else if (line.Contains(MWTAG16))
                    {
                        layer = LayerByName(GetLayerName(line));
                        app = scope_def.app;
                    }
                    else if (line.Contains(MWTAG16_)) layer = scope_def.layer;
                    else if (line.Contains(MWTAG15))
                    {
                        string proc = Regex.Match(line, "\"([^\"]*)\"").Groups[1].Value;
                        app = proc == "" ? scope_def.app : new App(proc, proc);
                    }
                    else if (line.Contains(MWTAG15_)) app = scope_def.app;
                    if (state == null || blockEnd < 0) continue;

                    bool wholekey = false;
                    List<string[]> items = hw ? AddHWMacro(xkb.CID, i + 1, blockEnd - 1, i + 1, blockEnd - 1, lines, ref wholekey) : AddMacro(i + 1, blockEnd, lines);
                    foreach (string[] item in items)
                    {
                        MacroLine ml = new MacroLine { Display = item[0] };
                        if (StringDoubleQuoted(item[0]) && item[0].Length > 1)
                        {
                            ml.KeyboardCaptured = true;
                            ml.Display = item[0].Substring(1, item[0].Length - 2);
                            ml.Details = item[1];
                        }
                        else if ((ml.Scriplet = LookupScriplet(item)) == null)
                            ml.Details = item[1];
                        RecordedList(new Scope(layer, app), state).Add(ml);
                    }
                    i = blockEnd - 1;
                }
            }
            ShowRecorded();
        }
        #endregion

        #region Hardware macros
        /// <summary>
        /// Turns a hardware macro (hex bytes) into its 'HW. lines: each run of keys becomes one
        /// HW.sendScanCode between "&lt;"keys"&gt;" tags, each command (mouse, delay, repeat,
        /// layer, LED) one HW call between tags named after it. forScript false gives the names only.
        /// </summary>
        private List<string> AddHWMacroPi3(string hex, KeyState state, bool forScript)
        {
            if (string.IsNullOrEmpty(hex)) return null;
            List<string> lHWkeys = new List<string>();
            StringBuilder readable = null, writeable = null;
            string raw = null;
            string[] codes = hex.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string[] mouseButtons = { "Left", "Right", "Middle", "XButton1", "XButton2" };
            bool release = false;
            for (int i = 0; i < codes.Length; i++)
            {
                byte b = HexToBin(codes[i]);
                string command = null;
                if (b == 0xFE)
                {
                    release = true;
                    continue;
                }
                if (b == 0xF0 && i + 1 < codes.Length)
                    command = "sendMouseClick(\"" + mouseButtons[HexToBin(codes[++i]) % 5] + "\"," + (release ? "false" : "true") + ")";
                else if (b == 0xF4 && i + 3 < codes.Length)
                {
                    command = "MouseMoveRelative(" + (sbyte)HexToBin(codes[i + 1]) + "," + (sbyte)HexToBin(codes[i + 3]) + ")";
                    i += 3;
                }
                else if (b == 0xF7 && i + 1 < codes.Length)
                    command = "sendMouseWheel(" + (sbyte)HexToBin(codes[++i]) + ")";
                else if (b == 0xFB)
                    command = "Repeat()";
                else if (b == 0xFD && i + 1 < codes.Length)
                    command = "insertDelay(" + HexToBin(codes[++i]) * 10 + ")";
                else if (b == 0xFC && i + 3 < codes.Length)
                {
                    string colour = codes[i + 3] == "01" || codes[i + 3] == "80" ? "red" : "green";
                    command = (codes[i + 2] == "D5" ? "LayerToggle" : "SetLED") + "(\"" + colour + "\")";
                    i += 3;
                }
                else if (b < 0xF0 && hidtoscan[b] > 0)
                {
                    int sc = hidtoscan[b];
                    if (writeable == null)
                    {
                        readable = new StringBuilder();
                        writeable = new StringBuilder("HW.sendScanCode(\"\")");
                    }
                    // As AddHWMacroMW2: a release names its key only in a Release macro, once.
                    string name = HWKeyName(sc);
                    if (!release || (state == KeyState.Release && !readable.ToString().EndsWith(name))) readable.Append(name);
                    writeable.Insert(writeable.Length - 2, (raw != null ? "," : "") + sc + ":" + (release ? 0 : 1));
                    raw += (release ? "FE " : "") + codes[i] + ' ';
                }
                if (command != null)
                {
                    AddtoMacros(ref readable, ref writeable, ref raw, forScript, ref lHWkeys);
                    readable = new StringBuilder(command.Replace('(', '[').Replace(')', ']').Replace("\"", ""));
                    writeable = new StringBuilder("HW." + command);
                    AddtoMacros(ref readable, ref writeable, ref raw, forScript, ref lHWkeys);
                }
                release = false;
            }
            AddtoMacros(ref readable, ref writeable, ref raw, forScript, ref lHWkeys);
            return lHWkeys;
        }

        /// <summary>
        /// The name of a key in a hardware macro: its character, or its key name as [LShift] or &lt;Enter&gt;.
        /// </summary>
        private string HWKeyName(int sc)
        {
            PIKeyVirtualCodes vk = PISendInput.ScanCodeToVK(sc);
            string ch = KeyboardHelper.CodeToString((int)vk, sc);
            if (ch.Length == 1 && ch[0] > ' ') return ch;
            string name = vk.ToString().Replace("Control", "Ctrl");
            return name.Contains("Shift") || name.Contains("Alt") || name.Contains("Ctrl") ? "[" + name + "]" : "<" + name + ">";
        }

        /// <summary>
        /// Adds the macro gathered so far to lHWkeys and starts a new one: for the script its
        /// "&lt;name&gt;" tag, its HW call and the closing tag (a key run's name is quoted), else its
        /// name alone.
        /// </summary>
        private void AddtoMacros(ref StringBuilder readable, ref StringBuilder writeable, ref string raw, bool forScript, ref List<string> lHWkeys)
        {
            if (writeable != null)
            {
                string name = readable == null ? "" : readable.ToString();
                string code = writeable.ToString();
                if (code.StartsWith("HW.sendScanCode")) name = "\"" + name + "\"";
                if (forScript)
                {
                    lHWkeys.Add("<" + name + ">");
                    lHWkeys.Add(code);
                    lHWkeys.Add("</" + name + ">");
                }
                else
                    lHWkeys.Add(name);
            }
            readable = null;
            writeable = null;
            raw = null;
        }
        #endregion

        #region Graphics and lists
        /// <summary>
        /// Removes the device picture and its key regions from both views.
        /// </summary>
        private void ClearAllGraphics()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(ClearAllGraphics));
                return;
            }
            IM.Image = null;
            IMFull.Image = null;
            IM.Visible = false;
        }

        /// <summary>
        /// Selects the item at index (-1 for none); safe from any thread.
        /// </summary>
        private void comboBoxSelectIndex(ComboBox comboBox, int index)
        {
            if (comboBox.InvokeRequired)
                comboBox.Invoke(new Action<ComboBox, int>(comboBoxSelectIndex), comboBox, index);
            else
                comboBox.SelectedIndex = index;
        }

        /// <summary>
        /// Selects the device list item whose Value is value; safe from any thread.
        /// </summary>
        private void comboBoxSelectValue(ComboBox comboBox, string value)
        {
            if (comboBox.InvokeRequired)
                comboBox.Invoke(new Action<ComboBox, string>(comboBoxSelectValue), comboBox, value);
            else
            {
                int i = comboBox.Items.Cast<object>().ToList().FindIndex(o => o is Item && ((Item)o).Value == value);
                if (i >= 0) comboBox.SelectedIndex = i;
            }
        }

        /// <summary>
        /// Opens the macro panel of the row's key, in the row's layer and application.
        /// </summary>
        private void dataGridView_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0) return;
            DataGridViewRow row = dgw.Rows[e.RowIndex];
            SetMacroPanel(IM.actDevPID, IM.actDevUID, IM.actDevID, Convert.ToString(row.Cells[0].Value), Convert.ToString(row.Cells[1].Value), Convert.ToString(row.Cells[2].Value));
        }

        /// <summary>
        /// Mono's grid raises no RowHeaderMouseDoubleClick: a double-click on a row header is passed on to it.
        /// </summary>
        private void dataGridView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo hit = dgw.HitTest(e.X, e.Y);
            if (hit.Type == DataGridViewHitTestType.RowHeader)
                dataGridView_RowHeaderMouseDoubleClick(sender, new DataGridViewCellMouseEventArgs(-1, hit.RowIndex, e.X, e.Y, e));
        }

        private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0) return;
            dgw.Rows[e.RowIndex].Selected = true;
            dgwCurrRow = e.RowIndex;
        }

        /// <summary>
        /// The scope tree: each layer with the applications under it.
        /// </summary>
        private void treeComboScope_DataFill(object sender, TreeNodeCollection nodes)
        {
            foreach (object layer in comboBoxLayers.Items)
            {
                TreeNode node = nodes.Add(((Layer)layer).DisplayName);
                foreach (object app in comboBoxApps.Items) node.Nodes.Add(((App)app).DisplayName);
            }
        }
        #endregion

        #region Keystroke recording
        /// <summary>
        /// Keystrokes are recorded while the key's macro is edited in Keystrokes mode and Record is on.
        /// </summary>
        private bool RecordingKeystrokes()
        {
            return KeyboardGlobalHook.Enabled && programming && recMode == RecordingMode.KeyCapture;
        }

        /// <summary>
        /// Records one key going down or up as "scan:state" in the keystroke line at the caret (a
        /// new line at the end when the caret is on another kind of line), shows it in the key log
        /// and rewrites the line's text. The key does not reach the window; a key held down is
        /// recorded once.
        /// </summary>
        private void HandleKeyEvent(object sender, PIKeyEventArgs e)
        {
            if (!RecordingKeystrokes()) return;
            e.Handled = true;
            int sc = e.ScanCode + (e.IsExtended ? 0x80 : 0);
            if (sc == 0 || (e.IsDown && (Keys)e.VirtualKeyCode == lastDown)) return;

            MWRichTextBox tb = activeTextBox;
            List<MacroLine> list = RecordedList(scope, tb.Tag.ToString());
            int line = tb.GetLineFromCharIndex(tb.GetFirstCharIndexOfCurrentLine());
            displaying = true;
            if (line >= list.Count || !list[line].KeyboardCaptured)
            {
                tb.Select(tb.TextLength, 0);
                if (tb.TextLength > 0) tb.InsertTextAsRtf(Environment.NewLine, f, blackTxt, whiteBg);
                line = list.Count;
                list.Add(new MacroLine { KeyboardCaptured = true });
            }
            MacroLine ml = list[line];
            string details = ml.Details.Trim('"');
            ml.Details = "\"" + details + (details.Length > 0 ? "," : "") + sc + ":" + (e.IsDown ? 1 : 0) + "\"";
            ml.Edited = true;
            updateDetailView_keycapture(ml.Details);
            ml.Display = KeystrokeText();

            int start = tb.GetFirstCharIndexFromLine(line);
            tb.Select(start, line < tb.Lines.Length ? tb.Lines[line].Length : 0);
            tb.InsertTextAsRtf(string.Empty);
            InsertKeystrokes(tb, ml.Display);
            displaying = false;
            UpdateRecMode_All();
        }

        /// <summary>
        /// Notes the key held down, so that its repeats are not recorded, and an Alt or Windows key
        /// recorded, so that its release does not open a menu.
        /// </summary>
        private void KeyboardGlobalHook_KeyDown(object sender, PIKeyEventArgs e)
        {
            if (!RecordingKeystrokes()) return;
            lastDown = (Keys)e.VirtualKeyCode;
            if (e.VirtualKeyCode == PIKeyVirtualCodes.LAlt || e.VirtualKeyCode == PIKeyVirtualCodes.RAlt) ignoreAlt = true;
            if (e.VirtualKeyCode == PIKeyVirtualCodes.LWin || e.VirtualKeyCode == PIKeyVirtualCodes.RWin) ignoreWin = true;
        }

        /// <summary>
        /// A character typed while recording does not reach the window.
        /// </summary>
        private void KeyboardGlobalHook_KeyPress(object sender, PIKeyEventArgs e)
        {
            if (RecordingKeystrokes()) e.Handled = true;
        }

        private void KeyboardGlobalHook_KeyUp(object sender, PIKeyEventArgs e)
        {
            if ((Keys)e.VirtualKeyCode == lastDown) lastDown = Keys.None;
            bool alt = e.VirtualKeyCode == PIKeyVirtualCodes.LAlt || e.VirtualKeyCode == PIKeyVirtualCodes.RAlt;
            bool win = e.VirtualKeyCode == PIKeyVirtualCodes.LWin || e.VirtualKeyCode == PIKeyVirtualCodes.RWin;
            if ((alt && ignoreAlt) || (win && ignoreWin))
            {
                e.Handled = true;
                if (alt) ignoreAlt = false; else ignoreWin = false;
            }
        }
        #endregion

        #region Macro panel controls
        /// <summary>
        /// Record and Pause turn keystroke recording on and off.
        /// </summary>
        private void RecPause_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (!rb.Checked) return;
            if (rb.Tag != null)
            {
                rb.Tag = null;
                return;
            }
            KeyboardGlobalHook.Enabled = rb == rbRecord;
            FocusActiveControl();
        }

        /// <summary>
        /// Removes every Press and Release line of the scope.
        /// </summary>
        private void buttonClearAll_Click(object sender, EventArgs e)
        {
            ignoreAlt = false;
            ignoreWin = false;
            CleanUpScripletInputControls(true);
            ListView_KeyLog.Items.Clear();
            RecordedList(scope, KeyState.Press.ToString()).Clear();
            RecordedList(scope, KeyState.Release.ToString()).Clear();
            ShowRecorded();
            rb_dummy.Checked = true;
            SetRadioButtonForRecMode(false);
        }

        /// <summary>
        /// The macro boxes change only through recording and their own key handling, never by typing.
        /// </summary>
        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The Press box is where the focus goes back to.
        /// </summary>
        private void textBox_press_Enter(object sender, EventArgs e)
        {
            controlFocused = textBox_press;
        }

        /// <summary>
        /// The application list is read again each time it is opened, to offer the windows open now.
        /// </summary>
        private void comboBoxApps_MouseDown(object sender, MouseEventArgs e)
        {
            if (programming) PopulateApps(IM.actDevPID, IM.actDevUID, IM.actDevID, currentButton);
        }

        /// <summary>
        /// Keys that pick from the open list are not recorded.
        /// </summary>
        private void comboBoxApps_DropDown(object sender, EventArgs e)
        {
            KeyboardGlobalHook.Enabled = false;
        }

        private void comboBoxApps_DropDownClosed(object sender, EventArgs e)
        {
            if (programming && recMode == RecordingMode.KeyCapture && rbRecord.Checked) KeyboardGlobalHook.Enabled = true;
            FocusActiveControl();
        }

        /// <summary>
        /// A key with a whole-key macro keeps its scope: it can hold no other macro.
        /// </summary>
        private void comboBoxApps_SelectedIndexChanging(object sender, CancelEventArgs e)
        {
            if (fillingCombos || !programming || !CheckForWholeKeymacro()) return;
            e.Cancel = true;
            ControlLib.MyMessageBox.ShowBox("This key contains a 'whole-key' macro." + Environment.NewLine + Environment.NewLine + "Adding another macro is not allowed.", "Macro not allowed.", "", "OK", "", "");
        }

        private void comboBoxApps_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!fillingCombos) ChangeScope();
        }

        private void comboBoxLayers_SelectedIndexChanging(object sender, CancelEventArgs e)
        {
            comboBoxApps_SelectedIndexChanging(sender, e);
        }

        private void comboBoxLayers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!fillingCombos) ChangeScope();
        }
        #endregion
    }
}
