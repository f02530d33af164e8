using System;

namespace MW3
{
    /// <summary>
    /// The host side of the scripts: what a compiled device script calls through its MW3 field.
    /// </summary>
    public partial class FormMain
    {
        public void sendScanCode(string scanCodes)
        {
            // PENDING
        }
    }
}
