// Stand-in for SQL Server Compact's SqlCeException, SqlCeError and SqlCeErrorCollection: an SQLite
// failure comes out as the SQL Server Compact error of the same meaning (a unique or primary key
// violation as 25920), with the writable ErrorParameters that callers fill in.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    [Serializable]
    public sealed class SqlCeException : DbException
    {
        public const int DuplicateValue = 25920;

        private readonly SqlCeErrorCollection _errors = new SqlCeErrorCollection();

        internal SqlCeException(string message, int nativeError, Exception innerException)
            : base(message, innerException)
        {
            NativeError = nativeError;
            _errors.Add(new SqlCeError(message, nativeError));
        }

        public int NativeError { get; private set; }

        public SqlCeErrorCollection Errors
        {
            get { return _errors; }
        }

        public override int ErrorCode
        {
            get { return NativeError; }
        }

        internal static T Translate<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SqliteException e)
            {
                int nativeError = 0;
                if (e.ErrorCode == SQLiteErrorCode.Constraint
                    && (e.Message.IndexOf("UNIQUE", StringComparison.OrdinalIgnoreCase) >= 0
                        || e.Message.IndexOf("PRIMARY KEY", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    // Only unique and primary key violations get a number; any other SQLite
                    // failure gives NativeError 0 here, unlike SQL Server Compact's own error
                    // numbers.
                    nativeError = DuplicateValue;
                }
                throw new SqlCeException(e.Message, nativeError, e);
            }
        }
    }

    public sealed class SqlCeError
    {
        internal SqlCeError(string message, int nativeError)
        {
            Message = message;
            NativeError = nativeError;
            // Left null here, where SQL Server Compact fills them with details of the error.
            ErrorParameters = new string[3];
        }

        public string Message { get; private set; }

        public int NativeError { get; private set; }

        public string[] ErrorParameters { get; private set; }
    }

    public sealed class SqlCeErrorCollection : IEnumerable
    {
        private readonly List<SqlCeError> _errors = new List<SqlCeError>();

        public int Count
        {
            get { return _errors.Count; }
        }

        public SqlCeError this[int index]
        {
            get { return _errors[index]; }
        }

        internal void Add(SqlCeError error)
        {
            _errors.Add(error);
        }

        public IEnumerator GetEnumerator()
        {
            return _errors.GetEnumerator();
        }
    }
}
