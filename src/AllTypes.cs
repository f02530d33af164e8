/*
 * Plain data holders, one class per kind of device element, with no logic beyond get/set
 * properties and constructors. Every class has a Name and a Byte value, most also carry a CID, and
 * several add a Bit. Six of them also hold a Coordinates list and an ImagePaths dictionary, which
 * their constructors create empty so callers can add to them at once. Every setter stores the
 * given value or reference as is, with no null or range check, so assigned lists and dictionaries
 * are shared with the caller rather than copied. Nothing here changes BS or LS after construction;
 * callers set them.
 */
using System;
using System.Collections.Generic;

namespace MW3
{
    /// <summary>
    /// Holds one button's settings and current state, including three separate macro lists. Its
    /// Byte and Bit are unsigned bytes (0 to 255), unlike the SByte fields (-128 to 127) used by
    /// most other classes here, so values moved between them may need a cast.
    /// </summary>
    public class XKButton
    {
        private UInt16 _cid = 0; 
        private Byte _Byte= 0, _Bit = 0, _GUI = 0;
        private String _Name = "", _MultiKey = "", _Text = ""; 
        /// <summary>
        /// Starts at -1 and keeps that value until a caller sets ScanCode.
        /// </summary>
        private Int32 _hwScan = -1;
        private Boolean _HWModeAvailable = false, _virtual = false, _Restricted = false;
        private ButtonState _bs = ButtonState.Up;
        /// <summary>
        /// Three independent lists; the constructor creates all of them, so a new button has empty,
        /// non-null macro lists.
        /// </summary>
        private List<ControlLib.ButtonData.Macro> _xkmacroSW, _xkmacroHWdev, _xkmacroHWscr;
        private List<UInt16> coordinates;
        /// <summary>
        /// A SortedDictionary keeps its keys in order with the default string comparer, so
        /// enumeration comes back sorted by key, and calling Add with a key already present throws
        /// ArgumentException.
        /// </summary>
        private SortedDictionary<String, String> imagePaths;

        public ButtonState BS { get { return _bs; } set { _bs = value; } }
        public UInt16 CID { get { return _cid; } set { _cid = value; } }
        public Byte Byte { get { return _Byte; } set { _Byte = value; } }
        public Byte GUI { get { return _GUI; } set { _GUI = value; } }
        public Byte Bit { get { return _Bit; } set { _Bit = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
        public String Text { get { return _Text; } set { _Text = value; } }
        public Int32 ScanCode { get { return _hwScan; } set { _hwScan = value; } }
        public String MultiKey { get { return _MultiKey; } set { _MultiKey = value; } }
        public Boolean Restricted { get { return _Restricted; } set { _Restricted = value; } }
        public Boolean HWModeProgrammable { get { return _HWModeAvailable; } set { _HWModeAvailable = value; } }
        public Boolean Virtual { get { return _virtual; } set { _virtual = value; } }
        /// <summary>
        /// Assigning null here is accepted, and any later Add or Count through the property would
        /// then throw NullReferenceException.
        /// </summary>
        public List<UInt16> Coordinates { get { return coordinates; } set { coordinates = value; } }
        public SortedDictionary<String, String> ImagePaths { get { return imagePaths; } set { imagePaths = value; } }
        public List<ControlLib.ButtonData.Macro> MacroSW { get { return _xkmacroSW; } set { _xkmacroSW = value; } }
        public List<ControlLib.ButtonData.Macro> MacroHW_dev { get { return _xkmacroHWdev; } set { _xkmacroHWdev = value; } }
        public List<ControlLib.ButtonData.Macro> MacroHW_scr { get { return _xkmacroHWscr; } set { _xkmacroHWscr = value; } }

        /// <summary>
        /// The scalar assignments repeat the field initializers. What the constructor adds is the
        /// creation of the three macro lists, the coordinate list and the image dictionary.
        /// </summary>
        public XKButton()
        {
            BS = ButtonState.Up;
            _cid = 0;
            _Byte = 0;
            _Bit = 0;
            _GUI = 0;
            _Name = "";
            _MultiKey = "";
            _Text = "";
            _hwScan = -1;
            _virtual = false;
            _Restricted = false;
            _HWModeAvailable = false;
            _xkmacroSW = new List<ControlLib.ButtonData.Macro>();
            _xkmacroHWdev = new List<ControlLib.ButtonData.Macro>();
            _xkmacroHWscr = new List<ControlLib.ButtonData.Macro>();

            // Capacity 4 only reserves room: Count starts at 0, so Coordinates[0] throws
            // ArgumentOutOfRangeException until a value has been added.
            coordinates = new List<ushort>(4);
            imagePaths = new SortedDictionary<String, String>();
        }
    }

    /// <summary>
    /// Holds one analog input. It has a single macro list rather than the button's three, and no BS
    /// state.
    /// </summary>
    public class XKAnalog
    {
        private UInt16 _cid = 0;
        private Byte _Byte = 0;
        private Byte _GUI = 0;
        /// <summary>
        /// Val and Cal are SByte, so each stays within -128 to 127; assigning 200 needs an explicit
        /// cast, which gives -56 in an unchecked context.
        /// </summary>
        private SByte _Val = 0, _Cal = 0;
        private String _Name = "";
        /// <summary>
        /// Stays null after construction, unlike the lists, so callers must assign an array before
        /// reading Value.Length or indexing it.
        /// </summary>
        private Int32[] _Value = null;
        private Boolean _HWModeAvailable = false, _Restricted = false;
        private List<ControlLib.ButtonData.Macro> _xkmacro;
        private List<UInt16> coordinates;
        private SortedDictionary<String, String> imagePaths;

        public UInt16 CID { get { return _cid; } set { _cid = value; } }
        public Byte Byte { get { return _Byte; } set { _Byte = value; } }
        public SByte Val { get { return _Val; } set { _Val = value; } }
        public SByte Cal { get { return _Cal; } set { _Cal = value; } }
        public Byte GUI { get { return _GUI; } set { _GUI = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
        public List< ControlLib.ButtonData.Macro> Macro { get { return _xkmacro; } set { _xkmacro = value; } }
        public Boolean Restricted { get { return _Restricted; } set { _Restricted = value; } }
        /// <summary>
        /// The property name is spelled HardwareModeAvaliable, so code using this class must match
        /// that spelling.
        /// </summary>
        public Boolean HardwareModeAvaliable { get { return _HWModeAvailable; } set { _HWModeAvailable = value; } }
        public List<UInt16> Coordinates { get { return coordinates; } set { coordinates = value; } }
        public SortedDictionary<String, String> ImagePaths { get { return imagePaths; } set { imagePaths = value; } }
        public Int32[] Value { get { return _Value; } set { _Value = value; } }

        public XKAnalog()
        {
            _cid = 0;
            _Byte = 0;
            _GUI = 0;
            _Val = 0;
            _Cal = 0;
            _Name = "";
            _Value = null;
            _HWModeAvailable = false;
            _Restricted = false;
            _xkmacro = new List<ControlLib.ButtonData.Macro>();

            coordinates = new List<ushort>(4);
            imagePaths = new SortedDictionary<String, String>();
        }
    }

    /// <summary>
    /// Has no constructor and no CID, coordinates or images; BS starts as Up from its field
    /// initializer.
    /// </summary>
    public class XKJoystickButton
    {
        private SByte _Byte = 0, _Bit = 0;
        private String _Name = "";
        private ButtonState _bs = ButtonState.Up;

        public SByte Byte { get { return _Byte; } set { _Byte = value; } }
        public SByte Bit { get { return _Bit; } set { _Bit = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
        public ButtonState BS { get { return _bs; } set { _bs = value; } }
    }

    /// <summary>
    /// Value starts at -1, so a caller can tell an instance whose Value was never assigned from one
    /// holding 0 or above.
    /// </summary>
    public class XKString
    {
        private Byte _Byte = 0;
        private String _Name = "";
        private UInt16 _cid = 0;
        private Int32 _value = -1;

        public UInt16 CID { get { return _cid; } set { _cid = value; } }
        public Byte Byte { get { return _Byte; } set { _Byte = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
        public Int32 Value { get { return _value; } set { _value = value; } }
    }

    /// <summary>
    /// Only the two collections need a constructor; LS starts as Unknown and Layer as null from the
    /// field initializers.
    /// </summary>
    public class XKLed
    {
        private LedState _ls = LedState.Unknown;
        private UInt16 _cid = 0;
        /// <summary>
        /// Stays null until assigned, so string methods called on Layer need a null check first.
        /// </summary>
        private String _layer = null;
        private SByte _Byte = 0, _Bit = 0;
        private String _Name = "";
        private List<UInt16> coordinates;
        private SortedDictionary<String, String> imagePaths;

        public LedState LS { get { return _ls; } set { _ls = value; } }
        public UInt16 CID { get { return _cid; } set { _cid = value; } }
        public String Layer { get { return _layer; } set { _layer = value; } }
        public SByte Byte { get { return _Byte; } set { _Byte = value; } }
        public SByte Bit { get { return _Bit; } set { _Bit = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
        public List<UInt16> Coordinates { get { return coordinates; } set { coordinates = value; } }
        public SortedDictionary<String, String> ImagePaths { get { return imagePaths; } set { imagePaths = value; } }

        public XKLed()
        {
            coordinates = new List<ushort>(4);
            imagePaths = new SortedDictionary<String, String>();
        }
    }

    /// <summary>
    /// Has the same members and defaults as XKLed but is a separate type, so an instance of one
    /// cannot be passed where the other is expected.
    /// </summary>
    public class XKDigiOut
    {
        private LedState _ls = LedState.Unknown;
        private UInt16 _cid = 0;
        private String _layer = null;
        private SByte _Byte = 0, _Bit = 0;
        private String _Name = "";
        private List<UInt16> coordinates;
        private SortedDictionary<String, String> imagePaths;

        public LedState LS { get { return _ls; } set { _ls = value; } }
        public UInt16 CID { get { return _cid; } set { _cid = value; } }
        public String Layer { get { return _layer; } set { _layer = value; } }
        public SByte Byte { get { return _Byte; } set { _Byte = value; } }
        public SByte Bit { get { return _Bit; } set { _Bit = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
        public List<UInt16> Coordinates { get { return coordinates; } set { coordinates = value; } }
        public SortedDictionary<String, String> ImagePaths { get { return imagePaths; } set { imagePaths = value; } }

        public XKDigiOut()
        {
            coordinates = new List<ushort>(4);
            imagePaths = new SortedDictionary<String, String>();
        }
    }

    /// <summary>
    /// Like XKLed but without LS or Layer; it holds only identity, position values and drawing
    /// data.
    /// </summary>
    public class XKBeeper
    {
        private UInt16 _cid = 0;
        private SByte _Byte = 0, _Bit = 0;
        private String _Name = "";
        private List<UInt16> coordinates;
        private SortedDictionary<String, String> imagePaths;

        public UInt16 CID { get { return _cid; } set { _cid = value; } }
        public SByte Byte { get { return _Byte; } set { _Byte = value; } }
        public SByte Bit { get { return _Bit; } set { _Bit = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
        public List<UInt16> Coordinates { get { return coordinates; } set { coordinates = value; } }
        public SortedDictionary<String, String> ImagePaths { get { return imagePaths; } set { imagePaths = value; } }

        public XKBeeper()
        {
            coordinates = new List<ushort>(4);
            imagePaths = new SortedDictionary<String, String>();
        }
    }

    /// <summary>
    /// Has no Coordinates or ImagePaths and no constructor, so every member gets its value from the
    /// field initializers.
    /// </summary>
    public class XKBacklight
    {
        private LedState _ls = LedState.Unknown;
        private UInt16 _cid = 0;
        private SByte _Byte = 0, _Bit = 0;
        /// <summary>
        /// Starts at -1, so -1 shows that Val has not been set; it is an Int32, so a caller can
        /// store any int.
        /// </summary>
        private Int32 _Val = -1;
        private String _Name = "";

        public LedState LS { get { return _ls; } set { _ls = value; } }
        public UInt16 CID { get { return _cid; } set { _cid = value; } }
        public SByte Byte { get { return _Byte; } set { _Byte = value; } }
        public SByte Bit { get { return _Bit; } set { _Bit = value; } }
        public Int32 Val { get { return _Val; } set { _Val = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
    }

    /// <summary>
    /// Has a Byte but no Bit, and its Byte is SByte, limited to -128 to 127.
    /// </summary>
    public class XKLCD
    {
        private UInt16 _cid = 0;
        private SByte _Byte = 0;
        private String _Name = "";
        private List<UInt16> coordinates;
        private SortedDictionary<String, String> imagePaths;

        public UInt16 CID { get { return _cid; } set { _cid = value; } }
        public SByte Byte { get { return _Byte; } set { _Byte = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
        public List<UInt16> Coordinates { get { return coordinates; } set { coordinates = value; } }
        public SortedDictionary<String, String> ImagePaths { get { return imagePaths; } set { imagePaths = value; } }

        public XKLCD()
        {
            coordinates = new List<ushort>(4);
            imagePaths = new SortedDictionary<String, String>();
        }
    }

    /// <summary>
    /// The smallest holder here: only Byte, Bit and Name, all with initializer defaults.
    /// </summary>
    public class DescriptorInfo
    {
        private SByte _Byte = 0, _Bit = 0;
        private String _Name = "";

        public SByte Byte { get { return _Byte; } set { _Byte = value; } }
        public SByte Bit { get { return _Bit; } set { _Bit = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
    }

    /// <summary>
    /// The only class with Int32 Byte and Value and a required constructor. Because no
    /// parameterless constructor is declared, new OutputByte() does not compile, and every instance
    /// gets all three values up front.
    /// </summary>
    public class OutputByte
    {
        private Int32 _Byte = 0;
        private Int32 _Value = 0;
        private String _Name = "";

        public Int32 Byte { get { return _Byte; } set { _Byte = value; } }
        public Int32 Value { get { return _Value; } set { _Value = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }

        /// <summary>
        /// Stores the arguments unchanged. A null _name gives Name null, replacing the empty-string
        /// default, and OutputByte(3, 255, "x") gives Byte 3, Value 255, Name "x".
        /// </summary>
        public OutputByte(Int32 _byte, Int32 _value, String _name)
        {
            _Byte = _byte;
            _Value = _value;
            _Name = _name;
        }
    }
}
