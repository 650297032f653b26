/*
 * Checks PDF security with iTextSharp and copies PDFs opened with a password. The static checks
 * open a file with PdfReader and classify the outcome. DetachPassword opens the file with the
 * given password, copies it through PdfCopyFields into a temp file, then copies that into the temp
 * folder under the source's name.
 */
using System;
using System.Text;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace TorreDor {
    internal class Configure {
        #region public static method
        /// <summary>
        /// A bad password or missing full permissions counts as protected; any other failure, such
        /// as an unreadable file, counts as not protected.
        /// </summary>
        public static bool IsProtected(string path) {
            bool ret = false;
            try {
                PdfReader pdf = new PdfReader(path);
                ret = !pdf.IsOpenedWithFullPermissions;
                pdf.Close();
            } catch (BadPasswordException) {
                ret = true;
            } catch (Exception) {
                ret = false;
            }
            return ret;
        }

        public static SecurityValidateResult IsValidPassword(string path, string password) {
            SecurityValidateResult ret = SecurityValidateResult.Valid;
            try {
                // Any exception, whether from a wrong password or a missing file, yields Invalid.
                PdfReader pdf = new PdfReader(path, Encoding.UTF8.GetBytes(password));
                if (!pdf.IsOpenedWithFullPermissions) ret = SecurityValidateResult.Restricted;
                pdf.Close();
            } catch (Exception) {
                ret = SecurityValidateResult.Invalid;
            }
            return ret;
        }
        #endregion

        #region public method
        public string DetachPassword(string path, string password) {
            if (!File.Exists(path)) throw new FileNotFoundException();

            // Opened before the try, so a bad password throws before any temp file exists.
            PdfReader reader = new PdfReader(path, Encoding.UTF8.GetBytes(password));
            string temp_path = Path.GetTempFileName();

            try {
                using (FileStream fs = new FileStream(temp_path, FileMode.Create)) {
                    PdfCopyFields copy = new PdfCopyFields(fs);
                    copy.AddDocument(reader);
                    copy.Close();
                } //end using
            } catch {
                File.Delete(temp_path);
                throw;
            } finally {
                reader.Close();
            }

            // Overwrites any file of the same name in the temp folder, so C:\x\a.pdf becomes
            // <temp>\a.pdf.
            string path2 = Path.GetDirectoryName(temp_path) + @"\" + Path.GetFileName(path);
            File.Copy(temp_path, path2, true);
            File.Delete(temp_path);

            return path2;
        }
        #endregion
    }

    public enum SecurityValidateResult {
        Valid,          // correct password
        Invalid,        // invalid password
        Restricted      // valid, but restricted access
    }
}
