// Stand-in for the Windows Installer shortcut calls (MsiGetShortcutTarget, MsiGetComponentPath):
// the shortcut file is read here. A file that is not an advertised (Windows Installer) shortcut
// gives null, as the installer does; an advertised one gives the target its link records, since
// no installer is here to name the installed component's path.
namespace MW3
{
    public static class MsiShortcutParser
    {
        public static string ParseShortcut(string path)
        {
            int flags;
            string target = Shell32.LinkFile.Read(path, out flags);
            return (flags & Shell32.LinkFile.HasDarwinID) != 0 ? target : null;
        }
    }
}
