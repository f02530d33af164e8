/*
 * Opens the macro panel of Key1 on a made-up keypad (PID 9999) that has a Red layer, and records
 * into it the way the UI does: keystrokes through the keyboard hook handlers, text and library
 * functions through the panel's input controls. Each test reads back both the Press box text and
 * the MacroLine list kept for the current scope and section, and edits them through the panel's
 * buttons, Edit menu and key handling. Open builds the keypad afresh every time and Dispose
 * removes it after each test, so the tests do not depend on their order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ControlLib;
using PIETools.UI.Input;
using Xunit;
using static MW3.Tests.TestForm;

namespace MW3.Tests
{
    /// <summary>
    /// The macro panel of one key of a keypad with a red layer, opened as a double-click on the key opens it.
    /// </summary>
    public class MacroPanelTests : System.IDisposable
    {
        /// <summary>
        /// Each test ends with the panel closed, as Cancel closes it, and the keypad gone, so that
        /// the tests of other parts find no keypad shown without a connection.
        /// </summary>
        public void Dispose()
        {
            On(f =>
            {
                // The panel is cancelled only when it is still open (programming is true).
                if (Get<bool>(f, "programming")) Call(f, "BtnCancel_Click", null, null);
                FormMain.XKdevices.RemoveAll(d => d.PID == 9999);
                // The active device numbers go to -1 so that no device is active.
                f.IM.actDevPID = -1; f.IM.actDevUID = -1; f.IM.actDevID = -1;
            });
        }

        /// <summary>
        /// A Select Case with one Case for CID 1001 and empty Pressed and Released branches,
        /// carrying the MWTAG markers the panel searches for.
        /// </summary>
        private static readonly string Script = string.Join("\r\n",
            "\t\tSelect Case CID 'Button Check Start [MWTAG9]", "\t\tCase 1001 'Key1",
            "\t\t\tIf State 'Pressed          [MWTAG10]", "\t\t\tElse 'Released             [MWTAG11]",
            "\t\t\tEnd If 'Press-Release      [/MWTAG10/MWTAG11]", "\t\tEnd Select 'Button Check End [/MWTAG9]");

        /// <summary>
        /// Opens Key1's panel afresh; the Press box records.
        /// </summary>
        private static void Open(FormMain f)
        {
            // A panel left open by an earlier test is cancelled before the keypad is rebuilt.
            if (Get<bool>(f, "programming")) Call(f, "BtnCancel_Click", null, null);
            FormMain.XKdevices.RemoveAll(d => d.PID == 9999);
            // The keypad is built from scratch, so nothing recorded in an earlier test carries
            // over.
            XKDevice xkd = new XKDevice { PID = 9999, UID = 1, DevID = -1, DeviceName = "Pad", ScriptSource = Script };
            // CID 1001 matches the script's Case, and the name Key1 is the key that SetMacroPanel
            // opens below.
            xkd.XKControl.XKbutton.Add(new XKButton { CID = 1001, Name = "Key1" });
            // A LED on layer Red is what gives the keypad its Red layer.
            xkd.XKControl.XKled.Add(new XKLed { Layer = "Red" });
            FormMain.XKdevices.Add(xkd);
            f.IM.actDevPID = 9999; f.IM.actDevUID = 1; f.IM.actDevID = -1;
            // The layer list is built before the grid and panel, which read it; for this keypad it
            // holds <Default> and Red.
            f.SelecteDeviceLayers = (List<Layer>)Call(f, "GetLayersForDevice", 9999, 1, -1);
            Call(f, "LoadDataGridView");
            // Opens Key1's panel with empty strings for the last two arguments.
            f.SetMacroPanel(9999, 1, -1, "Key1", "", "");
        }

        /// <summary>
        /// Types keys as the keyboard hook reports them: (key, make code, extended, down).
        /// </summary>
        private static void Keys(FormMain f, params (PIKeyVirtualCodes, int, bool, bool)[] keys)
        {
            foreach (var (vk, scan, ext, down) in keys)
            {
                // The event carries no character ('\0'); only the key, scan code, extended flag
                // and direction are given.
                PIKeyEventArgs e = new PIKeyEventArgs(vk, scan, ext, down, '\0');
                // Each key goes through HandleKeyEvent first and then the KeyDown or KeyUp
                // handler, with the hook as sender.
                Call(f, "HandleKeyEvent", f.KeyboardGlobalHook, e);
                Call(f, down ? "KeyboardGlobalHook_KeyDown" : "KeyboardGlobalHook_KeyUp", f.KeyboardGlobalHook, e);
            }
        }

        private static List<MacroLine> Press(FormMain f)
        {
            // Recordings are kept per scope and then per section name; only the current scope's
            // Press list is returned.
            var recorded = Get<SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>>(f, "Recorded");
            return recorded[Get<Scope>(f, "scope")]["Press"];
        }

        private static string PressText(FormMain f)
        {
            return Get<MWRichTextBox>(f, "textBox_press").Text;
        }

        [Fact]
        public void KeystrokesRecordALine()
        {
            MacroLine line = On(f =>
            {
                Open(f);
                // A is pressed twice before its release, as an auto-repeated key is; RControl is
                // sent with the extended flag.
                Keys(f, (PIKeyVirtualCodes.A, 0x1E, false, true), (PIKeyVirtualCodes.A, 0x1E, false, true), (PIKeyVirtualCodes.A, 0x1E, false, false),
                    (PIKeyVirtualCodes.RControl, 0x1D, true, true), (PIKeyVirtualCodes.C, 0x2E, false, true),
                    (PIKeyVirtualCodes.C, 0x2E, false, false), (PIKeyVirtualCodes.RControl, 0x1D, true, false));
                Assert.Equal("a[Ctrl+C]", PressText(f));
                return Press(f).Single();
            });
            Assert.True(line.KeyboardCaptured);
            Assert.Equal("a[Ctrl+C]", line.Display);
            // A's scan code 0x1E is 30 and it is written down once although pressed twice;
            // RControl's 0x1D with the extended flag gives 157 (0x9D); C's 0x2E is 46; 1 marks a
            // key down and 0 a key up, and all of it is one line.
            Assert.Equal("\"30:1,30:0,157:1,46:1,46:0,157:0\"", line.Details);
        }

        [Fact]
        public void TextRecordsALine()
        {
            MacroLine line = On(f =>
            {
                Open(f);
                // Choosing Text shows the txtInput_text box in the detail panel.
                Get<RadioButton>(f, "rb_text").Checked = true;
                Control input = Get<ExtendedPanel>(f, "extendedPanelDetailView").Controls["txtInput_text"];
                // Setting the text alone records the line; no button is pressed.
                input.Text = "hello";
                Assert.Equal("hello", PressText(f));
                return Press(f).Single();
            });
            Assert.Equal("Text[hello]", line.Display);
            // The text becomes a sendUnicodeString call with the text in quotes.
            Assert.Equal("MW3.sendUnicodeString(\"hello\")", line.Scriplet.sections[0].Code);

            On(f =>
            {
                Control.ControlCollection panel = Get<ExtendedPanel>(f, "extendedPanelDetailView").Controls;
                // A delay on press and one on release: the release's box shows its own alone.
                Open(f);
                // The release section's val is changed from 100 to 200, so the two sections differ
                // only in their delay value.
                Function(f, Section("press", "MW3.insertDelay(delay)", Delay) + Section("release", "MW3.insertDelay(delay)", Delay.Replace("100", "200")));
                // The panel shows 200, the release section's value.
                Assert.Equal("200", panel.Cast<Control>().Single(c => c.Name == "txtInput_delay").Text);
                // The press line keeps 100, the value from its own section, now quoted.
                Assert.Equal("MW3.insertDelay(\"100\")", Press(f).Single().Scriplet.sections[0].Code);
                // Each call of a section takes its values; a string argument with none is empty.
                Open(f);
                // One section calls two methods; Path is edited in a TextBox, while args has no
                // GUIControl and so no input box.
                Function(f, Section("", "MW3.insertDelay(delay)\nMW3.runShortcut(Path, args)", Delay + "<Method name=\"runShortcut\"><Parameters><Parameter name=\"Path\" "
                    + "GUIControl=\"TextBox\" DataType=\"string\" order=\"0\" /><Parameter name=\"args\" GUIControl=\"\" DataType=\"string\" order=\"1\" /></Parameters></Method>"));
                panel["txtInput_Path"].Text = "/x";
                panel["txtInput_delay"].Text = "300";
                // Each value is quoted in its own call, and args, given no value, becomes "".
                Assert.Equal("MW3.insertDelay(\"300\")\nMW3.runShortcut(\"/x\",\"\")", Press(f).Single().Scriplet.sections[0].Code);
                // File... opens the file dialog, here closed unanswered.
                Timer close = new Timer { Interval = 500 };
                // The timer is started before the click because PerformClick does not return until
                // the dialog is closed.
                close.Tick += (s, e) => { close.Stop(); Application.OpenForms.Cast<Form>().Last().Close(); };
                close.Start();
                ((System.Windows.Forms.Button)panel["BrowseFileButton"]).PerformClick();
            });
        }

        /// <summary>
        /// An int delay set with a TrackBar, starting at 100 and kept between 10 and 2550.
        /// </summary>
        private const string Delay = "<Method name=\"insertDelay\"><Parameters><Parameter name=\"delay\" title=\"Delay\" GUIControl=\"TrackBar\" "
            + "DataType=\"int\" order=\"0\" val=\"100\" min=\"10\" max=\"2550\" /></Parameters></Method>";

        private static string Section(string subsection, string code, string methods)
        {
            // userinput is always true; subsection is empty for a section that applies to both
            // press and release.
            return "<Section subsection=\"" + subsection + "\" userinput=\"true\"><Code>" + code + "</Code><Methods>" + methods + "</Methods></Section>";
        }

        /// <summary>
        /// Adds a library function of these sections, as a double-click on it in the tree does.
        /// </summary>
        private static void Function(FormMain f, string sections)
        {
            // The function is written to a temporary file because HandleDragDrop takes a file
            // path.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Function.xml");
            System.IO.File.WriteAllText(file, "<Scriplet macroname=\"F\" display=\"F\" type=\"button\" multiallowed=\"true\"><Sections>" + sections + "</Sections></Scriplet>");
            Get<RadioButton>(f, "rb_function").Checked = true;
            // rb_function is checked first, so the dropped file is taken as a library function.
            f.HandleDragDrop(file);
        }

        /// <summary>
        /// Records a Text line with input text, as typing into the Text box does; each call
        /// starts a new line.
        /// </summary>
        private static TextBox TextLine(FormMain f, string text)
        {
            // Checking another option and then Text again is what makes each call start a new line
            // instead of editing the last one.
            Get<RadioButton>(f, "rb_keycapture").Checked = true;
            Get<RadioButton>(f, "rb_text").Checked = true;
            TextBox input = (TextBox)Get<ExtendedPanel>(f, "extendedPanelDetailView").Controls["txtInput_text"];
            input.Text = text;
            return input;
        }

        [Fact]
        public void OpeningAKeySelectsItsRowInTheList()
        {
            On(f =>
            {
                Open(f);
                DataGridView grid = Get<DataGridView>(f, "dgw");
                var table = (System.Data.DataTable)grid.DataSource;
                // Rows as read from a script: text made at run time, the global application as "".
                foreach (string key in new[] { "Key0", "Key1" })
                    table.Rows.Add(new string(key.ToCharArray()), new string("<Default>".ToCharArray()), "", "Down", "\"a\"");
                // Reading Handle makes the grid create its window before the panel is opened.
                System.IntPtr shown = grid.Handle;
                f.SetMacroPanel(9999, 1, -1, "Key1", "", "");
                // The same key is opened twice in a row, and the second opening must still select
                // its row.
                f.SetMacroPanel(9999, 1, -1, "Key1", "", "");
                // Key1's row was added last, so the current cell must be in the last row; with no
                // current cell the result is -1, which fails.
                Assert.Equal(table.Rows.Count - 1, grid.CurrentCell?.RowIndex ?? -1);
            });
        }

        [Fact]
        public void ClearLineRemovesTheLastLine()
        {
            On(f =>
            {
                Open(f);
                // Two separate lines, "k" and then "tt", are recorded.
                TextLine(f, "k");
                TextLine(f, "tt");
                // Only the last line, "tt", is removed, from both the box and the list.
                Call(f, "buttonClearLine_Click", null, null);
                Assert.Equal("k", PressText(f));
                Assert.Equal("Text[k]", Press(f).Single().Display);
            });
        }

        [Fact]
        public void RedoGivesBackWhatUndoTookFromTheTextBox()
        {
            On(f =>
            {
                Open(f);
                TextBox input = TextLine(f, "k");
                // The caret is put after "k", so pasting "tt" gives "ktt".
                input.Select(1, 0);
                input.Paste("tt");
                // Undo works on the Text input box, taking the paste back.
                Call(f, "undoToolStripMenuItem_Click", null, null);
                Assert.NotEqual("ktt", input.Text);
                Call(f, "redoToolStripMenuItem_Click", null, null);
                Assert.Equal("ktt", input.Text);
                // The Press box follows the redone text as well.
                Assert.Equal("ktt", PressText(f));
            });
        }

        /// <summary>
        /// With recording paused, Delete and Backspace take the token at the caret with its key
        /// rows (Ctrl+C still held at the pause has no Up rows) and never a line break; an
        /// imported Esc line, shown as the text Escape, keeps its rows; a letter after capitals
        /// typed with overlapping keys under Shift takes its own rows.
        /// </summary>
        [Fact]
        public void DeleteAndBackspaceTakeTheTokenAtTheCaret()
        {
            On(f =>
            {
                Open(f);
                Keys(f, (PIKeyVirtualCodes.A, 0x1E, false, true), (PIKeyVirtualCodes.A, 0x1E, false, false),
                    (PIKeyVirtualCodes.RControl, 0x1D, true, true), (PIKeyVirtualCodes.C, 0x2E, false, true));
                // An imported line is added straight to the list, and ShowRecorded redraws the box
                // from the list.
                Press(f).Add(new MacroLine { KeyboardCaptured = true, Display = "Escape", Details = "\"1:1,1:0\"" });
                Call(f, "ShowRecorded");
                MWRichTextBox tb = Get<MWRichTextBox>(f, "textBox_press");
                System.Action<int, System.Windows.Forms.Keys> key = (at, k) =>
                {
                    tb.Select(at, 0);
                    // Disabling the hook pauses recording, so the key is handled as an edit of the
                    // box rather than recorded.
                    f.KeyboardGlobalHook.Enabled = false;
                    Call(f, "textBox_KeyDown", tb, new KeyEventArgs(k));
                };
                // "a[Ctrl+C]" is 9 characters, so position 9 is the line break, which Delete
                // leaves alone: the text is unchanged.
                key(9, System.Windows.Forms.Keys.Delete);
                Assert.Equal("a[Ctrl+C]\nEscape", PressText(f));
                // At position 1 Delete takes the whole "[Ctrl+C]" token and its rows 157:1 and
                // 46:1, leaving only A's two rows.
                key(1, System.Windows.Forms.Keys.Delete);
                Assert.Equal("a\nEscape", PressText(f));
                Assert.Equal("\"30:1,30:0\"", Press(f)[0].Details);
                // Backspace at the end reaches the imported Escape line, whose rows stay as they
                // were.
                key(tb.TextLength, System.Windows.Forms.Keys.Back);
                Assert.Equal("\"1:1,1:0\"", Press(f)[1].Details);
                // A line shown as ENd whose rows hold the capitals' keys overlapped under one held
                // key, and then a last letter on its own.
                Press(f).Add(new MacroLine { KeyboardCaptured = true, Display = "ENd", Details = "\"42:1,18:1,49:1,18:0,49:0,42:0,32:1,32:0\"" });
                Call(f, "ShowRecorded");
                key(tb.TextLength, System.Windows.Forms.Keys.Back);
                // Backspace at the end takes only the final letter's pair of rows (32:1,32:0) and
                // leaves the capitals' rows whole.
                Assert.Equal("\"42:1,18:1,49:1,18:0,49:0,42:0\"", Press(f)[2].Details);
            });
        }

        [Fact]
        public void ClearAllEmptiesTheScope()
        {
            On(f =>
            {
                Open(f);
                Keys(f, (PIKeyVirtualCodes.A, 0x1E, false, true), (PIKeyVirtualCodes.A, 0x1E, false, false));
                // Clear All empties both the recorded list and the box for the current scope.
                Call(f, "buttonClearAll_Click", null, null);
                Assert.Empty(Press(f));
                Assert.Equal("", PressText(f));
            });
        }

        [Fact]
        public void EachLayerKeepsItsOwnMacros()
        {
            On(f =>
            {
                Open(f);
                ComboBox layers = Get<ComboBoxEx>(f, "comboBoxLayers");
                Keys(f, (PIKeyVirtualCodes.A, 0x1E, false, true), (PIKeyVirtualCodes.A, 0x1E, false, false));
                // Selecting Red changes the scope, so the box shows Red's empty Press recording.
                layers.SelectedIndex = layers.Items.Cast<Layer>().ToList().FindIndex(l => l.DisplayName == "Red");
                Assert.Equal("", PressText(f));
                Keys(f, (PIKeyVirtualCodes.B, 0x30, false, true), (PIKeyVirtualCodes.B, 0x30, false, false));
                // B was recorded in the Red scope, and the scope still names Red.
                Assert.Equal("Red", Get<Scope>(f, "scope").layer.DisplayName);
                layers.SelectedIndex = layers.Items.Cast<Layer>().ToList().FindIndex(l => l.DisplayName == "<Default>");
                // Back on <Default>, only A's line is there; B did not reach it.
                Assert.Equal("a", PressText(f));
                Assert.Equal("a", Press(f).Single().Display);
            });
        }
    }
}
