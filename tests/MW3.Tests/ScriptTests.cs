/*
 * Tests the script handling of FormMain through the shared form that TestForm runs on its own
 * thread, calling private members by reflection. Each test adds a fake keypad, and GetScript makes
 * that keypad's script from the template. The tests then edit ScriptSource or the recorded macro,
 * call the form's methods, and check the saved script file, the keystroke log, the error list or
 * parsed macro tables. Dispose removes the keypads again. The last test only round-trips a
 * scriplet XML file through the serializer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ControlLib;
using MW3.XML;
using Xunit;

namespace MW3.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so the clean-up runs
    /// once per test, even when the test fails.
    /// </summary>
    public class ScriptTests : System.IDisposable
    {
        /// <summary>
        /// Each test ends with its keypads gone, none shown and nothing recorded, so that the
        /// tests of other parts find no keypad shown without a connection.
        /// </summary>
        public void Dispose()
        {
            TestForm.On(f =>
            {
                // Both test PIDs go, since either test may have added its keypad.
                FormMain.XKdevices.RemoveAll(d => d.PID == 9901 || d.PID == 9902);
                // -1 in all three ids leaves no keypad active.
                f.IM.actDevPID = -1; f.IM.actDevUID = -1; f.IM.actDevID = -1;
                TestForm.Call(f, "InitializeRecorded");
            });
        }

        /// <summary>
        /// A keypad with keys 1001 and 1002 whose script FormMain makes from the embedded template;
        /// its device folder is new and empty, as GetScript searches it and its subfolders first.
        /// </summary>
        private static XKDevice Keypad(int pid)
        {
            FormMain form = TestForm.Form;
            // UID 7 and the PID give the script file name deleted below.
            XKDevice xkd = new XKDevice { PID = pid, UID = 7, DevID = -1, DeviceName = "Test Pad", DeviceFolderPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName };
            xkd.XKControl.XKbutton.Add(new XKButton { CID = 1001, Name = "Button1" });
            xkd.XKControl.XKbutton.Add(new XKButton { CID = 1002, Name = "Button2" });
            // A script of this name left in the scripts folder by an earlier run is deleted, so
            // GetScript starts from the template.
            File.Delete(Path.Combine(FormMain.PATH_MYSCRIPTS, "Script_" + pid + "_7.mw3"));
            FormMain.XKdevices.Add(xkd);
            // GetScript is private, so it is reached by reflection on the form's thread.
            TestForm.On(f => TestForm.Call(f, "GetScript", xkd));
            return xkd;
        }

        /// <summary>
        /// Saves the key's macro from one recorded Press line, as Save does, in the given mode.
        /// </summary>
        private static void Save(XKDevice xkd, string key, MacroLine line, GUIMode mode)
        {
            TestForm.On(f =>
            {
                // ConstructScript takes only the key name, so the keypad is first made the active
                // device.
                f.IM.actDevPID = xkd.PID; f.IM.actDevUID = xkd.UID; f.IM.actDevID = xkd.DevID;
                var press = new SortedDictionary<string, List<MacroLine>> { { "Press", new List<MacroLine> { line } } };
                // The private Recorded field gets a single scope, the default layer with an empty
                // app, holding a Press list with just this line.
                typeof(FormMain).GetField("Recorded", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f,
                    new SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>> { { new Scope(new Layer("<Default>", "", -1), new App("", "")), press } });
                ImageMap.guimode = mode;
                // ImageMap.guimode is static, so finally puts Software back even when the save
                // throws; otherwise later tests would run in Hardware mode.
                try { f.ConstructScript(key); } finally { ImageMap.guimode = GUIMode.Software; }
            });
        }

        [Fact]
        public void SavedTextMacroTypesOnKeyPress()
        {
            XKDevice xkd = Keypad(9901);
            string log = Path.Combine(FormMain.STARTDIR, "Keystrokes.log");
            File.Delete(log);
            // Both keys hold a hardware macro and no software one.
            string hw = "\t\t'Layer_1\t[HWTAG1]\r\n\t\t\t'Press\t[HWTAG2]\r\n\t\t\t\t'HW.sendScanCode(\"30:1,30:0\")\r\n";
            // For key 1001 and key 1002, the three lines after the Case line are replaced by the
            // hardware block.
            xkd.ScriptSource = Regex.Replace(xkd.ScriptSource, @"(Case 100[12] '\w+\r\n)(.*\r\n){3}", "$1" + hw);
            // The array is cast to object so that params passes it as one argument rather than
            // spreading its two strings.
            Scriplet text = TestForm.On(f => (Scriplet)TestForm.Call(f, "LookupScriplet", (object)new[] { "Text[abc]", "MW3.sendUnicodeString(\"abc\")" }));
            Save(xkd, "Button1", new MacroLine { Display = "Text[abc]", Scriplet = text }, GUIMode.Software);
            string saved = File.ReadAllText(xkd.ScriptPath);
            // The hardware block stays right after the Case line, ahead of the software If State
            // code.
            Assert.Contains("Case 1001 'Button1\r\n" + hw + "\t\t\tIf State", saved);
            Assert.Contains("\t\t\t\tMW3.sendUnicodeString(\"abc\")\r\n", saved);
            xkd.ScriptInterface.XKEvent(1001, true, 0, 0, 0);
            xkd.ScriptInterface.XKEvent(1001, false, 0, 0, 0);
            // A press and release of the key type "abc", so the log holds a down and an up for
            // each letter.
            Assert.Equal(new[] { "down 0x1E A", "up 0x1E A", "down 0x30 B", "up 0x30 B", "down 0x2E C", "up 0x2E C" }, File.ReadAllLines(log));

            // A hardware macro saved anew replaces the old one.
            Save(xkd, "Button2", new MacroLine { Display = "b", Details = "\"48:1,48:0\"", KeyboardCaptured = true }, GUIMode.Hardware);
            saved = File.ReadAllText(xkd.ScriptPath);
            // The span runs from key 1002's Case line to the first [/MWTAG9], and the next two
            // checks look only at it.
            string key2 = saved.Substring(saved.IndexOf("Case 1002"), saved.IndexOf("[/MWTAG9]") - saved.IndexOf("Case 1002"));
            // Exactly one HWTAG1 means the new block replaced the old one rather than being added
            // beside it.
            Assert.Single(Regex.Matches(key2, "HWTAG1"));
            Assert.Contains("48:1,48:0", key2);

            // A function's hardware line read back from the script, as the macro panel makes it,
            // is kept when the key is saved again.
            Save(xkd, "Button2", new MacroLine { Display = "insertDelay[100]", Details = "HW.insertDelay(100)" }, GUIMode.Hardware);
            Assert.Contains("\t\t\t\t'HW.insertDelay(100)\r\n", File.ReadAllText(xkd.ScriptPath));
            // A function of two hardware lines (press, release) gives each line's bytes once.
            Scriplet click = TestForm.On(f => (Scriplet)TestForm.Call(f, "LookupScriplet", (object)new[] { "Mouse Left Click", "" }));
            Save(xkd, "Button2", new MacroLine { Display = "Mouse Left Click", Scriplet = click }, GUIMode.Hardware);
            Assert.Equal(2, Regex.Matches(File.ReadAllText(xkd.ScriptPath), "'HW.sendMouseClick").Count);

            // A whole-key hardware block, as a save writes it, is read back with its bytes.
            string whole = "'<Whole>\t[HWTAG4]\r\n'Layer_1\t[HWTAG1]\r\n'Press\t[HWTAG2]\r\n'HW.insertDelay(100)\r\n'</Whole>\t[/HWTAG4]\r\n";
            // The whole-key block is put on key 1001 in place of its three lines after Case.
            xkd.ScriptSource = Regex.Replace(xkd.ScriptSource, @"(Case 1001 '\w+\r\n)(.*\r\n){3}", "$1" + whole);
            // HWMACROS_Scr is indexed by key CID, then layer name, then key state.
            var hex = TestForm.On(f => { TestForm.Call(f, "LoadMacros_HW_Script", xkd); return TestForm.Get<SortedDictionary<int, SortedDictionary<string, SortedDictionary<KeyState, string>>>>(f, "HWMACROS_Scr"); });
            Assert.Equal("FD 0A", hex[1001]["Layer_1"][KeyState.Press]);
        }

        [Fact]
        public void MissingMembersAreAddedAndOtherErrorsShown()
        {
            XKDevice xkd = Keypad(9902);
            // The source is split on CRLF so that whole subs can be cut out by line.
            List<string> lines = xkd.ScriptSource.Split(new[] { "\r\n" }, System.StringSplitOptions.None).ToList();
            int load = lines.FindIndex(l => l.Contains("Sub ScriptLoad()"));
            // Two lines from the ScriptLoad declaration are removed.
            lines.RemoveRange(load, 2);
            int analog = lines.FindIndex(l => l.Contains("Sub XKAnalogEvent("));
            // Four lines from the XKAnalogEvent declaration are removed.
            lines.RemoveRange(analog, 4);
            xkd.ScriptSource = string.Join("\r\n", lines);
            TestForm.On(f => TestForm.Call(f, "InitializeDeviceScript", xkd));
            Assert.NotNull(xkd.ScriptInterface);
            Assert.Contains("Public Sub ScriptLoad()", File.ReadAllText(xkd.ScriptPath));

            // Clearing the interface lets the null check below show that this second compile made
            // none.
            xkd.ScriptInterface = null;
            // Removing this Implements clause gives an error that adding members does not repair,
            // so the compile fails.
            xkd.ScriptSource = xkd.ScriptSource.Replace("Implements Interfaces.IScript.Initialize\r\n", "\r\n");
            TestForm.On(f => TestForm.Call(f, "InitializeDeviceScript", xkd));
            Assert.Null(xkd.ScriptInterface);
            ListView errors = TestForm.On(f => TestForm.Get<ListView>(TestForm.Get<frmScript>(f, "_oFormScript"), "listErrors"));
            // The ListView is read through On, because a control is read on the thread that owns
            // it.
            Assert.Equal("BC30149", TestForm.On(f => errors.Items[0].SubItems[1].Text));
        }

        [Fact]
        public void ScripletFileRoundTrip()
        {
            string file = Path.Combine(FormMain.STARTDIR, FormMain.MACROS_FOLDER, "Mouse", "Mouse Scroll.xml");
            Scriplet s = ObjectXMLSerializer<Scriplet>.Load(file);
            // The copy goes to the temp folder, so the program's macro file is only read.
            string copy = Path.Combine(Path.GetTempPath(), "Mouse Scroll.xml");
            ObjectXMLSerializer<Scriplet>.Save(s, copy);
            Scriplet back = ObjectXMLSerializer<Scriplet>.Load(copy);
            Assert.Equal(new object[] { "Mouse Scroll", "Mouse Scroll", true, true },
                new object[] { back.macroname, back.display, back.HWMacroAllowed, back.SWMacroAllowed });
            Parameter p = back.sections[0].methods[0].parameters[0];
            Assert.Equal(new object[] { "MW3.sendMouseWheel(notch)", "sendMouseWheel", "notch", "TrackBar", -10, 10, "1" },
                new object[] { back.sections[0].Code, back.sections[0].methods[0].name, p.name, p.GUIControl, p.min, p.max, p.val });
        }
    }
}
