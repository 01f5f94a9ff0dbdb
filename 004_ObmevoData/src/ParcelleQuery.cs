/*
 * Returns all parcels ordered by Ordre, each with its campaign name and its crop name. The crop
 * name is null for parcels without a crop, thanks to the left join.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class ParcelleQuery
    {
        private const string _selectText = @"
            SELECT Parcelle.*,
                Campagne.Nom AS NomCampagne,
                Culture.Nom AS NomCulture
            FROM Parcelle
            INNER JOIN Campagne ON Parcelle.IDCampagne = Campagne.ID
            LEFT OUTER JOIN Culture ON Parcelle.IDCulture = Culture.ID";
        private const string _byParcelleText = @"(Parcelle.ID = @IDParcelle)";
        private const string _orderByText = @"ORDER BY Parcelle.Ordre";

        internal static string Get()
        {
            return string.Format("{0} {1}", _selectText, _orderByText);
        }
    }
}
