using System;
using System.Diagnostics;
using System.Threading;
using PIETools.UI.Input;

namespace MW3
{
    /// <summary>
    /// The host side of the scripts: what a compiled device script calls through its MW3 field.
    /// </summary>
    public partial class FormMain
    {
        /// <summary>
        /// Sends each "scan:state" pair in turn, e.g. "30:1,30:0" types an a.
        /// </summary>
        public void sendScanCode(string scanCodes)
        {
            foreach (string pair in scanCodes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] codeState = pair.Trim().Split(':');
                PISendInput.SendScanCode(Convert.ToInt32(codeState[0]), codeState[1].Trim() == "1");
            }
        }

        /// <summary>
        /// Types each character with the key that makes it; Shift, Ctrl and Alt are held around the
        /// key when the character needs them. A character no key types is left out.
        /// </summary>
        public void sendUnicodeString(string text)
        {
            PIKeyVirtualCodes[] modifiers = { PIKeyVirtualCodes.LShift, PIKeyVirtualCodes.LControl, PIKeyVirtualCodes.LAlt };
            foreach (char ch in text)
            {
                short vk = PIKeyboard.VkKeyScan(ch);
                if (vk == -1) continue;
                int scan = PISendInput.VKtoScanCode((PIKeyVirtualCodes)(vk & 0xFF));
                int shiftState = vk >> 8;
                for (int i = 0; i < modifiers.Length; i++)
                    if ((shiftState & (1 << i)) != 0) PISendInput.SendScanCode(PISendInput.VKtoScanCode(modifiers[i]), true);
                PISendInput.SendScanCode(scan, true);
                PISendInput.SendScanCode(scan, false);
                for (int i = modifiers.Length - 1; i >= 0; i--)
                    if ((shiftState & (1 << i)) != 0) PISendInput.SendScanCode(PISendInput.VKtoScanCode(modifiers[i]), false);
            }
        }

        public void sendMouseClick(string button, bool down)
        {
            PISendInput.SendMouseButton(button, down);
        }

        public void sendMouseWheel(int notches)
        {
            PISendInput.SendMouseWheel(notches);
        }

        public void insertDelay(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public void runShortcut(string path, string arguments)
        {
            Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = true });
        }
    }
}
