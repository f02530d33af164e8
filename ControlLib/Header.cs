/*
 * Draws the whole band in OnPaint and uses no child controls. Each property setter stores its
 * value and calls Invalidate, so the next paint shows it. The layout is worked out from the right
 * edge: the image is placed first, the title and description get whatever width is left, and two
 * lines in the last two pixel rows close the band.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Band at the top of a wizard page: Title in bold, Description below it and Image at the
    /// right, over a line that separates it from the page.
    /// </summary>
    public class Header : UserControl
    {
        private string title = "";
        private string description = "";
        private Image image = null;

        public string Title
        {
            get { return title; }
            set { title = value; Invalidate(); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; Invalidate(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        public Header()
        {
            // ResizeRedraw repaints everything on a resize, which is needed because the image
            // position and the text widths all come from ClientSize.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Worked example: with a width of 400 and a 48-pixel image, right is 390, then 342
            // where the image is drawn vertically centred, then 332. That gives a 322-wide title
            // box and a 312-wide description box.
            int right = ClientSize.Width - 10;
            if (image != null)
            {
                right -= image.Width;
                e.Graphics.DrawImage(image, right, (ClientSize.Height - image.Height) / 2, image.Width, image.Height);
                right -= 10;
            }
            using (Font titleFont = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, title, titleFont, new Rectangle(10, 8, right - 10, 18), ForeColor, TextFormatFlags.SingleLine);
            TextRenderer.DrawText(e.Graphics, description, Font, new Rectangle(20, 28, right - 20, ClientSize.Height - 30), ForeColor, TextFormatFlags.WordBreak);
            int y = ClientSize.Height - 2;
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, ClientSize.Width, y);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, y + 1, ClientSize.Width, y + 1);
        }
    }
}
