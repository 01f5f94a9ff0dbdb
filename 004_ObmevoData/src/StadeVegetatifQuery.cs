/*
 * Lists the growth stages of one crop, ordered by the position stored in the crop-stage link. The
 * same stage can therefore appear at a different position for each crop.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class StadeVegetatifQuery
    {
        private const string _selectText = @"
            SELECT StadeVegetatif.*,
                CultureStadeVegetatif.IDCulture,
                CultureStadeVegetatif.Ordre
            FROM StadeVegetatif
            INNER JOIN CultureStadeVegetatif ON CultureStadeVegetatif.IDStadeVegetatif = StadeVegetatif.ID";
        private const string _byCultureText = @"(CultureStadeVegetatif.IDCulture = @IDCulture)";
        private const string _orderByText = @"ORDER BY CultureStadeVegetatif.Ordre";

        internal static string GetByIDCulture()
        {
            return string.Format("{0} WHERE {1} {2}", _selectText, _byCultureText, _orderByText);
        }
    }
}
