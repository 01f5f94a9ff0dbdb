/*
 * Keeps one folder per dossier under the application base path, each holding a database file and a
 * PBF file, and handles importing, backing up, restoring, exporting and deleting them. All state
 * is static: `_db` is the single database currently open for the application, `_dossiers` caches
 * the dossiers found on disk and is reset to null whenever folders are added, replaced or removed,
 * and `_ini` keeps the path of the current database. Most operations first call `CheckIdDossier`,
 * which refuses to touch the dossier whose database is held in `_db`. Synchronising to the PC zips
 * a rescue copy of the database and generated XML, copies it to the USB key, then clears the
 * exported data. An `IOException` whose exact type is `IOException`, not a subclass, is rethrown
 * as an out-of-space exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obmevo.Utils;
using AppContext = Obmevo.Utils.AppContext;
using Mivimex.IO;

namespace Obmevo.Data
{
    public class DataCenter
    {
        /// <summary>
        /// Gives typed access to the settings file; only the path of the current database is read
        /// or written through it.
        /// </summary>
        private class ConfigIniFile : IniFile
        {
            internal ConfigIniFile(string path) : base(path) { }

            /// <summary>
            /// Holds the full path of the current database file, in section "General"; null is
            /// written when no dossier is current.
            /// </summary>
            internal string CurrentDbFile
            {
                get { return this["General", "BaseCourante"]; }
                set { this["General", "BaseCourante"] = value; }
            }
        }

        public const string Extension = "sdf";
        public const string Pattern = "*." + Extension;
        /// <summary>
        /// Folder name of a dossier: radical "ABC" and ID "42" give "ABC_42". `Initialize` splits
        /// folder names on '_' to get the radical back.
        /// </summary>
        private const string _dbPathFormat = "{0}_{1}";

        /// <summary>
        /// Number of rescue zips of each kind that `KeepDbBackup` leaves in a dossier folder: the
        /// first two entries returned by `GetInfos` are kept and the rest are deleted.
        /// </summary>
        public const int MaxDbBackup = 2;

        /// <summary>
        /// `KeepPbfFiles` deletes PBF files on the USB key dated before today minus this many
        /// months.
        /// </summary>
        public const int MaxPbfMonth = 2;

        private static ConfigIniFile _ini;

        /// <summary>
        /// The type initializer runs before the first use of any static member. It creates the base
        /// folder, then loads the settings file. If loading throws, the file is deleted and an
        /// empty one is built, so unreadable settings are dropped rather than blocking the class. A
        /// second failure escapes as a `TypeInitializationException`.
        /// </summary>
        static DataCenter()
        {
            string appPath = AppContext.Instance.AppBasePath;
            if (!Directory.Exists(appPath)) Directory.CreateDirectory(appPath);

            string iniFile = Path.Combine(appPath, "Settings.ini");
            try
            {
                _ini = new ConfigIniFile(iniFile);
            }
			catch
            {
                if (iniFile != null && File.Exists(iniFile)) File.Delete(iniFile);
                _ini = new ConfigIniFile(iniFile);
            }

            _db = null;
            _dossiers = null;
        }

        /// <summary>
        /// Shared body of the rescue and support backups. The caller supplies the zip path and the
        /// exception to raise when the copy runs out of space. The zip holds the database, the
        /// first PBF in the folder and, if asked for, the application log. The zip comment and file
        /// name are built from the dossier read back out of the database file.
        /// </summary>
        private static string BackupDb(string radical, string idDossier, DateTime date, bool includeLog,
            Func<Dossier, DateTime, string> getBddFilename, Func<Exception, IOException> getOutOfSpaceException)
        {
            CheckIdDossier(radical, idDossier);
            if (getBddFilename == null) throw new ArgumentNullException("getBddFilename");
            if (getOutOfSpaceException == null) throw new ArgumentNullException("getOutOfSpaceException");

            string dbPath = BuildDbPath(radical, idDossier);
            if (!Directory.Exists(dbPath)) throw new DirectoryNotFoundException(dbPath);

            string dbFile = GetDbFile(radical, idDossier);
            if (!File.Exists(dbFile)) throw new FileNotFoundException(dbFile);

            // `FirstOrDefault` returns null when there is no PBF, and `File.Exists(null)` is
            // false, so a missing PBF ends in `FileNotFoundException`.
            string pbfFile = Directory.GetFiles(dbPath, "*.pbf").FirstOrDefault();
            if (!File.Exists(pbfFile)) throw new FileNotFoundException(pbfFile);

            var files = new List<string> { dbFile, pbfFile };
            if (includeLog)
            {
                string logFile = AppContext.Instance.AppLogFile;
                if (File.Exists(logFile)) files.Add(logFile);
            }

            Dossier dossier = GetDossier(dbFile);
            string comment = BddInfo.GetComment(dossier, date);
            string filename = getBddFilename(dossier, date);
            try
            {
                ZipHelper.ZipFiles(filename, comment, true, files);
                return filename;
            }
            catch (IOException exc)
            {
                // Only an exception whose exact type is `IOException` is mapped through the
                // caller's factory; subclasses such as `FileNotFoundException` propagate
                // unchanged.
                if (!(exc.GetType().IsSubclassOf(typeof(IOException))))
                    throw getOutOfSpaceException(exc);
                else
                    throw;
            }
        }

        /// <summary>
        /// Writes the rescue zip inside the dossier folder itself, which is where `KeepDbBackup`
        /// later looks for old zips to prune.
        /// </summary>
        public static string BackupRescueDb(string radical, string idDossier, DateTime date)
        {
            Func<Dossier, DateTime, string> getBddFilename = (dossier, dateTime) =>
            {
                string name = BddInfo.GetRescueFilename(dateTime);
                return Path.Combine(BuildDbPath(dossier.RadicalAppliPC, dossier.ID), name);
            };
            Func<Exception, IOException> getOutOfSpaceException = exc => new OutOfDiskSpaceException(exc);
            return BackupDb(radical, idDossier, date, false, getBddFilename, getOutOfSpaceException);
        }

        /// <summary>
        /// Same as the rescue backup, but the zip goes to the USB key backup folder, includes the
        /// application log, and a space failure is reported as the USB key being full. The key's
        /// folder tree is checked first.
        /// </summary>
        public static string BackupSupportDb(string radical, string idDossier, DateTime date)
        {
            var usb = AppContext.Instance;
            usb.CheckUsbKeyTree();

            Func<Dossier, DateTime, string> getBddFilename = (dossier, dateTime) =>
            {
                string name = BddInfo.GetSupportFilename(dossier, dateTime);
                return Path.Combine(AppContext.Instance.UsbKeyBackupDbPath, name);
            };
            Func<Exception, IOException> getOutOfSpaceException = exc => new OutOfUsbKeySpaceException(exc);
            return BackupDb(radical, idDossier, date, true, getBddFilename, getOutOfSpaceException);
        }

        /// <summary>
        /// Builds the rescue zip that is exported to the USB key. XML files are generated only for
        /// the content that exists: PBI when the database has interventions, PBS when it has appros
        /// of origin `Isa360`. The database is closed before zipping, so the zip is built from
        /// closed files. The temporary XML files are deleted in the outer finally whether or not
        /// zipping succeeds, so only the zip remains in the folder.
        /// </summary>
        public static string BackupRescuePbi(string radical, string idDossier, DateTime date)
        {
            CheckIdDossier(radical, idDossier);

            string dbPath = BuildDbPath(radical, idDossier);
            if (!Directory.Exists(dbPath)) throw new DirectoryNotFoundException(dbPath);

            string dbFile = GetDbFile(radical, idDossier);
            if (!File.Exists(dbFile)) throw new FileNotFoundException(dbFile);

            string pbfFile = Directory.GetFiles(dbPath, "*.pbf").FirstOrDefault();
            if (!File.Exists(pbfFile)) throw new FileNotFoundException(pbfFile);

            string pbiXmlFile = null;
            string pbsXmlFile = null;
            try
            {
                Database db = null;
                Dossier dossier = null;
                try
                {
                    db = OpenDb(dbFile);
                    using (db.Manager.GetOpenedConnection())
                    {
                        if (db.ContainsInterventions()) pbiXmlFile = GeneratePbiXml(db, dbPath);
                        if (db.ContainsAppros(OrigineEnum.Isa360)) pbsXmlFile = GeneratePbsXml(db, dbPath);
                        // The dossier is read while the connection is still open. It is needed
                        // after `Close` for the zip comment.
                        dossier = db.Dossier;
                    }
                }
                catch (IOException exc)
                {
                    if (!(exc.GetType().IsSubclassOf(typeof(IOException))))
                        throw new OutOfDiskSpaceException(exc);
                    else
                        throw;
                }
                finally { if (db != null) db.Close(); }

                try
                {
                    string pbiZipFile = Path.Combine(dbPath, PbiInfo.GetRescueFilename(date));
                    string comment = PbiInfo.GetComment(dossier, date);
                    // The PBF is always in the zip. Each XML is added only if it was generated, so
                    // a dossier with neither content gives a zip holding just the PBF.
                    var files = new List<string> { pbfFile };
                    if (pbiXmlFile != null && File.Exists(pbiXmlFile)) files.Add(pbiXmlFile);
                    if (pbsXmlFile != null && File.Exists(pbsXmlFile)) files.Add(pbsXmlFile);
                    ZipHelper.ZipFiles(pbiZipFile, comment, true, files);
                    return pbiZipFile;
                }
                catch (IOException exc)
                {
                    if (!(exc.GetType().IsSubclassOf(typeof(IOException))))
                        throw new OutOfDiskSpaceException(exc);
                    else
                        throw;
                }
            }
            finally
            {
                if (pbiXmlFile != null && File.Exists(pbiXmlFile)) File.Delete(pbiXmlFile);
                if (pbsXmlFile != null && File.Exists(pbsXmlFile)) File.Delete(pbsXmlFile);
            }
        }

        /// <summary>
        /// Expected path of a new database file: radical "ABC" and ID "42" give
        /// `&lt;base&gt;/ABC_42/42.sdf`. `GetDbFile`, by contrast, returns whatever database file
        /// already exists in the folder.
        /// </summary>
        public static string BuildDbFile(string radical, string idDossier)
        {
            string dbFileName = string.Format("{0}." + Extension, idDossier);
            string dbPath = BuildDbPath(radical, idDossier);
            return Path.Combine(dbPath, dbFileName);
        }

        public static string BuildDbPath(string radical, string idDossier)
        {
            return Path.Combine(AppContext.Instance.AppBasePath,
                string.Format(_dbPathFormat, radical, idDossier));
        }

        /// <summary>
        /// Used after unzipping a rescue file to confirm that the restored database opens, has a
        /// dossier and belongs to the expected radical and ID. Any mismatch throws, and the
        /// database is always closed before returning.
        /// </summary>
        private static void CheckDb(string radical, string idDossier)
        {
            CheckIdDossier(radical, idDossier);
            Database db = null;
            try
            {
                db = OpenDb(radical, idDossier);
                if (!db.Dossier.Equals(radical, idDossier))
                {
                    string message = string.Format("La base de données ne contient pas le dossier '{0}_{1}'.",
                        radical, idDossier);
                    throw new Exception(message);
                }
            }
            finally { if (db != null) db.Close(); }
        }

        /// <summary>
        /// Validates a dossier object: it must be non-null with a radical and an ID, and it must
        /// not be the dossier of the currently open database.
        /// </summary>
        private static void CheckDossier(Dossier dossier)
        {
            if (dossier == null) throw new ArgumentNullException("dossier");
            if (dossier.RadicalAppliPC == null) throw new ArgumentException("Radical dossier nul.");
            if (dossier.ID == null) throw new ArgumentException("ID dossier nul.");
            if (_db != null && dossier.Equals(_db.Dossier))
                throw new InvalidOperationException("La base est ouverte.");
        }

        /// <summary>
        /// Guards every per-dossier file operation. Both keys must be non-null, and the dossier
        /// must not be the one held open in `_db`, because its files are in use. The comparison is
        /// plain string equality on radical and ID.
        /// </summary>
        private static void CheckIdDossier(string radical, string idDossier)
        {
            if (radical == null) throw new ArgumentNullException("radical");
            if (idDossier == null) throw new ArgumentNullException("idDossier");
            if (_db != null && _db.Dossier != null
                && radical == _db.Dossier.RadicalAppliPC && idDossier == _db.Dossier.ID)
                throw new InvalidOperationException("La base est ouverte.");
        }

        /// <summary>
        /// Full shutdown: closes the current database, writes the settings file and drops the
        /// cached dossier list.
        /// </summary>
        public static void Close()
        {
            CloseCurrentDb();
            _ini.Save();
            _dossiers = null;
        }

        public static void CloseCurrentDb()
        {
            if (_db != null)
            {
                _db.Close();
                _db = null;
            }
        }

        /// <summary>
        /// Removes the whole dossier folder, backups included. The cache is reset only when a
        /// folder was actually deleted.
        /// </summary>
        public static void DeleteDb(string radical, string idDossier)
        {
            CheckIdDossier(radical, idDossier);
            string dbPath = BuildDbPath(radical, idDossier);
            if (Directory.Exists(dbPath))
            {
                Directory.Delete(dbPath, true);
                _dossiers = null;
            }
        }

        /// <summary>
        /// Lazy: folders are read only as the caller enumerates. It yields at most one database
        /// file per subfolder (the first match) and skips folders that have none.
        /// </summary>
        private static IEnumerable<string> EnumerateDbFiles()
        {
            if (Directory.Exists(AppContext.Instance.AppBasePath))
            {
                foreach (string dir in Directory.GetDirectories(AppContext.Instance.AppBasePath))
                {
                    string dbFile = Directory.GetFiles(dir, Pattern).FirstOrDefault();
                    if (dbFile != null) yield return dbFile;
                }
            }
        }

        /// <summary>
        /// `GetDossier` returns null for a file it cannot open, so unreadable databases are
        /// silently left out of the list.
        /// </summary>
        private static IEnumerable<Dossier> EnumerateDossiers()
        {
            foreach (string dbFile in EnumerateDbFiles())
            {
                Dossier dossier = GetDossier(dbFile);
                if (dossier != null) yield return dossier;
            }
        }

        /// <summary>
        /// Copies a rescue PBI zip into the USB key interventions folder under its export name,
        /// overwriting any file already there. An exact `IOException` is reported as the USB key
        /// being out of space.
        /// </summary>
        public static void ExportPbi(string pbiRescueFile)
        {
            if (pbiRescueFile == null) throw new ArgumentNullException("pbiRescueFile");
            if (!File.Exists(pbiRescueFile)) throw new FileNotFoundException(pbiRescueFile);

            AppContext.Instance.CheckUsbKeyTree();

            string pbiExportFile = PbiInfo.GetExportFilename(pbiRescueFile);
            pbiExportFile = Path.Combine(AppContext.Instance.UsbKeyIntervPath, pbiExportFile);
            try
            {
                File.Copy(pbiRescueFile, pbiExportFile, true);
            }
            catch (IOException exc)
            {
                if (!(exc.GetType().IsSubclassOf(typeof(IOException))))
                    throw new OutOfUsbKeySpaceException(exc);
                else
                    throw;
            }
        }

        /// <summary>
        /// Writes PBI.xml into the given folder. Disposing the writer inside the try flushes the
        /// file before its path is returned. On any failure the partial file is deleted and the
        /// exception rethrown, so callers never see half-written XML.
        /// </summary>
        private static string GeneratePbiXml(Database db, string outputPath)
        {
            string xmlFile = Path.Combine(outputPath, "PBI.xml");
            try
            {
                using (var xmlWriter = new PbiXmlWriter(xmlFile))
                {
                    xmlWriter.Write(db);
                }
                return xmlFile;
            }
            catch
            {
                if (File.Exists(xmlFile)) File.Delete(xmlFile);
                throw;
            }
        }

        /// <summary>
        /// Same pattern as `GeneratePbiXml`, for PBS.xml.
        /// </summary>
        private static string GeneratePbsXml(Database db, string outputPath)
        {
            string xmlFile = Path.Combine(outputPath, "PBS.xml");
            try
            {
                using (var xmlWriter = new PbsXmlWriter(xmlFile))
                {
                    xmlWriter.Write(db);
                }
                return xmlFile;
            }
            catch
            {
                if (File.Exists(xmlFile)) File.Delete(xmlFile);
                throw;
            }
        }

        /// <summary>
        /// Returns the first database file found in the dossier folder, or null when the folder or
        /// the file is missing. Callers either test for null or pass it on to code that throws.
        /// </summary>
        private static string GetDbFile(string radical, string idDossier)
        {
            string dbPath = BuildDbPath(radical, idDossier);
            return Directory.Exists(dbPath) ? Directory.GetFiles(dbPath, Pattern).FirstOrDefault() : null;
        }

        /// <summary>
        /// Probes a file: any exception, including a null or missing path, is swallowed and gives
        /// null. The database is disposed before returning, so the file is not left open.
        /// </summary>
        private static Dossier GetDossier(string dbFile)
        {
            try
            {
                using (Database db = Factory.CreateDatabase())
                {
                    db.Open(dbFile);
                    return db.Dossier;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the given dossiers that have no local database, comparing them with the cached
        /// list by `Dossier` equality. `Except` also drops duplicates from the input.
        /// </summary>
        public static List<Dossier> GetMissingPbf(List<Dossier> dossiers)
        {
            if (dossiers == null) throw new ArgumentNullException("dossiers");
            return dossiers.Except(Dossiers).ToList();
        }

        /// <summary>
        /// Creates or rebuilds a dossier's database from a PBF source. The folder is created if
        /// needed, the database is opened with `true` as its second argument, and the CSV data is
        /// inserted and then initialized. When the source is a file, it is also copied into the
        /// folder. Only a compatible PBF is accepted, and the open dossier is refused.
        /// </summary>
        public static void ImportPbf(PbfInfo pbfInfo, ProgressNotifier notifier)
        {
            if (pbfInfo == null) throw new ArgumentNullException("pbfInfo");
            if (pbfInfo.Dossier.Compatibilite != PbfCompatibility.Ok)
                throw new PbfCompatibilityException(pbfInfo.Dossier.Compatibilite);

            string radical = pbfInfo.Dossier.RadicalAppliPC;
            string idDossier = pbfInfo.Dossier.ID;
            CheckIdDossier(radical, idDossier);

            // Records whether this call created the folder, so cleanup can remove the folder
            // entirely instead of removing only the files written here.
            bool dbCreated = false;

            string dbPath = BuildDbPath(radical, idDossier);
            string dbFile = BuildDbFile(radical, idDossier);
            string pbfFile = null;
            if (pbfInfo is PbfFileInfo)
                pbfFile = Path.Combine(dbPath, Path.GetFileName(pbfInfo.Path));
            try
            {
                if (!Directory.Exists(dbPath))
                {
                    Directory.CreateDirectory(dbPath);
                    dbCreated = true;
                }

                using (CsvSource csvSource = Factory.CreateCsvSource(pbfInfo, notifier))
                using (Database db = Factory.CreateDatabase())
                {
                    db.Open(dbFile, true);
                    db.Manager.InsertCsvSource(csvSource);
                    Factory.InitializeDatabase(db.Manager);
                }

                if (!string.IsNullOrEmpty(pbfFile)) File.Copy(pbfInfo.Path, pbfFile, true);
                _dossiers = null;
            }
            catch (Exception exc)
            {
                // Cleanup must leave no new database or PBF at their paths. `ReplaceDb` moves its
                // `.bak` copies back to those same paths after a failure, and a leftover file
                // would block that move.
                if (dbCreated)
                {
                    if (Directory.Exists(dbPath)) Directory.Delete(dbPath, true);
                }
                else
                {
                    if (File.Exists(dbFile)) File.Delete(dbFile);
                    if (!string.IsNullOrEmpty(pbfFile) && File.Exists(pbfFile)) File.Delete(pbfFile);
                }

                // The exception mapping runs in order. A USB key that is no longer plugged in wins
                // over everything else. An exact `IOException` becomes out-of-disk-space. Anything
                // else becomes a `Warning` whose message is prefixed with the dossier name, as in
                // "Nom : message", and a `Warning` keeps its caption.
                var usb = AppContext.Instance;
                if (!usb.UsbKeyPlugged && !(exc is UsbKeyUnpluggedException))
                    throw new UsbKeyUnpluggedException(exc);

                if (exc is IOException)
                {
                    if (!(exc.GetType().IsSubclassOf(typeof(IOException))))
                        throw new OutOfDiskSpaceException(exc);
                    else
                        throw;
                }

                string message;
                if (exc is System.Data.SqlServerCe.SqlCeException)
                    message = string.Format("{0} : {1}", pbfInfo.Dossier.Nom, ExceptionHelper.GetMessage(exc));
                else
                    message = string.Format("{0} : {1}", pbfInfo.Dossier.Nom, exc.Message);

                if (exc is Warning) throw new Warning(message, ((Warning)exc).Caption, exc);
                throw new Warning(message, exc);
            }
        }

        /// <summary>
        /// Renames dossier folders whose name does not start with a known radical. The radical and
        /// ID are read from the database inside, and the folder is moved to `radical_id`. A name
        /// without '_' is taken whole as the radical. A folder whose database cannot be opened is
        /// left as it is. An existing folder with the target name is deleted before the move.
        /// </summary>
        public static void Initialize()
        {
            if (Directory.Exists(AppContext.Instance.AppBasePath))
            {
                foreach (string dir in Directory.GetDirectories(AppContext.Instance.AppBasePath))
                {
                    string name = Path.GetFileName(dir);
                    string radical = name.Split('_')[0];
                    if (radical == null || !AppProperties.Exists(radical))
                    {
                        radical = null;
                        string idDossier = null;
                        Database db = null;
                        try
                        {
                            string dbFile = Directory.GetFiles(dir, Pattern).FirstOrDefault();
                            db = OpenDb(dbFile);
                            radical = AppProperties.Get(db).Radical;
                            idDossier = db.Dossier.ID;
                        }
                        catch { }
                        finally { if (db != null) db.Close(); }

                        if (radical != null && idDossier != null)
                        {
                            string newDir = Path.Combine(Path.GetDirectoryName(dir),
                                string.Format(_dbPathFormat, radical, idDossier));
                            if (Directory.Exists(newDir)) Directory.Delete(newDir, true);
                            Directory.Move(dir, newDir);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prunes old rescue zips in a dossier folder, keeping `MaxDbBackup` database zips and
        /// `MaxDbBackup` PBI zips and deleting the rest. It runs only after a successful
        /// `SynchronizeToPc`.
        /// </summary>
        private static void KeepDbBackup(string radical, string idDossier)
        {
            CheckIdDossier(radical, idDossier);
            string path = BuildDbPath(radical, idDossier);
            if (Directory.Exists(path))
            {
                List<BddInfo> bddInfos = BddInfo.GetInfos(path);
                bddInfos = bddInfos.Skip(MaxDbBackup).ToList();
                if (bddInfos.Count != 0) bddInfos.ForEach(i => File.Delete(i.Filename));

                List<PbiInfo> pbiInfos = PbiInfo.GetInfos(path);
                pbiInfos = pbiInfos.Skip(MaxDbBackup).ToList();
                if (pbiInfos.Count != 0) pbiInfos.ForEach(i => File.Delete(i.Filename));
            }
        }

        /// <summary>
        /// Deletes PBF files on the USB key dated strictly before today minus `MaxPbfMonth` months.
        /// A file dated exactly on that limit is kept. Nothing happens when the key folder is
        /// unknown or missing.
        /// </summary>
        public static void KeepPbfFiles()
        {
            var usb = AppContext.Instance;
            string fprodPath = usb.UsbKeyFProdPath;
            if (fprodPath != null && Directory.Exists(fprodPath))
            {
                DateTime minDate = DateTime.Today.AddMonths(-MaxPbfMonth);
                List<PbfInfo> pbfInfos = PbfInfo.GetFileInfos(fprodPath, false);
                pbfInfos = pbfInfos.Where(i => i.Date < minDate).ToList();
                if (pbfInfos.Count != 0) pbfInfos.ForEach(i => File.Delete(i.Path));
            }
        }

        /// <summary>
        /// Runs once the data has been exported. It deletes the interventions and sets `Origine` to
        /// the PC id on appro rows whose `Origine` is the `Isa360` id, so the next
        /// `CanSynchronizeToPc` finds nothing left to send.
        /// </summary>
        private static void OnAfterSynchronizeToPc(string radical, string idDossier)
        {
            Database db = null;
            try
            {
                db = OpenDb(radical, idDossier);
                db.DeleteInterventions();
                db.Manager.SetValue("Origine", "Appro", OrigineEnum.PC.ID,
                    "Origine = @Origine", OrigineEnum.Isa360.ID);
            }
            finally { if (db != null) db.Close(); }
        }

        /// <summary>
        /// Only one current database may be open. `CurrentDbFile` is null when no database exists,
        /// and `OpenDb` then throws `ArgumentNullException`.
        /// </summary>
        public static void OpenCurrentDb()
        {
            if (_db != null) throw new InvalidOperationException("Une base est déjà ouverte.");
            _db = OpenDb(CurrentDbFile);
        }

        public static Database OpenDb(string radical, string idDossier)
        {
            if (radical == null) throw new ArgumentNullException("radical");
            if (idDossier == null) throw new ArgumentNullException("idDossier");
            return OpenDb(GetDbFile(radical, idDossier));
        }

        /// <summary>
        /// Either returns an open database that has a dossier, or throws. On any failure, including
        /// a missing dossier, the partly opened database is closed before rethrowing, so the caller
        /// owns only successful results.
        /// </summary>
        public static Database OpenDb(string dbFile)
        {
            if (dbFile == null) throw new ArgumentNullException("dbFile");
            if (!File.Exists(dbFile)) throw new FileNotFoundException(dbFile);

            Database db = null;
            try
            {
                db = Factory.CreateDatabase();
                db.Open(dbFile);
                if (db.Dossier == null) throw new Exception("Dossier introuvable.");
                return db;
            }
            catch
            {
                if (db != null) db.Close();
                throw;
            }
        }

        /// <summary>
        /// Runs `replaceAction` as a swap with rollback. The existing database and PBF are renamed
        /// to `.bak`, for example 42.sdf to 42.sdf.bak, so the action can write fresh files at the
        /// same paths. On success the `.bak` files are deleted; on failure they are moved back. A
        /// null path skips that file.
        /// </summary>
        private static void ReplaceDb(string dbFile, string pbfFile, Action replaceAction)
        {
            string dbBackupFile = dbFile != null ? (dbFile + ".bak") : null;
            string pbfBackupFile = pbfFile != null ? (pbfFile + ".bak") : null;
            try
            {
                if (dbFile != null && File.Exists(dbFile)) File.Move(dbFile, dbBackupFile);
                if (pbfFile != null && File.Exists(pbfFile)) File.Move(pbfFile, pbfBackupFile);

                replaceAction();

                if (dbBackupFile != null && File.Exists(dbBackupFile)) File.Delete(dbBackupFile);
                if (pbfBackupFile != null && File.Exists(pbfBackupFile)) File.Delete(pbfBackupFile);
            }
            catch
            {
                if (dbBackupFile != null && File.Exists(dbBackupFile)) File.Move(dbBackupFile, dbFile);
                if (pbfBackupFile != null && File.Exists(pbfBackupFile)) File.Move(pbfBackupFile, pbfFile);
                throw;
            }
        }

        /// <summary>
        /// Replaces a dossier's database and PBF with the contents of a rescue zip. The folder must
        /// already exist; otherwise `GetFiles` throws before anything is touched.
        /// </summary>
        public static void RestoreDb(string radical, string idDossier, string bddRescueFile)
        {
            CheckIdDossier(radical, idDossier);
            if (bddRescueFile == null) throw new ArgumentNullException("bddRescueFile");
            if (!File.Exists(bddRescueFile)) throw new FileNotFoundException(bddRescueFile);

            string dbPath = BuildDbPath(radical, idDossier);
            string dbFile = GetDbFile(radical, idDossier);
            string pbfFile = Directory.GetFiles(dbPath, "*.pbf").FirstOrDefault();
            try
            {
                ReplaceDb(dbFile, pbfFile, () =>
                {
                    try
                    {
                        // The unzipped database must pass `CheckDb`. On failure the new database
                        // and every PBF are removed so that `ReplaceDb` can move the `.bak`
                        // originals back.
                        ZipHelper.UnZipFiles(bddRescueFile, dbPath);
                        CheckDb(radical, idDossier);
                    }
                    catch
                    {
                        if (dbFile != null && File.Exists(dbFile)) File.Delete(dbFile);
                        foreach (string file in Directory.GetFiles(dbPath, "*.pbf")) File.Delete(file);
                        throw;
                    }
                });
                _dossiers = null;
            }
            catch (IOException exc)
            {
                if (!(exc.GetType().IsSubclassOf(typeof(IOException))))
                    throw new OutOfDiskSpaceException(exc);
                else
                    throw;
            }
            finally
            {
                // Runs whether the restore succeeds or fails, leaving no `.log` files in the
                // dossier folder.
                string[] logFiles = Directory.GetFiles(dbPath, "*.log");
                foreach (string logFile in logFiles) File.Delete(logFile);
            }
        }

        /// <summary>
        /// Replaces a dossier's data with a newer PBF from the PC. A PBF whose date is not later
        /// than the one already stored is rejected with a warning. The old files are kept as `.bak`
        /// by `ReplaceDb` until `ImportPbf` succeeds.
        /// </summary>
        public static void SynchronizeFromPc(PbfInfo newPbfInfo, ProgressNotifier notifier)
        {
            if (newPbfInfo == null) throw new ArgumentNullException("newPbfInfo");
            if (newPbfInfo.Dossier.Compatibilite != PbfCompatibility.Ok)
                throw new PbfCompatibilityException(newPbfInfo.Dossier.Compatibilite);

            string radical = newPbfInfo.Dossier.RadicalAppliPC;
            string idDossier = newPbfInfo.Dossier.ID;
            CheckIdDossier(radical, idDossier);

            AppContext.Instance.CheckUsbKeyTree();

            PbfInfo pbfInfo;
            PbfInfo.TryGetFileInfo(BuildDbPath(radical, idDossier), radical, idDossier, out pbfInfo);
            if (pbfInfo != null && newPbfInfo.Date <= pbfInfo.Date)
                Warning.Throw("General.sPbfTooOldMessage", "SynchroDialog.sFProdDownload");

            string dbFile = GetDbFile(radical, idDossier);
            string pbfFile = pbfInfo != null ? pbfInfo.Path : null;
            ReplaceDb(dbFile, pbfFile, () => ImportPbf(newPbfInfo, notifier));
        }

        /// <summary>
        /// Sends a dossier's data to the PC through the USB key in order: rescue database zip,
        /// rescue PBI zip, copy to the key, then clearing of the exported data. The key is checked
        /// after each step so an unplugged key stops the sequence early.
        /// </summary>
        public static void SynchronizeToPc(string radical, string idDossier, ProgressNotifier notifier)
        {
            CheckIdDossier(radical, idDossier);

            var usb = AppContext.Instance;
            usb.CheckUsbKeyTree();

            // Sets the notifier count to five; the four `NotifyProgressing` calls below and the
            // final `NotifyCompleted` report against it.
            if (notifier != null) notifier.Count = 5;

            string dbZipFile = null;
            string pbiZipFile = null;
            bool keepZips = false;
            try
            {
                var now = DateTime.Now;
                dbZipFile = BackupRescueDb(radical, idDossier, now);
                usb.CheckUsbKey();
                if (notifier != null) notifier.NotifyProgressing();
                pbiZipFile = BackupRescuePbi(radical, idDossier, now);
                usb.CheckUsbKey();
                if (notifier != null) notifier.NotifyProgressing();
                ExportPbi(pbiZipFile);
                usb.CheckUsbKey();
                if (notifier != null) notifier.NotifyProgressing();
                // Once the export is on the key, the zips are kept even if clearing the data fails
                // afterwards, because they hold the only copy of what was sent.
                keepZips = true;
                OnAfterSynchronizeToPc(radical, idDossier);
                usb.CheckUsbKey();
                if (notifier != null) notifier.NotifyProgressing();
            }
            catch (Exception exc)
            {
                if (!keepZips && dbZipFile != null && File.Exists(dbZipFile)) File.Delete(dbZipFile);
                if (!keepZips && pbiZipFile != null && File.Exists(pbiZipFile)) File.Delete(pbiZipFile);

                // If the key was pulled out, any failure is reported as
                // `UsbKeyUnpluggedException`.
                if (!usb.UsbKeyPlugged && !(exc is UsbKeyUnpluggedException))
                    throw new UsbKeyUnpluggedException(exc);

                throw;
            }

            // Pruning happens only after every step has succeeded, so a failed run never removes
            // older backups.
            KeepDbBackup(radical, idDossier);
            if (notifier != null) notifier.NotifyCompleted();
        }

        public static Database CurrentDb
        {
            get { return _db; }
        }

        /// <summary>
        /// Prefers the path saved in the settings file when that file still exists, and otherwise
        /// falls back to the first database found on disk. It is null when there is none.
        /// </summary>
        private static string CurrentDbFile
        {
            get
            {
                string dbFile = _ini.CurrentDbFile;
                if (!string.IsNullOrEmpty(dbFile) && File.Exists(dbFile)) return dbFile;
                return EnumerateDbFiles().FirstOrDefault();
            }
            set { _ini.CurrentDbFile = value; }
        }

        /// <summary>
        /// Opens the current database file only to read its dossier, and gives null when there is
        /// no file or it cannot be read. Setting a dossier without a local database stores null,
        /// because `GetDbFile` returns null.
        /// </summary>
        public static Dossier CurrentDossier
        {
            get
            {
                string dbFile = CurrentDbFile;
                return GetDossier(dbFile);
            }
            set
            {
                if (value == null) CurrentDbFile = null;
                else CurrentDbFile = GetDbFile(value.RadicalAppliPC, value.ID);
            }
        }

        private static Database _db;

        private static List<Dossier> _dossiers;
        /// <summary>
        /// Built on first access by opening every database on disk, then reused until an import,
        /// restore, delete or `Close` resets it. Callers share the same list instance.
        /// </summary>
        public static List<Dossier> Dossiers
        {
            get
            {
                if (_dossiers == null) _dossiers = EnumerateDossiers().ToList();
                return _dossiers;
            }
        }

        /// <summary>
        /// True when the database has interventions or appros of origin `Isa360`, the same
        /// conditions under which `BackupRescuePbi` generates XML.
        /// </summary>
        public static bool CanSynchronizeToPc(string radical, string idDossier)
        {
            CheckIdDossier(radical, idDossier);
            Database db = null;
            try
            {
                db = OpenDb(radical, idDossier);
                using (db.Manager.GetOpenedConnection())
                {
                    return db.ContainsInterventions() || db.ContainsAppros(OrigineEnum.Isa360);
                }
            }
            finally { if (db != null) db.Close(); }
        }

        /// <summary>
        /// Reads the cached dossier list, so the first call opens every database. Folders whose
        /// database cannot be read are not counted.
        /// </summary>
        public static bool IsDbExists
        {
            get { return Dossiers.Count != 0; }
        }
    }
}
