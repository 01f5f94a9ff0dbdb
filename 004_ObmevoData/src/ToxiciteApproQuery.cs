/*
 * Gives, for each product, its lowest forbidden toxicity value; for example, forbidden toxicities
 * 3 and 5 give 3. Products without any forbidden toxicity are absent from the result.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class ToxiciteApproQuery
    {
        #region Update
        internal static string GetInterdites()
        {
            return @"
                SELECT IDAppro, MIN(Toxicite) AS Toxicite
                FROM ToxiciteAppro
                WHERE (Toxicite IN (SELECT ToxiciteInterdite.Toxicite FROM ToxiciteInterdite))
                GROUP BY IDAppro";
        }
        #endregion
    }
}
