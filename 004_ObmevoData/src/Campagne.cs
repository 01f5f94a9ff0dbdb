using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente une campagne.
	/// </summary>
	[DbTable, CsvTable(Name = "CAMPAGNE.tsv"), JsonTable(Name="Campaigns")]
	public class Campagne
	{
		/// <summary>
		/// Obtient ou définit l'identifiant.
		/// </summary>
		[DbColumn, CsvColumn, JsonColumn(Name="Id")]
		public string ID { get; set; }

		/// <summary>
		/// Obtient ou définit le nom.
		/// </summary>
		[DbColumn(Size = 20), CsvColumn, JsonColumn(Name="Name")]
		public string Nom { get; set; }

		/// <summary>
		/// Obtient ou définit une valeur indiquant si la campagne est courante.
		/// </summary>
		[DbColumn, CsvColumn(Parser=typeof(BooleanCsvParser)), JsonColumn(Name="Current")]
		public bool Courante { get; set; }

		/// <summary>
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Identity rests on ID alone, unlike Appro. The ID column is not marked as a primary
			// key here. Courante is read through BooleanCsvParser.
			Campagne item = obj as Campagne;
			if (item == null) return false;
			return String.Equals(ID, item.ID);
		}

		/// <summary>
		/// Sert de fonction de hachage dans les algorithmes de hachage.
		/// </summary>
		public override int GetHashCode()
		{
			// A null ID hashes to 0, which matches Equals for two null IDs.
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
