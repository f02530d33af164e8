/*
 * Data model for a device the program works with: identity numbers, file and folder paths, mode
 * and memory-access flags, and nested objects for its controls, its input and output report
 * layouts and its last input report. Almost every member is a plain property over a field with a
 * default and no checks, and setters swap whole objects or lists rather than copying into them.
 * XKDeviceComparer treats two devices as the same when both PID and UID match, while CompareTo
 * orders devices by PID alone. XKControl, InputFields, InputType, OutputType and the list
 * properties start as empty, non-null instances, so a fresh device can be filled in without null
 * checks.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using Interfaces;

namespace MW3
{
    /// <summary>
    /// Lets hashed collections such as HashSet or Dictionary identify a device by PID plus UID
    /// rather than by reference.
    /// </summary>
    public class XKDeviceComparer : EqualityComparer<XKDevice>
    {
        public override bool Equals(XKDevice x, XKDevice y)
        {
            return x.PID == y.PID &&
                 x.UID == y.UID;
        }
        public override int GetHashCode(XKDevice obj)
        {
            // Hashing on PID alone agrees with Equals, since equal devices always share a PID;
            // units of one model with different UIDs land in the same bucket and Equals tells them
            // apart.
            return obj.PID.GetHashCode();
        }
    }

    public class XKDevice:IComparable
    {
        bool _multiKey = false;

        public XKDevice()
        {

        }

        /// <summary>
        /// Explicit implementation, so it is reached through IComparable, for example by
        /// List.Sort() without a comparer. Devices sort ascending by PID, so PIDs 5 and 9 give a
        /// negative result; two devices with the same PID compare as 0 whatever their UID.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            // Passing anything other than an XKDevice throws InvalidCastException here.
            XKDevice other = (XKDevice)obj;
            int result= this.PID.CompareTo(other.PID);
            if(result==0)
                result = other.PID.CompareTo(this.PID);

            return result;
        }

        #region property
        private string _deviceImgPath = null;
        public string DeviceImgPath
        {
            get { return _deviceImgPath; }
            set { _deviceImgPath = value; }
        }
        private string _deviceName = null;
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        private string _path_config = null;
        public string Path_config
        {
            get { return _path_config; }
            set { _path_config = value; }
        }

        private string _path_deviecfolder = null;
        public string DeviceFolderPath
        {
            get { return _path_deviecfolder; }
            set { _path_deviecfolder = value; }
        }
        private string _path_script = null;
        public string ScriptPath
        {
            get { return _path_script; }
            set { _path_script = value; }
        }
        private string _scriptSource = null;
        public string ScriptSource
        {
            get { return _scriptSource; }
            set { _scriptSource = value; }
        }

        private string _deviceModeDisplayName = null;
        public string DeviceModeDisplay
        {
            get { return _deviceModeDisplayName; }
            set { _deviceModeDisplayName = value; }
        }

        private int _pid = 0;
        public int PID
        {
            get { return _pid; }
            set { _pid = value; }
        }

        /// <summary>
        /// PID starts at 0 and UID at -1 until assigned; because the comparer uses both, two fresh
        /// devices with the same PID and no UID count as equal.
        /// </summary>
        private int _uid = -1;
        public int UID
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private int _devid = -1;
        public int DevID
        {
            get { return _devid; }
            set { _devid = value; }
        }

        private int _memoryCapacity = 0;
        public int MemoryCapacity
        {
            get { return _memoryCapacity; }
            set { _memoryCapacity = value; }
        }

        private int _rotationDegree = 0;
        public int RotationDegree
        {
            get { return _rotationDegree; }
            set { _rotationDegree = value; }
        }

        private byte _type = 0;
        public byte Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private bool _rotatable = false;
        public bool Rotatable
        {
            get { return _rotatable; }
            set { _rotatable = value; }
        }
        public bool MultiKey
        {
            get { return _multiKey; }
            set { _multiKey = value; }
        }
        bool online = false;
        public bool Online
        {
            get { return online; }
            set { online = value; }
        }

        private bool _guiOpen = false;
        public bool GUIOpen
        {
            get { return _guiOpen; }
            set { _guiOpen = value; }
        }

        /// <summary>
        /// Starts null, unlike the other object properties, so it has to be checked before use.
        /// </summary>
        IScript _scriptInterface = null;
        public IScript ScriptInterface
        {
            get
            {
                return _scriptInterface;
            }
            set
            {
                _scriptInterface = value;
            }
        }

        /// <summary>
        /// Created with the device so its control lists can be filled right away; the setter swaps
        /// the whole set of controls.
        /// </summary>
        XKControl _xkControl = new XKControl();
        public XKControl XKControl
        {
            get { return _xkControl; }
            set { _xkControl = value; }
        }
        InputFields _inputFields = new InputFields();
        public InputFields InputFields
        {
            get { return _inputFields; }
            set { _inputFields = value; }
        }
        /// <summary>
        /// The setter replaces the list reference, so code still holding the previous list keeps
        /// seeing the old bytes.
        /// </summary>
        List<byte> _lastInputReport = new List<byte>();
        //Full report rcvd
        public List<byte> LastInputReport
        {
            get { return _lastInputReport; }
            set { _lastInputReport = value; }
        }
        InputType _inputType = new InputType();
        public InputType InputType
        {
            get {return _inputType; }
            set { _inputType = value; }
        }

        List<FormMain.EndPoint> _endpoints = new List<FormMain.EndPoint>();
        public List<FormMain.EndPoint> Endpoints
        {
            get {return _endpoints; }
            set { _endpoints = value; }
        }

        OutputType _outputType = new OutputType();
        public OutputType OutputType
        {
            get { return _outputType; }
            set { _outputType = value; }
        }



        /// <summary>
        /// Starts as Unknown, the same default as PreviousMode below, until the device's mode is
        /// set.
        /// </summary>
        MW3.FormMain.DeviceMode _devicemode = MW3.FormMain.DeviceMode.Unknown;
        public MW3.FormMain.DeviceMode DeviceMode
        {
            get { return _devicemode; }
            set { _devicemode = value; }
        }

        /// <summary>
        /// The mode the unit had before it was switched for reading or writing its memory.
        /// </summary>
        public MW3.FormMain.DeviceMode PreviousMode { get; set; } = MW3.FormMain.DeviceMode.Unknown;
        /// <summary>
        /// Whether the macros in the unit's memory may be read, and written back.
        /// </summary>
        public bool ReadMemory { get; set; } = true;
        /// <summary>
        /// Both flags default to true, so reading and writing memory are allowed until something
        /// clears them.
        /// </summary>
        public bool WriteMemory { get; set; } = true;

        #endregion
    }

    /// <summary>
    /// Groups a device's controls by kind: one list per kind plus a single joystick object, all
    /// created up front, so a kind the device lacks shows up as an empty list rather than null.
    /// </summary>
    public class XKControl
    {
        List<XKButton> _xkbutton = new List<XKButton>();
        public List<XKButton> XKbutton
        {
            get { return _xkbutton; }
            set { _xkbutton = value; }
        }

        List<XKAnalog> _xkanalog = new List<XKAnalog>();
        public List<XKAnalog> XKanalog
        {
            get { return _xkanalog; }
            set { _xkanalog = value; }
        }

        List<XKScroller> _xkscroller = new List<XKScroller>();
        public List<XKScroller> XKscroller
        {
            get { return _xkscroller; }
            set { _xkscroller = value; }
        }

        List<XKLed> _xkled = new List<XKLed>();
        public List<XKLed> XKled
        {
            get { return _xkled; }
            set { _xkled = value; }
        }

        List<XKDigiOut> _xkdigout = new List<XKDigiOut>();
        public List<XKDigiOut> XKdigiout
        {
            get { return _xkdigout; }
            set { _xkdigout = value; }
        }

        List<XKBacklight> _xkbacklight = new List<XKBacklight>();
        public List<XKBacklight> XKbacklight
        {
            get { return _xkbacklight; }
            set { _xkbacklight = value; }
        }

        List<XKString> _xkascii = new List<XKString>();
        public List<XKString> XKString
        {
            get { return _xkascii; }
            set { _xkascii = value; }
        }

        List<XKLCD> _xklcd = new List<XKLCD>();
        public List<XKLCD> XKLCD
        {
            get { return _xklcd; }
            set { _xklcd = value; }
        }
        List<XKBeeper> _xkbeeper = new List<XKBeeper>();

        public List<XKBeeper> XKBeeper
        {
            get { return _xkbeeper; }
            set { _xkbeeper = value; }
        }

        XKJoystick _xkjoy= new XKJoystick();

        public XKJoystick XKJoystick
        {
            get { return _xkjoy; }
            set { _xkjoy = value; }
        }
    }

    /// <summary>
    /// A scroller is an XKAnalog with an added byte Value ranging from 0 to 255, and it is kept in
    /// its own list on XKControl.
    /// </summary>
    public class XKScroller : XKAnalog
    {
        byte _Value = 0;
        public byte Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }

    /// <summary>
    /// Joystick state: X, Y and Z are signed bytes from -128 to 127 starting at 0, Hat is an
    /// unsigned byte, and Buttons holds the joystick's buttons.
    /// </summary>
    public class XKJoystick
    {
        List<XKJoystickButton> _buttons = new List<XKJoystickButton>();
        public List<XKJoystickButton> Buttons
        {
            get { return _buttons; }
            set { _buttons = value; }
        }
        sbyte x = 0;

        public sbyte X
        {
            get { return x; }
            set { x = value; }
        }
        sbyte y = 0;

        public sbyte Y
        {
            get { return y; }
            set { y = value; }
        }
        sbyte z = 0;

        public sbyte Z
        {
            get { return z; }
            set { z = value; }
        }

        byte hat = 0;

        public byte Hat
        {
            get { return hat; }
            set { hat = value; }
        }

        
    }
    /// <summary>
    /// Input-report fields for a device: a unit ID byte, timestamp bytes and a list of
    /// DescriptorInfo entries, all starting at zero or empty.
    /// </summary>
    public class InputFields
    {
        byte _unitIDByte = 0;

        public byte unitIDByte
        {
            get { return _unitIDByte; }
            set { _unitIDByte = value; }
        }
        TimeStampData _timeStampData = new TimeStampData();

        public TimeStampData TimeStampData
        {
            get { return _timeStampData; }
            set { _timeStampData = value; }
        }

        List<DescriptorInfo> _descriptorData = new List<DescriptorInfo>();
        public List<DescriptorInfo> DescriptorData
        {
            get { return _descriptorData; }
            set { _descriptorData = value; }
        }
    }
    public class InputType
    {
        /// <summary>
        /// Outer keys are strings, each mapping to a SortedList of byte keys to strings; both
        /// levels stay sorted by key and throw on Add of a duplicate key.
        /// </summary>
        SortedList<string, SortedList<byte, string>> _InputReport = new SortedList<string, SortedList<byte, string>>();
        public SortedList<string, SortedList<byte, string>> InputReport
        {
            get { return _InputReport; }
            set { _InputReport = value; }
        }
    }

    public class OutputType
    {
        //Dictionary for report containing several bytes
        //e.g.LED
        SortedList<string, List<OutputByte>> _OutputReport = new SortedList<string, List<OutputByte>>();
        public SortedList<string, List<OutputByte>> OutputReport
        {
            get { return _OutputReport; }
            set { _OutputReport = value; }
        }
        
        //For Single Byte per report id
        //e.g. Backlight
        byte _ReportIDByte = 0;
        public byte ReportIDByte
        {
            get { return _ReportIDByte; }
            set { _ReportIDByte = value; }
        }
        /// <summary>
        /// ReportIDByte and ReportValue both start at 0 and are set independently; nothing in this
        /// class ties them to entries in OutputReport.
        /// </summary>
        byte _ReportValue = 0;
        public byte ReportValue
        {
            get { return _ReportValue; }
            set { _ReportValue = value; }
        }
    }

    /// <summary>
    /// BytesInOrder has a getter only, so the list object stays fixed for the life of the instance
    /// while its contents can still be added to or cleared.
    /// </summary>
    public class TimeStampData
    {
        List<byte> _bytesInOrder = new List<byte>();
        public List<byte> BytesInOrder
        {
            get { return _bytesInOrder; }
        }
    }
}
