/*
 * Reads mapped property values from a CSV data reader. When a column is absent, an optional
 * mapping yields the property type's default, and any other mapping fails with a message naming
 * class, property and table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivimex.Data.Mapping;

namespace Mivimex.Data
{
	class CsvDataReaderValueProvider : DataReaderValueProvider
	{
		public CsvDataReaderValueProvider(Type type, CsvDataReader dataReader)
			: base(dataReader)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			_csvTableMapping = CsvTableMapping.GetMapping(type);

			// Types without a CSV table mapping, a table name or column mappings are refused here,
			// so GetValue can rely on them.
			if (_csvTableMapping == null || _csvTableMapping.TableName == null)
				throw new ArgumentException("Mapping de la table Csv manquant.", type.Name);

			_csvColumnMappings = _csvTableMapping.ColumnMappings;

			if (_csvColumnMappings.Count == 0)
				throw new ArgumentException("Mapping des colonnes Csv manquant.", type.Name);

			_type = type;
		}

		public override object GetValue(string name)
		{
			try
			{
				return _dataReader[name];
			}
			catch (IndexOutOfRangeException e)
			{
				// The lookup matches the property name, not the column name.
				CsvColumnMapping cm = _csvColumnMappings.First(cm2 => cm2.PropertyName.Equals(name));

				if (cm.CsvOptional)
					return cm.PropertyType.GetDefault();

				var s = string.Format("La colonne mappée {0}.{1} est introuvable dans {2}.",
					_csvTableMapping.ClassName, cm.PropertyName, _csvTableMapping.TableName);
				throw new Exception(s, e);
			}
		}

		private Type _type;
		private CsvTableMapping _csvTableMapping;
		private IList<CsvColumnMapping> _csvColumnMappings;
	}
}
