/*
 * Names the database schema versions as fixed instances and orders them by their version text.
 * Current is set to the last listed instance. Instances are compared only with other SchemaVersion
 * objects. Any other DbSchemaVersion type makes CompareTo throw and Equals return false.
 */
using Mivimex.Data;
using System;

namespace Obmevo.Data {
    public class SchemaVersion : DbSchemaVersion {
        public static readonly SchemaVersion v20110101_0;
        public static readonly SchemaVersion v20110301_0;
        public static readonly SchemaVersion v20110309_0;
        public static readonly SchemaVersion v20111124_0;
        public static readonly SchemaVersion v20120203_0;
        public static readonly SchemaVersion v20120213_0;
        public static readonly SchemaVersion v20120315_BUG;
        public static readonly SchemaVersion v20120315_FIX;
        public static readonly SchemaVersion v20120905_0;
        public static readonly SchemaVersion v20130301_0;
        public static readonly SchemaVersion v20160809_0;

        public static readonly SchemaVersion Current;

        private string _version;

        static SchemaVersion() {
            v20110101_0 = new SchemaVersion("20110101.0");
            v20110301_0 = new SchemaVersion("20110301.0");
            v20110309_0 = new SchemaVersion("20110309.0");
            v20111124_0 = new SchemaVersion("20111124.0");
            v20120203_0 = new SchemaVersion("20120203.0");
            v20120213_0 = new SchemaVersion("20120213.0");
            // These two instances share the same eight-digit part and differ only after the dot,
            // so "20120315.0" sorts before "20120315.1".
            v20120315_BUG = new SchemaVersion("20120315.0");
            v20120315_FIX = new SchemaVersion("20120315.1");
            v20120905_0 = new SchemaVersion("20120905.0");
            v20130301_0 = new SchemaVersion("20130301.0");
            v20160809_0 = new SchemaVersion("20160809.0");

            // Current refers to the last instance created above.
            Current = v20160809_0;
        }

        public SchemaVersion(string version) {
            if (version == null)
                throw new ArgumentNullException("version");
            _version = version;
        }

        /// <summary>
        /// Orders by string comparison of the version text. This matches numeric order only while
        /// every text keeps the same eight-digits-dot-digit shape, as in "20110301.0" preceding
        /// "20160809.0". A null other sorts below this instance.
        /// </summary>
        public override int CompareTo(DbSchemaVersion other) {
            if (other == null)
                return 1;
            SchemaVersion vmOther = other as SchemaVersion;
            if (vmOther == null)
                throw new ArgumentException("L'objet n'est pas du type SchemaVersion", "other");
            // string.CompareTo is culture-sensitive, while Equals below compares ordinally.
            return _version.CompareTo(vmOther._version);
        }

        public override bool Equals(DbSchemaVersion other) {
            SchemaVersion vmOther = other as SchemaVersion;
            if (vmOther == null)
                return false;
            return _version.Equals(vmOther._version);
        }

        public override string ToString() {
            return _version;
        }
    }
}
