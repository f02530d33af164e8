using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ControlLib
{
    /// <summary>
    /// One clickable region of an ImageMap: its outline in display pixels, the control it stands
    /// for, its state and the macros it carries.
    /// </summary>
    public class ButtonData
    {
        /// <summary>
        /// One macro shown on a key: its name lines, scope and state; hardware macros also carry
        /// their bytes as hex text.
        /// </summary>
        public class Macro
        {
            public string App { get; set; }
            public string Layer { get; set; }
            public List<string> MacroName { get; set; }
            public MacroState MacroState { get; set; }
            public string Hex { get; set; }
            public bool WholeKeyMacro { get; set; }
            public string WholeKeyMacroName { get; set; }
        }

        public GraphicsPath PathData { get; set; } = new GraphicsPath();
        /// <summary>
        /// Image paths by name; ImageMap draws the one named "Down" over a pressed key.
        /// </summary>
        public SortedDictionary<string, string> ImageLib { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string MultiKey { get; set; } = "";
        public int CID { get; set; }
        public bool ProgWndOpen { get; set; }
        public bool Press { get; set; }
        public bool Virtual { get; set; }
        public List<Macro> MacroLibSW { get; set; }
        public List<Macro> MacroLibHW_dev { get; set; }
        public List<Macro> MacroLibHW_scr { get; set; }

        /// <summary>
        /// Adds the rectangle from (left, top) to (right, bottom) to the region.
        /// </summary>
        public void AddRectangle(int left, int top, int right, int bottom)
        {
            PathData.AddRectangle(Rectangle.FromLTRB(left, top, right, bottom));
        }
    }
}
