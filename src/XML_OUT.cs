/*
 * Defines the XML shape of an OUTPUT block for XmlSerializer: two byte attributes, IDByte and
 * Value, then one element per output report kind. Every report type derives from OutputReportType
 * and adds nothing, so each element holds the same two lists, CommandBytes and ControlBytes. Every
 * property starts with a new empty instance. An element missing from the XML therefore leaves an
 * empty report rather than null, and serializing writes every non-null element even when its lists
 * are empty. The names in the Xml attributes, not the C# property names, fix the XML names, so
 * renaming a property alone keeps the format.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MW3
{
    #region XML_STRUCT_OUT
    /// <summary>
    /// [Serializable] serves runtime serialization. XmlSerializer ignores it and needs only the
    /// implicit public parameterless constructor.
    /// </summary>
    [Serializable()]
    public class OUTPUT
    {
        /// <summary>
        /// Both attribute backing fields default to 0, which is what a missing IDByte or Value
        /// attribute reads as.
        /// </summary>
        private byte _value = 0;
        private byte idByte = 0;
        /// <summary>
        /// The 25 report fields each start as an empty instance, so any report can be read without
        /// a null check unless null was stored.
        /// </summary>
        private SetLed _SetLed = new SetLed();
        private SetUID _SetUID = new SetUID();
        private SetMode _SetMode = new SetMode();
        private SetBacklight _SetBacklight = new SetBacklight();
        private SetBacklightP3 _SetBacklightP3 = new SetBacklightP3();
        private SetBacklightIntensity _SetBacklightIntensity = new SetBacklightIntensity();
        private EnableScrLk _EnableScrLk = new EnableScrLk();
        private BacklightRows _BacklightRows = new BacklightRows();
        private SaveBLState _SaveBLState = new SaveBLState();
        private SetTimeStamp _SetTimeStamp = new SetTimeStamp();
        private SendDescriptor _SendDescriptor = new SendDescriptor();
        private GetDeviceState _GetDeviceState = new GetDeviceState();
        private ClearLCD _ClearLCD = new ClearLCD();
        private ShowPreSavedMessage _ShowPreSavedMessage = new ShowPreSavedMessage();
        private WriteLCD _WriteLCD = new WriteLCD();
        private EnableDisableReader _EnableDisableReader = new EnableDisableReader();
        private ControlBeep _ControlBeep = new ControlBeep();
        private BlinkDisplay _BlinkDisplay = new BlinkDisplay();
        private InitializeDevice _InitializeDevice = new InitializeDevice();
        private BeepKeyPress _BeepKeyPress = new BeepKeyPress();
        private SendKB _sendKB = new SendKB();
        private SendJoy _sendJoy = new SendJoy();
        private SuppressParse _SuppressParse = new SuppressParse();
        private SetReportRate _SetReportRate = new SetReportRate();
        private SetDigOutput _SetDigOutput = new SetDigOutput();

        /// <summary>
        /// Read as a byte, so a value outside 0 to 255 makes deserialization fail.
        /// </summary>
        [XmlAttribute("IDByte")]
        public byte IDByte
        {
            get { return idByte; }
            set { idByte = value; }
        }
        [XmlAttribute("Value")]
        public byte Value
        {
            get { return _value; }
            set { _value = value; }
        }
        /// <summary>
        /// Each element property below pairs an element name with a report type of the same name.
        /// The setter replaces the whole report, lists included.
        /// </summary>
        [XmlElement("SetLed")]
        public SetLed SetLed
        {
            get { return _SetLed; }
            set { _SetLed = value; }
        }
        [XmlElement("SetUID")]
        public SetUID SetUID
        {
            get { return _SetUID; }
            set { _SetUID = value; }
        }
        [XmlElement("SetMode")]
        public SetMode SetMode
        {
            get { return _SetMode; }
            set { _SetMode = value; }
        }
        [XmlElement("SetBacklight")]
        public SetBacklight SetBacklight
        {
            get { return _SetBacklight; }
            set { _SetBacklight = value; }
        }
        [XmlElement("SetBacklightP3")]
        public SetBacklightP3 SetBacklightP3
        {
            get { return _SetBacklightP3; }
            set { _SetBacklightP3 = value; }
        }
        [XmlElement("SetBacklightIntensity")]
        public SetBacklightIntensity SetBacklightIntensity
        {
            get { return _SetBacklightIntensity; }
            set { _SetBacklightIntensity = value; }
        }
        [XmlElement("EnableScrLk")]
        public EnableScrLk EnableScrLk
        {
            get { return _EnableScrLk; }
            set { _EnableScrLk = value; }
        }
        [XmlElement("BacklightRows")]
        public BacklightRows BacklightRows
        {
            get { return _BacklightRows; }
            set { _BacklightRows = value; }
        }
        [XmlElement("SaveBLState")]
        public SaveBLState SaveBLState
        {
            get { return _SaveBLState; }
            set { _SaveBLState = value; }
        }
        [XmlElement("SetTimeStamp")]
        public SetTimeStamp SetTimeStamp
        {
            get { return _SetTimeStamp; }
            set { _SetTimeStamp = value; }
        }
        [XmlElement("GetDeviceState")]
        public GetDeviceState GetDeviceState
        {
            get { return _GetDeviceState; }
            set { _GetDeviceState = value; }
        }
        [XmlElement("SendDescriptor")]
        public SendDescriptor SendDescriptor
        {
            get { return _SendDescriptor; }
            set { _SendDescriptor = value; }
        }
        [XmlElement("ClearLCD")]
        public ClearLCD ClearLCD
        {
            get { return _ClearLCD; }
            set { _ClearLCD = value; }
        }
        [XmlElement("ShowPreSavedMessage")]
        public ShowPreSavedMessage ShowPreSavedMessage
        {
            get { return _ShowPreSavedMessage; }
            set { _ShowPreSavedMessage = value; }
        }
        [XmlElement("WriteLCD")]
        public WriteLCD WriteLCD
        {
            get { return _WriteLCD; }
            set { _WriteLCD = value; }
        }
        [XmlElement("EnableDisableReader")]
        public EnableDisableReader EnableDisableReader
        {
            get { return _EnableDisableReader; }
            set { _EnableDisableReader = value; }
        }
        [XmlElement("ControlBeep")]
        public ControlBeep ControlBeep
        {
            get { return _ControlBeep; }
            set { _ControlBeep = value; }
        }
        [XmlElement("BlinkDisplay")]
        public BlinkDisplay BlinkDisplay
        {
            get { return _BlinkDisplay; }
            set { _BlinkDisplay = value; }
        }
        [XmlElement("InitializeDevice")]
        public InitializeDevice InitializeDevice
        {
            get { return _InitializeDevice; }
            set { _InitializeDevice = value; }
        }
        [XmlElement("BeepKeyPress")]
        public BeepKeyPress BeepKeyPress
        {
            get { return _BeepKeyPress; }
            set { _BeepKeyPress = value; }
        }
        [XmlElement("SendKB")]
        public SendKB SendKB
        {
            get { return _sendKB; }
            set { _sendKB = value; }
        }
        [XmlElement("SendJoy")]
        public SendJoy SendJoy
        {
            get { return _sendJoy; }
            set { _sendJoy = value; }
        }

        [XmlElement("SuppressParse")]
        public SuppressParse SuppressParse
        {
            get { return _SuppressParse; }
            set { _SuppressParse = value; }
        }

        [XmlElement("SetReportRate")]
        public SetReportRate SetReportRate
        {
            get { return _SetReportRate; }
            set { _SetReportRate = value; }
        }

        [XmlElement("SetDigOutput")]
        public SetDigOutput SetDigOutput
        {
            get { return _SetDigOutput; }
            set { _SetDigOutput = value; }
        }

    }

    /// <summary>
    /// Shared content of every report: a list of command bytes and a list of control bytes, each
    /// written as an array element.
    /// </summary>
    public class OutputReportType
    {
        /// <summary>
        /// Both lists start empty, so a report whose XML lacks an array still has a usable, empty
        /// list.
        /// </summary>
        private List<CommandByte> commandBytes = new List<CommandByte>();
        private List<ControlByte> controlBytes = new List<ControlByte>();
        /// <summary>
        /// XmlArray names the wrapper element, and each item is written inside it as a CommandByte
        /// element named after its type.
        /// </summary>
        [XmlArray("CommandBytes"), XmlArrayItem(typeof(CommandByte))]
        public List<CommandByte> CommandBytes
        {
            get { return commandBytes; }
            set { commandBytes = value; }
        }

        /// <summary>
        /// Same layout as CommandBytes, with ControlByte items inside ControlBytes.
        /// </summary>
        [XmlArray("ControlBytes"), XmlArrayItem(typeof(ControlByte))]
        public List<ControlByte> ControlBytes
        {
            get { return controlBytes; }
            set { controlBytes = value; }
        }
    }

    // Force feedback report types
    #region Force Feedback OUT Report Types
    [Serializable()]
    public class SetLed : OutputReportType
    {  }

    /// <summary>
    /// Like every report type in these regions, SetDigOutput only adds a distinct type; its content
    /// is the two inherited lists.
    /// </summary>
    [Serializable()]
    public class SetDigOutput : OutputReportType
    { }

    [Serializable()]
    public class SetUID : OutputReportType
    { }

    [Serializable()]
    public class SetBacklight : OutputReportType
    { }

    [Serializable()]
    public class SetBacklightP3 : OutputReportType
    { }

    [Serializable()]
    public class SetBacklightIntensity : OutputReportType
    { }

    [Serializable()]
    public class BacklightRows : OutputReportType
    { }

    [Serializable()]
    public class EnableScrLk : OutputReportType
    { }

    [Serializable()]
    public class SaveBLState : OutputReportType
    { }

    [Serializable()]
    public class SuppressParse : OutputReportType
    { }

    [Serializable()]
    public class SetTimeStamp : OutputReportType
    { }

    /// <summary>
    /// A new report needs a subclass here plus a field and an XmlElement property in OUTPUT. The
    /// class alone never appears in the XML.
    /// </summary>
    [Serializable()]
    public class SendDescriptor : OutputReportType
    { }
    #endregion

    // Host Communications Report Types
    #region Host Communications OUT Report Types
    [Serializable()]
    public class ClearLCD : OutputReportType
    { }

    /// <summary>
    /// An empty report of this type serializes as an element holding empty CommandBytes and
    /// ControlBytes wrappers.
    /// </summary>
    [Serializable()]
    public class ShowPreSavedMessage : OutputReportType
    { }

    [Serializable()]
    public class WriteLCD : OutputReportType
    { }

    [Serializable()]
    public class EnableDisableReader : OutputReportType
    { }

    [Serializable()]
    public class ControlBeep : OutputReportType
    { }

    [Serializable()]
    public class BlinkDisplay : OutputReportType
    { }

    [Serializable()]
    public class InitializeDevice : OutputReportType
    { }

    [Serializable()]
    public class BeepKeyPress : OutputReportType
    { }

    [Serializable()]
    public class SendKB : OutputReportType
    { }

    [Serializable()]
    public class SendJoy : OutputReportType
    {  }

    /// <summary>
    /// Class order here has no effect on the XML. Only the properties of OUTPUT decide which
    /// elements exist and where.
    /// </summary>
    [Serializable()]
    public class SetMode : OutputReportType
    { }

    [Serializable()]
    public class SetReportRate : OutputReportType
    { }

    /// <summary>
    /// Like the others, it keeps the implicit public parameterless constructor, which XmlSerializer
    /// needs to create it.
    /// </summary>
    [Serializable()]
    public class GetDeviceState : OutputReportType
    {  }
    #endregion

    #endregion
}
