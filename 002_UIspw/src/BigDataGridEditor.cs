namespace UIspw
{
    /// <summary>
    /// La classe de base pour les controles fils d'une cellule de grille
    /// </summary>
    public abstract class BigDataGridEditor
    {

        /// <summary>
        /// Méthode permettant de paramétrer le contrôle en cours d'édition
        /// </summary>
        /// <param name="cell">La cellule en cours d'édition</param>
        protected internal abstract void Initialize(BigDataGridCell cell);
    }
}
