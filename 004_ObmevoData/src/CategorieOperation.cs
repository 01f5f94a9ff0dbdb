using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente une catégorie d'opération.
	/// </summary>
	[DbTable, CsvTable(Name = "CATEGORIE_OPERATION.tsv"), JsonTable(Name="OperationCategories")]
	public class CategorieOperation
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
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Identity rests on ID alone, and two null IDs compare equal.
			CategorieOperation item = obj as CategorieOperation;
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
