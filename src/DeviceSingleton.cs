using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class DeviceSingleton { public static DeviceSingleton Instance = new DeviceSingleton(); public bool IsConnected(int id) { return false; } }
}
