// Stand-in for SQL Server Compact's SqlCeConnection: opens the .sdf file as an SQLite database
// through Mono.Data.Sqlite, with foreign keys (and their cascades) enforced.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString;

        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal SqliteConnection Inner { get; private set; }

        internal SqlCeTransaction ActiveTransaction { get; set; }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value;
                var path = SqlCeEngine.GetDataSource(value);
                Inner = new SqliteConnection("Data Source=" + path + ";Version=3;");
            }
        }

        public override string Database
        {
            get { return DataSource; }
        }

        public override string DataSource
        {
            get { return SqlCeEngine.GetDataSource(_connectionString); }
        }

        public override string ServerVersion
        {
            // A fixed string, where SQL Server Compact reports the full version of the engine in
            // use.
            get { return "4.0"; }
        }

        public override ConnectionState State
        {
            get { return Inner.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public override void Open()
        {
            Inner.Open();
            using (var pragma = new SqliteCommand("PRAGMA foreign_keys = ON", Inner))
            {
                pragma.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            Inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // The isolationLevel argument is ignored here, while SQL Server Compact applies the
            // level asked for; the SQLite transaction is begun with its own default.
            if (ActiveTransaction != null)
            {
                throw new InvalidOperationException("A transaction is already active on this connection.");
            }
            ActiveTransaction = new SqlCeTransaction(this, Inner.BeginTransaction());
            return ActiveTransaction;
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand(null, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Inner != null)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        internal SqliteTransaction Inner { get; private set; }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        public override void Commit()
        {
            Inner.Commit();
            End();
        }

        public override void Rollback()
        {
            Inner.Rollback();
            End();
        }

        private void End()
        {
            if (_connection.ActiveTransaction == this)
            {
                _connection.ActiveTransaction = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
                End();
            }
            base.Dispose(disposing);
        }
    }
}
