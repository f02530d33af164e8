/*
 * Turns a panel into one that folds to its caption bar and opens again. Expand flips the state and
 * saves or restores the height, and DisplayRectangle reads that saved height while the panel is
 * folded. The mouse handlers follow the pointer over the arrow square and call Expand on a left
 * click. OnPaint draws the caption, text, arrow and frame from the current state and hover flag.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Panel with a caption bar that collapses the panel to its caption and expands it again,
    /// through Expand() or the arrow at the right of the caption. Child controls are laid out
    /// below the caption.
    /// </summary>
    public class ExtendedPanel : Panel
    {
        private ExtendedPanelState state = ExtendedPanelState.Expanded;
        /// <summary>
        /// Height saved when the panel collapses. It is read only while collapsed, and collapsing
        /// always sets it first, so its starting 0 is never used.
        /// </summary>
        private int expandedHeight;
        private int captionSize = 18;
        /// <summary>
        /// True while the pointer is over the arrow square; a change repaints only that square.
        /// </summary>
        private bool hover = false;

        public Color BorderColor { get; set; } = Color.Gray;
        public BrushType CaptionBrush { get; set; } = BrushType.DefaultColor;
        public Color CaptionColorOne { get; set; } = SystemColors.ActiveCaption;
        public Color CaptionColorTwo { get; set; } = SystemColors.GradientActiveCaption;
        public Font CaptionFont { get; set; } = Control.DefaultFont;
        public string CaptionText { get; set; } = "";
        public Color CaptionTextColor { get; set; } = SystemColors.ActiveCaptionText;
        public CornerStyle CornerStyle { get; set; } = CornerStyle.NONE;
        public Color DirectionCtrlColor { get; set; } = Color.DarkGray;
        public Color DirectionCtrlHoverColor { get; set; } = Color.Orange;

        /// <summary>
        /// Height of the caption bar in pixels.
        /// </summary>
        public int CaptionSize
        {
            get { return captionSize; }
            // PerformLayout moves docked children to the new top of DisplayRectangle.
            set { captionSize = value; PerformLayout(); Invalidate(); }
        }

        public ExtendedPanelState State
        {
            get { return state; }
        }

        public ExtendedPanel()
        {
            // ResizeRedraw repaints everything on resize, because the caption width, arrow
            // position and frame all depend on the size.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Collapses an expanded panel to its caption, or restores a collapsed one to its height.
        /// </summary>
        public void Expand()
        {
            if (state == ExtendedPanelState.Expanded)
            {
                // The height must be saved before it changes. With captionSize 18 the collapsed
                // Height is 19, which keeps the caption and the border line drawn at row 18.
                expandedHeight = Height;
                state = ExtendedPanelState.Collapsed;
                Height = captionSize + 1;
            }
            else
            {
                state = ExtendedPanelState.Expanded;
                Height = expandedHeight;
            }
            Invalidate();
        }

        /// <summary>
        /// The area below the caption. While collapsed it keeps the expanded height, so the
        /// children keep their places, hidden below the caption.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                int height = state == ExtendedPanelState.Expanded ? Height : expandedHeight;
                // With captionSize 18 and Height 200 this gives (0, 19, Width, 181). Math.Max
                // keeps the height at 0 when the panel is shorter than its caption.
                return new Rectangle(0, captionSize + 1, Width, Math.Max(0, height - captionSize - 1));
            }
        }

        private Rectangle DirectionRectangle
        {
            // A square of captionSize at the right end of the caption; with Width 200 and
            // captionSize 18 it spans x 182 to 199.
            get { return new Rectangle(Width - captionSize, 0, captionSize, captionSize); }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool over = DirectionRectangle.Contains(e.Location);
            // Repainting only when hover flips avoids a repaint on every mouse move.
            if (over != hover)
            {
                hover = over;
                Invalidate(DirectionRectangle);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Hover must be cleared here, because no mouse move arrives once the pointer has left
            // the panel.
            if (hover)
            {
                hover = false;
                Invalidate(DirectionRectangle);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left && DirectionRectangle.Contains(e.Location)) Expand();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle caption = new Rectangle(0, 0, Width, captionSize);
            // LinearGradientBrush throws on an empty rectangle, so nothing is filled while the
            // width or height is zero.
            if (caption.Width > 0 && caption.Height > 0)
            {
                Brush brush = CaptionBrush == BrushType.Vertical
                    ? (Brush)new LinearGradientBrush(caption, CaptionColorOne, CaptionColorTwo, LinearGradientMode.Vertical)
                    : new SolidBrush(CaptionColorOne);
                using (brush) g.FillRectangle(brush, caption);
            }
            // The text area ends where the arrow square begins, with a 2-pixel left margin.
            TextRenderer.DrawText(g, CaptionText, CaptionFont, new Rectangle(2, 0, Width - captionSize - 2, captionSize), CaptionTextColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);

            // The arrow points up while expanded (click to collapse) and down while collapsed.
            Rectangle d = DirectionRectangle;
            // s is a quarter of the caption height, at least 2. With captionSize 18 and Width 200,
            // the arrow is centred at (191, 9) and is 8 pixels wide and 4 tall.
            int cx = d.X + d.Width / 2, cy = d.Y + d.Height / 2, s = Math.Max(2, captionSize / 4);
            Point[] arrow = state == ExtendedPanelState.Expanded
                ? new Point[] { new Point(cx - s, cy + s / 2), new Point(cx + s, cy + s / 2), new Point(cx, cy - s / 2) }
                : new Point[] { new Point(cx - s, cy - s / 2), new Point(cx + s, cy - s / 2), new Point(cx, cy + s / 2) };
            using (Brush b = new SolidBrush(hover ? DirectionCtrlHoverColor : DirectionCtrlColor)) g.FillPolygon(b, arrow);

            using (Pen p = new Pen(BorderColor))
            {
                // Subtracting 1 from Width and Height keeps the right and bottom edges of the
                // frame inside the client area.
                g.DrawLine(p, 0, captionSize, Width - 1, captionSize);
                if (CornerStyle == CornerStyle.Square) g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            }
        }
    }
}
