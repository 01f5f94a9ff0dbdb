/*
 * Lists usages for a set of crops with product, unit, crop, target and zone details. The inner
 * joins drop usages whose product, unit, crop or target is missing. The left join on Znt keeps
 * usages without a zone, leaving NomZnt and ZntInterdite null.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class UsageQuery
    {
        private const string _selectText = @"
            SELECT Usage.*,
                Appro.Nom AS NomAppro,
                Unite.Nom AS NomUniteAppro,
                Culture.Nom AS NomCulture,
                Cible.Nom AS NomCible,
                Znt.Nom AS NomZnt,
                Znt.Interdite AS ZntInterdite
            FROM Usage
            INNER JOIN Appro ON Usage.IDAppro = Appro.ID
            INNER JOIN Unite ON Appro.IDUnite = Unite.ID
            INNER JOIN Culture ON Usage.IDCulture = Culture.ID
            INNER JOIN Cible ON Usage.IDCible = Cible.ID
            LEFT OUTER JOIN Znt ON Usage.IDZnt = Znt.ID";
        private const string _byCulturesText = @"(Usage.IDCulture IN (@IDCultures))";

        internal static string GetByIDCultures()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byCulturesText);
        }
    }
}
