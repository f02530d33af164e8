/*
 * An object model for an XML document, read and written by XmlSerializer. INPUT is the root and
 * holds one element each for general data, device state, descriptor, acknowledgement and EEPROM
 * dump sections. Each section holds lists of small records, and XmlArray and XmlArrayItem
 * attributes set the wrapper and item element names. Every list and child object is created in its
 * field initializer. So a new INPUT built in code, or one read from XML that omits a section, has
 * an empty list or a default object there rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MW3
{
    /// <summary>
    /// With no XmlRoot attribute, XmlSerializer names the root element INPUT after the class, so
    /// renaming the class changes the document format.
    /// </summary>
    [System.Serializable()]
    public class INPUT
    {
        [XmlElement("GeneralData")]
        public GeneralData generalData
        {
            get { return this._GeneralData; }
            set { this._GeneralData = value; }
        }
        [XmlElement("DeviceState")]
        public DeviceState deviceState
        {
            get { return this._DeviceState; }
            set { this._DeviceState = value; }
        }
        [XmlElement("Descriptor")]
        public Descriptor descriptor
        {
            get { return this._Descriptor; }
            set { this._Descriptor = value; }
        }
        [XmlElement("Acknowledgement")]
        public Acknowledgement acknowledgement
        {
            get { return this._Acknowledgement; }
            set { this._Acknowledgement = value; }
        }
        [XmlElement("DumpEeprom")]
        public DumpEeprom dumpEeprom
        {
            get { return this._DumpEeprom; }
            set { this._DumpEeprom = value; }
        }
        private GeneralData _GeneralData = new GeneralData();
        private DeviceState _DeviceState = new DeviceState();
        private Descriptor _Descriptor = new Descriptor();
        private Acknowledgement _Acknowledgement = new Acknowledgement();
        private DumpEeprom _DumpEeprom = new DumpEeprom();
    }

    [System.Serializable()]
    public class GeneralData
    {
        /// <summary>
        /// Written as a DataTypeBytes wrapper with one DataTypeByte child per entry, the item name
        /// coming from the type. The same wrapper name recurs in every section, each with its own
        /// list.
        /// </summary>
        [XmlArray("DataTypeBytes")]
        [XmlArrayItem(typeof(DataTypeByte))]
        public List<DataTypeByte> datatypebytes
        {
            get { return this.element_datatypebytes; }
            set { this.element_datatypebytes = value; }
        }
        [XmlArray("Buttons")]
        [XmlArrayItem(typeof(Button))]
        public List<Button> buttons
        {
            get { return this.element_buttons; }
            set { this.element_buttons = value; }
        }
        [XmlArray("Scrollers")]
        [XmlArrayItem(typeof(Scroller))]
        public List<Scroller> scrollers
        {
            get { return this.element_scrollers; }
            set { this.element_scrollers = value; }
        }
        [XmlArray("Analogs")]
        [XmlArrayItem(typeof(Analog))]
        public List<Analog> analogs
        {
            get { return this.element_analogs; }
            set { this.element_analogs = value; }
        }
        /// <summary>
        /// The wrapper element is AsciiDataBytes while the property is stringDataBytes. Existing
        /// XML loads by the element name, so that name must stay as is even if the property is
        /// renamed.
        /// </summary>
        [XmlArray("AsciiDataBytes")]
        [XmlArrayItem(typeof(StringDataByte))]
        public List<StringDataByte> stringDataBytes
        {
            get { return this.element_string; }
            set { this.element_string = value; }
        }
        /// <summary>
        /// A single UnitID element rather than a list, carrying one Byte attribute that is 0 when
        /// absent.
        /// </summary>
        [XmlElement("UnitID")]
        public UnitID unitID
        {
            get { return this._UnitID; }
            set { this._UnitID = value; }
        }
        /// <summary>
        /// Each entry carries a Byte and an Order value. The list keeps document order, and nothing
        /// here sorts it by Order.
        /// </summary>
        [XmlArray("TimeStampBytes")]
        [XmlArrayItem(typeof(TimeStampByte))]
        public List<TimeStampByte> TimeStamp
        {
            get { return this.element_timestampdata; }
            set { this.element_timestampdata = value; }
        }
        /// <summary>
        /// XmlSerializer fills these lists through the getters by appending items, so entries read
        /// from XML are added to the empty list each instance starts with.
        /// </summary>
        private List<DataTypeByte> element_datatypebytes = new List<DataTypeByte>();
        private List<Button> element_buttons = new List<Button>();
        private List<Scroller> element_scrollers = new List<Scroller>();
        private List<Analog> element_analogs = new List<Analog>();
        private List<StringDataByte> element_string = new List<StringDataByte>();
        private List<TimeStampByte> element_timestampdata = new List<TimeStampByte>();
        private UnitID _UnitID = new UnitID();
    }

    /// <summary>
    /// Holds only a DataTypeBytes list; Acknowledgement below has the same shape as a separate
    /// type.
    /// </summary>
    [System.Serializable()]
    public class DeviceState
    {
        [XmlArray("DataTypeBytes")]
        [XmlArrayItem(typeof(DataTypeByte))]
        public List<DataTypeByte> datatypebytes
        {
            get { return this.element_datatypebytes; }
            set { this.element_datatypebytes = value; }
        }
        private List<DataTypeByte> element_datatypebytes = new List<DataTypeByte>();
    }

    [System.Serializable()]
    public class Descriptor
    {
        [XmlArray("DataTypeBytes")]
        [XmlArrayItem(typeof(DataTypeByte))]
        public List<DataTypeByte> datatypebytes
        {
            get { return this.element_datatypebytes; }
            set { this.element_datatypebytes = value; }
        }
        /// <summary>
        /// Each DescriptorData names a byte and bit position. Entries without those attributes hold
        /// -1 for them.
        /// </summary>
        [XmlArray("DescriptorDatas")]
        [XmlArrayItem(typeof(DescriptorData))]
        public List<DescriptorData> DescriptorByte
        {
            get { return this.element_descriptordata; }
            set { this.element_descriptordata = value; }
        }
        private List<DataTypeByte> element_datatypebytes = new List<DataTypeByte>();
        private List<DescriptorData> element_descriptordata = new List<DescriptorData>();
    }

    [System.Serializable()]
    public class Acknowledgement
    {
        [XmlArray("DataTypeBytes")]
        [XmlArrayItem(typeof(DataTypeByte))]
        public List<DataTypeByte> datatypebytes
        {
            get { return this.element_datatypebytes; }
            set { this.element_datatypebytes = value; }
        }
        private List<DataTypeByte> element_datatypebytes = new List<DataTypeByte>();
    }

    [System.Serializable()]
    public class DumpEeprom
    {
        [XmlArray("DataTypeBytes")]
        [XmlArrayItem(typeof(DataTypeByte))]
        public List<DataTypeByte> datatypebytes
        {
            get { return this.element_datatypebytes; }
            set { this.element_datatypebytes = value; }
        }
        /// <summary>
        /// Each DumpEepromData names a byte position, which is -1 when its attribute is absent.
        /// </summary>
        [XmlArray("DumpEepromDatas")]
        [XmlArrayItem(typeof(DumpEepromData))]
        public List<DumpEepromData> DumpEepromByte
        {
            get { return this.element_DumpEepromdata; }
            set { this.element_DumpEepromdata = value; }
        }
        private List<DataTypeByte> element_datatypebytes = new List<DataTypeByte>();
        private List<DumpEepromData> element_DumpEepromdata = new List<DumpEepromData>();
    }

    /// <summary>
    /// Byte is unsigned, so a value outside 0 to 255 in the XML makes deserialization fail rather
    /// than wrap.
    /// </summary>
    [System.Serializable()]
    public class UnitID
    {
        [XmlAttribute("Byte")]
        public byte Byte
        {
            get { return this._byte; }
            set { this._byte = value; }
        }
        private byte _byte = 0;
    }

    /// <summary>
    /// Byte and Order both default to 0, so an absent attribute cannot be told apart from an
    /// explicit 0.
    /// </summary>
    [System.Serializable()]
    public class TimeStampByte
    {
        [XmlAttribute("Byte")]
        public byte Byte
        {
            get { return this._byte; }
            set { this._byte = value; }
        }
        [XmlAttribute("Order")]
        public byte Order
        {
            get { return this._order; }
            set { this._order = value; }
        }
        private byte _byte = 0;
        private byte _order = 0;
    }
}
