// Stand-in for SQL Server Compact's SqlCeDataReader, SqlCeResultSet and SqlCeUpdatableRecord over
// SQLite. Values come back typed as SQL Server Compact gives them (an Int64 that SQLite computes,
// such as COUNT(*), as Int32). The result set inserts rows with the columns set on the record only,
// so that the others take their defaults, within one transaction when none is open.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    [Flags]
    public enum ResultSetOptions
    {
        None = 0,
        Updatable = 1,
        Scrollable = 2,
        Sensitive = 4,
        Insensitive = 8,
    }

    public class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader _reader;
        private readonly SqliteCommand _command;

        internal SqlCeDataReader(SqliteDataReader reader, SqliteCommand command)
        {
            _reader = reader;
            _command = command;
        }

        internal static object ToSqlCe(object value)
        {
            // Narrows every Int64 that fits in Int32, not only computed values: a BIGINT column
            // holding 5 reads as Int32 here, where SQL Server Compact gives Int64, while a value
            // beyond Int32, such as 3000000000, stays Int64.
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
            {
                return (int)(long)value;
            }
            return value;
        }

        public override int Depth { get { return _reader.Depth; } }
        public override int FieldCount { get { return _reader.FieldCount; } }
        public override bool HasRows { get { return _reader.HasRows; } }
        public override bool IsClosed { get { return _reader.IsClosed; } }
        public override int RecordsAffected { get { return _reader.RecordsAffected; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool Read() { return SqlCeException.Translate(() => _reader.Read()); }
        public override bool NextResult() { return _reader.NextResult(); }
        public override void Close() { _reader.Close(); }
        public override DataTable GetSchemaTable() { return _reader.GetSchemaTable(); }

        public override string GetName(int ordinal) { return _reader.GetName(ordinal); }
        public override int GetOrdinal(string name) { return _reader.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return _reader.GetDataTypeName(ordinal); }

        public override Type GetFieldType(int ordinal)
        {
            Type type = _reader.GetFieldType(ordinal);
            // Reports Int32 for every Int64 column, even though GetValue returns Int64 for a value
            // beyond Int32; SQL Server Compact reports the column's own type.
            return type == typeof(long) ? typeof(int) : type;
        }

        public override object GetValue(int ordinal) { return ToSqlCe(_reader.GetValue(ordinal)); }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public override bool IsDBNull(int ordinal) { return _reader.IsDBNull(ordinal); }
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return _reader.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override DateTime GetDateTime(int ordinal) { return _reader.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return _reader.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal)); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _reader.Dispose();
                _command.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeResultSet : SqlCeDataReader
    {
        private readonly SqlCeCommand _command;
        private readonly string _table;
        private readonly string[] _columns;
        private SqlCeTransaction _ownTransaction;

        internal SqlCeResultSet(SqlCeCommand command, string table, ResultSetOptions options)
            : this(command, table, command.CreateInner("SELECT * FROM " + table + " LIMIT 0"))
        {
        }

        private SqlCeResultSet(SqlCeCommand command, string table, SqliteCommand select)
            : base(SqlCeException.Translate(() => select.ExecuteReader()), select)
        {
            _command = command;
            _table = table;
            _columns = Enumerable.Range(0, FieldCount).Select(GetName).ToArray();
            if (command.Transaction == null && command.SqlCeConnection.ActiveTransaction == null)
            {
                _ownTransaction = (SqlCeTransaction)command.SqlCeConnection.BeginTransaction();
            }
        }

        public SqlCeUpdatableRecord CreateRecord()
        {
            return new SqlCeUpdatableRecord(_columns.Length);
        }

        public void Insert(SqlCeUpdatableRecord record)
        {
            var set = Enumerable.Range(0, _columns.Length).Where(i => record.IsSet(i)).ToList();
            string text = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", _table,
                string.Join(", ", set.Select(i => _columns[i])),
                string.Join(", ", set.Select(i => "@p" + i)));
            using (var insert = _command.CreateInner(text))
            {
                foreach (int i in set)
                {
                    insert.Parameters.Add(new SqliteParameter("@p" + i, SqlCeCommand.ToSqlite(record.GetValue(i))));
                }
                SqlCeException.Translate(() => insert.ExecuteNonQuery());
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && _ownTransaction != null)
            {
                _ownTransaction.Commit();
                _ownTransaction.Dispose();
                _ownTransaction = null;
            }
        }
    }

    public sealed class SqlCeUpdatableRecord
    {
        private readonly object[] _values;
        private readonly bool[] _set;

        internal SqlCeUpdatableRecord(int fieldCount)
        {
            _values = new object[fieldCount];
            _set = new bool[fieldCount];
        }

        public void SetValue(int ordinal, object value)
        {
            _values[ordinal] = value;
            _set[ordinal] = true;
        }

        public object GetValue(int ordinal)
        {
            return _values[ordinal];
        }

        internal bool IsSet(int ordinal)
        {
            return _set[ordinal];
        }
    }
}
