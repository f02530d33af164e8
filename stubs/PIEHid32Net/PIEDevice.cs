// PENDING: skeleton, owner fills in (stand-in)
using System;

namespace PIEHid32Net
{
    public interface PIEDataHandler { void HandlePIEHidData(byte[] data, PIEDevice sourceDevice, int error); }
    public interface PIEErrorHandler { void HandlePIEHidError(PIEDevice sourceDevice, int error); }
    public class PIEDevice
    {
        public class Logic { }
        public int Pid, HidUsagePage, ReadLength, WriteLength; public bool callNever;
        public static PIEDevice[] EnumeratePIE() { return new PIEDevice[0]; }
        public int SetupInterface() { return 0; } public void CloseInterface() { }
        public int WriteData(byte[] d) { return 0; } public int ReadLast(ref byte[] d) { return 0; } public int ReadData(ref byte[] d) { return 0; }
        public void SendLEDSausage() { }
    }
}
