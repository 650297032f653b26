using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.VisualBasic.FileIO;
using System.Windows.Forms;

namespace TorreDor {
    public static class Ret {
        public static List<string> list = new List<string>();
    }

    public class Splitter {
        public List<string> Run(string src, string dest) {
            if (!File.Exists(src)) throw new FileNotFoundException();
            if (!Directory.Exists(dest)) throw new DirectoryNotFoundException();
            PdfReader orgPdf = new PdfReader(src);
            string basename = Path.GetFileNameWithoutExtension(src);
            // Zero-pads page numbers to the width of the page count: with 120 pages, page 7
            // becomes name-007.pdf.
            int digit = orgPdf.NumberOfPages.ToString().Length;
            MainForm form = new MainForm();
            // A new MainForm supplies only its Text as the temp folder name.
            DirectoryInfo temp1 = new DirectoryInfo(Path.GetTempPath() + @"\" + form.Text);
            if (temp1.Exists) temp1.Delete(true);       // delete temporary directory if exists.
            DirectoryInfo temp2 = new DirectoryInfo(Path.GetTempPath() + @"\" + form.Text);
            temp2.Create();                         // create temporary dir
            form.Dispose();

            for (int i = 1; i <= orgPdf.NumberOfPages; i++) {
                Document document = new Document();
                // Doubled braces stay placeholders after this Format; only the width is filled in.
                String file_format = String.Format(@"{{0}}\{{1}}-{{2:D{0}}}.pdf", digit);
                String file = String.Format(file_format, temp2, basename, i);
                PdfCopy copy = new PdfCopy(document, new FileStream(file, FileMode.Create));
                document.Open();
                copy.AddPage(copy.GetImportedPage(orgPdf, i));
                document.Close();
            } //end for
            // The static list is cleared here and copied out on every call.
            Ret.list.Clear();
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = dest;
            watcher.Filter = "*.pdf";
            watcher.Changed += new FileSystemEventHandler(changed);
            watcher.Created += new FileSystemEventHandler(changed);
            // Collects paths of pdf files created or changed in dest during the copy.
            watcher.EnableRaisingEvents = true;
            try {
                FileSystem.CopyDirectory(temp2.ToString(), dest, UIOption.AllDialogs);
                // The watcher reports on its own thread after the copy returns: wait, a few seconds at
                // most, until it has named every page copied.
                List<string> pages = new List<string>();
                foreach (FileInfo page in temp2.GetFiles("*.pdf")) pages.Add(page.Name);
                DateTime limit = DateTime.Now.AddSeconds(5);
                while (DateTime.Now < limit) {
                    lock (Ret.list) {
                        if (pages.TrueForAll(page => Ret.list.Exists(p => Path.GetFileName(p) == page))) break;
                    }
                    Thread.Sleep(10);
                }
            } finally {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
                temp2.Delete(true);
                orgPdf.Close();
            }
            // A copy, so that events still on their way and the next call's Clear leave it as it is.
            lock (Ret.list) return new List<string>(Ret.list);
        }
        private void changed(object sender, FileSystemEventArgs e) {
            // A page raises Created and then Changed: each path is named once.
            lock (Ret.list) if (!Ret.list.Contains(e.FullPath)) Ret.list.Add(e.FullPath);
        }

    }
}
