using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Rich text box of the press and release macro lists. Text is inserted at the caret with its
    /// own font and colours. The box keeps every character's text and back colour itself, so
    /// SelectionColor and SelectionBackColor read them back on every platform (Mono's RichTextBox
    /// keeps one back colour for the whole text).
    /// </summary>
    public class MWRichTextBox : RichTextBox
    {
        private List<Color> fore = new List<Color>();
        private List<Color> back = new List<Color>();
        // The text the colour lists describe.
        private string known = "";
        private bool inserting = false;

        /// <summary>
        /// Raised when the caret or selection moves; an insertion raises it once, at its end.
        /// </summary>
        public event EventHandler CursorPositionChanged;

        /// <summary>
        /// Text colour of InsertTextAsRtf(string) and of text in an empty box.
        /// </summary>
        public RtfColor TextColor { get; set; } = RtfColor.Black;

        /// <summary>
        /// Back colour of InsertTextAsRtf(string) and of text in an empty box.
        /// </summary>
        public RtfColor HiglightColor { get; set; } = RtfColor.White;

        /// <summary>
        /// 1-based column of the caret (the selection start) in its line.
        /// </summary>
        public int CurrentColumn
        {
            get { return SelectionStart - GetFirstCharIndexOfCurrentLine() + 1; }
        }

        /// <summary>
        /// Text colour of the selection, Color.Empty when it mixes colours; with no selection,
        /// that of the character before the caret.
        /// </summary>
        public new Color SelectionColor
        {
            get { return ColorOfSelection(fore, TextColor.ToColor()); }
            set { base.SelectionColor = value; ColourSelection(fore, value); }
        }

        /// <summary>
        /// Back colour of the selection, as SelectionColor.
        /// </summary>
        public new Color SelectionBackColor
        {
            get { return ColorOfSelection(back, HiglightColor.ToColor()); }
            set { base.SelectionBackColor = value; ColourSelection(back, value); }
        }

        /// <summary>
        /// Replaces the selection with text in the box's font, TextColor and HiglightColor. An
        /// empty text deletes the selection.
        /// </summary>
        public void InsertTextAsRtf(string text)
        {
            InsertTextAsRtf(text, Font, TextColor, HiglightColor);
        }

        /// <summary>
        /// Replaces the selection with text in the given font and colours and leaves the caret
        /// after it.
        /// </summary>
        public void InsertTextAsRtf(string text, Font font, RtfColor textColor, RtfColor backColor)
        {
            Follow();
            inserting = true;
            try
            {
                int start = SelectionStart;
                // Mono counts one character more for a selection that runs to the end.
                int removed = Math.Min(SelectionLength, known.Length - start);
                int before = known.Length;
                SelectedText = text;
                known = Text;
                // The box may store a line break in fewer characters than given.
                int added = known.Length - before + removed;
                Replace(start, removed, added, textColor.ToColor(), backColor.ToColor());
                if (added > 0)
                {
                    Select(start, added);
                    SelectionFont = font ?? Font;
                    base.SelectionColor = textColor.ToColor();
                    base.SelectionBackColor = backColor.ToColor();
                    Select(start + added, 0);
                }
            }
            finally
            {
                inserting = false;
            }
            OnCursorPositionChanged(EventArgs.Empty);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!inserting) Follow();
            base.OnTextChanged(e);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!inserting) OnCursorPositionChanged(e);
        }

        protected virtual void OnCursorPositionChanged(EventArgs e)
        {
            if (CursorPositionChanged != null) CursorPositionChanged(this, e);
        }

        /// <summary>
        /// Brings the colour lists up to text changed other than by InsertTextAsRtf (typing,
        /// pasting, setting Text): the part that differs takes the colours of the character
        /// before it, as rich text does.
        /// </summary>
        private void Follow()
        {
            string text = Text;
            if (text == known) return;
            int max = Math.Min(text.Length, known.Length);
            int prefix = 0;
            while (prefix < max && text[prefix] == known[prefix]) prefix++;
            int suffix = 0;
            while (suffix < max - prefix && text[text.Length - 1 - suffix] == known[known.Length - 1 - suffix]) suffix++;
            int removed = known.Length - prefix - suffix;
            int near = prefix > 0 ? prefix - 1 : prefix + removed;
            Color f = near < fore.Count ? fore[near] : TextColor.ToColor();
            Color b = near < back.Count ? back[near] : HiglightColor.ToColor();
            known = text;
            Replace(prefix, removed, text.Length - prefix - suffix, f, b);
        }

        private void Replace(int start, int removed, int added, Color f, Color b)
        {
            fore.RemoveRange(start, removed);
            back.RemoveRange(start, removed);
            fore.InsertRange(start, Enumerable.Repeat(f, added));
            back.InsertRange(start, Enumerable.Repeat(b, added));
        }

        private Color ColorOfSelection(List<Color> colors, Color empty)
        {
            Follow();
            if (colors.Count == 0) return empty;
            int start = Math.Min(SelectionStart, colors.Count);
            int end = Math.Min(start + SelectionLength, colors.Count);
            if (end == start) return colors[start > 0 ? start - 1 : 0];
            for (int i = start + 1; i < end; i++)
            {
                if (colors[i] != colors[start]) return Color.Empty;
            }
            return colors[start];
        }

        private void ColourSelection(List<Color> colors, Color color)
        {
            Follow();
            int start = Math.Min(SelectionStart, colors.Count);
            int end = Math.Min(start + SelectionLength, colors.Count);
            for (int i = start; i < end; i++) colors[i] = color;
        }
    }
}
