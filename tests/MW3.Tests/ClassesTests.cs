using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MW3.Tests
{
    public class ClassesTests
    {
        /// <summary>
        /// Waits on the test thread until the form's thread finds what it looks for.
        /// </summary>
        static T WaitFor<T>(Func<FormMain, T> find) where T : class
        {
            for (int i = 0; i < 100; i++)
            {
                T found = TestForm.On(find);
                if (found != null) return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// A shell link whose LinkInfo records target as its local base path.
        /// </summary>
        static byte[] Lnk(string target, int flags)
        {
            byte[] path = Encoding.ASCII.GetBytes(target + "\0\0");
            var info = new MemoryStream();
            var w = new BinaryWriter(info);
            // LinkInfo: size, header size, flags (local path), volume ID, base path, network, suffix.
            w.Write(0x1C + 0x11 + path.Length); w.Write(0x1C); w.Write(1); w.Write(0x1C); w.Write(0x1C + 0x11); w.Write(0); w.Write(0x1C + 0x11 + path.Length - 1);
            w.Write(new byte[] { 0x11, 0, 0, 0, 3, 0, 0, 0, 0, 0, 0, 0, 0x10, 0, 0, 0, 0 });
            w.Write(path);
            byte[] header = new byte[0x4C];
            header[0] = 0x4C;
            BitConverter.GetBytes(flags | 0x2).CopyTo(header, 0x14);
            return header.Concat(info.ToArray()).ToArray();
        }

        [Fact]
        public void ADroppedShortcutGivesItsTargetAndAnyOtherFileItself()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mw3lnk");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "app.lnk"), Lnk(@"C:\Tools\app.exe", 0x80));
            File.WriteAllBytes(Path.Combine(dir, "setup.lnk"), Lnk(@"C:\Program Files\Setup\setup.exe", 0x1000));
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");

            string[] dropped = TestForm.On(f => new[] { "app.lnk", "setup.lnk", "notes.txt" }.Select(name =>
            {
                var box = new TextBox();
                var data = new DataObject();
                data.SetData("FileNameW", new[] { Path.Combine(dir, name) });
                f.textBox_DragDrop(box, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                return box.Text;
            }).ToArray());

            Assert.Equal(new[] { @"C:\Tools\app.exe", @"C:\Program Files\Setup\setup.exe", Path.Combine(dir, "notes.txt") }, dropped);
        }

        [Fact]
        public void PrintPreviewRendersTheMacroListOverSeveralPages()
        {
            int pages = 0;
            TestForm.On(f =>
            {
                TestForm.Call(f, "AddDataGridViewToListView");
                var table = (DataTable)TestForm.Get<DataGridView>(f, "dgw").DataSource;
                for (int i = 0; i < 80; i++)
                    table.Rows.Add("Button" + i, "<Default>", "<Global>", "Press", "Text[\"line " + i + "\"]");
                // The grid binds its table once it is made, as when the list view is shown.
                IntPtr shown = TestForm.Get<DataGridView>(f, "dgw").Handle;
                TestForm.Get<PrintDocument>(f, "MyPrintDocument").PrintPage += (s, e) => pages++;
                f.BeginInvoke(new Action(() => TestForm.Call(f, "pPreviewtoolStripMenuItem_Click", null, EventArgs.Empty)));
            });
            Form preview = WaitFor(f => pages > 0 ? Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault() : null);
            TestForm.On(f => preview.Close());

            Assert.InRange(pages, 2, 10);
        }
    }
}
