// PENDING: skeleton, owner fills in (stand-in)
using System;
using System.Windows.Forms;

namespace PInput
{
    public class usb
    {
        public event EventHandler OnDeviceArrived, OnDeviceRemoved;
        public void RegisterHandle(IntPtr h) { } public void ParseMessages(ref Message m) { }
    }
}
