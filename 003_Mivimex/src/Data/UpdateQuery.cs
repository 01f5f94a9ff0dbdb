/*
 * Builds the UPDATE command text for a mapped type, choosing which column mappings take part.
 * Non-key columns come first and primary-key columns are appended last. GetColumnMappings returns
 * that same list, so the parameter order always matches the list the text was built from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivimex.Data.Mapping;
namespace Mivimex.Data
{
    internal class UpdateQuery : ActionQuery
    {
        private List<DbColumnMapping> _columnMappings;
        public UpdateQuery(Type type, IDataReader dataReader)
            : base(type, dataReader)
        {
            // An update needs a key to identify rows, so a type without primary-key mappings is
            // rejected.
            if (TableMapping.PrimaryKeyMappings.Count == 0)
            {
                throw new ArgumentException("Mapping de la clé primaire SqlCe manquant.", type.Name);
            }
            if (dataReader is CsvDataReader)
            {
                var csvTableMapping = CsvTableMapping.GetMapping(type);
                // For CSV input, only non-key columns whose property is also mapped in the CSV
                // table are updated. For example, SQL columns Id (key), Name and Price with only
                // Name in the CSV give [Name, Id].
                _columnMappings = (from sqlCol in TableMapping.ColumnMappings
                                   where !sqlCol.ColumnPrimaryKey
                                   join csvCol in csvTableMapping.ColumnMappings on sqlCol.PropertyName equals csvCol.PropertyName
                                   select sqlCol).ToList();
                _columnMappings.AddRange(TableMapping.ColumnMappings.Where(cm => cm.ColumnPrimaryKey));
                if (_columnMappings.Count == 0)
                {
                    throw new ArgumentException("Mapping SqlCe et Csv incompatible.", type.Name);
                }
            }
            else
            {
                _columnMappings = TableMapping.ColumnMappings.Where(cm => !cm.ColumnPrimaryKey).ToList();
                _columnMappings.AddRange(TableMapping.ColumnMappings.Where(cm => cm.ColumnPrimaryKey));
            }
            CommandText = SqlTextHelper.Update(type, _columnMappings);
        }
        protected override IList<DbColumnMapping> GetColumnMappings()
        {
            return _columnMappings;
        }
    }
}
