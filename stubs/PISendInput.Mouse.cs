// Stands in for the operating system's mouse output (SendInput) of PISendInput: each button press
// or release and each wheel turn that a script sends is written as one line, e.g. "mouse down
// Left" or "wheel 3", to standard output and to the same log as the keystrokes (KeystrokeLog).
using System;
using System.Configuration;
using System.IO;

namespace PIETools.UI.Input
{
    public static partial class PISendInput
    {
        /// <summary>
        /// Presses or releases a mouse button: Left, Right, Middle, XButton1, XButton2.
        /// </summary>
        public static void SendMouseButton(string button, bool down)
        {
            WriteMouse(string.Format("mouse {0} {1}", down ? "down" : "up", button));
        }

        /// <summary>
        /// Turns the wheel by notches; positive is away from the user.
        /// </summary>
        public static void SendMouseWheel(int notches)
        {
            WriteMouse("wheel " + notches);
        }

        private static void WriteMouse(string line)
        {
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
