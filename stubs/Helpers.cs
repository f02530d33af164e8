using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public static class Helpers { public static void PutFileOnRecycleBin(string path) { } }
}
