/*
 * Builds updates that flag products as toxic, either because they have a toxicity listed as
 * forbidden or because they carry a risk phrase of family 1. Both updates only set Toxique to 1
 * and never reset it, so running both gives the union of the two flags.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class InitApproQuery
    {
        /// <summary>
        /// The product subselect is inserted into {0} by string.Format.
        /// </summary>
        private const string _updateText = @"
            UPDATE Appro SET Appro.Toxique = 1
            WHERE (Appro.ID IN ({0}))";
        private const string _selectByToxiciteText = @"
            SELECT DISTINCT IDAppro FROM ToxiciteAppro
            INNER JOIN ToxiciteInterdite ON ToxiciteAppro.Toxicite = ToxiciteInterdite.Toxicite";
        private const string _selectByPhraseText = @"
            SELECT DISTINCT IDAppro FROM PhraseRisqueAppro
            INNER JOIN PhraseRisque ON PhraseRisqueAppro.IDPhrase = PhraseRisque.ID
            WHERE (PhraseRisque.Famille = 1)";

        #region Update
        internal static string Get()
        {
            return string.Format(_updateText, _selectByToxiciteText);
        }

        internal static string GetByMentionToxicite()
        {
            return string.Format(_updateText, _selectByPhraseText);
        }
        #endregion
    }
}
