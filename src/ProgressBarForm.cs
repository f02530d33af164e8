using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class ProgressBarForm : Form { public ProgressBarForm(FormMain f, string devName, List<string> msgs, bool read) { } }
}
