/*
 * Runs SQL Server Compact commands for a file-based database through the DbManager base and
 * bulk-inserts rows read from an IDataReader. The constructors turn a file path into a connection
 * string. Each execute override that receives a table name runs its command through
 * ExecuteCommand, which puts that name into certain SqlCe error parameters or into the message of
 * other exceptions. TryInsert checks the type's mappings, keeps only the columns shared with a CSV
 * mapping when the reader is a CsvDataReader, and then calls TryResultSetInsert. That method
 * writes rows through an updatable result set and handles a failed row according to OnErrorAction.
 */
namespace Mivimex.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlServerCe;
    using System.IO;
    using System.Linq;
    using Mivimex.Data.Mapping;

    /// <summary>
    /// Représente un gestionnaire de base de données SqlServerCe.
    /// </summary>
    public class SqlCeManager : DbManager
    {
        #region Constructors

        /// <summary>
        /// Initialise une nouvelle instance de la classe SqlCeManager à partir de la source spécifiée.
        /// </summary>
        /// <param name="path">Le chemin du fichier de base de données SqlServerCe.</param>
        public SqlCeManager(String path)
            : this((SqlCeFactory)DbFactory.GetSqlCeFactory(), path)
        {
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe SqlCeManager à partir de la fabrique spécifiée et de la source spécifiée.
        /// </summary>
        /// <param name="factory">Une instance de la fabrique SqlCeFactory.</param>
        /// <param name="path">Le chemin du fichier de base de données SqlServerCe.</param>
        public SqlCeManager(SqlCeFactory factory, String path)
            : base(factory, BuildConnectionString(path))
        {
        }

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// The path is trimmed before it is checked. A null path throws ArgumentNullException, a
        /// blank one throws ArgumentException, and a path to a file that does not exist throws
        /// FileNotFoundException. The constructor never creates a database file.
        /// </summary>
        private static String BuildConnectionString(String path)
        {
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            path = path.Trim();
            if (path.Length == 0)
            {
                throw new ArgumentException();
            }

            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }

            // Single quotes are doubled so a quote in the path cannot end the quoted value: the
            // path O'Brien.sdf becomes Data source='O''Brien.sdf'.
            return String.Format("Data source='{0}'", path.Replace("'", "''"));
        }

        /// <summary>
        /// Runs func and tags any failure with tableName. A SqlCeException is changed in place and
        /// rethrown, and the later catch does not catch it again. Any other exception is wrapped in
        /// a new Exception.
        /// </summary>
        private TResult ExecuteCommand<TResult>(String tableName, Func<TResult> func)
        {
            try
            {
                return func();
            }
            catch (SqlCeException sqlCeException)
            {
                // For native error 25026 the second error parameter is overwritten with the table
                // name, and for 25503 and 25920 the first one is. Other codes pass through
                // unchanged.
                switch (sqlCeException.NativeError)
                {
                    case 25026: // "Erreur spéciale de SQL Server Compact. L'index '%1!' est introuvable dans la table '%2!'. Vérifiez que le nom de l'index est correct."
                        sqlCeException.Errors[0].ErrorParameters[1] = tableName;
                        break;
                    case 25503: // "Erreur spéciale de SQL Server Compact. Lors d'un INSERT standard sur la table '%1!', une valeur NULL a été spécifiée pour la colonne de clé primaire, qui est identitaire. Veuillez la laisser résoudre normalement."
                    case 25920: // "Erreur spéciale de SQL Server Compact. Les colonnes '%1!' contiennent une ou plusieurs valeurs dupliquées dans une colonne unique, une relation composite de clé primaire ou un index composite avec IGNORE_DUP_KEY désactivé. Supprimez les valeurs dupliquées avant de recréer la colonne unique, la relation composite de clé primaire ou l'index composite."
                        sqlCeException.Errors[0].ErrorParameters[0] = tableName;
                        break;
                }
                // The bare throw rethrows the same SqlCeException object, so its original stack
                // trace is kept.
                throw;
            }
            catch (Exception exception)
            {
                // For example, table Clients and message "Bad value" give "Clients : Bad value",
                // with the original exception kept as the inner exception.
                String message = String.Format("{0} : {1}", tableName, exception.Message);
                throw new Exception(message, exception);
            }
        }

        #endregion

        #region Protected

        /// <summary>
        /// The getter always returns 0. The setter accepts only 0, and storing it does nothing; any
        /// other value throws ArgumentException.
        /// </summary>
        public override int CommandTimeout
        {
            get
            {
                return 0;
            }
            set
            {
                if (value != 0)
                {
                    throw new ArgumentException("SqlCeManager.CommandTimeout ne prend pas en charge les valeurs différentes de zéro.");
                }
            }
        }

        /// <summary>
        /// The opened connection stays held until the command finishes. With a null tableName,
        /// exceptions reach the caller unchanged.
        /// </summary>
        protected override Int32 ExecuteNonQueryCore(DbCommand command, String tableName)
        {
            using (OpenedConnection connection = GetOpenedConnection())
            {
                if (tableName == null)
                {
                    return command.ExecuteNonQuery();
                }

                return ExecuteCommand(tableName, () => command.ExecuteNonQuery());
            }
        }

        /// <summary>
        /// The reader is returned to the caller without being disposed here, so the caller owns it
        /// and must close it.
        /// </summary>
        protected override DbDataReader ExecuteReaderCore(DbCommand command, String tableName, CommandBehavior behavior)
        {
            if (tableName == null)
            {
                return command.ExecuteReader(behavior);
            }

            return ExecuteCommand(tableName, () => command.ExecuteReader(behavior));
        }

        protected override Object ExecuteScalarCore(DbCommand command, String tableName)
        {
            using (OpenedConnection connection = GetOpenedConnection())
            {
                if (tableName == null)
                {
                    return command.ExecuteScalar();
                }

                return ExecuteCommand(tableName, () => command.ExecuteScalar());
            }
        }

        /// <summary>
        /// The reader must be open, and the type must have a DB table mapping with a table name and
        /// at least one column. The result is whatever TryResultSetInsert returns: null when no row
        /// failed, otherwise the exceptions it collected.
        /// </summary>
        public override List<Exception> TryInsert(OnErrorAction action, Type type, IDataReader dataReader)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (dataReader == null)
            {
                throw new ArgumentNullException("dataReader");
            }

            if (dataReader.IsClosed)
            {
                throw new ArgumentException("Lecteur de données fermé.", "dataReader");
            }

            #region Sql

            DbTableMapping sqlTable = DbTableMapping.GetMapping(type);
            if (sqlTable == null || (sqlTable.TableName == null))
            {
                throw new ArgumentException("Mapping de la table SqlCe manquant.", type.Name);
            }

            if (sqlTable.ColumnMappings.Count == 0)
            {
                throw new ArgumentException("Mapping des colonnes SqlCe manquant.", type.Name);
            }

            #endregion

            IList<DbColumnMapping> sqlColumns = sqlTable.ColumnMappings;

            #region Csv

            // For CSV input, only DB columns whose PropertyName also appears in the CSV mapping
            // are written, in DB mapping order. For example, DB columns Id, Name and Price with
            // CSV columns Name and Price write only Name and Price. If no property is shared,
            // ArgumentException is thrown.
            if (dataReader is CsvDataReader)
            {
                CsvTableMapping csvTable = CsvTableMapping.GetMapping(type);
                if (csvTable == null || (csvTable.TableName == null))
                {
                    throw new ArgumentException("Mapping de la table Csv manquant.", type.Name);
                }

                if (csvTable.ColumnMappings.Count == 0)
                {
                    throw new ArgumentException("Mapping des colonnes Csv manquant.", type.Name);
                }

                var columns =
                    sqlTable.ColumnMappings.Join(
                        csvTable.ColumnMappings,
                        sqlCol => sqlCol.PropertyName,
                        csvCol => csvCol.PropertyName,
                        (sqlCol, csvCol) => sqlCol
                    ).ToList();

                if (columns.Count == 0)
                {
                    throw new ArgumentException("Mapping SqlCe et Csv incompatible.", type.Name);
                }

                sqlColumns = columns;
            }

            #endregion

            #region Resultset

            // The whole insert runs inside ExecuteCommand. An exception that escapes the row loop,
            // for example under OnErrorAction.Throw, therefore gets the same table-name treatment.
            return ExecuteCommand(
                sqlTable.TableName,
                () => TryResultSetInsert(action, type, dataReader, sqlTable.TableName, sqlColumns)
            );

            #endregion
        }

        private List<Exception> TryResultSetInsert(
            OnErrorAction action,
            Type type,
            IDataReader dataReader,
            String dbTableName,
            IList<DbColumnMapping> dbColumnMappings)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (dataReader == null)
            {
                throw new ArgumentNullException("dataReader");
            }

            if (dataReader.IsClosed)
            {
                throw new ArgumentException("Lecteur de données fermé.", "dataReader");
            }

            if (dbTableName == null)
            {
                throw new ArgumentNullException("dbTableName");
            }

            // The list is created only at the first failure, so a run in which every row succeeds
            // returns null rather than an empty list.
            List<Exception> exceptions = null;

            using (SqlCeCommand command = (SqlCeCommand)CreateCommand(dbTableName))
            {
                // With TableDirect, the command text is just the table name, and ExecuteResultSet
                // opens that table directly as an updatable result set.
                command.CommandType = CommandType.TableDirect;

                using (OpenedConnection connection = GetOpenedConnection())
                using (SqlCeResultSet resultSet = command.ExecuteResultSet(ResultSetOptions.Updatable))
                {
                    // The ordinals dictionary maps column names to result set positions. If a
                    // mapped ColumnName is missing from it, the indexer throws
                    // KeyNotFoundException inside the row's try block, and that failure is handled
                    // like any other row error.
                    Dictionary<String, Int32> ordinals = DataHelper.GetOrdinals(resultSet);

                    // One record is reused for every row. Each row overwrites all mapped columns
                    // before the Insert, so values from an earlier or partly failed row are not
                    // carried into the next one.
                    SqlCeUpdatableRecord record = resultSet.CreateRecord();

                    ValueProvider provider = ValueProvider.Create(type, dataReader);

                    // Error handling per row, for five rows where row 3 fails: Throw rethrows and
                    // stops the insert. Continue records the error and inserts 4 rows. Break
                    // records the error, inserts rows 1 and 2, and stops reading.
                    while (dataReader.Read())
                    {
                        try
                        {
                            foreach (DbColumnMapping mapping in dbColumnMappings)
                            {
                                Object value = provider.GetValue(mapping.PropertyName);
                                value = DataHelper.ConvertToDbType(value, mapping);

                                Int32 ordinal = ordinals[mapping.ColumnName];
                                // SetValue goes through ExecuteCommand so a conversion failure
                                // from SqlCe carries the table name. A null value is stored as
                                // DBNull.Value.
                                ExecuteCommand<Object>(dbTableName, () => { record.SetValue(ordinal, value ?? DBNull.Value); return null; });
                            }

                            resultSet.Insert(record);
                        }
                        catch (Exception exception)
                        {
                            if (action == OnErrorAction.Throw)
                                throw;

                            if (exceptions == null)
                            {
                                exceptions = new List<Exception>();
                            }

                            exceptions.Add(exception);

                            if (action == OnErrorAction.Break)
                                break;
                        }
                    }
                }
            }

            return exceptions;
        }

        #endregion

        #endregion
    }
}
