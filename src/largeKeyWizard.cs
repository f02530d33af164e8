/*
 * A Windows Forms wizard that lets the user merge several physical keys on the active device into
 * one large key, undo such a merge, or clear every merge on the device. The choice page sends Next
 * to the add, remove or remove-all page. The add and remove pages start a timer that polls the
 * device on each tick and writes the names of buttons held down into a label. SET or UNSET stops
 * that timer and reads the names back from the label text. It maps them to CIDs and hands them to
 * the main form, using the smallest CID as master. Each action page leads to the finish page,
 * whose Back returns to the choice page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using ControlLib;

namespace MW3
{
    public class largeKeyWizard : System.Windows.Forms.Form
    {
        #region Form Variables
        //reference the Main Form
        private FormMain formMain;

        //wizard controls
        private System.Windows.Forms.GroupBox groupBox1;
        private Header header1;
        private ControlLib.Wizard wizardLargeKey;
        private InfoPage infoPageStart;
        private WizardPage wpStart;
        private WizardPage wpAdd;
        private WizardPage wpAddRemove;
        private System.Windows.Forms.RadioButton rbRemove;
        private System.Windows.Forms.RadioButton rbAdd;
        private Label labelAddMsg;
        private Header headerAdd;
        private WizardPage wpRemove;
        private Label labelButtons_add;
        /// <summary>
        /// Enabled when the add page is shown or Set Another is checked, and disabled by SET, by
        /// unchecking Set Another, or by a confirmed cancel. No Interval is set, so the Windows
        /// Forms default applies.
        /// </summary>
        private System.Windows.Forms.Timer timerAddButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button buttonSet;
        private System.Windows.Forms.Panel panel1;
        private Label labelConfirmAdd;
        private WizardPage wpFinish;
        private System.Windows.Forms.Panel panel2;
        private Label labelSlaveButtons_add;
        private Header headerRemove;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Panel panel3;
        private Label labelSlaveButtons_remove;
        private Label labelConfirmRemove;
        private System.Windows.Forms.Panel panel4;
        private Label labelButtons_remove;
        private System.Windows.Forms.Button buttonUnset;
        private Label labelRemoveMsg;
        /// <summary>
        /// Same lifecycle as timerAddButton, but driven by the remove page, UNSET and Remove
        /// Another.
        /// </summary>
        private System.Windows.Forms.Timer timerRemoveButton;
        private System.Windows.Forms.RadioButton rbRemoveAll;
        private WizardPage wpRemoveAll;
        private Label label2;
        private Header headerRemoveAll;
        private Label labelConfirmRemoveAll;
        private System.Windows.Forms.Button buttonRemoveAll;
        private InfoPage infoPageEnd;
        private System.Windows.Forms.CheckBox checkBoxAddAnother;
        private System.Windows.Forms.CheckBox checkBoxRemoveAnother;
        private System.ComponentModel.IContainer components = null;
        #endregion

        public largeKeyWizard(FormMain MainForm)
        {
            InitializeComponent();

            formMain = MainForm;
        }

        #region Wizard Page Event Handlers
        #region Page - Add/Remove
        /// <summary>
        /// Overrides the next page according to the selected radio button; rbAdd starts checked. If
        /// none were checked, e.Page is left as the wizard supplied it.
        /// </summary>
        private void wizardPageAddRemove_CloseFromNext(object sender, ControlLib.PageEventArgs e)
        {
            if (this.rbAdd.Checked)
            {
                e.Page = this.wpAdd;
                this.timerAddButton.Enabled = true;
            }
            else if (this.rbRemove.Checked)
            {
                this.timerRemoveButton.Enabled = true;
                e.Page = this.wpRemove;
            }
            else if (this.rbRemoveAll.Checked)
            {
                e.Page = this.wpRemoveAll;
            }
        } 
        #endregion

        #region Page - Add
        /// <summary>
        /// Rebuilds the pressed list from scratch on every tick, so a released key drops off the
        /// label at the next poll. Only buttons whose Name contains "Button" and whose state is
        /// Down count. The label text, one name per line, is the hand-off that buttonSet_Click
        /// later parses.
        /// </summary>
        private void timerAddButton_Tick(object sender, EventArgs e)
        {
            labelButtons_add.Text = "";

            List<XKButton> pressedKeys_add = new List<XKButton>();
            XKDevice xkDevice = FormMain.GetXKDevice(formMain.IM.actDevPID, formMain.IM.actDevUID, formMain.IM.actDevID);
            foreach (XKButton xkButton in xkDevice.XKControl.XKbutton)
            {
                if (xkButton.Name.Contains("Button") && xkButton.BS == ButtonState.Down)
                    pressedKeys_add.Add(xkButton);
            }
            // SET is shown only while at least one key is held, so a click normally finds names in
            // the label.
            if (pressedKeys_add.Count > 0) this.buttonSet.Visible = true;
            else this.buttonSet.Visible = false;

            foreach (var xkButton in pressedKeys_add)
            {
                labelButtons_add.Text += xkButton.Name + Environment.NewLine;
            }
        }

        /// <summary>
        /// Mirror of timerAddButton_Tick for the remove page; it feeds labelButtons_remove and
        /// toggles UNSET.
        /// </summary>
        private void timerRemoveButton_Tick(object sender, EventArgs e)
        {
            labelButtons_remove.Text = "";

            List<XKButton> pressedKeys_remove = new List<XKButton>();
            XKDevice xkDevice = FormMain.GetXKDevice(formMain.IM.actDevPID, formMain.IM.actDevUID, formMain.IM.actDevID);
            foreach (XKButton xkButton in xkDevice.XKControl.XKbutton)
            {
                if (xkButton.Name.Contains("Button") && xkButton.BS == ButtonState.Down)
                    pressedKeys_remove.Add(xkButton);
            }
            if (pressedKeys_remove.Count > 0) this.buttonUnset.Visible = true;
            else this.buttonUnset.Visible = false;

            foreach (var xkButton in pressedKeys_remove)
            {
                labelButtons_remove.Text += xkButton.Name + Environment.NewLine;
            }
        }

        /// <summary>
        /// The timer is stopped first so that a tick cannot rewrite labelButtons_add between
        /// parsing it here and replacing it with the master/slave summary below.
        /// </summary>
        private void buttonSet_Click(object sender, EventArgs e)
        {
            timerAddButton.Enabled = false;

            // The label text ends with a NewLine, so the split also yields a trailing empty
            // string. It matches only a button with an empty name, yet it is still appended as a
            // blank slave line further down.
            List<string> keyNames = new List<string>(System.Text.RegularExpressions.Regex.Split(labelButtons_add.Text, Environment.NewLine));
            List<int> keyCIDs = new List<int>();
            XKDevice xkDevice = FormMain.GetXKDevice(formMain.IM.actDevPID, formMain.IM.actDevUID, formMain.IM.actDevID);
            // Each listed name is matched against every button on the device. Example: held
            // Button5 (CID 5) and Button6 (CID 6) give keyCIDs [5, 6].
            foreach (XKButton xkButton in xkDevice.XKControl.XKbutton)
            {
                foreach (string keyName in keyNames)
                {
                    if (xkButton.Name == keyName)
                        keyCIDs.Add((int)xkButton.CID);
                }
            }
            // The lowest CID becomes the master; with [5, 6] the master is 5 and Button6 is listed
            // as a slave.
            int master_cid = this.MinValue(keyCIDs);
            string master_keyname = "";
            foreach (XKButton xkButton in xkDevice.XKControl.XKbutton)
            {
                if (xkButton.CID == master_cid)
                    master_keyname = xkButton.Name;
            }
            // -1 means no listed name matched a button. The method then returns with the timer
            // already stopped and nothing sent to the main form.
            if (master_cid < 0) return;

            
            System.Text.StringBuilder master = new System.Text.StringBuilder();
            System.Text.StringBuilder slaves = new System.Text.StringBuilder();
            master.AppendLine("MASTER KEY:");
            master.AppendLine(master_keyname);
            slaves.AppendLine("SLAVE KEYS:");
            foreach (string keyName in keyNames)
            {
                if (keyName != master_keyname)
                    slaves.AppendLine(keyName);
            }
            labelButtons_add.Text = master.ToString();
            labelSlaveButtons_add.Text = slaves.ToString();
            // The CID array still contains the master, which is also passed separately.
            formMain.AddMultiKey(xkDevice, keyCIDs.ToArray(), master_cid);

            labelConfirmAdd.Visible = true;
            // The checkbox is reset so the user can opt in to setting another large key. Next
            // becomes available only after a successful set.
            checkBoxAddAnother.Checked = false;
            checkBoxAddAnother.Visible = true;
            wizardLargeKey.NextEnabled = true;
        }

        /// <summary>
        /// Same parse and master choice as buttonSet_Click. The master here only labels the
        /// display, because RemoveMultiKey receives just the CID array.
        /// </summary>
        private void buttonUnset_Click(object sender, EventArgs e)
        {
            timerRemoveButton.Enabled = false;

            List<string> keyNames = new List<string>(System.Text.RegularExpressions.Regex.Split(labelButtons_remove.Text, Environment.NewLine));
            List<int> keyCIDs = new List<int>();
            XKDevice xkDevice = FormMain.GetXKDevice(formMain.IM.actDevPID, formMain.IM.actDevUID, formMain.IM.actDevID);
            foreach (XKButton xkButton in xkDevice.XKControl.XKbutton)
            {
                foreach (string keyName in keyNames)
                {
                    if (xkButton.Name == keyName)
                        keyCIDs.Add((int)xkButton.CID);
                }
            }
            int master_cid = this.MinValue(keyCIDs);
            string master_keyname = "";
            foreach (XKButton xkButton in xkDevice.XKControl.XKbutton)
            {
                if (xkButton.CID == master_cid)
                    master_keyname = xkButton.Name;
            }
            if (master_cid < 0) return;


           System.Text.StringBuilder master = new System.Text.StringBuilder();
           System.Text.StringBuilder slaves = new System.Text.StringBuilder();
            master.AppendLine("MASTER KEY:");
            master.AppendLine(master_keyname);
            slaves.AppendLine("SLAVE KEYS:");
            foreach (string keyName in keyNames)
            {
                if (keyName != master_keyname)
                    slaves.AppendLine(keyName);
            }
            labelButtons_remove.Text = master.ToString();
            labelSlaveButtons_remove.Text = slaves.ToString();
            formMain.RemoveMultiKey(xkDevice, keyCIDs.ToArray());

            labelConfirmRemove.Visible = true;
            checkBoxRemoveAnother.Checked = false;
            checkBoxRemoveAnother.Visible = true;
            wizardLargeKey.NextEnabled = true;
        }

        /// <summary>
        /// Acts immediately on the active device with no confirmation, then unlocks Next.
        /// </summary>
        private void buttonRemoveAll_Click(object sender, EventArgs e)
        {
            XKDevice xkDevice = FormMain.GetXKDevice(formMain.IM.actDevPID, formMain.IM.actDevUID, formMain.IM.actDevID);
            formMain.RemoveAllMultiKeys(xkDevice);
            labelConfirmRemoveAll.Visible = true;
            wizardLargeKey.NextEnabled = true;
        }

        /// <summary>
        /// Linear scan for the smallest value, returning -1 for an empty list. Example: [7, 3, 9]
        /// starts at 7, drops to 3, and returns 3.
        /// </summary>
        private int MinValue(List<int> Array)
        {
            if (Array.Count() == 0) return -1;
            else
            {
                int min = Array[0];
                for (int x = 1; x < Array.Count; x++)
                {
                    if (Array[x] < min)
                        min = Array[x];
                }
                return min;
            }
        }


        /// <summary>
        /// Resets the add page to its waiting state and restarts polling. Next stays disabled until
        /// buttonSet_Click succeeds.
        /// </summary>
        private void wpAdd_ShowFromNext(object sender, EventArgs e)
        {
            this.buttonSet.Visible = false;
            this.timerAddButton.Enabled = true;
            this.wizardLargeKey.NextEnabled = false;
            this.labelConfirmAdd.Visible = false;
            this.labelButtons_add.Text = "";
            this.labelSlaveButtons_add.Text = "";
        }

        /// <summary>
        /// Same reset as wpAdd_ShowFromNext, applied when the page is reached by Back.
        /// </summary>
        private void wpAdd_ShowFromBack(object sender, EventArgs e)
        {
            this.buttonSet.Visible = false;
            this.timerAddButton.Enabled = true;
            this.wizardLargeKey.NextEnabled = false;
            this.labelConfirmAdd.Visible = false;
            this.labelButtons_add.Text = "";
            this.labelSlaveButtons_add.Text = "";
        }

        /// <summary>
        /// Jumps past the remove pages, which sit after wpAdd in the page order.
        /// </summary>
        private void wpAdd_CloseFromNext(object sender, ControlLib.PageEventArgs e)
        {
            e.Page = this.wpFinish;
        }

        /// <summary>
        /// Back from the finish page always returns to the choice page, not to the action page that
        /// was used.
        /// </summary>
        private void wpFinish_CloseFromBack(object sender, ControlLib.PageEventArgs e)
        {
            e.Page = this.wpAddRemove;
        }

        #endregion

        #region Page - Remove
        private void wpRemove_CloseFromNext(object sender, ControlLib.PageEventArgs e)
        {
            e.Page = this.wpFinish;
        }

        /// <summary>
        /// Same reset as wpRemove_ShowFromNext: polling restarts, and Next waits for a successful
        /// UNSET.
        /// </summary>
        private void wpRemove_ShowFromBack(object sender, EventArgs e)
        {
            this.buttonUnset.Visible = false;
            this.timerRemoveButton.Enabled = true;
            this.wizardLargeKey.NextEnabled = false;
            this.labelConfirmRemove.Visible = false;
            this.labelButtons_remove.Text = "";
            this.labelSlaveButtons_remove.Text = "";

        }

        private void wpRemove_ShowFromNext(object sender, EventArgs e)
        {
            this.buttonUnset.Visible = false;
            this.timerRemoveButton.Enabled = true;
            this.wizardLargeKey.NextEnabled = false;
            this.labelConfirmRemove.Visible = false;
            this.labelButtons_remove.Text = "";
            this.labelSlaveButtons_remove.Text = "";
        } 
        #endregion

        #region Page - Remove All
        /// <summary>
        /// Hides any earlier confirmation and locks Next until REMOVE ALL is clicked again.
        /// </summary>
        private void wpRemoveAll_ShowFromBack(object sender, EventArgs e)
        {
            this.wizardLargeKey.NextEnabled = false;
            this.labelConfirmRemoveAll.Visible = false;
        }
        private void wpRemoveAll_ShowFromNext(object sender, EventArgs e)
        {
            this.wizardLargeKey.NextEnabled = false;
            this.labelConfirmRemoveAll.Visible = false;
        }

        /// <summary>
        /// Jumps to the finish page from the last action page.
        /// </summary>
        private void wpRemoveAll_CloseFromNext(object sender, ControlLib.PageEventArgs e)
        {
            e.Page = this.wpFinish;
        } 
        #endregion
        #endregion

        #region Event Handlers
        /// <summary>
        /// Answering No sets e.Cancel to keep the wizard open. Otherwise both timers are stopped so
        /// that neither keeps polling the device.
        /// </summary>
        private void wizard1_CloseFromCancel(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MessageBox.Show(this, "Are you sure you want to close this?", "Wizard Cancelled", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
            {
                e.Cancel = true;
            }
            else
            {
                this.timerAddButton.Enabled = false;
                this.timerRemoveButton.Enabled = false;
            }
        }

        /// <summary>
        /// Runs however the form is closed and clears the static FormMain flag.
        /// </summary>
        private void MultiKeyWizard_FormClosed(object sender, FormClosedEventArgs e)
        {
            FormMain.largeKeySetMode = false;
        }

        private void MultiKeyWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Replaces the designer placeholder "instructions" text in both instruction labels when
        /// the form loads.
        /// </summary>
        private void MultiKeyWizard_Load(object sender, EventArgs e)
        {
            string msgAdd = string.Concat(
                    "1. Press and hold down the large key until all keys under the cap are listed in the", Environment.NewLine,
                    "    Pressed Keys window.", Environment.NewLine, Environment.NewLine,
                    "2. Click the SET button.", Environment.NewLine, Environment.NewLine,
                    "3. Click the Next button.");
            string msgRemove = string.Concat(
                    "1. Press and hold down all keys previously under the cap until they are listed in the", Environment.NewLine,
                    "    Pressed Keys window.", Environment.NewLine, Environment.NewLine,
                    "2. Click the UNSET button.", Environment.NewLine, Environment.NewLine,
                    "3. Click the Next button.");
            labelAddMsg.Text = msgAdd;
            labelRemoveMsg.Text = msgRemove;
        }

        /// <summary>
        /// Builds the start page text at load, inserting FormMain.APPNAME.
        /// </summary>
        private void infoPageStart_Load(object sender, EventArgs e)
        {
            string msg = "This wizard enables " + FormMain.APPNAME + " to locate tall, wide, or quad keys installed on your X-keys device." + Environment.NewLine + Environment.NewLine +
                "Please install the large keys on your X-keys device before continuing." + Environment.NewLine + Environment.NewLine + 
                "If you are using the wizard to remove or relocate large keys, please make these changes on your X-keys before continuing.";
            infoPageStart.PageText = msg;
        }

        /// <summary>
        /// Builds the finish page text at load. Its Back hint matches wpFinish_CloseFromBack, which
        /// returns to the choice page.
        /// </summary>
        private void infoPageEnd_Load(object sender, EventArgs e)
        {
            string msg = "The procedure was successful!" + Environment.NewLine + Environment.NewLine + 
                    "Click Finish to exit the wizard and return to " + FormMain.APPNAME + '.' + Environment.NewLine + Environment.NewLine +
                        "Click Back to add or remove another large key.";
            infoPageEnd.PageText = msg;
        }
        #endregion

        private void wizardLargeKey_Load(object sender, EventArgs e)
        {

        }

        private void wpAdd_CloseFromBack(object sender, ControlLib.PageEventArgs e)
        {

        }

        /// <summary>
        /// Checking restarts polling and clears the previous result so a new group can be captured;
        /// Next stays enabled. Unchecking only stops the timer.
        /// </summary>
        private void checkBoxAddAnother_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxAddAnother.Checked)
            {
                this.timerAddButton.Enabled = true;
                this.labelButtons_add.Text = "";
                this.labelSlaveButtons_add.Text = "";
                this.labelConfirmAdd.Visible = false;
            }
            else
            {
                this.timerAddButton.Enabled = false;
            }
        }

        /// <summary>
        /// Same behaviour as checkBoxAddAnother_CheckedChanged for the remove page.
        /// </summary>
        private void checkBoxRemoveAnother_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxRemoveAnother.Checked)
            {
                this.timerRemoveButton.Enabled = true;
                this.labelButtons_remove.Text = "";
                this.labelSlaveButtons_remove.Text = "";
                this.labelConfirmRemove.Visible = false;
            }
            else
            {
                this.timerRemoveButton.Enabled = false;
            }
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Both timers were created with the components container, so disposing it here releases
        /// them.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }



        /// <summary>
        /// Creates the controls and wires every handler used above. The Pages array sets the
        /// default order start, choice, add, remove, remove all, finish, which the CloseFromNext
        /// handlers override.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(largeKeyWizard));
            this.timerAddButton = new System.Windows.Forms.Timer(this.components);
            this.timerRemoveButton = new System.Windows.Forms.Timer(this.components);
            this.wizardLargeKey = new ControlLib.Wizard();
            this.wpAdd = new ControlLib.WizardPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxAddAnother = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelSlaveButtons_add = new System.Windows.Forms.Label();
            this.labelConfirmAdd = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelButtons_add = new System.Windows.Forms.Label();
            this.buttonSet = new System.Windows.Forms.Button();
            this.labelAddMsg = new System.Windows.Forms.Label();
            this.headerAdd = new ControlLib.Header();
            this.wpAddRemove = new ControlLib.WizardPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbRemoveAll = new System.Windows.Forms.RadioButton();
            this.rbRemove = new System.Windows.Forms.RadioButton();
            this.rbAdd = new System.Windows.Forms.RadioButton();
            this.header1 = new ControlLib.Header();
            this.wpStart = new ControlLib.WizardPage();
            this.infoPageStart = new ControlLib.InfoPage();
            this.wpFinish = new ControlLib.WizardPage();
            this.infoPageEnd = new ControlLib.InfoPage();
            this.wpRemoveAll = new ControlLib.WizardPage();
            this.labelConfirmRemoveAll = new System.Windows.Forms.Label();
            this.buttonRemoveAll = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.headerRemoveAll = new ControlLib.Header();
            this.wpRemove = new ControlLib.WizardPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxRemoveAnother = new System.Windows.Forms.CheckBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.labelSlaveButtons_remove = new System.Windows.Forms.Label();
            this.labelConfirmRemove = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.labelButtons_remove = new System.Windows.Forms.Label();
            this.buttonUnset = new System.Windows.Forms.Button();
            this.labelRemoveMsg = new System.Windows.Forms.Label();
            this.headerRemove = new ControlLib.Header();
            this.wizardLargeKey.SuspendLayout();
            this.wpAdd.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.wpAddRemove.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.wpStart.SuspendLayout();
            this.wpFinish.SuspendLayout();
            this.wpRemoveAll.SuspendLayout();
            this.wpRemove.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerAddButton
            // 
            this.timerAddButton.Tick += new System.EventHandler(this.timerAddButton_Tick);
            // 
            // timerRemoveButton
            // 
            this.timerRemoveButton.Tick += new System.EventHandler(this.timerRemoveButton_Tick);
            // 
            // wizardLargeKey
            // 
            this.wizardLargeKey.Controls.Add(this.wpAdd);
            this.wizardLargeKey.Controls.Add(this.wpAddRemove);
            this.wizardLargeKey.Controls.Add(this.wpStart);
            this.wizardLargeKey.Controls.Add(this.wpFinish);
            this.wizardLargeKey.Controls.Add(this.wpRemoveAll);
            this.wizardLargeKey.Controls.Add(this.wpRemove);
            this.wizardLargeKey.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardLargeKey.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wizardLargeKey.Location = new System.Drawing.Point(0, 0);
            this.wizardLargeKey.Name = "wizardLargeKey";
            this.wizardLargeKey.Pages.AddRange(new ControlLib.WizardPage[] {
            this.wpStart,
            this.wpAddRemove,
            this.wpAdd,
            this.wpRemove,
            this.wpRemoveAll,
            this.wpFinish});
            this.wizardLargeKey.Size = new System.Drawing.Size(465, 321);
            this.wizardLargeKey.TabIndex = 0;
            this.wizardLargeKey.Load += new System.EventHandler(this.wizardLargeKey_Load);
            this.wizardLargeKey.CloseFromCancel += new System.ComponentModel.CancelEventHandler(this.wizard1_CloseFromCancel);
            // 
            // wpAdd
            // 
            this.wpAdd.Controls.Add(this.groupBox2);
            this.wpAdd.Controls.Add(this.labelAddMsg);
            this.wpAdd.Controls.Add(this.headerAdd);
            this.wpAdd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpAdd.IsFinishPage = false;
            this.wpAdd.Location = new System.Drawing.Point(0, 0);
            this.wpAdd.Name = "wpAdd";
            this.wpAdd.Size = new System.Drawing.Size(465, 273);
            this.wpAdd.TabIndex = 3;
            this.wpAdd.CloseFromNext += new ControlLib.PageEventHandler(this.wpAdd_CloseFromNext);
            this.wpAdd.CloseFromBack += new ControlLib.PageEventHandler(this.wpAdd_CloseFromBack);
            this.wpAdd.ShowFromBack += new System.EventHandler(this.wpAdd_ShowFromBack);
            this.wpAdd.ShowFromNext += new System.EventHandler(this.wpAdd_ShowFromNext);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxAddAnother);
            this.groupBox2.Controls.Add(this.panel2);
            this.groupBox2.Controls.Add(this.labelConfirmAdd);
            this.groupBox2.Controls.Add(this.panel1);
            this.groupBox2.Controls.Add(this.buttonSet);
            this.groupBox2.Location = new System.Drawing.Point(12, 177);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(441, 85);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Pressed Keys";
            // 
            // checkBoxAddAnother
            // 
            this.checkBoxAddAnother.AutoSize = true;
            this.checkBoxAddAnother.Location = new System.Drawing.Point(325, 52);
            this.checkBoxAddAnother.Name = "checkBoxAddAnother";
            this.checkBoxAddAnother.Size = new System.Drawing.Size(84, 17);
            this.checkBoxAddAnother.TabIndex = 8;
            this.checkBoxAddAnother.Text = "Set Another";
            this.checkBoxAddAnother.UseVisualStyleBackColor = true;
            this.checkBoxAddAnother.Visible = false;
            this.checkBoxAddAnother.CheckedChanged += new System.EventHandler(this.checkBoxAddAnother_CheckedChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.labelSlaveButtons_add);
            this.panel2.Location = new System.Drawing.Point(119, 22);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(100, 57);
            this.panel2.TabIndex = 7;
            // 
            // labelSlaveButtons_add
            // 
            this.labelSlaveButtons_add.AutoSize = true;
            this.labelSlaveButtons_add.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelSlaveButtons_add.Location = new System.Drawing.Point(0, 0);
            this.labelSlaveButtons_add.Name = "labelSlaveButtons_add";
            this.labelSlaveButtons_add.Size = new System.Drawing.Size(0, 13);
            this.labelSlaveButtons_add.TabIndex = 4;
            // 
            // labelConfirmAdd
            // 
            this.labelConfirmAdd.AutoSize = true;
            this.labelConfirmAdd.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelConfirmAdd.Location = new System.Drawing.Point(322, 31);
            this.labelConfirmAdd.Name = "labelConfirmAdd";
            this.labelConfirmAdd.Size = new System.Drawing.Size(59, 16);
            this.labelConfirmAdd.TabIndex = 7;
            this.labelConfirmAdd.Text = "Added !";
            this.labelConfirmAdd.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labelButtons_add);
            this.panel1.Location = new System.Drawing.Point(11, 22);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(100, 57);
            this.panel1.TabIndex = 6;
            // 
            // labelButtons_add
            // 
            this.labelButtons_add.AutoSize = true;
            this.labelButtons_add.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelButtons_add.Location = new System.Drawing.Point(0, 0);
            this.labelButtons_add.Name = "labelButtons_add";
            this.labelButtons_add.Size = new System.Drawing.Size(0, 13);
            this.labelButtons_add.TabIndex = 4;
            // 
            // buttonSet
            // 
            this.buttonSet.Location = new System.Drawing.Point(249, 31);
            this.buttonSet.Name = "buttonSet";
            this.buttonSet.Size = new System.Drawing.Size(47, 38);
            this.buttonSet.TabIndex = 5;
            this.buttonSet.Text = "SET";
            this.buttonSet.UseVisualStyleBackColor = true;
            this.buttonSet.Visible = false;
            this.buttonSet.Click += new System.EventHandler(this.buttonSet_Click);
            // 
            // labelAddMsg
            // 
            this.labelAddMsg.AutoSize = true;
            this.labelAddMsg.Location = new System.Drawing.Point(20, 80);
            this.labelAddMsg.Name = "labelAddMsg";
            this.labelAddMsg.Size = new System.Drawing.Size(62, 13);
            this.labelAddMsg.TabIndex = 1;
            this.labelAddMsg.Text = "instructions";
            // 
            // headerAdd
            // 
            this.headerAdd.BackColor = System.Drawing.SystemColors.Control;
            this.headerAdd.CausesValidation = false;
            this.headerAdd.Description = "Follow the instructions below to replace two or four keys on your X-keys layout wit" +
                "h one large key.  Add additional large keys by repeating this procedure. ";
            this.headerAdd.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerAdd.Image = ((System.Drawing.Image)(resources.GetObject("headerAdd.Image")));
            this.headerAdd.Location = new System.Drawing.Point(0, 0);
            this.headerAdd.Name = "headerAdd";
            this.headerAdd.Size = new System.Drawing.Size(465, 70);
            this.headerAdd.TabIndex = 0;
            this.headerAdd.Title = "Add Large Key";
            // 
            // wpAddRemove
            // 
            this.wpAddRemove.Controls.Add(this.groupBox1);
            this.wpAddRemove.Controls.Add(this.header1);
            this.wpAddRemove.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpAddRemove.IsFinishPage = false;
            this.wpAddRemove.Location = new System.Drawing.Point(0, 0);
            this.wpAddRemove.Name = "wpAddRemove";
            this.wpAddRemove.Size = new System.Drawing.Size(465, 273);
            this.wpAddRemove.TabIndex = 2;
            this.wpAddRemove.CloseFromNext += new ControlLib.PageEventHandler(this.wizardPageAddRemove_CloseFromNext);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbRemoveAll);
            this.groupBox1.Controls.Add(this.rbRemove);
            this.groupBox1.Controls.Add(this.rbAdd);
            this.groupBox1.Location = new System.Drawing.Point(33, 101);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(295, 119);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // rbRemoveAll
            // 
            this.rbRemoveAll.AutoSize = true;
            this.rbRemoveAll.Location = new System.Drawing.Point(57, 89);
            this.rbRemoveAll.Name = "rbRemoveAll";
            this.rbRemoveAll.Size = new System.Drawing.Size(140, 17);
            this.rbRemoveAll.TabIndex = 5;
            this.rbRemoveAll.Text = "Remove ALL Large Keys";
            this.rbRemoveAll.UseVisualStyleBackColor = true;
            // 
            // rbRemove
            // 
            this.rbRemove.AutoSize = true;
            this.rbRemove.Location = new System.Drawing.Point(57, 54);
            this.rbRemove.Name = "rbRemove";
            this.rbRemove.Size = new System.Drawing.Size(115, 17);
            this.rbRemove.TabIndex = 4;
            this.rbRemove.Text = "Remove Large Key";
            this.rbRemove.UseVisualStyleBackColor = true;
            // 
            // rbAdd
            // 
            this.rbAdd.AutoSize = true;
            this.rbAdd.Checked = true;
            this.rbAdd.Location = new System.Drawing.Point(57, 21);
            this.rbAdd.Name = "rbAdd";
            this.rbAdd.Size = new System.Drawing.Size(95, 17);
            this.rbAdd.TabIndex = 3;
            this.rbAdd.TabStop = true;
            this.rbAdd.Text = "Add Large Key";
            this.rbAdd.UseVisualStyleBackColor = true;
            // 
            // header1
            // 
            this.header1.BackColor = System.Drawing.SystemColors.Control;
            this.header1.CausesValidation = false;
            this.header1.Description = "Select Add or Remove option below and click Next.";
            this.header1.Dock = System.Windows.Forms.DockStyle.Top;
            this.header1.Image = ((System.Drawing.Image)(resources.GetObject("header1.Image")));
            this.header1.Location = new System.Drawing.Point(0, 0);
            this.header1.Name = "header1";
            this.header1.Size = new System.Drawing.Size(465, 70);
            this.header1.TabIndex = 0;
            this.header1.Title = "Add/Remove Large Key";
            // 
            // wpStart
            // 
            this.wpStart.Controls.Add(this.infoPageStart);
            this.wpStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpStart.IsFinishPage = false;
            this.wpStart.Location = new System.Drawing.Point(0, 0);
            this.wpStart.Name = "wpStart";
            this.wpStart.Size = new System.Drawing.Size(465, 273);
            this.wpStart.TabIndex = 1;
            // 
            // infoPageStart
            // 
            this.infoPageStart.BackColor = System.Drawing.Color.White;
            this.infoPageStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoPageStart.Image = ((System.Drawing.Image)(resources.GetObject("infoPageStart.Image")));
            this.infoPageStart.Location = new System.Drawing.Point(0, 0);
            this.infoPageStart.Name = "infoPageStart";
            this.infoPageStart.PageText = "";
            this.infoPageStart.PageTitle = "Large Key Wizard";
            this.infoPageStart.Size = new System.Drawing.Size(465, 273);
            this.infoPageStart.TabIndex = 1;
            this.infoPageStart.Load += new System.EventHandler(this.infoPageStart_Load);
            // 
            // wpFinish
            // 
            this.wpFinish.Controls.Add(this.infoPageEnd);
            this.wpFinish.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpFinish.IsFinishPage = true;
            this.wpFinish.Location = new System.Drawing.Point(0, 0);
            this.wpFinish.Name = "wpFinish";
            this.wpFinish.Size = new System.Drawing.Size(465, 273);
            this.wpFinish.TabIndex = 5;
            this.wpFinish.CloseFromBack += new ControlLib.PageEventHandler(this.wpFinish_CloseFromBack);
            // 
            // infoPageEnd
            // 
            this.infoPageEnd.BackColor = System.Drawing.Color.White;
            this.infoPageEnd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoPageEnd.Image = ((System.Drawing.Image)(resources.GetObject("infoPageEnd.Image")));
            this.infoPageEnd.Location = new System.Drawing.Point(0, 0);
            this.infoPageEnd.Name = "infoPageEnd";
            this.infoPageEnd.PageText = "";
            this.infoPageEnd.PageTitle = "Large Key Wizard";
            this.infoPageEnd.Size = new System.Drawing.Size(465, 273);
            this.infoPageEnd.TabIndex = 2;
            this.infoPageEnd.Load += new System.EventHandler(this.infoPageEnd_Load);
            // 
            // wpRemoveAll
            // 
            this.wpRemoveAll.Controls.Add(this.labelConfirmRemoveAll);
            this.wpRemoveAll.Controls.Add(this.buttonRemoveAll);
            this.wpRemoveAll.Controls.Add(this.label2);
            this.wpRemoveAll.Controls.Add(this.headerRemoveAll);
            this.wpRemoveAll.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpRemoveAll.IsFinishPage = false;
            this.wpRemoveAll.Location = new System.Drawing.Point(0, 0);
            this.wpRemoveAll.Name = "wpRemoveAll";
            this.wpRemoveAll.Size = new System.Drawing.Size(465, 273);
            this.wpRemoveAll.TabIndex = 6;
            this.wpRemoveAll.CloseFromNext += new ControlLib.PageEventHandler(this.wpRemoveAll_CloseFromNext);
            this.wpRemoveAll.ShowFromBack += new System.EventHandler(this.wpRemoveAll_ShowFromBack);
            this.wpRemoveAll.ShowFromNext += new System.EventHandler(this.wpRemoveAll_ShowFromNext);
            // 
            // labelConfirmRemoveAll
            // 
            this.labelConfirmRemoveAll.AutoSize = true;
            this.labelConfirmRemoveAll.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelConfirmRemoveAll.Location = new System.Drawing.Point(129, 151);
            this.labelConfirmRemoveAll.Name = "labelConfirmRemoveAll";
            this.labelConfirmRemoveAll.Size = new System.Drawing.Size(73, 16);
            this.labelConfirmRemoveAll.TabIndex = 9;
            this.labelConfirmRemoveAll.Text = "Removed!";
            this.labelConfirmRemoveAll.Visible = false;
            // 
            // buttonRemoveAll
            // 
            this.buttonRemoveAll.Location = new System.Drawing.Point(23, 140);
            this.buttonRemoveAll.Name = "buttonRemoveAll";
            this.buttonRemoveAll.Size = new System.Drawing.Size(79, 38);
            this.buttonRemoveAll.TabIndex = 8;
            this.buttonRemoveAll.Text = "REMOVE ALL";
            this.buttonRemoveAll.UseVisualStyleBackColor = true;
            this.buttonRemoveAll.Click += new System.EventHandler(this.buttonRemoveAll_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 103);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(280, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Hit the button to remove ALL multi-keys from this device.";
            // 
            // headerRemoveAll
            // 
            this.headerRemoveAll.BackColor = System.Drawing.SystemColors.Control;
            this.headerRemoveAll.CausesValidation = false;
            this.headerRemoveAll.Description = "This page enables you to remove all large keys from your X-keys device.";
            this.headerRemoveAll.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerRemoveAll.Image = ((System.Drawing.Image)(resources.GetObject("headerRemoveAll.Image")));
            this.headerRemoveAll.Location = new System.Drawing.Point(0, 0);
            this.headerRemoveAll.Name = "headerRemoveAll";
            this.headerRemoveAll.Size = new System.Drawing.Size(465, 70);
            this.headerRemoveAll.TabIndex = 2;
            this.headerRemoveAll.Title = "Remove All Large Keys";
            // 
            // wpRemove
            // 
            this.wpRemove.Controls.Add(this.groupBox3);
            this.wpRemove.Controls.Add(this.labelRemoveMsg);
            this.wpRemove.Controls.Add(this.headerRemove);
            this.wpRemove.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpRemove.IsFinishPage = false;
            this.wpRemove.Location = new System.Drawing.Point(0, 0);
            this.wpRemove.Name = "wpRemove";
            this.wpRemove.Size = new System.Drawing.Size(465, 273);
            this.wpRemove.TabIndex = 4;
            this.wpRemove.CloseFromNext += new ControlLib.PageEventHandler(this.wpRemove_CloseFromNext);
            this.wpRemove.ShowFromBack += new System.EventHandler(this.wpRemove_ShowFromBack);
            this.wpRemove.ShowFromNext += new System.EventHandler(this.wpRemove_ShowFromNext);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBoxRemoveAnother);
            this.groupBox3.Controls.Add(this.panel3);
            this.groupBox3.Controls.Add(this.labelConfirmRemove);
            this.groupBox3.Controls.Add(this.panel4);
            this.groupBox3.Controls.Add(this.buttonUnset);
            this.groupBox3.Location = new System.Drawing.Point(12, 177);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(441, 85);
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Pressed Keys";
            // 
            // checkBoxRemoveAnother
            // 
            this.checkBoxRemoveAnother.AutoSize = true;
            this.checkBoxRemoveAnother.Location = new System.Drawing.Point(327, 52);
            this.checkBoxRemoveAnother.Name = "checkBoxRemoveAnother";
            this.checkBoxRemoveAnother.Size = new System.Drawing.Size(107, 17);
            this.checkBoxRemoveAnother.TabIndex = 10;
            this.checkBoxRemoveAnother.Text = "Remove Another";
            this.checkBoxRemoveAnother.UseVisualStyleBackColor = true;
            this.checkBoxRemoveAnother.Visible = false;
            this.checkBoxRemoveAnother.CheckedChanged += new System.EventHandler(this.checkBoxRemoveAnother_CheckedChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.labelSlaveButtons_remove);
            this.panel3.Location = new System.Drawing.Point(116, 22);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(100, 57);
            this.panel3.TabIndex = 7;
            // 
            // labelSlaveButtons_remove
            // 
            this.labelSlaveButtons_remove.AutoSize = true;
            this.labelSlaveButtons_remove.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelSlaveButtons_remove.Location = new System.Drawing.Point(0, 0);
            this.labelSlaveButtons_remove.Name = "labelSlaveButtons_remove";
            this.labelSlaveButtons_remove.Size = new System.Drawing.Size(0, 13);
            this.labelSlaveButtons_remove.TabIndex = 4;
            // 
            // labelConfirmRemove
            // 
            this.labelConfirmRemove.AutoSize = true;
            this.labelConfirmRemove.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelConfirmRemove.Location = new System.Drawing.Point(324, 31);
            this.labelConfirmRemove.Name = "labelConfirmRemove";
            this.labelConfirmRemove.Size = new System.Drawing.Size(73, 16);
            this.labelConfirmRemove.TabIndex = 7;
            this.labelConfirmRemove.Text = "Removed!";
            this.labelConfirmRemove.Visible = false;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.labelButtons_remove);
            this.panel4.Location = new System.Drawing.Point(10, 22);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(100, 57);
            this.panel4.TabIndex = 6;
            // 
            // labelButtons_remove
            // 
            this.labelButtons_remove.AutoSize = true;
            this.labelButtons_remove.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelButtons_remove.Location = new System.Drawing.Point(0, 0);
            this.labelButtons_remove.Name = "labelButtons_remove";
            this.labelButtons_remove.Size = new System.Drawing.Size(0, 13);
            this.labelButtons_remove.TabIndex = 4;
            // 
            // buttonUnset
            // 
            this.buttonUnset.Location = new System.Drawing.Point(255, 31);
            this.buttonUnset.Name = "buttonUnset";
            this.buttonUnset.Size = new System.Drawing.Size(47, 38);
            this.buttonUnset.TabIndex = 5;
            this.buttonUnset.Text = "UNSET";
            this.buttonUnset.UseVisualStyleBackColor = true;
            this.buttonUnset.Click += new System.EventHandler(this.buttonUnset_Click);
            // 
            // labelRemoveMsg
            // 
            this.labelRemoveMsg.AutoSize = true;
            this.labelRemoveMsg.Location = new System.Drawing.Point(20, 80);
            this.labelRemoveMsg.Name = "labelRemoveMsg";
            this.labelRemoveMsg.Size = new System.Drawing.Size(62, 13);
            this.labelRemoveMsg.TabIndex = 6;
            this.labelRemoveMsg.Text = "instructions";
            // 
            // headerRemove
            // 
            this.headerRemove.BackColor = System.Drawing.SystemColors.Control;
            this.headerRemove.CausesValidation = false;
            this.headerRemove.Description = "Follow the instructions below to remove a large key from your X-keys layout.  Rem" +
                "ove additional large keys by repeating this procedure.";
            this.headerRemove.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerRemove.Image = ((System.Drawing.Image)(resources.GetObject("headerRemove.Image")));
            this.headerRemove.Location = new System.Drawing.Point(0, 0);
            this.headerRemove.Name = "headerRemove";
            this.headerRemove.Size = new System.Drawing.Size(465, 70);
            this.headerRemove.TabIndex = 1;
            this.headerRemove.Title = "Remove Large Key";
            // 
            // largeKeyWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(465, 321);
            this.Controls.Add(this.wizardLargeKey);
            this.Name = "largeKeyWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Large Key Wizard";
            this.Load += new System.EventHandler(this.MultiKeyWizard_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MultiKeyWizard_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MultiKeyWizard_FormClosing);
            this.wizardLargeKey.ResumeLayout(false);
            this.wpAdd.ResumeLayout(false);
            this.wpAdd.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.wpAddRemove.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.wpStart.ResumeLayout(false);
            this.wpFinish.ResumeLayout(false);
            this.wpRemoveAll.ResumeLayout(false);
            this.wpRemoveAll.PerformLayout();
            this.wpRemove.ResumeLayout(false);
            this.wpRemove.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
