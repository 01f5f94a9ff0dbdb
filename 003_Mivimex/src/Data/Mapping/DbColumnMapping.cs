namespace Mivimex.Data.Mapping
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;


    /// <summary>
    /// Mappage d'une colonne à une propriété d'une propriété.
    /// </summary>
    /// <seealso cref="DbObjectAttribute"/>
    /// <seealso cref="DbTableAttribute"/>
    /// <seealso cref="DbTableMapping"/>
    /// <seealso cref="DbColumnAttribute"/>
    /// <seealso cref="DbColumnMapping"/>
    public class DbColumnMapping : ColumnMapping
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DbColumnMapping"/>. 
        /// </summary>
        /// <param name="columnName">Nom de la colonne.</param>
        /// <exception cref="ArgumentNullException"><paramref name="columnName"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="columnName"/> est vide.</exception>
        public DbColumnMapping(string columnName) : base(columnName)
        {
            // -1 means the size is undefined. A mapping built from a name alone never carries a
            // size.
            this.DbColumnSize = -1;
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DbColumnMapping"/> à partir d'un <see cref="PropertyInfo"/> et d'un <see cref="DbColumnAttribute"/>.
        /// </summary>
        /// <param name="property">Propriété.</param>
        /// <param name="columnAttribute">Attribut de colonne.</param>
        /// <exception cref="ArgumentNullException"><paramref name="property"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="columnAttribute"/> est <c>null</c>.</exception>
        public DbColumnMapping(PropertyInfo property, DbColumnAttribute columnAttribute) : base(property, columnAttribute)
        {
            if (columnAttribute == null)
            {
                throw new ArgumentNullException("columnAttribute");
            }

            // Any negative size is normalized to -1. For example, -5 becomes -1, 0 stays 0 and 100
            // stays 100.
            this.DbColumnSize = Math.Max(-1, columnAttribute.Size);
        }


        /// <summary>
        /// Obtient la taille de la colonne en octets.
        /// </summary>
        /// <value>La taille de la colonne ou <c>-1</c> si elle n'est pas définie.</value>
        public int DbColumnSize { get; private set; }


        /// <summary>
        /// Obtient les mappages des colonnes utilisées par le type.
        /// </summary>
        /// <param name="type">Type référencé dans le mappage.</param>
        /// <returns>Mappages des colonnes utilisées par le type.</returns>
        public static ReadOnlyCollection<DbColumnMapping> GetMappings(Type type)
        {
            // Uses the cache for the DbColumnMapping/DbColumnAttribute pair, separate from the CSV
            // and JSON caches of the same type. Only properties carrying DbColumnAttribute are
            // mapped. The lookup relies on the public (PropertyInfo, DbColumnAttribute)
            // constructor above.
            return ColumnMapping<DbColumnMapping, DbColumnAttribute>.GetMappings(type);
        }

        /// <summary>
        /// Obtient les mappages des colonnes composant la clé primaire du type.
        /// </summary>
        /// <param name="type">Type référencé dans le mappage.</param>
        /// <returns>Mappages des colonnes composant la clé primaire du type.</returns>
        public static ReadOnlyCollection<DbColumnMapping> GetPrimaryKeyMappings(Type type)
        {
            // Returns the key columns in the same relative order as GetMappings. It is empty, not
            // null, when no column is flagged.
            return ColumnMapping<DbColumnMapping, DbColumnAttribute>.GetPrimaryKeyMappings(type);
        }
    }
}
