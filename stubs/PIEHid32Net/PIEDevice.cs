// Stand-in for the driver library PIEHid32Net (PIEDevice, PIEDataHandler, PIEErrorHandler), through
// which the program talks to its USB keypads. There are no keypads here: every PIEDevice is the HID
// interface of a simulated keypad (Keypad.cs) as it is attached at the time of EnumeratePIE.
using System.Linq;

namespace PIEHid32Net
{
    /// <summary>
    /// Receives every input report of the interfaces it is registered with.
    /// </summary>
    public interface PIEDataHandler { void HandlePIEHidData(byte[] data, PIEDevice sourceDevice, int error); }

    /// <summary>
    /// Receives the errors of the interfaces it is registered with.
    /// </summary>
    public interface PIEErrorHandler { void HandlePIEHidError(PIEDevice sourceDevice, int error); }

    /// <summary>
    /// One HID interface of a keypad. Calls return 0 on success; an interface whose keypad was
    /// unplugged or switched to another mode, or that was closed, answers NotConnected.
    /// </summary>
    public class PIEDevice
    {
        public const int NotConnected = 307;
        public const int WrongLength = 402;

        public int Pid, HidUsagePage, ReadLength, WriteLength;
        /// <summary>
        /// True stops the data callback; the reports are still kept for ReadData and ReadLast.
        /// </summary>
        public bool callNever;

        internal readonly Keypad keypad;
        internal PIEDataHandler dataHandler;
        internal PIEErrorHandler errorHandler;
        private readonly int attachment;
        private bool closed;

        internal PIEDevice(Keypad keypad)
        {
            this.keypad = keypad;
            attachment = keypad.Attachment;
            Pid = keypad.Pid;
            HidUsagePage = keypad.UsagePage;
            ReadLength = keypad.ReadLength;
            WriteLength = keypad.WriteLength;
        }

        /// <summary>
        /// The interfaces of the keypads attached now, in the order of the keypad list.
        /// </summary>
        public static PIEDevice[] EnumeratePIE()
        {
            return Keypad.Attached().Select(k => new PIEDevice(k)).ToArray();
        }

        internal bool Open
        {
            get { return !closed && keypad.Attachment == attachment && keypad.IsAttached; }
        }

        public int SetupInterface()
        {
            closed = false;
            keypad.DropReports();
            return Open ? 0 : NotConnected;
        }

        public void CloseInterface()
        {
            closed = true;
        }

        public void SetDataCallback(PIEDataHandler handler)
        {
            dataHandler = handler;
            keypad.AddInterface(this);
        }

        public void SetErrorCallback(PIEErrorHandler handler)
        {
            errorHandler = handler;
            keypad.AddInterface(this);
        }

        /// <summary>
        /// Sends one output report; it must be WriteLength bytes long.
        /// </summary>
        public int WriteData(byte[] data)
        {
            if (!Open) return NotConnected;
            if (data == null || data.Length != WriteLength) return WrongLength;
            keypad.Write(data);
            return 0;
        }

        /// <summary>
        /// Reads the oldest report not read yet, or the keypad's present state when all were read.
        /// </summary>
        public int ReadData(ref byte[] data)
        {
            if (!Open) return NotConnected;
            data = keypad.Read(false);
            return 0;
        }

        /// <summary>
        /// Reads the newest report and drops the older unread ones.
        /// </summary>
        public int ReadLast(ref byte[] data)
        {
            if (!Open) return NotConnected;
            data = keypad.Read(true);
            return 0;
        }

        /// <summary>
        /// The keypad's own LED test: it lights its LEDs in turn and leaves them off.
        /// </summary>
        public void SendLEDSausage()
        {
            if (Open) keypad.LedTest();
        }
    }
}
