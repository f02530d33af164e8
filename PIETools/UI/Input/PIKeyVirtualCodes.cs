namespace PIETools.UI.Input
{
    /// <summary>
    /// Windows virtual-key codes of a US keyboard. Each key has a plain name, which ToString()
    /// gives (FormMain compares it); ScriptConverter names some keys by a VK_ alias of equal value.
    /// Members are declared in ascending order; Mono's ToString is a binary search over that
    /// order, so within each pair the order is the one on which the search lands on the plain name.
    /// </summary>
    public enum PIKeyVirtualCodes
    {
        VK_Back = 0x08, Backspace = VK_Back,
        Tab = 0x09, VK_Tab = Tab,
        Clear = 0x0C,
        VK_Return = 0x0D, Enter = VK_Return,
        Shift = 0x10,
        Control = 0x11,
        Alt = 0x12,
        VK_Pause = 0x13, Pause = VK_Pause,
        CapsLock = 0x14, VK_Capital = CapsLock,
        Escape = 0x1B, VK_Escape = Escape,
        Space = 0x20,
        PageUp = 0x21, VK_Prior = PageUp,
        PageDown = 0x22, VK_Next = PageDown,
        End = 0x23, VK_End = End,
        VK_Home = 0x24, Home = VK_Home,
        VK_Left = 0x25, Left = VK_Left,
        Up = 0x26, VK_Up = Up,
        Right = 0x27, VK_Right = Right,
        Down = 0x28, VK_Down = Down,
        VK_PrintScreen = 0x2C, PrintScreen = VK_PrintScreen,
        Insert = 0x2D, VK_Insert = Insert,
        Delete = 0x2E, VK_Delete = Delete,
        D0 = 0x30, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 0x41, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        VK_WinLeft = 0x5B, LWin = VK_WinLeft,
        RWin = 0x5C,
        VK_Apps = 0x5D, Apps = VK_Apps,
        NumPad0 = 0x60, VK_NumPad0 = NumPad0,
        NumPad1 = 0x61, VK_NumPad1 = NumPad1,
        NumPad2 = 0x62, VK_NumPad2 = NumPad2,
        VK_NumPad3 = 0x63, NumPad3 = VK_NumPad3,
        VK_NumPad4 = 0x64, NumPad4 = VK_NumPad4,
        NumPad5 = 0x65, VK_NumPad5 = NumPad5,
        NumPad6 = 0x66, VK_NumPad6 = NumPad6,
        NumPad7 = 0x67, VK_NumPad7 = NumPad7,
        VK_NumPad8 = 0x68, NumPad8 = VK_NumPad8,
        NumPad9 = 0x69, VK_NumPad9 = NumPad9,
        Multiply = 0x6A, VK_Multiply = Multiply,
        VK_Add = 0x6B, Add = VK_Add,
        VK_Subtract = 0x6D, Subtract = VK_Subtract,
        Decimal = 0x6E, VK_Decimal = Decimal,
        Divide = 0x6F, VK_Divide = Divide,
        F1 = 0x70, VK_F1 = F1,
        VK_F2 = 0x71, F2 = VK_F2,
        VK_F3 = 0x72, F3 = VK_F3,
        F4 = 0x73, VK_F4 = F4,
        F5 = 0x74, VK_F5 = F5,
        VK_F6 = 0x75, F6 = VK_F6,
        F7 = 0x76, VK_F7 = F7,
        F8 = 0x77, VK_F8 = F8,
        F9 = 0x78, VK_F9 = F9,
        VK_F10 = 0x79, F10 = VK_F10,
        VK_F11 = 0x7A, F11 = VK_F11,
        F12 = 0x7B, VK_F12 = F12,
        NumLock = 0x90, VK_NumLock = NumLock,
        ScrollLock = 0x91, VK_Scroll = ScrollLock,
        VK_LSHIFT = 0xA0, LShift = VK_LSHIFT,
        RShift = 0xA1,
        VK_LCONTROL = 0xA2, LControl = VK_LCONTROL,
        RControl = 0xA3,
        VK_LMENU = 0xA4, LAlt = VK_LMENU,
        RAlt = 0xA5,
        /// <summary>;:</summary>
        Oem1 = 0xBA, VK_OEM_1 = Oem1,
        /// <summary>=+</summary>
        OemPlus = 0xBB,
        OemComma = 0xBC, VK_OEM_COMMA = OemComma,
        OemMinus = 0xBD,
        OemPeriod = 0xBE, VK_OEM_PERIOD = OemPeriod,
        /// <summary>/?</summary>
        Oem2 = 0xBF, VK_OEM_2 = Oem2,
        /// <summary>`~</summary>
        Oem3 = 0xC0,
        /// <summary>[{</summary>
        Oem4 = 0xDB, VK_OEM_4 = Oem4,
        /// <summary>\|</summary>
        Oem5 = 0xDC, VK_OEM_5 = Oem5,
        /// <summary>]}</summary>
        VK_OEM_6 = 0xDD, Oem6 = VK_OEM_6,
        /// <summary>'"</summary>
        Oem7 = 0xDE, VK_OEM_7 = Oem7
    }
}
