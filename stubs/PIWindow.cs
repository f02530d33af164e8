// Stands in for the Windows window list of PIETools (the foreground window and the open top-level
// windows of the desktop): here the desktop holds this program's own windows, the forms that
// Application.OpenForms lists. The active form is the active window.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace PIETools.UI.Input
{
    /// <summary>A top-level window.</summary>
    public class PIWindow
    {
        private readonly Form form;

        private PIWindow(Form form)
        {
            this.form = form;
        }

        /// <summary>The window that has the focus; one with no process and no title when none has.</summary>
        public static PIWindow ActiveWindow
        {
            get { return new PIWindow(Form.ActiveForm); }
        }

        /// <summary>The visible top-level windows.</summary>
        public static IEnumerable<PIWindow> OpenWindows
        {
            get { return Application.OpenForms.Cast<Form>().Where(f => f.Visible).Select(f => new PIWindow(f)).ToList(); }
        }

        /// <summary>The id of the window's process; 0 for no window.</summary>
        public int ProcessID
        {
            get { return form == null ? 0 : Process.GetCurrentProcess().Id; }
        }

        /// <summary>The window's title.</summary>
        public string Text
        {
            get { return form == null ? string.Empty : form.Text; }
        }

        public FormWindowState WindowState
        {
            get { return form == null ? FormWindowState.Normal : form.WindowState; }
        }
    }
}
