using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mivimex.Csv;

namespace Mivimex.Data
{
    /// <summary>
    /// Représente un manager de base de données.
    ///
    /// Grâce à cette classe, il est possible d'exécuter des commandes, ainsi que d'effectuer des opérations plus complexes,
    /// en utilisant un réseau de conventions (classes et propriétés onjets représentant des tables et des colonnes de base de données).
    /// </summary>
    public class DbManager : IDisposable
    {
        private bool    _disposed;
        private DbFactory _factory;
        private DbConnection _connection;

        private DbTransaction _transaction;
        private int     _commandTimeout     = 30;

        /// <summary>
        /// Construit une nouvelle instance de type DbManager pour un type de DbConnection donné.
        /// </summary>
        /// <param name="factory">La factory à utiliser pour créer la connection.</param>
        /// <param name="connectionString">La chaine de connexion à utiliser pour se connecter.</param>
        protected DbManager(DbFactory factory, string connectionString)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            _factory        = factory;
            // The connection is created here but not opened.
            _connection     = _factory.CreateConnection(connectionString);

            _transaction    = null;
        }
        /// <summary>
        /// Destructeur.
        /// </summary>
        ~DbManager()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Débute une transaction.
        /// 
        /// Les requêtes suivantes seront alors exécutées dans le contexte de cette transaction, jusqu'à ce qu'un appel d'une des méthodes suivantes :
        /// - CommitTransaction
        /// - RollbackTransaction
        /// </summary>
        public void BeginTransaction()
        {
            CheckInstance();

            // Only one transaction may be active. A second call throws instead of nesting.
            if (_transaction != null)
            {
                throw new InvalidOperationException("Une transaction est déjà créée.");
            }

            // The connection is used as it is, so it must already be open, because
            // DbConnection.BeginTransaction fails on a closed connection.
            _transaction    = _connection.BeginTransaction();
        }

        /// <summary>
        /// Teste la validité de l'instance.
        /// </summary>
        protected void CheckInstance()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("DbManager");
            }
        }
        /// <summary>
        /// Ferme la connexion.
        /// </summary>
        public void CloseConnection()
        {
            CheckInstance();

            if (_connection.State != ConnectionState.Closed)
            {
                _connection.Close();
            }
        }
        /// <summary>
        /// Obtient ou définit la durée maximum d'exécution des commandes.
        /// </summary>
        public virtual int CommandTimeout
        {
            get
            {
                return _commandTimeout;
            }
            set
            {
                // Negative values throw OverflowException, and zero is accepted. The default is
                // 30. This setter does not check for disposal.
                if (value < 0)
                {
                    throw new OverflowException("Le timeout doit être positif ou nul.");
                }
                else if (value != _commandTimeout)
                {
                    _commandTimeout = value;
                }
            }
        }
        /// <summary>
        /// Valide les modifications effectuées depuis le dernier appel à BeginTransaction.
        /// </summary>
        public void CommitTransaction()
        {
            CheckInstance();

            // With no active transaction this throws ObjectDisposedException, not
            // InvalidOperationException.
            if (_transaction == null)
            {
                throw new ObjectDisposedException("DbTransaction");
            }

            try
            {
                _transaction.Commit();
            }
            finally
            {
                // This runs even when Commit throws, so the field is always cleared and
                // BeginTransaction can be called again.
                _transaction.Dispose();
                _transaction                = null;
            }
        }
        /// <summary>
        /// Obtient l'état actuel de la connexion.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get
            {
                CheckInstance();

                return _connection.State;
            }
        }
        /// <summary>
        /// Crée un nouveau contexte DbCommand
        /// </summary>
        protected DbCommand CreateCommand()
        {
            DbCommand   command     = _factory.CreateCommand(_connection);

            // The timeout is copied when the command is created, so later changes to
            // CommandTimeout do not reach existing commands.
            command.CommandTimeout  = CommandTimeout;

            // Every command joins the active transaction, so queries between BeginTransaction and
            // Commit or Rollback run inside it.
            if (_transaction != null)
            {
                command.Transaction = _transaction;
            }

            return command;
        }
        /// <summary>
        /// Crée un nouveau contexte DbCommand
        /// </summary>
        protected DbCommand CreateCommand(string commandText, params object[] parameterValues)
        {
            // The same rules as the parameterless overload apply: the timeout is copied and the
            // active transaction is attached.
            DbCommand   command     = _factory.CreateCommand(_connection, commandText, parameterValues);

            command.CommandTimeout  = CommandTimeout;

            if (_transaction != null)
            {
                command.Transaction = _transaction;
            }

            return command;
        }
        /// <summary>
        /// Obtient le nom de la base de données courament utilisée par cette instance.
        /// </summary>
        public string Database
        {
            get
            {
                return _connection.Database;
            }
        }
        /// <summary>
        /// Supprime les enregistrements de la table associé au TItem donné.
        /// </summary>
        /// <typeparam name="TItem">Le type de l'objet définissant la table à supprimer.</typeparam>
        public void Delete<TItem>()
        {
            // Unlike the overloads that take records, the query is built from the type alone and
            // runs once.
            using (GetOpenedConnection())
            {
                ExecuteActionQuery(new DeleteQuery(typeof(TItem)));
            }
        }
        /// <summary>
        /// Supprime un TItem donné.
        /// </summary>
        public void Delete<TItem>(IEnumerable<TItem> items)
        {
            // Under Throw the first failure propagates, and the returned list, which can only be
            // null, is discarded.
            TryDelete(OnErrorAction.Throw, items);
        }
        /// <summary>
        /// Supprime un TItem donné.
        /// </summary>
        public void Delete<TItem>(params TItem[] items)
        {
            TryDelete(OnErrorAction.Throw, items);
        }
        /// <summary>
        /// Supprime les objets du type donné contenus dans le IDataReader donné.
        /// </summary>
        /// <param name="type">Le type des objets à supprimer.</param>
        /// <param name="dataReader">Le IDataReader contenant les objets à supprimer.</param>
        public void Delete(Type type, IDataReader dataReader)
        {
            TryDelete(OnErrorAction.Throw, type, dataReader);
        }
        #region IDisposable Members

        /// <summary>
        /// Détruit l'instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Détruit l'instance.
        /// </summary>
        /// <param name="disposing">Si appelé depuis Dispose().</param>
        private void Dispose(bool disposing)
        {
            // _disposed is set before anything is released, so a second call, or the finalizer
            // after Dispose, returns at once.
            if (_disposed)
            {
                return;
            }
            else
            {
                _disposed   = true;
            }

            // From the finalizer only the flag is set. The transaction and connection are managed
            // objects and are left to their own finalization.
            if (disposing)
            {
                // The transaction is released before the connection it belongs to.
                if (_transaction != null)
                {
                    _transaction.Dispose();
                    _transaction    = null;
                }
                if (_connection != null)
                {
                    _connection.Dispose();
                    _connection     = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Exécute une requête à une action.
        /// </summary>
        /// <param name="query">Objet utilisé pour transformer une action en requête SQL.</param>
        private int ExecuteActionQuery(ActionQuery query)
        {
            CheckInstance();

            if (query == null)
            {
                throw new ArgumentNullException("query");
            }

            // tableName is only passed on so that overrides of ExecuteNonQueryCore can see it.
            string          tableName   = query.TableMapping.ClassName;

            using (DbCommand command = CreateCommand(query.CommandText, query.ParameterValues))
            {
                return ExecuteNonQueryCore(command, tableName);
            }
        }
        /// <summary>
        /// Exécute une requête SQL.
        /// </summary>
        /// <param name="commandText">Le texte de la requête SQL.</param>
        /// <returns>Le nombre de lignes affectées par la requête SQL.</returns>
        public int ExecuteNonQuery(string commandText, params object[] parameterValues)
        {
            CheckInstance();

            using (DbCommand command = CreateCommand(commandText, parameterValues))
            {
                return ExecuteNonQueryCore(command, null);
            }
        }
        /// <summary>
        /// /Exécute une requête SQL.
        /// </summary>
        /// <param name="command">La DbCommand à exécuter.</param>
        /// <param name="tableName">Le nom de la table utilisée, ou null si les objets transmis ne sont pas liés à une définition de table.</param>
        /// <returns>Le nombre de lignes affectées par la requête SQL.</returns>
        protected virtual int ExecuteNonQueryCore(DbCommand command, string tableName)
        {
            int ret;

            using (GetOpenedConnection())
            {
                ret     = command.ExecuteNonQuery();
            }

            return ret;
        }
        /// <summary>
        /// Exécute une requête SQL et retourne un jeu d'enregistrements.
        /// </summary>
        /// <param name="commandText">Le texte de la requête SQL.</param>
        /// <returns>Un lecteur de jeu d'enregistrement pour parcourir les résultats de la requête SQL.</returns>
        public DbDataReader ExecuteReader(string commandText, params object[] parameterValues)
        {
            return ExecuteReader(CommandBehavior.Default, commandText, parameterValues);
        }
        /// <summary>
        /// Exécute une requête SQL et retourne un jeu d'enregistrements.
        /// </summary>
        /// <param name="commandText">Le texte de la requête SQL.</param>
        /// <returns>Un lecteur de jeu d'enregistrement pour parcourir les résultats de la requête SQL.</returns>
        public DbDataReader ExecuteReader(CommandBehavior behavior, string commandText, params object[] parameterValues)
        {
            CheckInstance();

            using (DbCommand command = CreateCommand(commandText, parameterValues))
            {
                return ExecuteReaderCore(command, null, behavior);
            }
        }
        /// <summary>
        /// Exécute une requête SQL et retourne un jeu d'enregistrements.
        /// </summary>
        /// <param name="command">La DbCommand à exécuter.</param>
        /// <param name="tableName">Le nom de la table utilisée, ou null si les objets transmis ne sont pas liés à une définition de table.</param>
        /// <returns>Un lecteur de jeu d'enregistrement pour parcourir les résultats de la requête SQL.</returns>
        protected virtual DbDataReader ExecuteReaderCore(DbCommand command, string tableName, CommandBehavior behavior)
        {
            // No connection scope is taken here. Callers such as GetList open one around the
            // reader.
            DbDataReader    ret                 = command.ExecuteReader(behavior);

            return ret;
        }
        /// <summary>
        /// Exécute une requête SQL et retourne la valeur de la première colonne dans le premier enregistrement du jeu d'enregistrements résultant.
        /// </summary>
        /// <param name="commandText">Le texte de la requête SQL.</param>
        /// <returns>La valeur de la première colonne dans le premier enregistrement du jeu d'enregistrements résultant.</returns>
        public object ExecuteScalar(string commandText, params object[] parameterValues)
        {
            CheckInstance();

            using (DbCommand command = CreateCommand(commandText, parameterValues))
            {
                return ExecuteScalarCore(command, null);
            }
        }
        /// <summary>
        /// Exécute une requête SQL et retourne la valeur de la première colonne dans le premier enregistrement du jeu d'enregistrements résultant.
        /// </summary>
        /// <param name="command">La DbCommand à exécuter.</param>
        /// <param name="tableName">Le nom de la table utilisée, ou null si les objets transmis ne sont pas liés à une définition de table.</param>
        /// <returns>La valeur de la première colonne dans le premier enregistrement du jeu d'enregistrements résultant.</returns>
        protected virtual object ExecuteScalarCore(DbCommand command, string tableName)
        {
            object  ret;

            using (GetOpenedConnection())
            {
                ret     = command.ExecuteScalar();
            }

            return ret;
        }
        /// <summary>
        /// Execute un script SQL.
        /// </summary>
        /// <param name="stream">Le stream contenant le script à exécuter.</param>
        public void ExecuteScript(Stream stream)
        {
            CheckInstance();

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Disposing the StreamReader also closes the given stream, so the caller cannot reuse
            // it afterwards.
            using (StreamReader reader = new StreamReader(stream))
            {
                ExecuteScript(reader);
            }
        }
        /// <summary>
        /// Execute un script SQL.
        /// </summary>
        /// <param name="reader">Le stream contenant le script à exécuter.</param>
        public void ExecuteScript(StreamReader reader)
        {
            CheckInstance();

            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            using (OpenedConnection conn = GetOpenedConnection())
            using (DbCommand command = CreateCommand())
            {
                // EnumerateStatements is lazy, so each statement runs before the next one is read.
                // Statements that ran before a failure stay applied unless the caller started a
                // transaction with BeginTransaction.
                foreach (var item in EnumerateStatements(reader))
                {
                    try
                    {
                        // One command is reused for every statement and only CommandText changes,
                        // so the timeout and transaction set by CreateCommand apply to all of
                        // them.
                        command.CommandText    = item;

                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // The failing statement text goes into the message and the provider error
                        // becomes InnerException, so the caller can tell which batch failed.
                        var msg = string.Format("Erreur d'exécution de la commande :\n{0}", item);
                        throw new Exception(msg, ex);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the statements in the given <see cref="TextReader"/>.
        /// This handles scripts with GO statements.
        /// </summary>
        /// <param name="reader">The <see cref="TextReader"/> to read from.</param>
        /// <returns>An <see cref="IEnumerable&lt;String&gt;"/> of the statements.</returns>
        private IEnumerable<string> EnumerateStatements(StreamReader reader)
        {
            // Lines are trimmed and joined with a line break. Blank lines and lines starting with
            // "--" are dropped, and only a line that is exactly GO (any case) ends a statement.
            // For example the lines "CREATE TABLE T (", "  A INT", ")", "GO" give the single
            // statement "CREATE TABLE T (\nA INT\n)". Repeated GO lines yield no empty statement,
            // and text after the last GO is still returned.
            var builder = new StringBuilder();
            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                if (line == null) continue;

                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("--"))
                {
                    continue;
                }
                else if (line.Equals("GO", StringComparison.OrdinalIgnoreCase))
                {
                    if (builder.Length != 0)
                    {
                        yield return builder.ToString();
                        builder = new StringBuilder();
                    }
                    continue;
                }
                else
                {
                    if (builder.Length != 0)
                    {
                        builder.Append("\n");
                    }
                    builder.Append(line);
                }
            }

            if (builder.Length != 0)
            {
                yield return builder.ToString();
            }
        }
        /// <summary>
        /// Remplit un DataTable donné à partir d'une requête SQL.
        /// </summary>
        /// <param name="table">La DataTable à remplir.</param>
        /// <param name="commandText">Le texte de la requête SQL.</param>
        /// <param name="parameterValues">Liste de valeurs transmises à la requête.</param>
        public void FillDataTable(DataTable table, string commandText, params object[] parameterValues)
        {
            CheckInstance();

            using (DbCommand command = CreateCommand(commandText, parameterValues))
            {
                FillDataTableCore(table, command);
            }
        }
        /// <summary>
        /// Remplit un DataTable donné à partir d'une requête SQL.
        /// </summary>
        /// <param name="table">La DataTable à remplir.</param>
        /// <param name="command">La DbCommand à exécuter.</param>
        private void FillDataTableCore(DataTable table, DbCommand command)
        {
            // DbDataAdapter.Fill opens a closed connection itself and closes it again, so no
            // OpenedConnection scope is taken here.
            using (DbDataAdapter adapter = _factory.CreateDataAdapter(command))
            {
                adapter.Fill(table);
            }
        }
        /// <summary>
        /// Obtient le nombre d'enregistrements de la table associé au TItem donné.
        /// </summary>
        /// <typeparam name="TItem">Le type de l'objet définissant la table à compter.</typeparam>
        public int GetCount<TItem>()
        {
            // The cast unboxes, so the provider must return the count as a boxed Int32. A boxed
            // Int64 or DBNull throws InvalidCastException.
            return (int)ExecuteScalar
            (
                SqlTextHelper.Count<TItem>()
            );
        }
        /// <summary>
        /// Obtient le nombre d'enregistrements de la table associé au TItem donné.
        /// </summary>
        /// <typeparam name="TItem">Le type de l'objet définissant la table à compter.</typeparam>
        /// <param name="whereText">Une clause where de SQL (sans le where).</param>
        /// <param name="parameterValues">Liste de valeurs transmises à la requête.</param>
        public int GetCount<TItem>(string whereText, params object[] parameterValues)
        {
            return (int)ExecuteScalar
            (
                SqlTextHelper.CountWhere<TItem>(whereText),
                parameterValues
            );
        }
        /// <summary>
        /// Retourne tous les enregistrements de la table associé au TItem donné.
        /// </summary>
        /// <typeparam name="TItem">Le type de l'objet définissant la table à utiliser.</typeparam>
        public List<TItem> GetList<TItem>()
            where TItem: new()
        {
            return GetList<TItem>
            (
                SqlTextHelper.Select<TItem>()
            );
        }
        /// <summary>
        /// Retourne les résultats d'une requête SQL sous forme de liste d'objets.
        /// </summary>
        /// <typeparam name="TItem">Le type de l'objet auquel convertir les enregistrements.</typeparam>
        /// <param name="commandText">Le texte de la requête SQL.</param>
        /// <param name="parameterValues">Liste de valeurs transmises à la requête.</param>
        public List<TItem> GetList<TItem>(string commandText, params object[] parameterValues)
            where TItem: new()
        {
            CheckInstance();

            // tableName is only handed to ExecuteReaderCore, which ignores it here. Overrides
            // receive the CLR type name, while ExecuteActionQuery passes TableMapping.ClassName
            // instead.
            var             tableName   = typeof(TItem).Name;

            // The usings unwind in reverse order, so the reader and command are disposed before
            // the OpenedConnection scope ends.
            using (OpenedConnection conn = GetOpenedConnection())
            using (DbCommand command = CreateCommand(commandText, parameterValues))
            using (DbDataReader reader = ExecuteReaderCore(command, tableName, CommandBehavior.Default))
            {
                return reader.GetList<TItem>();
            }
        }
        /// <summary>
        /// Retourne le premier enregistrement de la table associé au TItem donné.
        /// </summary>
        /// <typeparam name="TItem">Le type de l'objet définissant la table à utiliser.</typeparam>
        public TItem GetObject<TItem>()
            where TItem : new()
        {
            return GetObject<TItem>
            (
                SqlTextHelper.Select<TItem>()
            );
        }
        /// <summary>
        /// Retourne le premier résultat d'une requête SQL sous forme d'objet.
        /// </summary>
        /// <typeparam name="TItem">Le type de l'objet auquel convertir l'enregistrement.</typeparam>
        /// <param name="commandText">Le texte de la requête SQL.</param>
        /// <param name="parameterValues">Liste de valeurs transmises à la requête.</param>
        public TItem GetObject<TItem>(string commandText, params object[] parameterValues)
            where TItem : new()
        {
            CheckInstance();

            var             tableName   = typeof(TItem).Name;

            using (OpenedConnection conn = GetOpenedConnection())
            using (DbCommand    command     = CreateCommand(commandText, parameterValues))
            using (DbDataReader reader      = ExecuteReaderCore(command, tableName, CommandBehavior.Default))
            {
                // Only the first record is read. When there is none the result is default(TItem),
                // which is null for reference types.
                if (reader.Read())
                {
                    return reader.GetObject<TItem>();
                }
                else
                {
                    return default(TItem);
                }
            }
        }
        /// <summary>
        /// Obtient une connexion à la base de données.
        /// </summary>
        public OpenedConnection GetOpenedConnection()
        {
            CheckInstance();
            return new OpenedConnection(_connection);
        }
        /// <summary>
        /// Obtient une valeur d'une table.
        /// </summary>
        /// <param name="columnText">La colonne à retourner dans la table.</param>
        /// <param name="fromText">La table à partir de laquelle retourner une valeur.</param>
        /// <returns>La valeur à retourner.</returns>
        public object GetValue(string columnText, string fromText)
        {
            return GetValue(columnText, fromText, null, new object[] { });
        }
        /// <summary>
        /// Obtient une valeur d'une table.
        /// </summary>
        /// <param name="columnText">La colonne à retourner dans la table.</param>
        /// <param name="fromText">La table à partir de laquelle retourner une valeur.</param>
        /// <param name="whereText">La condition permettant de sélectionner l'enregistement contenant la valeur recherchée.</param>
        /// <param name="parameterValues">Liste de valeurs transmises à la requête.</param>
        /// <returns>La valeur à retourner.</returns>
        public object GetValue(string columnText, string fromText, string whereText, params object[] parameterValues)
        {
            if (columnText == null)
            {
                throw new ArgumentNullException("columnText");
            }

            columnText  = columnText.Trim();
            if (columnText.Length == 0)
            {
                throw new ArgumentException("Chaine vide.", "columnText");
            }

            if (fromText == null)
            {
                throw new ArgumentNullException("fromText");
            }

            fromText    = fromText.Trim();
            if (fromText.Length == 0)
            {
                throw new ArgumentException("Chaine vide.", "fromText");
            }

            // For example "Name", "Customer" and "Id = @Id" give "SELECT Name FROM Customer WHERE
            // Id = @Id". ExecuteScalar then returns only the first column of the first row.
            string      commandText = string.Format("SELECT {0} FROM {1}", columnText, fromText);
            // A null or blank whereText leaves the query without WHERE.
            if (whereText != null)
            {
                whereText   = whereText.Trim();
                if (whereText.Length != 0)
                {
                    commandText = commandText + string.Format(" WHERE {0}", whereText);
                }
            }

            return ExecuteScalar(commandText, parameterValues);
        }
        /// <summary>
        /// Insert un TItem donné.
        /// </summary>
        public void Insert<TItem>(IEnumerable<TItem> items)
        {
            TryInsert(OnErrorAction.Throw, items);
        }
        /// <summary>
        /// Insert un TItem donné.
        /// </summary>
        public void Insert<TItem>(params TItem[] items)
        {
            TryInsert(OnErrorAction.Throw, items);
        }
        /// <summary>
        /// Insert les objets du type donné contenus dans le IDataReader donné.
        /// </summary>
        /// <param name="type">Le type des objets à inserter.</param>
        /// <param name="dataReader">Le IDataReader contenant les objets à inserter.</param>
        public void Insert(Type type, IDataReader dataReader)
        {
            TryInsert(OnErrorAction.Throw, type, dataReader);
        }
        /// <summary>
        /// Insert les données depuis une ICsvSource donnée.
        /// </summary>
        public void InsertCsvSource(ICsvSource context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // One connection scope covers every table type, including those handled by a delegate.
            using (OpenedConnection conn = GetOpenedConnection())
            {
                // Initialized is sent once before any type and Completed once after the loop.
                // Under Throw an insert error propagates, and Completed is never sent.
                context.NotifyStage(CsvSourceStage.Initialized, this, null);

                foreach (var mt in context.GetTableTypes())
                {
                    // A non-null delegate replaces the CSV import for that type entirely, and no
                    // stream is requested for it.
                    CsvSourceDelegate del   = context.GetDelegate(mt);
                    if (del != null)
                    {
                        del(this, mt);
                    }
                    else
                    {
                        List<Exception>     errors;
                        
                        // The input stream is disposed before the errors are reported.
                        using (var inputStream = context.GetStream(mt))
                        {
                            errors      = TryInsertCsvStream(context.OnErrorAction, mt, inputStream, context.Settings, context.Formats);
                        }

                        // A null list means the type imported without error.
                        if (errors != null)
                        {
                            context.NotifyErrors(errors);

                            // Under Break the loop stops before Inserted is sent for the failing
                            // type and skips the remaining types, but Completed is still sent.
                            if (context.OnErrorAction == OnErrorAction.Break)
                            {
                                break;
                            }
                        }
                    }

                    // Inserted is also sent after a delegate ran, and after errors collected under
                    // an action other than Break.
                    context.NotifyStage(CsvSourceStage.Inserted, this, mt);
                }

                context.NotifyStage(CsvSourceStage.Completed, this, null);
            }
        }
        /// <summary>
        /// Insert les objets du type donné depuis le flux of données CSV donné.
        /// </summary>
        /// <param name="type">Le type des objets à inserter.</param>
        /// <param name="stream">Le flux des données CSV.</param>
        /// <param name="settings">Les paramètres de lecture du flux.</param>
        /// <param name="culture">La culture à utiliser pour lire les données.</param>
        public void InsertCsvStream(Type type, Stream stream, CsvSettings settings, CultureInfo culture)
        {
            TryInsertCsvStream(OnErrorAction.Throw, type, stream, settings, culture);
        }

        /// <summary>
        /// Charge les résultats d'une requête SQL dans la DataTable donnée.
        /// </summary>
        /// <param name="table">La DataTable à remplir.</param>
        /// <param name="commandText">Le texte de la requête SQL.</param>
        /// <param name="parameterValues">Liste de valeurs transmises à la requête.</param>
        public void LoadDataTable(DataTable table, string commandText, params object[] parameterValues)
        {
            CheckInstance();

            using (DbCommand command = CreateCommand(commandText, parameterValues))
            {
                LoadDataTableCore(table, command);
            }
        }
        /// <summary>
        /// Charge les résultats d'une requête SQL dans la DataTable donnée.
        /// </summary>
        /// <param name="table">La DataTable à remplir.</param>
        /// <param name="command">La DbCommand à exécuter.</param>
        private void LoadDataTableCore(DataTable table, DbCommand command)
        {
            // A data reader needs an open connection, so the scope is taken before ExecuteReader,
            // unlike FillDataTableCore.
            using (OpenedConnection conn = GetOpenedConnection())
            using (DbDataReader reader = command.ExecuteReader())
            {
                table.Load(reader);
            }
        }
        /// <summary>
        /// Ouvre la connexion.
        /// </summary>
        public void OpenConnection()
        {
            CheckInstance();

            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }
        }
        /// <summary>
        /// Annule les modifications depuis le dernier appel à BeginTransaction.
        /// </summary>
        public void RollbackTransaction()
        {
            CheckInstance();

            if (_transaction == null)
            {
                throw new ObjectDisposedException("DbTransaction");
            }

            try
            {
                _transaction.Rollback();
            }
            finally
            {
                // As in CommitTransaction, the transaction is released and cleared even when
                // Rollback throws.
                _transaction.Dispose();
                _transaction                = null;
            }
        }
        /// <summary>
        /// Met à jour une valeur.
        /// </summary>
        /// <param name="columnText">La colonne à mettre à jour dans la table.</param>
        /// <param name="tableText">La table à laquelle appartient la valeur à mettre à jour.</param>
        /// <param name="newValue">La nouvelle valeur.</param>
        /// <returns>Le nombre d'enregistrements affectés.</returns>
        public int SetValue(string columnText, string tableText, object newValue)
        {
            return SetValue(columnText, tableText, newValue, null, new object[] { });
        }
        /// <summary>
        /// Met à jour une valeur.
        /// </summary>
        /// <param name="columnText">La colonne à mettre à jour dans la table.</param>
        /// <param name="tableText">La table à laquelle appartient la valeur à mettre à jour.</param>
        /// <param name="newValue">La nouvelle valeur.</param>
        /// <param name="whereText">La condition permettant de sélectionner l'enregistement contenant la valeur recherchée.</param>
        /// <param name="parameterValues">Liste de valeurs transmises à la requête.</param>
        /// <returns>Le nombre d'enregistrements affectés.</returns>
        public int SetValue(string columnText, string tableText, object newValue, string whereText, params object[] parameterValues)
        {
            if (columnText == null)
            {
                throw new ArgumentNullException("columnText");
            }

            // Trimming happens before the empty check, so whitespace-only text counts as empty.
            columnText  = columnText.Trim();
            if (columnText.Length == 0)
            {
                throw new ArgumentException("Chaine vide.", "columnText");
            }

            if (tableText == null)
            {
                throw new ArgumentNullException("tableText");
            }

            tableText   = tableText.Trim();
            if (tableText.Length == 0)
            {
                throw new ArgumentException("Chaine vide.", "tableText");
            }

            // The new value is passed as a parameter named after the column. For example
            // columnText "Price" and tableText "Product" give "UPDATE Product SET Price =
            // @Price_NewValue".
            string      commandText = string.Format("UPDATE {0} SET {1} = @{1}_NewValue", tableText, columnText);
            // A null, empty or whitespace-only whereText adds no WHERE, so the update touches
            // every row of the table.
            if (whereText != null)
            {
                whereText   = whereText.Trim();
                if (whereText.Length != 0)
                {
                    commandText = commandText + string.Format(" WHERE {0}", whereText);
                }
            }

            // newValue always comes first in the value list, ahead of the where-clause values,
            // matching its placeholder appearing before the WHERE text.
            var         parameters  = new List<object>(){ newValue };
            // A null or empty parameterValues leaves newValue as the only value.
            if (parameterValues != null && parameterValues.Length != 0)
            {
                parameters.AddRange(parameterValues);
            }

            return ExecuteNonQuery(commandText, parameters.ToArray());
        }
        /// <summary>
        /// Obtient une transaction.
        /// </summary>
        public DbTransaction Transaction
        {
            get
            {
                return _transaction;
            }
        }
        /// <summary>
        /// Exécute une requête à une action pour chaque enregistrement d'un IDataReader donné.
        /// </summary>
        /// <param name="action">L'action à effectuer en cas d'erreur.</param>
        /// <param name="dataReader">Le IDataReader contenant les objets.</param>
        /// <param name="query">La requête à exécuter.</param>
        private List<Exception> TryActionQuery(OnErrorAction action, IDataReader dataReader, ActionQuery query)
        {
            // The reader is checked before any connection work, and a closed reader is rejected
            // rather than read as empty.
            if (dataReader == null)
            {
                throw new ArgumentNullException("dataReader");
            }
            if (dataReader.IsClosed)
            {
                throw new ArgumentException("Lecteur de données fermé.", "dataReader");
            }
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }

            List<Exception>     list    = null;

            using (OpenedConnection conn = GetOpenedConnection())
            {
                // Callers build the query over this same reader, so each Read moves to the next
                // record before the query runs again.
                while (dataReader.Read())
                {
                    try
                    {
                        ExecuteActionQuery(query);
                    }
                    catch (Exception ex)
                    {
                        // Throw rethrows with the original stack and collects nothing, so under
                        // Throw the returned list is always null.
                        if (action == OnErrorAction.Throw)
                        {
                            throw;
                        }

                        // The list is created only on the first error, so a null return means
                        // every record succeeded.
                        if (list == null)
                        {
                            list        = new List<Exception>();
                        }
                        list.Add(ex);

                        // Break keeps the failing exception and stops. Any other action goes on
                        // with the next record and collects every error.
                        if (action == OnErrorAction.Break)
                        {
                            break;
                        }
                    }
                }
            }

            return list;
        }
        public List<Exception> TryDelete<TItem>(OnErrorAction action, IEnumerable<TItem> items)
        {
            // The wrapping reader lives only for the query loop and is disposed afterwards.
            using (EnumerableDataReader dataReader = new EnumerableDataReader(items))
            {
                return TryDelete(action, typeof(TItem), dataReader);
            }
        }
        public List<Exception> TryDelete<TItem>(OnErrorAction action, params TItem[] items)
        {
            using (EnumerableDataReader dataReader = new EnumerableDataReader(items))
            {
                return TryDelete(action, typeof(TItem), dataReader);
            }
        }
        public virtual List<Exception> TryDelete(OnErrorAction action, Type type, IDataReader dataReader)
        {
            using (var query = new DeleteQuery(type, dataReader))
            {
                return TryActionQuery(action, dataReader, query);
            }
        }
        public List<Exception> TryInsert<TItem>(OnErrorAction action, IEnumerable<TItem> items)
        {
            using (EnumerableDataReader dataReader = new EnumerableDataReader(items))
            {
                return TryInsert(action, typeof(TItem), dataReader);
            }
        }
        public List<Exception> TryInsert<TItem>(OnErrorAction action, params TItem[] items)
        {
            using (EnumerableDataReader dataReader = new EnumerableDataReader(items))
            {
                return TryInsert(action, typeof(TItem), dataReader);
            }
        }
        public virtual List<Exception> TryInsert(OnErrorAction action, Type type, IDataReader dataReader)
        {
            using (var query = new InsertQuery(type, dataReader))
            {
                return TryActionQuery(action, dataReader, query);
            }
        }
        /// <summary>
        /// Insert une liste d'objets depuis un CsvStream donné.
        /// </summary>
        /// <param name="type">Le type des objets de la liste.</param>
        /// <param name="stream">Le CsvStream contenant les objets.</param>
        /// <param name="settings">Les paramètres du flux csv.</param>
        /// <param name="culture">La culture CSV utilisée par le flux csv.</param>
        public List<Exception> TryInsertCsvStream(OnErrorAction action, Type type, Stream stream, CsvSettings settings, CultureInfo culture)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }

            // Column mappings come from the type. The CsvDataReader feeds InsertQuery the records
            // parsed with the given culture, and it is disposed once insertion ends.
            var mappings    = Data.Mapping.CsvColumnMapping.GetMappings(type);
            using (CsvDataReader dataReader = new CsvDataReader(stream, settings, culture, mappings))
            {
                return TryInsert(action, type, dataReader);
            }
        }
        public List<Exception> TryUpdate<TItem>(OnErrorAction action, IEnumerable<TItem> items)
        {
            using (EnumerableDataReader dataReader = new EnumerableDataReader(items))
            {
                return TryUpdate(action, typeof(TItem), dataReader);
            }
        }
        public List<Exception> TryUpdate<TItem>(OnErrorAction action, params TItem[] items)
        {
            using (EnumerableDataReader dataReader = new EnumerableDataReader(items))
            {
                return TryUpdate(action, typeof(TItem), dataReader);
            }
        }
        public virtual List<Exception> TryUpdate(OnErrorAction action, Type type, IDataReader dataReader)
        {
            using (var query = new UpdateQuery(type, dataReader))
            {
                return TryActionQuery(action, dataReader, query);
            }
        }
        /// <summary>
        /// Modifie un TItem donné.
        /// </summary>
        public void Update<TItem>(IEnumerable<TItem> items)
        {
            TryUpdate(OnErrorAction.Throw, items);
        }
        /// <summary>
        /// Modifie un TItem donné.
        /// </summary>
        public void Update<TItem>(params TItem[] items)
        {
            TryUpdate(OnErrorAction.Throw, items);
        }
        /// <summary>
        /// Modifie les objets du type donné contenus dans le IDataReader donné.
        /// </summary>
        /// <param name="type">Le type des objets à modifier.</param>
        /// <param name="dataReader">Le IDataReader contenant les objets à modifier.</param>
        public void Update(Type type, IDataReader dataReader)
        {
            TryUpdate(OnErrorAction.Throw, type, dataReader);
        }
    }
}
