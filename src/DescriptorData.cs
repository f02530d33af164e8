/*
 * An XML-serializable record that gives a name to a byte and bit position, read from and written
 * to the Name, Byte and Bit attributes.
 */
using System;
using System.Xml.Serialization;

namespace MW3
{
    [Serializable()]
    public class DescriptorData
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
        [XmlAttribute("Bit")]
        public sbyte Bit
        {
            get { return this.DataBit; }
            set { this.DataBit = value; }
        }
        /// <summary>
        /// An element without a Byte or Bit attribute keeps -1 here, because XmlSerializer calls
        /// only the setters for attributes that are present. The sbyte type caps positions at 127.
        /// </summary>
        private sbyte DataByte = -1;
        private sbyte DataBit = -1;
        private string DataName = "";
    }
}
