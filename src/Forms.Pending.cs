using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MW3
{
    // PENDING: skeletons, owners fill in (each goes to its own file)
    public class frmUserInput : Form
    {
        public void textBox_DragDrop(object sender, DragEventArgs e) { }
        public void textBox_DragOver(object sender, DragEventArgs e) { }
        public void trackBar_Scroll(object sender, EventArgs e) { }
        public void radioButton_CheckedChanged(object sender, EventArgs e) { }
    }
    public class ProgA { public ProgA(List<string> messages, ThreadStart work, object x) { } public void Prog() { } }
    public class ProgressBarForm : Form { public ProgressBarForm(FormMain f, string devName, List<string> msgs, bool read) { } }
    public class DataGridViewPrinter { }
    public class Browser { public string Name { get; set; } public string Path { get; set; } public string IconPath { get; set; } public bool DefaultBrowser { get; set; } }
    public class Data { public int Length; public byte this[int i] { get { return 0; } } }
    public static class EncodingTools { public static Data ToBytes(string s) { return null; } }
    public static class Encryption { public static byte[] Encrypt(Data d) { return null; } }
    public class DeviceSingleton { public static DeviceSingleton Instance = new DeviceSingleton(); public bool IsConnected(int id) { return false; } }
    public static class Helpers { public static void PutFileOnRecycleBin(string path) { } }
    public static class MsiShortcutParser { public static string ParseShortcut(string path) { return null; } }
    public class GenericScript { public string AssemblyPath, ScriptName, ScriptPath, ScriptSource; public Interfaces.IGeneric ScriptInterface; }
    public static class Scripting
    {
        public enum Languages { VB }
        public static System.CodeDom.Compiler.CompilerResults CompileScript(string source, string reference, Languages lang, bool b) { return null; }
        public static object FindInterface(System.Reflection.Assembly a, string name) { return null; }
    }
    public class frmScript : Form
    {
        public bool editMode;
        public frmScript(FormMain f) { }
        public void FormHide() { } public void FormUnhide() { }
        public void ClearScriptTreeTiew(bool a, bool b) { }
        public void SelectNode(int pid, int uid, int devid) { }
        public void ScriptBuild(int pid, int uid, int devid, string src) { }
        public void ScriptBuildwithError(System.CodeDom.Compiler.CompilerResults r, int pid, int uid, int devid) { }
        public void UpdateDevTWAfterSuccessBuild(int pid, int uid, int devid, string src) { }
    }
}
namespace Shell32
{
    public interface Shell { Folder NameSpace(object dir); }
    public class ShellClass : Shell { public Folder NameSpace(object dir) { return null; } }
    public interface Folder { FolderItems Items(); }
    public interface FolderItems { FolderItem Item(object name); }
    public interface FolderItem { object GetLink { get; } }
    public interface ShellLinkObject { string Path { get; } }
}
namespace PInput
{
    public class usb
    {
        public event EventHandler OnDeviceArrived, OnDeviceRemoved;
        public void RegisterHandle(IntPtr h) { } public void ParseMessages(ref Message m) { }
    }
}
namespace PIEHid32Net
{
    public interface PIEDataHandler { void HandlePIEHidData(byte[] data, PIEDevice sourceDevice, int error); }
    public interface PIEErrorHandler { void HandlePIEHidError(PIEDevice sourceDevice, int error); }
    public class PIEDevice
    {
        public class Logic { }
        public int Pid, HidUsagePage, ReadLength, WriteLength; public bool callNever;
        public static PIEDevice[] EnumeratePIE() { return new PIEDevice[0]; }
        public int SetupInterface() { return 0; } public void CloseInterface() { }
        public int WriteData(byte[] d) { return 0; } public int ReadLast(ref byte[] d) { return 0; } public int ReadData(ref byte[] d) { return 0; }
        public void SendLEDSausage() { }
    }
}
