using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class frmScript : Form
    {
        public bool editMode;
        public frmScript(FormMain f) { }
        public void FormHide() { } public void FormUnhide() { }
        public void ClearScriptTreeTiew(bool a, bool b) { }
        public void SelectNode(int pid, int uid, int devid) { }
        public void ScriptBuild(int pid, int uid, int devid, string src) { }
        public void ScriptBuildwithError(System.CodeDom.Compiler.CompilerResults r, int pid, int uid, int devid) { }
        public void UpdateDevTWAfterSuccessBuild(int pid, int uid, int devid, string src) { }
    }
}
