using System.Collections.Generic;
using System.Xml.Serialization;

namespace MW3
{
    /// <summary>
    /// A library function (one XML file in the macros folder): its name, where it may be used and
    /// the code it puts into a key's script.
    /// </summary>
    public class Scriplet
    {
        /// <summary>The name, the same as the file's; the script's "'&lt;name[values]&gt;" tags refer to it.</summary>
        [XmlAttribute] public string macroname = "";
        /// <summary>The text shown in the macro box; empty where the parameter values are shown.</summary>
        [XmlAttribute] public string display = "";
        /// <summary>"button" for a key's macro, "device" for the whole keypad.</summary>
        [XmlAttribute] public string type = "button";
        /// <summary>May be used more than once in one scope.</summary>
        [XmlAttribute] public bool multiallowed = true;
        /// <summary>Takes the whole key (press and release); no other macro may share the key.</summary>
        [XmlAttribute] public bool wholekey;
        [XmlAttribute] public bool HWMacroAllowed;
        [XmlAttribute] public bool SWMacroAllowed = true;
        [XmlArray("Sections"), XmlArrayItem("Section")]
        public List<Section> sections = new List<Section>();
    }

    /// <summary>
    /// The code of one part of a key: "press", "release", "wholekey", or empty for either.
    /// </summary>
    public class Section
    {
        [XmlAttribute] public string subsection = "";
        /// <summary>Has parameters that the user fills in.</summary>
        [XmlAttribute] public bool userinput;
        /// <summary>VB lines for the script (software mode), with parameter names where the values go.</summary>
        public string Code = "";
        /// <summary>"'HW.command(args)" lines for the device memory (hardware mode).</summary>
        public string HWCode = "";
        [XmlArray("Methods"), XmlArrayItem("Method")]
        public List<Method> methods = new List<Method>();
        [XmlArray("HWMethods"), XmlArrayItem("Method")]
        public List<Method> hwmethods = new List<Method>();
    }

    /// <summary>
    /// A call in the code whose arguments are parameters.
    /// </summary>
    public class Method
    {
        [XmlAttribute] public string name = "";
        [XmlArray("Parameters"), XmlArrayItem("Parameter")]
        public List<Parameter> parameters = new List<Parameter>();
    }

    /// <summary>
    /// One argument of a call: order is its position in the call, GUIControl the control that edits
    /// it ("TextBox", "TextBox MultiLine", "TrackBar", "RadioButton", "ListBox"; empty for a fixed
    /// value val).
    /// </summary>
    public class Parameter
    {
        [XmlAttribute] public string name = "";
        [XmlAttribute] public string title = "";
        [XmlAttribute] public string val = "";
        [XmlAttribute] public string unit = "";
        [XmlAttribute] public string GUIControl = "";
        [XmlAttribute] public string DataType = "";
        [XmlAttribute] public int min;
        [XmlAttribute] public int max;
        [XmlAttribute] public int order;
    }
}
