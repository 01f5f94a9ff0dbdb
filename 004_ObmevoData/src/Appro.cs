using System;
using Mivimex.ComponentModel;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente un appro.
	/// </summary>
	[JsonTable(Name="Supplies")]
	[DbTable, CsvTable(Name = "APPRO.tsv")]
	public class Appro : BindableObject
	{
		/// <summary>
		/// Obtient ou définit l'identifiant.
		/// </summary>
		[DbColumn(PrimaryKey = true), CsvColumn, JsonColumn(Name="Id")]
		public string ID
		{
			// The string key links getter and setter in the BindableObject store, so both must use
			// the same key.
			get { return GetValue<string>("ID"); }
			set { SetValue<string>("ID", value); }
		}

		/// <summary>
		/// Obtient ou définit l'identifiant de l'exploitation.
		/// </summary>
		[DbColumn,CsvColumn(Name = "ID_EXPLOITATION"), JsonColumn(Name="FarmId")]
		public string IDExploitation
		{
			get { return GetValue<string>("IDExploitation"); }
			set { SetValue<string>("IDExploitation", value); }
		}

		/// <summary>
		/// Obtient ou définit le code de la famille d'appro.
		/// </summary>
		[DbColumn, CsvColumn(Name = "ID_FAMILLE_APPRO"), JsonColumn(Name="FamilyId")]
		public string IDFamille
		{
			get { return GetValue<string>("IDFamille"); }
			set { SetValue<string>("IDFamille", value); }
		}

		/// <summary>
		/// Obtient ou définit le nom.
		/// </summary>
		[DbColumn(Size = 30), CsvColumn, JsonColumn(Name = "Name")]
		public string Nom
		{
			get { return GetValue<string>("Nom"); }
			set { SetValue<string>("Nom", value); }
		}

		/// <summary>
		/// Obtient ou définit le code de l'unité.
		/// </summary>
		[DbColumn, CsvColumn(Name = "ID_UNITE"), JsonColumn(Name="UnitId")]
		public string IDUnite
		{
			get { return GetValue<string>("IDUnite"); }
			set { SetValue<string>("IDUnite", value); }
		}

		/// <summary>
		/// Obtient ou définit l'origine (SPW/ISA360).
		/// </summary>
		[DbColumn, JsonColumn(Name = "Origin")]
		public string Origine
		{
			// Origine has no CsvColumn, so it is filled only from the database or JSON and never
			// from APPRO.tsv.
			get { return GetValue<string>("Origine"); }
			set { SetValue<string>("Origine", value); }
		}

		/// <summary>
		/// Obtient ou définit la référence SPW.
		/// </summary>
		[DbColumn(Size = 20), CsvColumn, JsonColumn(Name="Code")]
		public string Code
		{
			get { return GetValue<string>("Code"); }
			set { SetValue<string>("Code", value); }
		}

		/// <summary>
		/// Obtient ou définit une valeur indiquant si l'appro est masqué.
		/// </summary>
		[CsvColumn(Name = "MASQUE", Parser = typeof(BooleanCsvParser)), DbColumn, JsonColumn(Name="Hidden")]
		public bool Masque
		{
			// MASQUE is read through BooleanCsvParser rather than the default conversion.
			get { return GetValue<bool>("Masque"); }
			set { SetValue("Masque", value); }
		}

		/// <summary>
		/// Obtient ou définit la date de fin d'utilisation.
		/// </summary>
		/// <value>La date de fin d'utilisation.</value>
		[DbColumn, CsvColumn(Name = "DATE_FIN_UTILISATION", Parser=typeof(DateTimeCsvParser)), JsonColumn(Name="EndOfUseDate")]
		public DateTime? DateFinUtilisation
		{
			// Null means no end-of-use date. The CSV value goes through DateTimeCsvParser.
			get { return GetValue<DateTime?>("DateFinUtilisation"); }
			set { SetValue<DateTime?>("DateFinUtilisation", value); }
		}

		/// <summary>
		/// Obtient ou définit une valeur indiquant si l'appro est toxique.
		/// </summary>
		[DbColumn, JsonColumn(Name="Toxic")]
		public bool Toxique
		{
			// Toxique, like Origine, is not read from the CSV file.
			get { return GetValue<bool>("Toxique"); }
			set { SetValue("Toxique", value); }
		}

		/// <summary>
		/// Obtient ou définit le nom de la famille.
		/// </summary>
		public string NomFamille { get; set; }

		/// <summary>
		/// Obtient ou définit le nom de l'unité.
		/// </summary>
		public string NomUnite { get; set; }

		/// <summary>
		/// Obtient ou définit l'origine en énumération.
		/// </summary>
		public OrigineEnum OrigineEnum
		{
			// Isa360 is passed as the fallback when Origine is null or matches no value. The
			// setter stores the enum ID string. NomFamille, NomUnite, NonHomologue and
			// ZntInterdite have no mapping attributes, so they are neither stored nor exchanged.
			get { return Mivimex.EnumClass<string, OrigineEnum>.GetValueOrDefault(Origine, OrigineEnum.Isa360); }
			set { Origine = value.ID; }
		}

		/// <summary>
		/// Obtient ou définit une valeur indiquant si l'appro n'est pas homologué.
		/// </summary>
		public bool NonHomologue { get; set; }

		/// <summary>
		/// Obtient ou définit une valeur indiquant si l'appro est interdit car la cible est une ZNT.
		/// </summary>
		public bool ZntInterdite { get; set; }

		/// <summary>
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			Appro item = obj as Appro;
			if (item == null) return false;
			// Identity rests on ID alone, and two supplies whose ID is null compare equal.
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
			// A null Nom is shown as an empty string.
			return Nom ?? String.Empty;
		}
	}
}
