/*
 * Presents an array or generic collection as a forward-only DbDataReader whose columns are the
 * element type's properties, read through TypeDescriptor. An optional list of column mappings
 * narrows and renames the columns. _ordinals turns a reader ordinal into a property index,
 * _mappings supplies column names, and _mappedOrdinals turns a column name back into a reader
 * ordinal; SetMappings keeps all three index-aligned. Every value getter reads from the current
 * element of the single shared enumerator, so values are only meaningful after Read has returned
 * true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivimex.Csv;

namespace Mivimex.Data
{
    internal class EnumerableDataReader :
        System.Data.Common.DbDataReader
    {
        // Miembros 

        /// <summary>
        /// Tipo proporcionado por la propiedad IEnumerable<T>.
        /// </summary>
        private Type _type;
        /// <summary>
        /// Propiedades de <see cref="_type"/>.
        /// </summary>
        private System.ComponentModel.PropertyDescriptorCollection _properties;
        /// <summary>
        /// Enumerador de la colección proporcionada en el constructor.
        /// </summary>
        private System.Collections.IEnumerator _enumerator;
        /// <summary>
        /// Índice original de las propiedades mapeadas. De forma natural el índice de una propiedad mapeada no corresponde al índice básico en <see cref="_properties"/>. Se necesita una lista de correspondencia si no todas las propiedades están mapeadas en <see cref="_properties"/>. (Mapeadas: Del objeto al datareader).
        /// </summary>
        private List<int> _ordinals;
        /// <summary>
        /// Mapeo entre datos del objeto y del DataReader.
        /// </summary>
        private List<Mapping.ColumnMapping> _mappings;
        /// <summary>
        /// Índices del DataReader por índices de mapeos de <see cref="_mappings"/>. Los datos de búsquedas ya están mapeados por le objeto (nombre de columnas). Necesidad de corresponder con los índices de <see cref="_mappings"/>.
        /// </summary>
        private Dictionary<string, int> _mappedOrdinals;
        /// <summary>
        /// Indica si se debe devolver filas.
        /// </summary>
        private bool _hasRows;
        /// <summary>
        /// Filas afectadas
        /// </summary>
        private int _rowsAffected = -1;

        // Crear

        public EnumerableDataReader(System.Collections.IEnumerable collection) :
            this(collection, null) { }

        public EnumerableDataReader(System.Collections.IEnumerable collection, System.Collections.Generic.IList<Mapping.ColumnMapping> mappings)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            // The element type comes from the collection's runtime type: an Order[] or a
            // List<Order> both give Order, since only the first generic argument is taken. A
            // non-generic, non-array collection such as ArrayList is rejected.
            Type collectionType = collection.GetType();

            if (collectionType.IsArray)
            {
                _type = collectionType.GetElementType();
            }
            else if (collectionType.IsGenericType)
            {
                _type = collectionType.GetGenericArguments()[0];
            }
            else
            {
                throw new ArgumentException("La collection doit dériver de IEnumerable<>.", "collection");
            }

            _properties = System.ComponentModel.TypeDescriptor.GetProperties(_type);
            _enumerator = collection.GetEnumerator();
            // HasRows is fixed here from the element count, before any Read, and does not change
            // as rows are consumed; only NextResult clears it.
            _hasRows = collection.Cast<object>().Count<object>() != 0;

            SetMappings(mappings);
        }

        // Comunes

        /// <summary>
        /// Comprueba <paramref name="mappedOrdinal"/>que se mueve en el rango del objeto.
        /// </summary>
        /// <exception cref="IndexOutOfRangeException">Si no se verifica correctamente.</exception>
        private void CheckMappedOrdinal(int mappedOrdinal)
        {
            // Valid mapped ordinals run from 0 to _ordinals.Count - 1; with two mappings, 0 and 1
            // pass and 2 throws.
            if (mappedOrdinal < 0 || mappedOrdinal > _ordinals.Count - 1)
            {
                throw new IndexOutOfRangeException();
            }
        }
        /// <summary>
        /// Verifica que el índice indicado se encuentre en el rango del tipo de la colección.
        /// </summary>
        /// <exception cref="IndexOutOfRangeException">Si no se verifica correctamente.</exception>
        private void CheckOrdinal(int ordinal)
        {
            if (ordinal < 0 || ordinal > _properties.Count - 1)
            {
                throw new IndexOutOfRangeException();
            }
        }
        /// <summary>
        /// Devuelve la propiedad indicada
        /// </summary>
        private System.ComponentModel.PropertyDescriptor GetProperty(int ordinal)
        {
            // With mappings, the reader ordinal is first translated to the property index, and
            // that index is then checked against the full property list.
            if (_ordinals != null)
            {
                CheckMappedOrdinal(ordinal);
                ordinal = _ordinals[ordinal];
            }

            CheckOrdinal(ordinal);

            return _properties[ordinal];
        }
        /// <summary>
        /// Establece mapeados si hay detalles en la coleción de entrada.
        /// </summary>
        public void SetMappings(System.Collections.Generic.IList<Mapping.ColumnMapping> mappings)
        {
            if (mappings == null || mappings.Count == 0)
            {
                _ordinals = null;
                _mappings = null;
                _mappedOrdinals = null;
                return;
            }
            // From here the lists are non-null even if no mapping matches, in which case the
            // reader exposes zero columns instead of every property.
            _ordinals = new List<int>();
            _mappings = new List<Mapping.ColumnMapping>();
            _mappedOrdinals = new Dictionary<string, int>();

            // Mappings naming no property of the element type are skipped, so the kept ones are
            // renumbered without gaps. With properties Id (0), Name (1), Price (2) and mappings
            // Price to PRIX, Foo to X, Id to ID, the result is _ordinals [2, 0], column names PRIX
            // and ID, and _mappedOrdinals {PRIX: 0, ID: 1}. A repeated column name makes
            // Dictionary.Add throw ArgumentException.
            foreach (Mapping.ColumnMapping mapping in mappings)
            {
                var descriptor = _properties[mapping.PropertyName];
                var i = descriptor != null ? _properties.IndexOf(descriptor) : -1;

                if (i != -1)
                {
                    _ordinals.Add(i);
                    _mappings.Add(mapping);
                    _mappedOrdinals.Add(mapping.ColumnName, _mappings.Count - 1);
                }
            }
        }

        // Sistema

        public override void Close()
        {
            // Nulling the enumerator is what makes IsClosed report true.
            _type = null;
            _enumerator = null;
            _properties = null;
        }
        public override int Depth
        {
            get { return 0; }
        }
        public override int FieldCount
        {
            get
            {
                if (_ordinals != null)
                {
                    return _ordinals.Count;
                }

                return _properties.Count;
            }
        }

        // Valeurs

        public override bool GetBoolean(int ordinal)
        {
            // The typed getters unbox directly, so the property type must match exactly: GetInt32
            // on a long property throws InvalidCastException. A null value makes the value-type
            // getters throw NullReferenceException.
            return (bool)GetValue(ordinal);
        }
        public override byte GetByte(int ordinal)
        {
            return (byte)GetValue(ordinal);
        }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException();
        }
        public override char GetChar(int ordinal)
        {
            return (char)GetValue(ordinal);
        }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            throw new NotSupportedException();
        }
        public override string GetDataTypeName(int ordinal)
        {
            return GetProperty(ordinal).PropertyType.FullName;
        }
        public override DateTime GetDateTime(int ordinal)
        {
            return (DateTime)GetValue(ordinal);
        }
        public override decimal GetDecimal(int ordinal)
        {
            return (decimal)GetValue(ordinal);
        }
        public override double GetDouble(int ordinal)
        {
            return (double)GetValue(ordinal);
        }
        public override System.Collections.IEnumerator GetEnumerator()
        {
            // DbEnumerator drives this reader through Read, so enumerating it consumes the same
            // rows.
            return new System.Data.Common.DbEnumerator(this);
        }
        public override Type GetFieldType(int ordinal)
        {
            return GetProperty(ordinal).PropertyType;
        }
        public override float GetFloat(int ordinal)
        {
            return (float)GetValue(ordinal);
        }
        public override Guid GetGuid(int ordinal)
        {
            return (Guid)GetValue(ordinal);
        }
        public override short GetInt16(int ordinal)
        {
            return (short)GetValue(ordinal);
        }
        public override int GetInt32(int ordinal)
        {
            return (int)GetValue(ordinal);
        }
        public override long GetInt64(int ordinal)
        {
            return (long)GetValue(ordinal);
        }
        public override string GetName(int ordinal)
        {
            // Mapped readers report the mapping's column name, others the property name.
            if (_mappings != null)
            {
                CheckMappedOrdinal(ordinal);
                return _mappings[ordinal].ColumnName;
            }
            CheckOrdinal(ordinal);
            return _properties[ordinal].Name;
        }
        public override int GetOrdinal(string name)
        {
            // With mappings, name lookup uses the column names, compared with the dictionary's
            // default case-sensitive comparer; without mappings it goes through the property
            // collection. Unknown names throw IndexOutOfRangeException either way, which
            // DataReaderValueProvider turns into its column-not-found message.
            if (_mappedOrdinals != null)
            {
                if (_mappedOrdinals.ContainsKey(name))
                {
                    return _mappedOrdinals[name];

                }
                throw new IndexOutOfRangeException(name);
            }

            var descriptor = _properties[name];
            if (descriptor != null)
            {
                return _properties.IndexOf(descriptor);
            }
            throw new IndexOutOfRangeException(name);
        }
        public override System.Data.DataTable GetSchemaTable()
        {
            return null;
        }
        public override string GetString(int ordinal)
        {
            return (string)GetValue(ordinal);
        }
        public override object GetValue(int ordinal)
        {
            // Reads the property from the current element, so it depends on Read having positioned
            // the enumerator.
            return GetProperty(ordinal).GetValue(_enumerator.Current);
        }
        public override int GetValues(object[] values)
        {
            // Fills at most FieldCount slots: a five-slot array against three columns gets three
            // values and returns 3.
            int count = Math.Min(values.Length, FieldCount);

            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }
        public override bool HasRows
        {
            get { return _hasRows; }
        }
        public override bool IsClosed
        {
            get { return _enumerator == null; }
        }
        public override bool IsDBNull(int ordinal)
        {
            // Only a null property value counts as a database null; a property holding
            // DBNull.Value would not.
            return GetValue(ordinal) == null;
        }
        public override bool NextResult()
        {
            // There is a single result set; moving past it also makes HasRows false.
            _hasRows = false;
            return false;
        }
        public override bool Read()
        {
            if (!_enumerator.MoveNext())
                return false;
            // RecordsAffected stays -1 until the first successful Read, then counts rows read:
            // after three Reads it is 3. A Read past the end leaves it unchanged.
            if (_rowsAffected == -1)
            {
                _rowsAffected = 1;
            }
            else
            {
                _rowsAffected++;
            }
            return true;
        }
        public override int RecordsAffected
        {
            get { return _rowsAffected; }
        }

        // Obtener o establecer

        public override object this[string name]
        {
            // Resolves the name through GetOrdinal, so mapped column names apply here too.
            get { return GetValue(GetOrdinal(name)); }
        }
        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }
    }
}
