namespace Mivimex.Data
{
    using Mivimex.Csv;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Obtained per type through ICsvSource.GetDelegate.
    /// </summary>
    public delegate void CsvSourceDelegate(DbManager manager, Type type);

    /// <summary>
    /// Représente les étapes de la source csv.
    /// </summary>
    public enum CsvSourceStage
    {
        Completed,
        Initialized,
        Inserted,
    }

    /// <summary>
    /// Représente une source csv utilisée lors de l'opération d'insertion d'éléments.
    /// </summary>
    public interface ICsvSource : IDisposable
    {
        #region Methods

        CsvSourceDelegate GetDelegate(Type type);

        /// <summary>
        /// Retourne un flux de lecture à partir du type spécifié.
        /// </summary>
        /// <param name="type">Le type.</param>
        System.IO.Stream GetStream(Type type);

        /// <summary>
        /// Retourne la collection des types de la source csv.
        /// </summary>
        IEnumerable<Type> GetTableTypes();

        /// <summary>
        /// Notifie les exceptions rencontrées lors de l'opération d'insertion.
        /// </summary>
        /// <param name="exceptions">Les exceptions.</param>
        void NotifyErrors(List<Exception> exceptions);

        /// <summary>
        /// Notifie l'achèvement de l'étape spécifié.
        /// </summary>
        /// <param name="stage">L'étape courante.</param>
        void NotifyStage(CsvSourceStage stage, DbManager manager, Type type);

        #endregion

        #region Properties

        /// <summary>
        /// Obtient le format régional utilisé.
        /// </summary>
        CultureInfo Formats { get; }

        /// <summary>
        /// Tells the insert how to handle a failing row.
        /// </summary>
        OnErrorAction OnErrorAction { get; }

        /// <summary>
        /// Obtient les paramètres d'analyse d'un fichier csv.
        /// </summary>
        CsvSettings Settings { get; }

        #endregion
    }

    /// <summary>
    /// Break records the error and stops, Continue records it and goes on, and Throw rethrows it at
    /// once.
    /// </summary>
    public enum OnErrorAction
    {
        Break,
        Continue,
        Throw,
    }
}
