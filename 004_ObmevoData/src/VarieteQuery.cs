/*
 * Lists the varieties of one crop, ordered by the position stored in the crop-variety link. The
 * same variety can therefore appear at a different position for each crop.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class VarieteQuery
    {
        private const string _selectText = @"
            SELECT Variete.*,
                CultureVariete.IDCulture,
                CultureVariete.Ordre
            FROM Variete
            INNER JOIN CultureVariete ON CultureVariete.IDVariete = Variete.ID";
        private const string _byCultureText = @"(CultureVariete.IDCulture = @IDCulture)";
        private const string _orderByText = @"ORDER BY CultureVariete.Ordre";

        internal static string GetByIDCulture()
        {
            return string.Format("{0} WHERE {1} {2}", _selectText, _byCultureText, _orderByText);
        }
    }
}
