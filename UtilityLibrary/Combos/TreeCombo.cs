using System;
using System.Drawing;
using System.Windows.Forms;

namespace UtilityLibrary.Combos
{
    /// <summary>
    /// A combo box whose drop-down is a tree. Each time it drops down the tree is emptied and
    /// DataFill fills it; choosing a node makes its text the Value.
    /// </summary>
    public class TreeCombo : Control
    {
        /// <summary>Fills the nodes of the drop-down tree.</summary>
        public delegate void FillTreeByDataHandler(object sender, TreeNodeCollection nodes);

        public event FillTreeByDataHandler DataFill;
        /// <summary>Raised when Value changes (data bindings to Value follow it).</summary>
        public event EventHandler ValueChanged;

        private readonly TreeView tree = new TreeView();
        private readonly ToolStripControlHost host;
        private readonly ToolStripDropDown dropDown = new ToolStripDropDown();
        private string value = string.Empty;

        public TreeCombo()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            tree.BorderStyle = BorderStyle.None;
            tree.NodeMouseClick += (sender, e) => { if (e.Node.Bounds.Contains(e.Location)) Choose(e.Node); };
            tree.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Enter && tree.SelectedNode != null) Choose(tree.SelectedNode); };
            host = new ToolStripControlHost(tree) { AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty };
            dropDown.Padding = Padding.Empty;
            dropDown.Items.Add(host);
        }

        /// <summary>The images of the tree's nodes.</summary>
        public ImageList TreeImageList
        {
            get { return tree.ImageList; }
            set { tree.ImageList = value; }
        }

        /// <summary>The text of the chosen node, also shown in the box.</summary>
        public string Value
        {
            get { return value; }
            set
            {
                if (this.value == (value ?? string.Empty)) return;
                this.value = value ?? string.Empty;
                Text = this.value;
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Fills the tree and shows it under the box.</summary>
        private void DropDown()
        {
            tree.Nodes.Clear();
            if (DataFill != null) DataFill(this, tree.Nodes);
            host.Size = new Size(Width, 200);
            dropDown.Show(this, 0, Height);
            tree.Focus();
        }

        private void Choose(TreeNode node)
        {
            dropDown.Close();
            Value = node.Text;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Button == MouseButtons.Left) DropDown();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down)) DropDown();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int button = SystemInformation.VerticalScrollBarWidth;
            Rectangle text = new Rectangle(2, 0, Width - button - 4, Height);
            e.Graphics.Clear(BackColor);
            ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Sunken);
            TextRenderer.DrawText(e.Graphics, Text, Font, text, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            ControlPaint.DrawComboButton(e.Graphics, Width - button - 2, 2, button, Height - 4, ButtonState.Normal);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) dropDown.Dispose();
            base.Dispose(disposing);
        }
    }
}
