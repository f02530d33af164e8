namespace Interfaces
{
    /// <summary>
    /// What the program does for its scripts.
    /// </summary>
    public interface MW3
    {
        /// <summary>
        /// Sends keystrokes: "scan:state,scan:state,..." with state 1 for down and 0 for up.
        /// </summary>
        void sendScanCode(string scanCodes);
    }
}
