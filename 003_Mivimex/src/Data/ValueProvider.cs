/*
 * Turns a data reader into a source of values looked up by column name, choosing the provider
 * class from the reader's runtime type. Create checks its arguments and that the reader is open.
 * It then picks a CSV-specific or enumerable-specific provider when the reader is one of those,
 * and otherwise the general DataReaderValueProvider, which reads by name through the reader's
 * indexer.
 */
using System;
using System.Data;
using Mivimex.Csv;
using Mivimex.Data.Mapping;

namespace Mivimex.Data
{
    internal abstract class ValueProvider
    {
        public abstract object GetValue(string name);

        #region Creation

        /// <summary>
        /// Crée un fournisseur de valeurs.
        /// </summary>
        public static ValueProvider Create(Type type, IDataReader dataReader)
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
            if (dataReader is CsvDataReader)
            {
                return new CsvDataReaderValueProvider(type, (CsvDataReader)dataReader);
            }
            if (dataReader is EnumerableDataReader)
            {
                return new EnumerableDataReaderValueProvider(type, (EnumerableDataReader)dataReader);
            }
            return new DataReaderValueProvider(dataReader);
        }

        #endregion
    }

    internal class DataReaderValueProvider : ValueProvider
    {
        #region Miembros

        protected IDataReader _dataReader;

        #endregion

        #region Creation

        /// <summary>
        /// Crée un fournisseur de valeurs à base de IDataReader.
        /// </summary>
        public DataReaderValueProvider(IDataReader dataReader)
        {
            if (dataReader == null)
            {
                throw new ArgumentNullException("dataReader");
            }
            if (dataReader.IsClosed)
            {
                throw new ArgumentException("Lecteur de données fermé.", "dataReader");
            }
            // The reader is kept by reference; GetValue reads whichever row it is currently on, so
            // the caller advances it.
            _dataReader = dataReader;
        }

        #endregion

        /// <summary>
        /// Extrae el valor de la propiedad indicada.
        /// </summary>
        public override object GetValue(string name)
        {
            // An unknown column surfaces from the indexer as IndexOutOfRangeException. It is
            // rewrapped in a plain Exception whose message names the column, keeping the original
            // as the inner exception; other exceptions pass through unchanged.
            try
            {
                return _dataReader[name];
            }
            catch (IndexOutOfRangeException indexOutEx)
            {
                string message = string.Format("La colonne {0} est introuvable dans le IDataReader.", name);
                throw new Exception(message, indexOutEx);
            }
        }
    }
}
