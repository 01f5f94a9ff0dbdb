/*
 * Builds SQL text for the parcels of one intervention, adding farm, campaign, crop and parcel
 * details. The inner joins drop rows whose parcel or campaign is missing, while the left join on
 * Culture keeps parcels without a crop and leaves NomCulture null.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class InterventionParcelleQuery
    {
        private const string _selectText = @"
            SELECT InterventionParcelle.*,
                Parcelle.IDExploitation AS IDExploitation,
                Campagne.ID AS IDCampagne,
                Parcelle.IDCulture,
                Culture.Nom AS NomCulture,
                Parcelle.Nom AS NomParcelle,
                Parcelle.DateDebut,
                Parcelle.DateFin
            FROM InterventionParcelle
            INNER JOIN Parcelle ON InterventionParcelle.IDParcelle = Parcelle.ID
            INNER JOIN Campagne ON Parcelle.IDCampagne = Campagne.ID
            LEFT OUTER JOIN Culture ON Parcelle.IDCulture = Culture.ID";

        private const string _byInterventionText = @"(InterventionParcelle.IDIntervention = @IDIntervention)";

        #region Select
        internal static string GetByIDIntervention()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byInterventionText);
        }
        #endregion
    }
}
