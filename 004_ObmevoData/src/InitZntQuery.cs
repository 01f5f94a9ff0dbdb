/*
 * Flags every zone listed in ZntInterdite by setting Interdite to 1; all other zones keep their
 * current value.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    internal static class InitZntQuery
    {
        #region Update
        internal static string Get()
        {
            return @"
                UPDATE Znt SET Znt.Interdite = 1
                WHERE (Znt.ID IN (SELECT ZntInterdite.IDZnt FROM ZntInterdite))";
        }
        #endregion
    }
}
