// Stands in for the Windows user32.dll functions that KeyboardHelper calls (ToUnicodeEx,
// GetKeyboardLayout, GetKeyboardState, GetWindowThreadProcessId), which Mono lacks. The machine
// has one keyboard layout, US English. The key state holds the keys that went through the
// keystroke output stand-in (PISendInput.SendScanCode); Num Lock starts on.
using System;
using System.Diagnostics;
using System.Text;
using PIETools.UI.Input;
using static PIETools.UI.Input.PIKeyVirtualCodes;

namespace MW3
{
    internal static class User32
    {
        /// <summary>The handle of the US English layout (language and device 0x0409).</summary>
        private static readonly IntPtr UsLayout = (IntPtr)0x04090409;

        /// <summary>Per key: 0x80 while down, 0x01 toggled (Caps Lock, Num Lock on), as Windows keeps it.</summary>
        private static readonly byte[] keyState = new byte[256];

        static User32()
        {
            keyState[(int)NumLock] = 0x01;
        }

        /// <summary>Records a key going down or up: a key toggles each time it goes down.</summary>
        internal static void SetKeyState(PIKeyVirtualCodes key, bool down)
        {
            lock (keyState)
            {
                int vk = (int)key;
                if (down && (keyState[vk] & 0x80) == 0) keyState[vk] ^= 0x01;
                keyState[vk] = (byte)(down ? keyState[vk] | 0x80 : keyState[vk] & 0x01);
                // Shift, Control and Alt are down while the key of either side is.
                SetEither(Shift, LShift, RShift);
                SetEither(PIKeyVirtualCodes.Control, LControl, RControl);
                SetEither(Alt, LAlt, RAlt);
            }
        }

        private static void SetEither(PIKeyVirtualCodes either, PIKeyVirtualCodes left, PIKeyVirtualCodes right)
        {
            bool down = ((keyState[(int)left] | keyState[(int)right]) & 0x80) != 0;
            keyState[(int)either] = (byte)(down ? 0x80 : 0);
        }

        /// <summary>The state of one key: the high bit set while down, the low bit when toggled.</summary>
        internal static short GetKeyState(int nVirtKey)
        {
            int state;
            lock (keyState)
                state = keyState[nVirtKey & 0xFF];
            return (short)(((state & 0x80) << 8) | (state & 0x01));
        }

        /// <summary>Writes all 256 key states, as user32 does, whatever the length of lpKeyState.</summary>
        internal static bool GetKeyboardState(byte[] lpKeyState)
        {
            lock (keyState)
                Array.Copy(keyState, lpKeyState, keyState.Length);
            return true;
        }

        /// <summary>Every thread has the one layout.</summary>
        internal static IntPtr GetKeyboardLayout(uint threadId)
        {
            return UsLayout;
        }

        /// <summary>
        /// For one of this program's windows: this process, and the id of the thread that runs
        /// the window; 0 for any other handle.
        /// </summary>
        internal static uint GetWindowThreadProcessId(IntPtr hwindow, out uint processId)
        {
            System.Windows.Forms.Control window = hwindow == IntPtr.Zero ? null : System.Windows.Forms.Control.FromHandle(hwindow);
            processId = window == null ? 0 : (uint)Process.GetCurrentProcess().Id;
            if (window == null) return 0;
            Func<int> threadId = AppDomain.GetCurrentThreadId;
            return (uint)(window.InvokeRequired ? (int)window.Invoke(threadId) : threadId());
        }

        /// <summary>
        /// The character that the key types under the US layout with the given key state: Shift
        /// and Caps Lock choose the case, Ctrl gives the control characters; 1 when one was
        /// written to pwszBuff, 0 when the key types none.
        /// </summary>
        internal static int ToUnicodeEx(uint wVirtKey, uint wScanCode, byte[] lpKeyState, StringBuilder pwszBuff, int cchBuff, uint wFlags, IntPtr dwhkl)
        {
            pwszBuff.Length = 0;
            if (dwhkl != UsLayout || cchBuff < 1) return 0;
            bool shift = (lpKeyState[(int)Shift] & 0x80) != 0;
            bool ctrl = (lpKeyState[(int)PIKeyVirtualCodes.Control] & 0x80) != 0;
            bool alt = (lpKeyState[(int)Alt] & 0x80) != 0;
            bool caps = (lpKeyState[(int)CapsLock] & 0x01) != 0;
            char ch = Translate((PIKeyVirtualCodes)wVirtKey, shift, caps, ctrl, alt);
            if (ch == '\0') return 0;
            pwszBuff.Append(ch);
            return 1;
        }

        private static char Translate(PIKeyVirtualCodes key, bool shift, bool caps, bool ctrl, bool alt)
        {
            // Ctrl+Alt (AltGr) types nothing on a US layout.
            if (ctrl && alt) return '\0';
            if (ctrl)
            {
                if (key >= A && key <= Z) return (char)(key - A + 1);
                switch (key)
                {
                    case Oem4: return '\x1b';
                    case Oem5: return '\x1c';
                    case Oem6: return '\x1d';
                    case Enter: return '\n';
                    case Backspace: return '\x7f';
                    case Space: return ' ';
                }
                return '\0';
            }
            for (int i = 0; i < PIKeyboard.Plain.Length; i++)
            {
                if (PIKeyboard.KeyAt(i) != key) continue;
                bool upper = shift ^ (caps && key >= A && key <= Z);
                return upper ? PIKeyboard.Shifted[i] : PIKeyboard.Plain[i];
            }
            if (key >= NumPad0 && key <= NumPad9) return (char)('0' + (key - NumPad0));
            switch (key)
            {
                case Multiply: return '*';
                case Add: return '+';
                case Subtract: return '-';
                case PIKeyVirtualCodes.Decimal: return '.';
                case Divide: return '/';
                case Backspace: return '\b';
                case Tab: return '\t';
                case Enter: return '\r';
                case Escape: return '\x1b';
            }
            return '\0';
        }
    }
}
