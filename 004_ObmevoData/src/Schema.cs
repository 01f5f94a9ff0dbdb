/*
 * Defines the database schema: creation runs the embedded Create.sqlce script, and upgrades move a
 * database one version at a time with embedded SQL CE scripts. The current version is read from
 * the SchemaVersion row of DataInfo, and a probe of the older Version table detects
 * first-generation databases. Each script run that names a target version records that version in
 * DataInfo afterwards. Some steps also set migration flags or fix data in code.
 */
using System;
using System.IO;
using System.Reflection;
using Mivimex.Data;
using Mivimex.IO;

namespace Obmevo.Data
{
    /// <summary>
    /// Schéma de base de données pour OBMEVO
    /// </summary>
    public class Schema : DbSchema
    {
        private const string _scriptRoot = @"Obmevo.Scripts";
        private AssemblyStreamProvider _assemblyScriptProvider;

        public Schema()
        {
            // Scripts are found by name, e.g. "Create.sqlce", under the Obmevo.Scripts root of the
            // executing assembly.
            _assemblyScriptProvider = new AssemblyStreamProvider(_scriptRoot, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Version de schéma requise
        /// </summary>
        public override DbSchemaVersion RequiredVersion
        {
            get { return SchemaVersion.Current; }
        }

        /// <summary>
        /// Méthode à implémenter pour créer le schéma
        /// </summary>
        protected override void BuildSchemaCore(DbManager manager)
        {
            // A new database is stamped directly with the current required version.
            ExecuteScript(manager, "Create.sqlce", (SchemaVersion)RequiredVersion);
        }
               
        /// <summary>
        /// Méthode à implémenter pour renvoyer la version de schéma courante
        /// </summary>
        public override DbSchemaVersion GetCurrentVersion(DbManager manager)
        {
            try
            {
                // A database without a DataInfo table throws here, which sends control to the
                // older probe below.
                DataInfo dataInfo = DataInfo.Get(manager, DataInfo.SchemaVersion);
                // A row that exists but has no value falls through to return null without the
                // probe.
                if (dataInfo != null && dataInfo.Value != null)
                {
                    //Base de données à partir de v20120315_FIX
                    return new SchemaVersion((string)dataInfo.Value);
                }
            }
            catch
            {
                try
                {
                    // Reading VersionBD from the Version table succeeds only on the oldest layout,
                    // which maps to the first known version.
                    manager.GetValue("Version", "VersionBD");

                    //Base de données v1
                    return SchemaVersion.v20110101_0;
                }
                catch
                {
                    //Base de données v2 introuvable
                }
            }

            // Null means that no known version was found.
            return null;
        }

        /// <summary>
        /// Méthode à implémenter pour mettre à jour le schéma
        /// </summary>
        protected override void UpdateSchemaCore(DbManager manager, DbSchemaVersion currentVersion)
        {
            // Each branch performs one upgrade step and returns, so a database several versions
            // behind needs one call per step; a version that matches no branch changes nothing.
            if (currentVersion.Equals(SchemaVersion.v20110101_0))
            {
                ExecuteScript(manager, "Update20110101_0.sqlce", SchemaVersion.v20110301_0);
                return;
            }

            if (currentVersion.Equals(SchemaVersion.v20110301_0))
            {
                ExecuteScript(manager, "Update20110301_0.sqlce", SchemaVersion.v20110309_0);
                return;
            }

            if (currentVersion.Equals(SchemaVersion.v20110309_0))
            {
                ExecuteScript(manager, "Update20110309_0.sqlce", SchemaVersion.v20111124_0);
                // Marks that the database went through the first-to-second generation migration.
                DataInfo.Set(manager, new DataInfo(DataInfo.V1ToV2, true));
                return;
            }

            if (currentVersion.Equals(SchemaVersion.v20111124_0))
            {
                ExecuteScript(manager, "Update20111124_0.sqlce", SchemaVersion.v20120203_0);
                return;
            }

            if (currentVersion.Equals(SchemaVersion.v20120203_0))
            {
                ExecuteScript(manager, "Update20120203_0.sqlce", SchemaVersion.v20120213_0);
                return;
            }

            if (currentVersion.Equals(SchemaVersion.v20120213_0))
            {
                ExecuteScript(manager, "Update20120213_0.sqlce", SchemaVersion.v20120315_FIX);
                return;
            }

            if (currentVersion.Equals(SchemaVersion.v20120315_BUG))
            {
                // When Preference lacks AfficheApproMasque, the three scripts from v20111124_0
                // onward are run again in order, each stamping its version, ending at
                // v20120315_FIX.
                if (IsV1ToV2Fix(manager)) //Évite de tout importer depuis le pré-tour
                {
                    DataInfo.Set(manager, new DataInfo(DataInfo.V1ToV2, true));                    
                    ExecuteScript(manager, "Update20111124_0.sqlce", SchemaVersion.v20120203_0);             
                    ExecuteScript(manager, "Update20120203_0.sqlce", SchemaVersion.v20120213_0);
                    ExecuteScript(manager, "Update20120213_0.sqlce", SchemaVersion.v20120315_FIX);
                }
                else
                {
                    // Otherwise the schema already matches, so only the recorded version is
                    // rewritten.
                    DataInfo.Set(manager, new DataInfo(DataInfo.SchemaVersion, SchemaVersion.v20120315_FIX.ToString()));
                }

                return;
            }

            if (currentVersion.Equals(SchemaVersion.v20120315_FIX))
            {
                ExecuteScript(manager, "Update20120315_0.sqlce", SchemaVersion.v20120905_0);
                DataInfo.Set(manager, new DataInfo(DataInfo.V2ToV3, true));
                return;
            }
                  
            if (currentVersion.Equals(SchemaVersion.v20120905_0))
            {
                // This script stamps no version, so the database still reads as v20120905_0 until
                // the second script below completes.
                ExecuteScript(manager, "Update20120905_0.sqlce");
                Dossier dossier = manager.GetObject<Dossier>();
                string appRadical = dossier.RadicalAppliPC;
                string dossierId = dossier.ID;
                PbfInfo pbfInfo;
                // When a PBF file is found for the dossier, its date is copied onto the dossier.
                if (PbfInfo.TryGetFileInfo(DataCenter.BuildDbPath(appRadical, dossierId), appRadical, dossierId, out pbfInfo))
                {
                    dossier.PbfDate = pbfInfo.Date;
                }

                // 1 January 1753 is the lowest value the SQL Server datetime type accepts; earlier
                // dates, including DateTime.MinValue, are raised to it.
                DateTime minDate = new DateTime(1753, 1, 1);
                if (dossier.PbfDate < minDate)
                {
                    dossier.PbfDate = minDate;
                }

                manager.Update<Dossier>(new[] { dossier }); //Pour forcer le format de date correct
                ExecuteScript(manager, "Update20120905_1.sqlce", SchemaVersion.v20130301_0);
                return;
            }

            if (currentVersion.Equals(SchemaVersion.v20130301_0))
            {
                ExecuteScript(manager, "Update20130301_0.sqlce", SchemaVersion.v20160809_0);
                DataInfo.Set(manager, new DataInfo(DataInfo.V3ToV4, true));
                // After this last step the database is initialised through Factory.
                Factory.InitializeDatabase(manager);
                return;
            }
        }

        /// <summary>
        /// Exécute un script sql
        /// </summary>
        protected void ExecuteScript(DbManager manager, string scriptName)
        {
            using (Stream stream = GetSqlCeScriptStream(scriptName))
            {
                ExecuteScript(manager, stream, null);
            }            
        }

        /// <summary>
        /// Exécute un script sql
        /// </summary>
        protected void ExecuteScript(DbManager manager, string scriptName, SchemaVersion requiredVersion)
        {
            using (Stream stream = GetSqlCeScriptStream(scriptName))
            {
                ExecuteScript(manager, stream, requiredVersion);
            }
        }

        /// <summary>
        /// Exécute un script sql
        /// </summary>
        private void ExecuteScript(DbManager manager, Stream stream, SchemaVersion requiredVersion)
        {
            manager.ExecuteScript(stream);

            // The name-only overload passes null here and leaves the recorded version unchanged.
            if (requiredVersion != null)
            {
                DataInfo.Set(manager, new DataInfo(DataInfo.SchemaVersion, requiredVersion.ToString()));
            }
        }

        /// <summary>
        /// Obtient le flux du script sql spécifié
        /// </summary>
        protected virtual Stream GetSqlCeScriptStream(string name)
        {
            // Virtual so that a subclass can supply scripts from another source.
            return _assemblyScriptProvider.GetStream(name);
        }
                
        private bool IsV1ToV2Fix(DbManager manager)
        {
            // Throws if the Preference table is absent, and this method doesn't catch that
            // exception.
            manager.ExecuteScalar("SELECT COUNT(*) FROM Preference");

            try
            {
                // A failing read of the AfficheApproMasque column returns true, which means the
                // scripts must be run again.
                manager.GetValue("TOP(1) AfficheApproMasque", "Preference");
                return false;
            }
            catch
            {
                return true;
            }
        }
    }
}
