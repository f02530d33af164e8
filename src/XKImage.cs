/*
 * An XML-serializable record linking a name and a group ID to a path, each read from a same-named
 * attribute. All three stay null when their attribute is absent, unlike the empty-string name
 * defaults of the other records.
 */
using System;
using System.Xml.Serialization;

namespace MW3
{
    [Serializable()]
    public class XKImage
    {
        [XmlAttribute("groupID")]
        public string groupID
        {
            get { return this._groupid; }
            set { this._groupid = value; }
        }
        [XmlAttribute("name")]
        public string name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        [XmlAttribute("path")]
        public string path
        {
            get { return this._path; }
            set { this._path = value; }
        }
        private string _name = null;
        private string _path = null;
        private string _groupid = null;
    }
}
