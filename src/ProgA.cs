using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    /// <summary>
    /// Runs a piece of work while a small window shows its messages and a running bar. Prog is
    /// the thread entry: it runs the work and returns once it has finished. The window belongs
    /// to the thread that made the ProgA, which shows it and closes it after the work; Mono's
    /// Windows Forms has one driver for all threads, so a second message loop is not safe.
    /// </summary>
    public class ProgA
    {
        private List<string> messages;
        private ThreadStart work;
        private SynchronizationContext ui = SynchronizationContext.Current;

        /// <summary>
        /// The third argument is not used; the callers pass null.
        /// </summary>
        public ProgA(List<string> messages, ThreadStart work, object owner)
        {
            this.messages = messages;
            this.work = work;
        }

        public void Prog()
        {
            Form window = null;
            ui.Post(delegate
            {
                window = new Form();
                window.Text = FormMain.APPNAME;
                window.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                window.ControlBox = false;
                window.ShowInTaskbar = false;
                window.TopMost = true;
                window.StartPosition = FormStartPosition.CenterScreen;
                window.ClientSize = new Size(320, 40 + 16 * messages.Count);

                Label label = new Label();
                label.Dock = DockStyle.Fill;
                label.Padding = new Padding(8, 6, 8, 0);
                label.Text = string.Join(Environment.NewLine, messages.ToArray());
                ProgressBar bar = new ProgressBar();
                bar.Dock = DockStyle.Bottom;
                bar.Style = ProgressBarStyle.Marquee;
                window.Controls.Add(label);
                window.Controls.Add(bar);
                // Mono keeps a marquee's timer running after the bar is gone; it stops with the style.
                window.FormClosing += delegate { bar.Style = ProgressBarStyle.Blocks; };
                window.Show();
            }, null);

            // The work can hand window work to the thread that made the ProgA through
            // SynchronizationContext.Current, whether or not the main window has a handle then.
            SynchronizationContext.SetSynchronizationContext(ui);
            // A failure is written to the error log, as nobody waits on this thread for it.
            try { work(); }
            catch (Exception ex) { ErrorLog.ErrorRoutine(FormMain.ErrLogType, ex, true); }
            finally { ui.Post(delegate { window.Close(); }, null); }
        }
    }
}
