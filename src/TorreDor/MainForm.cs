/*
 * Main window of a PDF merge and split tool: it keeps an ordered ListView of PDF files whose row
 * order is the order used for merging and splitting. Files arrive from the command line, the open
 * dialog, the context menu or a drag from outside, and every route goes through AddItemToList.
 * AddItemToList reads each file with iTextSharp's PdfReader and tags the row with a FileProperty
 * holding the path, an owner password and an ignore-existence flag. A file PdfReader cannot open
 * but Configure.IsProtected reports as protected goes to LoadSetting, which prompts for a password
 * and calls AddItemToList again with it. Merge and split walk the rows in display order, swap any
 * password row for a temporary copy from Configure.DetachPassword, delete that copy afterwards,
 * and can refill the list with their output files.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using iTextSharp.text.pdf;

namespace TorreDor
{
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Defined in InitializeComponent
        private System.Windows.Forms.Button MergeButton;
        private System.Windows.Forms.Button SplitButton;
        /// <summary>
        /// The file list: column 0 holds the file name, 1 the page count, 2 the size in KB and 3
        /// the last write time, all filled in AddItemToList; rows it adds carry a FileProperty in
        /// Tag.
        /// </summary>
        private System.Windows.Forms.ListView MainList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button FileSelectButton;
        private System.Windows.Forms.Button UpButton;
        private System.Windows.Forms.Button DownButton;
        private System.Windows.Forms.Button DeleteButton;
        private System.Windows.Forms.Button AllDeleteButton;
        /// <summary>
        /// Context menu of MainList; its Up, Down and Delete items are turned off while nothing is
        /// selected and turned back on when the menu closes.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Add;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Up;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Down;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Delete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_AllDelete;
        /// <summary>
        /// splitContainer2 splits the window horizontally into the list area (splitContainer1: the
        /// list plus the side buttons) and a bottom bar (splitContainer3, holding Merge and Split);
        /// all three splitters are fixed.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.SplitContainer splitContainer3;
        #endregion

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds each command-line argument whose text contains ".pdf" anywhere, not only at the
        /// end. Element 0 of GetCommandLineArgs is the program's own path, and it is passed on only
        /// if it also contains that text.
        /// </summary>
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            string[] args;
            args = System.Environment.GetCommandLineArgs();
            foreach (string arg in args)
            {
                if (arg.Contains(".pdf"))
                {
                    this.AddItemToList(arg, null);
                }
            }
        }

        /// <summary>
        /// Runs each time the window gains focus, for example when the user comes back from another
        /// program, and asks about rows whose file has vanished since it was added. The first loop
        /// only decides whether any prompt is needed.
        /// </summary>
        private void MainForm_Activated(object sender, System.EventArgs e)
        {
            int i;
            bool changed;
            ListViewItem lvi;
            FileProperty prop;
            DialogResult result;

            for (i = 0, changed = false; i < MainList.Items.Count; i++)
            {
                lvi = MainList.Items[i];
                prop = lvi.Tag as FileProperty;
                if (prop == null) continue;
                if (!File.Exists(prop.Path) && !prop.IgnoreExistence)
                {
                    changed = true;
                    break;
                }
            }

            if (changed)
            {
                // Unhooks this handler while the message boxes are shown: closing a box
                // reactivates the form, which would otherwise re-enter this method in mid-loop and
                // ask about the same file again.
                Activated -= new EventHandler(MainForm_Activated);
                for (i = 0; i < MainList.Items.Count; i++)
                {
                    lvi = MainList.Items[i];
                    prop = lvi.Tag as FileProperty;
                    if (prop == null) continue;
                    if (!File.Exists(prop.Path) && !prop.IgnoreExistence)
                    {
                        result = this.OriginalMessageBox_YesNo(Path.GetFileName(prop.Path) + "が存在しません。\nファイルリストから削除しますか？", MessageBoxIcon.Error);
                        if (result == DialogResult.Yes)
                        {
                            // RemoveAt shifts later rows up by one, so i is decremented to revisit
                            // the same index; for example, removing row 2 of 5 makes the old row 3
                            // the new row 2.
                            MainList.Items.RemoveAt(lvi.Index);
                            i--;
                            continue;
                        }
                        else
                        {
                            // Answering No keeps the row and marks it so that later activations
                            // stop asking about it; the row is still passed on to merge and split.
                            prop.IgnoreExistence = true;
                        }
                    }
                }
                // Re-subscribes only after every missing file has been answered, so the next
                // activation checks the list afresh.
                Activated += new EventHandler(MainForm_Activated);
            }
        }

        /// <summary>
        /// Merges all listed files, in list order, into the single file chosen in the save dialog,
        /// by way of Merger.Run.
        /// </summary>
        private void MergeButton_Click(object sender, System.EventArgs e)
        {
            // リストが空の場合
            if (MainList.Items.Count == 0)
            {
                OriginalMessageBox_OK(Properties.Resources.EmptyList, MessageBoxIcon.Warning);
                return;
            }

            SaveFileDialog save = new SaveFileDialog();
            save.Filter = Properties.Resources.FileFilter;
            save.Title = Properties.Resources.SaveDialogTitle;
            if (save.ShowDialog() != DialogResult.OK) return;
            Merger merger = new Merger();
            Configure conf = new Configure();

            // ファイルパスを取得
            List<string> files = new List<string>();
            // Paths in this list are detached copies that are deleted, whether or not the merge
            // succeeds or even starts.
            List<string> temporary_files = new List<string>();
            // flag turns false if detaching a password fails; the copies made up to that point are
            // deleted at once and the merge is skipped.
            bool flag = true;
            foreach (ListViewItem lvi in MainList.Items)
            {
                FileProperty prop = lvi.Tag as FileProperty;
                if (prop == null) continue;

                // A row without an owner password is merged from its own path; any other row is
                // replaced by the copy DetachPassword returns, and that copy is also recorded for
                // deletion.
                if (prop.OwnerPassword == null)
                {
                    files.Add(prop.Path);
                }
                else
                {
                    try
                    {
                        string temp_file = conf.DetachPassword(prop.Path, prop.OwnerPassword);
                        files.Add(temp_file);
                        temporary_files.Add(temp_file);
                    }
                    catch (FileNotFoundException fe)
                    {
                        OriginalMessageBox_OK(Properties.Resources.FileNotFound + "\n" + fe.FileName, MessageBoxIcon.Error);
                        foreach (string temp_file in temporary_files) File.Delete(temp_file);
                        flag = false;
                        break;
                    }
                }
            }

            if (flag)
            {
                try
                {
                    merger.Run(files.ToArray(), save.FileName);
                    // files.Count is the number of inputs reported in the done message. The list
                    // is cleared whatever the answer, and Yes loads the merged output as the only
                    // row.
                    DialogResult result = OriginalMessageBox_YesNo(string.Format(Properties.Resources.MergeDone, files.Count), MessageBoxIcon.Information);
                    MainList.Items.Clear();
                    if (result == DialogResult.Yes) this.AddItemToList(save.FileName, null);
                }
                catch (FileNotFoundException fe)
                {
                    OriginalMessageBox_OK(Properties.Resources.FileNotFound + "\n" + fe.FileName, MessageBoxIcon.Error); 
                }
                catch (Exception ee)
                {
                    OriginalMessageBox_OK(ee.Message, MessageBoxIcon.Error);
                }
                finally
                {
                    // Runs after success and after both catches, so detached copies never outlive
                    // the merge attempt.
                    foreach (string temp_file in temporary_files)
                    {
                        File.Delete(temp_file);
                    }
                }
            }
        }

        /// <summary>
        /// Splits each listed file into the chosen folder with Splitter.Run. Successes are counted
        /// in done and FileNotFoundException failures in skipped, and every per-file error is
        /// caught, so one bad file does not stop the rest.
        /// </summary>
        private void SplitButton_Click(object sender, System.EventArgs e)
        {
            // リストが空の場合
            if (MainList.Items.Count <= 0)
            {
                OriginalMessageBox_OK(Properties.Resources.EmptyList, MessageBoxIcon.Warning);
                return;
            }

            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = Properties.Resources.SaveFolder;
            DialogResult result = fbd.ShowDialog();
            if (result != DialogResult.OK) return;
            Splitter splitter = new Splitter();
            Configure conf = new Configure();

            List<string> split_files = new List<string>();
            List<string> skipped_files = new List<string>();
            int done = 0;
            int skipped = 0;
            foreach (ListViewItem lvi in MainList.Items)
            {
                FileProperty prop = lvi.Tag as FileProperty;
                if (prop == null) continue;
                // Every file is split into the same folder chosen once in the dialog.
                string save_folder = fbd.SelectedPath;
                string file_name = lvi.SubItems[0].Text;
                string path;

                if (prop.OwnerPassword == null)
                {
                    path = prop.Path;
                }
                else
                {
                    try
                    {
                        path = conf.DetachPassword(prop.Path, prop.OwnerPassword);
                    }
                    catch (FileNotFoundException fe)
                    {
                        // A failed detach is reported, and the loop moves to the next row without
                        // counting this one as done or skipped.
                        OriginalMessageBox_OK(fe.Message, MessageBoxIcon.Error);
                        continue;
                    }
                }

                try
                {
                    // The paths Run returns are gathered so the list can be refilled with the
                    // pieces afterwards.
                    List<string> temp_files = splitter.Run(path, save_folder);
                    if (temp_files.Count > 0) split_files.AddRange(temp_files);
                    done++;
                }
                catch (OperationCanceledException)
                {
                    // A cancelled split is passed over silently and counts neither as done nor as
                    // skipped.
                    continue;
                }
                catch (FileNotFoundException)
                {
                    // lvi.Text is the file name column, so the warning lists names;
                    // Path.GetFileName below leaves a plain name unchanged.
                    skipped_files.Add(lvi.Text);
                    skipped++;
                    continue;
                }
                catch (Exception ex)
                {
                    OriginalMessageBox_OK(ex.Message, MessageBoxIcon.Error);
                    continue;
                }
                finally
                {
                    // Runs after every outcome, including the continue in each catch, so the
                    // detached copy of a password row is removed; rows without a password keep
                    // their own file.
                    if (prop.OwnerPassword != null)
                    {
                        File.Delete(path);
                    }
                }
            }

            if (skipped > 0)
            {
                StringBuilder skipped_file_names = new StringBuilder();
                foreach (string file in skipped_files)
                {
                    skipped_file_names.Append("\n");
                    skipped_file_names.Append(Path.GetFileName(file));
                }
                OriginalMessageBox_OK(string.Format(Properties.Resources.SplitSkippedWithSomeFiles, skipped_file_names.ToString()), MessageBoxIcon.Warning);
            }
            // The list is cleared only if at least one file was split. For example, 3 rows with 1
            // success and 2 FileNotFoundException failures show the warning with two names, then
            // the done message with 1.
            if (done > 0)
            {
                DialogResult result2 = OriginalMessageBox_YesNo(string.Format(Properties.Resources.SplitDone, done), MessageBoxIcon.Information);
                MainList.Items.Clear();
                if (result2 == DialogResult.Yes)
                {
                    foreach (string file in split_files.ToArray()) this.AddItemToList(file, null);
                }
            }
        }

        /// <summary>
        /// Also reached through the context menu's Add item and through Ctrl+O. Each chosen file
        /// goes through AddItemToList, which handles duplicates and unreadable files.
        /// </summary>
        private void FileSelectButton_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog open = new OpenFileDialog();
            open.Multiselect = true;
            open.Filter = Properties.Resources.FileFilter;
            open.Title = Properties.Resources.OpenFileTitle;

            if (open.ShowDialog() == DialogResult.OK)
            {
                foreach (string file in open.FileNames)
                {
                    this.AddItemToList(file, null);
                }
            }
        }

        /// <summary>
        /// Walks the selected indices in ascending order, moving each row up one place by removing
        /// it and reinserting it at index - 1. If row 0 is selected it comes first, and the method
        /// returns before anything moves.
        /// </summary>
        private void UpButton_Click(object sender, System.EventArgs e)
        {
            // 選択されていない場合
            if (this.MainList.SelectedIndices.Count == 0) return;

            int i = 0;
            foreach (int index in this.MainList.SelectedIndices)
            {
                ListViewItem lvi = this.MainList.SelectedItems[i];
                if (index == 0) return;

                this.MainList.Items.RemoveAt(index);
                this.MainList.Items.Insert(index - 1, lvi);
                i++;
            }
        }

        /// <summary>
        /// Walks the selection from last to first, so a row moved down does not land on a selected
        /// row that has not been handled yet. If the last row is selected it is met first, and
        /// nothing moves.
        /// </summary>
        private void DownButton_Click(object sender, System.EventArgs e)
        {
            // 選択されていない場合
            if (this.MainList.SelectedIndices.Count == 0) return;

            for (int i = this.MainList.SelectedIndices.Count - 1; i >= 0; i--)
            {
                int index = this.MainList.SelectedIndices[i];
                ListViewItem lvi = this.MainList.SelectedItems[i];
                if (index == this.MainList.Items.Count - 1) return;

                this.MainList.Items.RemoveAt(index);
                this.MainList.Items.Insert(index + 1, lvi);
            }
        }

        private void DeleteButton_Click(object sender, System.EventArgs e)
        {
            // 選択されていない場合
            if (this.MainList.SelectedIndices.Count == 0) return;

            // Also reached through the Delete key and Ctrl+D in ProcessCmdKey and through the
            // context menu.
            foreach (ListViewItem lvi in this.MainList.SelectedItems)
            {
                MainList.Items.Remove(lvi);
            }
        }

        private void AllDeleteButton_Click(object sender, System.EventArgs e)
        {
            this.MainList.Items.Clear();
        }

        private void MainList_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }

        private void MainList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void MainList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            Brush fontBrush;
            StringFormat sf = new StringFormat();

            if (e.ColumnIndex == 1 || e.ColumnIndex == 2)
            {
                sf.Alignment = StringAlignment.Far;
            }
            else
            {
                sf.Alignment = StringAlignment.Near;
            }
            sf.FormatFlags = StringFormatFlags.NoWrap;

            if (e.Item.Selected == true)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                fontBrush = SystemBrushes.HighlightText;
            }
            else
            {
                e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                fontBrush = SystemBrushes.WindowText;
            }

            e.Graphics.DrawString(e.SubItem.Text, this.MainList.Font, fontBrush, e.Bounds, sf);
        }

        /// <summary>
        /// Starts an in-list drag that carries the ListViewItem itself; DragEnter and DragDrop
        /// recognise it by that type, which tells reordering apart from files dropped in from
        /// outside.
        /// </summary>
        private void MainList_ItemDrag(object sender, ItemDragEventArgs e)
        {
            this.MainList.DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void MainList_DragOver(object sender, DragEventArgs e)
        {
            // ListViewItemのドラッグでなければ、イベントハンドラを抜ける
            if (!e.Data.GetDataPresent(typeof(ListViewItem))) return;

            // マウスのあるアイテムの取得
            Point clientPoint = this.MainList.PointToClient(new Point(e.X, e.Y));
            ListViewItem lvi = this.MainList.GetItemAt(clientPoint.X, clientPoint.Y);
            if (lvi != null) lvi.Selected = true;
        }

        private void MainList_DragEnter(object sender, DragEventArgs e)
        {
            // ListViewItemのドラッグ
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                e.Effect = DragDropEffects.Move;
            }
            // pdfファイルのドラッグ
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] data = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                bool flag = false;
                // A file drop is accepted if at least one of its paths contains ".pdf"; DragDrop
                // later adds only those paths and ignores the rest.
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i].Contains(".pdf"))
                    {
                        flag = true;
                    }
                }
                if (flag == false)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                e.Effect = DragDropEffects.All;
            }
            // その他のドラッグ
            else e.Effect = DragDropEffects.None;
        }

        private void MainList_DragDrop(object sender, DragEventArgs e)
        {
            // ListViewItemのドラッグ
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
            {
                // マウスのあるアイテムの取得
                Point clientPoint = this.MainList.PointToClient(new Point(e.X, e.Y));
                ListViewItem target_lvi = this.MainList.GetItemAt(clientPoint.X, clientPoint.Y);
                // When no row is under the pointer, IndexOf finds nothing and returns -1, so rows
                // dropped below the last row go to the last position.
                int target_index = this.MainList.Items.IndexOf(target_lvi);
                if (target_index == -1)
                {
                    target_index = this.MainList.Items.Count - 1;
                }

                // 挿入先より下にあるアイテムがある場合（上に移動）
                if (this.MainList.SelectedItems[0].Index > target_index)
                {
                    // 移動
                    int j = this.MainList.SelectedIndices.Count - 1;
                    for (int i = j; i >= 0; i--)
                    {
                        ListViewItem ins_lvi = MainList.SelectedItems[j];
                        MainList.Items.RemoveAt(ins_lvi.Index);
                        ListViewItem lvi = MainList.Items.Insert(target_index, ins_lvi);
                        lvi.Selected = true;
                    }
                    return;
                }

                // 移動
                foreach (ListViewItem lvi in this.MainList.SelectedItems)
                {
                    MainList.Items.RemoveAt(lvi.Index);
                    ListViewItem _lvi = MainList.Items.Insert(target_index, lvi);
                    _lvi.Selected = true;
                }
            }
            // pdfファイルのドラッグ
            else
            {
                // Any drag that is not a ListViewItem passed DragEnter only as a file drop, so the
                // data is read as an array of paths, and each path is checked again for ".pdf".
                string[] data = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i].Contains(".pdf"))
                    {
                        this.AddItemToList(data[i], null);
                    }
                }
            }
        }

        /// <summary>
        /// Opens each selected file in the desktop's viewer. Missing files and launch errors are
        /// reported one file at a time without stopping the loop.
        /// </summary>
        private void MainList_DoubleClick(object sender, System.EventArgs e)
        {
            // 選択されていない場合
            if (this.MainList.SelectedIndices.Count == 0) return;

            foreach (ListViewItem lvi in this.MainList.SelectedItems)
            {
                FileProperty prop = lvi.Tag as FileProperty;
                if (prop == null) continue;
                if (!File.Exists(prop.Path))
                {
                    OriginalMessageBox_OK(string.Format(Properties.Resources.FileNotFound, prop.Path), MessageBoxIcon.Error);
                    continue;
                }
                try
                {
                    OpenWithDesktop(prop.Path);
                }
                catch (Exception ex)
                {
                    OriginalMessageBox_OK(ex.Message, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Opens a file or a link in the desktop's application for it.
        /// </summary>
        internal static void OpenWithDesktop(string target)
        {
            // Mono's shell execution on Linux never reaches the desktop's handler: xdg-open is
            // asked for it there.
            if (Environment.OSVersion.Platform == PlatformID.Unix) Process.Start("xdg-open", "\"" + target + "\"");
            else Process.Start(target);
        }

        private void ContextMenuStrip1_Opening(object sender, System.EventArgs e)
        {
            // Only disables the items; ContextMenuStrip1_Closing turns all three back on after
            // each close, so every opening starts with them enabled.
            if (MainList.SelectedIndices.Count == 0)
            {
                toolStripMenuItem_Up.Enabled = false;
                toolStripMenuItem_Down.Enabled = false;
                toolStripMenuItem_Delete.Enabled = false;
            }
        }

        private void ContextMenuStrip1_Closing(object sender, System.EventArgs e)
        {
            toolStripMenuItem_Up.Enabled = true;
            toolStripMenuItem_Down.Enabled = true;
            toolStripMenuItem_Delete.Enabled = true;
        }

        /// <summary>
        /// Adds one row unless the same path string is already listed, in which case it returns
        /// silently. With password null, a file PdfReader cannot open goes to LoadSetting if it is
        /// protected and is otherwise reported as unsupported. With a password, pages are counted
        /// from a temporary detached copy, while the name, size and date come from the original
        /// file.
        /// </summary>
        private void AddItemToList(string filename, string password)
        {
            foreach (ListViewItem lvi in this.MainList.Items)
            {
                // Duplicates are matched by exact path string, so a path must match character for
                // character to be skipped.
                if (((FileProperty)lvi.Tag).Path == filename) return;
            }

            // 暗号化PDFでない
            if (password == null)
            {
                try
                {
                    PdfReader reader = new PdfReader(filename);
                    ListViewItem lvi = new ListViewItem();
                    double number = reader.NumberOfPages;
                    // FileLength in bytes divided by 1024 and rounded to whole KB; for example,
                    // 1,536,000 bytes gives 1500, which the {0:#,0} format below shows as "1,500
                    // KB" with the culture's group separator.
                    double length = Math.Round(reader.FileLength / Math.Pow(2, 10), 0);
                    FileProperty fprop = new FileProperty();

                    lvi.Text = Path.GetFileName(filename);
                    lvi.SubItems.Add(string.Format("{0:#,0}", number));
                    lvi.SubItems.Add(string.Format("{0:#,0} KB", length));
                    lvi.SubItems.Add(File.GetLastWriteTime(filename).ToString());

                    fprop.Path = filename;
                    fprop.OwnerPassword = password;
                    fprop.IgnoreExistence = false;
                    lvi.Tag = fprop;
                    MainList.Items.Add(lvi);
                    return;
                }
                catch (Exception)
                {
                    // A protected file makes PdfReader throw, which is what sends it to the
                    // password prompt; LoadSetting then calls back here with a password, which
                    // leads into the else branch.
                    if (Configure.IsProtected(filename))
                    {
                        this.LoadSetting(filename);
                        return;
                    }
                    this.OriginalMessageBox_OK(string.Format(Properties.Resources.UnSupportedFile, Path.GetFileName(filename)), MessageBoxIcon.Error);
                }
            }
            // 暗号化PDF
            else
            {
                string temp_file = null;
                try
                {
                    Configure conf = new Configure();
                    temp_file = conf.DetachPassword(filename, password);
                    PdfReader reader = new PdfReader(temp_file);
                    ListViewItem lvi = new ListViewItem();
                    double number = reader.NumberOfPages;
                    // The size is read from the original file, not from the detached copy, so the
                    // column matches the file on disk.
                    System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                    double length = Math.Round(fi.Length / Math.Pow(2, 10), 0);
                    FileProperty fprop = new FileProperty();

                    lvi.Text = Path.GetFileName(filename);
                    lvi.SubItems.Add(string.Format("{0:#,0}", number));
                    lvi.SubItems.Add(string.Format("{0:#,0} KB", length));
                    lvi.SubItems.Add(File.GetLastWriteTime(filename).ToString());
                    fprop.Path = filename;
                    fprop.OwnerPassword = password;
                    fprop.IgnoreExistence = false;
                    lvi.Tag = fprop;
                    MainList.Items.Add(lvi);
                    return;
                }
                catch (Exception)
                {
                    // Any failure while detaching or reading, including a wrong password, ends
                    // here; the finally below still removes a copy that was made.
                    this.OriginalMessageBox_OK(string.Format(Properties.Resources.UnSupportedFile, Path.GetFileName(filename)), MessageBoxIcon.Error);
                }
                finally
                {
                    // Runs on success and failure alike, deleting the copy DetachPassword made.
                    if (temp_file != null) File.Delete(temp_file);
                }
            }
        }

        private void OriginalMessageBox_OK(string text, MessageBoxIcon type)
        {
            // The caption is this form's Text, the title set in InitializeComponent.
            MessageBox.Show(text, this.Text, MessageBoxButtons.OK, type);
        }

        private DialogResult OriginalMessageBox_YesNo(string text, MessageBoxIcon type)
        {
            // Returns the button that was pressed, so callers can branch on Yes.
            return MessageBox.Show(text, this.Text, MessageBoxButtons.YesNo, type);
        }

        /// <summary>
        /// Prompts for a password until Configure.IsValidPassword answers Valid or the user
        /// cancels, and then adds the file with that password.
        /// </summary>
        private void LoadSetting(string path)
        {
            try
            {
                if (Configure.IsProtected(path))
                {
                    PasswordDialog pd = new PasswordDialog(path);
                    // svr starts as Valid only to choose the plain first prompt; the loop
                    // condition is first tested after a real check, so this starting value never
                    // ends the loop early.
                    SecurityValidateResult svr = SecurityValidateResult.Valid;
                    // キャンセルされるまでパスワードダイアログを開いて再試行させる
                    do
                    {
                        // Invalid asks again with an error message; Restricted asks again with its
                        // own explanatory message; a cancel at any prompt leaves the file out of
                        // the list.
                        if (svr == SecurityValidateResult.Invalid)
                        {
                            if (pd.ShowDialog(this, Properties.Resources.InvalidPassword) == DialogResult.Cancel) return;
                        }
                        else if (svr == SecurityValidateResult.Restricted)
                        {
                            string main = Properties.Resources.RestrictedPassword;
                            string link = "http://blog.example/?p=397";
                            if (pd.ShowDialog(this, main, link, 0, main.Length) == DialogResult.Cancel) return;
                        }
                        else
                        {
                            if (pd.ShowDialog(this) == DialogResult.Cancel) return;
                        }
                        svr = Configure.IsValidPassword(path, pd.Password);
                    } while (svr != SecurityValidateResult.Valid);
                    this.AddItemToList(path, pd.Password);
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                // e.ToString() shows the exception type and the stack trace, not just the message.
                OriginalMessageBox_OK(e.ToString(), MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Ctrl+O adds files, Ctrl+A selects all rows, Ctrl+D or Delete removes the selected rows,
        /// Ctrl+M merges and Ctrl+S splits. Each of these is consumed by returning true, and any
        /// other key goes to the base class. PerformClick reuses the button handlers, including
        /// their empty-list checks.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.O | Keys.Control))
            {
                this.FileSelectButton.PerformClick();
                return true;
            }
            else if (keyData == (Keys.A | Keys.Control))
            {
                foreach (ListViewItem lvi in this.MainList.Items)
                {
                    lvi.Selected = true;
                }
                return true;
            }
            else if (keyData == (Keys.D | Keys.Control) || keyData == Keys.Delete)
            {
                this.DeleteButton.PerformClick();
                return true;
            }
            else if (keyData == (Keys.M | Keys.Control))
            {
                this.MergeButton.PerformClick();
                return true;
            }
            else if (keyData == (Keys.S | Keys.Control))
            {
                this.SplitButton.PerformClick();
                return true;
            }
            //メソッドを抜ける
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // components owns the context menu, which InitializeComponent creates with it as
                // the container, so disposing components also disposes that menu.
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.MergeButton = new System.Windows.Forms.Button();
            this.SplitButton = new System.Windows.Forms.Button();
            this.MainList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_Add = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem_Up = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Down = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem_AllDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.FileSelectButton = new System.Windows.Forms.Button();
            this.UpButton = new System.Windows.Forms.Button();
            this.DownButton = new System.Windows.Forms.Button();
            this.DeleteButton = new System.Windows.Forms.Button();
            this.AllDeleteButton = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.contextMenuStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.SuspendLayout();
            // 
            // MergeButton
            // 
            this.MergeButton.Location = new System.Drawing.Point(12, 6);
            this.MergeButton.Name = "MergeButton";
            this.MergeButton.Size = new System.Drawing.Size(100, 30);
            this.MergeButton.TabIndex = 0;
            this.MergeButton.Text = "結合";
            this.MergeButton.UseVisualStyleBackColor = true;
            this.MergeButton.Click += new System.EventHandler(this.MergeButton_Click);
            // 
            // SplitButton
            // 
            this.SplitButton.Location = new System.Drawing.Point(118, 6);
            this.SplitButton.Name = "SplitButton";
            this.SplitButton.Size = new System.Drawing.Size(100, 30);
            this.SplitButton.TabIndex = 1;
            this.SplitButton.Text = "分割";
            this.SplitButton.UseVisualStyleBackColor = true;
            this.SplitButton.Click += new System.EventHandler(this.SplitButton_Click);
            // 
            // MainList
            // 
            this.MainList.AllowDrop = true;
            this.MainList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.MainList.ContextMenuStrip = this.contextMenuStrip1;
            this.MainList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainList.FullRowSelect = true;
            this.MainList.GridLines = true;
            this.MainList.HideSelection = false;
            this.MainList.Location = new System.Drawing.Point(0, 0);
            this.MainList.Name = "MainList";
            this.MainList.Size = new System.Drawing.Size(500, 200);
            this.MainList.TabIndex = 2;
            this.MainList.TabStop = false;
            this.MainList.UseCompatibleStateImageBehavior = false;
            this.MainList.View = System.Windows.Forms.View.Details;
            this.MainList.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.MainList_DrawColumnHeader);
            this.MainList.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.MainList_DrawSubItem);
            this.MainList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.MainList_ItemDrag);
            this.MainList.SelectedIndexChanged += new System.EventHandler(this.MainList_SelectedIndexChanged);
            this.MainList.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainList_DragDrop);
            this.MainList.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainList_DragEnter);
            this.MainList.DoubleClick += new System.EventHandler(this.MainList_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "ファイル名";
            this.columnHeader1.Width = 120;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "ページ数";
            this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader2.Width = 120;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "サイズ";
            this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader3.Width = 120;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "更新日時";
            this.columnHeader4.Width = 120;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Add,
            this.toolStripSeparator1,
            this.toolStripMenuItem_Up,
            this.toolStripMenuItem_Down,
            this.toolStripMenuItem_Delete,
            this.toolStripSeparator2,
            this.toolStripMenuItem_AllDelete});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(173, 126);
            this.contextMenuStrip1.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.ContextMenuStrip1_Closing);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip1_Opening);
            // 
            // toolStripMenuItem_Add
            // 
            this.toolStripMenuItem_Add.Name = "toolStripMenuItem_Add";
            this.toolStripMenuItem_Add.Size = new System.Drawing.Size(172, 22);
            this.toolStripMenuItem_Add.Text = "ファイルを追加...";
            this.toolStripMenuItem_Add.Click += new System.EventHandler(this.FileSelectButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(169, 6);
            // 
            // toolStripMenuItem_Up
            // 
            this.toolStripMenuItem_Up.Name = "toolStripMenuItem_Up";
            this.toolStripMenuItem_Up.Size = new System.Drawing.Size(172, 22);
            this.toolStripMenuItem_Up.Text = "上へ";
            this.toolStripMenuItem_Up.Click += new System.EventHandler(this.UpButton_Click);
            // 
            // toolStripMenuItem_Down
            // 
            this.toolStripMenuItem_Down.Name = "toolStripMenuItem_Down";
            this.toolStripMenuItem_Down.Size = new System.Drawing.Size(172, 22);
            this.toolStripMenuItem_Down.Text = "下へ";
            this.toolStripMenuItem_Down.Click += new System.EventHandler(this.DownButton_Click);
            // 
            // toolStripMenuItem_Delete
            // 
            this.toolStripMenuItem_Delete.Name = "toolStripMenuItem_Delete";
            this.toolStripMenuItem_Delete.Size = new System.Drawing.Size(172, 22);
            this.toolStripMenuItem_Delete.Text = "削除";
            this.toolStripMenuItem_Delete.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(169, 6);
            // 
            // toolStripMenuItem_AllDelete
            // 
            this.toolStripMenuItem_AllDelete.Name = "toolStripMenuItem_AllDelete";
            this.toolStripMenuItem_AllDelete.Size = new System.Drawing.Size(172, 22);
            this.toolStripMenuItem_AllDelete.Text = "すべて削除";
            this.toolStripMenuItem_AllDelete.Click += new System.EventHandler(this.AllDeleteButton_Click);
            // 
            // FileSelectButton
            // 
            this.FileSelectButton.Location = new System.Drawing.Point(8, 11);
            this.FileSelectButton.Name = "FileSelectButton";
            this.FileSelectButton.Size = new System.Drawing.Size(100, 23);
            this.FileSelectButton.TabIndex = 3;
            this.FileSelectButton.Text = "ファイルを追加...";
            this.FileSelectButton.UseVisualStyleBackColor = true;
            this.FileSelectButton.Click += new System.EventHandler(this.FileSelectButton_Click);
            // 
            // UpButton
            // 
            this.UpButton.Location = new System.Drawing.Point(8, 42);
            this.UpButton.Name = "UpButton";
            this.UpButton.Size = new System.Drawing.Size(100, 23);
            this.UpButton.TabIndex = 4;
            this.UpButton.Text = "上へ";
            this.UpButton.UseVisualStyleBackColor = true;
            this.UpButton.Click += new System.EventHandler(this.UpButton_Click);
            // 
            // DownButton
            // 
            this.DownButton.Location = new System.Drawing.Point(8, 71);
            this.DownButton.Name = "DownButton";
            this.DownButton.Size = new System.Drawing.Size(100, 23);
            this.DownButton.TabIndex = 5;
            this.DownButton.Text = "下へ";
            this.DownButton.UseVisualStyleBackColor = true;
            this.DownButton.Click += new System.EventHandler(this.DownButton_Click);
            // 
            // DeleteButton
            // 
            this.DeleteButton.Location = new System.Drawing.Point(8, 99);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.Size = new System.Drawing.Size(100, 23);
            this.DeleteButton.TabIndex = 6;
            this.DeleteButton.Text = "削除";
            this.DeleteButton.UseVisualStyleBackColor = true;
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // AllDeleteButton
            // 
            this.AllDeleteButton.Location = new System.Drawing.Point(8, 128);
            this.AllDeleteButton.Name = "AllDeleteButton";
            this.AllDeleteButton.Size = new System.Drawing.Size(100, 23);
            this.AllDeleteButton.TabIndex = 7;
            this.AllDeleteButton.Text = "すべて削除";
            this.AllDeleteButton.UseVisualStyleBackColor = true;
            this.AllDeleteButton.Click += new System.EventHandler(this.AllDeleteButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Cursor = System.Windows.Forms.Cursors.Default;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.MainList);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.FileSelectButton);
            this.splitContainer1.Panel2.Controls.Add(this.AllDeleteButton);
            this.splitContainer1.Panel2.Controls.Add(this.UpButton);
            this.splitContainer1.Panel2.Controls.Add(this.DeleteButton);
            this.splitContainer1.Panel2.Controls.Add(this.DownButton);
            this.splitContainer1.Size = new System.Drawing.Size(620, 200);
            this.splitContainer1.SplitterDistance = 500;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 8;
            this.splitContainer1.TabStop = false;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.splitContainer1);
            this.splitContainer2.Panel1MinSize = 160;
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Panel2MinSize = 30;
            this.splitContainer2.Size = new System.Drawing.Size(620, 249);
            this.splitContainer2.SplitterDistance = 200;
            this.splitContainer2.SplitterWidth = 1;
            this.splitContainer2.TabIndex = 9;
            this.splitContainer2.TabStop = false;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer3.IsSplitterFixed = true;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Panel1MinSize = 0;
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.MergeButton);
            this.splitContainer3.Panel2.Controls.Add(this.SplitButton);
            this.splitContainer3.Panel2MinSize = 0;
            this.splitContainer3.Size = new System.Drawing.Size(620, 48);
            this.splitContainer3.SplitterDistance = 390;
            this.splitContainer3.SplitterWidth = 1;
            this.splitContainer3.TabIndex = 2;
            this.splitContainer3.TabStop = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(620, 249);
            this.Controls.Add(this.splitContainer2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(300, 249);
            this.Name = "MainForm";
            this.Text = "TorreDor Page";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
