/*
 * Base for a pbf package found on disk, either as a zip file or as a directory. It holds the
 * package path, date and Dossier row. Its static helpers scan a directory for packages, pick one
 * by dossier and judge a version text against the supported range. Subclasses fill _pbfPath, _date
 * and _dossier in their constructors through GetDossier. The shared CsvFormats and CsvSettings are
 * built on first use and also serve CsvSource when it parses the tables.
 */
using ICSharpCode.SharpZipLib.Zip;
using Mivimex.Csv;
using Mivimex.Data;
using Mivimex.Data.Mapping;
using Mivimex.IO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Obmevo.Data {
    public abstract class PbfInfo {
        private static CultureInfo _csvFormats;
        private static CsvSettings _csvSettings;

        protected string _pbfPath;
        protected DateTime _date;
        protected Dossier _dossier;

        protected PbfInfo() {
        }

        #region Abstract members

        public abstract bool Exists { get; }

        #endregion

        /// <summary>
        /// Reads only the first row of the Dossier table. An empty table gives null, and a type
        /// without a mapping throws ArgumentException.
        /// </summary>
        protected Dossier GetDossier(IStreamProvider tsvProvider) {
            Type type = typeof(Dossier);
            CsvTableMapping mapping = CsvTableMapping.GetMapping(type);
            if (mapping == null)
                throw new ArgumentException("Le type n'est pas mappé à une table csv.", type.Name);
            using (Stream stream = tsvProvider.GetStream(mapping.TableName))
            using (CsvDataReader reader = new CsvDataReader(stream, CsvSettings, CsvFormats, mapping.ColumnMappings)) {
                if (reader.Read()) {
                    Dossier dossier = DataHelper.GetObject<Dossier>(reader);
                    return dossier;
                }
            }
            return null;
        }

        #region Public members

        public const string Extension = "pbf";
        public const string Pattern = "*.pbf";

        public const string MinVersion = "3.00.000";
        public const string MaxVersion = "4.00.000";

        public DateTime Date { get { return _date; } }
        public Dossier Dossier { get { return _dossier; } }
        public string Path { get { return _pbfPath; } }

        public override string ToString() {
            // Shows the radical, the ID and PbfDate in day/month/year 24-hour form. The subclass
            // constructors ensure _dossier is set.
            return string.Format("{0}, {1}, {2:dd/MM/yyyy HH:mm:ss}", _dossier.RadicalAppliPC, _dossier.ID, _dossier.PbfDate);
        }

        /// <summary>
        /// When Factory.PbfCompatibilityGetter is set, it replaces the built-in check. Otherwise
        /// the text is parsed as a Version. "2.09.000" is below 3.00.000 and gives PCOutDated, and
        /// "4.00.001" is above 4.00.000 and gives CEOutDated. Both bounds themselves count as Ok.
        /// Null or unparsable text gives Incompatible.
        /// </summary>
        public static PbfCompatibility GetCompatibility(string versionText) {
            if (Factory.PbfCompatibilityGetter != null)
                return Factory.PbfCompatibilityGetter(versionText);
            try {
                Version version = new Version(versionText);
                Version minVersion = new Version(MinVersion);
                if (version < minVersion)
                    return PbfCompatibility.PCOutDated;
                Version maxVersion = new Version(MaxVersion);
                if (version > maxVersion)
                    return PbfCompatibility.CEOutDated;
                return PbfCompatibility.Ok;
            }
            catch {
            }
            return PbfCompatibility.Incompatible;
        }

        /// <summary>
        /// Searches with mostRecent true, so only the newest package per dossier is considered.
        /// Returns null when none matches.
        /// </summary>
        public static PbfInfo GetFileInfo(string path, string radical, string idDossier) {
            List<PbfInfo> pbfInfos = GetFileInfos(path, true);
            return pbfInfos.FirstOrDefault(i => i.Dossier.Equals(radical, idDossier));
        }

        public static List<PbfInfo> GetFileInfos(string path, bool mostRecent) {
            if (path == null)
                throw new ArgumentNullException("path");
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException(path);
            List<PbfInfo> pbfInfos = new List<PbfInfo>();
            // Scans every *.pbf file directly in the directory. Files that fail to open or hold no
            // Dossier are skipped silently.
            foreach (string pbfFile in Directory.GetFiles(path, Pattern))
                try {
                    PbfInfo pbfInfo = new PbfFileInfo(pbfFile);
                    pbfInfos.Add(pbfInfo);
                }
                catch {
                }
            // With mostRecent false, the list is sorted newest first. With true, packages sharing
            // a Dossier.CleUnique collapse to the one with the latest Date, and the groups keep
            // the order in which their keys first appear. A list of fewer than two comes back as
            // scanned.
            if (pbfInfos.Count >= 2) {
                if (!mostRecent)
                    pbfInfos = pbfInfos.OrderByDescending(i => i.Date).ToList();
                else {
                    pbfInfos = pbfInfos
                        .GroupBy(pbf => pbf.Dossier.CleUnique)
                        .Select(grp => grp.OrderByDescending(i => i.Date).First())
                        .ToList();
                }
            }
            return pbfInfos;
        }

        /// <summary>
        /// Returns false instead of throwing when the directory is missing or nothing matches.
        /// </summary>
        public static bool TryGetFileInfo(string path, string radical, string idDossier, out PbfInfo pbfInfo) {
            try {
                pbfInfo = GetFileInfo(path, radical, idDossier);
            }
            catch {
                pbfInfo = null;
            }
            return pbfInfo != null;
        }

        public static bool TryGetFileInfo(string pbfFile, out PbfInfo pbfInfo) {
            try {
                pbfInfo = new PbfFileInfo(pbfFile);
            }
            catch {
                pbfInfo = null;
            }
            return pbfInfo != null;
        }

        public static PbfInfo GetFolderInfo(string path, string radical, string idDossier) {
            List<PbfInfo> pbfInfos = GetFolderInfos(path, true);
            return pbfInfos.FirstOrDefault(i => i.Dossier.Equals(radical, idDossier));
        }

        /// <summary>
        /// Works like GetFileInfos, but tries each immediate subdirectory as an unpacked package.
        /// </summary>
        public static List<PbfInfo> GetFolderInfos(string path, bool mostRecent) {
            if (path == null)
                throw new ArgumentNullException("path");
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException(path);
            List<PbfInfo> pbfInfos = new List<PbfInfo>();
            foreach (string pbfFolder in Directory.GetDirectories(path))
                try {
                    PbfInfo pbfInfo = new PbfFolderInfo(pbfFolder);
                    pbfInfos.Add(pbfInfo);
                }
                catch {
                }
            if (pbfInfos.Count >= 2) {
                if (!mostRecent)
                    pbfInfos = pbfInfos.OrderByDescending(i => i.Date).ToList();
                else {
                    pbfInfos = pbfInfos
                        .GroupBy(pbf => pbf.Dossier.CleUnique)
                        .Select(grp => grp.OrderByDescending(i => i.Date).First())
                        .ToList();
                }
            }
            return pbfInfos;
        }

        public static bool TryGetFolderInfo(string path, string radical, string idDossier, out PbfInfo pbfInfo) {
            try {
                pbfInfo = GetFolderInfo(path, radical, idDossier);
            }
            catch {
                pbfInfo = null;
            }
            return pbfInfo != null;
        }

        public static bool TryGetFolderInfo(string pbfFolder, out PbfInfo pbfInfo) {
            try {
                pbfInfo = new PbfFolderInfo(pbfFolder);
            }
            catch {
                pbfInfo = null;
            }
            return pbfInfo != null;
        }

        /// <summary>
        /// A clone of the invariant culture with "." as the decimal separator, created on first use
        /// and then shared.
        /// </summary>
        public static CultureInfo CsvFormats {
            get {
                if (_csvFormats == null) {
                    _csvFormats = (CultureInfo)CultureInfo.InvariantCulture.Clone();
                    _csvFormats.NumberFormat.NumberDecimalSeparator = ".";
                }
                return _csvFormats;
            }
        }

        public static CsvSettings CsvSettings {
            get {
                if (_csvSettings == null) {
                    // Tables are tab-separated and decoded with Encoding.Default. One instance is
                    // shared by all readers.
                    _csvSettings = new CsvSettings(true, '\t') {
                        Encoding = Encoding.Default
                    };
                }
                return _csvSettings;
            }
        }

        #endregion

    }
}
