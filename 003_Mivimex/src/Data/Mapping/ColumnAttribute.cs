using System;

namespace Mivimex.Data.Mapping
{
	/// <summary>
	/// Représente une colonne de table de base de données.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public abstract class ColumnAttribute : Attribute
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="ColumnAttribute" />.
		/// </summary>
		protected ColumnAttribute()
		{
			// Derived attributes inherit this usage: properties only, at most one of each kind per
			// property, though different kinds may be combined.
			Name = null;
			PrimaryKey = false;
		}

		/// <summary>
		/// Obtient ou définit le nom de la colonne.
		/// </summary>
		/// <returns>Nom de la colonne.</returns>
		public string Name { get; set; }

		/// <summary>
		/// Obtient ou définit une valeur indiquant si la colonne fait partie de la clé primaire.
		/// </summary>
		public bool PrimaryKey { get; set; }
	}
}
