using System;

namespace PIETools.UI.Input
{
    /// <summary>Handles a key that the keyboard hook reports.</summary>
    public delegate void PIKeyEventHandler(object sender, PIKeyEventArgs e);

    /// <summary>
    /// One key going down or up (KeyEvent, KeyDown, KeyUp), or one character typed (KeyPress).
    /// </summary>
    public class PIKeyEventArgs : EventArgs
    {
        public PIKeyEventArgs(PIKeyVirtualCodes virtualKeyCode, int scanCode, bool isExtended, bool isDown, char keyChar)
        {
            VirtualKeyCode = virtualKeyCode;
            ScanCode = scanCode;
            IsExtended = isExtended;
            IsDown = isDown;
            KeyChar = keyChar;
        }

        /// <summary>The key; the modifiers are told left from right (LShift, RControl, ...).</summary>
        public PIKeyVirtualCodes VirtualKeyCode { get; private set; }
        /// <summary>
        /// The set 1 make code, without the E0 prefix of an extended key: plus 0x80 when
        /// IsExtended, it is the code that PISendInput and the "scan:state" lists use.
        /// </summary>
        public int ScanCode { get; private set; }
        /// <summary>The key is an extended one (E0 prefix: arrows, Home, RControl, keypad Enter, ...).</summary>
        public bool IsExtended { get; private set; }
        /// <summary>true when the key goes down (and for KeyPress), false when it goes up.</summary>
        public bool IsDown { get; private set; }
        /// <summary>The character typed, for KeyPress; '\0' for the other events.</summary>
        public char KeyChar { get; private set; }
        /// <summary>Set by a handler to keep the key from the window it was typed into.</summary>
        public bool Handled { get; set; }
    }
}
