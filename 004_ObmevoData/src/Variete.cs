/*
 * Id and name lookup mapped to a database table and a JSON table, with IDCulture left unmapped.
 * The class has no CsvTable attribute even though two properties carry CsvColumn. Equality uses
 * ID, and ToString gives the name or an empty string.
 */
using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    [DbTable]
    [JsonTable(Name = "Varieties")]
    public class Variete
    {
        [DbColumn]
        [CsvColumn]
        [JsonColumn(Name = "Id")]
        public string ID { get; set; }

        [DbColumn(Size=30)]
        [CsvColumn]
        [JsonColumn(Name = "Name")]
        public string Nom { get; set; }

        /// <summary>
        /// Has no mapping attribute, so the database and JSON mappings leave it unset.
        /// </summary>
        public string IDCulture { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as Variete;
            if (o == null)
                return false;

            return string.Equals(this.ID, o.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return this.Nom ?? string.Empty;
        }
    }
}
