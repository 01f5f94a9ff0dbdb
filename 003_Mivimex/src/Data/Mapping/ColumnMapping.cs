namespace Mivimex.Data.Mapping
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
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
    public abstract class ColumnMapping
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ColumnMapping"/>. 
        /// </summary>
        /// <param name="columnName">Nom de la colonne.</param>
        /// <exception cref="ArgumentNullException"><paramref name="columnName"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="columnName"/> est vide.</exception>
        protected ColumnMapping(string columnName)
        {
            // The name is trimmed before the emptiness check, so a name made only of whitespace is
            // rejected and the stored name never has surrounding spaces.
            if (columnName == null)
            {
                throw new ArgumentNullException("columnName");
            }

            columnName = columnName.Trim();

            if (columnName.Length == 0)
            {
                throw new ArgumentException("Nom de colonne vide.", "columnName");
            }

            // With only a column name there is no property behind the column, so the property name
            // mirrors the trimmed column name, the type defaults to string and the column is never
            // part of the primary key.
            this.PropertyName = columnName;
            this.PropertyType = typeof(string);
            this.ColumnName = columnName;
            this.ColumnPrimaryKey = false;
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ColumnMapping"/> à partir d'un <see cref="PropertyInfo"/> et d'une <see cref="ColumnAttribute"/>.
        /// </summary>
        /// <param name="property">Propriété.</param>
        /// <param name="attribute">Attribut de colonne.</param>
        /// <exception cref="ArgumentNullException"><paramref name="property"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="attribute"/> est <c>null</c>.</exception>
        protected ColumnMapping(PropertyInfo property, ColumnAttribute attribute)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }

            this.PropertyName = property.Name;
            this.PropertyType = property.PropertyType;
            // An attribute without a name falls back to the property name. Unlike the name-only
            // constructor, the attribute name is neither trimmed nor checked for emptiness here.
            this.ColumnName   = attribute.Name ?? property.Name;
            this.ColumnPrimaryKey = attribute.PrimaryKey;
        }

        /// <summary>
        /// Obtient le nom de la colonne.
        /// </summary>
        /// <value>Le nom de la colonne.</value>
        public string ColumnName { get; private set; }

        /// <summary>
        /// Obtient une valeur indiquant si la colonne fait partie
        /// de la clé primaire de la table.
        /// </summary>
        /// <value><c>true</c> si la colonne fait partie de la clé primaire; sinon <c>false</c>.</value>
        public bool ColumnPrimaryKey { get; private set; }

        /// <summary>
        /// Obtient le nom de la propriété.
        /// </summary>
        /// <value>Le nom de la propriété.</value>
        public string PropertyName { get; private set; }

        /// <summary>
        /// Obtient le type de la propriété.
        /// </summary>
        /// <value>Le type de la propriété.</value>
        public Type PropertyType { get; private set; }

        /// <summary>
        /// Retourne la chaîne formatée contenant le nom de la propriété et la nom de la colonne.
        /// </summary>
        /// <returns>Une chaîne représentant l'objet courant.</returns>
        public override string ToString()
        {
            return string.Format("{0}, {1}", this.PropertyName, this.ColumnName);
        }
    }


    /// <summary>
    /// Per-type cache of column mappings. Each closed pair of generic arguments has its own static
    /// dictionaries, so the CSV, JSON and database mappings of the same class are built and cached
    /// separately.
    /// </summary>
    internal static class ColumnMapping<TMapping, TAttribute>
        where TMapping   : ColumnMapping
        where TAttribute : ColumnAttribute
    {
        private static Dictionary<Type, ReadOnlyCollection<TMapping>> _columnsMappings;
        private static Dictionary<Type, ReadOnlyCollection<TMapping>> _primaryKeysMappings;


        public static ReadOnlyCollection<TMapping> GetMappings(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (_columnsMappings == null)
            {
                _columnsMappings = new Dictionary<Type, ReadOnlyCollection<TMapping>>();
            }

            ReadOnlyCollection<TMapping> mappings = null;

            // Once built, the mappings of a type are never rebuilt, and every later call returns
            // the same collection instance.
            if (_columnsMappings.TryGetValue(type, out mappings))
            {
                return mappings;
            }

            mappings = BuildMappings(type);
            _columnsMappings.Add(type, mappings);
            return mappings;
        }


        public static ReadOnlyCollection<TMapping> GetPrimaryKeyMappings(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (_primaryKeysMappings == null)
            {
                _primaryKeysMappings = new Dictionary<Type, ReadOnlyCollection<TMapping>>();
            }

            ReadOnlyCollection<TMapping> mappings = null;

            if (_primaryKeysMappings.TryGetValue(type, out mappings))
            {
                return mappings;
            }

            // Built from the full mapping list, so the key columns keep the same relative order as
            // in GetMappings. The result is empty, not null, when no column is flagged, and that
            // empty result is cached too.
            IEnumerable<TMapping> filteredMappings = GetMappings(type).Where(cm => cm.ColumnPrimaryKey);

            mappings = new ReadOnlyCollection<TMapping>(filteredMappings.ToList());
            _primaryKeysMappings.Add(type, mappings);
            return mappings;
        }


        private static ReadOnlyCollection<TMapping> BuildMappings(Type type)
        {
            Type tMapping   = typeof(TMapping);
            Type tAttribute = typeof(TAttribute);
            // The mapping type must have a public constructor taking exactly (PropertyInfo,
            // TAttribute). For example, DbColumnMapping pairs with DbColumnAttribute. Without it,
            // every lookup of any type fails with MissingMethodException.
            ConstructorInfo constructor = tMapping.GetConstructor(new Type[] { typeof(PropertyInfo), tAttribute });

            if (constructor == null)
            {
                string message = string.Format(
                    "{0} n'a pas de contructeur acceptant 2 arguments (PropertyInfo, {1}).",
                    tMapping.Name,
                    tAttribute.Name);

                throw new MissingMethodException(message);
            }

            List<TMapping> mappings = new List<TMapping>();

            // Only public instance properties are considered. Properties without the attribute are
            // skipped, so a class with no attributed property yields an empty collection.
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty);

            foreach (PropertyInfo pi in properties)
            {
                TAttribute attribute = Attribute.GetCustomAttribute(pi, tAttribute) as TAttribute;

                if (attribute != null)
                {
                    mappings.Add((TMapping)constructor.Invoke(new object[] { pi, attribute }));
                }
            }

            // Wrapped read-only because the same instance is cached and handed to every caller.
            return new ReadOnlyCollection<TMapping>(mappings);
        }
    }
}
