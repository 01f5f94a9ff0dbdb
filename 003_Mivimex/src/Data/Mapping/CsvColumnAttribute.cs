using System;

namespace Mivimex.Data.Mapping
{
	/// <summary>
	/// Représente une colonne de table de base de données Csv.
	/// </summary>
	public class CsvColumnAttribute : ColumnAttribute
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="CsvColumnAttribute" />.
		/// </summary>
		public CsvColumnAttribute()
		{
			// Computed and Optional are copied into CsvComputed and CsvOptional of the column
			// mapping. Parser is used only if it derives from CsvParser and has a public
			// parameterless constructor.
			Computed = false;
			Optional = false;
			Parser = null;
		}

		/// <summary>
		/// Obtient ou définit une valeur indiquant si la colonne est calculée.
		/// 
		/// Si <c>true</c>, la valeur ne sera pas transmise,
		/// et permettra de modifier des expressions cibles.
		/// </summary>
		public bool Computed { get; set; }

		/// <summary>
		/// Obtient ou définit une valeur indiquant si la colonne est facultative.
		/// 
		/// Si <c>true</c>, la valeur par défaut du type mappé sera utilisé 
		/// lorsque la valeur ne sera pas transmise.
		/// </summary>
		public bool Optional { get; set; }

		/// <summary>
		/// Obtient ou définit le type du parseur de la valeur.
		/// </summary>
		public Type Parser { get; set; }
	}
}
