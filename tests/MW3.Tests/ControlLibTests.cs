/*
 * Exercises the library controls one by one. The image map is driven through its non-public mouse
 * handlers, and the combo box, wizard, rich text box and message box through their members and
 * buttons. Mouse calls Control's handler by name with a left-button event, so no real pointer is
 * needed. Key builds a key covering one rectangle. Tests that show a form do so inside TestForm.On
 * and dispose it in finally. ClickLater presses a message box button from a timer, because ShowBox
 * does not return until a button is pressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ControlLib;
using Xunit;

namespace MW3.Tests
{
    using Button = System.Windows.Forms.Button;

    /// <summary>
    /// Controls that show a window are made on the thread of the program's window: Mono's Windows
    /// Forms has one driver for all threads.
    /// </summary>
    public class ControlLibTests
    {
        static void Mouse(Control c, string method, int x, int y)
        {
            // Passing MouseEventArgs as the only parameter type picks the one-argument overload of
            // the named method. The event is one left click at (x, y) with no wheel delta.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(MouseEventArgs) }, null)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        static ButtonData Key(string name, int cid, int left)
        {
            var bd = new ButtonData { Name = name, CID = cid };
            // The rectangle runs from left to left + 40 and from y 10 to 50. So Button1 spans x 10
            // to 50 and Button2 spans x 100 to 140, which matches the hits and misses asserted
            // below.
            bd.AddRectangle(left, 10, left + 40, 50);
            return bd;
        }

        [Fact]
        public void ImageMapReportsTheKeysUnderTheMouseAndDropsOldRegions()
        {
            var map = new ImageMap { Size = new Size(200, 100), Image = new Bitmap(200, 100), actDevPID = 5, actDevUID = 2, actDevID = 0 };
            map.ImageDataList.Add(Key("Button1", 1001, 10));
            map.ImageDataList.Add(Key("Button2", 1002, 100));
            var clicks = new List<string>();
            // Each event is stored as its arguments joined together, so 1Button2520 means index 1,
            // Button2, PID 5, UID 2 and ID 0.
            map.RegionDoubleClick += (i, name, pid, uid, id) => clicks.Add(i + name + pid + uid + id);
            var drops = new List<string>();
            map.RegionDragDrop += (src, dst, swap) => drops.Add(src + ">" + dst + swap);

            Mouse(map, "OnMouseDoubleClick", 120, 30);
            // x 70 falls between the two keys and raises nothing, so only the double-click at x
            // 120 is recorded.
            Mouse(map, "OnMouseDoubleClick", 70, 30);
            Assert.Equal(new[] { "1Button2520" }, clicks);

            Mouse(map, "OnMouseDown", 20, 20);
            Mouse(map, "OnMouseMove", 110, 20);
            // This first drag happens before programming is set and raises no RegionDragDrop; only
            // the second drag does.
            Mouse(map, "OnMouseUp", 110, 20);
            map.programming = true;
            Mouse(map, "OnMouseDown", 20, 20);
            Mouse(map, "OnMouseMove", 110, 20);
            Mouse(map, "OnMouseUp", 110, 20);
            // The drop goes from CID 1001 to CID 1002 with swap false.
            Assert.Equal(new[] { "1001>1002False" }, drops);

            // A rotated picture is set again and keeps its regions; another device's picture drops them.
            map.Image = map.Image;
            Assert.Equal(2, map.ImageDataList.Count);
            map.Image = new Bitmap(1, 1);
            Assert.Empty(map.ImageDataList);
        }

        [Fact]
        public void ComboBoxExKeepsTheOldIndexWhenTheChangeIsCancelled()
        {
            var combo = new ComboBoxEx();
            combo.Items.AddRange(new object[] { "a", "b", "c" });
            combo.SelectedIndex = 0;
            var pending = new List<object>();
            int changed = 0;
            // The handler already sees the new item in SelectedItem and cancels only when that
            // item is c.
            combo.SelectedIndexChanging += (s, e) => { pending.Add(combo.SelectedItem); e.Cancel = (string)combo.SelectedItem == "c"; };
            combo.SelectedIndexChanged += (s, e) => changed++;

            combo.SelectedIndex = 2;
            // The cancelled change puts index 0 back and raises no SelectedIndexChanged.
            Assert.Equal(0, combo.SelectedIndex);
            Assert.Equal(0, changed);
            combo.SelectedIndex = 1;
            Assert.Equal("b", combo.SelectedItem);
            Assert.Equal(1, changed);
            // The handler ran for both changes and saw the item being selected each time.
            Assert.Equal(new object[] { "c", "b" }, pending);
        }

        [Fact]
        public void WizardFollowsRedirectsGoesBackAndFinishes()
        {
            TestForm.On(f =>
            {
                var pages = new[] { new WizardPage(), new WizardPage(), new WizardPage { IsFinishPage = true } };
                var wizard = new Wizard { Dock = DockStyle.Fill };
                wizard.Pages.AddRange(pages);
                var form = new Form();
                form.Controls.Add(wizard);
                var log = new List<string>();
                // Setting e.Page to the third page makes Next skip the second page entirely.
                pages[0].CloseFromNext += (s, e) => { log.Add("close0"); e.Page = pages[2]; };
                pages[2].ShowFromNext += (s, e) => log.Add("next2");
                pages[0].ShowFromBack += (s, e) => log.Add("back0");
                // Setting Cancel in CloseFromCancel keeps the form open when Cancel is pressed.
                wizard.CloseFromCancel += (s, e) => { log.Add("cancel"); e.Cancel = true; };
                Func<string, Button> button = name => (Button)wizard.Controls.Find(name, false)[0];
                // The form is shown so that each page's Visible tells which page is displayed.
                form.Show();
                try
                {
                    button("buttonNext").PerformClick();
                    Assert.True(pages[2].Visible && !pages[0].Visible && !pages[1].Visible);
                    // Back from the third page goes to the first, the page it was reached from,
                    // and raises ShowFromBack there.
                    button("buttonBack").PerformClick();
                    Assert.True(pages[0].Visible && !pages[2].Visible);
                    button("buttonCancel").PerformClick();
                    Assert.True(form.Visible);
                    button("buttonNext").PerformClick();
                    // The redirect leads to the finish page again, and Next on that page closes
                    // the form with DialogResult.OK.
                    button("buttonNext").PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.Equal(new[] { "close0", "next2", "back0", "cancel", "close0", "next2" }, log);
                }
                finally
                {
                    form.Dispose();
                }
            });
        }

        [Fact]
        public void RichTextBoxInsertsColouredTextAndKnowsTheColumn()
        {
            TestForm.On(f =>
            {
                var form = new Form();
                var box = new MWRichTextBox();
                form.Controls.Add(box);
                form.Show();
                try
                {
                    int moves = 0;
                    box.CursorPositionChanged += (s, e) => moves++;
                    // One insert with font and colours raises CursorPositionChanged exactly once.
                    box.InsertTextAsRtf("[Ctrl]", box.Font, RtfColor.Blue, RtfColor.White);
                    Assert.Equal(1, moves);
                    box.InsertTextAsRtf("x");
                    box.InsertTextAsRtf(Environment.NewLine + "ab", box.Font, RtfColor.Black, RtfColor.LightGreen);
                    // After the new line and ab, CurrentColumn reports 3, so columns count from 1.
                    Assert.Equal(3, box.CurrentColumn);
                    // Index 5 is the closing bracket of [Ctrl] and index 6 is the x, which was
                    // inserted without colours and reads as black.
                    box.Select(5, 1);
                    Assert.Equal(Color.Blue, box.SelectionColor);
                    Assert.Equal(Color.White, box.SelectionBackColor);
                    box.Select(6, 1);
                    Assert.Equal(Color.Black, box.SelectionColor);
                    // The last character, b, carries the light green background.
                    box.Select(box.TextLength - 1, 1);
                    Assert.Equal(Color.LightGreen, box.SelectionBackColor);
                }
                finally
                {
                    form.Dispose();
                }
            });
        }

        internal static void ClickLater(string button, Action<MyMessageBox> before = null)
        {
            // The timer ticks every 50 ms on the form's thread while ShowBox waits. It disposes
            // itself as soon as a MyMessageBox is open, so each ClickLater presses only one
            // button.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.OfType<MyMessageBox>().FirstOrDefault();
                if (box == null) return;
                timer.Dispose();
                // before gets the open box, so it can read or change its controls before the
                // button is pressed.
                before?.Invoke(box);
                ((Button)box.Controls.Find(button, true)[0]).PerformClick();
            };
            timer.Start();
        }

        [Fact]
        public void MessageBoxReturnsThePressedButtonsPosition()
        {
            TestForm.On(f =>
            {
                ClickLater("button3");
                // ShowBox answers with the pressed button's position as a string, here 3.
                Assert.Equal("3", MyMessageBox.ShowBox("Remove?", "T", "", "Remove", "Cancel", ""));

                string selected = "b", shown = null;
                ClickLater("button2", box =>
                {
                    var list = box.Controls.OfType<ComboBox>().Single();
                    shown = (string)list.SelectedItem;
                    list.SelectedIndex = 0;
                });
                // selected is passed by ref: b shows as the list's choice, and the item picked in
                // the box is written back into it.
                Assert.Equal("2", MyMessageBox.ShowBox("Pick", "T", "", "Apply", "Cancel", "", new List<string> { "a", "b" }, ref selected));
                Assert.Equal("b", shown);
                Assert.Equal("a", selected);

                int value = 3;
                decimal start = -1;
                ClickLater("button1", box =>
                {
                    var number = box.Controls.OfType<NumericUpDown>().Single();
                    start = number.Value;
                    number.Text = "7";
                });
                // The number box starts at value's 3. The text typed into it comes back through
                // value when button1 is pressed.
                Assert.Equal("1", MyMessageBox.ShowBox("ID?", "T", "OK", "Cancel", "", "", "(0 - 255)", 0, ref value));
                Assert.Equal(3, start);
                Assert.Equal(7, value);
            });
        }
    }
}
