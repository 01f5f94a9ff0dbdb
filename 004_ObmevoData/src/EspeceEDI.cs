using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente une espèce Ei utilisée pour l'échange ISABOX.
	/// </summary>
	[DbTable, CsvTable(Name = "ESPECE_EDI.tsv"), JsonTable(Name="EdiSpecies")]
	public class EspeceEDI
	{
		/// <summary>
		/// Obtient ou définit l'identifiant.
		/// </summary>
		[DbColumn, CsvColumn, JsonColumn(Name="Id")]
		public string ID { get; set; }

		/// <summary>
		/// Obtient ou définit le nom.
		/// </summary>
		[DbColumn(Size = 40), CsvColumn, JsonColumn(Name="Name")]
		public string Nom { get; set; }

		/// <summary>
		/// Obtient ou définit une valeur indiquant si la PMG est affichée.
		/// </summary>
		[DbColumn, CsvColumn(Parser = typeof(BooleanCsvParser)), JsonColumn(Name="IsKGrainWeight")]
		public bool PMG { get; set; }

		/// <summary>
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Identity rests on ID alone. Here PMG is a flag telling whether the thousand-grain
			// weight is shown, not the weight itself.
			EspeceEDI item = obj as EspeceEDI;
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
		/// Retourne una chaîne qui représente l'objet actuel.
		/// </summary>
		public override string ToString()
		{
			return Nom ?? String.Empty;
		}
	}
}
