using static PIETools.UI.Input.PIKeyVirtualCodes;

namespace PIETools.UI.Input
{
    /// <summary>
    /// The US keyboard layout, and the live keyboard state (NumLock).
    /// </summary>
    public static partial class PIKeyboard
    {
        /// <summary>The characters of the keys of KeyAt(i), without and with Shift.</summary>
        internal const string Plain = "abcdefghijklmnopqrstuvwxyz0123456789 ;=,-./`[\\]'";
        internal const string Shifted = "ABCDEFGHIJKLMNOPQRSTUVWXYZ)!@#$%^&*( :+<_>?~{|}\"";

        private static readonly PIKeyVirtualCodes[] Punctuation =
            { Space, Oem1, OemPlus, OemComma, OemMinus, OemPeriod, Oem2, Oem3, Oem4, Oem5, Oem6, Oem7 };

        /// <summary>The key that types Plain[i] and Shifted[i].</summary>
        internal static PIKeyVirtualCodes KeyAt(int i)
        {
            return i < 26 ? A + i : i < 36 ? D0 + (i - 26) : Punctuation[i - 36];
        }

        /// <summary>
        /// The key that types ch, as Win32 VkKeyScan gives it: the virtual-key code in the low
        /// byte and the shift state in the high byte (1 Shift, 2 Ctrl); -1 when no key types it.
        /// </summary>
        public static short VkKeyScan(char ch)
        {
            int i = Plain.IndexOf(ch);
            if (i >= 0) return (short)KeyAt(i);
            i = Shifted.IndexOf(ch);
            if (i >= 0) return (short)(0x100 | (int)KeyAt(i));
            switch (ch)
            {
                case '\b': return (short)Backspace;
                case '\t': return (short)Tab;
                case '\r': return (short)Enter;
                case '\n': return 0x200 | (short)Enter;
                case '\x1b': return (short)Escape;
            }
            // Ctrl+A to Ctrl+Z type the control characters 1 to 26.
            if (ch >= '\x01' && ch <= '\x1a') return (short)(0x200 | ((int)A + ch - 1));
            return -1;
        }
    }
}
