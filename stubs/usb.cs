// Stand-in for the USB plug notices of Windows (WM_DEVICECHANGE messages to a window registered
// for device notifications). Here the notices come from the simulated keypads (PIEHid32Net
// Keypad.cs): a keypad plugged in or unplugged while the program runs posts WM_DEVICECHANGE to the
// registered window, whose WndProc hands it to ParseMessages on the window's thread.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MW3;

namespace PInput
{
    public class usb
    {
        private const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Raised on the window's thread; sender is the keypad's PID (a boxed int).
        /// </summary>
        public event EventHandler OnDeviceArrived, OnDeviceRemoved;

        private Control window;
        private readonly Queue<KeyValuePair<int, bool>> notices = new Queue<KeyValuePair<int, bool>>();

        public usb()
        {
            PIEHid32Net.Keypad.Plugged += Notice;
        }

        /// <summary>
        /// Notices go to this window from now on; before, there is nobody to tell.
        /// </summary>
        public void RegisterHandle(IntPtr h)
        {
            window = Control.FromHandle(h);
        }

        private void Notice(int pid, bool arrived)
        {
            Control w = window;
            if (w == null || w.IsDisposed || !w.IsHandleCreated) return;
            lock (notices) notices.Enqueue(new KeyValuePair<int, bool>(pid, arrived));
            WinApi.PostMessage(w, WM_DEVICECHANGE);
        }

        public void ParseMessages(ref Message m)
        {
            if (m.Msg != WM_DEVICECHANGE) return;
            KeyValuePair<int, bool> n;
            lock (notices)
            {
                if (notices.Count == 0) return;
                n = notices.Dequeue();
            }
            EventHandler handler = n.Value ? OnDeviceArrived : OnDeviceRemoved;
            if (handler != null) handler(n.Key, EventArgs.Empty);
        }
    }
}
