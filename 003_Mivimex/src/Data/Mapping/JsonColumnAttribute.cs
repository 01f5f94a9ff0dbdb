namespace Mivimex.Data.Mapping
{
	/// <summary>
	/// Représente une colonne de table de base de données JSON.
	/// </summary>
	public class JsonColumnAttribute : ColumnAttribute
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="JsonColumnAttribute" />.
		/// </summary>
		public JsonColumnAttribute()
		{
		}
	}
}
