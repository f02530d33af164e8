// TEMPORARY compile placeholders for ControlLib / PIETools / UtilityLibrary / PluginServices,
// removed when the real libraries are merged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ControlLib
{
    public enum RtfColor { Black, White, Blue, Red, DarkGreen, LightGreen, WhiteSmoke }
    public enum KeyState { Press, Release }
    public enum MacroState { Down, Up, ExecCommandsOnSet }
    public enum GUIMode { Graphical, Software, Hardware, SWM = Software, HWM = Hardware, Application = Software, Normal = Software, Simple = Hardware, Programming = Software, Helper = Hardware }
    public enum BrushType { DefaultColor, Vertical }
    public enum CornerStyle { NONE, Square }
    public enum ExtendedPanelState { Expanded, Collapsed }
    public class Scope { public Scope(string layer, string app) { } }
    public class MWRichTextBox : RichTextBox
    {
        public RtfColor TextColor { get; set; }
        public RtfColor HiglightColor { get; set; }
        public int CurrentColumn { get { return 0; } }
        public event EventHandler CursorPositionChanged;
        public void InsertTextAsRtf(string s) { }
        public void InsertTextAsRtf(string s, Font f, RtfColor fg, RtfColor bg) { }
    }
    public class ButtonData
    {
        public class Macro
        {
            public string App, Layer, Hex, WholeKeyMacroName; public List<string> MacroName = new List<string>(); public MacroState MacroState; public bool WholeKeyMacro;
            public Macro() { }
            public Macro(MacroState s, string layer, string app, List<string> name) { }
        }
        public void AddRectangle(int a, int b, int c, int d) { }
        public GraphicsPath PathData = new GraphicsPath();
        public SortedDictionary<string, string> ImageLib;
        public string Name, Text, MultiKey; public int CID; public bool ProgWndOpen, Press, Virtual;
        public List<Macro> MacroLibSW, MacroLibHW_dev, MacroLibHW_scr;
    }
    public class ImageMap : PictureBox
    {
        public delegate void RegionDoubleClickDelegate(int index, string keyName, int pid, int uid, int devId);
        public delegate void RegionDragDropDelegate(int src, int dst, bool swap);
        public event RegionDoubleClickDelegate RegionDoubleClick;
        public event RegionDragDropDelegate RegionDragDrop;
        public List<ButtonData> ImageDataList = new List<ButtonData>();
        public double ratio; public int actDevPID = -1, actDevUID = -1, actDevID = -1; public string actDevName; public bool programming; public Scope selectedScope;
        public static GUIMode guimode;
        public void PaintUpdate() { }
    }
    public class ExtendedPanel : Panel
    {
        public Color BorderColor { get; set; } public BrushType CaptionBrush { get; set; } public Color CaptionColorOne { get; set; } public Color CaptionColorTwo { get; set; }
        public Font CaptionFont { get; set; } public int CaptionSize { get; set; } public string CaptionText { get; set; } public Color CaptionTextColor { get; set; }
        public CornerStyle CornerStyle { get; set; } public Color DirectionCtrlColor { get; set; } public Color DirectionCtrlHoverColor { get; set; }
        public ExtendedPanelState State { get; set; }
        public void Expand() { }
    }
    public class ComboBoxEx : ComboBox { public event CancelEventHandler SelectedIndexChanging; }
    public static class MyMessageBox
    {
        public static string ShowBox(string a, string b, string c, string d, string e, string f) { return ""; }
        public static string ShowBox(string a, string b, string c, string d, string e, string f, string h, int i, ref int v) { return ""; }
        public static string ShowBox(string a, string b, string c, string d, string e, string f, List<string> l, ref string s) { return ""; }
    }
    public class PageEventArgs : EventArgs { public WizardPage Page { get; set; } }
    public delegate void PageEventHandler(object sender, PageEventArgs e);
    public class WizardPage : Panel
    {
        public bool IsFinishPage { get; set; }
        public event PageEventHandler CloseFromNext, CloseFromBack; public event EventHandler ShowFromNext, ShowFromBack;
    }
    public class InfoPage : WizardPage { public string PageText { get; set; } public string PageTitle { get; set; } public Image Image { get; set; } }
    public class Header : Control { public string Title { get; set; } public string Description { get; set; } public Image Image { get; set; } }
    public class Wizard : UserControl
    {
        public List<WizardPage> Pages = new List<WizardPage>();
        public bool NextEnabled { get; set; }
        public event CancelEventHandler CloseFromCancel;
    }
}

namespace PIETools.UI.Input
{
    public enum PIKeyVirtualCodes : int { Escape = 27, VK_Escape = 27, LControl = 162, RControl = 163, Left = 37, Right = 39, Up = 38, Down = 40, Enter = 13, Home = 36, End = 35, Insert = 45, Delete = 46, PageUp = 33, PageDown = 34, Clear = 12,
        VK_Add, VK_Apps, VK_Back, VK_Capital, VK_Decimal, VK_Delete, VK_Divide, VK_Down, VK_End, VK_F1, VK_F10, VK_F11, VK_F12, VK_F2, VK_F3, VK_F4, VK_F5, VK_F6, VK_F7, VK_F8, VK_F9, VK_Home, VK_Insert, VK_LCONTROL, VK_Left, VK_LMENU, VK_LSHIFT, VK_Multiply, VK_Next, VK_NumLock, VK_NumPad0, VK_NumPad1, VK_NumPad2, VK_NumPad3, VK_NumPad4, VK_NumPad5, VK_NumPad6, VK_NumPad7, VK_NumPad8, VK_NumPad9, VK_OEM_1, VK_OEM_2, VK_OEM_4, VK_OEM_5, VK_OEM_6, VK_OEM_7, VK_OEM_COMMA, VK_OEM_PERIOD, VK_Pause, VK_PrintScreen, VK_Prior, VK_Return, VK_Right, VK_Scroll, VK_Subtract, VK_Tab, VK_Up, VK_WinLeft }
    public static class PISendInput { public static int VKtoScanCode(PIKeyVirtualCodes vk) { return 0; } public static PIKeyVirtualCodes ScanCodeToVK(int sc) { return 0; } }
    public static class PIKeyboard { public static bool NumLock { get { return false; } } public static short VkKeyScan(char c) { return 0; } }
    public class PIKeyEventArgs : EventArgs { }
    public delegate void PIKeyEventHandler(object sender, PIKeyEventArgs e);
    public class PIKeyboardGlobalHook : Component, ISupportInitialize
    {
        public Control Control { get; set; } public Control HostingControl { get; set; } public bool Enabled { get; set; } public string Name { get; set; }
        public event PIKeyEventHandler KeyEvent, KeyPress, KeyUp, KeyDown;
        public PIKeyboardGlobalHook(IContainer c) { }
        public void BeginInit() { } public void EndInit() { }
    }
    public class PIWindow
    {
        public static PIWindow ActiveWindow { get { return null; } }
        public static IEnumerable<PIWindow> OpenWindows { get { return null; } }
        public int ProcessID { get; set; } public string Text { get; set; } public FormWindowState WindowState { get; set; }
    }
}

namespace UtilityLibrary.Combos
{
    public class TreeCombo : Control
    {
        public delegate void FillTreeByDataHandler(object sender, EventArgs e);
        public event FillTreeByDataHandler DataFill;
        public ImageList TreeImageList { get; set; }
        public string Value { get; set; }
    }
}
namespace PluginServices { public class AvailablePlugin { } }
namespace MW3 { public static class PluginServices { public static List<global::PluginServices.AvailablePlugin> FindPlugins(string f) { return null; } } }
namespace PInput.Keyboard { public static class WinKeyboardSettings { public static int GetSysKeyboardRepeatRate() { return 31; } public static int GetSysKeyboardDelay() { return 1; } } }
