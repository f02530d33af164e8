using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public static class Scripting
    {
        public enum Languages { VB }
        public static System.CodeDom.Compiler.CompilerResults CompileScript(string source, string reference, Languages lang, bool b) { return null; }
        public static object FindInterface(System.Reflection.Assembly a, string name) { return null; }
    }
}
