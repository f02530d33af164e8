using System.Drawing;

namespace ControlLib
{
    /// <summary>
    /// Colours for text inserted into an MWRichTextBox; ToColor gives the System.Drawing colour.
    /// DarkGreen is the dark green of the RTF colour table, (0, 128, 0), which is Color.Green.
    /// </summary>
    public enum RtfColor
    {
        Black,
        White,
        Blue,
        Red,
        DarkGreen,
        LightGreen,
        WhiteSmoke
    }

    internal static class RtfColors
    {
        internal static Color ToColor(this RtfColor color)
        {
            switch (color)
            {
                case RtfColor.White: return Color.White;
                case RtfColor.Blue: return Color.Blue;
                case RtfColor.Red: return Color.Red;
                case RtfColor.DarkGreen: return Color.Green;
                case RtfColor.LightGreen: return Color.LightGreen;
                case RtfColor.WhiteSmoke: return Color.WhiteSmoke;
                default: return Color.Black;
            }
        }
    }

    /// <summary>
    /// The two halves of a key macro; the names are also the Tags of the press and release boxes.
    /// </summary>
    public enum KeyState
    {
        Press,
        Release
    }

    /// <summary>
    /// When a macro shown on a key runs: on key down, on key up, or once when the key is set
    /// (a whole-key hardware macro).
    /// </summary>
    public enum MacroState
    {
        Down,
        Up,
        ExecCommandsOnSet
    }

    /// <summary>
    /// Software or hardware macro mode. The code names each mode in several ways, so the other
    /// names are the same two values: Graphical, SWM, Normal, Programming and Application are
    /// Software; HWM, Simple and Helper are Hardware.
    /// </summary>
    public enum GUIMode
    {
        Software = 0,
        Hardware = 1,
        Graphical = Software,
        SWM = Software,
        Normal = Software,
        Programming = Software,
        Application = Software,
        HWM = Hardware,
        Simple = Hardware,
        Helper = Hardware
    }

    /// <summary>
    /// Caption fill of an ExtendedPanel: CaptionColorOne only, or a vertical gradient from
    /// CaptionColorOne to CaptionColorTwo.
    /// </summary>
    public enum BrushType
    {
        DefaultColor,
        Vertical
    }

    /// <summary>
    /// Frame of an ExtendedPanel: NONE draws only the line under the caption, Square draws a
    /// square frame around the whole panel.
    /// </summary>
    public enum CornerStyle
    {
        NONE,
        Square
    }

    public enum ExtendedPanelState
    {
        Expanded,
        Collapsed
    }
}
