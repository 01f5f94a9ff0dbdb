using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente une culture principale.
	/// </summary>
	[DbTable, CsvTable(Name = "CULTURE.tsv"), JsonTable(Name="Crops")]
	public class Culture
	{
		/// <summary>
		/// Obtient ou définit l'identifiant.
		/// </summary>
		[DbColumn, CsvColumn, JsonColumn(Name="Id")]
		public string ID { get; set; }

		/// <summary>
		/// Obtient ou définit le nom.
		/// </summary>
		[DbColumn(Size = 30), CsvColumn, JsonColumn(Name="Name")]
		public string Nom { get; set; }

		/// <summary>
		/// Obtient ou définit l'identifiant de l'espèce botanique.
		/// </summary>
		[DbColumn, CsvColumn(Name = "BOTANICAL_SPECIES_ID", Optional = true), JsonColumn(Name="BotanicalSpeciesId")]
		public string IDEspeceBotanique { get; set; }

		/// <summary>
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			// BOTANICAL_SPECIES_ID is optional, so CULTURE.tsv files without that column are still
			// read.
			Culture item = obj as Culture;
			if (item == null) return false;
			return String.Equals(ID, item.ID);
		}

		/// <summary>
		/// Sert de fonction de hachage dans les algorithmes de hachage.
		/// </summary>
		public override int GetHashCode()
		{
			// A null ID hashes to 0, which keeps the hash consistent with Equals.
			if (ID != null) return ID.GetHashCode();
			return default(int);
		}

		/// <summary>
		/// Retourne une chaîne qui représente l'objet actuel.
		/// </summary>
		public override string ToString()
		{
			return Nom ?? String.Empty;
		}
	}
}
