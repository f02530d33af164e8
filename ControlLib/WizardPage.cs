using System;
using System.Windows.Forms;

namespace ControlLib
{
    public delegate void PageEventHandler(object sender, PageEventArgs e);

    /// <summary>
    /// Page is where the wizard goes next; a handler may set another page to go there instead.
    /// </summary>
    public class PageEventArgs : EventArgs
    {
        public WizardPage Page { get; set; }

        public PageEventArgs(WizardPage page)
        {
            Page = page;
        }
    }

    /// <summary>
    /// One page of a Wizard. CloseFromNext and CloseFromBack are raised as the page is left,
    /// ShowFromNext and ShowFromBack as it is shown. On a finish page Next reads Finish.
    /// </summary>
    public class WizardPage : Panel
    {
        public bool IsFinishPage { get; set; }

        public event PageEventHandler CloseFromNext;
        public event PageEventHandler CloseFromBack;
        public event EventHandler ShowFromNext;
        public event EventHandler ShowFromBack;

        internal void OnCloseFromNext(PageEventArgs e)
        {
            if (CloseFromNext != null) CloseFromNext(this, e);
        }

        internal void OnCloseFromBack(PageEventArgs e)
        {
            if (CloseFromBack != null) CloseFromBack(this, e);
        }

        internal void OnShowFromNext()
        {
            if (ShowFromNext != null) ShowFromNext(this, EventArgs.Empty);
        }

        internal void OnShowFromBack()
        {
            if (ShowFromBack != null) ShowFromBack(this, EventArgs.Empty);
        }
    }
}
