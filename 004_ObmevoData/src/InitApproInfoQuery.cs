using Mivimex.Data;

namespace Obmevo.Data
{
    public static class InitApproInfoQuery
    {
        private const string _updateHomologueText = @"
            UPDATE ApproInfo SET NonHomologue = 0
            WHERE IDAppro IN ({0})";

        private const string _updateZntInterditeText = @"
            UPDATE ApproInfo SET ZntInterdite = 1
            WHERE IDAppro IN ({0})";

        #region Insert
        /// <summary>
        /// Creates one ApproInfo row, with only IDAppro given, per product whose family type is
        /// 'P'. The updates below reach only these rows.
        /// </summary>
        internal static string GetInsert()
        {
            return @"
                INSERT INTO ApproInfo (IDAppro)
                SELECT Appro.ID FROM Appro
                INNER JOIN FamilleAppro ON Appro.IDFamille = FamilleAppro.ID
                WHERE (FamilleAppro.IDTypeFamille = 'P')";
        }
        #endregion

        #region Update
        // Date
        public static string GetUpdateHomologueByDate()
        {
            // A null end date means no end. A product whose end date equals the treatment date
            // still counts as usable.
            string selectText = @"
                SELECT Appro.ID FROM Appro
                WHERE ((Appro.DateFinUtilisation IS NULL) OR (Appro.DateFinUtilisation >= @DateIntervention))";
            return string.Format(_updateHomologueText, selectText);
        }

        // Date, cible et cultures
        public static string GetUpdateHomologueByDateCibleCultures()
        {
            // HAVING keeps a product only if it has a usage for the target on every listed crop.
            // With three crops and @NbCultures = 3, a product with usages on two of them is left
            // out. Usages are made distinct first, as SQL Server Compact has no COUNT(DISTINCT), so
            // a duplicated usage on one crop is counted once.
            string selectText = @"
                SELECT Appro.ID FROM Appro
                INNER JOIN (SELECT DISTINCT IDAppro, IDCulture, IDCible FROM Usage) AS Usage ON Appro.ID = Usage.IDAppro
                WHERE ((Appro.DateFinUtilisation IS NULL) OR (Appro.DateFinUtilisation >= @DateIntervention))
                    AND (Usage.IDCible = @IDCible) AND (Usage.IDCulture IN (@IDCultures))
                GROUP BY Appro.ID
                HAVING (COUNT(Usage.IDCulture) = @NbCultures)";
            return string.Format(_updateHomologueText, selectText);
        }

        // Cultures
        public static string GetUpdateZntInterditesByCultures()
        {
            // One usage on a forbidden zone for any listed crop is enough to flag the product.
            string selectText = @"
                SELECT DISTINCT Usage.IDAppro FROM Usage
                INNER JOIN ZntInterdite ON Usage.IDZnt = ZntInterdite.IDZnt
                WHERE (Usage.IDCulture IN (@IDCultures))";
            return string.Format(_updateZntInterditeText, selectText);
        }

        // Cible et cultures
        public static string GetUpdateZntInterditesByCibleCultures()
        {
            string selectText = @"
                SELECT DISTINCT Usage.IDAppro FROM Usage
                INNER JOIN ZntInterdite ON Usage.IDZnt = ZntInterdite.IDZnt
                WHERE (Usage.IDCible = @IDCible) AND (Usage.IDCulture IN (@IDCultures))";
            return string.Format(_updateZntInterditeText, selectText);
        }
        #endregion
    }
}
