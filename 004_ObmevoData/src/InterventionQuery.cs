/*
 * Selects the interventions that use a given product at least once. Because the subselect is used
 * through IN, each intervention appears once even when several lines hold that product.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class InterventionQuery
    {
        private const string _selectText = @"
            SELECT * FROM Intervention";
        private const string _byApproText = @"
            (ID IN (SELECT DISTINCT IDIntervention FROM InterventionAppro
                    WHERE (IDAppro = @IDAppro)))";

        internal static string GetByIDAppro()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byApproText);
        }
    }
}
