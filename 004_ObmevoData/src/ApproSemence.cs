using Mivimex.ComponentModel;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
	/// <summary>
	/// Représente une semence.
	/// </summary>
	[DbTable]
	public class ApproSemence : BindableObject
	{
		/// <summary>
		/// Obtient ou définit l'identifiant de la semence.
		/// </summary>
		[DbColumn(PrimaryKey=true), JsonColumn(Name="SupplyId")]
		public string IDAppro
		{
			// Like the fertiliser record, this is filled only from the database or JSON, never
			// from a CSV file.
			get { return GetValue<string>("IDAppro"); }
			set { SetValue<string>("IDAppro", value); }
		}

		/// <summary>
		/// Obtient ou définit l'identifiant de la culture.
		/// </summary>
		[DbColumn, JsonColumn(Name="CropId")]
		public string IDCulture
		{
			get { return GetValue<string>("IDCulture"); }
			set { SetValue<string>("IDCulture", value); }
		}

		/// <summary>
		/// Obtient ou définit l'identifiant de la variété.
		/// </summary>
		[DbColumn, JsonColumn(Name="VarietyId")]
		public string IDVariete
		{
			get { return GetValue<string>("IDVariete"); }
			set { SetValue<string>("IDVariete", value); }
		}

		/// <summary>
		/// Obtient ou définit la PMG.
		/// </summary>
		[DbColumn, JsonColumn(Name = "KGrainWeight")]
		public float? PMG
		{
			// PMG is a nullable number here; JSON calls it KGrainWeight.
			get { return GetValue<float?>("PMG"); }
			set { SetValue<float?>("PMG", value); }
		}

		/// <summary>
		/// Obtient ou définit le nombre de grains dose.
		/// </summary>
		/// <value>Le nombre de grains dose.</value>
		[DbColumn, JsonColumn(Name="DoseGrainCount")]
		public float? NbGrainDose
		{
			get { return GetValue<float?>("NbGrainDose"); }
			set { SetValue<float?>("NbGrainDose", value); }
		}

		/// <summary>
		/// Vérifie si l'objet spécifié est égal à l'objet actuel.
		/// </summary>
		public override bool Equals(object obj)
		{
			ApproSemence item = obj as ApproSemence;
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
