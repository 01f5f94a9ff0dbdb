using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente un stade végétatif propre à la culture principale.
	/// </summary>
	[DbTable, CsvTable(Name = "STADE_VEGETATIF.tsv"), JsonTable(Name="CropVegetativeStages")]
	public class CultureStadeVegetatif
	{
		/// <summary>
		/// Obtient ou définit l'identifiant de la culture.
		/// </summary>
		[DbColumn, CsvColumn(Name = "ID_CULTURE"), JsonColumn(Name="CropId")]
		public string IDCulture { get; set; }

		/// <summary>
		/// Obtient ou définit l'identifiant.
		/// </summary>
		[DbColumn, CsvColumn(Name = "ID"), JsonColumn(Name="VegetativeStageId")]
		public string IDStadeVegetatif { get; set; }

		/// <summary>
		/// Obtient ou définit le nom.
		/// </summary>
		[CsvColumn] 
		public string Nom { get; set; }
	}
}
