/*
 * Builds SQL text for intervention product lines together with product, unit and target details.
 * The inner join on Appro drops lines whose product is missing. The left joins keep lines that
 * have no unit or no target, leaving NomUnite or NomCible null.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class InterventionApproQuery
    {
        private const string _selectText = @"
            SELECT InterventionAppro.*,
                Appro.Nom AS NomAppro,
                Appro.IDFamille AS IDFamilleAppro,
                Appro.IDUnite,
                Appro.Origine AS OrigineAppro,
                Appro.DateFinUtilisation,
                Appro.Toxique,
                Unite.Nom AS NomUnite,
                Cible.Nom AS NomCible
            FROM InterventionAppro
            INNER JOIN Appro ON InterventionAppro.IDAppro = Appro.ID
            LEFT OUTER JOIN Unite ON Appro.IDUnite = Unite.ID
            LEFT OUTER JOIN Cible ON InterventionAppro.IDCible = Cible.ID";
        private const string _byInterventionText = @"(InterventionAppro.IDIntervention = @IDIntervention)";
        private const string _byOrigineText = @"(Appro.Origine = @Origine)";

        /// <summary>
        /// Returns every line with no filter applied.
        /// </summary>
        internal static string Get()
        {
            return _selectText;
        }

        #region Select
        internal static string GetByIDIntervention()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byInterventionText);
        }

        /// <summary>
        /// Filters lines by the origin of their product, not by a column of the line itself.
        /// </summary>
        internal static string GetByOrigine()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byOrigineText);
        }
        #endregion
    }
}
