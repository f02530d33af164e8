using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class GenericScript { public string AssemblyPath, ScriptName, ScriptPath, ScriptSource; public Interfaces.IGeneric ScriptInterface; }
}
