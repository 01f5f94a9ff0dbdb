/*
 * Builds SQL text for reading products together with their family and unit names; the inner joins
 * drop any product that lacks either. Each method adds one join or filter to the shared select,
 * and only Get sorts the result by Appro.Ordre.
 */
using Mivimex.Data;

namespace Obmevo.Data
{
    public static class ApproQuery
    {
        private const string _selectText = @"
            SELECT Appro.*,
                FamilleAppro.Nom AS NomFamille,
                Unite.Nom AS NomUnite
            FROM Appro
            INNER JOIN FamilleAppro ON Appro.IDFamille = FamilleAppro.ID
            INNER JOIN Unite ON Appro.IDUnite = Unite.ID";
        /// <summary>
        /// Joins on the IDApproRisque side, so the rows returned are the products recorded as the
        /// risky partner of another product.
        /// </summary>
        private const string _joinApproRisqueText = @"
            INNER JOIN ApproRisque ON Appro.ID = ApproRisque.IDApproRisque";
        private const string _joinPhrase1Text = @"
            INNER JOIN PhraseRisqueAppro ON Appro.ID = PhraseRisqueAppro.IDAppro
            INNER JOIN ReglePhraseRisque ON PhraseRisqueAppro.IDPhrase = ReglePhraseRisque.IDPhrase1";
        private const string _joinPhrase2Text = @"
            INNER JOIN PhraseRisqueAppro ON Appro.ID = PhraseRisqueAppro.IDAppro
            INNER JOIN ReglePhraseRisque ON PhraseRisqueAppro.IDPhrase = ReglePhraseRisque.IDPhrase2";
        private const string _byApprosText = @"(Appro.ID IN (@IDAppros))";
        private const string _byApproRisqueText = @"(ApproRisque.IDAppro = @IDAppro)";
        private const string _byPhrase1Text = @"(ReglePhraseRisque.IDPhrase1 = @IDPhrase)";
        private const string _byPhrase2Text = @"(ReglePhraseRisque.IDPhrase2 = @IDPhrase)";
        private const string _byNomText = @"(Appro.Nom = @Nom)";
        private const string _byNomInvariantText = @"(UPPER(LTRIM(RTRIM(Appro.Nom))) = @Nom)";
        private const string _byOrigineText = @"(Appro.Origine = @Origine)";
        private const string _orderByText = @"ORDER BY Appro.Ordre";

        #region Select
        internal static string Get()
        {
            return string.Format("{0} {1}", _selectText, _orderByText);
        }

        internal static string GetByIDAppros()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byApprosText);
        }

        internal static string GetByIDPhrase()
        {
            string textPhrase1, textPhrase2;
            textPhrase1 = string.Format("{0} {1} WHERE {2}", _selectText, _joinPhrase2Text, _byPhrase1Text);
            textPhrase2 = string.Format("{0} {1} WHERE {2}", _selectText, _joinPhrase1Text, _byPhrase2Text);
            return string.Format("{0} UNION {1}", textPhrase1, textPhrase2);
        }

        internal static string GetByNom()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byNomText);
        }

        internal static string GetByOrigine()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byOrigineText);
        }
        #endregion

        #region Select ApproRisque
        internal static string GetApprosRisques()
        {
            return string.Format("{0} {1} WHERE {2}", _selectText, _joinApproRisqueText, _byApproRisqueText);
        }
        #endregion

        #region Search
        public static string GetByNomInvariant()
        {
            return string.Format("{0} WHERE {1}", _selectText, _byNomInvariantText);
        }
        #endregion
    }
}
