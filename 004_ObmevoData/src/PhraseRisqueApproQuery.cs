/*
 * Builds SQL text for product risk phrases together with product and phrase names; the inner joins
 * drop rows whose product or phrase is missing. The filtered variants AND a list of products with
 * either a forbidden flag or a phrase family.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class PhraseRisqueApproQuery
    {
        private const string _selectText = @"
            SELECT PhraseRisqueAppro.*,
                Appro.Nom AS NomAppro,
                PhraseRisque.Nom AS NomPhrase
            FROM PhraseRisqueAppro
            INNER JOIN Appro ON PhraseRisqueAppro.IDAppro = Appro.ID
            INNER JOIN PhraseRisque ON PhraseRisqueAppro.IDPhrase = PhraseRisque.ID";
        private const string _byApprosText = @"(Appro.ID IN (@IDAppros))";
        private const string _byFamilleText = @"(PhraseRisque.Famille = @Famille)";
        private const string _byInterditeText = @"(PhraseRisque.Interdite = @Interdite)";

        internal static string Get()
        {
            return _selectText;
        }

        internal static string GetByIDAppros()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byApprosText);
        }

        internal static string GetByInterditeIDAppros()
        {
            // The forbidden condition and the product list must both hold for a row to be
            // returned.
            return string.Format("{0} WHERE {1} AND {2}", _selectText, _byInterditeText, _byApprosText);
        }

        internal static string GetByFamilleIDAppros()
        {
            return string.Format("{0} WHERE {1} AND {2}", _selectText, _byFamilleText, _byApprosText);
        }
    }
}
