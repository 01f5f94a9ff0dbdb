/*
 * Creates zip archives, reads their comment and extracts them through SharpZipLib. The public
 * ZipFiles overloads all lead to one private method that builds a new archive, optionally with a
 * comment and a name transform that drops directory paths. On any failure it aborts the update,
 * closes the archive and deletes the partly written file. UnZipFiles checks its arguments and
 * streams each entry into the target directory, and refuses entries that resolve outside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Obmevo.Utils
{
    public class ZipHelper
    {
        /// <summary>
        /// Returns the archive-level comment, such as the text passed as zipComment to ZipFiles.
        /// </summary>
        public static string GetComment(string zipFilename)
        {
            if (zipFilename == null) throw new ArgumentNullException("zipFilename");
            if (!File.Exists(zipFilename)) throw new FileNotFoundException(zipFilename);

            using (ZipFile zipFile = new ZipFile(zipFilename))
            {
                return zipFile.ZipFileComment;
            }
        }

        public static void ZipFiles(string zipFilename, IEnumerable<string> filenames)
        {
            ZipFiles(zipFilename, null, null, filenames);
        }

        public static void ZipFiles(string zipFilename, string zipComment, IEnumerable<string> filenames)
        {
            ZipFiles(zipFilename, zipComment, null, filenames);
        }

        public static void ZipFiles(string zipFilename, string zipComment, bool trimPaths, IEnumerable<string> filenames)
        {
            INameTransform nameTransform = null;
            // With TrimIncomingPaths, a file added from C:\a\b.txt is stored under its file name
            // only, b.txt.
            if (trimPaths) nameTransform = new WindowsNameTransform() { TrimIncomingPaths = true };

            ZipFiles(zipFilename, zipComment, nameTransform, filenames);
        }

        private static void ZipFiles(string zipFilename, string zipComment, INameTransform nameTransform, IEnumerable<string> filenames)
        {
            if (zipFilename == null) throw new ArgumentNullException("zipFilename");
            if (filenames == null) throw new ArgumentNullException("filenames");
            // A null name anywhere is rejected before the archive file is created, so no partial
            // file is left behind.
            if (filenames.Contains(null)) throw new ArgumentException("Noms de fichier invalides.", "filenames");

            ZipFile zipFile = null;

            try
            {
                // ZipFile.Create starts a new archive at this path; additions are staged between
                // BeginUpdate and CommitUpdate.
                zipFile = ZipFile.Create(zipFilename);
                if (nameTransform != null) zipFile.NameTransform = nameTransform;
                zipFile.BeginUpdate();
                if (zipComment != null) zipFile.SetComment(zipComment);
                foreach (string zipEntryName in filenames)
                {
                    zipFile.Add(zipEntryName);
                }
                zipFile.CommitUpdate();
                zipFile.Close();
            }
            catch
            {
                if (zipFile != null)
                {
                    zipFile.AbortUpdate();
                    zipFile.Close();
                }

                // Removes the incomplete archive so a failed call leaves no file, then rethrows
                // the original exception.
                if (File.Exists(zipFilename)) File.Delete(zipFilename);
                throw;
            }
        }

        public static void UnZipFiles(string zipFilename, string targetPath)
        {
            if (zipFilename == null) throw new ArgumentNullException("zipFilename");
            if (!File.Exists(zipFilename)) throw new FileNotFoundException(zipFilename);
            if (targetPath == null) throw new ArgumentNullException("targetPath");
            if (!Directory.Exists(targetPath)) throw new DirectoryNotFoundException(targetPath);

            // A null password and false for deleteZipFile mean the archive is read without a
            // password and kept.
            UnZipFiles(zipFilename, targetPath, null, false);
        }

        private static void UnZipFiles(string zipFilename, string targetPath, string password, bool deleteZipFile)
        {
            using (FileStream fileStream = File.OpenRead(zipFilename))
            {
                using (ZipInputStream s = new ZipInputStream(fileStream))
                {
                    if (!string.IsNullOrEmpty(password))
                    {
                        s.Password = password;
                    }

                    ZipEntry theEntry;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        // The target directory already exists after the public checks, so this
                        // call doesn't change anything there.
                        if (targetPath != "") Directory.CreateDirectory(targetPath);

                        string fileName = Path.GetFileName(theEntry.Name);
                        // Directory entries have an empty file name and are skipped, as is any
                        // entry whose path contains ".ini" anywhere, e.g. "conf.ini" or
                        // "x.ini.bak".
                        if (fileName != String.Empty && theEntry.Name.IndexOf(".ini") < 0)
                        {
                            string sep = Path.DirectorySeparatorChar.ToString();
                            // A space right after a separator is removed, so "dir\ file.txt"
                            // becomes "dir\file.txt"; the base path gets the same treatment so the
                            // prefix comparison stays consistent.
                            string fullFileName = targetPath + sep + theEntry.Name; fullFileName = fullFileName.Replace(sep + " ", sep);
                            string basePath = Path.GetFullPath((targetPath + sep).Replace(sep + " ", sep));
                            // The trailing separator stops a sibling such as C:\outX from passing
                            // as inside C:\out.
                            if (!basePath.EndsWith(sep)) basePath += sep;
                            fullFileName = Path.GetFullPath(fullFileName);
                            // An entry such as "..\x.txt" resolves above the target directory and
                            // stops the whole extraction with an exception; files extracted before
                            // it remain on disk.
                            if (!fullFileName.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new InvalidDataException(string.Format("Nom d'entrée invalide : {0}", theEntry.Name));
                            }
                            string writeDir = Path.GetDirectoryName(fullFileName);
                            if (!Directory.Exists(writeDir)) { Directory.CreateDirectory(writeDir); }
                            using (FileStream streamWriter = File.Create(fullFileName))
                            {
                                // Copies the current entry in 2048-byte chunks until Read returns
                                // zero at the end of the entry.
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    size = s.Read(data, 0, data.Length);
                                    if (size <= 0) break;
                                    streamWriter.Write(data, 0, size);
                                }
                            }
                        }
                    }
                }
            }

            // Runs only after every entry was written; a failure leaves the archive in place.
            if (deleteZipFile) File.Delete(zipFilename);
        }
    }
}
