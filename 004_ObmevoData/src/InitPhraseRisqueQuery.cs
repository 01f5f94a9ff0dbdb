/*
 * Builds updates that mark risk phrases as forbidden: Get marks every phrase used on either side
 * of any rule, and GetByFamille marks every phrase whose family is not 5. Neither update clears
 * the flag.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class InitPhraseRisqueQuery
    {
        #region Update
        internal static string Get()
        {
            return @"
                UPDATE PhraseRisque SET PhraseRisque.Interdite = 1
                WHERE (PhraseRisque.ID IN (SELECT DISTINCT ReglePhraseRisque.IDPhrase1 FROM ReglePhraseRisque
                                           UNION SELECT DISTINCT ReglePhraseRisque.IDPhrase2 FROM ReglePhraseRisque))";
        }

        internal static string GetByFamille()
        {
            // A null Famille does not satisfy <> 5, so such phrases are left unflagged.
            return @"
                UPDATE PhraseRisque SET PhraseRisque.Interdite = 1
                WHERE (PhraseRisque.Famille <> 5)";
        }
        #endregion
    }
}
