/*
 * Stores named settings as rows of the DataInfo table, each value kept as invariant-culture text
 * together with the short name of its .NET type so it can be rebuilt on read. Get loads one row by
 * its Name key. Set replaces a row by deleting then inserting it, and opens its own transaction
 * only when the manager has none. The constants are the row names that record the schema version
 * and the migration steps already done.
 */
using System;
using System.Globalization;
using Mivimex.Data;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    /// <summary>
    /// Représente les informations techniques de la base de données
    /// </summary>
    [DbTable]
    public class DataInfo
    {
        /// <summary>
        /// Row name whose value holds the current schema version as text.
        /// </summary>
        public const string SchemaVersion = "SPWSchemaVersion";
        public const string V1ToV2 = "SPWV1ToV2";
        public const string V2ToV3 = "SPWV2ToV3";
        public const string V3ToV4 = "SPWV3ToV4";

        public static DataInfo Get(DbManager manager, string name)
        {            
            if (manager == null) throw new ArgumentNullException("manager");
            if (name == null) throw new ArgumentNullException("name");

            string sql = SqlTextHelper.SelectWhere<DataInfo>("(Name = @Name)");
            DataInfo dataInfo = manager.GetObject<DataInfo>(sql, new object[] { name});
            return dataInfo;
        }

        public static void Set(DbManager manager, DataInfo info)
        {            
            if (manager == null) throw new ArgumentNullException("manager");
            if (info == null) throw new ArgumentNullException("info");
            if (info.Name == null) throw new ArgumentNullException("info.Name");

            using (OpenedConnection connection = manager.GetOpenedConnection())
            {                
                // An outer transaction is left to the caller: this method neither commits nor
                // rolls it back, so the delete and insert join the caller's unit of work.
                bool transactionStarted = manager.Transaction != null;

                if (!transactionStarted) manager.BeginTransaction();

                try
                {
                    // Deleting and then inserting acts as an upsert keyed on Name, whether or not
                    // the row already exists.
                    manager.Delete(new[] { info });
                    manager.Insert(new[] { info });

                    if (!transactionStarted) manager.CommitTransaction();
                }
                catch
                {
                    if (!transactionStarted) manager.RollbackTransaction();
                    throw;
                }
            }
        }

        private static CultureInfo _culture = CultureInfo.InvariantCulture;

        public DataInfo()
        {            
        }

        public DataInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        [DbColumn(PrimaryKey = true)]
        public string Name { get; set; }

        [DbColumn]
        public string TypeName { get; set; }

        [DbColumn]
        public string ValueText { get; set; }

        public object Value
        {
            get
            {
                string valueText = ValueText;
                if (valueText == null) return null;

                string typeName = TypeName;
                if (typeName == null) return valueText;

                // TypeName holds Type.Name without its namespace, so the plain lookup usually
                // fails and the retry with a System prefix resolves framework types; for example
                // true is stored as "True" with "Boolean" and is read back through System.Boolean.
                Type type = Type.GetType(typeName, false) ?? Type.GetType("System." + typeName, false);
                // A type name that can't be resolved returns the raw text rather than null.
                if (type == null) return valueText;

                try
                {
                    return Convert.ChangeType(valueText, type, _culture);
                }
                catch
                {
                    // Text that can't be converted to the resolved type yields null.
                    return null;
                }
            }

            set
            {
                // The invariant culture keeps a value such as 1.5 as "1.5" on any machine,
                // matching the culture used when reading it back.
                ValueText = (value == null ? null : string.Format(_culture, "{0}", value));
                TypeName = (value == null ? null : value.GetType().Name);
            }            
        }
        
        public override string ToString()
        {
            return string.Format(@"{0} = ""{1}""", Name, ValueText);
        }
    }
}
