/*
 * Describes a .bdd file on disk by the radical, dossier id and date that ZipCommentHelper.ParseBdd
 * reads from it, and scans a folder for such files. GetInfos loads every matching file it can
 * parse and orders them newest first, and GetSupportInfo takes the first entry of that list that
 * matches a radical and dossier id. The static helpers build the file names and the comment text
 * used when such files are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Obmevo.Data {

    public class BddInfo {

        public const string Extension = "bdd";
        public const string Pattern = "*." + Extension;

        private string _bddFile;
        private string _radical;
        private string _idDossier;
        private DateTime _date;

        public BddInfo(string bddFile) {
            if (bddFile == null) {
                throw new ArgumentNullException("bddFile");
            }

            if (!File.Exists(bddFile)) {
                throw new FileNotFoundException(bddFile);
            }

            _bddFile = bddFile;
            ZipCommentHelper.ParseBdd(bddFile, out _radical, out _idDossier, out _date);
        }

        /// <summary>
        /// An overload, not an override of object.Equals. It compares radical and dossier id with
        /// ordinal, case-sensitive string equality, and two nulls count as equal.
        /// </summary>
        public bool Equals(string radical, string idDossier) {
            return string.Equals(_radical, radical) && string.Equals(_idDossier, idDossier);
        }

        public static BddInfo GetSupportInfo(string path, string radical, string idDossier) {
            List<BddInfo> bddInfos = GetInfos(path);

            // Because GetInfos sorts newest first, this gives the most recent matching file, or
            // null when none matches.
            return bddInfos.FirstOrDefault(i => i.Equals(radical, idDossier));
        }

        public static List<BddInfo> GetInfos(string path) {
            if (path == null) {
                throw new ArgumentNullException("path");
            }

            if(!Directory.Exists(path)) {
                throw new DirectoryNotFoundException(path);
            }

            List<BddInfo> list = new List<BddInfo>();
            
            foreach (var file in Directory.GetFiles(path, Pattern)) {
                // A file that is missing or fails to parse is skipped silently, so the list holds
                // only files that loaded.
                try {
                    list.Add(new BddInfo(file));
                }
                catch {}
            }

            // Sorting is skipped for zero or one element. The LINQ orderby is stable, so files
            // with equal dates keep the order that Directory.GetFiles returned.
            if (list.Count >= 2) {
                list = 
                    (from f in list
                     orderby f.Date descending
                     select f).ToList();
            }

            return list;
        }

        public static string GetComment(Dossier dossier, DateTime dateTime) {
            return ZipCommentHelper.FormatBdd(dossier, dateTime);
        }

        public static string GetRescueFilename(DateTime dateTime) {
            // Produces a 17-digit timestamp name followed by .bdd: four digits for the year, two
            // each for month, day, hour, minute and second, then three for milliseconds.
            return string.Format("{0:yyyyMMddHHmmssfff}.{1}", dateTime, BddInfo.Extension);
        }

        public static string GetSupportFilename(Dossier dossier, DateTime dateTime) {
            if (dossier == null) {
                throw new ArgumentNullException("dossier");
            }

            if (dossier.Nom == null) {
                throw new ArgumentException("Nom dossier nul.");
            }

            string fmt = "{0}_{1}_{2:yyyyMMdd}_{2:HHmmss}.{3}";

            string radical = dossier.RadicalAppliPC;

            // Il ne peut pas y avoir plus d'un séparateur "_" dans le nom du fichier !
            string nom = dossier.Nom.Replace('_', ' ');

            // The result is radical_nom_yyyyMMdd_HHmmss.bdd. A Nom of "A_B" becomes "A B", so Nom
            // adds no underscore of its own.
            return string.Format(fmt, radical, nom, dateTime, BddInfo.Extension);
        }

        #region Properties

        public DateTime Date {
            get {
                return _date;
            }
        }

        public string Filename {
            get {
                return _bddFile;
            }
        }

        public string IdDossier {
            get {
                return _idDossier;
            }
        }
        
        public string Radical {
            get {
                return _radical;
            }
        }
        #endregion

        public override string ToString() {
            // In a custom format string, '/' and ':' are replaced by the current culture's date
            // and time separators, so this text varies with culture.
            return _date.ToString("dd/MM/yyyy HH:mm:ss");
        }
    }
}
