/*
 * Builds the command text of a delete query for a mapped type. The reader-based constructor
 * requires at least one primary-key mapping and copies those mappings, so the text is built with
 * SqlTextHelper.Delete(type, keys). The type-only constructor leaves the list null, so the
 * single-argument Delete(type) is used. GetColumnMappings returns that same list, or null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Mivimex.Data
{
    /// <summary>
    /// Objet de création de requêtes de suppresion.
    /// </summary>
    internal class DeleteQuery : ActionQuery
    {
        /// <summary>
        /// Clés primaires.
        /// </summary>
        private List<Mapping.DbColumnMapping> _columnMappings;

        /// <summary>
        /// Constructeur.
        /// </summary>
        public DeleteQuery(Type type)
            : base(type)
        {
            _columnMappings = null;
            BuildCommandText(type);
        }
        /// <summary>
        /// Constructeur.
        /// </summary>
        public DeleteQuery(Type type, IDataReader dataReader)
            : base(type, dataReader)
        {
            if (TableMapping.PrimaryKeyMappings.Count == 0)
            {
                // La suppression avec une configuration sans clé primaire est impossible
                throw new ArgumentException("Mapping de la clé primaire SqlCe manquant.", type.Name);
            }

            // Must be assigned before BuildCommandText, which takes the keyless overload while the
            // list is null or empty.
            _columnMappings = TableMapping.PrimaryKeyMappings.ToList<Mapping.DbColumnMapping>();

            BuildCommandText(type);
        }

        private void BuildCommandText(Type type)
        {
            if (_columnMappings == null || _columnMappings.Count == 0)
            {
                CommandText = SqlTextHelper.Delete(type);
                return;
            }
            CommandText = SqlTextHelper.Delete(type, _columnMappings);
        }

        protected override IList<Mapping.DbColumnMapping> GetColumnMappings()
        {
            return _columnMappings;
        }
    }
}
