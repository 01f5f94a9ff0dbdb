/*
 * Builds database parameter values from an object's mapped properties. The constructor looks up
 * the table mapping for the type and rejects types that have no table name or no column mappings.
 * The constructor that takes a data reader also creates the value provider. Each subclass picks
 * its columns through GetColumnMappings, and ParameterValues reads each column's property from the
 * provider, then converts it for the database.
 */
namespace Mivimex.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Mivimex.Data;
    using Mivimex.Data.Mapping;


    internal abstract class ActionQuery : IDisposable
    {
        private ValueProvider _valueProvider;


        protected ActionQuery(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            this.TableMapping = DbTableMapping.GetMapping(type);

            if (this.TableMapping == null || this.TableMapping.TableName == null)
            {
                throw new ArgumentException("Mapping de la table SqlCe manquant.", type.Name);
            }

            if (this.TableMapping.ColumnMappings.Count == 0)
            {
                throw new ArgumentException("Mapping des colonnes SqlCe manquant.", type.Name);
            }
        }


        public ActionQuery(Type type, IDataReader dataReader) : this(type)
        {
            // ParameterValues needs this provider whenever the column list is not empty, so only
            // this constructor leaves an instance ready to produce values.
            _valueProvider = ValueProvider.Create(type, dataReader);
        }


        public string CommandText { get; protected set; }


        /// <summary>
        /// Retourne une copie des paramètres passés à la requête.
        /// </summary>
        /// <remarks>
        /// Ne génére pas d'exception si la liste des paramètres de la requête est vide.
        /// </remarks>
        public object[] ParameterValues
        {
            get
            {
                IList<DbColumnMapping> columnsMappings = GetColumnMappings();

                if (columnsMappings == null || columnsMappings.Count == 0)
                {
                    // A null or empty column list yields an empty array before the provider is
                    // touched.
                    return new object[0];
                }

                object[] values = new object[columnsMappings.Count];

                for (int i = 0; i < values.Length; i++)
                {
                    DbColumnMapping cm = columnsMappings[i];
                    // Slot i follows column i, so columns [Id, Name] give [converted Id, converted
                    // Name].
                    object          v  = _valueProvider.GetValue(cm.PropertyName);

                    values[i] = DataHelper.ConvertToDbType(v, cm);
                }

                return values;
            }
        }


        protected abstract IList<DbColumnMapping> GetColumnMappings();


        //
        // Informations de schéma
        //

        public DbTableMapping TableMapping { get; protected set; }

        public void Dispose()
        {
            // Only the provider is cleared; TableMapping and CommandText stay readable.
            _valueProvider = null;
        }
    }
}
