using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class Scriplet
    {
        public string macroname, display, type; public bool multiallowed, wholekey, HWMacroAllowed, SWMacroAllowed;
        public List<Section> sections = new List<Section>();
    }
    public class Section
    {
        public string subsection, Code, HWCode; public bool userinput;
        public List<Method> methods = new List<Method>(); public List<Method> hwmethods = new List<Method>();
    }
    public class Method { public string name; public List<Parameter> parameters = new List<Parameter>(); }
    public class Parameter { public string name, title, val, unit, GUIControl, DataType; public int min, max, order; }
}
