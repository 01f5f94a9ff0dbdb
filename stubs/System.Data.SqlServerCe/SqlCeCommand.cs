// Stand-in for SQL Server Compact's SqlCeCommand and SqlCeParameter: runs the statement on SQLite,
// rewriting the two forms of SQL Server Compact that SQLite does not take (a table-qualified
// column in UPDATE ... SET, and TOP(n)), and opens a table for inserts under TableDirect.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private static readonly Regex QualifiedSet = new Regex(@"\bSET\s+\w+\.(\w+)\s*=", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();
        private SqlCeConnection _connection;
        private SqlCeTransaction _transaction;
        private CommandType _commandType = CommandType.Text;

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            _connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType
        {
            get { return _commandType; }
            set { _commandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return _transaction; }
            set { _transaction = (SqlCeTransaction)value; }
        }

        internal SqlCeConnection SqlCeConnection
        {
            get { return _connection; }
        }

        public override void Cancel()
        {
        }

        /// <summary>
        /// Prepare does nothing here, whereas SQL Server Compact compiles the command on the data
        /// source; each Execute call in this stub builds a fresh SQLite command from the current
        /// text and parameters instead.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        /// <summary>Builds the SQLite command for this text, its parameters and its transaction.</summary>
        internal SqliteCommand CreateInner(string text)
        {
            var inner = new SqliteCommand(text, _connection.Inner);
            SqlCeTransaction transaction = _transaction ?? _connection.ActiveTransaction;
            if (transaction != null)
            {
                inner.Transaction = transaction.Inner;
            }
            foreach (SqlCeParameter p in _parameters)
            {
                // Only the parameter's name and value reach SQLite: the DbType, Size and Direction
                // set on a SqlCeParameter are ignored here, unlike SQL Server Compact, which uses
                // the declared type and size when binding.
                inner.Parameters.Add(new SqliteParameter(p.ParameterName, ToSqlite(p.Value)));
            }
            return inner;
        }

        internal static object ToSqlite(object value)
        {
            if (value != null && value.GetType().IsEnum)
            {
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }
            return value ?? DBNull.Value;
        }

        private SqliteCommand CreateInner()
        {
            if (CommandType == CommandType.TableDirect)
            {
                return CreateInner("SELECT * FROM " + CommandText);
            }
            string text = QualifiedSet.Replace(CommandText, "SET $1 =");
            text = Top.Replace(text, "SELECT $2 LIMIT $1");
            return CreateInner(text);
        }

        public override int ExecuteNonQuery()
        {
            using (var inner = CreateInner())
            {
                return SqlCeException.Translate(() => inner.ExecuteNonQuery());
            }
        }

        public override object ExecuteScalar()
        {
            using (var inner = CreateInner())
            {
                // SQL Server Compact gives COUNT(*) as Int32; SQLite gives Int64.
                return SqlCeDataReader.ToSqlCe(SqlCeException.Translate(() => inner.ExecuteScalar()));
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var inner = CreateInner();
            return new SqlCeDataReader(SqlCeException.Translate(() => inner.ExecuteReader(behavior)), inner);
        }

        /// <summary>Opens the table named by CommandText (TableDirect) for inserts.</summary>
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            // Unlike SQL Server Compact, which opens a result set for other command types too and
            // honours the options, this stub takes only a TableDirect command and ignores the
            // options; the set it returns serves inserts only.
            if (CommandType != CommandType.TableDirect)
            {
                throw new NotSupportedException("ExecuteResultSet takes a TableDirect command here.");
            }
            return new SqlCeResultSet(this, CommandText, options);
        }
    }

    public sealed class SqlCeParameter : DbParameter
    {
        public SqlCeParameter()
        {
        }

        public SqlCeParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.Object;
        }
    }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> _items = new List<SqlCeParameter>();

        public override int Count { get { return _items.Count; } }
        public override object SyncRoot { get { return _items; } }

        public override int Add(object value)
        {
            _items.Add((SqlCeParameter)value);
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values) Add(value);
        }

        public override void Clear() { _items.Clear(); }
        public override bool Contains(object value) { return _items.Contains(value as SqlCeParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public override int IndexOf(object value) { return _items.IndexOf(value as SqlCeParameter); }
        public override int IndexOf(string parameterName) { return _items.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { _items.Insert(index, (SqlCeParameter)value); }
        public override void Remove(object value) { _items.Remove(value as SqlCeParameter); }
        public override void RemoveAt(int index) { _items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return _items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return _items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { _items[index] = (SqlCeParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { _items[IndexOf(parameterName)] = (SqlCeParameter)value; }
    }
}
