// Stands in for the operating system's keystroke output (SendInput) of PISendInput: each key down
// or up that the program sends is written as one line, e.g. "down 0x1E A", to standard output
// and appended to the log file named by the KeystrokeLog appSetting (default Keystrokes.log in
// the program's folder), and it changes the key state that the User32 stand-in keeps.
using System;
using System.Configuration;
using System.IO;
using MW3;

namespace PIETools.UI.Input
{
    public static partial class PISendInput
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// Sends one key down or up by its scan code (extended keys + 0x80, as in the
        /// "scan:state" lists).
        /// </summary>
        public static void SendScanCode(int scanCode, bool down)
        {
            PIKeyVirtualCodes key = ScanCodeToVK(scanCode);
            if (key != 0) User32.SetKeyState(key, down);
            string line = string.Format("{0} 0x{1:X2} {2}", down ? "down" : "up", scanCode, key);
            string log = ConfigurationManager.AppSettings["KeystrokeLog"];
            log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(log) ? "Keystrokes.log" : log);
            lock (logLock)
            {
                Console.WriteLine(line);
                File.AppendAllText(log, line + Environment.NewLine);
            }
        }
    }
}
