/*
 * Tests Merger, Splitter and Configure against PDFs built by Pdfs in a fresh temp folder for each
 * test. Page widths tell the merged inputs apart, and Splitter output is checked by file name and
 * page count. The Configure tests cover protection detection, password classification and removal
 * of the password.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;
using Xunit;

namespace TorreDor.Tests {
    public class PdfJobTests {
        [Fact]
        public void MergeKeepsInputOrder() {
            string dir = Pdfs.Folder();
            string a = Pdfs.Make(dir, "a.pdf", 1, 100);
            string b = Pdfs.Make(dir, "b.pdf", 2, 200);
            string dest = Path.Combine(dir, "merged.pdf");

            // b (two pages, 200 wide) comes before a (one page, 100 wide), so widths 200, 200, 100
            // show that the order comes from the array, not from the file names.
            new Merger().Run(new[] { b, a }, dest);

            Assert.Equal(new float[] { 200, 200, 100 }, Pdfs.Widths(dest));
        }

        [Fact]
        public void MergeWithMissingInputWritesNothing() {
            string dir = Pdfs.Folder();
            string a = Pdfs.Make(dir, "a.pdf", 1);
            string dest = Path.Combine(dir, "merged.pdf");

            // The second input does not exist, and the next assertion requires that no partial
            // output is left at dest.
            Assert.Throws<FileNotFoundException>(() => new Merger().Run(new[] { a, Path.Combine(dir, "gone.pdf") }, dest));
            Assert.False(File.Exists(dest));
        }

        [Fact]
        public void SplitWritesOneZeroPaddedFilePerPageAndNamesThem() {
            string dir = Pdfs.Folder();
            // Twelve pages need two digits, so the names run from book-01 to book-12.
            string src = Pdfs.Make(dir, "book.pdf", 12);
            string dest = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;

            List<string> listed = new Splitter().Run(src, dest);
            // A later split leaves the pages named before as they are.
            new Splitter().Run(Pdfs.Make(dir, "other.pdf", 1), Directory.CreateDirectory(Path.Combine(dir, "other")).FullName);

            string[] expected = Enumerable.Range(1, 12).Select(i => Path.Combine(dest, string.Format("book-{0:D2}.pdf", i))).ToArray();
            // Compares the exact set of files, so any extra file in dest fails the test.
            Assert.Equal(expected, Directory.GetFiles(dest).OrderBy(f => f).ToArray());
            Assert.All(expected, page => Assert.Equal(1, new PdfReader(page).NumberOfPages));
            // The returned list names the same files, though it is sorted here because its order
            // is not checked.
            Assert.Equal(expected, listed.OrderBy(f => f).ToArray());
        }

        [Fact]
        public void SplitIntoMissingFolderThrows() {
            string dir = Pdfs.Folder();
            string src = Pdfs.Make(dir, "book.pdf", 2);

            // The destination folder is not created for the caller.
            Assert.Throws<DirectoryNotFoundException>(() => new Splitter().Run(src, Path.Combine(dir, "none")));
        }

        [Fact]
        public void ConfigureTellsProtectedFilesAndPasswordsApart() {
            string dir = Pdfs.Folder();
            string plain = Pdfs.Make(dir, "plain.pdf", 1);
            string secured = Pdfs.Make(dir, "secured.pdf", 2, secured: true);
            string text = Path.Combine(dir, "text.pdf");
            File.WriteAllText(text, "not a pdf");

            Assert.True(Configure.IsProtected(secured));
            Assert.False(Configure.IsProtected(plain));
            // A file that is not a PDF counts as unprotected.
            Assert.False(Configure.IsProtected(text));
            // The owner password gives Valid, the user password gives Restricted and any other
            // string gives Invalid.
            Assert.Equal(SecurityValidateResult.Valid, Configure.IsValidPassword(secured, Pdfs.Owner));
            Assert.Equal(SecurityValidateResult.Restricted, Configure.IsValidPassword(secured, Pdfs.User));
            Assert.Equal(SecurityValidateResult.Invalid, Configure.IsValidPassword(secured, "wrong"));
        }

        [Fact]
        public void DetachPasswordGivesAnOpenCopy() {
            string dir = Pdfs.Folder();
            string secured = Pdfs.Make(dir, "secured.pdf", 2, secured: true);

            // DetachPassword returns the path of a new file and leaves the secured input in place.
            string copy = new Configure().DetachPassword(secured, Pdfs.Owner);
            try {
                PdfReader reader = new PdfReader(copy);
                // Full permissions mean the copy opens with no password restriction left.
                Assert.True(reader.IsOpenedWithFullPermissions);
                Assert.Equal(2, reader.NumberOfPages);
                reader.Close();
            } finally {
                // The copy is deleted even when an assertion fails.
                File.Delete(copy);
            }
        }
    }
}
