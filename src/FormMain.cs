/*
 * Holds the state of the main application window and releases its container-owned components when
 * the window is disposed. The state covers the designer-created controls (menus, tray icon, tabs,
 * macro-editing panels, timers and file watchers), child-form references, mode and timing flags,
 * macro tables, and device and threading handles. The form itself implements PIEDataHandler,
 * PIEErrorHandler and Interfaces.MW3, so one instance can be passed wherever those handlers or
 * that interface are expected. Windows Forms timers here tick on the UI thread, while
 * System.Threading timers call back on pool threads. Static fields are shared by every FormMain
 * instance; the rest belongs to one window.
 */
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;

using ControlLib;
using Interfaces;

using PIEHid32Net;

using PIETools;
using PIETools.UI.Input;



using UtilityLibrary;
using Microsoft.VisualBasic.FileIO;




namespace MW3
{
    public partial class FormMain : Form, PIEDataHandler, PIEErrorHandler, Interfaces.MW3
    {
        #region Vars
        /// <summary>
        /// A compile-time uint constant, so comparing it with int counters or indexes needs a cast
        /// or an implicit widening to long.
        /// </summary>
        private const uint MAX_ADDRESSES = 512;

        #region Designer Controls
        /// <summary>
        /// The Dispose override releases this icon through its own Dispose call, not through the
        /// components container, so that call must stay if the icon is kept.
        /// </summary>
        private System.Windows.Forms.NotifyIcon sysTrayIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripSysTray;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Header;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_About;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Version;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Exit;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelError;
        private System.Windows.Forms.MenuStrip menuStripTop;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem layoutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem listToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem advancedToolStripMenuItem;
        /// <summary>
        /// A Windows Forms timer, so its Tick handler runs on the UI thread and may touch controls
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer timerMain;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.Panel panelForm;
        private System.Windows.Forms.TabControl tabControlViews;
        private System.Windows.Forms.TabPage tabPageZoomView;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabPage tabPageListView;
        private System.Windows.Forms.Panel panelDeviceImg;
        private System.Windows.Forms.Panel panelFunctions;
        private System.Windows.Forms.Panel panelMacroEdit;
        private System.Windows.Forms.Button buttonExpandCollapse;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Public, so code outside the form can reach it. FileSystemWatcher raises its events on a
        /// pool thread unless SynchronizingObject is set, so handlers that touch controls must
        /// check which thread they run on.
        /// </summary>
        public System.IO.FileSystemWatcher fsw_macro;
        private System.Windows.Forms.SaveFileDialog dlgSaveFile;
        private System.Windows.Forms.TabPage tabPageLayoutView;
        public ControlLib.ImageMap IMFull;
        /// <summary>
        /// Public, so code outside the form can attach to or detach from this hook.
        /// </summary>
        public PIETools.UI.Input.PIKeyboardGlobalHook KeyboardGlobalHook;
        private System.Windows.Forms.Panel panelMacroEditDefaultControls;
        private System.Windows.Forms.CheckBox checkBox_protect;
        private System.Windows.Forms.RadioButton rb_function;
        private System.Windows.Forms.RadioButton rb_text;
        private System.Windows.Forms.RadioButton rb_shortcut;
        private System.Windows.Forms.RadioButton rb_keycapture;
        private System.Windows.Forms.Label labelLayer;
        private System.Windows.Forms.Label labelApp;
        private System.Windows.Forms.Button buttonClearLine;
        private System.Windows.Forms.Button buttonClearAll;
        private System.Windows.Forms.Button BtnSave;
        private System.Windows.Forms.Button BtnCancel;
        private ControlLib.ExtendedPanel extendedPanelBasicView;
        private ControlLib.MWRichTextBox textBox_release;
        private ControlLib.ComboBoxEx comboBoxApps;
        private ControlLib.ExtendedPanel extendedPanelDetailView;
        private System.Windows.Forms.GroupBox groupBoxNav;
        private System.Windows.Forms.Button buttonUP;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonDelete;
        private ControlLib.ComboBoxEx comboBoxLayers;
        private System.Windows.Forms.Label Label_Key;
        private System.Windows.Forms.Label labelButtonName;
        /// <summary>
        /// Public binding source, so other code can rebind or read the current item through the
        /// form.
        /// </summary>
        public System.Windows.Forms.BindingSource itemBindingSource;
        private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// Also a Windows Forms timer; its ticks are queued on the UI message loop and never
        /// overlap one another.
        /// </summary>
        private System.Windows.Forms.Timer timerLabelBlink;
        private ControlLib.MWRichTextBox textBox_release_descriptor;
        private ControlLib.MWRichTextBox textBox_press;
        private ControlLib.MWRichTextBox textBox_press_descriptor;
        private System.Windows.Forms.SplitContainer splitContainerPress;
        private ControlLib.ExtendedPanel extendedPanelRelease;
        private System.Windows.Forms.SplitContainer splitContainerRelease;
        private System.Windows.Forms.RadioButton rb_dummy;
        private System.Windows.Forms.TextBox textBoxtest;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ToolStripMenuItem CloseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CaptionViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutMacroworks3ToolStripMenuItem;
        private System.Windows.Forms.Panel panelFunctionTreeView;
        public ControlLib.ImageMap IM;
        private System.Windows.Forms.ToolStripMenuItem hideToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem functionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem macroPanelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buttomToolStripToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HelpMeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem RotatetoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem LargeKeyWizardToolStripMenuItem;
        private System.Windows.Forms.FontDialog fontDialog1;
        private System.Windows.Forms.ToolStripMenuItem changeFontToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem defaultToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelKeyboardLanguage;
        private System.Windows.Forms.ToolStripMenuItem SaveToolStripMenuItem;
        private System.Windows.Forms.ListView ListView_KeyLog;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader ColumnHeader_Key;
        private System.Windows.Forms.ColumnHeader ColumnHeader_KeyEvent;
        private System.Windows.Forms.ColumnHeader columnHeader_KeyScanCode;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.ToolStripMenuItem AppytoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ImporttoolStripMenuItem;
        private System.Windows.Forms.Button buttonAppRefresh;
        private System.Windows.Forms.ToolStripMenuItem advancedHelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem printStripMenuItem;
        /// <summary>
        /// Print document used by the print and preview menu items; its PrintPage handler runs on
        /// the UI thread during printing.
        /// </summary>
        private System.Drawing.Printing.PrintDocument MyPrintDocument;
        private System.Windows.Forms.ToolStripMenuItem pPreviewtoolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem CheckUpdateStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        /// <summary>
        /// Same threading rule as fsw_macro: events arrive on a pool thread unless a synchronizing
        /// object is assigned.
        /// </summary>
        public System.IO.FileSystemWatcher fsw_plugin;
        private System.Windows.Forms.CheckBox checkBoxSeparator;
        private System.Windows.Forms.ToolStripMenuItem gUIModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem softwareModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hardwareModeToolStripMenuItem;
        /// <summary>
        /// Public, unlike most designer controls, so code outside the form can read or change the
        /// selected device.
        /// </summary>
        public ControlLib.ComboBoxEx comboBoxDevices;
        private System.Windows.Forms.ToolStripMenuItem ReadDevicetoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem WriteTotoolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.Panel panelRecPauseRB;
        private System.Windows.Forms.RadioButton rbRecord;
        private System.Windows.Forms.RadioButton rbPause;
        private UtilityLibrary.Combos.TreeCombo treeComboScope;
        private System.Windows.Forms.Label labelScope;
        private System.Windows.Forms.Label labelGUIMode;
        private System.Windows.Forms.ToolStripMenuItem deviceModeConverterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unitIDToolStripMenuItem;
        /// <summary>
        /// Public Windows Forms timer, so code outside the form can start, stop or retune it, and
        /// its ticks still run on the UI thread.
        /// </summary>
        public System.Windows.Forms.Timer timerGUI;
        #endregion

        #region Child Form Vars
        /// <summary>
        /// Typed by the IScript interface, so any implementation can be stored here.
        /// </summary>
        private IScript _compiledScript;


        private largeKeyWizard _oFormLargeKeyWizard;
        private ProgressBarForm _progressBarForm;
        /// <summary>
        /// Static, so the flag is shared by every FormMain instance and can be read without a form
        /// reference.
        /// </summary>
        public static bool largeKeySetMode;


        /*Scripting */
        private frmScript _oFormScript;
        /// <summary>
        /// Created by a field initializer, so this child form exists as soon as FormMain is
        /// constructed, before the constructor body runs.
        /// </summary>
        private frmUserInput _oFormUI = new frmUserInput();
        public Scriplet scriplet;
        public AppSettings appSettings;
        #endregion

        #region Programming Mode Vars
        /// <summary>
        /// Uses the nested ProgrammingMode type, qualified with the class name.
        /// </summary>
        private FormMain.ProgrammingMode progMode;
        /// <summary>
        /// Public flags, so other code can read or set them directly without any synchronisation.
        /// </summary>
        public bool programming;
        public bool GUIDisplay;
        private bool ignoreAlt;
        private bool ignoreWin;
        #endregion

        #region Timing bool Vars
        private bool platform64;
        private bool onur;
        private bool downloading;
        private bool lastNotificationWasGotFocus;
        private bool editing;
        private bool typing;
        private bool evaluating;
        private bool displaying;
        /// <summary>
        /// Public tree view, placed among the bool flags but holding a control reference.
        /// </summary>
        public TreeView TWmacro;
        private bool ProhibitedMode;
        private bool InvisibleMode;
        #endregion

        #region Location Vars
        private int m_LogCountKey;
        /// <summary>
        /// Integer array with no size fixed here; it stays null until assigned.
        /// </summary>
        private int[] GUIDev;
        #endregion

        #region Size Vars
        /// <summary>
        /// Three nested sorted levels: an int key, then a string key, then a KeyState key leading
        /// to a string. SortedDictionary enumerates each level in ascending key order, and adding a
        /// duplicate key with Add throws.
        /// </summary>
        private SortedDictionary<int, SortedDictionary<string, SortedDictionary<KeyState, string>>> HWMACROS_Dev;
        /// <summary>
        /// Same shape and ordering rules as HWMACROS_Dev, kept as a separate table.
        /// </summary>
        private SortedDictionary<int, SortedDictionary<string, SortedDictionary<KeyState, string>>> HWMACROS_Scr;

        /// <summary>
        /// Maps a Scope to string keys, each with an ordered list of MacroLine entries. The outer
        /// levels are sorted by key, and each list keeps its insertion order.
        /// </summary>
        private SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>> Recorded;

        private Keys lastPress;
        private Keys lastDown;

        private Font f;
        private Font ff;

        private int FormOrigWidth;
        private int FormOrigHeight;

        private double ratio;
        #endregion

        #region Support vars and Class Vars
        /// <summary>
        /// Static, so the device array is shared by every FormMain instance and outlives any single
        /// window.
        /// </summary>
        private static PIEDevice[] PIEdevices;
        /// <summary>
        /// Public list, so other code can read or replace the layers directly.
        /// </summary>
        public List<Layer> SelecteDeviceLayers;
        /// <summary>
        /// Uses the nested RecordingMode type, qualified with the class name.
        /// </summary>
        private FormMain.RecordingMode recMode;


        /// <summary>
        /// Field initializers give the GUI Normal width and High height before the constructor
        /// runs.
        /// </summary>
        private GUIWidth GuiWidth = GUIWidth.Normal;
        private GUIHeight GuiHeight = GUIHeight.High;
        private Bitmap mCaretBmp;
        /// <summary>
        /// A System.Threading timer calls back on a pool thread, so its callback must marshal to
        /// the UI thread, for example with Invoke, before it touches any control.
        /// </summary>
        private System.Threading.Timer GUIflashLedTimer;
        /// <summary>
        /// Same threading rule as GUIflashLedTimer; callbacks can also overlap if one runs longer
        /// than the period.
        /// </summary>
        private System.Threading.Timer AppCheckTimer;
        private DataGridViewPrinter MyDataGridViewPrinter;
        /// <summary>
        /// Created by a field initializer, so each FormMain gets its own grid as soon as it is
        /// constructed.
        /// </summary>
        DataGridView dgw = new DataGridView();

        /// <summary>
        /// Thread handle kept so other code can start or join the update worker.
        /// </summary>
        private Thread updateThread;
        /// <summary>
        /// Readonly, so the event reference can be set only at declaration or in a constructor.
        /// Later code can Set or Reset it but cannot replace it. A ManualResetEvent stays signalled
        /// until Reset, which releases every waiter.
        /// </summary>
        private readonly ManualResetEvent updateStopThread;
        /// <summary>
        /// Same readonly rule as updateStopThread; a ManualResetEvent lets several threads wait on
        /// one signal.
        /// </summary>
        private readonly ManualResetEvent updateThreadStopped;

        #endregion
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // disposing is true only for an explicit Dispose call, not from the finalizer, so
            // managed objects are touched only then. components is null when the designer created
            // no container.
            if (disposing && (components != null))
            {
                // Disposes every component that was added to the container.
                components.Dispose();
                // Mono's NotifyIcon does not join the container it is made with.
                sysTrayIcon.Dispose();
            }
            // Runs for both values of disposing, and it runs last, so Form releases its window
            // handle and child controls after the resources above.
            base.Dispose(disposing);
        }
    }


}
