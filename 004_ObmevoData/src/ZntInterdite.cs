/*
 * Single-column rows of ZNT ids, read from REGLE_MELANGE_ZNT.tsv and also mapped to a database
 * table and a JSON table. Equality, hashing and ToString all use IDZnt, with null giving equality
 * to another null, hash 0 and an empty string.
 */
using System;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    [DbTable]
    [CsvTable(Name = "REGLE_MELANGE_ZNT.tsv")]
    [JsonTable(Name = "ForbiddenNtas")]
    public class ZntInterdite
    {
        [DbColumn]
        [CsvColumn(Name = "ID_ZNT")]
        [JsonColumn(Name = "NtaId")]
        public string IDZnt { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as ZntInterdite;
            if (o == null)
                return false;

            return string.Equals(this.IDZnt, o.IDZnt);
        }

        public override int GetHashCode()
        {
            return this.IDZnt != null ? this.IDZnt.GetHashCode() : 0;
        }
        public override string ToString()
        {
            return this.IDZnt ?? string.Empty;
        }
    }
}
