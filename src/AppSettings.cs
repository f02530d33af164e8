using System;
using System.Xml.Serialization;

namespace MW3
{
    /// <summary>
    /// The user's settings, kept as AppSettings.xml. Every value is text: Mode is "Prohibited",
    /// "Invisible" or anything else for normal use; the Enable* values and ErrorLog are "0" for off.
    /// </summary>
    [Serializable()]
    [XmlRoot("AppSettings")]
    public class AppSettings
    {
        public string Font { get; set; }
        public string Mode { get; set; }
        public string EnableHWMode { get; set; }
        public string EnableWizards { get; set; }
        public string EnableAdvancedEditor { get; set; }
        public string ErrorLog { get; set; }
    }
}
