/*
 * Shared helpers for the test classes. They give a new random temp folder per call, blank PDFs of
 * a given page count and width, optionally encrypted with the User and Owner passwords, and the
 * page widths read back from a file. The assembly attribute runs the tests one at a time.
 */
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorreDor.Tests {
    // Makes the test PDFs: each page is width points wide, so the inputs can be told apart.
    internal static class Pdfs {
        public const string User = "U";
        public const string Owner = "O";

        public static string Folder() {
            // The random name gives each call its own folder, so tests do not share files.
            string dir = Path.Combine(Path.GetTempPath(), "TorreDorTests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Make(string dir, string name, int pages, float width = 200, bool secured = false) {
            string path = Path.Combine(dir, name);
            using (FileStream fs = new FileStream(path, FileMode.Create)) {
                Document doc = new Document(new Rectangle(width, 300));
                PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                // 128-bit encryption with user password U and owner password O, allowing only
                // printing.
                if (secured) writer.SetEncryption(PdfWriter.STRENGTH128BITS, User, Owner, PdfWriter.AllowPrinting);
                doc.Open();
                for (int i = 0; i < pages; i++) {
                    doc.NewPage();
                    // Marks the blank page as used, because iText skips a NewPage on an empty page
                    // and the file would then have fewer pages.
                    writer.PageEmpty = false;
                }
                doc.Close();
            }
            return path;
        }

        public static float[] Widths(string path) {
            PdfReader reader = new PdfReader(path);
            float[] widths = new float[reader.NumberOfPages];
            // PdfReader numbers pages from 1, so index i reads page i + 1.
            for (int i = 0; i < widths.Length; i++) widths[i] = reader.GetPageSize(i + 1).Width;
            reader.Close();
            return widths;
        }
    }
}
