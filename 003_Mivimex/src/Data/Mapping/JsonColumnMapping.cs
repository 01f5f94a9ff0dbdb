namespace Mivimex.Data.Mapping
{
    using System;
    using System.Collections.ObjectModel;
    using System.Reflection;


    /// <summary>
    /// Mappage d'une colonne à une propriété d'une propriété.
    /// </summary>
    /// <seealso cref="CsvColumnAttribute"/>
    /// <seealso cref="CsvColumnMapping"/>
    /// <seealso cref="CsvTableAttribute"/>
    /// <seealso cref="CsvTableMapping"/>
    /// <seealso cref="JsonColumnAttribute"/>
    /// <seealso cref="JsonColumnMapping"/>
    /// <seealso cref="JsonTableAttribute"/>
    /// <seealso cref="JsonTableMapping"/>
    public class JsonColumnMapping : ColumnMapping
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="JsonColumnMapping"/>. 
        /// </summary>
        /// <param name="columnName">Nom de la colonne.</param>
        /// <exception cref="ArgumentNullException"><paramref name="columnName"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="columnName"/> est vide.</exception>
        public JsonColumnMapping(string columnName) : base(columnName)
        {
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="JsonColumnMapping"/> à partir d'un <see cref="PropertyInfo"/> et d'une <see cref="JsonColumnAttribute"/>.
        /// </summary>
        /// <param name="property">Propriété.</param>
        /// <param name="columnAttribute">Attribut de colonne.</param>
        /// <exception cref="ArgumentNullException"><paramref name="property"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="columnAttribute"/> est <c>null</c>.</exception>
        public JsonColumnMapping(PropertyInfo property, JsonColumnAttribute columnAttribute) : base(property, columnAttribute)
        {
        }


        /// <summary>
        /// Obtient les mappages des colonnes utilisées par le type.
        /// </summary>
        /// <param name="type">Type référencé dans le mappage.</param>
        /// <returns>Mappages des colonnes utilisées par le type.</returns>
        public static ReadOnlyCollection<JsonColumnMapping> GetMappings(Type type)
        {
            // Uses the cache for the JsonColumnMapping/JsonColumnAttribute pair, which is separate
            // from the CSV and database mappings of the same type. Only properties carrying
            // JsonColumnAttribute are included, so a class without any gets an empty collection.
            // The lookup relies on this class's public (PropertyInfo, JsonColumnAttribute)
            // constructor.
            return ColumnMapping<JsonColumnMapping, JsonColumnAttribute>.GetMappings(type);
        }

        /// <summary>
        /// Obtient les mappages des colonnes composant la clé primaire du type.
        /// </summary>
        /// <param name="type">Type référencé dans le mappage.</param>
        /// <returns>Mappages des colonnes composant la clé primaire du type.</returns>
        public static ReadOnlyCollection<JsonColumnMapping> GetPrimaryKeyMappings(Type type)
        {
            // Returns the subset of GetMappings whose attribute sets PrimaryKey, in the same
            // relative order. It is empty, not null, when no column is flagged, and the result is
            // cached per type.
            return ColumnMapping<JsonColumnMapping, JsonColumnAttribute>.GetPrimaryKeyMappings(type);
        }
    }
}
