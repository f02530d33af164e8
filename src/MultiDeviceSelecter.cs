/*
 * Modal dialog that lets the user pick one of several files found for one device. ShowMe sets the
 * type and title, fills the scrolling panel with one radio button and one Show link per path, then
 * blocks in ShowDialog. The radio handler keeps the checked path in selectedRCpath, and once the
 * dialog closes ShowMe returns that path's index in the caller's collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace MW3
{
    public partial class MultiDeviceSelecter : Form
    {
        string selectedRCpath = "";
        byte Type;
        public MultiDeviceSelecter()
        {
            InitializeComponent();

            UpdateTitle();
        }

        /// <summary>
        /// Type 1 and 2 choose the title. Any other value leaves the designer's title in place,
        /// including the 0 the field still holds when the constructor calls this.
        /// </summary>
        void UpdateTitle()
        {
            if (Type == 1)
                this.Text = "MacroWorks 3-Multiple Configuration File Detected";
            else if (Type == 2)
                this.Text = "MacroWorks 3-Multiple Script Template Detected";
        }

        
        FormMain parent;
        MultiDeviceSelecter newSelector;

        public int ShowMe(FormMain _parent, int DevPID, List<string> RCs,byte type)
        {
            Type = type;
            UpdateTitle();
            // newSelector is created here but never used.
            newSelector = new MultiDeviceSelecter();
            parent = _parent;
            DisplayRCs(RCs, DevPID);
            ShowDialog(parent);

            return RCs.IndexOf(selectedRCpath);
        }

        /// <summary>
        /// Keys are copied in the list's sorted order, so each button's position matches the index
        /// IndexOfKey returns for its path.
        /// </summary>
        public int ShowMe(FormMain _parent, int DevPID, SortedList<string, string> RCs,byte type)
        {
            Type = type;
            UpdateTitle();
            newSelector = new MultiDeviceSelecter();
            parent = _parent;
            List<string> RCsKeys = new List<string>();
            foreach (KeyValuePair<string, string> item in RCs)
            {
                RCsKeys.Add(item.Key);
            }

            DisplayRCs(RCsKeys, DevPID);
            ShowDialog(parent);

            return RCs.IndexOfKey(selectedRCpath);

        }

        void DisplayRCs(List<string> RCs,int pid)
        {
            string extrainfo = Type == 1 ? " configuration " : " template script ";
            labelmsg.Text = "There are " + RCs.Count() + extrainfo+"files detected matching the device with PID: " + pid + Environment.NewLine + "Please select a file from the list below." + Environment.NewLine + Environment.NewLine + "Click the link to display the file in its folder.";
            Size rbtnSize = new Size(314, 17);
            int xdim = 10;
            int ydim = 5;

            int increment = 5;

            foreach (string path in RCs)
            {
                // Three GetDirectoryName calls climb to the great-grandparent folder, which is
                // then cut from the label: C:\a\b\c\f.xml gives C:\a and shows ...\b\c\f.xml.
                string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(path)));
                string filename = "..." + path.Replace(dir, "");
                RadioButton rbtn = new RadioButton();
                rbtn.Tag = path;
                rbtn.Text = filename;
                rbtn.Checked = false;
                rbtn.Location = new Point(xdim, ydim);
                rbtn.Size = rbtnSize;
                rbtn.AutoSize = false;
                rbtn.CheckedChanged += new EventHandler(radioButton_CheckedChanged);


                LinkLabel LL = new LinkLabel();
                LL.Tag = filename;
                LL.AutoSize = true;
                LL.Location = new Point(xdim+20+rbtn.Size.Width, ydim);
                LL.Text = "Show";
                // The whole Show text is one link whose data is the full path, which
                // LL_LinkClicked reads back.
                LL.Links.Add(0, LL.Text.ToString().Length, path);
                LL.LinkClicked += new LinkLabelLinkClickedEventHandler(LL_LinkClicked);

                // Each row moves down 17 + 5 = 22 pixels, so rows sit at y = 5, 27 and 49, and the
                // link sits at x = 10 + 20 + 314 = 344; the panel scrolls once rows pass its
                // height.
                ydim += rbtnSize.Height + increment;

                panel1.Controls.Add(LL);
                panel1.Controls.Add(rbtn);
            }

            List<RadioButton> checks = new List<RadioButton>();
            foreach (Control control in panel1.Controls)
            {
                if (control is RadioButton)
                {
                    RadioButton rdbtn = (RadioButton)control;
                    checks.Add(rdbtn);
                }
            }
            // Checking the first path's button fires radioButton_CheckedChanged, so a nonempty
            // list opens with a selection and OK enabled, while an empty list leaves OK disabled.
            if (checks.Count() > 0)
                checks[0].Checked = true;
        }

        void LL_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkLabel lnk = (LinkLabel)sender;
            lnk.Links[lnk.Links.IndexOf(e.Link)].Visited = true;

            // Hands the file's directory, not the file itself, to Process.Start.
            System.Diagnostics.Process.Start(Path.GetDirectoryName(e.Link.LinkData.ToString()));
        }
        void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            buttonOK.Enabled = true;
            selectedRCpath = rb.Tag.ToString();
        }
        /// <summary>
        /// Nothing to do here: the button's DialogResult of OK closes the dialog, and ShowMe then
        /// reads selectedRCpath.
        /// </summary>
        void buttonOK_Click(object sender, EventArgs e)
        {
            
        }

        void buttonCancel_Click(object sender, EventArgs e)
        {
            // An empty path makes ShowMe's lookup return -1 unless the collection holds an empty
            // string.
            selectedRCpath = "";
        }
    }
}
