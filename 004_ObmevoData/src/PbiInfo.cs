/*
 * Describes a pbi archive on disk and gives static helpers for naming, listing and writing such
 * files. The constructor checks that the path exists, then reads the archive's zip comment and
 * parses a timestamp from the 17-character file name; if either step fails, construction throws.
 * GetRescueFilename writes names in the same yyyyMMddHHmmssfff form that Initialize parses.
 * GetInfos builds an instance for each matching file in a folder, keeping only those that load,
 * newest first. The XML culture and writer settings are created lazily and shared through static
 * fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Obmevo.Data;
using Obmevo.Utils;
using System.Globalization;
using System.Xml;

namespace Obmevo.Data
{
    public class PbiInfo
    {
        public const string Extension = "pbi";
        /// <summary>
        /// Search pattern "*.pbi" used by GetInfos to pick files in a folder.
        /// </summary>
        public const string Pattern = "*." + Extension;
        public const string Version2 = "2.00.000";
        public const string Version = "3.00.000";

        #region Champs

        private static CultureInfo _xmlFormats;
        private static XmlWriterSettings _xmlSettings;
        private string _pbiFile;
        private string _comment;
        private DateTime _date;

        #endregion

        /// <summary>
        /// PbiInfo
        /// </summary>
        /// <param name="pbiFile"></param>
        public PbiInfo(string pbiFile)
        {
            if (pbiFile == null)
                throw new ArgumentNullException("pbiFile");

            if (!File.Exists(pbiFile))
                throw new FileNotFoundException(pbiFile);

            _pbiFile = pbiFile;
            Initialize();
        }

        /// <summary>
        /// Initialisation.
        /// </summary>
        private void Initialize()
        {
            // The zip comment is mandatory; an archive without one is rejected, which also leaves
            // it out of GetInfos.
            _comment = ZipHelper.GetComment(_pbiFile);
            if (string.IsNullOrEmpty(_comment))
            {
                throw new Exception("Commentaire introuvable.");
            }

            string filename = Path.GetFileNameWithoutExtension(_pbiFile);
            // The name without extension must be exactly 17 characters, matching the
            // yyyyMMddHHmmssfff layout produced by GetRescueFilename.
            if (filename.Length != 17)
            {
                throw new ArgumentException("Nom de fichier invalide.", Path.GetFileName(_pbiFile));
            }

            // Slices at offsets 0, 4, 6, 8, 10, 12 and 14 give year, month, day, hour, minute,
            // second and millisecond. Non-digits make int.Parse throw FormatException, and
            // out-of-range parts make the DateTime constructor throw ArgumentOutOfRangeException.
            _date = new DateTime(
                int.Parse(filename.Substring(0, 4)),
                int.Parse(filename.Substring(4, 2)),
                int.Parse(filename.Substring(6, 2)),
                int.Parse(filename.Substring(8, 2)),
                int.Parse(filename.Substring(10, 2)),
                int.Parse(filename.Substring(12, 2)),
                int.Parse(filename.Substring(14, 3)));
        }

        /// <summary>
        /// Retourne le commentaire pour une plage d'application.
        /// </summary>
        /// <param name="dossier">Dossier.</param>
        /// <param name="date">Date</param>
        /// <returns></returns>
        public static string GetComment(Dossier dossier, DateTime date)
        {
            return ZipCommentHelper.FormatPbi(dossier, date);
        }

        /// <summary>
        /// Retourne le nom du fichier passé en paramètre.
        /// </summary>
        /// <param name="pbiFile">Chemin du fichier.</param>
        /// <returns>Nom du fichier.</returns>
        public static string GetExportFilename(string pbiFile)
        {
            if (pbiFile == null)
                throw new ArgumentNullException("pbiFile");

            // Constructing a PbiInfo validates the file and reads its comment, so the export name
            // is the archive's comment plus ".pbi"; an invalid file throws here.
            string comment = new PbiInfo(pbiFile).Comment;
            return string.Format("{0}.{1}", comment, Extension);
        }

        /// <summary>
        /// Retourne le nom d'un fichier de sauvegarde à partir d'un date.
        /// </summary>
        /// <param name="date">Date.</param>
        /// <returns>Nom du fichier.</returns>
        public static string GetRescueFilename(DateTime date)
        {
            return string.Format("{0:yyyyMMddHHmmssfff}.{1}", date, Extension);
        }

        /// <summary>
        /// Retourne les informations sur les fichiers PBI.
        /// </summary>
        /// <param name="path">Répertoire contenant les fichier à analyser.</param>
        /// <returns>Informations.</returns>
        public static List<PbiInfo> GetInfos(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException(path);
            }

            var infos = new List<PbiInfo>();
            var files = Directory.GetFiles(path, Pattern);
            // Files that fail to load, for example because of a missing comment or a bad name, are
            // skipped silently by the empty catch.
            foreach (var file in files)
            {
                try
                {
                    infos.Add(new PbiInfo(file));
                }
                catch { }
            }

            // Sorted by the date parsed from each name, newest first; with fewer than two entries
            // there is nothing to order.
            if (infos.Count >= 2)
            {
                infos = infos.OrderByDescending(f => f.Date).ToList();
            }

            return infos;
        }

        /// <summary>
        /// Retourne la version du PBI à partir de la version du PBF.
        /// </summary>
        /// <param name="pbfVersion"></param>
        /// <returns></returns>
        public static string GetVersion(string pbfVersion)
        {
            // A pbf version equal to Version gives Version2, and any other value gives Version; a
            // null argument throws NullReferenceException at Equals.
            if (pbfVersion.Equals(Version))
            {
                return Version2;
            }
            return Version;
        }

        #region Propriétés

        /// <summary>
        /// Retourne le commentaire du fichier.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
        }

        /// <summary>
        /// Comes from the file name parsed in Initialize, not from file system timestamps.
        /// </summary>
        public DateTime Date
        {
            get { return _date; }
        }

        public string Filename
        {
            get { return _pbiFile; }
        }

        /// <summary>
        /// Format pour les fichiers XML (séparateur décimal '.').
        /// </summary>
        public static CultureInfo XmlFormats
        {
            get
            {
                if (_xmlFormats == null)
                {
                    // The invariant culture is read-only, so it is cloned before its decimal
                    // separator is set. The clone is built on first access and reused afterwards.
                    _xmlFormats = (CultureInfo)CultureInfo.InvariantCulture.Clone();
                    _xmlFormats.NumberFormat.NumberDecimalSeparator = ".";
                }

                return _xmlFormats;
            }
        }

        /// <summary>
        /// Paramètres XML par défaut.
        /// </summary>
        public static XmlWriterSettings XmlSettings
        {
            get 
            {
                if (_xmlSettings == null)
                {
                    _xmlSettings = new XmlWriterSettings()
                    {
                        Indent = true
                    };

                    // Writers created with these settings indent their output and encode it with
                    // code page 1252.
                    _xmlSettings.Encoding = Encoding.GetEncoding(1252);
                }

                return _xmlSettings; 
            }
        }

        #endregion

        public override string ToString()
        {
            // Shows the parsed date day first; "/" and ":" in the format are replaced by the
            // current culture's date and time separators.
            return _date.ToString("dd/MM/yyyy HH:mm:ss");
        }
    }
}
