// Stands in for the Windows keyboard settings (SystemParametersInfo SPI_GETKEYBOARDSPEED and
// SPI_GETKEYBOARDDELAY): this machine has none, so it reports what Windows reports when the user
// has changed nothing, the fastest repeat rate (31) and a delay of 1 (500 ms).
namespace PInput.Keyboard
{
    public static class WinKeyboardSettings
    {
        /// <summary>The key repeat rate, 0 (about 2.5 a second) to 31 (about 30 a second).</summary>
        public static int GetSysKeyboardRepeatRate()
        {
            return 31;
        }

        /// <summary>The delay before a held key repeats, 0 (250 ms) to 3 (1 s).</summary>
        public static int GetSysKeyboardDelay()
        {
            return 1;
        }
    }
}
