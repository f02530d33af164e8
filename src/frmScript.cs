using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Interfaces;

namespace MW3
{
    /// <summary>
    /// The script editor (View > Advanced View): a tree of the keypads, the script of the chosen
    /// one to edit, a Build button and the build errors. A build writes the script file, compiles
    /// it and hands the new script to the keypad.
    /// </summary>
    public class frmScript : Form
    {
        private readonly FormMain main;
        private TreeView treeDevices;
        private TextBox textScript;
        private ListView listErrors;
        private System.Windows.Forms.Button buttonBuild;
        private Label labelStatus;

        /// <summary>
        /// True while the window is open for editing; FormMain then leaves it as it is.
        /// </summary>
        public bool editMode;

        public frmScript(FormMain f)
        {
            main = f;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            treeDevices = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false };
            textScript = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsTab = true, Font = new Font("Courier New", 9F) };
            listErrors = new ListView { Dock = DockStyle.Bottom, Height = 120, View = View.Details, FullRowSelect = true };
            listErrors.Columns.Add("Line", 50);
            listErrors.Columns.Add("Error", 70);
            listErrors.Columns.Add("Description", 600);
            buttonBuild = new System.Windows.Forms.Button { Text = "Build", Location = new Point(4, 4), Size = new Size(75, 23) };
            labelStatus = new Label { Location = new Point(90, 8), AutoSize = true };
            Panel panelTop = new Panel { Dock = DockStyle.Top, Height = 31 };
            panelTop.Controls.AddRange(new Control[] { buttonBuild, labelStatus });
            Controls.AddRange(new Control[] { textScript, listErrors, treeDevices, panelTop });

            treeDevices.AfterSelect += treeDevices_AfterSelect;
            buttonBuild.Click += buttonBuild_Click;
            listErrors.DoubleClick += listErrors_DoubleClick;
            FormClosing += frmScript_FormClosing;
            Text = FormMain.APPNAME + " - Script";
            Size = new Size(900, 650);
            StartPosition = FormStartPosition.CenterScreen;
        }

        public void FormHide()
        {
            Hide();
            editMode = false;
        }

        public void FormUnhide()
        {
            Show();
            WindowState = FormWindowState.Normal;
            BringToFront();
            editMode = true;
        }

        /// <summary>
        /// Takes the keypads out of the tree: the offline ones (opened from a script file) and/or the
        /// connected ones. They come back as they are selected or built.
        /// </summary>
        public void ClearScriptTreeTiew(bool offline, bool online)
        {
            for (int i = treeDevices.Nodes.Count - 1; i >= 0; i--)
            {
                int devId = ((int[])treeDevices.Nodes[i].Tag)[2];
                if ((offline && devId == -1) || (online && devId >= 0))
                    treeDevices.Nodes.RemoveAt(i);
            }
            if (treeDevices.SelectedNode == null)
            {
                textScript.Clear();
                listErrors.Items.Clear();
            }
        }

        /// <summary>
        /// Shows the keypad's script (its node is added when missing).
        /// </summary>
        public void SelectNode(int pid, int uid, int devId)
        {
            TreeNode node = DeviceNode(pid, uid, devId);
            if (treeDevices.SelectedNode == node) ShowScript(node);
            else treeDevices.SelectedNode = node;
        }

        /// <summary>
        /// Saves the keypad's script, compiles it and, when it compiles, gives the keypad the new
        /// script; otherwise shows the errors and the keypad keeps running its old one.
        /// </summary>
        public void ScriptBuild(int pid, int uid, int devId, string src)
        {
            XKDevice xkd = FormMain.GetXKDevice(pid, uid, devId);
            if (xkd == null) return;
            xkd.ScriptSource = src;
            if (xkd.ScriptPath != null)
                main.ScriptFileWrite(xkd.ScriptPath, false, Encoding.Unicode, src, true);

            string interfacesPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "interfaces.dll");
            CompilerResults results = Scripting.CompileScript(src, interfacesPath, Scripting.Languages.VB, true);
            if (results.Errors.Count == 0)
            {
                IScript script = (IScript)Scripting.FindInterface(results.CompiledAssembly, "IScript");
                if (xkd.ScriptInterface != null) xkd.ScriptInterface.ScriptUnload();
                main.DeviceScriptFinalize(script, src, pid, uid, devId);
                script.ScriptLoad();
                UpdateDevTWAfterSuccessBuild(pid, uid, devId, src);
            }
            else
            {
                if (!editMode) FormUnhide();
                ScriptBuildwithError(results, pid, uid, devId);
            }
        }

        /// <summary>
        /// Shows the keypad's script with its build errors: line, error number and text.
        /// </summary>
        public void ScriptBuildwithError(CompilerResults results, int pid, int uid, int devId)
        {
            TreeNode node = DeviceNode(pid, uid, devId);
            node.ForeColor = Color.Red;
            SelectNode(pid, uid, devId);
            listErrors.Items.Clear();
            foreach (CompilerError error in results.Errors)
                listErrors.Items.Add(new ListViewItem(new string[] { error.Line.ToString(), error.ErrorNumber, error.ErrorText }));
            labelStatus.Text = "Build failed: " + results.Errors.Count + " error(s)";
        }

        /// <summary>
        /// Marks the keypad's script as built and shows it when its node is the one selected.
        /// </summary>
        public void UpdateDevTWAfterSuccessBuild(int pid, int uid, int devId, string src)
        {
            TreeNode node = DeviceNode(pid, uid, devId);
            node.ForeColor = treeDevices.ForeColor;
            if (treeDevices.SelectedNode == node)
            {
                textScript.Text = src;
                listErrors.Items.Clear();
                labelStatus.Text = "Build succeeded";
            }
        }

        /// <summary>
        /// The tree node of a keypad, added when missing; its Tag is {pid, uid, devId}.
        /// </summary>
        private TreeNode DeviceNode(int pid, int uid, int devId)
        {
            foreach (TreeNode n in treeDevices.Nodes)
            {
                int[] ids = (int[])n.Tag;
                if (ids[0] == pid && ids[1] == uid && ids[2] == devId) return n;
            }
            XKDevice xkd = FormMain.GetXKDevice(pid, uid, devId);
            string name = xkd != null && !string.IsNullOrEmpty(xkd.DeviceName) ? xkd.DeviceName : "Script_" + pid;
            TreeNode node = new TreeNode(name + " | ID: " + uid) { Tag = new int[] { pid, uid, devId } };
            treeDevices.Nodes.Add(node);
            return node;
        }

        private void ShowScript(TreeNode node)
        {
            int[] ids = (int[])node.Tag;
            XKDevice xkd = FormMain.GetXKDevice(ids[0], ids[1], ids[2]);
            textScript.Text = xkd != null ? xkd.ScriptSource : "";
            listErrors.Items.Clear();
            labelStatus.Text = "";
        }

        private void treeDevices_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowScript(e.Node);
        }

        /// <summary>
        /// Builds the edited script of the selected keypad and, when the keypad is the one shown in
        /// the main window, reloads its macros from the script.
        /// </summary>
        private void buttonBuild_Click(object sender, EventArgs e)
        {
            if (treeDevices.SelectedNode == null) return;
            int[] ids = (int[])treeDevices.SelectedNode.Tag;
            // The scripts keep CRLF line ends; the box may give bare LF.
            ScriptBuild(ids[0], ids[1], ids[2], Regex.Replace(textScript.Text, "\r?\n", "\r\n"));
            XKDevice xkd = FormMain.GetXKDevice(ids[0], ids[1], ids[2]);
            if (xkd != null && ids[0] == FormMain.selecteDevPID && ids[1] == FormMain.selecteDevUID && ids[2] == FormMain.selecteDevID)
            {
                main.LoadMacros_HW_Script(xkd);
                main.LoadMacros_SW(xkd);
            }
        }

        /// <summary>
        /// Puts the caret on the line of the error.
        /// </summary>
        private void listErrors_DoubleClick(object sender, EventArgs e)
        {
            if (listErrors.SelectedItems.Count == 0) return;
            int line = Convert.ToInt32(listErrors.SelectedItems[0].Text) - 1;
            if (line < 0 || line >= textScript.Lines.Length) return;
            textScript.Select(textScript.GetFirstCharIndexFromLine(line), textScript.Lines[line].Length);
            textScript.ScrollToCaret();
            textScript.Focus();
        }

        /// <summary>
        /// Closing only hides the window; FormMain keeps using it.
        /// </summary>
        private void frmScript_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                FormHide();
            }
        }
    }
}
