/*
 * Builds the INSERT text for a mapped type through SqlTextHelper and chooses which database column
 * mappings take part based on the kind of reader that supplies the rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Mivimex.Data
{
    internal class InsertQuery : ActionQuery
    {
        private List<Mivimex.Data.Mapping.DbColumnMapping> _columnMappings;

        public InsertQuery(Type type, IDataReader dataReader)
            : base(type, dataReader)
        {
            // For a CsvDataReader, only database columns whose property also has a CSV mapping are
            // kept; they are joined on property name and keep the database mapping's order.
            if (dataReader is CsvDataReader)
            {
                Mivimex.Data.Mapping.CsvTableMapping csvTableMapping = Mivimex.Data.Mapping.CsvTableMapping.GetMapping(type);

                _columnMappings = TableMapping.ColumnMappings.Join(csvTableMapping.ColumnMappings,
                                                                   sqlCol => sqlCol.PropertyName,
                                                                   csvCol => csvCol.PropertyName,
                                                                   (sqlCol, csvCol) => sqlCol).
                    ToList();

                // With no shared property there is nothing to insert, so construction fails.
                if (_columnMappings.Count == 0)
                {
                    throw new System.ArgumentException("Mapping SqlCe et Csv incompatible.", type.Name);
                }
            }
            else
            {
                _columnMappings = TableMapping.ColumnMappings.ToList();
            }

            base.CommandText = SqlTextHelper.Insert(type, _columnMappings);
        }

        /// <summary>
        /// Returns the same list that CommandText was built from.
        /// </summary>
        protected override System.Collections.Generic.IList<Mivimex.Data.Mapping.DbColumnMapping> GetColumnMappings()
        {
            return _columnMappings;
        }
    }
}
