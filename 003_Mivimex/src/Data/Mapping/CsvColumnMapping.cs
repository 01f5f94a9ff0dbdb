using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Mivimex.Data.Mapping
{
	/// <summary>
	/// Définition de mapping entre une colonne Csv et une propriété d'objet.
	/// </summary>
	public class CsvColumnMapping : ColumnMapping
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="CsvColumnMapping" />.
		/// </summary>
		/// <param name="columnName">Nom de la colonne dans la base de données.</param>
		public CsvColumnMapping(string columnName)
			: base(columnName)
		{
			// Built from a name alone, the column is neither computed nor optional and has no
			// parser.
			CsvOptional = false;
		}

		/// <summary>
		/// Initialise une nouvelle instance de <see cref="CsvColumnMapping" />.
		/// </summary>
		/// <param name="property">Propriété associée.</param>
		/// <param name="columnAttribute">Définition de mapping de colonne.</param>
		public CsvColumnMapping(PropertyInfo property, CsvColumnAttribute columnAttribute)
			: base(property, columnAttribute)
		{
			if (columnAttribute == null)
				throw new ArgumentNullException("columnAttribute");

			CsvComputed = columnAttribute.Computed;
			CsvOptional = columnAttribute.Optional;

			// Obtient l'instance du parseur à utiliser.

			if (columnAttribute.Parser != null && columnAttribute.Parser.IsSubclassOf(typeof(CsvParser)))
			{
				// The parser type must derive from CsvParser, not be CsvParser itself, and must
				// have a public parameterless constructor. Otherwise CsvParser stays null and no
				// error is raised.
				ConstructorInfo constructor = columnAttribute.Parser.GetConstructor(new Type[0]);

				if (constructor != null)
					CsvParser = (CsvParser)constructor.Invoke(new object[0]);
			}
		}

		/// <summary>
		/// Obtient une valeur indiquant si la colonne est calculée.
		/// Si <c>true</c>, valeur non transmise dans le flux de données.
		/// </summary>
		public bool CsvComputed { get; private set; }

		/// <summary>
		/// Obtient une valeur indiquant si la colonne est facultative.
		/// Si <c>true</c>, valeur par défaut du type mappé utilisée si colonne introuvable.
		/// </summary>
		public bool CsvOptional { get; private set; }

		/// <summary>
		/// Obtient le parseur de valeur Csv à utiliser.
		/// </summary>
		public CsvParser CsvParser { get; private set; }

		/// <summary>
		/// Obtient la collection des mappings de colonnes spécifiés pour l'objet.
		/// </summary>
		/// <param name="type">Type de l'objet.</param>
		public static ReadOnlyCollection<CsvColumnMapping> GetMappings(Type type)
		{
			return ColumnMapping<CsvColumnMapping, CsvColumnAttribute>.GetMappings(type);
		}

		/// <summary>
		/// Obtient la collection des mappings de colonnes de clé primaire spécifiés pour l'objet.
		/// </summary>
		/// <param name="type">Type de l'objet.</param>
		public static ReadOnlyCollection<CsvColumnMapping> GetPrimaryKeyMappings(Type type)
		{
			return ColumnMapping<CsvColumnMapping, CsvColumnAttribute>.GetPrimaryKeyMappings(type);
		}
	}
}
