using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ControlLib;
using MW3.Properties;
using PIEHid32Net;
using UtilityLibrary.Combos;

namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            sysTrayIcon = new System.Windows.Forms.NotifyIcon(components);
            contextMenuStripSysTray = new System.Windows.Forms.ContextMenuStrip(components);
            toolStripMenuItem_Header = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            toolStripMenuItem_About = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            toolStripMenuItem_Version = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            toolStripMenuItem_Exit = new System.Windows.Forms.ToolStripMenuItem();
            statusStrip1 = new System.Windows.Forms.StatusStrip();
            toolStripStatusLabelError = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            toolStripStatusLabelKeyboardLanguage = new System.Windows.Forms.ToolStripStatusLabel();
            menuStripTop = new System.Windows.Forms.MenuStrip();
            fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ImporttoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            SaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            AppytoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            ReadDevicetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            WriteTotoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            pPreviewtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            printStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            CloseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            layoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            CaptionViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            listToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            advancedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            RotatetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            hideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            functionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            macroPanelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            buttomToolStripToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            LargeKeyWizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            changeFontToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            changeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            defaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            gUIModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            softwareModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            hardwareModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            deviceModeConverterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            unitIDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            HelpMeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            advancedHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            CheckUpdateStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            aboutMacroworks3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            timerGUI = new System.Windows.Forms.Timer(components);
            timerMain = new System.Windows.Forms.Timer(components);
            panelForm = new System.Windows.Forms.Panel();
            panelFunctions = new System.Windows.Forms.Panel();
            button2 = new System.Windows.Forms.Button();
            panelFunctionTreeView = new System.Windows.Forms.Panel();
            button1 = new System.Windows.Forms.Button();
            buttonAppRefresh = new System.Windows.Forms.Button();
            textBoxtest = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            buttonExpandCollapse = new System.Windows.Forms.Button();
            panelMacroEdit = new System.Windows.Forms.Panel();
            panelMacroEditDefaultControls = new System.Windows.Forms.Panel();
            panelRecPauseRB = new System.Windows.Forms.Panel();
            rbRecord = new System.Windows.Forms.RadioButton();
            rbPause = new System.Windows.Forms.RadioButton();
            rb_dummy = new System.Windows.Forms.RadioButton();
            labelButtonName = new System.Windows.Forms.Label();
            checkBox_protect = new System.Windows.Forms.CheckBox();
            rb_function = new System.Windows.Forms.RadioButton();
            rb_text = new System.Windows.Forms.RadioButton();
            rb_shortcut = new System.Windows.Forms.RadioButton();
            rb_keycapture = new System.Windows.Forms.RadioButton();
            labelLayer = new System.Windows.Forms.Label();
            labelApp = new System.Windows.Forms.Label();
            buttonClearLine = new System.Windows.Forms.Button();
            buttonClearAll = new System.Windows.Forms.Button();
            BtnSave = new System.Windows.Forms.Button();
            BtnCancel = new System.Windows.Forms.Button();
            extendedPanelBasicView = new ControlLib.ExtendedPanel();
            extendedPanelRelease = new ControlLib.ExtendedPanel();
            splitContainerRelease = new System.Windows.Forms.SplitContainer();
            textBox_release_descriptor = new ControlLib.MWRichTextBox();
            textBox_release = new ControlLib.MWRichTextBox();
            splitContainerPress = new System.Windows.Forms.SplitContainer();
            textBox_press_descriptor = new ControlLib.MWRichTextBox();
            textBox_press = new ControlLib.MWRichTextBox();
            comboBoxApps = new ControlLib.ComboBoxEx();
            extendedPanelDetailView = new ControlLib.ExtendedPanel();
            ListView_KeyLog = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            ColumnHeader_Key = new System.Windows.Forms.ColumnHeader();
            ColumnHeader_KeyEvent = new System.Windows.Forms.ColumnHeader();
            columnHeader_KeyScanCode = new System.Windows.Forms.ColumnHeader();
            groupBoxNav = new System.Windows.Forms.GroupBox();
            buttonUP = new System.Windows.Forms.Button();
            buttonDown = new System.Windows.Forms.Button();
            buttonDelete = new System.Windows.Forms.Button();
            checkBoxSeparator = new System.Windows.Forms.CheckBox();
            comboBoxLayers = new ControlLib.ComboBoxEx();
            Label_Key = new System.Windows.Forms.Label();
            panelDeviceImg = new System.Windows.Forms.Panel();
            tabControlViews = new System.Windows.Forms.TabControl();
            tabPageLayoutView = new System.Windows.Forms.TabPage();
            IM = new ControlLib.ImageMap();
            tabPageZoomView = new System.Windows.Forms.TabPage();
            panel1 = new System.Windows.Forms.Panel();
            IMFull = new ControlLib.ImageMap();
            tabPageListView = new System.Windows.Forms.TabPage();
            comboBoxDevices = new ControlLib.ComboBoxEx();
            fsw_macro = new System.IO.FileSystemWatcher();
            dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            timerLabelBlink = new System.Windows.Forms.Timer(components);
            fontDialog1 = new System.Windows.Forms.FontDialog();
            MyPrintDocument = new System.Drawing.Printing.PrintDocument();
            fsw_plugin = new System.IO.FileSystemWatcher();
            labelScope = new System.Windows.Forms.Label();
            labelGUIMode = new System.Windows.Forms.Label();
            itemBindingSource = new System.Windows.Forms.BindingSource(components);
            treeComboScope = new UtilityLibrary.Combos.TreeCombo();
            KeyboardGlobalHook = new PIETools.UI.Input.PIKeyboardGlobalHook();
            contextMenuStripSysTray.SuspendLayout();
            statusStrip1.SuspendLayout();
            menuStripTop.SuspendLayout();
            panelForm.SuspendLayout();
            panelFunctions.SuspendLayout();
            panelMacroEdit.SuspendLayout();
            panelMacroEditDefaultControls.SuspendLayout();
            panelRecPauseRB.SuspendLayout();
            extendedPanelBasicView.SuspendLayout();
            extendedPanelRelease.SuspendLayout();
            splitContainerRelease.Panel1.SuspendLayout();
            splitContainerRelease.Panel2.SuspendLayout();
            splitContainerRelease.SuspendLayout();
            splitContainerPress.Panel1.SuspendLayout();
            splitContainerPress.Panel2.SuspendLayout();
            splitContainerPress.SuspendLayout();
            extendedPanelDetailView.SuspendLayout();
            groupBoxNav.SuspendLayout();
            panelDeviceImg.SuspendLayout();
            tabControlViews.SuspendLayout();
            tabPageLayoutView.SuspendLayout();
            tabPageZoomView.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(fsw_macro)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(fsw_plugin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(itemBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(KeyboardGlobalHook)).BeginInit();
            SuspendLayout();
            // 
            // sysTrayIcon
            // 
            sysTrayIcon.BalloonTipText = "balloontiptext";
            sysTrayIcon.BalloonTipTitle = "balloontiptitle";
            sysTrayIcon.ContextMenuStrip = contextMenuStripSysTray;
            sysTrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("sysTrayIcon.Icon")));
            sysTrayIcon.Text = "MacroWorks 3";
            sysTrayIcon.Visible = true;
            sysTrayIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(sysTrayIcon_MouseClick);
            sysTrayIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(sysTrayIcon_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            contextMenuStripSysTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripMenuItem_Header, toolStripSeparator1, toolStripSeparator2, toolStripMenuItem_About, toolStripSeparator3, toolStripMenuItem_Version, toolStripSeparator12, toolStripMenuItem_Exit });
            contextMenuStripSysTray.Name = "contextMenuStrip1";
            contextMenuStripSysTray.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            contextMenuStripSysTray.Size = new System.Drawing.Size(175, 116);
            // 
            // toolStripMenuItem_Header
            // 
            toolStripMenuItem_Header.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Header.Image")));
            toolStripMenuItem_Header.Name = "toolStripMenuItem_Header";
            toolStripMenuItem_Header.Size = new System.Drawing.Size(174, 22);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(171, 6);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(171, 6);
            // 
            // toolStripMenuItem_About
            // 
            toolStripMenuItem_About.Name = "toolStripMenuItem_About";
            toolStripMenuItem_About.Size = new System.Drawing.Size(174, 22);
            toolStripMenuItem_About.Text = "About...";
            toolStripMenuItem_About.Click += new System.EventHandler(toolStripMenuItem_About_Click);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(171, 6);
            // 
            // toolStripMenuItem_Version
            // 
            toolStripMenuItem_Version.Name = "toolStripMenuItem_Version";
            toolStripMenuItem_Version.Size = new System.Drawing.Size(174, 22);
            toolStripMenuItem_Version.Text = "Version 1.0.0.0";
            // 
            // toolStripSeparator12
            // 
            toolStripSeparator12.Name = "toolStripSeparator12";
            toolStripSeparator12.Size = new System.Drawing.Size(171, 6);
            // 
            // toolStripMenuItem_Exit
            // 
            toolStripMenuItem_Exit.Name = "toolStripMenuItem_Exit";
            toolStripMenuItem_Exit.Size = new System.Drawing.Size(174, 22);
            toolStripMenuItem_Exit.Text = "Exit MacroWorks 3";
            toolStripMenuItem_Exit.Click += new System.EventHandler(toolStripMenuItem_Exit_Click);
            // 
            // statusStrip1
            // 
            statusStrip1.AutoSize = false;
            statusStrip1.BackColor = SystemColors.Control;
            statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripStatusLabelError, toolStripStatusLabel1, toolStripProgressBar1, toolStripStatusLabelKeyboardLanguage });
            statusStrip1.Location = new System.Drawing.Point(5, 534);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.ShowItemToolTips = true;
            statusStrip1.Size = new System.Drawing.Size(1118, 22);
            statusStrip1.TabIndex = 0;
            statusStrip1.Text = "statusStrip1";
            statusStrip1.DoubleClick += new System.EventHandler(statusStrip1_DoubleClick);
            // 
            // toolStripStatusLabelError
            // 
            toolStripStatusLabelError.Name = "toolStripStatusLabelError";
            toolStripStatusLabelError.Size = new System.Drawing.Size(31, 17);
            toolStripStatusLabelError.Text = "Error";
            // 
            // toolStripStatusLabel1
            // 
            toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            toolStripStatusLabel1.Size = new System.Drawing.Size(972, 17);
            toolStripStatusLabel1.Spring = true;
            // 
            // toolStripProgressBar1
            // 
            toolStripProgressBar1.Name = "toolStripProgressBar1";
            toolStripProgressBar1.Size = new System.Drawing.Size(100, 16);
            toolStripProgressBar1.Visible = false;
            // 
            // toolStripStatusLabelKeyboardLanguage
            // 
            toolStripStatusLabelKeyboardLanguage.AutoToolTip = true;
            toolStripStatusLabelKeyboardLanguage.DoubleClickEnabled = true;
            toolStripStatusLabelKeyboardLanguage.Name = "toolStripStatusLabelKeyboardLanguage";
            toolStripStatusLabelKeyboardLanguage.Size = new System.Drawing.Size(100, 17);
            toolStripStatusLabelKeyboardLanguage.Text = "KeyboardLanguage";
            toolStripStatusLabelKeyboardLanguage.ToolTipText = "Displays the active keyboard language";
            toolStripStatusLabelKeyboardLanguage.Click += new System.EventHandler(toolStripStatusLabelKeyboardLanguage_Click);
            // 
            // menuStripTop
            // 
            menuStripTop.BackColor = System.Drawing.Color.LightSteelBlue;
            menuStripTop.Dock = System.Windows.Forms.DockStyle.None;
            menuStripTop.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { fileToolStripMenuItem, editToolStripMenuItem, viewToolStripMenuItem, toolsToolStripMenuItem, helpToolStripMenuItem });
            menuStripTop.Location = new System.Drawing.Point(5, 5);
            menuStripTop.Name = "menuStripTop";
            menuStripTop.Size = new System.Drawing.Size(205, 24);
            menuStripTop.TabIndex = 0;
            menuStripTop.Text = "menuStrip2";
            menuStripTop.MenuActivate += new System.EventHandler(menuStripTop_MenuActivate);
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { newToolStripMenuItem, openToolStripMenuItem, ImporttoolStripMenuItem, toolStripSeparator, SaveToolStripMenuItem, saveAsToolStripMenuItem, AppytoolStripMenuItem, toolStripSeparator9, ReadDevicetoolStripMenuItem, WriteTotoolStripMenuItem, toolStripSeparator13, pPreviewtoolStripMenuItem, printStripMenuItem, toolStripSeparator4, CloseToolStripMenuItem, exitToolStripMenuItem });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            fileToolStripMenuItem.Text = "File";
            // 
            // newToolStripMenuItem
            // 
            newToolStripMenuItem.Enabled = false;
            newToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("newToolStripMenuItem.Image")));
            newToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            newToolStripMenuItem.Name = "newToolStripMenuItem";
            newToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            newToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            newToolStripMenuItem.Text = "New";
            newToolStripMenuItem.Click += new System.EventHandler(newToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            openToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripMenuItem.Image")));
            openToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            openToolStripMenuItem.Name = "openToolStripMenuItem";
            openToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            openToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            openToolStripMenuItem.Text = "Open";
            openToolStripMenuItem.Click += new System.EventHandler(openToolStripMenuItem_Click);
            // 
            // ImporttoolStripMenuItem
            // 
            ImporttoolStripMenuItem.Name = "ImporttoolStripMenuItem";
            ImporttoolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            ImporttoolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            ImporttoolStripMenuItem.Text = "Import";
            ImporttoolStripMenuItem.Click += new System.EventHandler(ImporttoolStripMenuItem_Click);
            // 
            // toolStripSeparator
            // 
            toolStripSeparator.Name = "toolStripSeparator";
            toolStripSeparator.Size = new System.Drawing.Size(211, 6);
            // 
            // SaveToolStripMenuItem
            // 
            SaveToolStripMenuItem.Enabled = false;
            SaveToolStripMenuItem.Name = "SaveToolStripMenuItem";
            SaveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            SaveToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            SaveToolStripMenuItem.Text = "Save";
            SaveToolStripMenuItem.Click += new System.EventHandler(SaveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            saveAsToolStripMenuItem.Enabled = false;
            saveAsToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("saveAsToolStripMenuItem.Image")));
            saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            saveAsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) | System.Windows.Forms.Keys.S)));
            saveAsToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            saveAsToolStripMenuItem.Text = "Save As...";
            saveAsToolStripMenuItem.Click += new System.EventHandler(saveAsToolStripMenuItem_Click);
            // 
            // AppytoolStripMenuItem
            // 
            AppytoolStripMenuItem.Enabled = false;
            AppytoolStripMenuItem.Name = "AppytoolStripMenuItem";
            AppytoolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) | System.Windows.Forms.Keys.A)));
            AppytoolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            AppytoolStripMenuItem.Text = "Apply";
            AppytoolStripMenuItem.Click += new System.EventHandler(AppytoolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            toolStripSeparator9.Name = "toolStripSeparator9";
            toolStripSeparator9.Size = new System.Drawing.Size(211, 6);
            // 
            // ReadDevicetoolStripMenuItem
            // 
            ReadDevicetoolStripMenuItem.Name = "ReadDevicetoolStripMenuItem";
            ReadDevicetoolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            ReadDevicetoolStripMenuItem.Text = "Read Device";
            ReadDevicetoolStripMenuItem.Click += new System.EventHandler(ReadDevicetoolStripMenuItem_Click);
            // 
            // WriteTotoolStripMenuItem
            // 
            WriteTotoolStripMenuItem.Name = "WriteTotoolStripMenuItem";
            WriteTotoolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            WriteTotoolStripMenuItem.Text = "Write to Device";
            WriteTotoolStripMenuItem.Click += new System.EventHandler(WriteTotoolStripMenuItem_Click);
            // 
            // toolStripSeparator13
            // 
            toolStripSeparator13.Name = "toolStripSeparator13";
            toolStripSeparator13.Size = new System.Drawing.Size(211, 6);
            // 
            // pPreviewtoolStripMenuItem
            // 
            pPreviewtoolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("pPreviewtoolStripMenuItem.Image")));
            pPreviewtoolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            pPreviewtoolStripMenuItem.Name = "pPreviewtoolStripMenuItem";
            pPreviewtoolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            pPreviewtoolStripMenuItem.Text = "Print Preview";
            pPreviewtoolStripMenuItem.Click += new System.EventHandler(pPreviewtoolStripMenuItem_Click);
            // 
            // printStripMenuItem
            // 
            printStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("printStripMenuItem.Image")));
            printStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            printStripMenuItem.Name = "printStripMenuItem";
            printStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            printStripMenuItem.Size = new System.Drawing.Size(214, 22);
            printStripMenuItem.Text = "Print";
            printStripMenuItem.Click += new System.EventHandler(printStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new System.Drawing.Size(211, 6);
            // 
            // CloseToolStripMenuItem
            // 
            CloseToolStripMenuItem.Name = "CloseToolStripMenuItem";
            CloseToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            CloseToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            CloseToolStripMenuItem.Text = "Close GUI";
            CloseToolStripMenuItem.Click += new System.EventHandler(CloseToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
            exitToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            exitToolStripMenuItem.Text = "Exit MacroWorks 3";
            exitToolStripMenuItem.Click += new System.EventHandler(exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { undoToolStripMenuItem, redoToolStripMenuItem, toolStripSeparator6, cutToolStripMenuItem, copyToolStripMenuItem, pasteToolStripMenuItem, toolStripSeparator7, selectAllToolStripMenuItem });
            editToolStripMenuItem.Name = "editToolStripMenuItem";
            editToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            editToolStripMenuItem.Text = "Edit";
            // 
            // undoToolStripMenuItem
            // 
            undoToolStripMenuItem.Enabled = false;
            undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            undoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            undoToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            undoToolStripMenuItem.Text = "Undo";
            undoToolStripMenuItem.Click += new System.EventHandler(undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            redoToolStripMenuItem.Enabled = false;
            redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            redoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            redoToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            redoToolStripMenuItem.Text = "Redo";
            redoToolStripMenuItem.Click += new System.EventHandler(redoToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new System.Drawing.Size(164, 6);
            // 
            // cutToolStripMenuItem
            // 
            cutToolStripMenuItem.Enabled = false;
            cutToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("cutToolStripMenuItem.Image")));
            cutToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            cutToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            cutToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            cutToolStripMenuItem.Text = "Cut";
            cutToolStripMenuItem.Click += new System.EventHandler(cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            copyToolStripMenuItem.Enabled = false;
            copyToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripMenuItem.Image")));
            copyToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            copyToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            copyToolStripMenuItem.Text = "Copy";
            copyToolStripMenuItem.Click += new System.EventHandler(copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            pasteToolStripMenuItem.Enabled = false;
            pasteToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("pasteToolStripMenuItem.Image")));
            pasteToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            pasteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            pasteToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            pasteToolStripMenuItem.Text = "Paste";
            pasteToolStripMenuItem.Click += new System.EventHandler(pasteToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            toolStripSeparator7.Size = new System.Drawing.Size(164, 6);
            // 
            // selectAllToolStripMenuItem
            // 
            selectAllToolStripMenuItem.Enabled = false;
            selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            selectAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            selectAllToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            selectAllToolStripMenuItem.Text = "Select All";
            selectAllToolStripMenuItem.Click += new System.EventHandler(selectAllToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { layoutToolStripMenuItem, CaptionViewToolStripMenuItem, listToolStripMenuItem, toolStripSeparator5, advancedToolStripMenuItem, toolStripSeparator8, RotatetoolStripMenuItem });
            viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            viewToolStripMenuItem.Text = "View";
            // 
            // layoutToolStripMenuItem
            // 
            layoutToolStripMenuItem.Checked = true;
            layoutToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            layoutToolStripMenuItem.Name = "layoutToolStripMenuItem";
            layoutToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.V)));
            layoutToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            layoutToolStripMenuItem.Text = "Layout View";
            layoutToolStripMenuItem.Click += new System.EventHandler(layoutToolStripMenuItem_Click);
            // 
            // CaptionViewToolStripMenuItem
            // 
            CaptionViewToolStripMenuItem.Name = "CaptionViewToolStripMenuItem";
            CaptionViewToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Z)));
            CaptionViewToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            CaptionViewToolStripMenuItem.Text = "Caption View";
            CaptionViewToolStripMenuItem.Click += new System.EventHandler(ZoomViewToolStripMenuItem_Click);
            // 
            // listToolStripMenuItem
            // 
            listToolStripMenuItem.Name = "listToolStripMenuItem";
            listToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.L)));
            listToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            listToolStripMenuItem.Text = "List View";
            listToolStripMenuItem.Click += new System.EventHandler(listToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new System.Drawing.Size(223, 6);
            // 
            // advancedToolStripMenuItem
            // 
            advancedToolStripMenuItem.Name = "advancedToolStripMenuItem";
            advancedToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) | System.Windows.Forms.Keys.E)));
            advancedToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            advancedToolStripMenuItem.Text = "Advanced View";
            advancedToolStripMenuItem.Click += new System.EventHandler(advancedToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            toolStripSeparator8.Name = "toolStripSeparator8";
            toolStripSeparator8.Size = new System.Drawing.Size(223, 6);
            // 
            // RotatetoolStripMenuItem
            // 
            RotatetoolStripMenuItem.Enabled = false;
            RotatetoolStripMenuItem.Name = "RotatetoolStripMenuItem";
            RotatetoolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            RotatetoolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            RotatetoolStripMenuItem.Text = "Rotate";
            RotatetoolStripMenuItem.Click += new System.EventHandler(toolStripMenuItem1_Click);
            // 
            // toolsToolStripMenuItem
            // 
            toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { hideToolStripMenuItem, LargeKeyWizardToolStripMenuItem, changeFontToolStripMenuItem, gUIModeToolStripMenuItem, deviceModeConverterToolStripMenuItem, unitIDToolStripMenuItem });
            toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            toolsToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            toolsToolStripMenuItem.Text = "Tools";
            // 
            // hideToolStripMenuItem
            // 
            hideToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { functionsToolStripMenuItem, macroPanelToolStripMenuItem, buttomToolStripToolStripMenuItem });
            hideToolStripMenuItem.Name = "hideToolStripMenuItem";
            hideToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            hideToolStripMenuItem.Text = "Hide / Show";
            hideToolStripMenuItem.Visible = false;
            // 
            // functionsToolStripMenuItem
            // 
            functionsToolStripMenuItem.Name = "functionsToolStripMenuItem";
            functionsToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            functionsToolStripMenuItem.Text = "Functions Panel";
            functionsToolStripMenuItem.Click += new System.EventHandler(functionsToolStripMenuItem_Click);
            // 
            // macroPanelToolStripMenuItem
            // 
            macroPanelToolStripMenuItem.Name = "macroPanelToolStripMenuItem";
            macroPanelToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            macroPanelToolStripMenuItem.Text = "Macros";
            // 
            // buttomToolStripToolStripMenuItem
            // 
            buttomToolStripToolStripMenuItem.Name = "buttomToolStripToolStripMenuItem";
            buttomToolStripToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            buttomToolStripToolStripMenuItem.Text = "Buttom Tool Strip";
            // 
            // LargeKeyWizardToolStripMenuItem
            // 
            LargeKeyWizardToolStripMenuItem.Enabled = false;
            LargeKeyWizardToolStripMenuItem.Name = "LargeKeyWizardToolStripMenuItem";
            LargeKeyWizardToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            LargeKeyWizardToolStripMenuItem.Text = "Large Key Wizard";
            LargeKeyWizardToolStripMenuItem.Click += new System.EventHandler(LargeKeyWizardToolStripMenuItem_Click);
            // 
            // changeFontToolStripMenuItem
            // 
            changeFontToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { changeToolStripMenuItem, defaultToolStripMenuItem });
            changeFontToolStripMenuItem.Name = "changeFontToolStripMenuItem";
            changeFontToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            changeFontToolStripMenuItem.Text = "Font";
            // 
            // changeToolStripMenuItem
            // 
            changeToolStripMenuItem.Name = "changeToolStripMenuItem";
            changeToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            changeToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            changeToolStripMenuItem.Text = "Change";
            changeToolStripMenuItem.Click += new System.EventHandler(changeToolStripMenuItem_Click);
            // 
            // defaultToolStripMenuItem
            // 
            defaultToolStripMenuItem.Name = "defaultToolStripMenuItem";
            defaultToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            defaultToolStripMenuItem.Text = "Default";
            defaultToolStripMenuItem.Click += new System.EventHandler(defaultFontToolStripMenuItem_Click);
            // 
            // gUIModeToolStripMenuItem
            // 
            gUIModeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { softwareModeToolStripMenuItem, hardwareModeToolStripMenuItem });
            gUIModeToolStripMenuItem.Name = "gUIModeToolStripMenuItem";
            gUIModeToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            gUIModeToolStripMenuItem.Text = "GUI Mode";
            // 
            // softwareModeToolStripMenuItem
            // 
            softwareModeToolStripMenuItem.Checked = true;
            softwareModeToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            softwareModeToolStripMenuItem.Name = "softwareModeToolStripMenuItem";
            softwareModeToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            softwareModeToolStripMenuItem.Text = "Software Mode";
            softwareModeToolStripMenuItem.Click += new System.EventHandler(softwareModeToolStripMenuItem_Click);
            // 
            // hardwareModeToolStripMenuItem
            // 
            hardwareModeToolStripMenuItem.Name = "hardwareModeToolStripMenuItem";
            hardwareModeToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            hardwareModeToolStripMenuItem.Text = "Hardware Mode";
            hardwareModeToolStripMenuItem.Click += new System.EventHandler(hardwareModeToolStripMenuItem_Click);
            // 
            // deviceModeConverterToolStripMenuItem
            // 
            deviceModeConverterToolStripMenuItem.Name = "deviceModeConverterToolStripMenuItem";
            deviceModeConverterToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            deviceModeConverterToolStripMenuItem.Text = "Device Mode Converter";
            deviceModeConverterToolStripMenuItem.Click += new System.EventHandler(deviceModeConverterToolStripMenuItem_Click);
            // 
            // unitIDToolStripMenuItem
            // 
            unitIDToolStripMenuItem.Name = "unitIDToolStripMenuItem";
            unitIDToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            unitIDToolStripMenuItem.Text = "Unit ID Changer";
            unitIDToolStripMenuItem.Click += new System.EventHandler(unitIDToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { HelpMeToolStripMenuItem, advancedHelpToolStripMenuItem, toolStripSeparator11, CheckUpdateStripMenuItem, toolStripSeparator10, aboutMacroworks3ToolStripMenuItem });
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            helpToolStripMenuItem.Text = "Help";
            // 
            // HelpMeToolStripMenuItem
            // 
            HelpMeToolStripMenuItem.Name = "HelpMeToolStripMenuItem";
            HelpMeToolStripMenuItem.ShortcutKeys = Keys.F1;
            HelpMeToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            HelpMeToolStripMenuItem.Text = "Help";
            HelpMeToolStripMenuItem.Click += new System.EventHandler(HelpMeToolStripMenuItem_Click);
            // 
            // advancedHelpToolStripMenuItem
            // 
            advancedHelpToolStripMenuItem.Name = "advancedHelpToolStripMenuItem";
            advancedHelpToolStripMenuItem.ShortcutKeys = Keys.Alt | Keys.F1;
            advancedHelpToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            advancedHelpToolStripMenuItem.Text = "Advanced Help";
            advancedHelpToolStripMenuItem.Click += new System.EventHandler(advancedHelpToolStripMenuItem_Click);
            // 
            // toolStripSeparator11
            // 
            toolStripSeparator11.Name = "toolStripSeparator11";
            toolStripSeparator11.Size = new System.Drawing.Size(210, 6);
            // 
            // CheckUpdateStripMenuItem
            // 
            CheckUpdateStripMenuItem.Name = "CheckUpdateStripMenuItem";
            CheckUpdateStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U)));
            CheckUpdateStripMenuItem.Size = new System.Drawing.Size(213, 22);
            CheckUpdateStripMenuItem.Text = "Check for Updates";
            CheckUpdateStripMenuItem.Click += new System.EventHandler(CheckUpdateStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            toolStripSeparator10.Name = "toolStripSeparator10";
            toolStripSeparator10.Size = new System.Drawing.Size(210, 6);
            // 
            // aboutMacroworks3ToolStripMenuItem
            // 
            aboutMacroworks3ToolStripMenuItem.Name = "aboutMacroworks3ToolStripMenuItem";
            aboutMacroworks3ToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            aboutMacroworks3ToolStripMenuItem.Text = "About MacroWorks 3";
            aboutMacroworks3ToolStripMenuItem.Click += new System.EventHandler(aboutMacroworks3ToolStripMenuItem_Click);
            // 
            // timerGUI
            // 
            timerGUI.Enabled = true;
            timerGUI.Tick += new System.EventHandler(timerGUI_Tick);
            // 
            // timerMain
            // 
            timerMain.Interval = 500;
            timerMain.Tick += new System.EventHandler(timerMain_Tick);
            // 
            // panelForm
            // 
            panelForm.BackColor = System.Drawing.Color.DarkBlue;
            panelForm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panelForm.Controls.Add(panelFunctions);
            panelForm.Controls.Add(panelMacroEdit);
            panelForm.Controls.Add(panelDeviceImg);
            panelForm.Location = new System.Drawing.Point(5, 35);
            panelForm.Name = "panelForm";
            panelForm.Size = new System.Drawing.Size(1117, 496);
            panelForm.TabIndex = 1;
            panelForm.TabStop = true;
            panelForm.DoubleClick += new System.EventHandler(panelForm_DoubleClick);
            // 
            // panelFunctions
            // 
            panelFunctions.BackColor = System.Drawing.Color.LightSteelBlue;
            panelFunctions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panelFunctions.Controls.Add(button2);
            panelFunctions.Controls.Add(panelFunctionTreeView);
            panelFunctions.Controls.Add(button1);
            panelFunctions.Controls.Add(buttonAppRefresh);
            panelFunctions.Controls.Add(textBoxtest);
            panelFunctions.Controls.Add(label3);
            panelFunctions.Controls.Add(buttonExpandCollapse);
            panelFunctions.Location = new System.Drawing.Point(883, 3);
            panelFunctions.Name = "panelFunctions";
            panelFunctions.Size = new System.Drawing.Size(229, 486);
            panelFunctions.TabIndex = 2;
            panelFunctions.TabStop = true;
            // 
            // button2
            // 
            button2.Location = new System.Drawing.Point(89, 4);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(116, 23);
            button2.TabIndex = 0;
            button2.TabStop = false;
            button2.Text = "test stuff";
            button2.UseVisualStyleBackColor = true;
            button2.Visible = false;
            button2.Click += new System.EventHandler(button2_Click);
            // 
            // panelFunctionTreeView
            // 
            panelFunctionTreeView.Location = new System.Drawing.Point(6, 32);
            panelFunctionTreeView.Name = "panelFunctionTreeView";
            panelFunctionTreeView.Size = new System.Drawing.Size(218, 419);
            panelFunctionTreeView.TabIndex = 0;
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(15, 266);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(74, 23);
            button1.TabIndex = 0;
            button1.TabStop = false;
            button1.Text = "button1";
            button1.UseVisualStyleBackColor = true;
            button1.Visible = false;
            button1.Click += new System.EventHandler(button1_Click);
            // 
            // buttonAppRefresh
            // 
            buttonAppRefresh.BackgroundImage = Resources.refresh_icon;
            buttonAppRefresh.BackgroundImageLayout = ImageLayout.Zoom;
            buttonAppRefresh.ImeMode = ImeMode.NoControl;
            buttonAppRefresh.Location = new System.Drawing.Point(106, 267);
            buttonAppRefresh.Name = "buttonAppRefresh";
            buttonAppRefresh.Size = new System.Drawing.Size(22, 22);
            buttonAppRefresh.TabIndex = 0;
            buttonAppRefresh.TabStop = false;
            buttonAppRefresh.UseVisualStyleBackColor = true;
            buttonAppRefresh.Visible = false;
            buttonAppRefresh.Click += new System.EventHandler(buttonAppRefresh_Click);
            // 
            // textBoxtest
            // 
            textBoxtest.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            textBoxtest.Location = new System.Drawing.Point(13, 313);
            textBoxtest.Multiline = true;
            textBoxtest.Name = "textBoxtest";
            textBoxtest.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            textBoxtest.Size = new System.Drawing.Size(203, 138);
            textBoxtest.TabIndex = 0;
            textBoxtest.TabStop = false;
            textBoxtest.Visible = false;
            // 
            // label3
            // 
            label3.BackColor = System.Drawing.Color.LightSteelBlue;
            label3.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
            label3.ImeMode = ImeMode.NoControl;
            label3.Location = new System.Drawing.Point(12, 5);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(71, 22);
            label3.TabIndex = 0;
            label3.Text = "Functions";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonExpandCollapse
            // 
            buttonExpandCollapse.FlatStyle = System.Windows.Forms.FlatStyle.System;
            buttonExpandCollapse.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            buttonExpandCollapse.ImeMode = ImeMode.NoControl;
            buttonExpandCollapse.Location = new System.Drawing.Point(6, 457);
            buttonExpandCollapse.Name = "buttonExpandCollapse";
            buttonExpandCollapse.Size = new System.Drawing.Size(218, 22);
            buttonExpandCollapse.TabIndex = 1;
            buttonExpandCollapse.Text = "Expand";
            toolTip1.SetToolTip(buttonExpandCollapse, "Expands and collapses the Functions list");
            buttonExpandCollapse.UseVisualStyleBackColor = true;
            buttonExpandCollapse.Click += new System.EventHandler(buttonExpandCollapse_Click);
            // 
            // panelMacroEdit
            // 
            panelMacroEdit.BackColor = System.Drawing.Color.LightSteelBlue;
            panelMacroEdit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panelMacroEdit.Controls.Add(panelMacroEditDefaultControls);
            panelMacroEdit.Location = new System.Drawing.Point(453, 3);
            panelMacroEdit.Name = "panelMacroEdit";
            panelMacroEdit.Size = new System.Drawing.Size(424, 486);
            panelMacroEdit.TabIndex = 1;
            panelMacroEdit.TabStop = true;
            // 
            // panelMacroEditDefaultControls
            // 
            panelMacroEditDefaultControls.Controls.Add(panelRecPauseRB);
            panelMacroEditDefaultControls.Controls.Add(rb_dummy);
            panelMacroEditDefaultControls.Controls.Add(labelButtonName);
            panelMacroEditDefaultControls.Controls.Add(checkBox_protect);
            panelMacroEditDefaultControls.Controls.Add(rb_function);
            panelMacroEditDefaultControls.Controls.Add(rb_text);
            panelMacroEditDefaultControls.Controls.Add(rb_shortcut);
            panelMacroEditDefaultControls.Controls.Add(rb_keycapture);
            panelMacroEditDefaultControls.Controls.Add(labelLayer);
            panelMacroEditDefaultControls.Controls.Add(labelApp);
            panelMacroEditDefaultControls.Controls.Add(buttonClearLine);
            panelMacroEditDefaultControls.Controls.Add(buttonClearAll);
            panelMacroEditDefaultControls.Controls.Add(BtnSave);
            panelMacroEditDefaultControls.Controls.Add(BtnCancel);
            panelMacroEditDefaultControls.Controls.Add(extendedPanelBasicView);
            panelMacroEditDefaultControls.Controls.Add(comboBoxApps);
            panelMacroEditDefaultControls.Controls.Add(extendedPanelDetailView);
            panelMacroEditDefaultControls.Controls.Add(comboBoxLayers);
            panelMacroEditDefaultControls.Controls.Add(Label_Key);
            panelMacroEditDefaultControls.Location = new System.Drawing.Point(0, 0);
            panelMacroEditDefaultControls.Name = "panelMacroEditDefaultControls";
            panelMacroEditDefaultControls.Size = new System.Drawing.Size(422, 485);
            panelMacroEditDefaultControls.TabIndex = 0;
            panelMacroEditDefaultControls.TabStop = true;
            panelMacroEditDefaultControls.Visible = false;
            // 
            // panelRecPauseRB
            // 
            panelRecPauseRB.Controls.Add(rbRecord);
            panelRecPauseRB.Controls.Add(rbPause);
            panelRecPauseRB.Location = new System.Drawing.Point(145, 249);
            panelRecPauseRB.Name = "panelRecPauseRB";
            panelRecPauseRB.Size = new System.Drawing.Size(125, 33);
            panelRecPauseRB.TabIndex = 13;
            // 
            // rbRecord
            // 
            rbRecord.Appearance = System.Windows.Forms.Appearance.Button;
            rbRecord.BackColor = SystemColors.Control;
            rbRecord.Location = new System.Drawing.Point(63, 5);
            rbRecord.Name = "rbRecord";
            rbRecord.Size = new System.Drawing.Size(55, 23);
            rbRecord.TabIndex = 1;
            rbRecord.TabStop = true;
            rbRecord.Text = "Record";
            rbRecord.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            rbRecord.UseVisualStyleBackColor = false;
            rbRecord.CheckedChanged += new System.EventHandler(RecPause_CheckedChanged);
            // 
            // rbPause
            // 
            rbPause.Appearance = System.Windows.Forms.Appearance.Button;
            rbPause.BackColor = SystemColors.Control;
            rbPause.Location = new System.Drawing.Point(8, 5);
            rbPause.Name = "rbPause";
            rbPause.Size = new System.Drawing.Size(55, 23);
            rbPause.TabIndex = 0;
            rbPause.TabStop = true;
            rbPause.Text = "Pause";
            rbPause.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            rbPause.UseVisualStyleBackColor = false;
            rbPause.CheckedChanged += new System.EventHandler(RecPause_CheckedChanged);
            // 
            // rb_dummy
            // 
            rb_dummy.ImeMode = ImeMode.NoControl;
            rb_dummy.Location = new System.Drawing.Point(324, 35);
            rb_dummy.Name = "rb_dummy";
            rb_dummy.Size = new System.Drawing.Size(14, 13);
            rb_dummy.TabIndex = 0;
            rb_dummy.UseVisualStyleBackColor = true;
            rb_dummy.Visible = false;
            rb_dummy.CheckedChanged += new System.EventHandler(rb_dummy_CheckedChanged);
            // 
            // labelButtonName
            // 
            labelButtonName.BackColor = System.Drawing.Color.LightSteelBlue;
            labelButtonName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
            labelButtonName.ImeMode = ImeMode.NoControl;
            labelButtonName.Location = new System.Drawing.Point(3, 4);
            labelButtonName.Name = "labelButtonName";
            labelButtonName.Size = new System.Drawing.Size(78, 22);
            labelButtonName.TabIndex = 0;
            labelButtonName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBox_protect
            // 
            checkBox_protect.ImeMode = ImeMode.NoControl;
            checkBox_protect.Location = new System.Drawing.Point(351, 33);
            checkBox_protect.Name = "checkBox_protect";
            checkBox_protect.Size = new System.Drawing.Size(66, 17);
            checkBox_protect.TabIndex = 0;
            checkBox_protect.TabStop = false;
            checkBox_protect.Text = "Protect";
            checkBox_protect.UseVisualStyleBackColor = true;
            checkBox_protect.Visible = false;
            // 
            // rb_function
            // 
            rb_function.ImeMode = ImeMode.NoControl;
            rb_function.Location = new System.Drawing.Point(246, 33);
            rb_function.Name = "rb_function";
            rb_function.Size = new System.Drawing.Size(72, 17);
            rb_function.TabIndex = 5;
            rb_function.TabStop = true;
            rb_function.Text = "Function";
            rb_function.UseVisualStyleBackColor = true;
            rb_function.CheckedChanged += new System.EventHandler(rb_function_CheckedChanged);
            // 
            // rb_text
            // 
            rb_text.ImeMode = ImeMode.NoControl;
            rb_text.Location = new System.Drawing.Point(102, 33);
            rb_text.Name = "rb_text";
            rb_text.Size = new System.Drawing.Size(50, 17);
            rb_text.TabIndex = 3;
            rb_text.TabStop = true;
            rb_text.Text = "Text";
            rb_text.UseVisualStyleBackColor = true;
            rb_text.CheckedChanged += new System.EventHandler(rb_text_CheckedChanged);
            // 
            // rb_shortcut
            // 
            rb_shortcut.ImeMode = ImeMode.NoControl;
            rb_shortcut.Location = new System.Drawing.Point(165, 33);
            rb_shortcut.Name = "rb_shortcut";
            rb_shortcut.Size = new System.Drawing.Size(73, 17);
            rb_shortcut.TabIndex = 4;
            rb_shortcut.TabStop = true;
            rb_shortcut.Text = "Shortcut";
            rb_shortcut.UseVisualStyleBackColor = true;
            rb_shortcut.CheckedChanged += new System.EventHandler(rb_shortcut_CheckedChanged);
            // 
            // rb_keycapture
            // 
            rb_keycapture.Checked = true;
            rb_keycapture.ImeMode = ImeMode.NoControl;
            rb_keycapture.Location = new System.Drawing.Point(7, 33);
            rb_keycapture.Name = "rb_keycapture";
            rb_keycapture.Size = new System.Drawing.Size(89, 17);
            rb_keycapture.TabIndex = 2;
            rb_keycapture.TabStop = true;
            rb_keycapture.Tag = "";
            rb_keycapture.Text = "Keystrokes";
            rb_keycapture.UseVisualStyleBackColor = true;
            rb_keycapture.CheckedChanged += new System.EventHandler(rb_keycapture_CheckedChanged);
            // 
            // labelLayer
            // 
            labelLayer.BackColor = System.Drawing.Color.LightSteelBlue;
            labelLayer.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
            labelLayer.ImeMode = ImeMode.NoControl;
            labelLayer.Location = new System.Drawing.Point(83, 4);
            labelLayer.Name = "labelLayer";
            labelLayer.Size = new System.Drawing.Size(46, 22);
            labelLayer.TabIndex = 0;
            labelLayer.Text = "Layer";
            labelLayer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelApp
            // 
            labelApp.BackColor = System.Drawing.Color.LightSteelBlue;
            labelApp.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
            labelApp.ImeMode = ImeMode.NoControl;
            labelApp.Location = new System.Drawing.Point(229, 4);
            labelApp.Name = "labelApp";
            labelApp.Size = new System.Drawing.Size(32, 22);
            labelApp.TabIndex = 0;
            labelApp.Text = "App";
            labelApp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonClearLine
            // 
            buttonClearLine.BackColor = SystemColors.Control;
            buttonClearLine.FlatAppearance.BorderSize = 0;
            buttonClearLine.ImeMode = ImeMode.NoControl;
            buttonClearLine.Location = new System.Drawing.Point(275, 254);
            buttonClearLine.Name = "buttonClearLine";
            buttonClearLine.Size = new System.Drawing.Size(73, 23);
            buttonClearLine.TabIndex = 11;
            buttonClearLine.Text = "Clear Line";
            buttonClearLine.UseVisualStyleBackColor = false;
            buttonClearLine.Click += new System.EventHandler(buttonClearLine_Click);
            // 
            // buttonClearAll
            // 
            buttonClearAll.BackColor = SystemColors.Control;
            buttonClearAll.FlatAppearance.BorderSize = 0;
            buttonClearAll.ImeMode = ImeMode.NoControl;
            buttonClearAll.Location = new System.Drawing.Point(352, 254);
            buttonClearAll.Name = "buttonClearAll";
            buttonClearAll.Size = new System.Drawing.Size(65, 23);
            buttonClearAll.TabIndex = 12;
            buttonClearAll.Text = "Clear All";
            buttonClearAll.UseVisualStyleBackColor = false;
            buttonClearAll.Click += new System.EventHandler(buttonClearAll_Click);
            // 
            // BtnSave
            // 
            BtnSave.BackColor = SystemColors.Control;
            BtnSave.ImeMode = ImeMode.NoControl;
            BtnSave.Location = new System.Drawing.Point(5, 254);
            BtnSave.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            BtnSave.Name = "BtnSave";
            BtnSave.Size = new System.Drawing.Size(65, 23);
            BtnSave.TabIndex = 8;
            BtnSave.Text = "Save";
            BtnSave.UseVisualStyleBackColor = false;
            BtnSave.Click += new System.EventHandler(BtnSave_Click);
            // 
            // BtnCancel
            // 
            BtnCancel.BackColor = SystemColors.Control;
            BtnCancel.ImeMode = ImeMode.NoControl;
            BtnCancel.Location = new System.Drawing.Point(74, 254);
            BtnCancel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            BtnCancel.Name = "BtnCancel";
            BtnCancel.Size = new System.Drawing.Size(65, 23);
            BtnCancel.TabIndex = 9;
            BtnCancel.Text = "Cancel";
            BtnCancel.UseVisualStyleBackColor = false;
            BtnCancel.Click += new System.EventHandler(BtnCancel_Click);
            // 
            // extendedPanelBasicView
            // 
            extendedPanelBasicView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(194)))), ((int)(((byte)(213)))));
            extendedPanelBasicView.BorderColor = System.Drawing.Color.Gray;
            extendedPanelBasicView.CaptionBrush = ControlLib.BrushType.Vertical;
            extendedPanelBasicView.CaptionColorOne = System.Drawing.Color.DimGray;
            extendedPanelBasicView.CaptionColorTwo = System.Drawing.Color.Yellow;
            extendedPanelBasicView.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            extendedPanelBasicView.CaptionSize = 18;
            extendedPanelBasicView.CaptionText = "                                              On Press";
            extendedPanelBasicView.CaptionTextColor = System.Drawing.Color.WhiteSmoke;
            extendedPanelBasicView.Controls.Add(extendedPanelRelease);
            extendedPanelBasicView.Controls.Add(splitContainerPress);
            extendedPanelBasicView.CornerStyle = ControlLib.CornerStyle.NONE;
            extendedPanelBasicView.DirectionCtrlColor = System.Drawing.Color.DarkGray;
            extendedPanelBasicView.DirectionCtrlHoverColor = System.Drawing.Color.Orange;
            extendedPanelBasicView.Location = new System.Drawing.Point(5, 54);
            extendedPanelBasicView.Name = "extendedPanelBasicView";
            extendedPanelBasicView.Size = new System.Drawing.Size(412, 191);
            extendedPanelBasicView.TabIndex = 6;
            extendedPanelBasicView.TabStop = true;
            // 
            // extendedPanelRelease
            // 
            extendedPanelRelease.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(194)))), ((int)(((byte)(213)))));
            extendedPanelRelease.BorderColor = System.Drawing.Color.Gray;
            extendedPanelRelease.CaptionBrush = ControlLib.BrushType.Vertical;
            extendedPanelRelease.CaptionColorOne = System.Drawing.Color.DimGray;
            extendedPanelRelease.CaptionColorTwo = System.Drawing.Color.Yellow;
            extendedPanelRelease.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            extendedPanelRelease.CaptionSize = 18;
            extendedPanelRelease.CaptionText = "                                             On Release";
            extendedPanelRelease.CaptionTextColor = System.Drawing.Color.WhiteSmoke;
            extendedPanelRelease.Controls.Add(splitContainerRelease);
            extendedPanelRelease.CornerStyle = ControlLib.CornerStyle.NONE;
            extendedPanelRelease.DirectionCtrlColor = System.Drawing.Color.DarkGray;
            extendedPanelRelease.DirectionCtrlHoverColor = System.Drawing.Color.Orange;
            extendedPanelRelease.Location = new System.Drawing.Point(0, 95);
            extendedPanelRelease.Name = "extendedPanelRelease";
            extendedPanelRelease.Size = new System.Drawing.Size(412, 96);
            extendedPanelRelease.TabIndex = 7;
            extendedPanelRelease.TabStop = true;
            // 
            // splitContainerRelease
            // 
            splitContainerRelease.Dock = System.Windows.Forms.DockStyle.Bottom;
            splitContainerRelease.Location = new System.Drawing.Point(0, 19);
            splitContainerRelease.Name = "splitContainerRelease";
            // 
            // splitContainerRelease.Panel1
            // 
            splitContainerRelease.Panel1.Controls.Add(textBox_release_descriptor);
            splitContainerRelease.Panel1MinSize = 55;
            // 
            // splitContainerRelease.Panel2
            // 
            splitContainerRelease.Panel2.Controls.Add(textBox_release);
            splitContainerRelease.Panel2MinSize = 100;
            splitContainerRelease.Size = new System.Drawing.Size(412, 77);
            splitContainerRelease.SplitterDistance = 55;
            splitContainerRelease.TabIndex = 0;
            splitContainerRelease.TabStop = false;
            splitContainerRelease.Tag = ControlLib.KeyState.Release;
            // 
            // textBox_release_descriptor
            // 
            textBox_release_descriptor.Dock = System.Windows.Forms.DockStyle.Fill;
            textBox_release_descriptor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            textBox_release_descriptor.HiglightColor = ControlLib.RtfColor.White;
            textBox_release_descriptor.Location = new System.Drawing.Point(0, 0);
            textBox_release_descriptor.Name = "textBox_release_descriptor";
            textBox_release_descriptor.ReadOnly = true;
            textBox_release_descriptor.Size = new System.Drawing.Size(55, 77);
            textBox_release_descriptor.TabIndex = 0;
            textBox_release_descriptor.TabStop = false;
            textBox_release_descriptor.Tag = "Release";
            textBox_release_descriptor.Text = "";
            textBox_release_descriptor.TextColor = ControlLib.RtfColor.Black;
            textBox_release_descriptor.WordWrap = false;
            textBox_release_descriptor.MouseDown += new System.Windows.Forms.MouseEventHandler(textBoxDesc_MouseDown);
            textBox_release_descriptor.TextChanged += new System.EventHandler(textBoxDesc_TextChanged);
            // 
            // textBox_release
            // 
            textBox_release.Dock = System.Windows.Forms.DockStyle.Fill;
            textBox_release.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            textBox_release.HiglightColor = ControlLib.RtfColor.White;
            textBox_release.Location = new System.Drawing.Point(0, 0);
            textBox_release.Name = "textBox_release";
            textBox_release.ReadOnly = true;
            textBox_release.Size = new System.Drawing.Size(353, 77);
            textBox_release.TabIndex = 1;
            textBox_release.Tag = ControlLib.KeyState.Release;
            textBox_release.Text = "";
            textBox_release.TextColor = ControlLib.RtfColor.Black;
            textBox_release.WordWrap = false;
            textBox_release.KeyDown += new System.Windows.Forms.KeyEventHandler(textBox_KeyDown);
            textBox_release.CursorPositionChanged += new System.EventHandler(textBox_CursorPositionChanged);
            textBox_release.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textBox_KeyPress);
            textBox_release.Click += new System.EventHandler(textBox_Click);
            // 
            // splitContainerPress
            // 
            splitContainerPress.Location = new System.Drawing.Point(0, 19);
            splitContainerPress.Name = "splitContainerPress";
            // 
            // splitContainerPress.Panel1
            // 
            splitContainerPress.Panel1.Controls.Add(textBox_press_descriptor);
            splitContainerPress.Panel1MinSize = 55;
            // 
            // splitContainerPress.Panel2
            // 
            splitContainerPress.Panel2.Controls.Add(textBox_press);
            splitContainerPress.Panel2MinSize = 100;
            splitContainerPress.Size = new System.Drawing.Size(412, 74);
            splitContainerPress.SplitterDistance = 55;
            splitContainerPress.TabIndex = 0;
            splitContainerPress.TabStop = false;
            splitContainerPress.Tag = ControlLib.KeyState.Press;
            // 
            // textBox_press_descriptor
            // 
            textBox_press_descriptor.Dock = System.Windows.Forms.DockStyle.Fill;
            textBox_press_descriptor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            textBox_press_descriptor.HiglightColor = ControlLib.RtfColor.White;
            textBox_press_descriptor.Location = new System.Drawing.Point(0, 0);
            textBox_press_descriptor.Name = "textBox_press_descriptor";
            textBox_press_descriptor.ReadOnly = true;
            textBox_press_descriptor.Size = new System.Drawing.Size(55, 74);
            textBox_press_descriptor.TabIndex = 0;
            textBox_press_descriptor.TabStop = false;
            textBox_press_descriptor.Tag = ControlLib.KeyState.Press;
            textBox_press_descriptor.Text = "";
            textBox_press_descriptor.TextColor = ControlLib.RtfColor.Black;
            textBox_press_descriptor.WordWrap = false;
            textBox_press_descriptor.MouseDown += new System.Windows.Forms.MouseEventHandler(textBoxDesc_MouseDown);
            textBox_press_descriptor.TextChanged += new System.EventHandler(textBoxDesc_TextChanged);
            // 
            // textBox_press
            // 
            textBox_press.Dock = System.Windows.Forms.DockStyle.Fill;
            textBox_press.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            textBox_press.HiglightColor = ControlLib.RtfColor.White;
            textBox_press.Location = new System.Drawing.Point(0, 0);
            textBox_press.Name = "textBox_press";
            textBox_press.ReadOnly = true;
            textBox_press.Size = new System.Drawing.Size(353, 74);
            textBox_press.TabIndex = 0;
            textBox_press.Tag = ControlLib.KeyState.Press;
            textBox_press.Text = "";
            textBox_press.TextColor = ControlLib.RtfColor.Black;
            textBox_press.WordWrap = false;
            textBox_press.KeyDown += new System.Windows.Forms.KeyEventHandler(textBox_KeyDown);
            textBox_press.CursorPositionChanged += new System.EventHandler(textBox_CursorPositionChanged);
            textBox_press.Enter += new System.EventHandler(textBox_press_Enter);
            textBox_press.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textBox_KeyPress);
            textBox_press.Click += new System.EventHandler(textBox_Click);
            // 
            // comboBoxApps
            // 
            comboBoxApps.DisplayMember = "DisplayName";
            comboBoxApps.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxApps.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            comboBoxApps.Font = new System.Drawing.Font("Verdana", 6.75F);
            comboBoxApps.FormattingEnabled = true;
            comboBoxApps.Location = new System.Drawing.Point(265, 6);
            comboBoxApps.Name = "comboBoxApps";
            comboBoxApps.Size = new System.Drawing.Size(150, 20);
            comboBoxApps.TabIndex = 1;
            comboBoxApps.SelectedIndexChanged += new System.EventHandler(comboBoxApps_SelectedIndexChanged);
            comboBoxApps.MouseDown += new System.Windows.Forms.MouseEventHandler(comboBoxApps_MouseDown);
            comboBoxApps.DropDownClosed += new System.EventHandler(comboBoxApps_DropDownClosed);
            comboBoxApps.DropDown += new System.EventHandler(comboBoxApps_DropDown);
            comboBoxApps.SelectedIndexChanging += new System.ComponentModel.CancelEventHandler(comboBoxApps_SelectedIndexChanging);
            // 
            // extendedPanelDetailView
            // 
            extendedPanelDetailView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(194)))), ((int)(((byte)(213)))));
            extendedPanelDetailView.BorderColor = System.Drawing.Color.Gray;
            extendedPanelDetailView.CaptionBrush = ControlLib.BrushType.Vertical;
            extendedPanelDetailView.CaptionColorOne = System.Drawing.Color.DimGray;
            extendedPanelDetailView.CaptionColorTwo = System.Drawing.Color.Yellow;
            extendedPanelDetailView.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            extendedPanelDetailView.CaptionSize = 18;
            extendedPanelDetailView.CaptionText = "Details";
            extendedPanelDetailView.CaptionTextColor = System.Drawing.Color.WhiteSmoke;
            extendedPanelDetailView.Controls.Add(ListView_KeyLog);
            extendedPanelDetailView.Controls.Add(groupBoxNav);
            extendedPanelDetailView.Controls.Add(checkBoxSeparator);
            extendedPanelDetailView.CornerStyle = ControlLib.CornerStyle.NONE;
            extendedPanelDetailView.DirectionCtrlColor = System.Drawing.Color.DarkGray;
            extendedPanelDetailView.DirectionCtrlHoverColor = System.Drawing.Color.Orange;
            extendedPanelDetailView.Location = new System.Drawing.Point(6, 284);
            extendedPanelDetailView.Name = "extendedPanelDetailView";
            extendedPanelDetailView.Size = new System.Drawing.Size(411, 195);
            extendedPanelDetailView.TabIndex = 0;
            // 
            // ListView_KeyLog
            // 
            ListView_KeyLog.Columns.AddRange(new ColumnHeader[] { columnHeader1, ColumnHeader_Key, ColumnHeader_KeyEvent, columnHeader_KeyScanCode });
            ListView_KeyLog.Location = new System.Drawing.Point(11, 29);
            ListView_KeyLog.Name = "ListView_KeyLog";
            ListView_KeyLog.Size = new System.Drawing.Size(323, 157);
            ListView_KeyLog.TabIndex = 0;
            ListView_KeyLog.TabStop = false;
            ListView_KeyLog.UseCompatibleStateImageBehavior = false;
            ListView_KeyLog.View = System.Windows.Forms.View.Details;
            ListView_KeyLog.Visible = false;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Count";
            columnHeader1.Width = 46;
            // 
            // ColumnHeader_Key
            // 
            ColumnHeader_Key.Text = "Key";
            ColumnHeader_Key.Width = 107;
            // 
            // ColumnHeader_KeyEvent
            // 
            ColumnHeader_KeyEvent.Text = "Key State";
            ColumnHeader_KeyEvent.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            ColumnHeader_KeyEvent.Width = 86;
            // 
            // columnHeader_KeyScanCode
            // 
            columnHeader_KeyScanCode.Text = "Scan Code";
            columnHeader_KeyScanCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            columnHeader_KeyScanCode.Width = 78;
            // 
            // groupBoxNav
            // 
            groupBoxNav.Controls.Add(buttonUP);
            groupBoxNav.Controls.Add(buttonDown);
            groupBoxNav.Controls.Add(buttonDelete);
            groupBoxNav.Enabled = false;
            groupBoxNav.Location = new System.Drawing.Point(345, 50);
            groupBoxNav.Name = "groupBoxNav";
            groupBoxNav.Size = new System.Drawing.Size(48, 141);
            groupBoxNav.TabIndex = 0;
            groupBoxNav.TabStop = false;
            groupBoxNav.Visible = false;
            // 
            // buttonUP
            // 
            buttonUP.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            buttonUP.FlatAppearance.BorderSize = 0;
            buttonUP.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonUP.Image = Resources.arrow_upp;
            buttonUP.ImeMode = ImeMode.NoControl;
            buttonUP.Location = new System.Drawing.Point(9, 9);
            buttonUP.Name = "buttonUP";
            buttonUP.Size = new System.Drawing.Size(30, 40);
            buttonUP.TabIndex = 0;
            buttonUP.TabStop = false;
            buttonUP.Text = " ";
            buttonUP.UseVisualStyleBackColor = true;
            buttonUP.Visible = false;
            // 
            // buttonDown
            // 
            buttonDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            buttonDown.FlatAppearance.BorderSize = 0;
            buttonDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonDown.Image = Resources.arrow_down;
            buttonDown.ImeMode = ImeMode.NoControl;
            buttonDown.Location = new System.Drawing.Point(9, 96);
            buttonDown.Name = "buttonDown";
            buttonDown.Size = new System.Drawing.Size(30, 40);
            buttonDown.TabIndex = 0;
            buttonDown.TabStop = false;
            buttonDown.UseVisualStyleBackColor = true;
            buttonDown.Visible = false;
            // 
            // buttonDelete
            // 
            buttonDelete.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            buttonDelete.FlatAppearance.BorderSize = 0;
            buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonDelete.ImeMode = ImeMode.NoControl;
            buttonDelete.Location = new System.Drawing.Point(9, 62);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new System.Drawing.Size(30, 33);
            buttonDelete.TabIndex = 0;
            buttonDelete.TabStop = false;
            buttonDelete.UseVisualStyleBackColor = true;
            // 
            // checkBoxSeparator
            // 
            checkBoxSeparator.AutoSize = true;
            checkBoxSeparator.Location = new System.Drawing.Point(363, 32);
            checkBoxSeparator.Name = "checkBoxSeparator";
            checkBoxSeparator.Size = new System.Drawing.Size(15, 14);
            checkBoxSeparator.TabIndex = 1;
            checkBoxSeparator.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            checkBoxSeparator.UseVisualStyleBackColor = true;
            // 
            // comboBoxLayers
            // 
            comboBoxLayers.BackColor = SystemColors.Window;
            comboBoxLayers.DisplayMember = "DisplayName";
            comboBoxLayers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxLayers.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            comboBoxLayers.Font = new System.Drawing.Font("Verdana", 6.75F);
            comboBoxLayers.FormattingEnabled = true;
            comboBoxLayers.Location = new System.Drawing.Point(133, 6);
            comboBoxLayers.Name = "comboBoxLayers";
            comboBoxLayers.Size = new System.Drawing.Size(92, 20);
            comboBoxLayers.Sorted = true;
            comboBoxLayers.TabIndex = 0;
            comboBoxLayers.SelectedIndexChanged += new System.EventHandler(comboBoxLayers_SelectedIndexChanged);
            comboBoxLayers.SelectedIndexChanging += new System.ComponentModel.CancelEventHandler(comboBoxLayers_SelectedIndexChanging);
            // 
            // Label_Key
            // 
            Label_Key.ImeMode = ImeMode.NoControl;
            Label_Key.Location = new System.Drawing.Point(379, 447);
            Label_Key.Name = "Label_Key";
            Label_Key.Size = new System.Drawing.Size(36, 23);
            Label_Key.TabIndex = 0;
            Label_Key.Visible = false;
            // 
            // panelDeviceImg
            // 
            panelDeviceImg.BackColor = System.Drawing.Color.LightSteelBlue;
            panelDeviceImg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panelDeviceImg.Controls.Add(tabControlViews);
            panelDeviceImg.Controls.Add(comboBoxDevices);
            panelDeviceImg.Location = new System.Drawing.Point(3, 3);
            panelDeviceImg.Name = "panelDeviceImg";
            panelDeviceImg.Size = new System.Drawing.Size(444, 486);
            panelDeviceImg.TabIndex = 0;
            panelDeviceImg.TabStop = true;
            // 
            // tabControlViews
            // 
            tabControlViews.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            tabControlViews.Controls.Add(tabPageLayoutView);
            tabControlViews.Controls.Add(tabPageZoomView);
            tabControlViews.Controls.Add(tabPageListView);
            tabControlViews.HotTrack = true;
            tabControlViews.Location = new System.Drawing.Point(7, 33);
            tabControlViews.Multiline = true;
            tabControlViews.Name = "tabControlViews";
            tabControlViews.SelectedIndex = 0;
            tabControlViews.Size = new System.Drawing.Size(419, 443);
            tabControlViews.TabIndex = 0;
            tabControlViews.SelectedIndexChanged += new System.EventHandler(tabControlViews_SelectedIndexChanged);
            // 
            // tabPageLayoutView
            // 
            tabPageLayoutView.BackColor = System.Drawing.Color.LightSteelBlue;
            tabPageLayoutView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            tabPageLayoutView.Controls.Add(IM);
            tabPageLayoutView.Location = new System.Drawing.Point(4, 25);
            tabPageLayoutView.Name = "tabPageLayoutView";
            tabPageLayoutView.Padding = new System.Windows.Forms.Padding(3);
            tabPageLayoutView.Size = new System.Drawing.Size(411, 414);
            tabPageLayoutView.TabIndex = 0;
            tabPageLayoutView.Text = "Layout View";
            // 
            // IM
            // 
            IM.AllowDrop = true;
            IM.BackColor = System.Drawing.Color.Transparent;
            IM.Image = null;
            IM.Location = new System.Drawing.Point(3, 3);
            IM.Name = "IM";
            IM.Size = new System.Drawing.Size(403, 407);
            IM.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            IM.TabIndex = 0;
            IM.TabStop = false;
            IM.RegionDoubleClick += new ControlLib.ImageMap.RegionDoubleClickDelegate(imageMapDevice_RegionDoubleClick);
            IM.RegionDragDrop += new ControlLib.ImageMap.RegionDragDropDelegate(imageMapDevice_RegionDragDrop);
            // 
            // tabPageZoomView
            // 
            tabPageZoomView.BackColor = System.Drawing.Color.LightSteelBlue;
            tabPageZoomView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            tabPageZoomView.Controls.Add(panel1);
            tabPageZoomView.Location = new System.Drawing.Point(4, 25);
            tabPageZoomView.Name = "tabPageZoomView";
            tabPageZoomView.Padding = new System.Windows.Forms.Padding(3);
            tabPageZoomView.Size = new System.Drawing.Size(411, 414);
            tabPageZoomView.TabIndex = 0;
            tabPageZoomView.Text = "Caption View";
            tabPageZoomView.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            panel1.AutoScroll = true;
            panel1.Controls.Add(IMFull);
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(3, 3);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(401, 404);
            panel1.TabIndex = 0;
            // 
            // IMFull
            // 
            IMFull.AllowDrop = true;
            IMFull.BackColor = System.Drawing.Color.Transparent;
            IMFull.Image = null;
            IMFull.Location = new System.Drawing.Point(0, 0);
            IMFull.Name = "IMFull";
            IMFull.Size = new System.Drawing.Size(150, 150);
            IMFull.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            IMFull.TabIndex = 0;
            IMFull.RegionDoubleClick += new ControlLib.ImageMap.RegionDoubleClickDelegate(imageMapDevice_RegionDoubleClick);
            IMFull.RegionDragDrop += new ControlLib.ImageMap.RegionDragDropDelegate(imageMapDevice_RegionDragDrop);
            // 
            // tabPageListView
            // 
            tabPageListView.BackColor = System.Drawing.Color.LightSteelBlue;
            tabPageListView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            tabPageListView.Location = new System.Drawing.Point(4, 25);
            tabPageListView.Name = "tabPageListView";
            tabPageListView.Padding = new System.Windows.Forms.Padding(3);
            tabPageListView.Size = new System.Drawing.Size(411, 414);
            tabPageListView.TabIndex = 0;
            tabPageListView.Text = "List View";
            // 
            // comboBoxDevices
            // 
            comboBoxDevices.DisplayMember = "Display";
            comboBoxDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxDevices.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            comboBoxDevices.Font = new System.Drawing.Font("Verdana", 8.25F);
            comboBoxDevices.FormattingEnabled = true;
            comboBoxDevices.Location = new System.Drawing.Point(11, 6);
            comboBoxDevices.Name = "comboBoxDevices";
            comboBoxDevices.Size = new System.Drawing.Size(416, 21);
            comboBoxDevices.TabIndex = 0;
            comboBoxDevices.ValueMember = "Value";
            comboBoxDevices.SelectedIndexChanged += new System.EventHandler(comboBoxDevices_SelectedIndexChanged);
            comboBoxDevices.SelectedIndexChanging += new System.ComponentModel.CancelEventHandler(comboBoxDevices_SelectedIndexChanging);
            // 
            // fsw_macro
            // 
            fsw_macro.EnableRaisingEvents = true;
            fsw_macro.Filter = "*.xml";
            fsw_macro.IncludeSubdirectories = true;
            fsw_macro.NotifyFilter = ((System.IO.NotifyFilters)((((System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.DirectoryName) | System.IO.NotifyFilters.LastWrite) | System.IO.NotifyFilters.LastAccess)));
            fsw_macro.SynchronizingObject = this;
            fsw_macro.Renamed += new System.IO.RenamedEventHandler(fsw_macro_Renamed);
            fsw_macro.Deleted += new System.IO.FileSystemEventHandler(fsw_macro_Deleted);
            fsw_macro.Created += new System.IO.FileSystemEventHandler(fsw_macro_Created);
            fsw_macro.Changed += new System.IO.FileSystemEventHandler(fsw_macro_Changed);
            // 
            // dlgSaveFile
            // 
            dlgSaveFile.DefaultExt = "log";
            dlgSaveFile.Filter = "LogFiles|*.log";
            // 
            // timerLabelBlink
            // 
            timerLabelBlink.Interval = 300;
            // 
            // fontDialog1
            // 
            fontDialog1.Font = new System.Drawing.Font("Arial", 8.25F);
            fontDialog1.Apply += new System.EventHandler(fontDialog1_Apply);
            // 
            // MyPrintDocument
            // 
            MyPrintDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(MyPrintDocument_PrintPage);
            // 
            // fsw_plugin
            // 
            fsw_plugin.EnableRaisingEvents = true;
            fsw_plugin.Filter = "*.dll";
            fsw_plugin.IncludeSubdirectories = true;
            fsw_plugin.NotifyFilter = ((System.IO.NotifyFilters)((((System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.DirectoryName) | System.IO.NotifyFilters.LastWrite) | System.IO.NotifyFilters.LastAccess)));
            fsw_plugin.SynchronizingObject = this;
            fsw_plugin.Renamed += new System.IO.RenamedEventHandler(fsw_plugin_Renamed);
            fsw_plugin.Deleted += new System.IO.FileSystemEventHandler(fsw_plugin_Deleted);
            fsw_plugin.Created += new System.IO.FileSystemEventHandler(fsw_plugin_Created);
            fsw_plugin.Changed += new System.IO.FileSystemEventHandler(fsw_plugin_Changed);
            // 
            // labelScope
            // 
            labelScope.AutoSize = true;
            labelScope.Location = new System.Drawing.Point(703, 15);
            labelScope.Name = "labelScope";
            labelScope.Size = new System.Drawing.Size(42, 13);
            labelScope.TabIndex = 3;
            labelScope.Text = "Scope";
            labelScope.Visible = false;
            // 
            // labelGUIMode
            // 
            labelGUIMode.Location = new System.Drawing.Point(1088, 5);
            labelGUIMode.Name = "labelGUIMode";
            labelGUIMode.Size = new System.Drawing.Size(35, 23);
            labelGUIMode.TabIndex = 4;
            labelGUIMode.Text = "SW";
            labelGUIMode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            labelGUIMode.DoubleClick += new System.EventHandler(labelGUIMode_DoubleClick);
            // 
            // treeComboScope
            // 
            treeComboScope.Location = new System.Drawing.Point(460, 5);
            treeComboScope.Name = "treeComboScope";
            treeComboScope.Size = new System.Drawing.Size(225, 23);
            treeComboScope.TabIndex = 2;
            treeComboScope.Text = "treeCombo1";
            treeComboScope.TreeImageList = null;
            treeComboScope.Visible = false;
            treeComboScope.DataFill += new TreeCombo.FillTreeByDataHandler(treeComboScope_DataFill);
            // 
            // KeyboardGlobalHook
            // 
            KeyboardGlobalHook.Control = this;
            KeyboardGlobalHook.Enabled = false;
            KeyboardGlobalHook.HostingControl = this;
            KeyboardGlobalHook.Name = "KeyboardGlobalHook";
            KeyboardGlobalHook.KeyEvent += new PIETools.UI.Input.PIKeyEventHandler(HandleKeyEvent);
            KeyboardGlobalHook.KeyPress += new PIETools.UI.Input.PIKeyEventHandler(KeyboardGlobalHook_KeyPress);
            KeyboardGlobalHook.KeyUp += new PIETools.UI.Input.PIKeyEventHandler(KeyboardGlobalHook_KeyUp);
            KeyboardGlobalHook.KeyDown += new PIETools.UI.Input.PIKeyEventHandler(KeyboardGlobalHook_KeyDown);
            // 
            // FormMain
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoScroll = true;
            BackColor = System.Drawing.Color.LightSteelBlue;
            ClientSize = new System.Drawing.Size(1128, 561);
            Controls.Add(labelGUIMode);
            Controls.Add(labelScope);
            Controls.Add(treeComboScope);
            Controls.Add(panelForm);
            Controls.Add(statusStrip1);
            Controls.Add(menuStripTop);
            DoubleBuffered = true;
            Font = new System.Drawing.Font("Verdana", 8.25F);
            HelpButton = true;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MainMenuStrip = menuStripTop;
            MinimumSize = new System.Drawing.Size(400, 300);
            Name = "FormMain";
            Opacity = 0D;
            Padding = new System.Windows.Forms.Padding(5);
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Load += new System.EventHandler(FormMain_Load);
            Shown += new System.EventHandler(FormMain_Shown);
            VisibleChanged += new System.EventHandler(FormMain_VisibleChanged);
            Leave += new System.EventHandler(FormMain_Leave);
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(FormMain_FormClosing);
            Resize += new System.EventHandler(FormMain_Resize);
            contextMenuStripSysTray.ResumeLayout(false);
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            menuStripTop.ResumeLayout(false);
            menuStripTop.PerformLayout();
            panelForm.ResumeLayout(false);
            panelFunctions.ResumeLayout(false);
            panelFunctions.PerformLayout();
            panelMacroEdit.ResumeLayout(false);
            panelMacroEditDefaultControls.ResumeLayout(false);
            panelRecPauseRB.ResumeLayout(false);
            extendedPanelBasicView.ResumeLayout(false);
            extendedPanelRelease.ResumeLayout(false);
            splitContainerRelease.Panel1.ResumeLayout(false);
            splitContainerRelease.Panel2.ResumeLayout(false);
            splitContainerRelease.ResumeLayout(false);
            splitContainerPress.Panel1.ResumeLayout(false);
            splitContainerPress.Panel2.ResumeLayout(false);
            splitContainerPress.ResumeLayout(false);
            extendedPanelDetailView.ResumeLayout(false);
            extendedPanelDetailView.PerformLayout();
            groupBoxNav.ResumeLayout(false);
            panelDeviceImg.ResumeLayout(false);
            tabControlViews.ResumeLayout(false);
            tabPageLayoutView.ResumeLayout(false);
            tabPageZoomView.ResumeLayout(false);
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(fsw_macro)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(fsw_plugin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(itemBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(KeyboardGlobalHook)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
