// Stands in for the live keyboard state that PIKeyboard reads from Windows: Num Lock as the
// User32 stand-in keeps it (on at start, toggled by each NumLock key the program sends).
using MW3;

namespace PIETools.UI.Input
{
    public static partial class PIKeyboard
    {
        /// <summary>Num Lock is on.</summary>
        public static bool NumLock
        {
            get { return (User32.GetKeyState((int)PIKeyVirtualCodes.NumLock) & 0x01) != 0; }
        }
    }
}
