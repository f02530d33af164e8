using System;
using System.Linq;

namespace MW3
{
    /// <summary>
    /// The one place that tells whether a keypad is connected now.
    /// </summary>
    public class DeviceSingleton
    {
        public static DeviceSingleton Instance = new DeviceSingleton();

        /// <summary>
        /// True when a connected keypad has this device ID (its place in the HID device list).
        /// </summary>
        public bool IsConnected(int id)
        {
            return id >= 0 && FormMain.XKdevices.ToList().Any(d => d.DevID == id && d.Online);
        }
    }
}
