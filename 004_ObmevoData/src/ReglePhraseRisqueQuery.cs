/*
 * Lists every risk phrase pairing rule with the names of both phrases. PhraseRisque is joined
 * twice under different aliases, and a rule whose phrase is missing is dropped.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class ReglePhraseRisqueQuery
    {
        #region Select
        internal static string Get()
        {
            return @"
                SELECT ReglePhraseRisque.*,
                    PR1.Nom AS NomPhrase1,
                    PR2.Nom AS NomPhrase2
                FROM ReglePhraseRisque
                INNER JOIN PhraseRisque AS PR1 ON ReglePhraseRisque.IDPhrase1 = PR1.ID
                INNER JOIN PhraseRisque AS PR2 ON ReglePhraseRisque.IDPhrase2 = PR2.ID";
        }
        #endregion
    }
}
