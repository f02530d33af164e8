using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using static MW3.User32;

namespace MW3
{
    public class KeyboardHelper
    {
        [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        /// <summary>
        /// The key code and scan code are translated with this thread's keyboard state and the
        /// layout of the thread that owns the main window. Empty text is returned on failure.
        /// </summary>
        public static string CodeToString(int VKCode, int scanCode)
        {
            uint processId;
            // The return value is the thread ID. The process ID goes to processId.
            uint threadId = GetWindowThreadProcessId(Process.GetCurrentProcess().MainWindowHandle, out processId);

            IntPtr x = GetKeyboardLayout(threadId);

            if (x == IntPtr.Zero)
            {
                System.Console.WriteLine("Sorry, that keyboard does not seem to be valid.");
                return string.Empty;
            }

            byte[] bytes = new byte[256];

            // Get the state of the 256 virtual keys.  There are 256,
            // the bits indicate 0 for up and 1 for down.
            if (!GetKeyboardState(bytes))
                return string.Empty;

            StringBuilder sb = new StringBuilder(10);

            // Flag 0 lets ToUnicodeEx change the layout's dead-key state.
            int rc = ToUnicodeEx((uint)VKCode, (uint)scanCode, bytes, sb, sb.Capacity, 0, x);

            // rc is the count of characters written; a dead key (-1) or no character (0) gives none.
            return rc > 0 ? sb.ToString(0, rc) : string.Empty;
        }  


    }
}
