using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente une cible.
	/// </summary>
	[DbTable, CsvTable(Name = "CIBLE.tsv"), JsonTable(Name="Targets")]
	public class Cible
	{
		/// <summary>
		/// Obtient un objet cible null.
		/// </summary>
		public static readonly Cible Vide = new Cible {ID = string.Empty};

		/// <summary>
		/// Obtient ou définit l'identifiant.
		/// </summary>
		[DbColumn, CsvColumn, JsonColumn(Name="Id")]
		public string ID { get; set; }

		/// <summary>
		/// Obtient ou définit l'identifiant de la famille.
		/// </summary>
		[DbColumn, CsvColumn(Name = "ID_FAMILLE_CIBLE"), JsonColumn(Name="FamilyId")]
		public string IDFamille { get; set; }

		/// <summary>
		/// Obtient ou définit le nom.
		/// </summary>
		[DbColumn(Size = 40), CsvColumn, JsonColumn(Name="Name")]
		public string Nom { get; set; }

		/// <summary>
		/// Obtient ou définit l'ordre d'affichage.
		/// </summary>
		[DbColumn]
		public int Ordre { get; set; }

		/// <summary>
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Vide has an empty ID. It therefore equals any target with an empty ID, but not one
			// whose ID is null.
			Cible item = obj as Cible;
			if (item == null) return false;
			return String.Equals(ID, item.ID);
		}

		/// <summary>
		/// Sert de fonction de hachage dans les algorithmes de hachage.
		/// </summary>
		public override int GetHashCode()
		{
			// Ordre is mapped only to the database, so CSV and JSON loading leave it at 0.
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
