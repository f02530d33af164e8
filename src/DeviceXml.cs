/*
 * Defines the object model that XmlSerializer maps to and from a device description document. A
 * Device root carries identifying numbers, capability flags, Input and Output child elements, and
 * wrapped lists of XKImage and Mode entries; each Mode in turn holds a wrapped list of Endpoint
 * entries. Button, Analog, DataTypeByte and StringDataByte are attribute-only records. Every
 * property is a plain get/set over a private field with no checks, so field initializers decide
 * what an object holds when its attribute or element is absent from the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;



namespace MW3
{
    /// <summary>
    /// XmlRoot with an empty namespace makes the root a bare &lt;Device&gt; element with no
    /// namespace, and IsNullable=false means a null root is not written as an xsi:nil element.
    /// </summary>
    [XmlRoot("Device", Namespace = "", IsNullable = false)]
    public class Device
    {
        #region Attributes
        /// <summary>
        /// The -1 defaults for the vendor id and the three mode ids stay in place when the matching
        /// attribute is missing. This keeps an unset id distinct from an explicit 0.
        /// </summary>
        private int _vid = -1;
        private int _swmpid = -1;
        private int _hwmpid = -1;
        private int _rmpid = -1;
        /// <summary>
        /// XmlSerializer writes value-type attributes such as this one on every save, so
        /// MemoryCapacity="0" appears even when the value was never set.
        /// </summary>
        private int _memoryCapacity = 0;
        /// <summary>
        /// A null string attribute is left out on save, so Name is omitted until it is set. Button
        /// and Analog instead default to "", which is written as Name="".
        /// </summary>
        private string _name = null;
        /// <summary>
        /// Type is read as a byte, so an attribute value outside 0 to 255, or a non-decimal value,
        /// makes deserialization fail rather than wrap.
        /// </summary>
        private byte _type = 0;
        private bool _rotatable = false;
        private bool _multiKey = false;

        [XmlAttribute("VID")]
        public int VID
        {
            get { return _vid; }
            set { _vid = value; }
        }

        [XmlAttribute("SoftwareModePID")]
        public int SoftwareModePID
        {
            get { return _swmpid; }
            set { _swmpid = value; }
        }

        [XmlAttribute("HardwareModePID")]
        public int HardwareModePID
        {
            get { return _hwmpid; }
            set { _hwmpid = value; }
        }

        [XmlAttribute("ReflectorModePID")]
        public int ReflectorModePID
        {
            get { return _rmpid; }
            set { _rmpid = value; }
        }

        [XmlAttribute("MemoryCapacity")]
        public int MemoryCapacity
        {
            get { return _memoryCapacity; }
            set { _memoryCapacity = value; }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute("Type")]
        public byte Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [XmlAttribute("Rotatable")]
        public bool Rotatable
        {
            get { return _rotatable; }
            set { _rotatable = value; }
        }

        [XmlAttribute("MultiKey")]
        public bool MultiKey
        {
            get { return _multiKey; }
            set { _multiKey = value; }
        }
        #endregion
        #region Child
        /// <summary>
        /// The child objects start non-null, so a document with no &lt;Input&gt; or &lt;Output&gt;
        /// element still yields usable objects instead of nulls.
        /// </summary>
        private INPUT element_input = new INPUT();
        [XmlElement("Input")]
        public INPUT input
        {
            get { return element_input; }
            set { element_input = value; }
        }

        private OUTPUT element_output = new OUTPUT();
        [XmlElement("Output")]
        public OUTPUT output
        {
            get { return element_output; }
            set { element_output = value; }
        }

        /// <summary>
        /// XmlArray wraps the items in a container element, for example &lt;XKImages&gt;&lt;XKImage
        /// .../&gt;&lt;/XKImages&gt;. With no container element the initializer's empty list
        /// remains, so callers can iterate without a null check.
        /// </summary>
        private List<XKImage> element_images = new List<XKImage>();
        [XmlArray("XKImages")]
        [XmlArrayItem(typeof(XKImage))]
        public List<XKImage> images
        {
            get { return element_images; }
            set { element_images = value; }
        }

        /// <summary>
        /// Modes follows the same wrapping as images: &lt;Modes&gt; holds one &lt;Mode&gt; element
        /// per list entry.
        /// </summary>
        private List<Mode> element_modes = new List<Mode>();
        [XmlArray("Modes")]
        [XmlArrayItem(typeof(Mode))]
        public List<Mode> modes
        {
            get { return element_modes; }
            set { element_modes = value; }
        }
        #endregion 
    };

    /// <summary>
    /// [Serializable] has no effect on XmlSerializer, which reads and writes the public properties.
    /// It matters only to runtime formatters.
    /// </summary>
    [Serializable]
    public class DataTypeByte
    {
        /// <summary>
        /// Pairs a byte position with a free-text value. Value defaults to null, so the Value
        /// attribute is omitted on save until it is assigned.
        /// </summary>
        private byte DataByte = 0;
        [XmlAttribute("Byte")]
        public byte Byte
        {
            get { return DataByte; }
            set { DataByte = value; }
        }

        private string DataValue = null;
        [XmlAttribute("Value")]
        public string Value
        {
            get { return DataValue; }
            set { DataValue = value; }
        }
    }

    [Serializable]
    public class Button
    {
        /// <summary>
        /// Buttons default to available in hardware mode: a &lt;Button&gt; without this attribute
        /// deserializes as true, not false.
        /// </summary>
        private bool HWModeAvaliable = true;
        [XmlAttribute("HardwareModeAvaliable")]
        public bool HardwareModeAvaliable
        {
            get { return HWModeAvaliable; }
            set { HWModeAvaliable = value; }
        }

        private bool virtualButton = false;
        [XmlAttribute("Virtual")]
        public bool Virtual
        {
            get { return virtualButton; }
            set { virtualButton = value; }
        }

        /// <summary>
        /// Byte and Bit are both bytes, and nothing here limits Bit to 0 to 7. Any range rule must
        /// be enforced by whoever reads them.
        /// </summary>
        private byte ButtonByte = 0;
        [XmlAttribute("Byte")]
        public byte Byte
        {
            get { return ButtonByte; }
            set { ButtonByte = value; }
        }

        private byte ButtonBit = 0;
        [XmlAttribute("Bit")]
        public byte Bit
        {
            get { return ButtonBit; }
            set { ButtonBit = value; }
        }

        private byte ButtonGUI = 0;
        [XmlAttribute("GUIinterface")]
        public byte GUIinterface
        {
            get { return ButtonGUI; }
            set { ButtonGUI = value; }
        }

        /// <summary>
        /// The coordinates are ushort, so only 0 to 65535 is accepted. A negative value in the XML
        /// fails deserialization instead of clamping.
        /// </summary>
        private ushort X1 = 0;
        [XmlAttribute("x1")]
        public ushort x1
        {
            get { return X1; }
            set { X1 = value; }
        }

        private ushort X2 = 0;
        [XmlAttribute("x2")]
        public ushort x2
        {
            get { return X2; }
            set { X2 = value; }
        }

        private ushort Y1 = 0;
        [XmlAttribute("y1")]
        public ushort y1
        {
            get { return Y1; }
            set { Y1 = value; }
        }

        private ushort Y2 = 0;
        [XmlAttribute("y2")]
        public ushort y2
        {
            get { return Y2; }
            set { Y2 = value; }
        }

        /// <summary>
        /// The property is named cid but serialized as attribute CID. Code uses the lowercase name,
        /// while the XML uses the uppercase one.
        /// </summary>
        private ushort ButtonCID = 0;
        [XmlAttribute("CID")]
        public ushort cid
        {
            get { return ButtonCID; }
            set { ButtonCID = value; }
        }

        /// <summary>
        /// The empty-string defaults mean Name, Image and Text are always written, even when never
        /// set.
        /// </summary>
        private string ButtonName = "";
        [XmlAttribute("Name")]
        public string Name
        {
            get { return ButtonName; }
            set { ButtonName = value; }
        }

        private string ButtonImage = "";
        [XmlAttribute("Image")]
        public string Image
        {
            get { return ButtonImage; }
            set { ButtonImage = value; }
        }

        private string DisplayText = "";
        [XmlAttribute("Text")]
        public string Text
        {
            get { return DisplayText; }
            set { DisplayText = value; }
        }
    };

    /// <summary>
    /// Like Button, Analog holds byte and GUI fields plus a rectangle, and adds Cal, Val and two
    /// more coordinate pairs.
    /// </summary>
    [Serializable]
    public class Analog
    {
        private byte _byte = 0;
        [XmlAttribute("Byte")]
        public byte Byte
        {
            get { return _byte; }
            set { _byte = value; }
        }

        private byte _gui = 0;
        [XmlAttribute("GUIinterface")]
        public byte GUIinterface
        {
            get { return _gui; }
            set { _gui = value; }
        }

        /// <summary>
        /// Cal and Val are signed bytes (-128 to 127) defaulting to -1. An untouched object
        /// therefore saves Cal="-1" Val="-1", and a document missing them reads back -1.
        /// </summary>
        private sbyte _cal = -1;
        [XmlAttribute("Cal")]
        public sbyte Cal
        {
            get { return _cal; }
            set { _cal = value; }
        }

        private sbyte _val = -1;
        [XmlAttribute("Val")]
        public sbyte Val
        {
            get { return _val; }
            set { _val = value; }
        }

        private ushort _cid = 0;
        [XmlAttribute("CID")]
        public ushort CID
        {
            get { return _cid; }
            set { _cid = value; }
        }

        private ushort X1 = 0;
        [XmlAttribute("x1")]
        public ushort x1
        {
            get { return X1; }
            set { X1 = value; }
        }

        private ushort X2 = 0;
        [XmlAttribute("x2")]
        public ushort x2
        {
            get { return X2; }
            set { X2 = value; }
        }

        private ushort Y1 = 0;
        [XmlAttribute("y1")]
        public ushort y1
        {
            get { return Y1; }
            set { Y1 = value; }
        }

        private ushort Y2 = 0;
        [XmlAttribute("y2")]
        public ushort y2
        {
            get { return Y2; }
            set { Y2 = value; }
        }

        /// <summary>
        /// The extra x3/y3 and x4/y4 pairs default to 0 like the others, so a document that
        /// supplies only x1..y2 leaves them at 0.
        /// </summary>
        private ushort X3 = 0;
        [XmlAttribute("x3")]
        public ushort x3
        {
            get { return X3; }
            set { X3 = value; }
        }

        private ushort Y3 = 0;
        [XmlAttribute("y3")]
        public ushort y3
        {
            get { return Y3; }
            set { Y3 = value; }
        }

        private ushort X4 = 0;
        [XmlAttribute("x4")]
        public ushort x4
        {
            get { return X4; }
            set { X4 = value; }
        }

        private ushort Y4 = 0;
        [XmlAttribute("y4")]
        public ushort y4
        {
            get { return Y4; }
            set { Y4 = value; }
        }

        private string _name = "";
        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _image = "";
        [XmlAttribute("Image")]
        public string Image
        {
            get { return _image; }
            set { _image = value; }
        }
    };

    [Serializable]
    public class StringDataByte
    {
        private string _name = "";
        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private byte _byte = 0;
        [XmlAttribute("Byte")]
        public byte Byte
        {
            get { return _byte; }
            set { _byte = value; }
        }

        /// <summary>
        /// There is no initializer here, so the field takes the language default of 0, the same
        /// value the other classes set explicitly.
        /// </summary>
        private ushort _cid;
        [XmlAttribute("CID")]
        public ushort CID
        {
            get { return _cid; }
            set { _cid = value; }
        }

        /// <summary>
        /// Value defaults to -1, unlike the 0 used for Byte and CID. An absent Value attribute
        /// therefore reads back as -1.
        /// </summary>
        private int _value = -1;
        [XmlAttribute("Value")]
        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }
    };

    /// <summary>
    /// Nothing in these classes makes PIDs unique across a Device's modes or limits how many modes
    /// have Default set to true. Any such rule lives with the code that reads the list.
    /// </summary>
    [Serializable]
    public class Mode
    {
        private string name = null;
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string display = null;
        [XmlAttribute("Display")]
        public string Display
        {
            get { return display; }
            set { display = value; }
        }
        /// <summary>
        /// PID defaults to -1, the same unset marker the Device ids use.
        /// </summary>
        private int pid = -1;
        [XmlAttribute("PID")]
        public int PID
        {
            get { return pid; }
            set { pid = value; }
        }
        private bool defaultmode = false;
        [XmlAttribute("Default")]
        public bool Default
        {
            get { return defaultmode; }
            set { defaultmode = value; }
        }

        #region Child
        /// <summary>
        /// Endpoints starts as an empty list, so a Mode with no &lt;Endpoints&gt; element still
        /// exposes a non-null collection.
        /// </summary>
        private List<Endpoint> element_endpoints = new List<Endpoint>();
        [XmlArray("Endpoints")]
        [XmlArrayItem(typeof(Endpoint))]
        public List<Endpoint> Endpoints
        {
            get { return element_endpoints; }
            set { element_endpoints = value; }
        }
        #endregion
    }

    [Serializable]
    public class Endpoint
    {
        private string name = null;
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string id = null;
        /// <summary>
        /// ID is kept as a string, so whatever text the attribute holds is preserved as-is with no
        /// numeric parsing. It is null and omitted on save until set.
        /// </summary>
        [XmlAttribute("ID")]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }
    }
}
