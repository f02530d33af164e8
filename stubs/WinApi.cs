// Stand-in for the Windows API calls the program makes on its own windows (user32
// SetForegroundWindow/ShowWindow and PostMessage). There is no user32 here: Mono's Windows Forms
// windows live in this process, so the calls are carried out on the Form objects themselves.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace MW3
{
    public static class WinApi
    {
        /// <summary>
        /// Restores the window if minimized and brings it to the front.
        /// </summary>
        public static void ShowToFront(IntPtr hWnd)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null) return;
            if (form.WindowState == FormWindowState.Minimized) form.WindowState = FormWindowState.Normal;
            form.BringToFront();
            form.Activate();
        }

        /// <summary>
        /// Queues a message to the window's WndProc on its own thread, as PostMessage does.
        /// </summary>
        public static void PostMessage(Control window, int msg)
        {
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            window.BeginInvoke((MethodInvoker)delegate
            {
                wndProc.Invoke(window, new object[] { Message.Create(window.Handle, msg, IntPtr.Zero, IntPtr.Zero) });
            });
        }
    }
}
