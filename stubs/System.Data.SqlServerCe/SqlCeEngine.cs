// Stand-in for SQL Server Compact's SqlCeEngine, SqlCeConnectionStringBuilder, SqlCeDataAdapter and
// SqlCeCommandBuilder. CreateDatabase makes the empty database file, which SQLite opens as a new
// database.
using System.Data.Common;
using System.IO;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _path;

        public SqlCeEngine(string connectionString)
        {
            _path = GetDataSource(connectionString);
        }

        /// <summary>The file named by "Data Source", quoted or not.</summary>
        internal static string GetDataSource(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object value;
            if (!builder.TryGetValue("Data Source", out value) || string.IsNullOrEmpty((string)value))
            {
                throw new ArgumentException("Data Source attendu.", "connectionString");
            }
            return (string)value;
        }

        public void CreateDatabase()
        {
            if (File.Exists(_path))
            {
                throw new IOException("Le fichier de base de données existe déjà : " + _path);
            }
            File.Create(_path).Dispose();
        }

        public void Dispose()
        {
        }
    }

    public sealed class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public string DataSource
        {
            get
            {
                object value;
                return TryGetValue("Data Source", out value) ? (string)value : null;
            }
            set { this["Data Source"] = value; }
        }
    }

    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }

    public sealed class SqlCeCommandBuilder : DbCommandBuilder
    {
        public SqlCeCommandBuilder(SqlCeDataAdapter adapter)
        {
            DataAdapter = adapter;
        }

        /// <summary>
        /// Empty here, while SQL Server Compact's builder sets each parameter's type, size and
        /// precision from the schema row, so parameters of generated commands carry only their
        /// values.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return GetParameterName(parameterOrdinal);
        }

        /// <summary>
        /// Empty, so this builder does not hook the adapter's RowUpdating event as the framework's
        /// builders do.
        /// </summary>
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
        }
    }
}
