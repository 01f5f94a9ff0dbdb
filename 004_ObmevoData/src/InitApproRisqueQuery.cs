using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class InitApproRisqueQuery
    {
        // Toutes les associations des produits de chaque
        // PhraseRisqueAppro
        // par les règles de PhraseRisque
        internal static string Get()
        {
            // Pairs are stored as (holder of IDPhrase1, holder of IDPhrase2). DISTINCT collapses
            // pairs reached through several rules. A product carrying both phrases of a rule is
            // paired with itself.
            return @"
                INSERT INTO ApproRisque (IDAppro, IDApproRisque)
                SELECT DISTINCT PRA1.IDAppro, PRA2.IDAppro
                FROM PhraseRisqueAppro AS PRA1
                INNER JOIN ReglePhraseRisque ON PRA1.IDPhrase = ReglePhraseRisque.IDPhrase1
                INNER JOIN PhraseRisqueAppro AS PRA2 ON ReglePhraseRisque.IDPhrase2 = PRA2.IDPhrase";
        }
    }
}
