using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// Modal message box with up to four buttons, one for each non-empty label. ShowBox returns
    /// the position of the pressed button among the four labels as text, "1" to "4", so an
    /// empty first label makes the first shown button "2". The box closes only through a button.
    /// </summary>
    public class MyMessageBox : Form
    {
        private string result = null;
        // Message, then any input, one under the other above the buttons.
        private List<Control> content = new List<Control>();
        private List<Button> buttons = new List<Button>();

        private MyMessageBox(string text, string caption, string[] labels)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;

            Label label = new Label();
            label.Text = text;
            label.Size = TextRenderer.MeasureText(text, Font, new Size(500, 0), TextFormatFlags.WordBreak);
            AddInput(label);
            for (int i = 0; i < labels.Length; i++)
            {
                if (string.IsNullOrEmpty(labels[i])) continue;
                Button b = new Button();
                b.Text = labels[i];
                b.Name = "button" + (i + 1);
                b.Tag = (i + 1).ToString();
                b.Click += button_Click;
                buttons.Add(b);
                Controls.Add(b);
            }
            if (buttons.Count > 0) AcceptButton = buttons[0];
        }

        private void AddInput(Control input)
        {
            content.Add(input);
            Controls.Add(input);
        }

        /// <summary>
        /// Stacks the message and inputs and puts the buttons in a row under them at the right.
        /// </summary>
        private void Arrange()
        {
            int y = 12, width = 0;
            foreach (Control c in content)
            {
                c.Location = new Point(12, y);
                y += c.Height + 8;
                width = Math.Max(width, c.Width);
            }
            int row = 0;
            foreach (Button b in buttons) row += b.Width + 6;
            width = Math.Max(width, row);
            int x = 12 + width - row + 6;
            foreach (Button b in buttons)
            {
                b.Location = new Point(x, y + 4);
                x += b.Width + 6;
            }
            ClientSize = new Size(width + 24, y + 4 + (buttons.Count > 0 ? buttons[0].Height : 0) + 12);
        }

        private void button_Click(object sender, EventArgs e)
        {
            result = (string)((Button)sender).Tag;
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Every caller acts on the button's number, so closing without one is refused.
            if (result == null && e.CloseReason == CloseReason.UserClosing) e.Cancel = true;
            base.OnFormClosing(e);
        }

        private string ShowModal()
        {
            Arrange();
            ShowDialog();
            return result ?? "";
        }

        public static string ShowBox(string text, string caption, string button1, string button2, string button3, string button4)
        {
            using (MyMessageBox box = new MyMessageBox(text, caption, new string[] { button1, button2, button3, button4 }))
            {
                return box.ShowModal();
            }
        }

        /// <summary>
        /// Also asks for a number from initial to 255, with hint shown above it, starting at value
        /// (at least initial); value gets the number entered.
        /// </summary>
        public static string ShowBox(string text, string caption, string button1, string button2, string button3, string button4, string hint, int initial, ref int value)
        {
            using (MyMessageBox box = new MyMessageBox(text, caption, new string[] { button1, button2, button3, button4 }))
            {
                Label hintLabel = new Label();
                hintLabel.Text = hint;
                hintLabel.Size = TextRenderer.MeasureText(hint ?? "", box.Font);
                box.AddInput(hintLabel);
                NumericUpDown number = new NumericUpDown();
                number.Minimum = Math.Min(initial, 255);
                number.Maximum = 255;
                number.Value = Math.Min(Math.Max(initial, value), 255);
                box.AddInput(number);
                string result = box.ShowModal();
                // Mono's NumericUpDown can miss a typed number; the text shown is the number entered.
                decimal typed;
                if (decimal.TryParse(number.Text, out typed))
                    number.Value = Math.Max(number.Minimum, Math.Min(number.Maximum, typed));
                value = (int)number.Value;
                return result;
            }
        }

        /// <summary>
        /// Also offers items in a list, with selected chosen when present; selected gets the item
        /// chosen, or "" when none is.
        /// </summary>
        public static string ShowBox(string text, string caption, string button1, string button2, string button3, string button4, List<string> items, ref string selected)
        {
            using (MyMessageBox box = new MyMessageBox(text, caption, new string[] { button1, button2, button3, button4 }))
            {
                ComboBox list = new ComboBox();
                list.DropDownStyle = ComboBoxStyle.DropDownList;
                list.Width = 300;
                if (items != null)
                {
                    list.Items.AddRange(items.ToArray());
                    list.SelectedIndex = items.IndexOf(selected);
                }
                box.AddInput(list);
                string result = box.ShowModal();
                selected = list.SelectedItem as string ?? "";
                return result;
            }
        }
    }
}
