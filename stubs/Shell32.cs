// Stand-in for the Windows shell COM library (Shell32) as FormMain uses it to resolve a
// shortcut: the .lnk file is read by this stand-in itself (shell link file format), and its target
// is the local base path recorded in the link's LinkInfo.
using System;
using System.IO;
using System.Text;

namespace Shell32
{
    public interface Shell { Folder NameSpace(object dir); }
    public interface Folder { FolderItems Items(); }
    public interface FolderItems { FolderItem Item(object name); }
    public interface FolderItem { object GetLink { get; } }
    public interface ShellLinkObject { string Path { get; } }

    /// <summary>
    /// The shell: a folder that does not exist gives null, as the shell does.
    /// </summary>
    public class ShellClass : Shell
    {
        public Folder NameSpace(object dir)
        {
            return Directory.Exists((string)dir) ? new DirFolder((string)dir) : null;
        }
    }

    /// <summary>
    /// A folder and its items; a name that is not in the folder gives null.
    /// </summary>
    internal class DirFolder : Folder, FolderItems
    {
        private string dir;
        public DirFolder(string dir) { this.dir = dir; }
        public FolderItems Items() { return this; }
        public FolderItem Item(object name)
        {
            string path = System.IO.Path.Combine(dir, (string)name);
            return File.Exists(path) ? new FileItem(path) : null;
        }
    }

    internal class FileItem : FolderItem, ShellLinkObject
    {
        private string file;
        public FileItem(string file) { this.file = file; }
        public object GetLink { get { return this; } }
        public string Path
        {
            get
            {
                int flags;
                return LinkFile.Read(file, out flags) ?? "";
            }
        }
    }

    /// <summary>
    /// Reads a shell link file: its LinkFlags and the target in its LinkInfo.
    /// </summary>
    internal static class LinkFile
    {
        public const int HasLinkTargetIDList = 0x1, HasLinkInfo = 0x2, HasDarwinID = 0x1000;

        /// <summary>
        /// Returns the target ("" when the link records no local path), or null with flags 0 when
        /// the file is not a shell link.
        /// </summary>
        public static string Read(string file, out int flags)
        {
            flags = 0;
            byte[] b;
            using (FileStream fs = File.OpenRead(file))
            {
                b = new byte[Math.Min(fs.Length, 65536)];
                fs.Read(b, 0, b.Length);
            }
            if (b.Length < 0x4C || BitConverter.ToInt32(b, 0) != 0x4C)
                return null;
            flags = BitConverter.ToInt32(b, 0x14);
            int pos = 0x4C;
            if ((flags & HasLinkTargetIDList) != 0)
                pos += 2 + BitConverter.ToUInt16(b, pos);
            // LinkInfo flag 1: a volume ID and a local base path are present.
            if ((flags & HasLinkInfo) == 0 || (BitConverter.ToInt32(b, pos + 8) & 1) == 0)
                return "";
            // A header of 0x24 bytes or more carries Unicode offsets of the base path and suffix.
            if (BitConverter.ToInt32(b, pos + 4) >= 0x24)
                return Text(b, pos + BitConverter.ToInt32(b, pos + 28), true) + Text(b, pos + BitConverter.ToInt32(b, pos + 32), true);
            return Text(b, pos + BitConverter.ToInt32(b, pos + 16), false) + Text(b, pos + BitConverter.ToInt32(b, pos + 24), false);
        }

        /// <summary>
        /// A NUL-terminated string, UTF-16 or in the system code page.
        /// </summary>
        private static string Text(byte[] b, int start, bool unicode)
        {
            int width = unicode ? 2 : 1;
            int end = start;
            while (end + width <= b.Length && (b[end] != 0 || (unicode && b[end + 1] != 0)))
                end += width;
            return (unicode ? Encoding.Unicode : Encoding.Default).GetString(b, start, end - start);
        }
    }
}
