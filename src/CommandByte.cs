using System;
using System.Xml.Serialization;

namespace MW3
{
    /// <summary>
    /// One fixed byte of an output command: its position in the report, the value written there
    /// (-1 when the program fills it in at run time) and a name that the report builders look up.
    /// </summary>
    [Serializable()]
    public class CommandByte
    {
        [XmlAttribute("Name")]
        public string Name
        {
            get { return this.DataName; }
            set { this.DataName = value; }
        }
        [XmlAttribute("Byte")]
        public int Byte
        {
            get { return this.DataByte; }
            set { this.DataByte = value; }
        }
        [XmlAttribute("Value")]
        public int Value
        {
            get { return this.DataValue; }
            set { this.DataValue = value; }
        }
        private int DataByte = -1;
        private int DataValue = -1;
        private string DataName = "";
    }
}
