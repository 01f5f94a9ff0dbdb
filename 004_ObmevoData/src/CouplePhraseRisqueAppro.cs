/*
 * Pairs two appro risk phrases and derives the pair's key and hash only from the two phrase ids
 * through ReglePhraseRisque, so the appros play no part in them.
 */
using System;

namespace Obmevo.Data
{
	public class CouplePhraseRisqueAppro
	{
		public PhraseRisqueAppro PhraseRisqueAppro1 { get; set; }
		public PhraseRisqueAppro PhraseRisqueAppro2 { get; set; }
		public string CleUnique
		{
			get { return ReglePhraseRisque.GetCleUnique(PhraseRisqueAppro1.IDPhrase, PhraseRisqueAppro2.IDPhrase); }
		}
		/// <summary>
		/// Both phrases and their IDAppro must be non-null, since Equals is called on them; returns
		/// true if either side belongs to the appro.
		/// </summary>
		public bool ContainsAppro(string idAppro)
		{
			return PhraseRisqueAppro1.IDAppro.Equals(idAppro) || PhraseRisqueAppro2.IDAppro.Equals(idAppro);
		}

		public int GetPhraseHashCode() { return ReglePhraseRisque.GetHashCode(PhraseRisqueAppro1.IDPhrase, PhraseRisqueAppro2.IDPhrase); }
		public override string ToString() { return string.Format("({0}, {1}) ({2}, {3})", PhraseRisqueAppro1.NomPhrase, PhraseRisqueAppro2.NomPhrase, PhraseRisqueAppro1.NomAppro, PhraseRisqueAppro2.NomAppro); }
	}
}
