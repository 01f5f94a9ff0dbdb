namespace Mivimex.Data
{
    using System;



    /// <summary>
    /// Représente une version de schéma de base de données.
    /// </summary>
    /// <remarks>
    /// Peut être utilisé pour n'importe quel type de base de données.
    /// </remarks>
    public abstract class DbSchemaVersion : IComparable<DbSchemaVersion>, IEquatable<DbSchemaVersion>
    {
        /// <summary>
        /// Indique si la version courante est identique à une autre version.
        /// </summary>
        /// <param name="other">Version à comparer.</param>
        /// <returns><c>true</c> si les versions sont identiques; sinon <c>false</c>.</returns>
        public abstract bool Equals(DbSchemaVersion other);

        /// <summary>
        /// Compare <paramref name="other"/> à la version courante.
        /// </summary>
        /// <param name="other">Version à comparer.</param>
        /// <returns><c>-1</c> si courante &lt; other, <c>0</c> si égalité et <c>1</c> si courante &gt; other.</returns>
        public abstract int CompareTo(DbSchemaVersion other);
    }
}
