/*
 * Unit lookup of an id and a name, mapped to a database table, UNITE.tsv and a JSON table.
 * Equality and hashing rest on ID, with null IDs equal and hashing to 0.
 */
using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    [DbTable]
    [CsvTable(Name = "UNITE.tsv")]
    [JsonTable(Name = "Units")]
    public class Unite
    {
        [DbColumn]
        [CsvColumn]
        [JsonColumn(Name = "Id")]
        public string ID { get; set; }

        [DbColumn(Size=30)]
        [CsvColumn]
        [JsonColumn(Name = "Name")]
        public string Nom { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as Unite;
            if (o == null)
                return false;

            return string.Equals(this.ID, o.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }
        /// <summary>
        /// Returns Nom, or an empty string when it is null, so display never shows null.
        /// </summary>
        public override string ToString()
        {
            return this.Nom ?? string.Empty;
        }
    }
}
