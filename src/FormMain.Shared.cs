using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MW3
{
    /// <summary>
    /// Folders, names, script tags and shared state that the other pieces of FormMain use.
    /// </summary>
    public partial class FormMain
    {
        #region Folders and files
        public const string APPNAME = "MW3";
        public static readonly string APPVERSION = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// The program's folder; the device library, the macro library and the plugins are under it.
        /// </summary>
        public static readonly string STARTDIR = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string DEVICEDIR = Path.Combine("Library", "Device Library");
        public const string IMAGESDIR = "Images";
        public const string MACROS_FOLDER = "Macros";
        public const string PLUGIN_FOLDER = "Plugins";
        public const string RUN_FOLDER = "Run";
        /// <summary>
        /// The user's own files: settings, error log, device scripts and their backups.
        /// </summary>
        public static readonly string LOCALAPPDATADIR = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), APPNAME);
        public const string APPSETTINGS_PATH = "AppSettings.xml";
        public static readonly string PATH_APPSETTING = LOCALAPPDATADIR;
        public static readonly string ERRORLOG = Path.Combine(LOCALAPPDATADIR, "ErrorLog.txt");
        public static readonly string PATH_MYSCRIPTS = Path.Combine(LOCALAPPDATADIR, "Scripts");
        public static readonly string PATH_BACKUP = Path.Combine(PATH_MYSCRIPTS, "Backup");
        /// <summary>
        /// The file that a file path remembered for deletion at the next start is kept in.
        /// </summary>
        private static readonly string PATH_TODELETE = Path.Combine(LOCALAPPDATADIR, "PathToDelete.txt");
        public const string TXT_NODEVICE = "No Device";
        /// <summary>
        /// "0" logs nothing, "1" writes the log file, "2" the event log (see ErrorLog.ErrorRoutine).
        /// </summary>
        public static string ErrLogType = "1";
        #endregion

        #region Script tags
        // Every tag is bracketed, so that an opening tag is never part of a closing one.
        public const string MWTAG1 = "[MWTAG1]", MWTAG1_ = "[/MWTAG1]";
        public const string MWTAG4 = "[MWTAG4]", MWTAG4_ = "[/MWTAG4]";
        public const string MWTAG6 = "[MWTAG6]", MWTAG6_ = "[/MWTAG6]";
        public const string MWTAG7 = "[MWTAG7]", MWTAG7_ = "[/MWTAG7]";
        public const string MWTAG8 = "[MWTAG8]";
        public const string MWTAG9 = "[MWTAG9]", MWTAG9_ = "[/MWTAG9]";
        public const string MWTAG10 = "[MWTAG10]", MWTAG11 = "[MWTAG11]", MWTAG10_11_ = "[/MWTAG10/MWTAG11]";
        public const string MWTAG12 = "[MWTAG12]", MWTAG12_ = "[/MWTAG12]";
        public const string MWTAG13 = "[MWTAG13]";
        public const string MWTAG14 = "[MWTAG14]";
        public const string MWTAG15 = "[MWTAG15]", MWTAG15_ = "[/MWTAG15]";
        public const string MWTAG16 = "[MWTAG16]", MWTAG16_ = "[/MWTAG16]";
        public const string MWTAG17 = "[MWTAG17]";
        public const string HWTAG1 = "[HWTAG1]", HWTAG2 = "[HWTAG2]", HWTAG3 = "[HWTAG3]";
        public const string HWTAG4 = "[HWTAG4]", HWTAG4_ = "[/HWTAG4]";
        #endregion

        #region Function parameter controls
        // Name prefixes of the controls made for a function's parameters.
        private const string SCRPLT_TXTINPUT = "txtInput_";
        private const string SCRPLT_PARAM_NAME = "lblParam_";
        private const string SCRPLT_PARAM_UNIT = "lblUnit_";
        #endregion

        #region State
        /// <summary>
        /// Every keypad that is connected or opened from a script file.
        /// </summary>
        public static List<XKDevice> XKdevices = new List<XKDevice>();
        public static int selecteDevID = -1;
        public static int selecteDevPID = -1;
        public static int selecteDevUID = -1;
        public static string selecteDevName = "";
        /// <summary>
        /// CID of the key pressed last on a keypad.
        /// </summary>
        public static int currentKeyHit = -1;
        /// <summary>
        /// Number of keypads found at the last enumeration; 0 makes ReGetDevices rebuild every device.
        /// </summary>
        private int mDeviceCount = 0;
        /// <summary>
        /// The scope (layer and application) whose macros the panel edits, and the default scopes:
        /// the default layer and every application, in software and in hardware mode.
        /// </summary>
        private Scope scope = new Scope(new Layer("<Default>", "", -1), new App("", ""));
        private Scope scope_def = new Scope(new Layer("<Default>", "", -1), new App("", ""));
        private Scope scope_hw_def = new Scope(new Layer("Layer_1", "Layer_1", 1), new App("", ""));
        private global::PluginServices.AvailablePlugin[] Plugins;
        private List<GenericScript> GenericScripts = new List<GenericScript>();
        #endregion

        #region Types
        public enum DeviceMode { Unknown, Software, Hardware, Reflector }
        public enum EndPoint { SplatInput, SplatOutput, Keyboard, Mouse, Joystick }
        public enum ProgrammingMode { Off, Restricted, Full }
        public enum RecordingMode { KeyCapture, Text, Shortcut, Function }
        delegate void SetStripBarTextCallback(ToolStripLabel toolStripLabel, string text, string tooltiptext);
        delegate void SetMacroPanelDelegate(int pid, int uid, int devID, string keyName, string layer, string app);
        #endregion
    }
}
