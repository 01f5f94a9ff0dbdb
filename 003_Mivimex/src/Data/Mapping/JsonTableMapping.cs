using System;
using System.Collections.ObjectModel;

namespace Mivimex.Data.Mapping
{
    /// <summary>
    /// Représente une table Json.
    /// </summary>
    public class JsonTableMapping : TableMapping
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public JsonTableMapping(Type type, JsonTableAttribute tableAttribute)
            : base(type)
        {
            if (tableAttribute == null)
            {
                throw new ArgumentNullException("tableAttribute");
            }
            // A null Name falls back to the class name. An empty Name is not null and is kept as
            // is.
            TableName = tableAttribute.Name ?? type.Name;
        }
        /// <summary>
        /// Obtient les mappings de propriétés.
        /// </summary>
        public ReadOnlyCollection<JsonColumnMapping> PropertyMappings
        {
            // Mappings are looked up from ClassType on every access.
            get { return JsonColumnMapping.GetMappings(ClassType); }
        }

        /// <summary>
        /// Obtient le mapping pour une classe Json.
        /// </summary>
        public new static JsonTableMapping GetMapping(Type type)
        {
            // This hides the base GetMapping so callers get the Json-specific mapping type.
            return TableMapping<JsonTableMapping, JsonTableAttribute>.GetMapping(type);
        }
    }
}
