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

