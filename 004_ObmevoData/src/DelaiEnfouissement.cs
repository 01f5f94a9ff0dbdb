using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente un delai d'enfouissement.
	/// </summary>
	[DbTable, CsvTable(Name = "DELAI_ENFOUISSEMENT.tsv"), JsonTable(Name="BuryingDelays")]
	public class DelaiEnfouissement
	{
		/// <summary>
		/// Obtient un objet delai vide.
		/// </summary>
		public static readonly DelaiEnfouissement Vide = new DelaiEnfouissement { ID = string.Empty };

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
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Vide has an empty ID, so it equals any delay with an empty ID but not one whose ID
			// is null.
			DelaiEnfouissement item = obj as DelaiEnfouissement;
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
