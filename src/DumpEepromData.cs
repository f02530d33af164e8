/*
 * An XML-serializable record pairing a name with a byte position. An absent Byte attribute leaves
 * -1, and an absent Name leaves an empty string.
 */
using System;
using System.Xml.Serialization;

namespace MW3
{
    [Serializable()]
    public class DumpEepromData
    {
        [XmlAttribute("Name")]
        public string Name
        {
            get { return this.DataName; }
            set { this.DataName = value; }
        }
        [XmlAttribute("Byte")]
        public sbyte Byte
        {
            get { return this.DataByte; }
            set { this.DataByte = value; }
        }
        private sbyte DataByte = -1;
        private string DataName = "";
    }
}
