namespace Mivimex.Data.Mapping
{
    using System;
    using System.Collections.ObjectModel;


    /// <summary>
    /// Mappage d'une classe à une table CSV.
    /// </summary>
    public class CsvTableMapping : TableMapping
    {
        //
        // Objets de mappage pour les tables CSV
        //

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="CsvTableMapping"/>.
        /// </summary>
        /// <param name="type">Type de la classe.</param>
        /// <param name="tableAttribute">Attribut de table du type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="type"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="tableAttribute"/> est <c>null</c>.</exception>
        public CsvTableMapping(Type type, CsvTableAttribute tableAttribute) : base(type)
        {
            if (tableAttribute == null)
            {
                throw new ArgumentNullException("tableAttribute");
            }

            // An attribute without a name falls back to the short class name. For example, a class
            // Invoice maps to the table "Invoice".
            this.TableName = tableAttribute.Name ?? type.Name;
        }


        /// <summary>
        /// Obtient les mappages des colonnes du type.
        /// </summary>
        /// <value>Mappages des colonnes du type.</value>
        public ReadOnlyCollection<CsvColumnMapping> ColumnMappings
        {
            // Column mappings are not stored on this instance. Each access goes through the
            // per-type cache, which returns the same collection after the first build.
            get { return CsvColumnMapping.GetMappings(this.ClassType); }
        }


        /// <summary>
        /// Obtient le mappage du type indéxé sur le type.
        /// </summary>
        /// <param name="type">Type de la classe dont on veut récupérer le mappage.</param>
        /// <returns>Le mappage associé à <paramref name="type"/> ou 
        /// un mappage avec <see cref="TableMapping.TableName"/>=<c>null</c>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="type"/> est <c>null</c>.</exception>
        /// <seealso cref="CsvTableAttribute"/>
        /// <seealso cref="CsvTableMapping"/>
        public static CsvTableMapping GetMapping(Type type)
        {
            // Only the table-level lookup is delegated here. Column mappings are obtained
            // separately through ColumnMappings.
            return TableMapping<CsvTableMapping, CsvTableAttribute>.GetMapping(type);
        }
    }
}
