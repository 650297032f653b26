/*
 * Drives MainForm and PasswordDialog without a user. Private MainForm methods are called by
 * reflection, buttons are clicked with PerformClick, and controls are found by name. The tests add
 * files, reorder and remove rows with buttons and drag and drop, check when context menu items are
 * enabled, and check that the password dialog resets on each show.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TorreDor.Tests {
    public class WindowTests {
        /// <summary>
        /// Searches nested controls as well, and Single fails if no control or more than one
        /// control has the name.
        /// </summary>
        private static T Find<T>(Control form, string name) where T : Control {
            return (T)form.Controls.Find(name, true).Single();
        }

        // AddItemToList is private: the test calls it the way the program does.
        private static void Add(MainForm form, string path, string password = null) {
            // A null password is passed as is, as for an unprotected file.
            typeof(MainForm).GetMethod("AddItemToList", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(form, new object[] { path, password });
        }

        private static string[] Names(ListView list) {
            return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        /// <summary>
        /// Sets the selection to exactly the given indices before clicking, so passing no indices
        /// clears it.
        /// </summary>
        private static void Click(MainForm form, string button, ListView list, params int[] selected) {
            foreach (ListViewItem item in list.Items) item.Selected = selected.Contains(item.Index);
            Find<Button>(form, button).PerformClick();
        }

        [Fact]
        public void AddedFileShowsItsRowOnce() {
            string dir = Pdfs.Folder();
            string path = Pdfs.Make(dir, "three.pdf", 3);
            using (MainForm form = new MainForm()) {
                ListView list = Find<ListView>(form, "MainList");
                Add(form, path);
                // Adding the same path a second time must not add a second row.
                Add(form, path);

                ListViewItem row = list.Items.Cast<ListViewItem>().Single();
                // Expected columns are name, page count, size in KB rounded with thousands
                // separators, and last write time. For example, 3000 bytes is 2.93 KB and shows as
                // "3 KB".
                Assert.Equal(new[] { "three.pdf", "3", string.Format("{0:#,0} KB", System.Math.Round(new FileInfo(path).Length / 1024.0)),
                    File.GetLastWriteTime(path).ToString() }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            }
        }

        [Fact]
        public void ProtectedFileWithOwnerPasswordIsListedWithoutLeavingACopy() {
            string dir = Pdfs.Folder();
            string path = Pdfs.Make(dir, "locked.pdf", 2, secured: true);
            using (MainForm form = new MainForm()) {
                ListView list = Find<ListView>(form, "MainList");
                // The owner password is given up front, so the file is listed without a prompt.
                Add(form, path, Pdfs.Owner);

                Assert.Equal("2", list.Items.Cast<ListViewItem>().Single().SubItems[1].Text);
                // Checks that no copy under the file's own name is left in the temp folder.
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "locked.pdf")));
            }
        }

        [Fact]
        public void DroppedPdfPathsAreAdded() {
            string dir = Pdfs.Folder();
            string pdf = Pdfs.Make(dir, "dropped.pdf", 1);
            using (MainForm form = new MainForm()) {
                ListView list = Find<ListView>(form, "MainList");
                // The drop carries a PDF and a .txt path, and only the PDF may end up in the list.
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { pdf, Path.Combine(dir, "notes.txt") });
                typeof(MainForm).GetMethod("MainList_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(form, new object[] { list, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All) });

                Assert.Equal(new[] { "dropped.pdf" }, Names(list));
            }
        }

        [Fact]
        public void ButtonsReorderAndRemoveRows() {
            string dir = Pdfs.Folder();
            using (MainForm form = new MainForm()) {
                ListView list = Find<ListView>(form, "MainList");
                foreach (string name in new[] { "a.pdf", "b.pdf", "c.pdf", "d.pdf" }) Add(form, Pdfs.Make(dir, name, 1));
                // Showing the form makes the buttons visible, which PerformClick needs before it
                // does anything.
                form.Show();

                // With c and d selected, Up moves them above b, giving a, c, d, b.
                Click(form, "UpButton", list, 2, 3);
                Assert.Equal(new[] { "a.pdf", "c.pdf", "d.pdf", "b.pdf" }, Names(list));
                // a is already the top row, so moving a and c up leaves the order unchanged.
                Click(form, "UpButton", list, 0, 1);
                Assert.Equal(new[] { "a.pdf", "c.pdf", "d.pdf", "b.pdf" }, Names(list));
                // Down moves the selected a and c below d, giving d, a, c, b.
                Click(form, "DownButton", list, 0, 1);
                Assert.Equal(new[] { "d.pdf", "a.pdf", "c.pdf", "b.pdf" }, Names(list));
                // Deleting rows 1 and 3 removes a and b.
                Click(form, "DeleteButton", list, 1, 3);
                Assert.Equal(new[] { "d.pdf", "c.pdf" }, Names(list));
                // AllDelete empties the list even with nothing selected.
                Click(form, "AllDeleteButton", list);
                Assert.Empty(list.Items);

                ContextMenuStrip menu = list.ContextMenuStrip;
                menu.Show(list, Point.Empty);
                // On an empty list only Add and AllDelete are enabled while the menu is open.
                Assert.Equal(new[] { true, false, false, false, true },
                    new[] { "Add", "Up", "Down", "Delete", "AllDelete" }.Select(n => menu.Items["toolStripMenuItem_" + n].Enabled));
                menu.Close();
                // After the menu closes, Delete is enabled again.
                Assert.True(menu.Items["toolStripMenuItem_Delete"].Enabled);
            }
        }

        [Fact]
        public void DraggedRowsMoveToTheDropRow() {
            string dir = Pdfs.Folder();
            using (MainForm form = new MainForm()) {
                ListView list = Find<ListView>(form, "MainList");
                foreach (string name in new[] { "a.pdf", "b.pdf", "c.pdf", "d.pdf" }) Add(form, Pdfs.Make(dir, name, 1));
                form.Show();
                MethodInfo drop = typeof(MainForm).GetMethod("MainList_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic);
                // Drops the selection 2 pixels inside the top left corner of a row, converted to
                // screen coordinates as DragEventArgs carry them, with the first selected item as
                // data.
                Action<int> dropOn = row => {
                    Point at = list.PointToScreen(list.Items[row].Bounds.Location + new Size(2, 2));
                    DataObject data = new DataObject(list.SelectedItems[0]);
                    drop.Invoke(form, new object[] { list, new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move) });
                };

                // With c and d selected and dropped on row 0, they move to the top, giving c, d,
                // a, b.
                foreach (ListViewItem item in list.Items) item.Selected = item.Index >= 2;
                dropOn(0);
                Assert.Equal(new[] { "c.pdf", "d.pdf", "a.pdf", "b.pdf" }, Names(list));
                // c is moved from row 0 onto row 3, giving d, a, b, c.
                foreach (ListViewItem item in list.Items) item.Selected = item.Index == 0;
                dropOn(3);
                Assert.Equal(new[] { "d.pdf", "a.pdf", "b.pdf", "c.pdf" }, Names(list));
            }
        }

        [Fact]
        public void PasswordDialogShowsEachCallFreshAndAnswers() {
            using (PasswordDialog dialog = new PasswordDialog("/some/where/locked.pdf")) {
                string box = null, message = null;
                bool cancel = false;
                // Shown comes once in a form's life, Load at every call: answer once the dialog is up.
                dialog.Load += (s, e) => dialog.BeginInvoke((MethodInvoker)(() => {
                    box = Find<TextBox>(dialog, "PasswordBox").Text;
                    message = Find<LinkLabel>(dialog, "MessageLabel").Text;
                    Find<TextBox>(dialog, "PasswordBox").Text = "secret";
                    Find<Button>(dialog, cancel ? "CancelDialogButton" : "OKButton").PerformClick();
                }));

                Assert.Equal(DialogResult.OK, dialog.ShowDialog(null, "wrong password"));
                Assert.Equal("secret", dialog.Password);
                Assert.Equal("wrong password", message);
                cancel = true;
                // This show goes through the one-argument overload, and the asserts below show
                // that the earlier "secret" and "wrong password" were cleared.
                Assert.Equal(DialogResult.Cancel, dialog.ShowDialog(null));
                Assert.Equal("", box);
                Assert.Equal("", message);
            }
        }
    }
}
