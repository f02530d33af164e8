using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Shows one of its Pages at a time above a bar of Back, Next (Finish on a finish page) and
    /// Cancel buttons. Next goes to the following page, or to the page a CloseFromNext handler
    /// names; Back goes to the page the user came from, or to the page a CloseFromBack handler
    /// names. Each page is shown with Next enabled, before its ShowFromNext or ShowFromBack
    /// handlers run. Finish closes the form with OK; Cancel raises CloseFromCancel and closes the
    /// form with Cancel unless a handler cancels.
    /// </summary>
    public class Wizard : UserControl
    {
        /// <summary>
        /// The wizard's pages in Next order; adding one also adds it to the wizard's controls.
        /// </summary>
        public class PageCollection : Collection<WizardPage>
        {
            private Wizard wizard;

            internal PageCollection(Wizard wizard)
            {
                this.wizard = wizard;
            }

            public void AddRange(WizardPage[] pages)
            {
                foreach (WizardPage page in pages) Add(page);
            }

            protected override void InsertItem(int index, WizardPage item)
            {
                base.InsertItem(index, item);
                wizard.PageAdded(item);
            }
        }

        private const int BarHeight = 48;
        private Button buttonBack = new Button();
        private Button buttonNext = new Button();
        private Button buttonCancel = new Button();
        private WizardPage activePage = null;
        // Pages left through Next, most recent on top, so Back retraces the way taken.
        private Stack<WizardPage> history = new Stack<WizardPage>();

        public PageCollection Pages { get; }

        public event CancelEventHandler CloseFromCancel;

        public bool NextEnabled
        {
            get { return buttonNext.Enabled; }
            set { buttonNext.Enabled = value; }
        }

        public Wizard()
        {
            Pages = new PageCollection(this);
            buttonBack.Name = "buttonBack";
            buttonBack.Text = "< &Back";
            buttonBack.Enabled = false;
            buttonBack.Click += buttonBack_Click;
            buttonNext.Name = "buttonNext";
            buttonNext.Text = "&Next >";
            buttonNext.Click += buttonNext_Click;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.Click += buttonCancel_Click;
            Controls.AddRange(new Control[] { buttonBack, buttonNext, buttonCancel });
        }

        /// <summary>
        /// The area above the button bar, where the pages dock.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(0, 0, ClientSize.Width, Math.Max(0, ClientSize.Height - BarHeight)); }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int y = ClientSize.Height - BarHeight + (BarHeight - buttonNext.Height) / 2;
            buttonCancel.Location = new Point(ClientSize.Width - 8 - buttonCancel.Width, y);
            buttonNext.Location = new Point(buttonCancel.Left - 8 - buttonNext.Width, y);
            buttonBack.Location = new Point(buttonNext.Left - buttonBack.Width, y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = ClientSize.Height - BarHeight;
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, ClientSize.Width, y);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, y + 1, ClientSize.Width, y + 1);
        }

        private void PageAdded(WizardPage page)
        {
            if (!Controls.Contains(page)) Controls.Add(page);
            if (activePage == null)
                ShowPage(page);
            else
                page.Visible = false;
        }

        private void ShowPage(WizardPage page)
        {
            if (activePage != null && activePage != page) activePage.Visible = false;
            activePage = page;
            page.Visible = true;
            page.BringToFront();
            buttonBack.Enabled = history.Count > 0 || Pages.IndexOf(page) > 0;
            buttonNext.Text = page.IsFinishPage ? "&Finish" : "&Next >";
            NextEnabled = true;
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (activePage == null) return;
            if (activePage.IsFinishPage)
            {
                CloseForm(DialogResult.OK);
                return;
            }
            int index = Pages.IndexOf(activePage);
            PageEventArgs pe = new PageEventArgs(index + 1 < Pages.Count ? Pages[index + 1] : null);
            activePage.OnCloseFromNext(pe);
            if (pe.Page == null || pe.Page == activePage) return;
            history.Push(activePage);
            ShowPage(pe.Page);
            pe.Page.OnShowFromNext();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            if (activePage == null) return;
            int index = Pages.IndexOf(activePage);
            WizardPage previous = history.Count > 0 ? history.Peek() : (index > 0 ? Pages[index - 1] : null);
            PageEventArgs pe = new PageEventArgs(previous);
            activePage.OnCloseFromBack(pe);
            if (pe.Page == null || pe.Page == activePage) return;
            // The way taken is retraced up to the page shown now.
            while (history.Count > 0 && history.Pop() != pe.Page) { }
            ShowPage(pe.Page);
            pe.Page.OnShowFromBack();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            CancelEventArgs ce = new CancelEventArgs();
            if (CloseFromCancel != null) CloseFromCancel(this, ce);
            if (!ce.Cancel) CloseForm(DialogResult.Cancel);
        }

        private void CloseForm(DialogResult result)
        {
            Form form = FindForm();
            if (form == null) return;
            form.DialogResult = result;
            form.Close();
        }
    }
}
