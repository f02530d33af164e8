// Stand-in for the Windows shell's recycle bin (SHFileOperation with FOF_ALLOWUNDO). There is no
// recycle bin here: the file is moved into the RecycleBin folder of the user's data folder, under a
// name that starts with the time it was moved, so that it can still be taken back.
using System;
using System.IO;

namespace MW3
{
    public static class Helpers
    {
        public static void PutFileOnRecycleBin(string path)
        {
            string bin = Path.Combine(FormMain.LOCALAPPDATADIR, "RecycleBin");
            Directory.CreateDirectory(bin);
            File.Move(path, Path.Combine(bin, DateTime.Now.ToString("yyyyMMdd_HHmmss_") + Path.GetFileName(path)));
        }
    }
}
