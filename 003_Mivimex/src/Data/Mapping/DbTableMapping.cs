using System;
using System.Collections.ObjectModel;

namespace Mivimex.Data.Mapping
{
	/// <summary>
	/// Built by reflection through TableMapping&lt;DbTableMapping, DbTableAttribute&gt;, which
	/// needs this exact (Type, DbTableAttribute) constructor. Obtain instances through GetMapping
	/// so they are cached.
	/// </summary>
	public class DbTableMapping : TableMapping
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="DbTableMapping" />
		/// avec les valeurs de pèrefèrence.
		/// </summary>
		/// <param name="type">Type de classe mappée à la table.</param>
		/// <param name="tableAttribute">Définition de mapping de table.</param>
		public DbTableMapping(Type type, DbTableAttribute tableAttribute)
			: base(type)
		{
			if (tableAttribute == null)
				throw new ArgumentNullException("tableAttribute");

			// Without an explicit name the table takes the class name, so a class Customer maps to
			// table Customer.
			TableName = tableAttribute.Name ?? type.Name;
		}

		/// <summary>
		/// Obtient les mappings de colonnes de table.
		/// </summary>
		public ReadOnlyCollection<DbColumnMapping> ColumnMappings
		{
			get { return DbColumnMapping.GetMappings(ClassType); }
		}

		/// <summary>
		/// Obtient les mappings de colonnes de clé primaire de table.
		/// </summary>
		public ReadOnlyCollection<DbColumnMapping> PrimaryKeyMappings
		{
			get { return DbColumnMapping.GetPrimaryKeyMappings(ClassType); }
		}

		/// <summary>
		/// Définit le mapping entre une classe et une table souce de base de données.
		/// </summary>
		/// <param name="type">Type de classe.</param>
		/// <returns>Définition de mapping de table.</returns>
		public static DbTableMapping GetMapping(Type type)
		{
			// Returns null for a type without DbTableAttribute.
			return TableMapping<DbTableMapping, DbTableAttribute>.GetMapping(type);
		}
	}
}
