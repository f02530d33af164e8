/*
 * Drives FormMain's menu, dialog and system event handlers on the shared test form, calling
 * private handlers by name and checking files, settings, labels and a test script for their
 * effects. Tests that change shared state (the static device list, the active device numbers, a
 * window's visibility) put it back before they return, so later tests find the form as it was.
 * ClickLater answers modal dialogs that a handler opens by clicking their buttons from a timer.
 * The exit test runs a form of its own in a separate application domain, because exiting ends the
 * program.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ControlLib;
using MW3.XML;
using Xunit;
using static MW3.Tests.TestForm;

namespace MW3.Tests
{
    public class HandlersTests
    {
        [Fact]
        public void SaveWritesTheShownDevicesScriptWithBackups()
        {
            // Script, backup and copy names all come from the same base name, Script_999_7, so the
            // test can find each one.
            string path = Path.Combine(Path.GetTempPath(), "Script_999_7.mw3");
            string backup = Path.Combine(Path.GetTempPath(), "Script_999_7_backup.mw3"), copy = Path.Combine(FormMain.PATH_BACKUP, "Script_999_7.mw3");
            // Files left by an earlier run are deleted first, so the existence checks can only
            // pass if this save wrote them.
            foreach (string file in new[] { path, backup, copy }) File.Delete(file);
            XKDevice xkd = new XKDevice { PID = 999, UID = 7, DevID = -1, ScriptPath = path, ScriptSource = "' saved script" };
            On(f =>
            {
                // The three active device numbers are kept here and restored after the save, since
                // the save works on whichever device they point at.
                int[] shown = { f.IM.actDevPID, f.IM.actDevUID, f.IM.actDevID };
                // XKdevices is static and shared by every test, so the device is removed again at
                // once.
                FormMain.XKdevices.Add(xkd);
                f.IM.actDevPID = 999; f.IM.actDevUID = 7; f.IM.actDevID = -1;
                Call(f, "SaveToolStripMenuItem_Click", null, EventArgs.Empty);
                f.IM.actDevPID = shown[0]; f.IM.actDevUID = shown[1]; f.IM.actDevID = shown[2];
                FormMain.XKdevices.Remove(xkd);
            });
            // The script is read back as UTF-16 (Encoding.Unicode), the encoding the save is
            // expected to write.
            Assert.Equal("' saved script", File.ReadAllText(path, Encoding.Unicode));
            // One save leaves a _backup file beside the script and a copy of the script in
            // PATH_BACKUP.
            Assert.True(File.Exists(backup) && File.Exists(copy));
        }

        /// <summary>
        /// Clicks the buttons with these texts in turn, each on the modal window shown then.
        /// </summary>
        static void ClickLater(params string[] texts)
        {
            // Index of the button text to click next; it moves on only once a matching button has
            // been found.
            int next = 0;
            Func<Control, IEnumerable<Control>> all = null;
            // The lambda calls itself to walk every nested control, so it must be declared (as
            // null) before it is assigned.
            all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Only visible modal forms are searched, so a button with the same text on the
                // main window is never clicked.
                var b = Application.OpenForms.Cast<Form>().Where(w => w.Visible && w.Modal).SelectMany(all).OfType<System.Windows.Forms.Button>().FirstOrDefault(x => x.Text == texts[next]);
                // The dialog may not be open yet; the timer then simply tries again 100 ms later.
                if (b == null) return;
                // The index moves on, and after the last text the timer is disposed, before
                // PerformClick, because a click that opens another modal dialog does not return
                // until that dialog closes, and the timer keeps ticking inside that dialog's
                // message loop.
                if (++next == texts.Length) timer.Dispose();
                b.PerformClick();
            };
            timer.Start();
        }

        [Fact]
        public void AnOfflineScriptIsKeptUntilItIsAssignedSavedOrDiscarded()
        {
            string path = Path.Combine(FormMain.PATH_MYSCRIPTS, "Offline_1089_5.mw3");
            // ClickLater is started before RemoveOfflineDevices because that call shows the dialog
            // and blocks; its result says whether the offline device was let go.
            Func<string[], bool> close = buttons => On(f => { ClickLater(buttons); return (bool)Call(f, "RemoveOfflineDevices", (object)null); });
            int[] shown = On(f => new[] { f.IM.actDevPID, f.IM.actDevUID, f.IM.actDevID });
            // PID 1089 and UID 5 give the file name Offline_1089_5.mw3 checked below.
            On(f => Call(f, "InitializeDevice_Offline", 1089, 5, "' offline script"));
            // Assign with no keypad picked in the list, and Save As left in its dialog.
            Assert.False(close(new[] { "Assign" }));
            // Save As opens a file dialog whose Cancel leaves the device in place, so the script
            // file is still on disk.
            Assert.False(close(new[] { "Save As", "Cancel" }));
            Assert.True(File.Exists(path));
            // Discard is the only answer here that removes the device, and it deletes the script
            // file with it.
            Assert.True(close(new[] { "Discard" }));
            Assert.False(File.Exists(path));
            On(f => { f.IM.actDevPID = shown[0]; f.IM.actDevUID = shown[1]; f.IM.actDevID = shown[2]; });
        }

        [Fact]
        public void EditMenuWorksOnTheActiveMacroBoxAndNothingWithoutOne()
        {
            string text = On(f =>
            {
                RichTextBox box = Get<RichTextBox>(f, "textBox_press");
                // The Edit menu handlers act on the private activeTextBox field, so it is set by
                // reflection to the Press box.
                typeof(FormMain).GetField("activeTextBox", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(f, box);
                box.Text = "abc";
                Call(f, "selectAllToolStripMenuItem_Click", null, EventArgs.Empty);
                Call(f, "cutToolStripMenuItem_Click", null, EventArgs.Empty);
                // Select all and then cut leave the box empty, so cut holds "".
                string cut = box.Text;
                Call(f, "pasteToolStripMenuItem_Click", null, EventArgs.Empty);
                // Two pastes of the cut text "abc" give "abcabc".
                Call(f, "pasteToolStripMenuItem_Click", null, EventArgs.Empty);
                string result = cut + "|" + box.Text;
                box.Text = "";
                // With no active box, the paste below must do nothing and throw nothing, since the
                // test still has to return.
                typeof(FormMain).GetField("activeTextBox", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(f, null);
                Call(f, "pasteToolStripMenuItem_Click", null, EventArgs.Empty);
                return result;
            });
            // Trailing whitespace is ignored; "|abcabc" is the empty box after the cut, then the
            // box after two pastes.
            Assert.Equal("|abcabc", text.TrimEnd());
        }

        [Fact]
        public void FontChangeIsSavedAndRestylesTheMacroBoxes()
        {
            string settings = Path.Combine(FormMain.LOCALAPPDATADIR, FormMain.APPSETTINGS_PATH);
            string boxFont = On(f =>
            {
                // The dialog's font is set directly and its Apply handler called, as if the user
                // had picked the font and pressed Apply.
                Get<FontDialog>(f, "fontDialog1").Font = new Font("DejaVu Sans", 10F);
                Call(f, "fontDialog1_Apply", null, EventArgs.Empty);
                // The Release box is read, not the Press box, to show that the change reaches the
                // other macro box too.
                return Get<RichTextBox>(f, "textBox_release").Font.Name;
            });
            Assert.Equal("DejaVu Sans", boxFont);
            // The font is read back from the settings file under LOCALAPPDATADIR, so the change
            // was saved as well as shown.
            Assert.Equal("DejaVu Sans", ObjectXMLSerializer<AppSettings>.Load(settings).Font);
            // The default font entry sets the font back to Arial and saves that too.
            On(f => Call(f, "defaultFontToolStripMenuItem_Click", null, EventArgs.Empty));
            Assert.Equal("Arial", ObjectXMLSerializer<AppSettings>.Load(settings).Font);
        }

        [Fact]
        public void GuiModeSwitchesBetweenSoftwareAndHardware()
        {
            string label = On(f =>
            {
                // Hardware mode sets both the label and the static ImageMap.guimode, which is
                // checked outside the form call.
                Call(f, "hardwareModeToolStripMenuItem_Click", null, EventArgs.Empty);
                return Get<Label>(f, "labelGUIMode").Text;
            });
            Assert.Equal("HW", label);
            Assert.Equal(GUIMode.Hardware, ImageMap.guimode);
            label = On(f =>
            {
                // Double-clicking the label, in hardware mode, switches back to software mode.
                Call(f, "labelGUIMode_DoubleClick", null, EventArgs.Empty);
                return Get<Label>(f, "labelGUIMode").Text;
            });
            Assert.Equal("SW", label);
            Assert.Equal(GUIMode.Software, ImageMap.guimode);
        }

        [Fact]
        public void ViewMenuShowsTheChosenViewAndTicksIt()
        {
            Assert.True(On(f =>
            {
                // The List view must select its tab page, tick its own entry and untick Layout;
                // Layout is then chosen again so the form is left in its layout view.
                Call(f, "listToolStripMenuItem_Click", null, EventArgs.Empty);
                bool list = Get<TabControl>(f, "tabControlViews").SelectedTab == Get<TabPage>(f, "tabPageListView")
                    && Get<ToolStripMenuItem>(f, "listToolStripMenuItem").Checked && !Get<ToolStripMenuItem>(f, "layoutToolStripMenuItem").Checked;
                Call(f, "layoutToolStripMenuItem_Click", null, EventArgs.Empty);
                return list && Get<ToolStripMenuItem>(f, "layoutToolStripMenuItem").Checked;
            }));
        }

        [Fact]
        public void PowerChangesAreToldToTheDeviceScripts()
        {
            // PowerScript only records the power state it is given, so the test can read what the
            // handler passed on.
            PowerScript script = new PowerScript();
            XKDevice xkd = new XKDevice { PID = 998, UID = 7, DevID = -1, ScriptInterface = script };
            On(f =>
            {
                FormMain.XKdevices.Add(xkd);
                // The handler is called directly with a Resume event; the test device is removed
                // again straight after.
                Call(f, "PowerModeChanged", null, new Microsoft.Win32.PowerModeChangedEventArgs(Microsoft.Win32.PowerModes.Resume));
                FormMain.XKdevices.Remove(xkd);
            });
            // The script receives the PowerModes value cast to a byte.
            Assert.Equal((byte)Microsoft.Win32.PowerModes.Resume, script.State);
        }

        /// <summary>
        /// A script that does nothing but keep the last power state and the last string event text
        /// it was given.
        /// </summary>
        public class PowerScript : Interfaces.IScript
        {
            public byte State;
            public string Text;
            public void SysPowerChange(byte PowerState) { State = PowerState; }
            public void Initialize(Interfaces.MW3 host) { }
            public void Initializing() { }
            public void ScriptLoad() { }
            public bool ScriptUnload() { return true; }
            public void XKEvent(int CID, bool State, int Repeat, long TimeStamp, int MessageData) { }
            public void XKAnalogEvent(int CID, int[] Value, int Repeat, long TimeStamp, int data) { }
            public void XKStringEvent(int CID, string s, int Repeat, long TimeStamp, int data) { Text = s; }
            public void ActiveAppChange(string ActiveAppTitle, string ActiveAppName) { }
            public void DeviceChange(int[] DevInfo, bool plugged) { }
        }

        [Fact]
        public void UpdateCheckComparesWithThePublishedVersion()
        {
            string published = Path.GetTempFileName();
            File.WriteAllText(published, "9.0.0.0\n");
            Assert.Contains("newer version", (string)On(f => Call(f, "CheckForUpdate", published)));
            File.WriteAllText(published, FormMain.APPVERSION);
            Assert.Contains("up to date", (string)On(f => Call(f, "CheckForUpdate", "file://" + published)));
            // The relative path Update/version.txt is also expected to answer up to date.
            Assert.Contains("up to date", (string)On(f => Call(f, "CheckForUpdate", "Update/version.txt")));
        }

        [Fact]
        public void ShownWindowIsOpaque()
        {
            Assert.True(On(f =>
            {
                // The window's visibility is noted so that a window hidden before the test is
                // hidden again after it.
                bool hidden = !f.Visible;
                Call(f, "FormUnhide");
                bool shown = f.Visible && f.Opacity == 1;
                if (hidden) f.Hide();
                return shown;
            }));
        }

        /// <summary>
        /// Exit ends the program, so it runs on a FormMain of its own in an application domain of
        /// its own.
        /// </summary>
        [Fact]
        public void ExitWithNullArgumentsEndsTheProgram()
        {
            // The new domain takes the current setup, so it can load the test and program
            // assemblies.
            AppDomain domain = AppDomain.CreateDomain("exit", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // ExitRun derives from MarshalByRefObject, so this returns a proxy and Run
                // executes inside the new domain.
                ExitRun run = (ExitRun)domain.CreateInstanceAndUnwrap(typeof(ExitRun).Assembly.FullName, typeof(ExitRun).FullName);
                Assert.True(run.Run());
            }
            finally
            {
                // The domain is unloaded in finally, so a failed Run still leaves nothing running
                // in it.
                AppDomain.Unload(domain);
            }
        }

        public class ExitRun : MarshalByRefObject
        {
            /// <summary>
            /// True when the program's message loop ended and its tray icon went.
            /// </summary>
            public bool Run()
            {
                FormMain form = null;
                // The form gets its own UI thread with its own message loop, separate from the
                // shared test form.
                Thread ui = new Thread(() =>
                {
                    form = new FormMain(new string[0]);
                    // Exit comes once the start's own windows (device selection) have closed.
                    System.Windows.Forms.Timer exit = new System.Windows.Forms.Timer { Interval = 2000 };
                    // The closing handler is called with null sender and arguments after 2
                    // seconds, once the start-up windows are expected to have closed.
                    exit.Tick += (s, e) => { exit.Stop(); Call(form, "FormMain_FormClosing", null, null); };
                    exit.Start();
                    Application.Run(form);
                });
                // Windows Forms needs an STA thread for its message loop.
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                // Join waits up to 60 seconds; Run is true only if the loop ended in that time and
                // the tray icon is no longer visible.
                return ui.Join(60000) && !Get<NotifyIcon>(form, "sysTrayIcon").Visible;
            }
        }
    }
}
