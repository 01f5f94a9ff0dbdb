/*
 * Writes and reads the underscore-separated comment of zip archives: application radical, folder
 * ID, date as yyyyMMdd, time as HHmmss, and, for the pbi form, a three-part version with dots
 * removed. ParseBdd and ParsePbf read a file's comment through ZipHelper.GetComment, split it on
 * '_' and read fields by position, so the radical and folder ID must not contain '_'.
 */
using System;

namespace Obmevo.Data
{
    internal static class ZipCommentHelper
    {
        /// <summary>
        /// Example: radical R, folder 12 and a time of 14:05:09 give R_12_&lt;yyyyMMdd&gt;_140509.
        /// </summary>
        private const string _bddFormat = "{0}_{1}_{2:yyyyMMdd}_{2:HHmmss}"; // App_Dossier_Date_Heure
        private const string _pbiFormat = "{0}_{1}_{2:yyyyMMdd}_{2:HHmmss}_{3}"; // App_Dossier_Date_Heure_Version

        internal static string FormatBdd(Dossier dossier, DateTime dateTime)
        {
            if (dossier == null)
                throw new ArgumentNullException("dossier");
            if (dossier.ID == null)
                throw new ArgumentException("ID dossier nul.");

            string radical = dossier.RadicalAppliPC;
            string idDossier = FormatIDDossier(dossier);
            return string.Format(_bddFormat, radical, idDossier, dateTime);
        }

        internal static string FormatPbi(Dossier dossier, DateTime dateTime)
        {
            if (dossier == null)
                throw new ArgumentNullException("dossier");
            if (dossier.ID == null)
                throw new ArgumentException("ID dossier nul.");

            string radical = dossier.RadicalAppliPC;
            string idDossier = FormatIDDossier(dossier);
            // Version(string) needs two to four numeric parts, and ToString(3) throws if fewer
            // than three were parsed, so GetVersion must yield at least major.minor.build.
            // Example: 4.2.1 becomes 421.
            Version v = new Version(PbiInfo.GetVersion(dossier.VersionFProd));
            string version = v.ToString(3).Replace(".", "");
            return string.Format(_pbiFormat, radical, idDossier, dateTime, version);
        }

        private static string FormatIDDossier(Dossier dossier)
        {
            return dossier.ID;
        }

        internal static void ParseBdd(string bddFile, out string radical, out string idDossier, out DateTime dateTime)
        {
            if (bddFile == null)
                throw new ArgumentNullException("bddFile");
            if (!System.IO.File.Exists(bddFile))
                throw new System.IO.FileNotFoundException(bddFile);
            string comment = Utils.ZipHelper.GetComment(bddFile);
            if (string.IsNullOrEmpty(comment))
                throw new ArgumentException("Commentaire introuvable.", bddFile);
            // At least four fields are required. Fields after the fourth, such as a pbi version,
            // are ignored, and radical and folder ID are only checked to be non-empty.
            string[] items = comment.Split('_');
            if (items.Length < 4)
                throw new ArgumentException("Commentaire invalide.", comment);
            radical = ParseRadical(items[0]);
            idDossier = ParseIDDossier(items[1]);
            dateTime = ParseDateTime(items[2], items[3]);
        }

        internal static void ParsePbf(string pbfFile, out DateTime dateTime)
        {
            if (pbfFile == null)
                throw new ArgumentNullException("pbfFile");
            if (!System.IO.File.Exists(pbfFile))
                throw new System.IO.FileNotFoundException(pbfFile);
            string comment = Utils.ZipHelper.GetComment(pbfFile);
            // When the archive has no comment, the file name without extension is parsed instead.
            // Only the date and time fields are read.
            if (string.IsNullOrEmpty(comment))
                comment = System.IO.Path.GetFileNameWithoutExtension(pbfFile);
            if (string.IsNullOrEmpty(comment))
                throw new ArgumentException("Commentaire introuvable.", pbfFile);
            string[] items = comment.Split('_');
            if (items.Length < 4)
                throw new ArgumentException("Commentaire invalide.", comment);
            dateTime = ParseDateTime(items[2], items[3]);
        }

        private static DateTime ParseDateTime(string dateText, string timeText)
        {
            // Spaces are stripped before the length checks. int.Parse throws FormatException on
            // non-digits, and out-of-range values such as month 13 make the DateTime constructor
            // throw ArgumentOutOfRangeException.
            if (dateText != null) dateText = dateText.Replace(" ", "");
            if (dateText == null || dateText.Length != 8)
                throw new ArgumentException("Date du commentaire invalide.", dateText);
            if (timeText != null) timeText = timeText.Replace(" ", "");
            if (timeText == null || timeText.Length != 6)
                throw new ArgumentException("Heure du commentaire invalide.", timeText);
            int year = int.Parse(dateText.Substring(0, 4));
            int month = int.Parse(dateText.Substring(4, 2));
            int day = int.Parse(dateText.Substring(6, 2));
            int hour = int.Parse(timeText.Substring(0, 2));
            int minute = int.Parse(timeText.Substring(2, 2));
            int second = int.Parse(timeText.Substring(4, 2));
            DateTime dt = new DateTime(year, month, day, hour, minute, second);
            return dt;
        }

        private static string ParseIDDossier(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("IdDossier du commentaire invalide.");
            return value;
        }

        private static string ParseRadical(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("Radical du commentaire invalide.");
            return value;
        }
    }
}
