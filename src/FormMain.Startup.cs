/*
 * Startup half of the main form. The constructor builds the UI, loads user settings, clears a
 * pending file deletion, loads tray icons, plugins and scripts, and hooks USB plug/unplug and
 * power/session events. It then starts a 400 ms timer that tracks the foreground window and ends
 * by enumerating the attached devices. UpdateActiveApp runs on that timer and reports each new
 * active window title and process to every device's script interface. PieMessageTimer is a
 * one-shot timer callback that sends a delayed button or analog event to the matching device's
 * script. LoadUserAppSetting picks, creates or repairs the XML settings file before the form is
 * shown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Diagnostics;
using System.Timers;

using ControlLib;
using PIEHid32Net;
using Interfaces;
using PInput;
using System.Threading;
using Microsoft.JScript;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using PInput.Keyboard;
using MW3.XML;
using System.Xml.Serialization;
using PluginServices;

namespace MW3
{
    public partial class FormMain : System.Windows.Forms.Form, PIEHid32Net.PIEDataHandler, PIEHid32Net.PIEErrorHandler, Interfaces.MW3
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// These three flags default to true; LoadUserAppSetting turns each one off only when its
        /// setting is exactly "0".
        /// </summary>
        private bool HWModeEnabled = true;
        private bool WizardsEnabled = true;
        private bool AdvEditorEnabled = true;
        private bool ignoreMe = false;

        /// <summary>
        /// Set in the constructor from IM's designer size before any keypad graphics are loaded
        /// into it.
        /// </summary>
        private int imageBoxheight = 0;
        private int imageBoxwidth = 0;
        private int dgwCurrRow = -1;
        private int endMacroPosition = 0;

        public int[] UIDUpdate = null;
        public int[] cbotodevice = new int[128];
        /// <summary>
        /// The two-element default is replaced in the constructor by GetOSKeyboardRepeatData.
        /// </summary>
        private int[] OSKeyboardRepeatData = new int[2];
        private int labelBlinkCounter = 6;

        /// <summary>
        /// 256-entry lookup tables in both directions, filled by FillScanHidMap as the
        /// constructor's first step after InitializeComponent.
        /// </summary>
        private int[] scantohid = new int[256];
        private int[] hidtoscan = new int[256];

        public string CurrentKbLangName = "";
        public string HelpPath = @"Help\help.html";
        public string AdvHelpPath = @"Help\Advanced Programming.chm";

        private string LastActiveWindowTitle = "";

        private usb usb = new usb();
        public XKDevice LastConvertedDevice = null;        //This is just for refreshing the GUI. (in case of multiple devices)
        public XKDevice NewConvertedDevice = null;
        public List<ArbitratedDev> detecteDevices = null; //list of detected hardware
        public BindingList<Item> DevList = new BindingList<Item>();
        private SortedDictionary<string, Icon> icons = new SortedDictionary<string, Icon>();

        private ControlLib.MWRichTextBox activeTextBox = null;
        private Control controlFocused = null; //current control focused
        /// <summary>
        /// Script marker lines: each opening line carries a tag, and the End If lines list every
        /// tag they close, e.g. [/MWTAG10/MWTAG11] closes both the pressed and released branches.
        /// </summary>
        private string TXT_IF_PRESS = "If State 'Pressed          [MWTAG10]";
        private string TXT_IF_RELEASE = "Else 'Released             [MWTAG11]";
        private string TXT_ENDIF_PRESS_RELEASE = "End If 'Press-Release      [/MWTAG10/MWTAG11]";
        private string TXT_ELSE_APP = "Else 'App Check          [MWTAG15]";
        private string TXT_ENDIF_APP = "End If 'End App Check    [/MWTAG15]";
        private string TXT_ELSE_LAYER = "Else 'Layer Check          [MWTAG16]";
        private string TXT_ENDIF_LAYER = "End If 'End Layer Check [/MWTAG16]";

        //colors
        public Color GlobalBackColor = Color.FromArgb(195, 238, 250);
        public Color AppBackColor = Color.FromArgb(255, 240, 206);
        public Color FormBackColor = Color.FromArgb(254, 207, 254);
        public Color ControlBackColor = Color.FromArgb(255, 255, 196);
        private Font FontDef_tb = new Font("Arial", 8.25F);
        private Font FontDef_rtb = new Font("Arial", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        private RtfColor blueTxt = RtfColor.Blue;
        private RtfColor redTxt = RtfColor.Red;
        private RtfColor greenTxt = RtfColor.DarkGreen;
        private RtfColor whiteBg = RtfColor.White;
        private RtfColor FuntionBG = RtfColor.LightGreen;
        private RtfColor blackTxt = RtfColor.Black;
        private Color ListViewColor = Color.FromArgb(195, 238, 250);

        /// <summary>
        /// Numbering starts at 1, so the zero default of the enum is not a named member; the fields
        /// below are set to None explicitly.
        /// </summary>
        public enum DeviceReadState
        {
            None = 1,
            Reading = 2,
            Complete = 3,
            Error_UnsupportedItem = 4,
            Error_InvalidConversion = 5
        }

        public enum DeviceWriteState
        {
            None = 1,
            Writing = 2,
            Complete = 3,
            Error_DeviceNotResponding = 4
        }

        public DeviceReadState DevReadState = DeviceReadState.None;
        public DeviceWriteState DevWriteState = DeviceWriteState.None;
        private List<int> LASTBLEDSON = new List<int>();

        public double ratioImage
        {
            get { return ratio; }
        }

        /// <summary>
        /// The getter returns an empty string when the button name label has no text; the setter
        /// writes straight to the label.
        /// </summary>
        public string currentButton
        {
            get
            {
                string name = "";
                if (labelButtonName.Text.Length > 0) name = labelButtonName.Text;
                return name;
            }
            set
            {
                labelButtonName.Text = value;
            }
        }


        public FormMain(string[] args)
        {
            // Must run first: later steps touch IM, the press/release text boxes, sysTrayIcon and
            // comboBoxDevices, which exist only after this call.
            InitializeComponent();
            //get a reference to the pictures original size to which the code will adjust when
            //resized, before the keypads started below are shown in it
            imageBoxheight = IM.Height;
            imageBoxwidth = IM.Width;
            FillScanHidMap();
            // Runs before ErrorLog.LogFilePath is set further down, and it also sets fonts on text
            // boxes created by InitializeComponent.
            LoadUserAppSetting();

            //Chekc if there is a file to delete:
            var fileToDel = GetPathToDelete();
            // On success the stored path is cleared; if File.Delete throws, the path stays saved,
            // so the deletion is tried again on the next startup.
            if(!string.IsNullOrEmpty(fileToDel))
            {
                try
                {
                    File.Delete(fileToDel);
                    SaveFilePathToDelete("");
                }
                catch
                { }
            }
            // Both events start unsignaled.
            updateStopThread = new ManualResetEvent(false);
            updateThreadStopped = new ManualResetEvent(false);
            InitializeRecorded();
            // Must come before any SetNotifyIcon call, because that method looks up keys added
            // here.
            LoadIcons();
            
            //Get the current Keyboard Repeat delay & speed settings..
            OSKeyboardRepeatData = GetOSKeyboardRepeatData();

            //INITIIALIZE THE DISPLAY AND THE ERROR LOGGER
            AppInfoDisplay();
            ErrorLog.LogFilePath = ERRORLOG;

            //Initialize plugins
            Plugins = PluginServices.FindPlugins(Path.Combine(STARTDIR,PLUGIN_FOLDER));
            InitializeGenericScripts();

            //open script form
            _oFormScript = new frmScript(this);

            //Subscribe to USB events for plug/unplug
            usb.OnDeviceArrived += new EventHandler(this.OnDeviceArrived);
            usb.OnDeviceRemoved += new EventHandler(this.OnDeviceRemoved);

            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(PowerModeChanged);
            Microsoft.Win32.SystemEvents.SessionEnding += new Microsoft.Win32.SessionEndingEventHandler(SessionEnding);

            // Binding to a BindingList makes items added to DevList later show up in the combo box
            // without rebinding.
            comboBoxDevices.DataSource = DevList;
            
            //clean up any offline scripts that also exist as online scripts (ie online takes precedence)
            CleanUpOfflineScripts();

            //start up the checker to get context (active) applications
            AppCheckTimer = new System.Threading.Timer(UpdateActiveApp, null, 0, 400);

            //Setup the 32-bit or 64-bit PIE driver check
            GetPlatform();

            //Setup the file watcher folder
            fsw_macro.Path = Path.Combine(STARTDIR, MACROS_FOLDER);

            //Setup the file watcher for the Plugin
            fsw_plugin.Path = Path.Combine(STARTDIR, PLUGIN_FOLDER);

            //Populate the macro list with any existing macros
            PopulateMacroList();

            //Setup GUI
            GuiWidth = GUIWidth.Full;
            // The form's size is recorded after the width mode is set, as the reference for later
            // resizing.
            FormOrigWidth = this.Width;
            FormOrigHeight = this.Height;
            ImageMap.guimode = GUIMode.Graphical;
            // The scope label's Text follows treeComboScope.Value through data binding.
            labelScope.DataBindings.Add("Text", treeComboScope, "Value");

            // Device enumeration comes last, after the USB events, DevList binding and GUI state
            // are all in place.
            EnumerateXKDevices();
        }

        /// <summary>
        /// Timer callback that handles a delayed PieMsg and then drops its timer. The timer name is
        /// rebuilt from the message, e.g. DevInfo 1,2,3 with CID 5 and value 1 gives "1/2/3/5/1";
        /// it has to match the name the timer was registered under in TimerPool.
        /// </summary>
        private void PieMessageTimer(object obj)
        {
            PieMsg msg = (PieMsg)obj;

            string tName = msg._DevInfo[0].ToString() + "/" + msg._DevInfo[1].ToString() + "/" + msg._DevInfo[2].ToString() + "/" + msg._CID.ToString() + "/" + msg._Val.ToString();
            TimerPool.DisposeTimer(tName);
            
            //figure out which device
            XKDevice xkd = GetXKDevice(msg._DevInfo[0], msg._DevInfo[2], true);
            if (xkd != null)
            {
                XKButton xkb = GetXKButtonByCID(xkd, (ushort)msg._CID);
                XKAnalog xka = GetXKAnalogByCID(xkd, (ushort)msg._CID);

                // A button match is tried before an analog match. Buttons get StateVal as a bool,
                // analogs get it as an int array, and both get the current tick count as the
                // timestamp.
                if (xkb != null)
                {
                    xkd.ScriptInterface.XKEvent(((int)xkb.CID), (bool)msg._StateVal, -1, System.Environment.TickCount, msg._Val);
                }
                else if (xka != null)
                {
                    xkd.ScriptInterface.XKAnalogEvent(((int)xka.CID), (int[])msg._StateVal, System.Environment.TickCount, -1, msg._Val);
                }
            }
        }

        //used in some scripts to detect current active window title and program
        //the program allows for a sort of context sensitive program/keyboard operation
        //using C#, javascript, or just simply SendString

        private void UpdateActiveApp(object obj)
        {
            try
            {
                //all windows minimized
                bool minimized = true;

                // Title handling: everything up to and including the first "- " is cut off, so
                // "Document1 - Editor" becomes "Editor"; a title without "- " is kept whole.
                int PID = PIETools.UI.Input.PIWindow.ActiveWindow.ProcessID;
                String title = PIETools.UI.Input.PIWindow.ActiveWindow.Text;
                if (!String.IsNullOrEmpty(title) && title.Contains("- ")) title = title.Substring(title.IndexOf("- ") + 2);
                // minimized stays true only if every open window is minimized; the loop stops at
                // the first window that is not.
                foreach (PIETools.UI.Input.PIWindow pw in PIETools.UI.Input.PIWindow.OpenWindows)
                {
                    if (pw.WindowState != FormWindowState.Minimized) { minimized = false; break; }
                }

                // The notification goes out only when the stripped title has changed, is not empty
                // and belongs to a real process.
                if ((LastActiveWindowTitle != title) && !String.IsNullOrEmpty(title) && PID > 0)
                {
                    string processName = "";

                    try
                    {
                        using (Process p = Process.GetProcessById(PID))
                        {
                            processName = p.ProcessName;
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.ErrorRoutine(FormMain.ErrLogType, ex, true);
                    }

                    // LastActiveWindowTitle is updated only after the process name is resolved, so
                    // a failed lookup is retried on the next 400 ms tick.
                    if (!String.IsNullOrEmpty(processName))
                    {
                        LastActiveWindowTitle = title;

                        foreach (XKDevice xkd in FormMain.XKdevices)
                        {
                            if (xkd.ScriptInterface != null)
                            {
                                // The title is passed lowercased; the process name is passed as
                                // reported.
                                xkd.ScriptInterface.ActiveAppChange(title.ToLower(), processName);
                            }
                        }
                    }
                }
                //there may be no active window as they are all minimized to the system tray
                //but we still want to emulate progman, once until the title changes again
                else if (LastActiveWindowTitle != "Program Manager" && String.IsNullOrEmpty(title) && PID > 0 && minimized == true)
                {
                    LastActiveWindowTitle = "Program Manager";

                    foreach (XKDevice xkd in FormMain.XKdevices)
                    {
                        if (xkd.ScriptInterface != null)
                        {
                            xkd.ScriptInterface.ActiveAppChange("Program Manager", "explorer");
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Catching here keeps an exception from escaping the thread-pool timer callback,
                // which would otherwise end the process.
                ErrorLog.ErrorRoutine(FormMain.ErrLogType, ex, true);
            }
        }

      

        /// <summary>
        /// Loads settings from the start directory first, then from local app data. If neither file
        /// exists, the embedded Unicode template is written to local app data and the method calls
        /// itself; that inner call does the loading, and the outer call skips loading because its
        /// pathtoLoad is still empty.
        /// </summary>
        private void LoadUserAppSetting()
        {

            string appdata = Path.Combine(STARTDIR,APPSETTINGS_PATH);
            string localAppData = Path.Combine(LOCALAPPDATADIR,APPSETTINGS_PATH);

            string pathtoLoad = "";
            if (!string.IsNullOrEmpty(appdata) && File.Exists(appdata))
            {
                pathtoLoad = appdata;
            }
            else if(!string.IsNullOrEmpty(localAppData) && File.Exists(localAppData))
            {
                pathtoLoad = localAppData;
            }
            else
            {
                if (!Directory.Exists(PATH_APPSETTING)) Directory.CreateDirectory(PATH_APPSETTING);
     
                //Reading embedded file directly from Ressource
                Stream templateStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"MW3.AppSettingTemplate.xml");
                using (StreamReader reader = new StreamReader(templateStream, System.Text.Encoding.Unicode))
                {
                    ScriptFileWrite(localAppData, false, System.Text.Encoding.Unicode, reader.ReadToEnd(), false);
                    reader.Close();
                }

                LoadUserAppSetting();
            }

            if (!string.IsNullOrEmpty(pathtoLoad))
            {
                try
                {
                    // If loading fails, the error is logged and appSettings keeps whatever value
                    // it had before.
                    appSettings = ObjectXMLSerializer<AppSettings>.Load(pathtoLoad);
                }

                catch (Exception ex)
                {
                    ErrorLog.ErrorRoutine(FormMain.ErrLogType, ex, true);
                }
                string font = appSettings.Font;
                // An empty font name is repaired to Arial, saved back to the same file and
                // reloaded, so the font branch below runs on the reloaded settings.
                if (string.IsNullOrEmpty(font))
                {
                    appSettings.Font = "Arial";
                    ObjectXMLSerializer<AppSettings>.Save(appSettings, pathtoLoad);
                    LoadUserAppSetting();
                }
                else
                {
                    // Both fonts are 8.25 pt: ff is regular and f is bold; only the bold one goes
                    // to the four press/release text boxes.
                    ff = new Font(font, 8.25F);
                    f = new Font(font, 8.25F, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
                    if (f != null && ff != null)
                    {
                        textBox_press.Font = f;
                        textBox_release.Font = f;
                        textBox_press_descriptor.Font = f;
                        textBox_release_descriptor.Font = f;
                    }
                }

                // Mode is compared without regard to case. "Invisible" also hides the tray icon,
                // and any other value leaves both mode flags as they were.
                if (string.Compare(appSettings.Mode, "Prohibited", true) == 0) ProhibitedMode = true;
                else if (string.Compare(appSettings.Mode, "Invisible", true) == 0)
                {
                    InvisibleMode = true;
                    sysTrayIcon.Visible = false;
                }

                // Any value other than exactly "0" enables the feature.
                if (appSettings.EnableHWMode.Equals("0")) HWModeEnabled = false;
                else HWModeEnabled = true;

                if (appSettings.EnableWizards.Equals("0")) WizardsEnabled = false;
                else WizardsEnabled = true;

                if (appSettings.EnableAdvancedEditor.Equals("0")) AdvEditorEnabled = false;
                else AdvEditorEnabled = true;

                // ErrLogType is reduced to "0" or "1" no matter what the setting holds.
                if (appSettings.ErrorLog.Equals("0")) ErrLogType = "0";
                else ErrLogType = "1";

            }
        }

        /// <summary>
        /// Creates the recorded-macro store: a map from scope to named macro lists. It starts with
        /// a single entry for the current scope, holding empty "Press" and "Release" lists.
        /// </summary>
        private void InitializeRecorded()
        {
            Recorded = new SortedDictionary<Scope, SortedDictionary<string, List<MacroLine>>>();

            //new folders and new files are global scope
            SortedDictionary<string, List<MacroLine>> temp = new SortedDictionary<string, List<MacroLine>>();
            temp.Add("Press", new List<MacroLine>());
            temp.Add("Release", new List<MacroLine>());
            Recorded.Add(scope, temp);
        }

        /// <summary>
        /// Icon files are opened by relative path, so they resolve against the current working
        /// directory; "noDevice" reuses the error icon file.
        /// </summary>
        private void LoadIcons()
        {
            icons.Add("normal",new Icon("MW3.ico"));           //Default tray icon
            icons.Add("error",new Icon("MW3 Error.ico"));      //tray error icon
            icons.Add("loading",new Icon("MW3 Loading.ico"));  //tray load icon
            icons.Add("noDevice",new Icon("MW3 Error.ico"));   //tray no device icon
        }

        
        //switch systray icon
        public void SetNotifyIcon(string icontype)
        {
            // icontype must be one of the four keys added in LoadIcons; any other key makes the
            // SortedDictionary indexer throw KeyNotFoundException.
            sysTrayIcon.Icon = icons[icontype];
        }


        

        #region Loading Methods

        /// <summary>
        /// Appends the given text, " passed! " and the current time as one line to a fixed file on
        /// the C: drive, creating the file if needed.
        /// </summary>
        public void Logger(string s)
        {
            using (StreamWriter sw = new StreamWriter("C:\\errorlogger1.txt", true))
            {
                sw.WriteLine(s + " passed! " + DateTime.Now.ToString());
                sw.Close();
            }
        }

        /// <summary>
        /// IntPtr.Size gives the bitness of the running process, not of the OS: 4 bytes means
        /// 32-bit and 8 means 64-bit, and any other size leaves platform64 unchanged.
        /// </summary>
        private void GetPlatform()
        {
            if (IntPtr.Size == 4)
                platform64 = false;
            else if (IntPtr.Size == 8)
                platform64 = true;
        }
        /// <summary>
        /// Form Load event handler
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            // Clears the error text in the status strip when the form first loads.
            toolStripStatusLabelError.Text = "";
        }

        /// <summary>
        /// Draws the device's background graphics first, then makes the image box visible so the
        /// finished picture is shown.
        /// </summary>
        private void LoadDeviceGUI(XKDevice xkd)
        {
            //load the generic background
            LoadDeviceGraphics(xkd);
            IM.Visible = true;
        }
        #endregion

    }
}
