using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente une variété de culture principale.
	/// </summary>
	[DbTable, CsvTable(Name="VARIETE.tsv"), JsonTable(Name="CropVarieties")]
	public class CultureVariete
	{
		/// <summary>
		/// Obtient ou définit l'identifiant de la culture.
		/// </summary>
		[DbColumn, CsvColumn(Name = "ID_CULTURE"), JsonColumn(Name="CropId")]
		public string IDCulture { get; set; }

		/// <summary>
		/// Obtient ou définit l'identifiant.
		/// </summary>
		[DbColumn, CsvColumn(Name = "ID"), JsonColumn(Name="VarietyId")]
		public string IDVariete { get; set; }

		/// <summary>
		/// Obtient ou définit le nom.
		/// </summary>
		[CsvColumn] 
		public string Nom { get; set; }
	}
}
