/*
 * Reads CSV rows one at a time through a CsvStream built over a StreamReader. Construction reads
 * the first line right away, either as the column names or as the first data row. When it is a
 * data row, it also fixes the column count and is held in _firstRow, so ReadRow hands it out
 * before reading further. EndOfRows and ReadRow both account for that held row. Disposal closes
 * the reader only when this class opened it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace Mivimex.Csv
{
    /// <summary>
    /// Provides a fast, noncached, forward-only way to read
    /// a comma separated values file.
    /// </summary>
    public class CsvReader : IDisposable
    {
        #region Declaration
        private bool _disposed;
        /// <summary>
        /// Only the path constructor owns its StreamReader. For the other constructors the caller's
        /// stream is left open.
        /// </summary>
        private bool _closable;
        private CsvSettings _settings;
        private StreamReader _reader;
        private CsvStream _stream;
        private CsvColumns _columns;
        /// <summary>
        /// Pending first data row, read during construction when there is no header line; cleared
        /// once returned.
        /// </summary>
        private CsvRow _firstRow;
        /// <summary>
        /// Counts data rows only, so the first data row is numbered 1 whether or not a header line
        /// exists.
        /// </summary>
        private int _rowCount;
        #endregion
        #region Constructor
        public CsvReader(CsvSettings settings, string path)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(string.Format("Fichier introuvable.\\n{0}", path));
            }
            Initialize(settings, new StreamReader(path, settings.Encoding), true);
        }
        public CsvReader(CsvSettings settings, Stream stream)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (!stream.CanRead)
            {
                throw new ArgumentException("Le flux ne supporte pas la lecture.");
            }
            Initialize(settings, new StreamReader(stream, settings.Encoding), false);
        }
        public CsvReader(CsvSettings settings, StreamReader reader)
        {
            Initialize(settings, reader, false);
        }
        private void Initialize(CsvSettings settings, StreamReader reader, bool closable)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            _settings = settings;
            _reader = reader;
            _closable = closable;
            _stream = new CsvStream(_reader, _settings);
            // With a header line, that row supplies the column names and is not counted. Without
            // one, the column count comes from the first data row.
            if (_settings.HasColumns)
            {
                _columns = new CsvColumns(_stream.EnumerateRowValues(true));
            }
            else
            {
                var rowValues = new List<string>(_stream.EnumerateRowValues(false));
                _columns = new CsvColumns(rowValues.Count);
                _firstRow = new CsvRow(_columns, rowValues, ++_rowCount);
            }
        }
        /// <summary>
        /// The finalizer passes false, so the StreamReader, which may already be finalized, is left
        /// alone.
        /// </summary>
        ~CsvReader()
        {
            Dispose(false);
        }
        #endregion
        #region Method
        private void CheckInstance()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("CsvReader");
            }
        }
        /// <summary>
        /// Cierra la lectura.
        /// </summary>
        public void Close()
        {
            Dispose(true);
        }
        public CsvColumns Columns
        {
            get
            {
                CheckInstance();
                return _columns;
            }
        }
        /// <summary>
        /// Gets the current encoding scheme used by the reader.
        /// </summary>
        public Encoding CurrentEncoding
        {
            get
            {
                CheckInstance();
                return _reader.CurrentEncoding;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Marks the instance disposed before anything else, so every later member call throws
        /// through CheckInstance and a repeated Dispose or Close is a no-op.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            if (disposing && (_reader != null))
            {
                if (_closable)
                {
                    _reader.Close();
                }
                _reader = null;
            }
        }
        public bool EndOfRows
        {
            get
            {
                CheckInstance();
                // The reader may already be at its end while the first row is still held, so both
                // conditions are needed.
                return _reader.EndOfStream && (_firstRow == null);
            }
        }
        /// <summary>
        /// As an iterator, this method runs nothing, not even CheckInstance, until enumeration
        /// starts.
        /// </summary>
        public IEnumerable<CsvRow> EnumerateRows()
        {
            CheckInstance();
            while (!EndOfRows)
            {
                yield return ReadRow();
            }
        }
        /// <summary>
        /// Past the last row this throws EndOfStreamException rather than returning null, so
        /// callers should test EndOfRows first.
        /// </summary>
        public CsvRow ReadRow()
        {
            CheckInstance();
            if (EndOfRows)
            {
                throw new EndOfStreamException();
            }
            else if (_firstRow == null)
            {
                var rowValues = new List<string>(_stream.EnumerateRowValues(false));
                return new CsvRow(_columns, rowValues, ++_rowCount);
            }
            else
            {
                var firstRow = _firstRow;
                _firstRow = null;
                return firstRow;
            }
        }
        #endregion
    }
}
