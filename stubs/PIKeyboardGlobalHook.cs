// Stands in for the global (system-wide) keyboard hook of PIETools: while Enabled it reports the
// keys typed into this program's own windows, which it reads from the window messages
// (WM_KEYDOWN, WM_KEYUP, WM_SYSKEYDOWN, WM_SYSKEYUP, WM_CHAR, WM_SYSCHAR) through a WinForms
// message filter. Mono's X11 driver puts the X key code in the scan-code bits of those messages;
// X key codes are the Linux key codes + 8, and those are the set 1 make codes for the main keys.
using System.ComponentModel;
using System.Windows.Forms;

namespace PIETools.UI.Input
{
    public class PIKeyboardGlobalHook : Component, ISupportInitialize, IMessageFilter
    {
        private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_CHAR = 0x102;
        private const int WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105, WM_SYSCHAR = 0x106;

        /// <summary>Codes (make code + 0x80) of the extended keys by Linux key code, from 96 (keypad Enter) on.</summary>
        private static readonly int[] ExtendedByLinuxCode =
        {
            0x9C, 0x9D, 0xB5, 0xB7, 0xB8, 0, 0xC7, 0xC8, 0xC9, 0xCB, 0xCD, 0xCF, 0xD0, 0xD1, 0xD2, 0xD3,
            0, 0, 0, 0, 0, 0, 0, 0xC5, 0, 0, 0, 0, 0, 0xDB, 0xDC, 0xDD
        };

        private bool enabled, initializing, filtering;

        /// <summary>The control whose thread the hook reports on.</summary>
        public Control Control { get; set; }
        /// <summary>The form that holds the hook.</summary>
        public Control HostingControl { get; set; }
        public string Name { get; set; }

        /// <summary>Keys are reported while this is true.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if (!initializing) Apply();
            }
        }

        /// <summary>Every key going down or up.</summary>
        public event PIKeyEventHandler KeyEvent;
        /// <summary>Every character typed.</summary>
        public event PIKeyEventHandler KeyPress;
        public event PIKeyEventHandler KeyUp;
        public event PIKeyEventHandler KeyDown;

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            Apply();
        }

        private void Apply()
        {
            if (enabled && !filtering) Application.AddMessageFilter(this);
            else if (!enabled && filtering) Application.RemoveMessageFilter(this);
            filtering = enabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (filtering) Application.RemoveMessageFilter(this);
            filtering = false;
            base.Dispose(disposing);
        }

        /// <summary>Reports a key message; true (the message is dropped) when a handler set Handled.</summary>
        public bool PreFilterMessage(ref Message m)
        {
            bool down = m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN;
            bool up = m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP;
            bool typed = m.Msg == WM_CHAR || m.Msg == WM_SYSCHAR;
            if (!down && !up && !typed) return false;

            int code = ScanCodeOf((int)((long)m.LParam >> 16) & 0xFF);
            PIKeyVirtualCodes key = typed ? PISendInput.ScanCodeToVK(code) : (PIKeyVirtualCodes)(int)m.WParam;
            // Windows reports Shift, Control and Alt by side; the code tells the side.
            if ((key == PIKeyVirtualCodes.Shift || key == PIKeyVirtualCodes.Control || key == PIKeyVirtualCodes.Alt) && PISendInput.ScanCodeToVK(code) != 0)
                key = PISendInput.ScanCodeToVK(code);
            if (code == 0) code = PISendInput.VKtoScanCode(key);

            PIKeyEventArgs e = new PIKeyEventArgs(key, code & 0x7F, code >= 0x80, !up, typed ? (char)(int)m.WParam : '\0');
            if (typed)
            {
                if (KeyPress != null) KeyPress(this, e);
            }
            else
            {
                if (KeyEvent != null) KeyEvent(this, e);
                PIKeyEventHandler handler = down ? KeyDown : KeyUp;
                if (handler != null) handler(this, e);
            }
            return e.Handled;
        }

        /// <summary>The scan code (extended keys + 0x80) of an X key code; 0 for one it does not know.</summary>
        private static int ScanCodeOf(int xKeyCode)
        {
            int linuxCode = xKeyCode - 8;
            if (linuxCode >= 1 && linuxCode <= 0x58) return linuxCode;
            if (linuxCode >= 96 && linuxCode < 96 + ExtendedByLinuxCode.Length) return ExtendedByLinuxCode[linuxCode - 96];
            return 0;
        }
    }
}
