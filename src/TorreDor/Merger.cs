/*
 * Merges PDFs: every input is checked to exist, a reader is opened for each, and their pages are
 * written in input order into a temporary file. That file is then copied to the destination and
 * deleted. Readers are closed in the finally block on every path.
 */
using System.IO;
using System.Collections.Generic;

using iTextSharp.text.pdf;
using FileOp = Microsoft.VisualBasic.FileIO.FileSystem;

namespace TorreDor {
    // PDFファイルを結合する
    public class Merger {
        // src: 入力ファイル
        // dest: 出力ファイル
        public void Run(string[] src, string dest) {
            // 入力ファイルの存在チェック
            foreach (string fn in src) {
                if (!File.Exists(fn)) {
                    // Checking all inputs first stops at a missing file before any reader is
                    // opened or output written.
                    throw new FileNotFoundException(Properties.Resources.FileNotFound, Path.GetFileName(fn));
                }
            }

            List<PdfReader> readers = new List<PdfReader>();
            try {
                // 各PDFファイルを開く
                foreach (string fn in src) {
                    readers.Add(new PdfReader(fn));
                }

                // 一時ファイル名決定
                // 一時ファイルを作り，結合する
                string tmppath = Path.GetTempPath() + Path.GetFileName(dest);
                // The temp name reuses the destination's file name, for example a.pdf becomes the
                // temp folder path plus a.pdf; FileMode.Create truncates any existing file there.
                using (FileStream fs = new FileStream(tmppath, FileMode.Create)) {
                    // 出力オブジェクトを作る
                    PdfCopyFields copy = new PdfCopyFields(fs);
                    // 各PDFファイルを結合する
                    foreach (PdfReader r in readers) {
                        copy.AddDocument(r);
                    }
                    // Close finishes the merged output before the stream is disposed and copied.
                    copy.Close();
                }

                // 元のファイルを上書きして，一時ファイルを削除する
                FileOp.CopyFile(tmppath, dest, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs);
                File.Delete(tmppath);
            } finally {
                // PDFファイルを解放する
                foreach (PdfReader r in readers) {
                    // If a PdfReader constructor throws partway through, only the readers already
                    // added are closed here.
                    r.Close();
                }
            }
        }
    }
}
