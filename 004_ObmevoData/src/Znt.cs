/*
 * ZNT lookup of id, name and an Interdite flag, mapped to a database table, ZNT.tsv and a JSON
 * table. Interdite has no CSV mapping. Equality and hashing use ID alone, so two rows with the
 * same ID but a different flag compare equal.
 */
using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    [DbTable]
    [CsvTable(Name = "ZNT.tsv")]
    [JsonTable(Name = "Ntas")]
    public class Znt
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
        /// Only the database and JSON mappings cover this flag; ZNT.tsv does not provide it.
        /// </summary>
        [DbColumn]
        [JsonColumn(Name = "Forbidden")]
        public bool Interdite { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as Znt;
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
