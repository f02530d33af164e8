using System;
using System.IO;
using System.Windows.Forms;

namespace MW3
{
    /// <summary>
    /// Keeps one copy of the program running. The first copy holds a lock on a file in the temp
    /// folder; a later copy finds the lock taken, writes a request beside it and ends, and the
    /// first copy then receives WM_SHOWFIRSTINSTANCE in its main window.
    /// </summary>
    public static class SingleInstance
    {
        public const int WM_SHOWFIRSTINSTANCE = 0x8000 + 0x4D33;
        private static readonly string LockPath = Path.Combine(Path.GetTempPath(), "MW3.instance");
        private static FileStream lockFile;
        private static FileSystemWatcher watcher;

        public static bool Start()
        {
            try
            {
                lockFile = new FileStream(LockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                lockFile.Lock(0, 1);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public static void ShowFirstInstance()
        {
            File.WriteAllText(LockPath + ".show", DateTime.Now.Ticks.ToString());
        }

        /// <summary>
        /// Posts WM_SHOWFIRSTINSTANCE to the window each time a later copy asks to be shown.
        /// </summary>
        public static void Listen(Form mainWindow)
        {
            watcher = new FileSystemWatcher(Path.GetDirectoryName(LockPath), Path.GetFileName(LockPath) + ".show");
            watcher.Created += delegate { WinApi.PostMessage(mainWindow, WM_SHOWFIRSTINSTANCE); };
            watcher.Changed += delegate { WinApi.PostMessage(mainWindow, WM_SHOWFIRSTINSTANCE); };
            watcher.EnableRaisingEvents = true;
        }
    }
}
