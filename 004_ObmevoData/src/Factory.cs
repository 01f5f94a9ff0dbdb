/*
 * Global creation hooks. Each Create or Initialize method calls its public static delegate when
 * one is set and otherwise falls back to the default type, so replacing a delegate changes what
 * every later caller receives.
 */
using System;
using Mivimex.Data;

namespace Obmevo.Data {

    public static class Factory {
        
        /// <summary>
        /// Assign these before the first Create call; calls made earlier get the defaults.
        /// </summary>
        public static Func<PbfInfo, ProgressNotifier, CsvSource> CsvSourceBuilder;
        public static Func<Database> DatabaseBuilder;
        public static Action<DbManager> InitializeDbGetter;
        public static Func<string, PbfCompatibility> PbfCompatibilityGetter;
        
        static Factory() {
        }

        #region public static method(s)

        public static CsvSource CreateCsvSource(PbfInfo pbfInfo, ProgressNotifier notifier) {
            if (CsvSourceBuilder != null) {
                return CsvSourceBuilder(pbfInfo, notifier);
            }
            return new CsvSource_CLP(pbfInfo, notifier);
        }

        public static Database CreateDatabase() {
            if (DatabaseBuilder != null) {
                return DatabaseBuilder();
            }
            return new Database();
        }

        public static void InitializeDatabase(DbManager manager) {
            if (InitializeDbGetter != null) {
                InitializeDbGetter(manager);
                // This return keeps Database.Initialize from also running when a hook is set.
                return;
            }
            Database.Initialize(manager);
        }
        
        #endregion

    }
}
