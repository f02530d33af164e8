// PENDING: skeleton, owner fills in (stand-in for the Windows shell COM library)
namespace Shell32
{
    public interface Shell { Folder NameSpace(object dir); }
    public class ShellClass : Shell { public Folder NameSpace(object dir) { return null; } }
    public interface Folder { FolderItems Items(); }
    public interface FolderItems { FolderItem Item(object name); }
    public interface FolderItem { object GetLink { get; } }
    public interface ShellLinkObject { string Path { get; } }
}
