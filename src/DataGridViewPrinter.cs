using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace MW3
{
    /// <summary>
    /// Prints a DataGridView over as many pages as it needs: a title on the first page, the
    /// column headers on every page, the visible columns in display order (narrowed to the page
    /// width when the grid is wider), each row as high as its tallest cell, a page number at the
    /// foot. Call DrawDataGridView from the document's PrintPage.
    /// </summary>
    public class DataGridViewPrinter
    {
        private DataGridView grid;
        private PrintDocument printDocument;
        private string title;
        private Font titleFont = new Font("Tahoma", 14, FontStyle.Bold);
        private static readonly StringFormat cellFormat = new StringFormat() { Trimming = StringTrimming.EllipsisCharacter };
        private int rowIndex;
        private int pageNumber;

        public DataGridViewPrinter(DataGridView grid, PrintDocument printDocument, string title)
        {
            this.grid = grid;
            this.printDocument = printDocument;
            this.title = title;
        }

        /// <summary>
        /// Draws the next page. Returns true while more pages follow; after the last page it
        /// starts over, so the same printer serves a preview and then a print.
        /// </summary>
        public bool DrawDataGridView(Graphics g)
        {
            // The page inside its margins, from the paper size (turned for landscape).
            PageSettings page = printDocument.DefaultPageSettings;
            int width = page.Landscape ? page.PaperSize.Height : page.PaperSize.Width;
            int height = page.Landscape ? page.PaperSize.Width : page.PaperSize.Height;
            Rectangle area = new Rectangle(page.Margins.Left, page.Margins.Top,
                width - page.Margins.Left - page.Margins.Right, height - page.Margins.Top - page.Margins.Bottom);
            Font font = grid.Font;

            List<DataGridViewColumn> columns = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            int gridWidth = columns.Sum(c => c.Width);
            float scale = gridWidth > area.Width ? (float)area.Width / gridWidth : 1f;

            pageNumber++;
            float y = area.Top;
            if (pageNumber == 1)
            {
                g.DrawString(title, titleFont, Brushes.Black, area.Left, y);
                y += titleFont.GetHeight(g) + 10;
            }
            y += DrawRow(g, columns, scale, area.Left, y, font, null);

            // Rows stop above the page number; a page takes at least one row.
            float bottom = area.Bottom - font.GetHeight(g) - 4;
            for (int first = rowIndex; rowIndex < grid.Rows.Count; rowIndex++)
            {
                DataGridViewRow row = grid.Rows[rowIndex];
                if (rowIndex > first && y + RowHeight(g, columns, scale, font, row) > bottom)
                    break;
                y += DrawRow(g, columns, scale, area.Left, y, font, row);
            }
            g.DrawString("Page " + pageNumber, font, Brushes.Black, area.Left, area.Bottom - font.GetHeight(g));

            if (rowIndex < grid.Rows.Count)
                return true;
            rowIndex = 0;
            pageNumber = 0;
            return false;
        }

        /// <summary>
        /// The height of a row (the header row when row is null): its tallest cell text in the
        /// cell's printed width, plus padding.
        /// </summary>
        private float RowHeight(Graphics g, List<DataGridViewColumn> columns, float scale, Font font, DataGridViewRow row)
        {
            float height = 0;
            foreach (DataGridViewColumn c in columns)
                height = Math.Max(height, g.MeasureString(CellText(c, row), font, (int)(c.Width * scale)).Height);
            return height + 4;
        }

        private float DrawRow(Graphics g, List<DataGridViewColumn> columns, float scale, float x, float y, Font font, DataGridViewRow row)
        {
            float height = RowHeight(g, columns, scale, font, row);
            foreach (DataGridViewColumn c in columns)
            {
                RectangleF cell = new RectangleF(x, y, c.Width * scale, height);
                Color back = row == null ? Color.LightGray : row.Cells[c.Index].InheritedStyle.BackColor;
                using (Brush brush = new SolidBrush(back))
                    g.FillRectangle(brush, cell);
                g.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
                g.DrawString(CellText(c, row), font, Brushes.Black, new RectangleF(cell.X + 2, cell.Y + 2, cell.Width - 4, cell.Height - 4), cellFormat);
                x += cell.Width;
            }
            return height;
        }

        private static string CellText(DataGridViewColumn c, DataGridViewRow row)
        {
            if (row == null)
                return c.HeaderText;
            object value = row.Cells[c.Index].FormattedValue;
            return value == null ? "" : value.ToString();
        }
    }
}
