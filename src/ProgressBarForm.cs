using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MW3
{
    /// <summary>
    /// Modal progress dialog for a device read or write. It shows the device name and the
    /// messages, runs its bar while FormMain's DevReadState (read) or DevWriteState (write) has
    /// not reached an end state, and closes itself once it has.
    /// </summary>
    public class ProgressBarForm : Form
    {
        private FormMain formMain;
        private bool read;
        private ProgressBar progressBar = new ProgressBar();
        private Timer timerState = new Timer();

        public ProgressBarForm(FormMain MainForm, string devName, List<string> msgs, bool read)
        {
            formMain = MainForm;
            this.read = read;

            Text = FormMain.APPNAME + " - " + devName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 48 + 16 * msgs.Count);

            Label labelMessages = new Label();
            labelMessages.Dock = DockStyle.Fill;
            labelMessages.Padding = new Padding(8, 8, 8, 0);
            labelMessages.Text = string.Join(Environment.NewLine, msgs.ToArray());
            progressBar.Dock = DockStyle.Bottom;
            progressBar.Maximum = 20;
            Controls.Add(labelMessages);
            Controls.Add(progressBar);

            timerState.Interval = 250;
            timerState.Tick += timerState_Tick;
            Shown += delegate { timerState.Start(); };
            FormClosed += delegate { timerState.Dispose(); };
        }

        /// <summary>
        /// None and Reading/Writing mean the job has not ended; Complete and the error states do.
        /// </summary>
        private void timerState_Tick(object sender, EventArgs e)
        {
            bool ended = read
                ? formMain.DevReadState != FormMain.DeviceReadState.None && formMain.DevReadState != FormMain.DeviceReadState.Reading
                : formMain.DevWriteState != FormMain.DeviceWriteState.None && formMain.DevWriteState != FormMain.DeviceWriteState.Writing;
            if (ended)
            {
                progressBar.Value = progressBar.Maximum;
                Close();
            }
            else
                progressBar.Value = (progressBar.Value + 1) % (progressBar.Maximum + 1);
        }
    }
}
