/*
 * Works with the keypads the form found at start, looked up by product ID in FormMain.XKdevices.
 * Interface gives the PIEDevice at a keypad's DevID. Reports go straight into HandlePIEHidData as
 * byte arrays, and the form's unit ID, memory and conversion methods are called through TestForm.
 * Tests that swap the script interface, close an interface or convert a keypad undo this before
 * ending, because the next test uses the same keypads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PIEHid32Net;
using Xunit;

namespace MW3.Tests
{
    /// <summary>
    /// Keypads as the program starts them from the shipped device library and the keypad list
    /// (Keypads.txt: Keypad 6 in software mode with unit ID 0, Keypad 4M in hardware mode).
    /// </summary>
    public class DeviceTests
    {
        static XKDevice Keypad(int pid)
        {
            // Entries whose DevID is below zero are skipped, so only a keypad with an interface
            // index is returned.
            return TestForm.On(f => FormMain.XKdevices.First(d => d.PID == pid && d.DevID >= 0));
        }

        static PIEDevice Interface(XKDevice xkd)
        {
            return TestForm.Get<PIEDevice[]>(typeof(FormMain), "PIEdevices")[xkd.DevID];
        }

        [Fact]
        public void KeypadsOfTheListStartWithTrayEntries()
        {
            // Per the tray texts asserted below, 1089 is Keypad 6 and 1091 is Keypad 4M.
            XKDevice pad = Keypad(1089), hw = Keypad(1091);
            Assert.Equal(6, pad.XKControl.XKbutton.Count);
            Assert.Equal(FormMain.DeviceMode.Hardware, hw.DeviceMode);
            // The hardware-mode keypad reports UID -1.
            Assert.Equal(-1, hw.UID);
            string[] tray = TestForm.On(f => TestForm.Get<ContextMenuStrip>(f, "contextMenuStripSysTray").Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
            Assert.Contains("Keypad 4M | HW Mode", tray);
            Assert.Contains(tray, t => t.StartsWith("Keypad 6 | SW Mode | ID: "));
            Assert.Equal(2, TestForm.On(f => f.DevList.Count(i => i.DeviceID >= 0)));
        }

        [Fact]
        public void DescriptionLoadsKeysLedsAndReportLayouts()
        {
            // Both calls share args, so LoadDeviceElements_2 works on the XKDevice that the first
            // call filled in.
            object[] args = { new XKDevice { PID = 1089, DeviceFolderPath = TestForm.On(f => f.LookupDeviceFolderPath(1089)) }, TestForm.On(f => f.GetDevice(1089)) };
            TestForm.Call(TestForm.Form, "LoadDeviceElements", args);
            TestForm.Call(TestForm.Form, "LoadDeviceElements_2", args);
            XKDevice xkd = (XKDevice)args[0];
            Assert.Equal(FormMain.DeviceMode.Software, xkd.DeviceMode);
            Assert.Equal(new[] { FormMain.EndPoint.SplatInput, FormMain.EndPoint.SplatOutput }, xkd.Endpoints.ToArray());
            Assert.Equal(1, xkd.InputFields.unitIDByte);
            Assert.Equal("0", xkd.InputType.InputReport["GeneralData"][2]);
            Assert.Equal(16, xkd.OutputType.OutputReport["SetLed"][0].Value);
            XKButton key3 = xkd.XKControl.XKbutton[2];
            // The third key reads as CID 1002 on byte 3, bit 2, with scan code 2.
            Assert.Equal(new object[] { "Button3", 1002, 3, 2, 2 }, new object[] { key3.Name, (int)key3.CID, (int)key3.Byte, (int)key3.Bit, (int)key3.ScanCode });
            Assert.Equal(new[] { 3002, 3001 }, xkd.XKControl.XKled.Select(l => (int)l.CID).ToArray());
            Assert.EndsWith("Keypad6.png", xkd.DeviceImgPath);
        }

        [Fact]
        public void KeyReportsOfTheUnitSetTheKeyState()
        {
            XKDevice pad = Keypad(1089);
            XKButton key3 = pad.XKControl.XKbutton.Single(b => b.Name == "Button3");
            // Each report is 34 bytes, with the unit ID in byte 1 and the key bits in byte 3. A
            // keys value of 4 sets bit 2, which is Button3's bit.
            Action<int, byte> report = (uid, keys) => TestForm.Form.HandlePIEHidData(new byte[] { 0, (byte)uid, 0, keys }.Concat(new byte[30]).ToArray(), Interface(pad), 0);
            // A report from another unit ID leaves the key Up.
            report(pad.UID + 1, 4);
            Assert.Equal(ButtonState.Up, key3.BS);
            report(pad.UID, 4);
            Assert.Equal(ButtonState.Down, key3.BS);
            report(pad.UID, 0);
            Assert.Equal(ButtonState.Up, key3.BS);

            // A text message: its length in byte 4, then the text up to the stop value 13. A second
            // one of the same length changes only text bytes.
            HandlersTests.PowerScript script = new HandlersTests.PowerScript();
            Interfaces.IScript own = pad.ScriptInterface;
            // A recording script takes the place of the keypad's own interface until the messages
            // have been read.
            pad.ScriptInterface = script;
            // The XKString entries added here are cleared again before the interface is restored.
            pad.XKControl.XKString.AddRange(new[] { new XKString { Name = "Message Length", Byte = 4 }, new XKString { Name = "Message Stop", Value = 13 } }
                .Concat(new byte[] { 5, 6, 7 }.Select(b => new XKString { Name = "Text", Byte = b, CID = 5000 })));
            Func<string, string> message = text =>
            {
                // Byte 4 holds 3, the length of AB plus the stop character, and the text starts at
                // byte 5.
                TestForm.Form.HandlePIEHidData(new byte[] { 0, (byte)pad.UID, 0, 0, 3 }.Concat(System.Text.Encoding.ASCII.GetBytes(text)).Concat(new byte[30]).ToArray(), Interface(pad), 0);
                // Polls up to 50 times, 100 ms apart, until the script has received the text.
                for (int i = 0; i < 50 && script.Text != text; i++) Thread.Sleep(100);
                return script.Text;
            };
            string[] told = { message("AB\r"), message("CD\r") };
            pad.XKControl.XKString.Clear();
            pad.ScriptInterface = own;
            // A report with no key bits leaves every key Up for the tests that follow.
            report(pad.UID, 0);
            Assert.Equal(new[] { "AB\r", "CD\r" }, told);
        }

        [Fact]
        public void UnitIdIsWrittenToTheKeypadAndReadBack()
        {
            XKDevice pad = Keypad(1089);
            // Given a PID and a report, GetUnitID reads byte 1, here 9.
            Assert.Equal(9, TestForm.Call(TestForm.Form, "GetUnitID", 1089, new byte[] { 0, 9, 0, 0 }));
            object[] args = { pad, TestForm.On(f => f.GetDevice(1089)), 7 };
            // SetUnitID runs on the form's thread. Reading the ID back from the keypad afterwards
            // confirms the write, not just the object.
            TestForm.On(f => TestForm.Call(f, "SetUnitID", args));
            Assert.Equal(7, pad.UID);
            Assert.Equal(7, TestForm.Call(TestForm.Form, "GetUnitID", pad));

            // Another keypad has ID 7 and a script has 8: No takes 8 for the script, Cancel keeps it.
            XKDevice other = new XKDevice { PID = 1089, UID = 7, DevID = pad.DevID };
            string script = System.IO.Path.Combine(FormMain.PATH_MYSCRIPTS, "Script_1089_8.mw3"), told = null;
            System.IO.File.WriteAllText(script, "");
            TestForm.On(f =>
            {
                FormMain.XKdevices.Add(other);
                // The outer ClickLater answers the first box with button2 and only then arms the
                // inner one. The inner one reads the second box's first label and then presses
                // button2.
                ControlLibTests.ClickLater("button2", b => ControlLibTests.ClickLater("button2", box => told = box.Controls.OfType<Label>().First().Text));
                // args still asks for 7, which other now holds, so the duplicate ID path is taken.
                TestForm.Call(f, "SetUnitID", args);
                FormMain.XKdevices.Remove(other);
            });
            System.IO.File.Delete(script);
            Assert.Contains("identical Unit ID: 7", told);
            // The pad ends with 8 both on the object and on the keypad, and ignoreMe is false
            // again.
            Assert.Equal(new object[] { 8, 8, false }, new object[] { pad.UID, TestForm.Call(TestForm.Form, "GetUnitID", pad), TestForm.Get<bool>(TestForm.Form, "ignoreMe") });
        }

        [Fact]
        public void AKeypadThatCannotBeReadHasNoUnitId()
        {
            XKDevice pad = Keypad(1089);
            // With the interface closed, GetUnitID answers -1. The finally block reopens the
            // interface for later tests.
            Interface(pad).CloseInterface();
            try
            {
                Assert.Equal(-1, TestForm.Call(TestForm.Form, "GetUnitID", pad));
            }
            finally
            {
                Interface(pad).SetupInterface();
            }
        }

        [Fact]
        public void HardwareKeypadMemoryHoldsItsMacroTable()
        {
            FormMain f = TestForm.Form;
            // LastConvertedDevice starts as the hardware keypad. ConvertFirmwareDev then replaces
            // it with the software-mode device made from that keypad.
            TestForm.On(form => { form.LastConvertedDevice = Keypad(1091); });
            // The conversion runs on a pool thread and is waited for here, rather than being run
            // through On.
            Task.Run(() => TestForm.Call(f, "ConvertFirmwareDev", 1091)).Wait();
            XKDevice sw = f.LastConvertedDevice;
            Assert.Equal(new object[] { 1092, FormMain.DeviceMode.Software }, new object[] { sw.PID, sw.DeviceMode });
            // A 0x80-byte page of 0xFF has seven bytes copied over its start, and UpdateMemoryPage
            // stores it as page 0 for the software device.
            byte[] page = Enumerable.Repeat((byte)0xFF, 0x80).ToArray();
            new byte[] { 0x03, 0xE9, 1, 0, 2, 0x04, 0x05 }.CopyTo(page, 0);
            TestForm.Call(f, "UpdateMemoryPage", sw.PID, sw.UID, sw.DevID, 0, page);
            TestForm.Call(f, "GetMemoryLegacy", sw.PID, sw.UID, sw.DevID, STATUS_BAR.DONT_USE);
            // The status bar's progress takes a range wider than its last one, as a larger memory gives.
            Assert.Equal(150, TestForm.On(form => { TestForm.Call(form, "SetProgressBar", 0, 200, 150, false); return TestForm.Get<ToolStripProgressBar>(form, "toolStripProgressBar1").Value; }));
            TestForm.Call(f, "PDFilter", sw);
            var table = TestForm.Get<SortedDictionary<int, SortedDictionary<string, SortedDictionary<ControlLib.KeyState, string>>>>(f, "HWMACROS_Dev");
            // The macro for key 1001 on Layer_1 under Press is the page's last two written bytes,
            // in hex, each followed by a space.
            Assert.Equal("04 05 ", table[1001]["Layer_1"][ControlLib.KeyState.Press]);
            // Sent back as the device list's "Device back to Hardware Mode?" does: its return is no new conversion.
            Assert.Same(sw, f.NewConvertedDevice);
            // With NewConvertedDevice still set, this call sends the device back.
            // NewConvertedDevice is then cleared, and the loop polls for a live PID 1091 keypad.
            TestForm.Call(f, "FConvertHW_scr_getactivelayer");
            f.NewConvertedDevice = null;
            for (int i = 0; i < 50 && !TestForm.On(form => FormMain.XKdevices.Any(d => d.PID == 1091 && d.DevID >= 0)); i++) Thread.Sleep(100);
            Assert.Equal(FormMain.DeviceMode.Hardware, Keypad(1091).DeviceMode);
            Assert.Null(f.NewConvertedDevice);
        }

        [Fact]
        public void AHardwareKeypadPickedFromTheTrayClosesTheScriptWindowOnItsOwnThread()
        {
            FormMain f = TestForm.Form;
            Form script = TestForm.Get<Form>(f, "_oFormScript");
            // HWMACROS_Dev is cleared so the poll below can tell when the read fills it again.
            typeof(FormMain).GetField("HWMACROS_Dev", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f, null);
            // As the framework does under a debugger: a window touched from another thread throws.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                TestForm.On(form =>
                {
                    script.Show();
                    ToolStripItem item = TestForm.Get<ContextMenuStrip>(form, "contextMenuStripSysTray").Items.Cast<ToolStripItem>().First(i => i.Text == "Keypad 4M | HW Mode");
                    // BeginInvoke lets On return before SelectDevice_taskbar opens its message
                    // box.
                    form.BeginInvoke(new Action(() => TestForm.Call(form, "SelectDevice_taskbar", item, EventArgs.Empty)));
                });
                // OK to "Device in Hardware Mode!", then the read on the worker thread.
                System.Windows.Forms.Button ok = null;
                // Polls for about five seconds for the box titled Device in Hardware Mode! and
                // takes its OK button.
                for (int i = 0; i < 50 && (ok = TestForm.On(form => Application.OpenForms.Cast<Form>().Where(w => w.Text == "Device in Hardware Mode!")
                    .SelectMany(w => w.Controls.OfType<System.Windows.Forms.Button>()).FirstOrDefault(b => b.Text == "OK"))) == null; i++) Thread.Sleep(100);
                TestForm.On(form => ok.PerformClick());
                // Then waits up to about ten seconds for the read to fill HWMACROS_Dev.
                for (int i = 0; i < 100 && TestForm.On(form => TestForm.Get<object>(form, "HWMACROS_Dev")) == null; i++) Thread.Sleep(100);
            }
            finally
            {
                // The check is switched off again in finally so later tests run without it.
                Control.CheckForIllegalCrossThreadCalls = false;
            }
            Assert.Equal(1092, f.LastConvertedDevice.PID);
            // The script window was shown before the tray pick and is now hidden, and no
            // cross-thread exception was raised along the way.
            Assert.False(TestForm.On(form => script.Visible));
            // The converted keypad is sent back to hardware mode the same way as in the memory
            // test, and the loop waits for PID 1091 to return.
            f.NewConvertedDevice = f.LastConvertedDevice;
            TestForm.Call(f, "FConvertHW_scr_getactivelayer");
            f.NewConvertedDevice = null;
            for (int i = 0; i < 50 && !TestForm.On(form => FormMain.XKdevices.Any(d => d.PID == 1091 && d.DevID >= 0)); i++) Thread.Sleep(100);
        }
    }
}
