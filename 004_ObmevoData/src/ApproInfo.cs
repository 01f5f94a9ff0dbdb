/*
 * Holds two boolean flags for one supply id, mapped to a database table and a JSON table. Equality
 * and hashing use only IDAppro, so two records with the same id but different flags compare equal.
 */
using Mivimex.Data.Mapping;
using System;

namespace Obmevo.Data
{
    [DbTable]
    [JsonTable(Name="SupplyInfos")]
    public class ApproInfo
    {
        [DbColumn(PrimaryKey=true)]
        [JsonColumn(Name="SupplyId")]
        public string IDAppro { get; set; }

        [DbColumn]
        [JsonColumn(Name="Unapproved")]
        public bool NonHomologue { get; set; }

        [DbColumn]
        [JsonColumn(Name="ForbiddenNta")]
        public bool ZntInterdite { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as ApproInfo;
            if (o == null)
                return false;

            return string.Equals(this.IDAppro, o.IDAppro);
        }
 
        public override int GetHashCode()
        {
            // A null id hashes to 0, which agrees with Equals, where two null ids are equal.
            return this.IDAppro != null ? this.IDAppro.GetHashCode() : 0;
        }
    }
}
