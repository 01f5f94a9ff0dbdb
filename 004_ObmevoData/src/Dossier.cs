using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente un Dossier.
	/// </summary>
	[DbTable, CsvTable(Name = "DOSSIER.tsv"), JsonTable(Name="Workfiles")]
	public class Dossier
	{
		/// <summary>
		/// Obtient ou définit l'identifiant.
		/// </summary>
		[DbColumn(PrimaryKey = true), CsvColumn(Name = "ID_DOSSIER")]
		public string ID { get; set; }

		/// <summary>
		/// Obtient ou définit le nom du dossier.
		/// </summary>
		[DbColumn(Size = 50), CsvColumn(Name = "NOM_DOSSIER"), JsonColumn(Name="Name")]
		public string Nom { get; set; }

		/// <summary>
		/// Obtient ou définit l'identifiant de l'unité de surface du dossier.
		/// </summary>
		[DbColumn, CsvColumn(Name = "ID_UNITE_SURFACE"), JsonColumn(Name="SurfaceUnitId")]
		public string IDUniteSurface { get; set; }

		/// <summary>
		/// Obtient ou définit le nom de l'unité de surface du dossier.
		/// </summary>
		[DbColumn(Size = 20), CsvColumn(Name = "NOM_UNITE_SURFACE"), JsonColumn(Name="SurfaceUnitName")]
		public string NomUniteSurface { get; set; }

		/// <summary>
		/// Obtient ou définit le code pays du dossier.
		/// </summary>
		[DbColumn, CsvColumn(Name = "CODE_PAYS_DOSSIER"), JsonColumn(Name="CountryCode")]
		public string CodePays { get; set; }

		/// <summary>
		/// Obtient ou définit le radical de l'application.
		/// </summary>
		[DbColumn, CsvColumn(Name = "RADICAL_APPLI_PC"), JsonColumn(Name="PcAppCode")]
		public string RadicalAppliPC { get; set; }

		/// <summary>
		/// Obtient ou définit le numéro de version du logiciel.
		/// </summary>
		[DbColumn, CsvColumn(Name = "VERSION_APPLI_PC"), JsonColumn(Name="PcAppVersion")]
		public string VersionAppliPC { get; set; }

		/// <summary>
		/// Obtient ou définit le numéro de version au format FPROD.
		/// </summary>
		[DbColumn, CsvColumn(Name = "VERSION_FICHIER"), JsonColumn(Name="PbfVersion")]
		public string VersionFProd { get; set; }

		/// <summary>
		/// Obtient ou définit la date du dernier échange FPROD.
		/// </summary>
		[DbColumn, JsonColumn(Name="PbfDate")]
		public DateTime PbfDate { get; set; }

		/// <summary>
		/// Obtient la clé unique du dossier.
		/// </summary>
		public string CleUnique
		{
			get
			{
				// The key joins radical and ID with no separator. For example, "SPW" and "12" give
				// "SPW12". It is null when either part is null.
				if (RadicalAppliPC != null && ID != null) return RadicalAppliPC + ID;
				return null;
			}
		}

		/// <summary>
		/// Obtient la compatibilité du dossier courant.
		/// </summary>
		public PbfCompatibility Compatibilite
		{
			// Compatibility comes only from VersionFProd, and Compatible is true only for
			// PbfCompatibility.Ok.
			get { return PbfInfo.GetCompatibility(VersionFProd); }
		}

		/// <summary>
		/// Obtient une valeur indiquant si le dossier est compatible avec l'application courante.
		/// </summary>
		public bool Compatible
		{
			get { return Compatibilite == PbfCompatibility.Ok; }
		}

		/// <summary>
		/// Obtient le nom du dossier.
		/// </summary>
		public string NomAppliPC
		{
			get
			{
				AppProperties appProperties;
				// This returns null when the radical is unknown to AppProperties.
				return AppProperties.TryGet(RadicalAppliPC, out appProperties) ? appProperties.LocalizedName : null;
			}
		}

		/// <summary>
		/// Détermine si le dossier est égal à la clé spécifiée.
		/// </summary>
		public bool Equals(string radical, string idDossier)
		{
			// Two workfiles match only when both the radical and the ID are equal. ID has no
			// JsonColumn, and PbfDate has no CsvColumn.
			return String.Equals(RadicalAppliPC, radical) && String.Equals(ID, idDossier);
		}

		/// <summary>
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			Dossier item = obj as Dossier;
			if (item == null) return false;
			// This delegates to the two-string overload, so the radical counts as well as the ID.
			return Equals(item.RadicalAppliPC, item.ID);
		}

		/// <summary>
		/// Sert de fonction de hachage dans les algorithmes de hachage.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash is 0 when either part is null. It matches the concatenation used by
			// CleUnique.
			if (RadicalAppliPC != null && ID != null) return (RadicalAppliPC + ID).GetHashCode();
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
