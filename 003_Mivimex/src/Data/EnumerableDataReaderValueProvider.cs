/*
 * Reads property values by name from an enumerable data reader, rethrowing an unknown name as an
 * exception that names the type and the property.
 */
using System;

namespace Mivimex.Data
{
	class EnumerableDataReaderValueProvider : DataReaderValueProvider
	{
		public EnumerableDataReaderValueProvider(Type type, EnumerableDataReader dataReader)
			: base(dataReader)
		{
			if (type == null)
				throw new ArgumentNullException("type");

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
				var s = string.Format("La propriété {0}.{1} est introuvable.", _type.Name, name);
				throw new Exception(s, e);
			}
		}

		private Type _type;
	}
}
