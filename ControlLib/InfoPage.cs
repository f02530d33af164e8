/*
 * Draws the page in OnPaint and uses no child controls. Each property setter stores its value and
 * calls Invalidate, so the next paint uses it. The image width sets the left edge of both text
 * blocks.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Welcome or closing page body: Image down the left side, PageTitle in large bold type and
    /// PageText below it.
    /// </summary>
    public class InfoPage : UserControl
    {
        private string pageTitle = "";
        private string pageText = "";
        private Image image = null;

        public string PageTitle
        {
            get { return pageTitle; }
            set { pageTitle = value; Invalidate(); }
        }

        public string PageText
        {
            get { return pageText; }
            set { pageText = value; Invalidate(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        public InfoPage()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int left = 10;
            if (image != null)
            {
                // The image keeps its own width but is stretched to the full client height. The
                // text moves right by that width, so a 164-pixel image puts both blocks at x 174.
                e.Graphics.DrawImage(image, 0, 0, image.Width, ClientSize.Height);
                left += image.Width;
            }
            // Only the family is taken from Font, so the title stays 12 points bold whatever the
            // control's font size is. The font is disposed after this one draw.
            using (Font titleFont = new Font(Font.FontFamily, 12F, FontStyle.Bold))
            {
                Rectangle title = new Rectangle(left, 15, ClientSize.Width - left - 10, 50);
                TextRenderer.DrawText(e.Graphics, pageTitle, titleFont, title, ForeColor, TextFormatFlags.WordBreak);
            }
            // The title box runs from y 15 to 65. The text starts at 75, and its height ends it 10
            // pixels above the bottom edge.
            Rectangle text = new Rectangle(left, 75, ClientSize.Width - left - 10, ClientSize.Height - 85);
            TextRenderer.DrawText(e.Graphics, pageText, Font, text, ForeColor, TextFormatFlags.WordBreak);
        }
    }
}
