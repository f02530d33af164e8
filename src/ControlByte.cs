using System;
using System.Xml.Serialization;

namespace MW3
{
    /// <summary>
    /// One controllable output of a command (an LED, a backlight, a digital output, an LCD): the
    /// byte and bit that switch it, its control ID, the layer it shows, and its place and image
    /// on the device picture.
    /// </summary>
    [Serializable()]
    public class ControlByte
    {
        [XmlAttribute("CID")]
        public ushort Cid { get; set; }
        [XmlAttribute("Byte")]
        public sbyte Byte { get; set; } = -1;
        [XmlAttribute("Bit")]
        public sbyte Bit { get; set; } = -1;
        [XmlAttribute("Value")]
        public int Value { get; set; }
        [XmlAttribute("Layer")]
        public string Layer { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; } = "";
        [XmlAttribute("Image")]
        public string Image { get; set; } = "";
        [XmlAttribute("x1")]
        public ushort x1 { get; set; }
        [XmlAttribute("y1")]
        public ushort y1 { get; set; }
        [XmlAttribute("x2")]
        public ushort x2 { get; set; }
        [XmlAttribute("y2")]
        public ushort y2 { get; set; }
    }
}
