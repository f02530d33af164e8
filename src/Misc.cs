/*
 * Plain holders and helpers. MacroLine holds display and details text, two flags and an optional
 * Scriplet, and starts empty and false. Item builds the value and display strings for one device
 * entry from its name, mode text, device ID and unit ID, where -1 IDs select offline or virtual
 * labels. CustomControl bundles a Windows Forms control with its option, names, default, unit,
 * range and order. The two matchers test a string by substring or by regular expression.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace MW3
{
    public class MacroLine
    {
        private string display = System.String.Empty;
        private string details = System.String.Empty;
        private bool keyboardCaptured = false;
        private Scriplet scriplet = null;
        private bool edited = false;
        public MacroLine() { }
        public string Display
        {
            get { return this.display; }
            set { this.display = value; }
        }
        public string Details
        {
            get { return this.details; }
            set { this.details = value; }
        }
        public bool KeyboardCaptured
        {
            get { return this.keyboardCaptured; }
            set { this.keyboardCaptured = value; }
        }
        public bool Edited
        {
            get { return this.edited; }
            set { this.edited = value; }
        }
        public Scriplet Scriplet
        {
            get { return this.scriplet; }
            set { this.scriplet = value; }
        }
    }

    public class Item
    {
        private string Name;
        private int PID;
        private int UID;
        private int DevID;
        private string display;
        private string DevModeDisplay;
        private string value;
        public Item(string name, int pid, int uid, int devID, string DevModeDisp)
        {
            this.Name = name;
            this.UID = uid;
            this.DevID = devID;
            this.PID = pid;
            this.DevModeDisplay = DevModeDisp;
            // Value joins name, device ID and unit ID, the two IDs apart, e.g. "Pad" with 3 and 12
            // gives "Pad3_12", so distinct pairs ("Pad" 31 and 2: "Pad31_2") never share a text.
            this.value = name + devID + "_" + uid;

            // The branches are checked in order, and the first match sets display. A device ID
            // above -1 gives name, mode and ID, or name and mode when the unit ID is -1. A device
            // ID of -1 prefixes Offline when a unit ID is set, and Virtual when both are -1. For
            // example, "Pad", "PID 2", devID -1 and uid 5 give "Offline | Pad | PID 2 | ID: 5".
            // Combinations no branch covers, such as an empty name with a device ID, or IDs below
            // -1, leave display null.
            if ((!String.IsNullOrEmpty(name)) && (!String.IsNullOrEmpty(DevModeDisp)) && (devID > -1) && (uid > -1))
                this.display = name + " | " + DevModeDisp + " | ID: " + UID;
            else if ((!String.IsNullOrEmpty(name)) && (devID > -1) && (uid == -1))
                this.display = name + " | " + DevModeDisp;
            else if ((!String.IsNullOrEmpty(name)) && (String.IsNullOrEmpty(DevModeDisp)) && (devID > -1) && (uid > -1))
                this.display = name + " | ID: " + UID;
            else if ((!String.IsNullOrEmpty(name)) && (!String.IsNullOrEmpty(DevModeDisp)) && (devID == -1) && (uid > -1))
                this.display = "Offline | " + name + " | " + DevModeDisp + " | ID: " + UID;
            else if ((!String.IsNullOrEmpty(name)) && (String.IsNullOrEmpty(DevModeDisp)) && (devID == -1) && (uid > -1))
                this.display = "Offline | " + name + " | ID: " + UID;
            else if ((!String.IsNullOrEmpty(name)) && (!String.IsNullOrEmpty(DevModeDisp)) && (devID == -1) && (uid == -1))
                this.display = "Virtual | " + name + " | " + DevModeDisp;
            else if ((!String.IsNullOrEmpty(name)) && (String.IsNullOrEmpty(DevModeDisp)) && (devID == -1) && (uid == -1))
                this.display = "Virtual | " + name;
            else if ((String.IsNullOrEmpty(name)) && (devID == -1) && (uid == -1))
            {
                this.display = FormMain.TXT_NODEVICE;
                this.value = FormMain.TXT_NODEVICE;
            }
        }
        public string Value { get { return this.value; } }
        public string Display { get { return this.display; } }
        public string DeviceModeDisplay { get { return this.DevModeDisplay; } }
        public string DeviceName { get { return this.Name; } }
        public int Pid { get { return this.PID; } }
        public int UnitID { get { return this.UID; } }
        public int DeviceID { get { return this.DevID; } }
    }

    /// <summary>
    /// All values are kept as given. The range is not checked against the default, and callers read
    /// the public fields directly.
    /// </summary>
    public class CustomControl
    {
        public Control control;
        public string name;
        public string title;
        public string defaultVal;
        public string unit;
        public int min;
        public int max;
        public int order;
        public string controlOption;
        public CustomControl(Control c, string ControlOption, string CName, string CTitle, string DefVal, string Unit, int MinVal, int MaxVal, int Order)
        {
            this.control = c;
            this.controlOption = ControlOption;
            this.name = CName;
            this.title = CTitle;
            this.defaultVal = DefVal;
            this.min = MinVal;
            this.max = MaxVal;
            this.unit = Unit;
            this.order = Order;
        }
    }

    /// <summary>
    /// Match is a case-sensitive, ordinal substring test. An empty pattern matches every string,
    /// and a null x throws.
    /// </summary>
    public class stringMatcher
    {
        string s;
        public stringMatcher(string s) { this.s = s; }
        public bool Match(string x)
        {
            if (x.Contains(s)) return true;
            return false;
        }
    }

    public class regexMatcher
    {
        string s;
        public regexMatcher(string s) { this.s = s; }
        /// <summary>
        /// The static Regex.IsMatch parses the pattern on each call and caches recently used
        /// patterns. An invalid pattern throws ArgumentException only when Match runs, not in the
        /// constructor.
        /// </summary>
        public bool Match(string x)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(x, s)) return true;
            return false;
        }
    }
}
