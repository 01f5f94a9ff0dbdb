/*
 * Declares the three display preferences Colorer, Masquer and Aucune as instances keyed "0", "1"
 * and "2", each with a name that ToString returns.
 */
using System;
using Mivimex;

namespace Obmevo.Data
{
	public class PreferenceAffichage : EnumClass<string, PreferenceAffichage>
	{
		public static readonly PreferenceAffichage Colorer = new PreferenceAffichage("0", "Colorer");
		public static readonly PreferenceAffichage Masquer = new PreferenceAffichage("1", "Masquer");
		public static readonly PreferenceAffichage Aucune = new PreferenceAffichage("2", "Aucune");

		/// <summary>
		/// Throws on a null or blank id or name; because the constructor is private, the three
		/// static fields are the only values.
		/// </summary>
		private PreferenceAffichage(string id, string nom)
			: base(id)
		{
			if (id == null)
				throw new ArgumentNullException("id");
			if (id.Trim().Length == 0)
				throw new ArgumentException("Chaine vide", "id");
			if (nom == null)
				throw new ArgumentNullException("nom");
			if (nom.Trim().Length == 0)
				throw new ArgumentException("Chaine vide", "nom");
			Nom = nom;
		}

		public string ID { get { return base.Key; } }
		public string Nom { get; private set; }
		public override string ToString() { return Nom; }
	}
}
