using System.Collections.Generic;
using static PIETools.UI.Input.PIKeyVirtualCodes;

namespace PIETools.UI.Input
{
    /// <summary>
    /// Scan codes of a US keyboard (set 1 make codes). An extended key, sent with an E0 prefix,
    /// has its make code plus 0x80: Right is 0xCD, the keypad Enter 0x9C; Pause (E1 1D 45) is
    /// 0xC5. These are the codes of the scripts' "scan:state" lists.
    /// </summary>
    public static partial class PISendInput
    {
        /// <summary>
        /// Keys by make code 0x00-0x58. The keypad keys are named as with Num Lock off (0x47 is
        /// Home), as Windows' MapVirtualKey names them.
        /// </summary>
        private static readonly PIKeyVirtualCodes[] MakeCodes =
        {
            0, Escape, D1, D2, D3, D4, D5, D6, D7, D8, D9, D0, OemMinus, OemPlus, Backspace, Tab,
            Q, W, E, R, T, Y, U, I, O, P, Oem4, Oem6, Enter, LControl, A, S,
            D, F, G, H, J, K, L, Oem1, Oem7, Oem3, LShift, Oem5, Z, X, C, V,
            B, N, M, OemComma, OemPeriod, Oem2, RShift, Multiply, LAlt, Space, CapsLock, F1, F2, F3, F4, F5,
            F6, F7, F8, F9, F10, NumLock, ScrollLock, Home, Up, PageUp, Subtract, Left, Clear, Right, Add, End,
            Down, PageDown, Insert, Delete, 0, 0, 0, F11, F12
        };

        /// <summary>Extended keys other than the keypad's, by code (make code + 0x80).</summary>
        private static readonly (int, PIKeyVirtualCodes)[] ExtendedKeys =
        {
            (0x9D, RControl), (0xB7, PrintScreen), (0xB8, RAlt), (0xC5, Pause), (0xC7, Home), (0xC8, Up),
            (0xC9, PageUp), (0xCB, Left), (0xCD, Right), (0xCF, End), (0xD0, Down), (0xD1, PageDown),
            (0xD2, Insert), (0xD3, Delete), (0xDB, LWin), (0xDC, RWin), (0xDD, Apps)
        };

        /// <summary>The keypad's extended keys.</summary>
        private static readonly (int, PIKeyVirtualCodes)[] KeypadExtendedKeys = { (0x9C, Enter), (0xB5, Divide) };

        /// <summary>Keys that only VKtoScanCode knows: the keypad with Num Lock on, and the modifiers of either side.</summary>
        private static readonly (int, PIKeyVirtualCodes)[] OtherKeys =
        {
            (0x52, NumPad0), (0x4F, NumPad1), (0x50, NumPad2), (0x51, NumPad3), (0x4B, NumPad4), (0x4C, NumPad5),
            (0x4D, NumPad6), (0x47, NumPad7), (0x48, NumPad8), (0x49, NumPad9), (0x53, Decimal),
            (0x2A, Shift), (0x1D, Control), (0x38, Alt)
        };

        private static readonly PIKeyVirtualCodes[] scanToVk = new PIKeyVirtualCodes[0x100];
        private static readonly Dictionary<PIKeyVirtualCodes, int> vkToScan = new Dictionary<PIKeyVirtualCodes, int>();

        /// <summary>
        /// A key named by two codes gets the first one met: Home the key's own 0xC7, not the
        /// keypad's 0x47, and Enter the main 0x1C, not the keypad's 0x9C.
        /// </summary>
        static PISendInput()
        {
            foreach (var (code, key) in OtherKeys) vkToScan[key] = code;
            foreach (var (code, key) in ExtendedKeys) Map(code, key);
            for (int code = 1; code < MakeCodes.Length; code++) Map(code, MakeCodes[code]);
            foreach (var (code, key) in KeypadExtendedKeys) Map(code, key);
        }

        private static void Map(int code, PIKeyVirtualCodes key)
        {
            if (key == 0) return;
            scanToVk[code] = key;
            if (!vkToScan.ContainsKey(key)) vkToScan[key] = code;
        }

        /// <summary>The scan code of a key (extended keys + 0x80); 0 for a key with none.</summary>
        public static int VKtoScanCode(PIKeyVirtualCodes key)
        {
            int code;
            return vkToScan.TryGetValue(key, out code) ? code : 0;
        }

        /// <summary>The key of a scan code (extended keys + 0x80); 0 for an unknown code.</summary>
        public static PIKeyVirtualCodes ScanCodeToVK(int scanCode)
        {
            return scanCode >= 0 && scanCode < scanToVk.Length ? scanToVk[scanCode] : 0;
        }
    }
}
