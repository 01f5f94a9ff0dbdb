/*
 * Defines two origin values, each keyed by a short string id and carrying a display name; the
 * private constructor rejects a null or blank id or name, so only the declared instances exist.
 */
using System;
using Mivimex;

namespace Obmevo.Data
{
	public class OrigineEnum : EnumClass<string, OrigineEnum>
	{
		public static readonly OrigineEnum Isa360 = new OrigineEnum("i", "Isa360");
		public static readonly OrigineEnum PC = new OrigineEnum("p", "PC");

		private OrigineEnum(string id, string nom)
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
