/*
 * Lays out a fixed-size tool window for editing key macros, with no event handlers attached here.
 * Its only child is one panel holding the mode choices, the Record/Pause toggles, the
 * Save/Cancel/Clear buttons, read-only press and release text areas, and a details area with a key
 * log list and navigation buttons.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ControlLib;
using PIEHid32Net;

namespace MW3
{
	public class MacroProg : Form
	{
		/// <summary>
		/// Starts with Visible = false, so the form shows an empty client area until this panel's
		/// Visible is set to true.
		/// </summary>
		private Panel panelMacroEditDefaultControls;
		
		/// <summary>
		/// Giving Record and Pause their own container makes them a separate exclusive pair, apart
		/// from the mode radio buttons.
		/// </summary>
		private Panel panelRecPauseRB;
		private RadioButton rbRecord;
		private RadioButton rbPause;
		/// <summary>
		/// Hidden and unlabelled, but it shares a container with the mode buttons, so checking it
		/// clears all four visible modes.
		/// </summary>
		private RadioButton rb_dummy;
		private CheckBox checkBox_protect;
		private RadioButton rb_function;
		private RadioButton rb_text;
		private RadioButton rb_shortcut;
		/// <summary>
		/// Checked at design time, so Keystrokes is the mode on open.
		/// </summary>
		private RadioButton rb_keycapture;
		private System.Windows.Forms.Button buttonClearLine;
		private System.Windows.Forms.Button buttonClearAll;
		private System.Windows.Forms.Button BtnSave;
		private System.Windows.Forms.Button BtnCancel;
		private ExtendedPanel extendedPanelBasicView;
		private ExtendedPanel extendedPanelRelease;
		private SplitContainer splitContainerRelease;
		private MWRichTextBox textBox_release_descriptor;
		private MWRichTextBox textBox_release;
		private SplitContainer splitContainerPress;
		private MWRichTextBox textBox_press_descriptor;
		private MWRichTextBox textBox_press;
		private ExtendedPanel extendedPanelDetailView;
		private ListView ListView_KeyLog;
		private ColumnHeader columnHeader1;
		private ColumnHeader ColumnHeader_Key;
		private ColumnHeader ColumnHeader_KeyEvent;
		private ColumnHeader columnHeader_KeyScanCode;
		private GroupBox groupBoxNav;
		private System.Windows.Forms.Button buttonUP;
		private System.Windows.Forms.Button buttonDown;
		private System.Windows.Forms.Button buttonDelete;
		private CheckBox checkBoxSeparator;
		private Label Label_Key;
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		public MacroProg()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Disposes resources used by this form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The components container is released only when disposing is true.
			if (disposing) 
			{
				
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		void InitializeComponent()
		{
			this.panelMacroEditDefaultControls = new System.Windows.Forms.Panel();
			this.panelRecPauseRB = new System.Windows.Forms.Panel();
			this.rbRecord = new System.Windows.Forms.RadioButton();
			this.rbPause = new System.Windows.Forms.RadioButton();
			this.rb_dummy = new System.Windows.Forms.RadioButton();
			this.checkBox_protect = new System.Windows.Forms.CheckBox();
			this.rb_function = new System.Windows.Forms.RadioButton();
			this.rb_text = new System.Windows.Forms.RadioButton();
			this.rb_shortcut = new System.Windows.Forms.RadioButton();
			this.rb_keycapture = new System.Windows.Forms.RadioButton();
			this.buttonClearLine = new System.Windows.Forms.Button();
			this.buttonClearAll = new System.Windows.Forms.Button();
			this.BtnSave = new System.Windows.Forms.Button();
			this.BtnCancel = new System.Windows.Forms.Button();
			this.extendedPanelBasicView = new ControlLib.ExtendedPanel();
			this.extendedPanelRelease = new ControlLib.ExtendedPanel();
			this.splitContainerRelease = new System.Windows.Forms.SplitContainer();
			this.textBox_release_descriptor = new ControlLib.MWRichTextBox();
			this.textBox_release = new ControlLib.MWRichTextBox();
			this.splitContainerPress = new System.Windows.Forms.SplitContainer();
			this.textBox_press_descriptor = new ControlLib.MWRichTextBox();
			this.textBox_press = new ControlLib.MWRichTextBox();
			this.extendedPanelDetailView = new ControlLib.ExtendedPanel();
			this.ListView_KeyLog = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.ColumnHeader_Key = new System.Windows.Forms.ColumnHeader();
			this.ColumnHeader_KeyEvent = new System.Windows.Forms.ColumnHeader();
			this.columnHeader_KeyScanCode = new System.Windows.Forms.ColumnHeader();
			this.groupBoxNav = new System.Windows.Forms.GroupBox();
			this.buttonUP = new System.Windows.Forms.Button();
			this.buttonDown = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.checkBoxSeparator = new System.Windows.Forms.CheckBox();
			this.Label_Key = new System.Windows.Forms.Label();
			this.panelMacroEditDefaultControls.SuspendLayout();
			this.panelRecPauseRB.SuspendLayout();
			this.extendedPanelBasicView.SuspendLayout();
			this.extendedPanelRelease.SuspendLayout();
			this.splitContainerRelease.Panel1.SuspendLayout();
			this.splitContainerRelease.Panel2.SuspendLayout();
			this.splitContainerRelease.SuspendLayout();
			this.splitContainerPress.Panel1.SuspendLayout();
			this.splitContainerPress.Panel2.SuspendLayout();
			this.splitContainerPress.SuspendLayout();
			this.extendedPanelDetailView.SuspendLayout();
			this.groupBoxNav.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMacroEditDefaultControls
			// 
			this.panelMacroEditDefaultControls.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(194)))), ((int)(((byte)(213)))));
			this.panelMacroEditDefaultControls.Controls.Add(this.panelRecPauseRB);
			this.panelMacroEditDefaultControls.Controls.Add(this.rb_dummy);
			this.panelMacroEditDefaultControls.Controls.Add(this.checkBox_protect);
			this.panelMacroEditDefaultControls.Controls.Add(this.rb_function);
			this.panelMacroEditDefaultControls.Controls.Add(this.rb_text);
			this.panelMacroEditDefaultControls.Controls.Add(this.rb_shortcut);
			this.panelMacroEditDefaultControls.Controls.Add(this.rb_keycapture);
			this.panelMacroEditDefaultControls.Controls.Add(this.buttonClearLine);
			this.panelMacroEditDefaultControls.Controls.Add(this.buttonClearAll);
			this.panelMacroEditDefaultControls.Controls.Add(this.BtnSave);
			this.panelMacroEditDefaultControls.Controls.Add(this.BtnCancel);
			this.panelMacroEditDefaultControls.Controls.Add(this.extendedPanelBasicView);
			this.panelMacroEditDefaultControls.Controls.Add(this.extendedPanelDetailView);
			this.panelMacroEditDefaultControls.Controls.Add(this.Label_Key);
			this.panelMacroEditDefaultControls.Location = new System.Drawing.Point(-4, -2);
			this.panelMacroEditDefaultControls.Name = "panelMacroEditDefaultControls";
			this.panelMacroEditDefaultControls.Size = new System.Drawing.Size(437, 503);
			this.panelMacroEditDefaultControls.TabIndex = 1;
			this.panelMacroEditDefaultControls.TabStop = true;
			this.panelMacroEditDefaultControls.Visible = false;
			// 
			// panelRecPauseRB
			// 
			this.panelRecPauseRB.Controls.Add(this.rbRecord);
			this.panelRecPauseRB.Controls.Add(this.rbPause);
			this.panelRecPauseRB.Location = new System.Drawing.Point(154, 249);
			this.panelRecPauseRB.Name = "panelRecPauseRB";
			this.panelRecPauseRB.Size = new System.Drawing.Size(125, 33);
			this.panelRecPauseRB.TabIndex = 13;
			// 
			// rbRecord
			// 
			this.rbRecord.Appearance = System.Windows.Forms.Appearance.Button;
			this.rbRecord.BackColor = System.Drawing.SystemColors.Control;
			this.rbRecord.Location = new System.Drawing.Point(63, 5);
			this.rbRecord.Name = "rbRecord";
			this.rbRecord.Size = new System.Drawing.Size(55, 23);
			this.rbRecord.TabIndex = 1;
			this.rbRecord.TabStop = true;
			this.rbRecord.Text = "Record";
			this.rbRecord.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.rbRecord.UseVisualStyleBackColor = false;
			// 
			// rbPause
			// 
			this.rbPause.Appearance = System.Windows.Forms.Appearance.Button;
			this.rbPause.BackColor = System.Drawing.SystemColors.Control;
			this.rbPause.Location = new System.Drawing.Point(8, 5);
			this.rbPause.Name = "rbPause";
			this.rbPause.Size = new System.Drawing.Size(55, 23);
			this.rbPause.TabIndex = 0;
			this.rbPause.TabStop = true;
			this.rbPause.Text = "Pause";
			this.rbPause.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.rbPause.UseVisualStyleBackColor = false;
			// 
			// rb_dummy
			// 
			this.rb_dummy.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rb_dummy.Location = new System.Drawing.Point(333, 35);
			this.rb_dummy.Name = "rb_dummy";
			this.rb_dummy.Size = new System.Drawing.Size(14, 13);
			this.rb_dummy.TabIndex = 0;
			this.rb_dummy.UseVisualStyleBackColor = true;
			this.rb_dummy.Visible = false;
			// 
			// checkBox_protect
			// 
			this.checkBox_protect.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBox_protect.Location = new System.Drawing.Point(360, 33);
			this.checkBox_protect.Name = "checkBox_protect";
			this.checkBox_protect.Size = new System.Drawing.Size(66, 17);
			this.checkBox_protect.TabIndex = 0;
			this.checkBox_protect.TabStop = false;
			this.checkBox_protect.Text = "Protect";
			this.checkBox_protect.UseVisualStyleBackColor = true;
			this.checkBox_protect.Visible = false;
			// 
			// rb_function
			// 
			this.rb_function.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rb_function.Location = new System.Drawing.Point(255, 33);
			this.rb_function.Name = "rb_function";
			this.rb_function.Size = new System.Drawing.Size(72, 17);
			this.rb_function.TabIndex = 5;
			this.rb_function.TabStop = true;
			this.rb_function.Text = "Function";
			this.rb_function.UseVisualStyleBackColor = true;
			// 
			// rb_text
			// 
			this.rb_text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rb_text.Location = new System.Drawing.Point(111, 33);
			this.rb_text.Name = "rb_text";
			this.rb_text.Size = new System.Drawing.Size(50, 17);
			this.rb_text.TabIndex = 3;
			this.rb_text.TabStop = true;
			this.rb_text.Text = "Text";
			this.rb_text.UseVisualStyleBackColor = true;
			// 
			// rb_shortcut
			// 
			this.rb_shortcut.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rb_shortcut.Location = new System.Drawing.Point(174, 33);
			this.rb_shortcut.Name = "rb_shortcut";
			this.rb_shortcut.Size = new System.Drawing.Size(73, 17);
			this.rb_shortcut.TabIndex = 4;
			this.rb_shortcut.TabStop = true;
			this.rb_shortcut.Text = "Shortcut";
			this.rb_shortcut.UseVisualStyleBackColor = true;
			// 
			// rb_keycapture
			// 
			this.rb_keycapture.Checked = true;
			this.rb_keycapture.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rb_keycapture.Location = new System.Drawing.Point(16, 33);
			this.rb_keycapture.Name = "rb_keycapture";
			this.rb_keycapture.Size = new System.Drawing.Size(89, 17);
			this.rb_keycapture.TabIndex = 2;
			this.rb_keycapture.TabStop = true;
			this.rb_keycapture.Tag = "";
			this.rb_keycapture.Text = "Keystrokes";
			this.rb_keycapture.UseVisualStyleBackColor = true;
			// 
			// buttonClearLine
			// 
			this.buttonClearLine.BackColor = System.Drawing.SystemColors.Control;
			this.buttonClearLine.FlatAppearance.BorderSize = 0;
			this.buttonClearLine.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonClearLine.Location = new System.Drawing.Point(284, 254);
			this.buttonClearLine.Name = "buttonClearLine";
			this.buttonClearLine.Size = new System.Drawing.Size(73, 23);
			this.buttonClearLine.TabIndex = 11;
			this.buttonClearLine.Text = "Clear Line";
			this.buttonClearLine.UseVisualStyleBackColor = false;
			// 
			// buttonClearAll
			// 
			this.buttonClearAll.BackColor = System.Drawing.SystemColors.Control;
			this.buttonClearAll.FlatAppearance.BorderSize = 0;
			this.buttonClearAll.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonClearAll.Location = new System.Drawing.Point(361, 254);
			this.buttonClearAll.Name = "buttonClearAll";
			this.buttonClearAll.Size = new System.Drawing.Size(65, 23);
			this.buttonClearAll.TabIndex = 12;
			this.buttonClearAll.Text = "Clear All";
			this.buttonClearAll.UseVisualStyleBackColor = false;
			// 
			// BtnSave
			// 
			this.BtnSave.BackColor = System.Drawing.SystemColors.Control;
			this.BtnSave.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.BtnSave.Location = new System.Drawing.Point(14, 254);
			this.BtnSave.Margin = new System.Windows.Forms.Padding(2);
			this.BtnSave.Name = "BtnSave";
			this.BtnSave.Size = new System.Drawing.Size(65, 23);
			this.BtnSave.TabIndex = 8;
			this.BtnSave.Text = "Save";
			this.BtnSave.UseVisualStyleBackColor = false;
			// 
			// BtnCancel
			// 
			this.BtnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.BtnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.BtnCancel.Location = new System.Drawing.Point(83, 254);
			this.BtnCancel.Margin = new System.Windows.Forms.Padding(2);
			this.BtnCancel.Name = "BtnCancel";
			this.BtnCancel.Size = new System.Drawing.Size(65, 23);
			this.BtnCancel.TabIndex = 9;
			this.BtnCancel.Text = "Cancel";
			this.BtnCancel.UseVisualStyleBackColor = false;
			// 
			// extendedPanelBasicView
			// 
			this.extendedPanelBasicView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(194)))), ((int)(((byte)(213)))));
			this.extendedPanelBasicView.BorderColor = System.Drawing.Color.Gray;
			this.extendedPanelBasicView.CaptionBrush = ControlLib.BrushType.DefaultColor;
			this.extendedPanelBasicView.CaptionColorOne = System.Drawing.Color.DimGray;
			this.extendedPanelBasicView.CaptionColorTwo = System.Drawing.Color.Yellow;
			this.extendedPanelBasicView.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.extendedPanelBasicView.CaptionSize = 18;
			this.extendedPanelBasicView.CaptionText = "                                              On Press";
			this.extendedPanelBasicView.CaptionTextColor = System.Drawing.Color.WhiteSmoke;
			this.extendedPanelBasicView.Controls.Add(this.extendedPanelRelease);
			this.extendedPanelBasicView.Controls.Add(this.splitContainerPress);
			this.extendedPanelBasicView.CornerStyle = ControlLib.CornerStyle.Square;
			this.extendedPanelBasicView.DirectionCtrlColor = System.Drawing.Color.DarkGray;
			this.extendedPanelBasicView.DirectionCtrlHoverColor = System.Drawing.Color.Orange;
			this.extendedPanelBasicView.Location = new System.Drawing.Point(14, 54);
			this.extendedPanelBasicView.Name = "extendedPanelBasicView";
			this.extendedPanelBasicView.Size = new System.Drawing.Size(412, 191);
			this.extendedPanelBasicView.TabIndex = 6;
			this.extendedPanelBasicView.TabStop = true;
			// 
			// extendedPanelRelease
			// 
			this.extendedPanelRelease.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(194)))), ((int)(((byte)(213)))));
			this.extendedPanelRelease.BorderColor = System.Drawing.Color.Gray;
			this.extendedPanelRelease.CaptionBrush = ControlLib.BrushType.DefaultColor;
			this.extendedPanelRelease.CaptionColorOne = System.Drawing.Color.DimGray;
			this.extendedPanelRelease.CaptionColorTwo = System.Drawing.Color.Yellow;
			this.extendedPanelRelease.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.extendedPanelRelease.CaptionSize = 18;
			this.extendedPanelRelease.CaptionText = "                                             On Release";
			this.extendedPanelRelease.CaptionTextColor = System.Drawing.Color.WhiteSmoke;
			this.extendedPanelRelease.Controls.Add(this.splitContainerRelease);
			this.extendedPanelRelease.CornerStyle = ControlLib.CornerStyle.Square;
			this.extendedPanelRelease.DirectionCtrlColor = System.Drawing.Color.DarkGray;
			this.extendedPanelRelease.DirectionCtrlHoverColor = System.Drawing.Color.Orange;
			this.extendedPanelRelease.Location = new System.Drawing.Point(0, 95);
			this.extendedPanelRelease.Name = "extendedPanelRelease";
			this.extendedPanelRelease.Size = new System.Drawing.Size(412, 96);
			this.extendedPanelRelease.TabIndex = 7;
			this.extendedPanelRelease.TabStop = true;
			// 
			// splitContainerRelease
			// 
			this.splitContainerRelease.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitContainerRelease.Location = new System.Drawing.Point(0, 19);
			this.splitContainerRelease.Name = "splitContainerRelease";
			// 
			// splitContainerRelease.Panel1
			// 
			this.splitContainerRelease.Panel1.Controls.Add(this.textBox_release_descriptor);
			this.splitContainerRelease.Panel1MinSize = 55;
			// 
			// splitContainerRelease.Panel2
			// 
			this.splitContainerRelease.Panel2.Controls.Add(this.textBox_release);
			this.splitContainerRelease.Panel2MinSize = 100;
			this.splitContainerRelease.Size = new System.Drawing.Size(412, 77);
			this.splitContainerRelease.SplitterDistance = 55;
			this.splitContainerRelease.TabIndex = 0;
			this.splitContainerRelease.TabStop = false;
			this.splitContainerRelease.Tag = KeyState.Release;
			// 
			// textBox_release_descriptor
			// 
			this.textBox_release_descriptor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox_release_descriptor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.textBox_release_descriptor.HiglightColor = ControlLib.RtfColor.WhiteSmoke;
			this.textBox_release_descriptor.Location = new System.Drawing.Point(0, 0);
			this.textBox_release_descriptor.Name = "textBox_release_descriptor";
			this.textBox_release_descriptor.ReadOnly = true;
			this.textBox_release_descriptor.Size = new System.Drawing.Size(55, 77);
			this.textBox_release_descriptor.TabIndex = 0;
			this.textBox_release_descriptor.TabStop = false;
			this.textBox_release_descriptor.Tag = "Release";
			this.textBox_release_descriptor.Text = "";
			this.textBox_release_descriptor.TextColor = ControlLib.RtfColor.Black;
			this.textBox_release_descriptor.WordWrap = false;
			// 
			// textBox_release
			// 
			this.textBox_release.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox_release.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBox_release.HiglightColor = ControlLib.RtfColor.WhiteSmoke;
			this.textBox_release.Location = new System.Drawing.Point(0, 0);
			this.textBox_release.Name = "textBox_release";
			this.textBox_release.ReadOnly = true;
			this.textBox_release.Size = new System.Drawing.Size(353, 77);
			this.textBox_release.TabIndex = 1;
			this.textBox_release.Tag = KeyState.Release;
			this.textBox_release.Text = "";
			this.textBox_release.TextColor = ControlLib.RtfColor.Black;
			this.textBox_release.WordWrap = false;
			// 
			// splitContainerPress
			// 
			this.splitContainerPress.Location = new System.Drawing.Point(0, 19);
			this.splitContainerPress.Name = "splitContainerPress";
			// 
			// splitContainerPress.Panel1
			// 
			this.splitContainerPress.Panel1.Controls.Add(this.textBox_press_descriptor);
			this.splitContainerPress.Panel1MinSize = 55;
			// 
			// splitContainerPress.Panel2
			// 
			this.splitContainerPress.Panel2.Controls.Add(this.textBox_press);
			this.splitContainerPress.Panel2MinSize = 100;
			this.splitContainerPress.Size = new System.Drawing.Size(412, 74);
			this.splitContainerPress.SplitterDistance = 55;
			this.splitContainerPress.TabIndex = 0;
			this.splitContainerPress.TabStop = false;
			this.splitContainerPress.Tag = KeyState.Press;
			// 
			// textBox_press_descriptor
			// 
			this.textBox_press_descriptor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox_press_descriptor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.textBox_press_descriptor.HiglightColor = ControlLib.RtfColor.WhiteSmoke;
			this.textBox_press_descriptor.Location = new System.Drawing.Point(0, 0);
			this.textBox_press_descriptor.Name = "textBox_press_descriptor";
			this.textBox_press_descriptor.ReadOnly = true;
			this.textBox_press_descriptor.Size = new System.Drawing.Size(55, 74);
			this.textBox_press_descriptor.TabIndex = 0;
			this.textBox_press_descriptor.TabStop = false;
			this.textBox_press_descriptor.Tag = KeyState.Press;
			this.textBox_press_descriptor.Text = "";
			this.textBox_press_descriptor.TextColor = ControlLib.RtfColor.Black;
			this.textBox_press_descriptor.WordWrap = false;
			// 
			// textBox_press
			// 
			this.textBox_press.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox_press.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBox_press.HiglightColor = ControlLib.RtfColor.WhiteSmoke;
			this.textBox_press.Location = new System.Drawing.Point(0, 0);
			this.textBox_press.Name = "textBox_press";
			this.textBox_press.ReadOnly = true;
			this.textBox_press.Size = new System.Drawing.Size(353, 74);
			this.textBox_press.TabIndex = 0;
			this.textBox_press.Tag = KeyState.Press;
			this.textBox_press.Text = "";
			this.textBox_press.TextColor = ControlLib.RtfColor.Black;
			this.textBox_press.WordWrap = false;
			// 
			// extendedPanelDetailView
			// 
			this.extendedPanelDetailView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(194)))), ((int)(((byte)(213)))));
			this.extendedPanelDetailView.BorderColor = System.Drawing.Color.Gray;
			this.extendedPanelDetailView.CaptionBrush = ControlLib.BrushType.DefaultColor;
			this.extendedPanelDetailView.CaptionColorOne = System.Drawing.Color.DimGray;
			this.extendedPanelDetailView.CaptionColorTwo = System.Drawing.Color.Yellow;
			this.extendedPanelDetailView.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.extendedPanelDetailView.CaptionSize = 18;
			this.extendedPanelDetailView.CaptionText = "Details";
			this.extendedPanelDetailView.CaptionTextColor = System.Drawing.Color.WhiteSmoke;
			this.extendedPanelDetailView.Controls.Add(this.ListView_KeyLog);
			this.extendedPanelDetailView.Controls.Add(this.groupBoxNav);
			this.extendedPanelDetailView.Controls.Add(this.checkBoxSeparator);
			this.extendedPanelDetailView.CornerStyle = ControlLib.CornerStyle.Square;
			this.extendedPanelDetailView.DirectionCtrlColor = System.Drawing.Color.DarkGray;
			this.extendedPanelDetailView.DirectionCtrlHoverColor = System.Drawing.Color.Orange;
			this.extendedPanelDetailView.Location = new System.Drawing.Point(15, 284);
			this.extendedPanelDetailView.Name = "extendedPanelDetailView";
			this.extendedPanelDetailView.Size = new System.Drawing.Size(411, 206);
			this.extendedPanelDetailView.TabIndex = 0;
			// 
			// ListView_KeyLog
			// 
			this.ListView_KeyLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.columnHeader1,
									this.ColumnHeader_Key,
									this.ColumnHeader_KeyEvent,
									this.columnHeader_KeyScanCode});
			this.ListView_KeyLog.Location = new System.Drawing.Point(11, 29);
			this.ListView_KeyLog.Name = "ListView_KeyLog";
			this.ListView_KeyLog.Size = new System.Drawing.Size(323, 162);
			this.ListView_KeyLog.TabIndex = 0;
			this.ListView_KeyLog.TabStop = false;
			this.ListView_KeyLog.UseCompatibleStateImageBehavior = false;
			this.ListView_KeyLog.View = System.Windows.Forms.View.Details;
			this.ListView_KeyLog.Visible = false;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Count";
			this.columnHeader1.Width = 46;
			// 
			// ColumnHeader_Key
			// 
			this.ColumnHeader_Key.Text = "Key";
			this.ColumnHeader_Key.Width = 107;
			// 
			// ColumnHeader_KeyEvent
			// 
			this.ColumnHeader_KeyEvent.Text = "Key State";
			this.ColumnHeader_KeyEvent.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.ColumnHeader_KeyEvent.Width = 86;
			// 
			// columnHeader_KeyScanCode
			// 
			this.columnHeader_KeyScanCode.Text = "Scan Code";
			this.columnHeader_KeyScanCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnHeader_KeyScanCode.Width = 78;
			// 
			// groupBoxNav
			// 
			this.groupBoxNav.Controls.Add(this.buttonUP);
			this.groupBoxNav.Controls.Add(this.buttonDown);
			this.groupBoxNav.Controls.Add(this.buttonDelete);
			this.groupBoxNav.Enabled = false;
			this.groupBoxNav.Location = new System.Drawing.Point(345, 50);
			this.groupBoxNav.Name = "groupBoxNav";
			this.groupBoxNav.Size = new System.Drawing.Size(48, 141);
			this.groupBoxNav.TabIndex = 0;
			this.groupBoxNav.TabStop = false;
			this.groupBoxNav.Visible = false;
			// 
			// buttonUP
			// 
			this.buttonUP.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonUP.FlatAppearance.BorderSize = 0;
			this.buttonUP.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonUP.Image = global::MW3.Properties.Resources.arrow_upp;
			this.buttonUP.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonUP.Location = new System.Drawing.Point(9, 9);
			this.buttonUP.Name = "buttonUP";
			this.buttonUP.Size = new System.Drawing.Size(30, 40);
			this.buttonUP.TabIndex = 0;
			this.buttonUP.TabStop = false;
			this.buttonUP.Text = " ";
			this.buttonUP.UseVisualStyleBackColor = true;
			this.buttonUP.Visible = false;
			// 
			// buttonDown
			// 
			this.buttonDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonDown.FlatAppearance.BorderSize = 0;
			this.buttonDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonDown.Image = global::MW3.Properties.Resources.arrow_down;
			this.buttonDown.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonDown.Location = new System.Drawing.Point(9, 96);
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.Size = new System.Drawing.Size(30, 40);
			this.buttonDown.TabIndex = 0;
			this.buttonDown.TabStop = false;
			this.buttonDown.UseVisualStyleBackColor = true;
			this.buttonDown.Visible = false;
			// 
			// buttonDelete
			// 
			this.buttonDelete.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonDelete.FlatAppearance.BorderSize = 0;
			this.buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonDelete.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonDelete.Location = new System.Drawing.Point(9, 62);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(30, 33);
			this.buttonDelete.TabIndex = 0;
			this.buttonDelete.TabStop = false;
			this.buttonDelete.UseVisualStyleBackColor = true;
			// 
			// checkBoxSeparator
			// 
			this.checkBoxSeparator.AutoSize = true;
			this.checkBoxSeparator.Location = new System.Drawing.Point(363, 32);
			this.checkBoxSeparator.Name = "checkBoxSeparator";
			this.checkBoxSeparator.Size = new System.Drawing.Size(15, 14);
			this.checkBoxSeparator.TabIndex = 1;
			this.checkBoxSeparator.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.checkBoxSeparator.UseVisualStyleBackColor = true;
			// 
			// Label_Key
			// 
			this.Label_Key.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Label_Key.Location = new System.Drawing.Point(388, 447);
			this.Label_Key.Name = "Label_Key";
			this.Label_Key.Size = new System.Drawing.Size(36, 23);
			this.Label_Key.TabIndex = 0;
			this.Label_Key.Visible = false;
			// 
			// MacroProg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(432, 500);
			this.Controls.Add(this.panelMacroEditDefaultControls);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "MacroProg";
			this.Text = "Macro Programming Panel";
			this.panelMacroEditDefaultControls.ResumeLayout(false);
			this.panelRecPauseRB.ResumeLayout(false);
			this.extendedPanelBasicView.ResumeLayout(false);
			this.extendedPanelRelease.ResumeLayout(false);
			this.splitContainerRelease.Panel1.ResumeLayout(false);
			this.splitContainerRelease.Panel2.ResumeLayout(false);
			this.splitContainerRelease.ResumeLayout(false);
			this.splitContainerPress.Panel1.ResumeLayout(false);
			this.splitContainerPress.Panel2.ResumeLayout(false);
			this.splitContainerPress.ResumeLayout(false);
			this.extendedPanelDetailView.ResumeLayout(false);
			this.extendedPanelDetailView.PerformLayout();
			this.groupBoxNav.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
