using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class Browser { public string Name { get; set; } public string Path { get; set; } public string IconPath { get; set; } public bool DefaultBrowser { get; set; } }
}
