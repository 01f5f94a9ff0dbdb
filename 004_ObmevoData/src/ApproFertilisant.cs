using Mivimex.ComponentModel;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente un engrais.
	/// </summary>
	[DbTable]
	public class ApproFertilisant : BindableObject
	{
		/// <summary>
		/// Obtient ou définit l'identifiant de l'engrais.
		/// </summary>
		[JsonColumn(Name="SupplyId"), DbColumn(PrimaryKey=true)]
		public string IDAppro
		{
			// This record has no CsvColumn at all; it is filled only from the database or JSON,
			// keyed by IDAppro.
			get { return GetValue<string>("IDAppro"); }
			set { SetValue<string>("IDAppro", value); }
		}

		/// <summary>
		/// Obtient ou définit la teneur en N.
		/// </summary>
		[DbColumn, JsonColumn(Name="NContent")]
		public float? TeneurN
		{
			// Contents are nullable, so a missing value stays null and is distinct from a content
			// of 0.
			get { return GetValue<float?>("TeneurN"); }
			set { SetValue<float?>("TeneurN", value); }
		}

		/// <summary>
		/// Obtient ou définit la teneur en P2O5.
		/// </summary>
		[DbColumn, JsonColumn(Name= "PContent")]
		public float? TeneurP
		{
			get { return GetValue<float?>("TeneurP"); }
			set { SetValue<float?>("TeneurP", value); }
		}

		/// <summary>
		/// Obtient ou définit la teneur en K2O.
		/// </summary>
		[DbColumn, JsonColumn(Name="KContent")]
		public float? TeneurK
		{
			get { return GetValue<float?>("TeneurK"); }
			set { SetValue<float?>("TeneurK", value); }
		}

		/// <summary>
		/// Obtient ou définit la teneur en MgO.
		/// </summary>
		[DbColumn, JsonColumn(Name="MgContent")]
		public float? TeneurMg
		{
			get { return GetValue<float?>("TeneurMg"); }
			set { SetValue<float?>("TeneurMg", value); }
		}

		/// <summary>
		/// Obtient ou définit la teneur en CaO.
		/// </summary>
		[DbColumn, JsonColumn(Name="CaContent")]
		public float? TeneurCa
		{
			get { return GetValue<float?>("TeneurCa"); }
			set { SetValue<float?>("TeneurCa", value); }
		}

		/// <summary>
		/// Obtient ou définit la teneur en SO3.
		/// </summary>
		[DbColumn, JsonColumn(Name="SContent")]
		public float? TeneurS
		{
			get { return GetValue<float?>("TeneurS"); }
			set { SetValue<float?>("TeneurS", value); }
		}

		/// <summary>
		/// Obtient ou définit le type de produit.
		/// </summary>
		[DbColumn, JsonColumn(Name="ProductTypeId")]
		public string IDTypeProduit
		{
			get { return GetValue<string>("IDTypeProduit"); }
			set { SetValue<string>("IDTypeProduit", value); }
		}

		/// <summary>
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			ApproFertilisant item = obj as ApproFertilisant;
			if (item == null) return false;
			// Equality and hashing rest on IDAppro alone, and a null IDAppro hashes to 0.
			return string.Equals(IDAppro, item.IDAppro);
		}

		/// <summary>
		/// Sert de fonction de hachage dans les algorithmes de hachage.
		/// </summary>
		public override int GetHashCode()
		{
			if (IDAppro != null) return IDAppro.GetHashCode();
			return default(int);
		}

		/// <summary>
		/// Retourne une chaîne qui représente l'objet actuel.
		/// </summary>
		public override string ToString()
		{
			// There is no name field, so the identifier is what gets displayed.
			return IDAppro ?? string.Empty;
		}
	}
}
