/*
 * Lookup row of an id and a name, mapped to a database table, TYPE_PRODUIT.tsv and a JSON table.
 * Equality and hashing use ID, and ToString gives the name, or an empty string when it is null.
 */
using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    [DbTable]
    [CsvTable(Name = "TYPE_PRODUIT.tsv")]
    [JsonTable(Name = "ProductTypes")]
    public class TypeProduit
    {
        [DbColumn]
        [CsvColumn]
        [JsonColumn(Name = "Id")]
        public string ID { get; set; }

        /// <summary>
        /// Size=30 is passed to the database mapping for the name column. ID carries no PrimaryKey
        /// flag here.
        /// </summary>
        [DbColumn(Size=30)]
        [CsvColumn]
        [JsonColumn(Name = "Name")]
        public string Nom { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as TypeProduit;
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
