/*
 * Drives the main form and its wizards from the test thread through TestForm. On runs a delegate
 * for the form and returns its result, while Call and Get reach members by name. Actions that open
 * a window are queued with BeginInvoke so that On returns. WaitFor then polls until the window or
 * state appears, and the pages are stepped through with PerformClick. Tests that add keypads or
 * set the active device IDs undo this at their end. The template test writes the library files
 * back in finally.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MW3.Tests
{
    using Button = System.Windows.Forms.Button;

    public class ClassesTests
    {
        /// <summary>
        /// Waits on the test thread until the form's thread finds what it looks for.
        /// </summary>
        static T WaitFor<T>(Func<FormMain, T> find) where T : class
        {
            // Polls up to 100 times, 100 ms apart, which is about ten seconds, then throws
            // TimeoutException. Only the test thread sleeps, so the form's thread stays free to
            // run what is being waited for.
            for (int i = 0; i < 100; i++)
            {
                T found = TestForm.On(find);
                if (found != null) return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// A shell link whose LinkInfo records target as its local base path.
        /// </summary>
        static byte[] Lnk(string target, int flags)
        {
            // The path ends with two zero bytes. The last offset written below points at the
            // second of them.
            byte[] path = Encoding.ASCII.GetBytes(target + "\0\0");
            var info = new MemoryStream();
            var w = new BinaryWriter(info);
            // LinkInfo: size, header size, flags (local path), volume ID, base path, network, suffix.
            w.Write(0x1C + 0x11 + path.Length); w.Write(0x1C); w.Write(1); w.Write(0x1C); w.Write(0x1C + 0x11); w.Write(0); w.Write(0x1C + 0x11 + path.Length - 1);
            w.Write(new byte[] { 0x11, 0, 0, 0, 3, 0, 0, 0, 0, 0, 0, 0, 0x10, 0, 0, 0, 0 });
            w.Write(path);
            // The header is 0x4C zero bytes except its first byte and the int at 0x14. That int
            // keeps the caller's flags and always adds 0x2. The LinkInfo bytes follow the header
            // directly.
            byte[] header = new byte[0x4C];
            header[0] = 0x4C;
            BitConverter.GetBytes(flags | 0x2).CopyTo(header, 0x14);
            return header.Concat(info.ToArray()).ToArray();
        }

        [Fact]
        public void ADroppedShortcutGivesItsTargetAndAnyOtherFileItself()
        {
            // The folder is reused between runs; WriteAllBytes and WriteAllText overwrite the
            // files in it.
            string dir = Path.Combine(Path.GetTempPath(), "mw3lnk");
            Directory.CreateDirectory(dir);
            // The two links differ only in target and header flags, 0x80 and 0x1000. The expected
            // targets below must come back under both values.
            File.WriteAllBytes(Path.Combine(dir, "app.lnk"), Lnk(@"C:\Tools\app.exe", 0x80));
            File.WriteAllBytes(Path.Combine(dir, "setup.lnk"), Lnk(@"C:\Program Files\Setup\setup.exe", 0x1000));
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");

            // Each file gets its own TextBox and a DataObject that holds its path under FileNameW.
            // Whatever textBox_DragDrop leaves in the box's Text is the result.
            string[] dropped = TestForm.On(f => new[] { "app.lnk", "setup.lnk", "notes.txt" }.Select(name =>
            {
                var box = new TextBox();
                var data = new DataObject();
                data.SetData("FileNameW", new[] { Path.Combine(dir, name) });
                f.textBox_DragDrop(box, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                return box.Text;
            }).ToArray());

            // Each link gives the target recorded in its LinkInfo, while the text file gives its
            // own full path unchanged.
            Assert.Equal(new[] { @"C:\Tools\app.exe", @"C:\Program Files\Setup\setup.exe", Path.Combine(dir, "notes.txt") }, dropped);
        }

        /// <summary>
        /// The old script in a source folder named after Keypad 6 (vendor 0x5F3, product 0x441).
        /// </summary>
        static string OldScript()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mw3import", "Vid05F3Pid0441");
            Directory.CreateDirectory(dir);
            string mws = Path.Combine(dir, "Script_3.mws");
            // With overwrite set to true, Script_3.mws is refreshed from Old.mws, three folders
            // above the test binaries, on every run.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "Old.mws"), mws, true);
            return mws;
        }

        [Fact]
        public void ImportConvertsAnOldScriptIntoTheOfflineScriptOfItsKeypad()
        {
            string mws = OldScript();
            // Text and Shortcut templates of two sections: the text and the path are quoted once in each.
            string lib = Path.Combine(FormMain.STARTDIR, "Macros", "Keyboard");
            // Each template's original text is kept under its full path so the finally block can
            // write it back.
            var templates = new[] { "Text.xml", "Shortcut.xml" }.ToDictionary(n => Path.Combine(lib, n), n => File.ReadAllText(Path.Combine(lib, n)));
            foreach (var t in templates)
                File.WriteAllText(t.Key, System.Text.RegularExpressions.Regex.Replace(t.Value, "(?s)(<Section .*</Section>)", "$1$1"));
            string report, script;
            try
            {
                // No keypad is shown, so no offline script of another test is to be closed first.
                TestForm.On(f => { f.IM.actDevPID = -1; f.IM.actDevUID = -1; f.IM.actDevID = -1; });
                // BeginInvoke queues the menu click so that On returns while the wizard runs on
                // the form's thread; WaitFor then finds the wizard among the open forms.
                TestForm.On(f => f.BeginInvoke(new Action(() => TestForm.Call(f, "ImporttoolStripMenuItem_Click", null, EventArgs.Empty))));
                Form wizard = WaitFor(f => Application.OpenForms.OfType<ScriptConverter>().FirstOrDefault());
                // The lambda looks up the wizard control's Next button by name each time it is
                // called.
                Func<Button> next = () => (Button)TestForm.Get<Control>(wizard, "wizardCoverter").Controls["buttonNext"];
                TestForm.On(f =>
                {
                    // The first Next leaves the opening page. The file is then chosen by setting
                    // FileName and calling openFileDialogScript_FileOk directly, without showing
                    // the dialog.
                    next().PerformClick();
                    TestForm.Get<OpenFileDialog>(wizard, "openFileDialogScript").FileName = mws;
                    TestForm.Call(wizard, "openFileDialogScript_FileOk", null, new CancelEventArgs());
                    // The confirm page takes the destination from the source folder: Keypad 6.
                    next().PerformClick();
                });
                // WaitFor only accepts reference results, so an enabled Next button is mapped to
                // an empty string and a disabled one to null.
                WaitFor(f => next().Enabled ? "" : null);
                // This Next shows the report page, and its text box is read in the same call,
                // before the page is left.
                report = TestForm.On(f => { next().PerformClick(); return TestForm.Get<TextBox>(wizard, "textBoxReport").Text; });
                // Two more Next clicks take the wizard to its end.
                TestForm.On(f => { next().PerformClick(); next().PerformClick(); });
                // The offline keypad for PID 1089 may appear in the device list after these clicks
                // return, so it is polled for as well.
                XKDevice offline = WaitFor(f => FormMain.GetXKDevice(1089, -1, false));
                script = offline.ScriptSource;
                // Removing the offline device, deleting its script file and clearing the active
                // IDs leaves the form as the other tests expect it.
                TestForm.On(f => { FormMain.XKdevices.Remove(offline); File.Delete(offline.ScriptPath); f.IM.actDevPID = -1; f.IM.actDevUID = -1; f.IM.actDevID = -1; });
            }
            finally
            {
                // The templates sit in the shared library folder, so they are restored even when
                // the wizard times out or an assert fails.
                foreach (var t in templates)
                    File.WriteAllText(t.Key, t.Value);
            }

            Assert.Contains("MW3.sendUnicodeString(\"hello\")", script);
            Assert.Contains("MW3.sendScanCode(\"29:1,46:1,46:0,29:0\")", script);
            // Each text and each path appears quoted exactly once, even though both doubled
            // templates hold two sections.
            Assert.DoesNotContain("\"\"hello", script);
            Assert.Contains("MW3.runShortcut(\"C:\\Windows\\notepad.exe\", \"\")", script);
            Assert.DoesNotContain("\"\"C:", script);
            Assert.Contains("MW3.sendScanCode(\"162:1,162:0\")", script);
            Assert.Contains("MW3.sendScanCode(\"29:1,201:1,201:0,29:0\")", script);
            Assert.Contains("MW3.sendScanCode(\"29:1,2:1,2:0,29:0\")", script);
            Assert.DoesNotContain("If AppName", script);
            // The search starts 20 characters before the first -m1m- so that the Case label on the
            // same line is included.
            Assert.Contains("Case 1002 '", script.Substring(script.IndexOf("-m1m-") - 20));
            Assert.Contains("Button ID: 1000\tMacro : Beep", report);

            // A model with a reflector mode but no software mode PID is written with its default mode's PID.
            Device model = new Device { Type = 0, ReflectorModePID = 1090 };
            model.modes.Add(new Mode { PID = 1089, Default = true });
            // The embedded template is read as UTF-16, passing Encoding.Unicode.
            using (var template = new StreamReader(typeof(FormMain).Assembly.GetManifestResourceStream("MW3.ScripTemplate.mw3"), Encoding.Unicode))
                Assert.Contains("{1089, -1, 3}", (string)TestForm.On(f => TestForm.Call(f, "FillScripTemplate", template, model, 3, true)));
        }

        [Fact]
        public void AnOldKeyIdGivesByteOffsetAndBitOfTheDestinationKey()
        {
            int[] cids = TestForm.On(f =>
            {
                // The converter is built on the form's thread. PID_d is set through reflection to
                // 1089, the Keypad 6 product ID used by OldScript, before GetCID is called with
                // each old key ID.
                var converter = new ScriptConverter(f);
                typeof(ScriptConverter).GetField("PID_d", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(converter, 1089);
                return new[] { "0", "5", "16" }.Select(id => (int)TestForm.Call(converter, "GetCID", id)).ToArray();
            });
            // Keypad 6 has its keys on byte 3, bits 0 to 5; "16" is byte 4, where it has none.
            Assert.Equal(new[] { 1000, 1005, -1 }, cids);
        }

        [Fact]
        public void TheLargeKeyWizardMakesTheHeldKeysOneKeyWithTheLowestAsMaster()
        {
            // A multi-key keypad whose first two keys are held down, with a script from the template.
            XKDevice pad = TestForm.On(f =>
            {
                // Pad 3 has three keys with CIDs 1000 to 1002. Only the first two are Down, and
                // they are the keys that get grouped.
                var d = new XKDevice { PID = 77, UID = 1, DevID = 9, DeviceName = "Pad 3" };
                for (int i = 0; i < 3; i++)
                    d.XKControl.XKbutton.Add(new XKButton { Name = "Button" + (i + 1), CID = (ushort)(1000 + i), BS = i < 2 ? ButtonState.Down : ButtonState.Up });
                using (var template = new StreamReader(typeof(FormMain).Assembly.GetManifestResourceStream("MW3.ScripTemplate.mw3"), Encoding.Unicode))
                    d.ScriptSource = (string)TestForm.Call(f, "FillScripTemplate", template, d, false);
                FormMain.XKdevices.Add(d);
                // The active device IDs are set to this pad before the wizard's menu item is
                // invoked.
                f.IM.actDevPID = 77; f.IM.actDevUID = 1; f.IM.actDevID = 9;
                f.BeginInvoke(new Action(() => TestForm.Call(f, "LargeKeyWizardToolStripMenuItem_Click", null, EventArgs.Empty)));
                return d;
            });
            Form wizard = WaitFor(f => Application.OpenForms.OfType<largeKeyWizard>().FirstOrDefault());
            Func<Button> next = () => (Button)TestForm.Get<Control>(wizard, "wizardLargeKey").Controls["buttonNext"];
            // rbAdd is checked between the two Next clicks.
            TestForm.On(f => { next().PerformClick(); TestForm.Get<RadioButton>(wizard, "rbAdd").Checked = true; next().PerformClick(); });
            WaitFor(f => TestForm.Get<Control>(wizard, "buttonSet").Visible ? "" : null);
            // largeKeySetMode is read in the same call as the click, while the wizard is still
            // open. After the wizard closes it is expected to be false again.
            bool setMode = TestForm.On(f => { TestForm.Get<Button>(wizard, "buttonSet").PerformClick(); return FormMain.largeKeySetMode; });
            TestForm.On(f => { next().PerformClick(); next().PerformClick(); });
            // This WaitFor is inverted: it returns once no largeKeyWizard is open, so it waits for
            // the wizard to close.
            WaitFor(f => Application.OpenForms.OfType<largeKeyWizard>().Any() ? null : "");

            Assert.True(setMode);
            Assert.False(FormMain.largeKeySetMode);
            // The lowest held CID, 1000, is tagged -m1m- and the other held key, 1001, is tagged
            // -m1-. The Up key gets no tag.
            Assert.Contains("Case 1000 'Button1 -m1m-", pad.ScriptSource);
            Assert.Contains("Case 1001 'Button2 -m1-", pad.ScriptSource);
            Assert.DoesNotContain("Button3 -m", pad.ScriptSource);
            // A slave grouped again leaves its old group.
            TestForm.On(f => f.AddMultiKey(pad, new[] { 1001, 1002 }, 1002));
            // After 1001 is grouped with 1002 as master, its tag changes to -m2- and its line ends
            // right after the tag.
            Assert.Contains("Case 1001 'Button2 -m2-\r\n", pad.ScriptSource);
            TestForm.On(f => { FormMain.XKdevices.Remove(pad); f.IM.actDevPID = -1; f.IM.actDevUID = -1; f.IM.actDevID = -1; });
        }

        [Fact]
        public void PrintPreviewRendersTheMacroListOverSeveralPages()
        {
            int pages = 0;
            TestForm.On(f =>
            {
                // The grid and its table are made first. The 80 rows added next are more than fit
                // on one page.
                TestForm.Call(f, "AddDataGridViewToListView");
                var table = (DataTable)TestForm.Get<DataGridView>(f, "dgw").DataSource;
                for (int i = 0; i < 80; i++)
                    table.Rows.Add("Button" + i, "<Default>", "<Global>", "Press", "Text[\"line " + i + "\"]");
                // The grid binds its table once it is made, as when the list view is shown.
                IntPtr shown = TestForm.Get<DataGridView>(f, "dgw").Handle;
                // Counting PrintPage calls gives the number of pages the preview rendered.
                TestForm.Get<PrintDocument>(f, "MyPrintDocument").PrintPage += (s, e) => pages++;
                f.BeginInvoke(new Action(() => TestForm.Call(f, "pPreviewtoolStripMenuItem_Click", null, EventArgs.Empty)));
            });
            // Waits until at least one page has been printed and the preview dialog is among the
            // open forms.
            Form preview = WaitFor(f => pages > 0 ? Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault() : null);
            TestForm.On(f => preview.Close());

            // A range of 2 to 10 pages still fails on a one-page list or on endless paging.
            Assert.InRange(pages, 2, 10);
        }

        [Fact]
        public void ErrorLogIsMadeInItsOwnFolderOnFirstFault()
        {
            string saved = ErrorLog.LogFilePath;
            // The random subfolder does not exist yet, so the first ErrorRoutine call has to
            // create it.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "ErrorLog.txt");
            ErrorLog.LogFilePath = path;
            try
            {
                // The exception is thrown and caught so that it carries a stack trace.
                throw new InvalidOperationException("first fault");
            }
            catch (Exception ex)
            {
                Assert.True(ErrorLog.ErrorRoutine("1", ex, true));
                // An exception never thrown has no stack trace: its block fails, and the file is released.
                Assert.False(ErrorLog.ErrorRoutine("1", new InvalidOperationException("not thrown"), true));
                Assert.True(ErrorLog.ErrorRoutine("1", ex, true));
            }
            finally
            {
                // The shared log path is put back whatever the asserts above did.
                ErrorLog.LogFilePath = saved;
            }
            // The text is read after the catch block, once all three calls have finished with the
            // file.
            Assert.Contains("first fault", File.ReadAllText(path));
        }

        [Fact]
        public void EachTyperKeepsTheCodeItWasMadeWith()
        {
            // The second Typer gets the same first argument but another code; the first must still
            // hold its own _code afterwards.
            var first = new Typer(new[] { 1089, 0, 1 }, 1000, null, "first");
            new Typer(new[] { 1089, 0, 1 }, 1001, null, "second");
            Assert.Equal("first", TestForm.Get<object>(first, "_code"));
        }
    }
}
