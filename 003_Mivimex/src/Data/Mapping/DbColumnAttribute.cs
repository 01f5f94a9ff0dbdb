namespace Mivimex.Data.Mapping
{
	/// <summary>
	/// Spécifie les mappings des colonnes SQL Server.
	/// </summary>
	public class DbColumnAttribute : ColumnAttribute
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="DbColumnAttribute" />.
		/// </summary>
		public DbColumnAttribute()
		{
			// Size stays at -1 unless the attribute usage sets it.
			Size = -1;
		}

		/// <summary>
		/// Taille de la colonne (pour les colonnes de taille variable).
		/// </summary>
		public int Size { get; set; }
	}
}
