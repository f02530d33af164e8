namespace Interfaces
{
    /// <summary>
    /// What the program does for its scripts. A device script reaches it through its field MW3,
    /// e.g. MW3.sendScanCode("30:1,30:0").
    /// </summary>
    public interface MW3
    {
        /// <summary>
        /// Sends keystrokes: "scan:state,scan:state,..." with state 1 for down and 0 for up.
        /// </summary>
        void sendScanCode(string scanCodes);

        /// <summary>
        /// Types the text, one key press per character (with Shift where the character needs it).
        /// </summary>
        void sendUnicodeString(string text);

        /// <summary>
        /// Presses (down true) or releases a mouse button: "Left", "Right", "Middle", "XButton1", "XButton2".
        /// </summary>
        void sendMouseClick(string button, bool down);

        /// <summary>
        /// Turns the mouse wheel by notches; positive is away from the user.
        /// </summary>
        void sendMouseWheel(int notches);

        /// <summary>
        /// Waits before the script goes on.
        /// </summary>
        void insertDelay(int milliseconds);

        /// <summary>
        /// Opens a program, document, folder or address, with command-line arguments.
        /// </summary>
        void runShortcut(string path, string arguments);
    }
}
