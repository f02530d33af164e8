using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// The device picture with a clickable region per control. Double-clicking a region raises
    /// RegionDoubleClick; dragging one key onto another raises RegionDragDrop (a move, or a swap
    /// when Ctrl is held at the drop). Pressed keys, keys with macros and the key being programmed
    /// are drawn over the picture.
    /// </summary>
    public class ImageMap : PictureBox
    {
        public delegate void RegionDoubleClickDelegate(int index, string keyName, int pid, int uid, int devId);
        public delegate void RegionDragDropDelegate(int srcCID, int dstCID, bool swap);

        public event RegionDoubleClickDelegate RegionDoubleClick;
        public event RegionDragDropDelegate RegionDragDrop;

        /// <summary>
        /// Software or hardware macro mode, shared by every map.
        /// </summary>
        public static GUIMode guimode = GUIMode.Software;

        public List<ButtonData> ImageDataList = new List<ButtonData>();
        /// <summary>
        /// Display pixels per picture pixel; captions are scaled by it.
        /// </summary>
        public double ratio = 1;
        public int actDevPID = -1;
        public int actDevUID = -1;
        public int actDevID = -1;
        public string actDevName = "";
        /// <summary>
        /// True while a key's macro is being edited; keys cannot be dragged then.
        /// </summary>
        public bool programming = false;
        /// <summary>
        /// Macros in this scope's layer get a filled mark, others an outlined one.
        /// </summary>
        public Scope selectedScope = null;

        // Region last double-clicked; it is outlined until the next PaintUpdate.
        private int selectedIndex = -1;
        private int dragSource = -1;
        private int dragTarget = -1;
        private bool dragging = false;
        private Point dragStart;
        private Dictionary<string, Image> images = new Dictionary<string, Image>();

        public ImageMap()
        {
            // Mono leaves a double-buffered map blank in a scrolling panel (Caption View).
            DoubleBuffered = Type.GetType("Mono.Runtime") == null;
        }

        /// <summary>
        /// The device picture. Another picture drops the regions of the previous one, as the
        /// regions of a device are added after its picture is set; the same picture set again
        /// (rotated in place) keeps them and is redrawn.
        /// </summary>
        public new Image Image
        {
            get { return base.Image; }
            set
            {
                if (value != base.Image)
                {
                    ImageDataList.Clear();
                    selectedIndex = -1;
                }
                base.Image = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Redraws the map from the region states, dropping the double-click outline. Safe to
        /// call from any thread.
        /// </summary>
        public void PaintUpdate()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(PaintUpdate));
                return;
            }
            selectedIndex = -1;
            Invalidate();
        }

        /// <summary>
        /// Index of the topmost region containing the point, or -1.
        /// </summary>
        private int RegionAt(Point p)
        {
            for (int i = ImageDataList.Count - 1; i >= 0; i--)
            {
                if (ImageDataList[i].PathData.IsVisible(p))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Keys (CID 1000-1999) are the only regions whose macros can be moved.
        /// </summary>
        private bool IsKey(int index)
        {
            return index >= 0 && index < ImageDataList.Count && ImageDataList[index].CID >= 1000 && ImageDataList[index].CID < 2000;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int index = RegionAt(e.Location);
            if (index < 0) return;
            selectedIndex = index;
            Invalidate();
            if (RegionDoubleClick != null)
                RegionDoubleClick(index, ImageDataList[index].Name, actDevPID, actDevUID, actDevID);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragSource = -1;
            if (e.Button == MouseButtons.Left && !programming)
            {
                int index = RegionAt(e.Location);
                if (IsKey(index))
                {
                    dragSource = index;
                    dragStart = e.Location;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragSource < 0 || (e.Button & MouseButtons.Left) == 0) return;
            if (!dragging)
            {
                Size d = SystemInformation.DragSize;
                if (Math.Abs(e.X - dragStart.X) <= d.Width / 2 && Math.Abs(e.Y - dragStart.Y) <= d.Height / 2) return;
                dragging = true;
                Cursor = Cursors.Hand;
            }
            int target = RegionAt(e.Location);
            if (!IsKey(target) || target == dragSource) target = -1;
            if (target != dragTarget)
            {
                dragTarget = target;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (dragging)
            {
                int source = dragSource;
                int target = RegionAt(e.Location);
                EndDrag();
                if (IsKey(source) && IsKey(target) && target != source && RegionDragDrop != null)
                    RegionDragDrop(ImageDataList[source].CID, ImageDataList[target].CID, (ModifierKeys & Keys.Control) == Keys.Control);
            }
            dragSource = -1;
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            if (dragging && !Capture) EndDrag();
        }

        private void EndDrag()
        {
            dragging = false;
            dragSource = -1;
            dragTarget = -1;
            Cursor = Cursors.Default;
            Invalidate();
        }

        private Image StateImage(ButtonData bd, string state)
        {
            if (bd.ImageLib == null) return null;
            foreach (KeyValuePair<string, string> kv in bd.ImageLib)
            {
                if (string.Compare(kv.Key, state, true) != 0 || string.IsNullOrEmpty(kv.Value)) continue;
                Image img;
                if (!images.TryGetValue(kv.Value, out img))
                {
                    img = File.Exists(kv.Value) ? Image.FromFile(kv.Value) : null;
                    images[kv.Value] = img;
                }
                return img;
            }
            return null;
        }

        private bool InScope(List<ButtonData.Macro> macros)
        {
            if (selectedScope == null) return true;
            foreach (ButtonData.Macro m in macros)
            {
                if (m.Layer == null || m.Layer == selectedScope.Layer) return true;
            }
            return false;
        }

        /// <summary>
        /// Draws a macro mark when the list has macros: filled when one of them is in the selected
        /// scope's layer, outlined otherwise.
        /// </summary>
        private bool DrawMark(Graphics g, List<ButtonData.Macro> macros, Color c, RectangleF r)
        {
            if (macros == null || macros.Count == 0) return false;
            if (InScope(macros))
                using (Brush b = new SolidBrush(c)) g.FillEllipse(b, r);
            else
                using (Pen p = new Pen(c)) g.DrawEllipse(p, r);
            return true;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Graphics g = pe.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float fontSize = (float)Math.Max(6.0, Font.Size * Math.Min(1.0, ratio));
            using (Font captionFont = new Font(Font.FontFamily, fontSize))
            using (StringFormat centre = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                for (int i = 0; i < ImageDataList.Count; i++)
                {
                    ButtonData bd = ImageDataList[i];
                    GraphicsPath path = bd.PathData;
                    RectangleF bounds = path.GetBounds();
                    if (bd.Press)
                    {
                        Image down = StateImage(bd, "Down");
                        if (down != null)
                            g.DrawImage(down, bounds);
                        else
                            using (Brush b = new SolidBrush(Color.FromArgb(120, Color.Orange)))
                                g.FillPath(b, path);
                    }
                    if (bd.Virtual)
                        using (Pen p = new Pen(Color.Gray) { DashStyle = DashStyle.Dash })
                            g.DrawPath(p, path);
                    if (!string.IsNullOrEmpty(bd.Text))
                        g.DrawString(bd.Text, captionFont, Brushes.Black, bounds, centre);

                    // Software macros get a green mark, hardware macros a blue one, side by side
                    // in the top-left corner.
                    float mark = Math.Max(4f, Math.Min(bounds.Width, bounds.Height) / 6f);
                    RectangleF r = new RectangleF(bounds.X + 2, bounds.Y + 2, mark, mark);
                    if (DrawMark(g, bd.MacroLibSW, Color.Green, r)) r.X += mark + 2;
                    List<ButtonData.Macro> hw = bd.MacroLibHW_scr != null && bd.MacroLibHW_scr.Count > 0 ? bd.MacroLibHW_scr : bd.MacroLibHW_dev;
                    DrawMark(g, hw, Color.Blue, r);

                    if (bd.ProgWndOpen)
                        using (Pen p = new Pen(Color.Red, 3)) g.DrawPath(p, path);
                    else if (i == selectedIndex || i == dragTarget || (dragging && i == dragSource))
                        using (Pen p = new Pen(Color.Yellow, 2)) g.DrawPath(p, path);
                }
            }
        }
    }
}
